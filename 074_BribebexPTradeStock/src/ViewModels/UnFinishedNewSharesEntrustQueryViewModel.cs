using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 不中签新股: the new-share screen's tab (NewShareShellViewModel) of the account's subscriptions
    /// (orders of the subscription entrust property, as NewShareSubscribeViewModel sends them) that are
    /// still open: the order list of the trade data, narrowed to those.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("UnFinishedNewSharesEntrustQueryViewModel", typeof(IPlugin))]
    public class UnFinishedNewSharesEntrustQueryViewModel : QueryStockEntrustViewModel
    {
        public UnFinishedNewSharesEntrustQueryViewModel()
        {
            Filter = o => o is EntrustQryResponse e && e.EntrustProp == Constant.PURCHASE_ENTRUST_PROP && e.CanCancel;
        }
    }
}
