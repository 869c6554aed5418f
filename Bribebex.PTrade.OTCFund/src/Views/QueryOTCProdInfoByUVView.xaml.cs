using System.Windows.Controls;

namespace Bribebex.PTrade.OTCFund.Views
{
    /// <summary>
    /// 产品资料查询
    /// </summary>
    public partial class QueryOTCProdInfoByUVView : UserControl
    {
        public QueryOTCProdInfoByUVView()
        {
            InitializeComponent();
        }
    }
}
