using System.Windows.Controls;

namespace Bribebex.PTrade.OTCFund.Views
{
    /// <summary>
    /// 转托管历史查询
    /// </summary>
    public partial class QueryOTCHisTransferView : UserControl
    {
        public QueryOTCHisTransferView()
        {
            InitializeComponent();
        }
    }
}
