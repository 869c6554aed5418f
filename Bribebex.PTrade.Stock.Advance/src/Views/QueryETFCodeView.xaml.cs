using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// 可申赎ETF查询
    /// </summary>
    public partial class QueryETFCodeView : UserControl
    {
        public QueryETFCodeView()
        {
            InitializeComponent();
        }
    }
}
