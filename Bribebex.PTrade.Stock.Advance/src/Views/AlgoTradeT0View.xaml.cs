/*
 * Code-behind for a WPF user control whose content comes from XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoTradeT0View.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoTradeT0View : UserControl
    {
        public AlgoTradeT0View()
        {
            // Without this call the view would render nothing.
            InitializeComponent();
        }
    }
}
