/*
 * Shows the day's bond inquiry reply records as a plugin query view, filtered by an entrust
 * property the user picks from a fixed two-entry list. Refresh sends the selected key to the
 * company service, replaces ReportInfos and selects the first row. A change of filter, opening the
 * view and matching group refresh messages all lead back to it through OnRefresh. The selected
 * ReportInfo feeds two commands: one walks through two dialogs and submits a quote entrust against
 * the record, the other asks for confirmation and submits a cancelling reply with the opposite
 * direction, each refreshing on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// MEF exports the view model as an IPlugin under this contract name, and NonShared gives each
    /// import its own instance, so selections and subscriptions belong to that instance alone.
    /// </summary>
    [Export("BondInquiryReplyEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondInquiryReplyEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// Rows from the last Refresh; the whole collection is replaced each time rather than
        /// edited in place.
        /// </summary>
        public ObservableCollection<BondTradeBtTransInfoQryResponse> ReportInfos
        {
            get { return GetValue<ObservableCollection<BondTradeBtTransInfoQryResponse>>(() => ReportInfos); }
            set { SetValue(() => ReportInfos, value); }
        }

        /// <summary>
        /// Selected row; both commands return at once while it is null, which is the state after a
        /// query that found nothing.
        /// </summary>
        public BondTradeBtTransInfoQryResponse ReportInfo
        {
            get { return GetValue<BondTradeBtTransInfoQryResponse>(() => ReportInfo); }
            set { SetValue(() => ReportInfo, value); }
        }

        /// <summary>
        /// Key and label pair for the filter list: the key is sent as EnEntrustProp, and the value
        /// is the display text.
        /// </summary>
        public class EntrustPropInfo
        {
            public string EntrustPropKey { get; set; }
            public string EntrustPropValue { get; set; }
        }

        public ObservableCollection<EntrustPropInfo> EntrustPropTypeInfos
        {
            get { return GetValue<ObservableCollection<EntrustPropInfo>>(() => EntrustPropTypeInfos); }
            set { SetValue(() => EntrustPropTypeInfos, value); }
        }

        public EntrustPropInfo EntrustPropTypeInfo
        {
            get { return GetValue<EntrustPropInfo>(() => EntrustPropTypeInfo); }
            // SetValue receives OnEntrustPropTypeChanged as its third argument, so choosing
            // another entry reruns the query with the new key.
            set { SetValue(() => EntrustPropTypeInfo, value, () => { OnEntrustPropTypeChanged(); }); }
        }

        public BondInquiryReplyEntrustViewModel()
        {
            // Must run before any Refresh, which reads EntrustPropTypeInfo.EntrustPropKey and
            // needs a selection to exist.
            propDirInit();
        }

        /// <summary>
        /// 属性切换后刷新
        /// </summary>
        private async void OnEntrustPropTypeChanged()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 属性列表初始化
        /// </summary>
        private void propDirInit()
        {
            List<EntrustPropInfo> eList = new List<EntrustPropInfo>();
            EntrustPropInfo ep1 = new EntrustPropInfo { EntrustPropKey = "2", EntrustPropValue = "询价回复" };
            EntrustPropInfo ep2 = new EntrustPropInfo { EntrustPropKey = "000", EntrustPropValue = "普通" };

            eList.Add(ep1); eList.Add(ep2);
            EntrustPropTypeInfos = new ObservableCollection<EntrustPropInfo>(eList);
            // The first entry, key "2", becomes the default filter; assigning it goes through the
            // setter that hands SetValue the refresh callback.
            EntrustPropTypeInfo = EntrustPropTypeInfos[0];
        }

        #region 事件处理

        /// <summary>
        /// 订阅A+H股刷新消息
        /// </summary>
        private void AHSub()
        {
            // The filter keeps only messages whose GroupId equals this view's GroupId, so
            // refreshes published for other groups are ignored.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>()
                .Subscribe(e => RefreshView(e), AHStockRefreshMessage => AHStockRefreshMessage.GroupId == this.GroupId);
        }

        /// <summary>
        /// 查询窗口刷新
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private async Task RefreshView(AHStockRefreshMessage e)
        {
            await OnRefresh();
        }

        #region 询价成交
        public AsyncCommand AskCommand
        {
            get { return new AsyncCommand(OnAskCommandAsync); }
        }

        /// <summary>
        /// 询价
        /// </summary>
        /// <returns></returns>
        private async Task OnAskCommandAsync()
        {
            if (ReportInfo == null)
                return;
            // The first dialog collects the reply's stock, side, price, amount, trader and
            // investor; only a true result goes on, so false or null cancels the whole flow.
            var view = new BondInquiryReplyComfirmViewModel(ReportInfo);
            if (WindowManager.ShowDialog(view, null, true) == true)
            {
                // The second dialog confirms the order. The trader text is
                // TraderId-InvestorIdName, so T1, B2 and Fund give "T1-B2Fund", while the
                // counterparty from the record gives "T1-B2" with no name.
                var viewModel = new StockEntrustConfirmViewModel()
                {
                    ExchangeType = ReportInfo.ExchangeType,
                    StockCode = view.StockCode,
                    StockName = view.StockName,
                    EntrustBS = view.EntrustBS,
                    EntrustPrice = view.EntrustPrice.Value,
                    EntrustAmount = view.EntrustAmount.Value,
                    EntrustProp = "000",
                    BondTraderInfo = string.Format("{0}-{1}{2}", view.BondTraderInfo.TraderId, view.BondInvestorInfo.BondInvestorId, view.BondInvestorInfo.BondInvestorName),
                    OppoBondTraderInfo = string.Format("{0}-{1}", ReportInfo.TraderId, ReportInfo.BondInvestorId)
                };
                if (WindowManager.ShowDialog(viewModel, null, true) == true)
                {
                    // The own side comes from the first dialog, while exchange, execution id and
                    // quote request id come from the selected record. HSQuoteReqId is sent unless
                    // it is exactly the empty string, in which case QuoteReqId is used.
                    var q_entrustRequest = new BondInquiryQuoteEntrustRequest(SecuUser)
                    {
                        StockCode = view.StockCode,
                        EntrustAmount = view.EntrustAmount.Value,
                        EntrustPrice = view.EntrustPrice.Value,
                        EntrustBS = view.EntrustBS,
                        TraderId = view.BondTraderInfo.TraderId,
                        BondInvestorId = view.BondInvestorInfo.BondInvestorId,
                        EntrustProp = "000",
                        QuoteReqId = ReportInfo.HSQuoteReqId == "" ? ReportInfo.QuoteReqId : ReportInfo.HSQuoteReqId,
                        AgencyNo = view.BondInvestorInfo.AgencyNo,
                        BondInvestorType = view.BondInvestorType,
                        ExchangeType = ReportInfo.ExchangeType,
                        ExecId = ReportInfo.ExecId,
                    };
                    var reply_entrust = await BondInquiryQuoteEntrust(q_entrustRequest);
                    // On error the message is shown and the list stays as it was; there is no
                    // refresh.
                    if (reply_entrust.HasError)
                    {
                        MessageBox.Error(reply_entrust.ErrorInfo, "错误");
                        return;
                    }
                    // GetEntrustNoView formats the entrust number from the response before it is
                    // shown, then the list is reloaded so it reflects the new entrust.
                    MessageBox.Success(string.Format("成功 {0}。", GetEntrustNoView(reply_entrust.Response.EntrustNo)), "提示");
                    await OnRefresh();
                }
            }
        }

        #endregion

        #region 取消报价

        public AsyncCommand AnsCommand
        {
            get { return new AsyncCommand(OnAnsCommandAsync); }
        }

        /// <summary>
        /// 取消询价
        /// </summary>
        /// <returns></returns>
        private async Task OnAnsCommandAsync()
        {
            if (ReportInfo == null)
                return;
            // Any answer other than Yes stops before a request is built.
            if (MessageBox.Confirm(string.Format("是否要取消询价代码{0}", ReportInfo.QuoteId), "提示") != MessageBoxResult.Yes)
                return;
            // The cancel request mirrors the selected record. EntrustBS '1' becomes '2' and any
            // other value becomes '1'; QuoteId "Q9" is sent as "Q9|"; and this plugin's
            // TradeMenuId goes out as PtEntrustSrc.
            var entrustRequest = new BondInquiryQuoteQrespEntrustRequest(SecuUser)
            {
                PtEntrustSrc = TradeMenuId,
                ExchangeType = ReportInfo.ExchangeType,
                TraderId = ReportInfo.TraderId,
                StockCode = ReportInfo.StockCode,
                EntrustAmount = ReportInfo.EntrustAmount,
                EntrustPrice = ReportInfo.EntrustPrice,
                EntrustBS = ReportInfo.EntrustBS == '1' ? '2' : '1',
                AgencyNo = ReportInfo.AgencyNo,
                BondInvestorId = ReportInfo.BondInvestorId,
                BondInvestorType = ReportInfo.BondInvestorType,
                QuoteIdStr = ReportInfo.QuoteId + "|",
                QuotereqId = ReportInfo.HSQuoteReqId == "" ? ReportInfo.QuoteReqId : ReportInfo.HSQuoteReqId,
                EntrustProp = "2",
            };
            // Error and success are handled as on the quote path: an error stops without a
            // refresh, and success reloads the list.
            var reply_entrust = await BondInquiryQuoteQrespEntrust(entrustRequest);
            if (reply_entrust.HasError)
            {
                MessageBox.Error(reply_entrust.ErrorInfo, "错误");
                return;
            }
            MessageBox.Success(string.Format("取消询价代码{0}成功。", GetEntrustNoView(reply_entrust.Response.EntrustNo)), "提示");
            await OnRefresh();

        }
        #endregion
        #endregion
        #region 辅助方法
        /// <summary>
        /// 报价
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Reply<BondInquiryQuoteEntrustResponse>> BondInquiryQuoteEntrust(BondInquiryQuoteEntrustRequest request)
        {
            // Passes the request to the current user's trade API and returns its Reply as is, so
            // callers check HasError themselves.
            return await SecuUser.Api.BondInquiryQuoteEntrust(request);
        }

        /// <summary>
        /// 取消回复报价
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Reply<BondInquiryQuoteQrespEntrustResponse>> BondInquiryQuoteQrespEntrust(BondInquiryQuoteQrespEntrustRequest request)
        {
            // The same pass-through as above, for the cancelling reply request.
            return await SecuUser.Api.BondInquiryQuoteQrespEntrust(request);
        }
        #endregion

        #region 重载
        /// <summary>
        /// 查询当日询价回报信息
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // The selected filter key goes out as EnEntrustProp, so the rows returned depend on
            // which list entry is chosen.
            var Request = new BondTradeBtTransInfoQryRequest(SecuUser)
            {
                EnEntrustProp = EntrustPropTypeInfo.EntrustPropKey,
            };
            var tmpReportInfos = await CompanyService.Instance.GetCompany(SecuUser).GetBondTradeBtTransInfos(Request);
            ReportInfos = new ObservableCollection<BondTradeBtTransInfoQryResponse>(tmpReportInfos);
            // Selecting the first row gives the commands a target right after a load; an empty
            // result clears the selection.
            ReportInfo = ReportInfos.Count > 0 ? ReportInfos[0] : null;
        }

        public override async void OnOpened()
        {
            // Subscribes to group refresh messages first, then loads the list for the current
            // filter.
            AHSub();
            await OnRefresh();
        }
        #endregion
    }
}
