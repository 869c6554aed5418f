/*
 * Code-behind for a WPF user control with no logic here beyond the constructor's
 * InitializeComponent call.
 */
using System.Windows;
using System.Windows.Controls;
namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// StrategyMallOrderView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyMallOrderView : UserControl
    {
        public StrategyMallOrderView()
        {
            InitializeComponent();
        }
    }
}
