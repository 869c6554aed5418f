/*
 * Code-behind for a CWindow subclass; any code touching named XAML elements must run after the
 * constructor's InitializeComponent call.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// StrategyMallEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyMallEntrustView : CWindow
    {
        public StrategyMallEntrustView()
        {
            InitializeComponent();
        }
    }
}
