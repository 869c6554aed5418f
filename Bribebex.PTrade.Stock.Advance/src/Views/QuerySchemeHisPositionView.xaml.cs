using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// 智能算法方案持仓查询
    /// </summary>
    public partial class QuerySchemeHisPositionView : UserControl
    {
        public QuerySchemeHisPositionView()
        {
            InitializeComponent();
        }
    }
}
