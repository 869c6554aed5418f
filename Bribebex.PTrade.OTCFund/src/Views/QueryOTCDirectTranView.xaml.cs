using System.Windows.Controls;

namespace Bribebex.PTrade.OTCFund.Views
{
    /// <summary>
    /// 转托管查询
    /// </summary>
    public partial class QueryOTCDirectTranView : UserControl
    {
        public QueryOTCDirectTranView()
        {
            InitializeComponent();
        }
    }
}
