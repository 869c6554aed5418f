/*
 * Code-behind for a WPF user control; its layout and bindings live in the matching XAML.
 */
using Bribebex.PTrade.Stock.ViewModels;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryStockDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStockDealView : UserControl
    {
        public QueryStockDealView()
        {
            // Must run in the constructor so the XAML-defined elements exist before the control is
            // shown.
            InitializeComponent();
        }
    }
}
