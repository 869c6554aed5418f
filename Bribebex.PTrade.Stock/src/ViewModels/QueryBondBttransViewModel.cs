/*
 * Loads bond trade transaction reports into a list with one selected row, and lets the user accept
 * or refuse the selected report. Each load sends the bound trader id, conference id and stock
 * code, plus the plugin's QueryProp, to the company service for the current user. Accepting or
 * refusing first asks for confirmation, then sends a confirm request carrying the selected
 * report's ExecId. After a successful reply the list is loaded again. Both commands read the
 * shared ReportInfo, so they only act on whatever row is selected at the time.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;
namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// The plugin is exported under this contract name as an IPlugin, and NonShared gives each
    /// import its own instance.
    /// </summary>
    [Export("QueryBondBttransViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryBondBttransViewModel : QueryPlugin
    {
        public string TraderId
        {
            get { return GetValue(() => TraderId); }
            set { SetValue(() => TraderId, value); }
        }

        public string CbpConferId
        {
            get { return GetValue(() => CbpConferId); }
            set { SetValue(() => CbpConferId, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public ObservableCollection<BondTradeBtTransInfoQryResponse> ReportInfos
        {
            get { return GetValue(() => ReportInfos); }
            set { SetValue(() => ReportInfos, value); }
        }

        public BondTradeBtTransInfoQryResponse ReportInfo
        {
            get { return GetValue(() => ReportInfo); }
            set { SetValue(() => ReportInfo, value); }
        }

        /// <summary>
        /// This is async void because it overrides a void hook, so the caller does not wait for the
        /// first load to finish.
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var response = await CompanyService.Instance.GetCompany(SecuUser).GetBondTradeBtTransInfos(new BondTradeBtTransInfoQryRequest(SecuUser)
            {
                TraderId = TraderId,
                CbpConferId = CbpConferId,
                StockCode = StockCode,
                EnEntrustProp = QueryProp,
            });
            // The whole collection is replaced rather than edited in place, and the first row is
            // selected. On an empty result the selection becomes null, so both commands do
            // nothing.
            ReportInfos = new ObservableCollection<BondTradeBtTransInfoQryResponse>(response);
            ReportInfo = ReportInfos.Count > 0 ? ReportInfos[0] : null;
        }

        public AsyncCommand AcceptCommand
        {
            get
            {
                // A new command is built on every get, and it returns without acting when no
                // report is selected.
                return new AsyncCommand(async () =>
                {
                    if (ReportInfo != null)
                    {
                        // The value '2' means accept; OperateReport shows the accept prompt only
                        // for '2'.
                        await OperateReport('2');
                    }
                });
            }
        }

        public AsyncCommand RefuseCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (ReportInfo != null)
                    {
                        await OperateReport('3');
                    }
                });
            }
        }

        private async Task OperateReport(char tradeReportType)
        {
            var sb = new StringBuilder();
            // Any type other than '2', such as the '3' sent by RefuseCommand, gets the refuse
            // prompt.
            sb.AppendLine(tradeReportType == '2' ? "请确认所要接受的成交回报是否正确?" : "请确认所要拒绝的成交回报是否正确?");
            sb.AppendLine(string.Format("成交申报编号:{0}", ReportInfo.ExecId));
            // No request is sent unless the user answers Yes.
            if (MessageBox.Confirm(sb.ToString(), "提示") == MessageBoxResult.Yes)
            {
                var request = new BondTradeRelconfirmRequest(SecuUser)
                {
                    ExecId = ReportInfo.ExecId,
                    PtEntrustSrc = TradeMenuId,
                    TradereportType = tradeReportType,
                };
                var responce = await BondTradeRelconfirm(request);
                if (responce.HasError)
                {
                    MessageBox.Error(responce.ErrorInfo, "下单异常");
                }
                else
                {
                    // Reloads only on success, so after an error the list and selection stay as
                    // they were.
                    MessageBox.Success(string.Format("回报成功，委托编号：{0}", GetEntrustNoView(responce.Response.EntrustNo)), "回报成功");
                    await OnRefresh();
                }
            }
        }

        private async Task<Reply<BondTradeRelconfirmResponse>> BondTradeRelconfirm(BondTradeRelconfirmRequest request)
        {
            // The cast throws InvalidCastException if the user's Api is not a PTradeApi.
            return await ((PTradeApi)SecuUser.Api).BondTradeRelconfirm(request);
        }

    }
}
