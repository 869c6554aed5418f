/*
 * Code-behind for a WPF user control; the constructor's InitializeComponent call builds the
 * XAML-declared elements, nothing else runs here.
 */
using System.Windows;
using System.Windows.Controls;
namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QueryMyStrategyMallOrderView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMyStrategyMallOrderView : UserControl
    {
        public QueryMyStrategyMallOrderView()
        {
            InitializeComponent();
        }
    }
}
