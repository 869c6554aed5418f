/*
 * Lists bond negotiated-trade reports awaiting confirmation and lets the user accept or refuse the
 * selected one. When the company setting allows auto query, opening the view subscribes to refresh
 * messages for its group and loads the list once. Refresh validates the three filter properties,
 * queries the reports, replaces the collection and selects its first row. The accept and refuse
 * commands both pass through ExecuteOrder, which asks the user to confirm, sends a request built
 * from the selected row, reports the result and reloads the list on success.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 用于查询确认委托的Viewmodel
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BondConsultComfirmEntrustViewModel", typeof(IPlugin))]
    public class BondConsultComfirmEntrustViewModel : QueryPlugin
    {

        /// <summary>
        /// TraderId, CbpConferId and StockCode are the query filters; Refresh passes all three to
        /// the company check and copies them into the request.
        /// </summary>
        public string TraderId
        {
            get { return GetValue<string>(() => TraderId); }
            set { SetValue(() => TraderId, value); }
        }

        public string CbpConferId
        {
            get { return GetValue<string>(() => CbpConferId); }
            set { SetValue(() => CbpConferId, value); }
        }

        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// Each refresh assigns a new collection instead of changing the old one, so any binding
        /// gets the whole new list at once.
        /// </summary>
        public ObservableCollection<BondTradeBtTransInfoQryResponse> ReportInfos
        {
            get { return GetValue<ObservableCollection<BondTradeBtTransInfoQryResponse>>(() => ReportInfos); }
            set { SetValue(() => ReportInfos, value); }
        }

        /// <summary>
        /// The row the commands act on; AcceptOrder and RefuseOrder do nothing while it is null.
        /// </summary>
        public BondTradeBtTransInfoQryResponse ReportInfo
        {
            get { return GetValue<BondTradeBtTransInfoQryResponse>(() => ReportInfo); }
            set { SetValue(() => ReportInfo, value); }
        }

        public BondConsultComfirmEntrustViewModel()
        {
        }

        /// <summary>
        /// When the company does not allow auto query, this method neither subscribes nor loads
        /// anything.
        /// </summary>
        public async override void OnOpened()
        {
            if (CompanyService.Instance.GetCompany(SecuUser).IsAutoQueryBondConsultReport())
            {
                SubscribeBrokerBondConfirmEntrustListReport();
                await OnRefresh();
            }
        }

        protected async override Task Refresh()
        {
            // If the company check rejects the filters, no query is sent and the previous list and
            // selection stay.
            if (CompanyService.Instance.GetCompany(SecuUser).CheckQueryBondConsultReport(TraderId, CbpConferId, StockCode))
            {
                var request = new BondTradeBtTransInfoQryRequest(SecuUser)
                {
                    TraderId = TraderId,
                    CbpConferId = CbpConferId,
                    StockCode = StockCode,
                    EnEntrustProp = QueryProp
                };

                var reportInfos = await CompanyService.Instance.GetCompany(SecuUser).GetBondTradeBtTransInfos(request);
                ReportInfos = new ObservableCollection<BondTradeBtTransInfoQryResponse>(reportInfos);
                // With three rows returned, the first becomes selected; with none, ReportInfo
                // becomes null, which disables accepting and refusing.
                ReportInfo = ReportInfos.Count > 0 ? ReportInfos[0] : null;
            }
        }

        /// <summary>
        /// 颁发实时订阅债券协商交易确认委托回报
        /// </summary>
        private void SubscribeBrokerBondConfirmEntrustListReport()
        {
            // The filter keeps messages published for other groups from reloading this view; each
            // matching message runs a full OnRefresh.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(
                async (e) =>
                {
                    await OnRefresh();
                },
                (e) =>
                    e.GroupId == this.GroupId
                );
        }

        /// <summary>
        /// 生成确认命令
        /// </summary>
        public AsyncCommand AcceptCommand
        {
            // Every read of the property makes a new command bound to AcceptOrder.
            get { return new AsyncCommand(AcceptOrder); }
        }

        /// <summary>
        /// 生成拒绝命令
        /// </summary>
        public AsyncCommand RefuseCommand
        {
            get { return new AsyncCommand(RefuseOrder); }
        }

        /// <summary>
        /// 确认单
        /// </summary>
        /// <returns></returns>
        private async Task AcceptOrder()
        {
            if (ReportInfo != null)
            {
                // Per the ExecuteOrder parameter doc, '2' marks a confirmation and '3' a refusal.
                await ExecuteOrder('2');
            }
        }

        /// <summary>
        /// 拒绝单
        /// </summary>
        /// <returns></returns>
        private async Task RefuseOrder()
        {
            if (ReportInfo != null)
            {
                await ExecuteOrder('3');
            }
        }

        /// <summary>
        /// 确认流程
        /// </summary>
        /// <param name="tradeReportType">'2'确认单；'3'拒绝单</param>
        private async Task ExecuteOrder(char tradeReportType)
        {
            var message = new StringBuilder();
            message.AppendLine(tradeReportType == '2' ? "你确定要同意确认所选择的委托吗?" : "你确定要拒绝确认所选择的委托吗?");
            // The dialog shows the ExecId of the selected row so the user knows which entrust is
            // affected.
            message.AppendLine(string.Format("委托编号:{0}", ReportInfo.ExecId));

            var ret = WPF.Core.MessageBox.Confirm(message.ToString(), "工作窗口");

            // Any answer other than Yes ends the method without a request.
            if (ret == MessageBoxResult.Yes)
            {
                // The request copies the trade and counterparty fields from the selected row, and
                // PtEntrustSrc takes this view's TradeMenuId.
                var request = new BondConsultComfirmEntrustRequest(SecuUser)
                {
                    ExecId = ReportInfo.ExecId,
                    TradeReportType = tradeReportType,
                    PtEntrustSrc = TradeMenuId,
                    ExchangeType = ReportInfo.ExchangeType,
                    TraderId = ReportInfo.TraderId,
                    StockCode = ReportInfo.StockCode,
                    EntrustAmount = ReportInfo.EntrustAmount,
                    EntrustPrice = ReportInfo.EntrustPrice,
                    EntrustBs = ReportInfo.EntrustBS,

                    AgencyNo = ReportInfo.AgencyNo,
                    BondInvestorId = ReportInfo.BondInvestorId,
                    BondInvestorType = ReportInfo.BondInvestorType,
                    OppoTraderId = ReportInfo.OppoTraderId,
                    OppoAgency = ReportInfo.OppoAgency,
                    OppoBondInvestorId = ReportInfo.OppoBondInvestorId,
                    OppoBondInvestorType = ReportInfo.OppoBondInvestorType,
                    TradeId = ReportInfo.TradeId,
                    CbpconferId = ReportInfo.CbpConferId
                };

                var reply = await BondConfirmEntrust(request);

                // On error only the error text is shown and the list is not reloaded.
                if (reply.HasError)
                {
                    WPF.Core.MessageBox.Error(reply.ErrorInfo, "确认");
                }
                else
                {
                    // The entrust number in the success message comes from GetEntrustNoView
                    // applied to the reply, and the reload afterwards lets the list reflect the
                    // processed entrust.
                    WPF.Core.MessageBox.Success(string.Format("委托编号：{0}确认成功。", GetEntrustNoView(reply.Response.EntrustNo)), "确认成功");
                    await OnRefresh();
                }
            }
        }

        /// <summary>
        /// 交易方法
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Reply<BondConsultComfirmEntrustResponse>> BondConfirmEntrust(BondConsultComfirmEntrustRequest request)
        {
            // Passes the request straight to the user's trade API and returns its reply unchanged.
            return await SecuUser.Api.BondConsultComfirmEntrust(request);
        }

    }
}
