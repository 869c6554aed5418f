/*
 * Lists bond bid-book entries and lets the user answer the selected bid. On open, the plugin
 * subscribes to refresh messages for its group and then loads the list. Refresh queries the bid
 * book, replaces the collection and selects the first row. EntrustCommand confirms with the user
 * and sends an answer-bid order for the selected row. It then shows the entrust number and
 * reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance per import, so each opened plugin keeps its own
    /// list, selection and subscription.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryBondBidBookViewModel", typeof(IPlugin))]
    public class QueryBondBidBookViewModel : QueryPlugin
    {
        public ObservableCollection<BondBidBookInfoQryResponse> EntrustHqInfos
        {
            get { return GetValue(() => EntrustHqInfos); }
            set { SetValue(() => EntrustHqInfos, value); }
        }

        public BondBidBookInfoQryResponse EntrustHqInfo
        {
            get { return GetValue(() => EntrustHqInfo); }
            set { SetValue(() => EntrustHqInfo, value); }
        }

        public override async void OnOpened()
        {
            // The filter lets only messages whose GroupId equals this plugin's GroupId trigger a
            // reload.
            base.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(x => RefreshMessageReceived(x),
                be => be.GroupId == this.GroupId);
            await OnRefresh();
        }

        protected override async Task Refresh()
        {

            var request = new BondBidBookInfoQryRequest(SecuUser);
            var reply = await SecuUser.Api.BondBidBookInfoQry(request);

            // On an error, the previous list and selection are left unchanged.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
                return;
            }
            EntrustHqInfos = new ObservableCollection<BondBidBookInfoQryResponse>(reply.Result);
            // With three rows, the first row becomes selected. With none, the selection is null,
            // which makes EntrustCommand return at once.
            EntrustHqInfo = EntrustHqInfos.Count > 0 ? EntrustHqInfos[0] : null;
        }

        public AsyncCommand EntrustCommand => new AsyncCommand(async () =>
        {
            // The command does nothing when no row is selected or the user answers anything but
            // Yes.
            if (EntrustHqInfo == null) return;
            if (MessageBox.Confirm($"是否确定委托{EntrustHqInfo.BidId}", "确认") ==
                MessageBoxResult.Yes)
            {
                // The order copies code, bid id and exchange from the selected row and uses the
                // bid's pre-amount as the quantity.
                var entrustRequest = new BondBidAskEntrustRequest(SecuUser)
                {
                    StockCode = EntrustHqInfo.StockCode,
                    BidId = EntrustHqInfo.BidId,
                    ExchangeType = EntrustHqInfo.ExchangeType,
                    EntrustAmount = EntrustHqInfo.BidPreAmount,
                    EntrustProp = "ANSWER-BID",
                    PtEntrustSrc = TradeMenuId
                };
                var entrust = await Entrust(entrustRequest);
                if (entrust.HasError)
                {
                    MessageBox.Error(entrust.ErrorInfo, "错误");
                }
                else
                {
                    MessageBox.Success($"委托编号：{GetEntrustNoView(entrust.Response.EntrustNo)}", "提示");
                    // The list is reloaded only after a successful order.
                    await OnRefresh();
                }
            }
        });
        private async Task<Reply<BondBidAskEntrustResponse>> Entrust(BondBidAskEntrustRequest request)
        {
            return await SecuUser.Api.BondBidAskEntrust(request);
        }

        private async Task RefreshMessageReceived(AHStockRefreshMessage message)
        {
            // The message content is not read; any message passing the group filter causes a full
            // reload.
            await OnRefresh();
        }
    }
}
