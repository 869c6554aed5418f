using System.Windows.Controls;

namespace Bribebex.PTrade.OTCFund.Views
{
    /// <summary>
    /// 产品单位净值
    /// </summary>
    public partial class QueryOTCUnitValueView : UserControl
    {
        public QueryOTCUnitValueView()
        {
            InitializeComponent();
        }
    }
}
