/*
 * Lists bond quotes that can be answered by click-to-trade and lets the user reply to the selected
 * quote with an order. On open, the view subscribes to refresh messages for its own group and then
 * runs a first query. Each successful query replaces the whole list and selects its first row. The
 * entrust command walks through two modal dialogs and submits only after both return true. On
 * success it shows the entrust number, queries again and publishes a refresh message tagged with
 * this view's GroupId.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 债券点击成交委托查询接口
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BondClickReplyEntrustViewModel", typeof(IPlugin))]
    public class BondClickReplyEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            // Sent as the only caller-supplied filter of the quote query in Refresh.
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 点击成交委托查询参数
        /// </summary>
        public ObservableCollection<AssetSecuBondTradeEntrustHqQryResponse> EntrustHqInfos
        {
            // Refresh replaces this collection on each successful query rather than editing it in
            // place.
            get { return GetValue(() => EntrustHqInfos); }
            set { SetValue(() => EntrustHqInfos, value); }
        }

        /// <summary>
        /// 点击成交委托查询参数
        /// </summary>
        public AssetSecuBondTradeEntrustHqQryResponse EntrustHqInfo
        {
            // The quote being answered; the entrust command returns at once while it is null and
            // reads the counterparty's fields from it.
            get { return GetValue(() => EntrustHqInfo); }
            set { SetValue(() => EntrustHqInfo, value); }
        }

        public BondClickReplyEntrustViewModel()
        {

        }

        /// <summary>
        /// 正式开始执行逻辑
        /// </summary>
        public async override  void OnOpened()
        {
            // Subscribing before the first await means a group refresh message published while the
            // initial query runs still triggers a refresh.
            Subscribe();
            await OnRefresh();
        }


        protected override async Task Refresh()
        {           
            // The query type and property codes are the same on every call; only StockCode changes
            // what comes back.
            var request = new AssetSecuBondTradeEntrustHqQryRequest(SecuUser)
                { StockCode = StockCode, EntrustHqType = "15", EnEntrustProp = "H"};

            var rsp = await GetEntrustHqInfo(request);
            // On error the previous list and selection are left as they were.
            if (rsp.HasError)
            {
                MessageBox.Error(rsp.ErrorInfo, Resources.ErrorTitle);
                return;
            }

            EntrustHqInfos = new ObservableCollection<AssetSecuBondTradeEntrustHqQryResponse>(rsp.Result);
            // With three rows returned, the first becomes the selection; with none, the selection
            // becomes null, so the entrust command does nothing.
            EntrustHqInfo = EntrustHqInfos.Count>0? EntrustHqInfos[0]: null;
        }

        /// <summary>
        /// 监听消息
        /// </summary>
        private void Subscribe()
        {
            // Filter lets through only messages whose GroupId equals this instance's, so views in
            // other groups do not refresh.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(a => OnRefreshMessage(a),
                        Filter);
        }


        #region 方法

        /// <summary>
        /// 点击成交委托
        /// </summary>
        public AsyncCommand EntrustCommand
        {
            get { return new AsyncCommand(async () =>
            {
                if (EntrustHqInfo==null)
                {
                    return;
                }

                // The dialog is seeded with the selected quote and supplies the user's own side:
                // code, buy/sell side, price, amount, minimum deal amount, agency, trader and
                // investor.
                BondClickReplyComfirmViewModel viewModel = new BondClickReplyComfirmViewModel(EntrustHqInfo);

                var ret = WindowManager.ShowDialog(viewModel);

                // A null result from a dialog closed without an answer cancels just like false.
                if (!(ret.HasValue && ret.Value == true))
                {
                    return;
                }

                StockEntrustConfirmViewModel seViewModel = new StockEntrustConfirmViewModel
                {
                    ExchangeType = EntrustHqInfo.ExchangeType,
                    StockCode = viewModel.StockCode,
                    StockName = string.IsNullOrEmpty(EntrustHqInfo.StockName)? MarketExchangeTypeHelper.GetStockName(viewModel.StockCode, EntrustHqInfo.ExchangeType): EntrustHqInfo.StockName,
                    EntrustBS = viewModel.EntrustBS,
                    EntrustProp = Resources.EntrustProp,
                    EntrustPrice = viewModel.EntrustPrice.Value,
                    EntrustAmount = viewModel.EntrustAmount.Value,
                    BondTraderInfo = string.Format(Resources.BondTraderInfo, viewModel.BondTraderInfo.TraderId, viewModel.BondInvestorInfo.BondInvestorId, viewModel.BondInvestorInfo.BondInvestorName),
                    OppoBondTraderInfo = string.Format(Resources.OppoBondTraderInfo, EntrustHqInfo.TraderId, EntrustHqInfo.BondInvestorId)
            };

                ret = WindowManager.ShowDialog(seViewModel);

                if (!(ret.HasValue && ret.Value == true))
                {
                    return;
                }

                // The own-side fields come from the dialog, while the counterparty, quote id,
                // settlement, channel and sequence values are copied from the selected quote,
                // which ties this reply to that quote.
                var request = new BondClickRspEntrustRequest(SecuUser)
                {
                    StockCode = viewModel.StockCode,
                    ExchangeType = EntrustHqInfo.ExchangeType,
                    EntrustAmount = viewModel.EntrustAmount.Value,
                    EntrustPrice = viewModel.EntrustPrice.Value,
                    EntrustBs = viewModel.EntrustBS,
                    TraderId = viewModel.BondTraderInfo.TraderId,
                    AgencyNo = viewModel.AgencyNo,
                    BondInvestorId = viewModel.BondInvestorInfo.BondInvestorId,
                    BondInvestorType = viewModel.BondInvestorInfo.BondInvestorType,
                    OppoAgency = EntrustHqInfo.AgencyNo,
                    OppoTraderId = EntrustHqInfo.TraderId,
                    OppoBondInvestorId = EntrustHqInfo.BondInvestorId,
                    OppoBondInvestorType = EntrustHqInfo.BondInvestorType,
                    OppoBrpInvestorName = EntrustHqInfo.BrpInvestorName,
                    QuoteId = EntrustHqInfo.QuoteId,
                    SettleType = EntrustHqInfo.SettleType,
                    SettlePeriod = EntrustHqInfo.SettlePeriod,
                    ChannelNo = EntrustHqInfo.ChannelNo,
                    ApplAeqNum = EntrustHqInfo.ApplAeqNum,
                    MinDealAmount = viewModel.MinDealAmount
                };

                var refRet = await ConfirmEntrust(request);
                if (refRet.HasError)
                {
                    MessageBox.Error(refRet.ErrorInfo, Resources.ErrorTitle);
                    return;
                }
               
                // The confirmation text shows the returned entrust number as formatted by
                // GetEntrustNoView, and the list is queried again afterwards.
                MessageBox.Success(string.Format(Resources.ConfirmSuccess, GetEntrustNoView(refRet.Response.EntrustNo)), Resources.SuccessTitle);            
                await OnRefresh();
                // Tagging the message with this GroupId limits the refresh to subscribers whose
                // filter matches the same group.
                AHStockRefreshMessage msg = new AHStockRefreshMessage {GroupId = GroupId};
                EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(msg);
            }); }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private async Task<Reply<AssetSecuBondTradeEntrustHqQryResponse>> GetEntrustHqInfo(AssetSecuBondTradeEntrustHqQryRequest request)
        {
            // Returns the API reply unchanged, so the caller checks HasError before reading
            // Result.
            return await SecuUser.Api.AssetSecuBondTradeEntrustHqQry(request);
        }

        /// <summary>
        /// 点击成交委托
        /// </summary>
        private async Task<Reply<BondClickRspEntrustResponse>> ConfirmEntrust(BondClickRspEntrustRequest request)
        {
            // Returns the API reply unchanged; the command reads Response.EntrustNo only after
            // HasError is false.
            return await SecuUser.Api.BondClickComfirmEntrust(request);
        }

        private async Task OnRefreshMessage(AHStockRefreshMessage arg)
        {
            // Ignores the message content, since Filter has already checked the group.
            await OnRefresh();
        }

        private bool Filter(AHStockRefreshMessage x)
        {
            // The check that keeps refreshes inside one group of linked views.
            return x.GroupId == GroupId;
        }

        #endregion
    }
}
