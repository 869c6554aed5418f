using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资融券-新股申购可用额度
    /// </summary>
    public partial class CreditNumberTradeView : UserControl
    {
        public CreditNumberTradeView()
        {
            InitializeComponent();
        }
    }
}
