using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// The new-share screen's subscription tabs: the grid of their orders.
    /// </summary>
    public partial class NewShareSubscriptionQueryView : UserControl
    {
        public NewShareSubscriptionQueryView()
        {
            InitializeComponent();
        }
    }

    /// <summary>不中签新股</summary>
    public class UnFinishedNewSharesEntrustQueryView : NewShareSubscriptionQueryView
    {
    }

    /// <summary>新股申购撤销记录</summary>
    public class CancelOrderQryView : NewShareSubscriptionQueryView
    {
    }
}
