using System;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// The new-share screen's subscription tabs (NewShareShellViewModel): the order list of the trade
    /// data, narrowed to the account's subscriptions (orders of the subscription entrust property, as
    /// NewShareSubscribeViewModel sends them) of the tab's kind.
    /// </summary>
    public abstract class NewShareSubscriptionQueryViewModel : QueryStockEntrustViewModel
    {
        protected NewShareSubscriptionQueryViewModel(Predicate<EntrustQryResponse> kind)
        {
            Filter = o => o is EntrustQryResponse e && e.EntrustProp == Constant.PURCHASE_ENTRUST_PROP && kind(e);
        }
    }

    /// <summary>不中签新股: the subscriptions still open.</summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("UnFinishedNewSharesEntrustQueryViewModel", typeof(IPlugin))]
    public class UnFinishedNewSharesEntrustQueryViewModel : NewShareSubscriptionQueryViewModel
    {
        public UnFinishedNewSharesEntrustQueryViewModel() : base(e => e.CanCancel) { }
    }

    /// <summary>新股申购撤销记录: the subscriptions cancelled, whole or in part (a withdrawn amount).</summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CancelOrderQryViewModel", typeof(IPlugin))]
    public class CancelOrderQryViewModel : NewShareSubscriptionQueryViewModel
    {
        public CancelOrderQryViewModel() : base(e => e.WithdrawAmount > 0) { }
    }
}
