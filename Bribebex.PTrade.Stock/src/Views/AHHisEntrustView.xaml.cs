/*
 * WPF user control code-behind whose constructor only loads its XAML-defined layout.
 */
namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// AH股历史委托查询视图
    /// </summary>
    public partial class QueryAHStockHisEntrustView : System.Windows.Controls.UserControl
    {
        public QueryAHStockHisEntrustView()
        {
            
            // Builds the content declared in XAML.
            this.InitializeComponent();
        }
    }
}
