using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 当日成交: the repay belt's deal tab (RepayBeltViewModel), the day's credit orders that have
    /// dealt, each row an order with what it dealt, as the belt's filter takes its rows (margin
    /// orders); the rows come from the credit trade data, as the order tab beside it reads them
    /// (QueryMarginEntrustViewModel).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("DealInfoQueryViewModel", typeof(IPlugin))]
    public class DealInfoQueryViewModel : ListQueryPlugin<MarginEntrustQryResponse>
    {
        public override void OnOpened()
        {
            // A fill that the credit trade data takes in shows at once.
            SubscribeMessage<DealInfoUpdateMessage>(a => Rows = new ObservableCollection<MarginEntrustQryResponse>(Deals()), a => a.FundAccount == CreUser?.FundAccount, ThreadOption.UIThread);
            base.OnOpened();
        }

        protected override async Task<Reply<MarginEntrustQryResponse>> Query()
        {
            var reply = await CreUser.TradeData.QueryEntrustInfo();
            var deals = new Reply<MarginEntrustQryResponse>();
            if (reply.HasError)
                deals.SetError(reply.ErrorInfo);
            else
                deals.Result.AddRange(Deals());
            return deals;
        }

        private List<MarginEntrustQryResponse> Deals()
        {
            return CreUser.TradeData.GetEntrustInfos(e => e.BusinessAmount > 0 && Filter(e));
        }
    }
}
