using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// 历史融券合约查询
    /// </summary>
    public partial class QueryClearSecurityView : UserControl
    {
        public QueryClearSecurityView()
        {
            InitializeComponent();
        }
    }
}
