/*
 * WPF user control code-behind; all behaviour is loading its XAML-defined layout.
 */
namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// AH股历史成交查询视图
    /// </summary>
    public partial class QueryAHStockHisDealView : System.Windows.Controls.UserControl
    {
        public QueryAHStockHisDealView()
        {
            // Without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
