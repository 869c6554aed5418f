using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 资金流水查询
    /// </summary>
    public partial class QueryFundEntryPluginView : UserControl
    {
        public QueryFundEntryPluginView()
        {
            InitializeComponent();
        }
    }
}
