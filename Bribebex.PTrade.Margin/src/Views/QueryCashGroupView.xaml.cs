using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资融券-现金组委托
    /// </summary>
    public partial class QueryCashGroupView : UserControl
    {
        public QueryCashGroupView()
        {
            InitializeComponent();
        }
    }
}
