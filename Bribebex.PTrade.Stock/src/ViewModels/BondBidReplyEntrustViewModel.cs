/*
 * Lists bond bid quotes for the current stock code and lets the user answer the selected quote
 * with a trade. On open it subscribes to refresh messages and runs the first query. Each query
 * replaces the quote list and selects its first row. That selected row, EntrustHqInfo, is the
 * state that EntrustCommand reads. The command runs two confirmation dialogs in order, sends the
 * answer request, reports the contract number and queries again.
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
    /// 交易员抢单 ViewModel。
    /// </summary>
    [Export("BondBidReplyEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondBidReplyEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 成交行情
        /// </summary>
        public ObservableCollection<BondBidCbpPriceQryResponse> EntrustHqInfos
        {
            get { return GetValue(() => EntrustHqInfos); }
            set { SetValue(() => EntrustHqInfos, value); }
        }

        /// <summary>
        /// 成交行情（选中项）
        /// </summary>
        public BondBidCbpPriceQryResponse EntrustHqInfo
        {
            get { return GetValue(() => EntrustHqInfo); }
            set { SetValue(() => EntrustHqInfo, value); }
        }

        #region Constructors

        public BondBidReplyEntrustViewModel()
        {
        }

        #endregion Constructors

        #region Overrides

        /// <summary>
        /// 显示页面时。
        /// </summary>
        public async override void OnOpened()
        {
            // The filter passes only refresh messages whose GroupId matches this view model's
            // GroupId, so other groups' refreshes are ignored.
            WireAHStockRefreshMessage();

            // 查询
            await OnRefresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected async override Task Refresh()
        {
            // A new request is built on every refresh from the current StockCode, with the fixed
            // type codes passed as they stand.
            var request = new BondBidCbpPriceQryRequest(SecuUser)
            {
                StockCode = StockCode,
                EntrustHqType = "0",
                EntrustProp = "0",
                ExchangeType = "0",
                EntrustBS = '2'
            };
            var reply = await ApiService(request);

            // On error, the previous list and selection stay as they were.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo);
            }
            else
            {
                // The whole collection is replaced rather than refilled. The selection is reset to
                // the first row, or to null when the reply is empty, in which case EntrustCommand
                // does nothing.
                EntrustHqInfos = new ObservableCollection<BondBidCbpPriceQryResponse>(reply.Result);
                EntrustHqInfo = EntrustHqInfos.Count > 0 ? EntrustHqInfos[0] : null;
            }
        }

        private void WireAHStockRefreshMessage()
        {
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(a => OnAHStockRefreshMessage(a), a => a.GroupId == GroupId);
        }

        #endregion Overrides

        #region Commands

        /// <summary>
        /// 成交命令。
        /// </summary>
        public AsyncCommand EntrustCommand
        {
            // Each read of the property builds a new AsyncCommand around EntrustAsync.
            get { return new AsyncCommand(EntrustAsync); }
        }

        private async Task EntrustAsync()
        {
            if (EntrustHqInfo == null)
            {
                return;
            }

            // 确认买入
            var viewModel = new BondBidReplyComfirmViewModel(EntrustHqInfo);
            // ShowDialog returns a nullable bool, so both false and null (window closed) count as
            // cancel and stop the flow.
            if (WindowManager.ShowDialog(viewModel) != true)
            {
                return;
            }

            // 交易确认
            var viewModel_confim = new StockEntrustConfirmViewModel
            {
                ExchangeType = EntrustHqInfo.ExchangeType,
                StockCode = viewModel.StockCode,
                StockName = viewModel.StockName,
                EntrustProp = "成交"
            };

            // Value on these nullables throws InvalidOperationException if the first dialog
            // accepted without a price or amount, so that dialog must fill both.
            viewModel_confim.EntrustPrice = viewModel.EntrustPrice.Value;
            viewModel_confim.EntrustAmount = viewModel.EntrustAmount.Value;
            viewModel_confim.BondTraderInfo = string.Format("本方交易员:{0} 本方资产账号:{1}[{2}]", viewModel.BondTraderInfo.TraderId, viewModel.BondInvestorInfo.BondInvestorId, viewModel.BondInvestorInfo.BondInvestorName);
            // The own side's trader and account come from the dialog, and the counterparty's come
            // from the selected quote.
            viewModel_confim.OppoBondTraderInfo = string.Format("对手方交易员:{0} 对手方资产账号:{1}", EntrustHqInfo.TraderId, EntrustHqInfo.BondInvestorId);

            if (WindowManager.ShowDialog(viewModel_confim) != true)
            {
                return;
            }

            // 发送了成交指令
            var request = new BondBidAnsEntrustRequest(SecuUser)
            {
                StockCode = viewModel.StockCode,
                EntrustAmount = viewModel.EntrustAmount.Value,
                EntrustPrice = (decimal)viewModel.EntrustPrice.Value,
                TraderId = viewModel.BondTraderInfo.TraderId,
                BondInvestorId = viewModel.BondInvestorInfo.BondInvestorId,
                BrpInvestorName = viewModel.BondInvestorInfo.BondInvestorName,
                AnonymousFlag = viewModel.AnonymousFlag ? '1' : '0',
                BidId = EntrustHqInfo.BidId,
                ExchangeType = EntrustHqInfo.ExchangeType,
                BidDealWay = EntrustHqInfo.BidDealWay,
                OrderNo = EntrustHqInfo.OrderNo,
                ChannelNo = EntrustHqInfo.ChannelNo,
                AgencyNo = viewModel.BondInvestorInfo.AgencyNo,
                BondInvestorType = viewModel.BondInvestorInfo.BondInvestorType
            };

            // The request joins the dialog's own-side values, price and amount with the selected
            // quote's BidId, OrderNo, ChannelNo, deal way and exchange, which tie the answer to
            // that specific bid.
            var reply = await ApiService(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo);
                return;
            }

            // On success the returned entrust number is formatted by GetEntrustNoView, then the
            // list is queried again so it reflects the trade.
            MessageBox.Success(string.Format("已申报成交，成交合同编号（{0}）。", GetEntrustNoView(reply.Response.EntrustNo)));

            await OnRefresh();
        }

        /// <summary>
        /// The two ApiService overloads are picked by request type, and each forwards to the
        /// matching SecuUser.Api call.
        /// </summary>
        private async Task<Reply<BondBidCbpPriceQryResponse>> ApiService(BondBidCbpPriceQryRequest request)
        {
            var reply = await SecuUser.Api.BondBidCbpPriceHqQry(request);

            return reply;
        }

        private async Task<Reply<BondBidAnsEntrustResponse>> ApiService(BondBidAnsEntrustRequest request)
        {
            var reply = await SecuUser.Api.BondBidAnsEntrust(request);

            return reply;
        }

        /// <summary>
        /// The message content is not used beyond the subscription filter, and any matching message
        /// simply re-runs the query.
        /// </summary>
        private async Task OnAHStockRefreshMessage(AHStockRefreshMessage arg)
        {
            await OnRefresh();
        }

        #endregion Commands
    }
}
