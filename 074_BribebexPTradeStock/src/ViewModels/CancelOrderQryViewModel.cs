using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 新股申购撤销记录: the new-share screen's tab (NewShareShellViewModel) of the account's subscriptions
    /// that were cancelled, whole or in part (a withdrawn amount): the order list of the trade data,
    /// narrowed to those.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CancelOrderQryViewModel", typeof(IPlugin))]
    public class CancelOrderQryViewModel : QueryStockEntrustViewModel
    {
        public CancelOrderQryViewModel()
        {
            Filter = o => o is EntrustQryResponse e && e.EntrustProp == Constant.PURCHASE_ENTRUST_PROP && e.WithdrawAmount > 0;
        }
    }
}
