/*
 * Wraps the day-trade strategy service calls this view model needs. QueryStrategyInfo loads the
 * strategy list into StrategyInfos and selects the first entry. The scheme detail query and the
 * combination entrust both read StrategyInfo.StrategyNo, so they depend on a strategy having been
 * selected first. Pause and start send a batch of caller-built requests one at a time and return a
 * combined error text. Withdraw and the floating income query each make a single call to
 * SecuUser.Api.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 日内交易策略视图模型
    /// </summary>
    public partial class DayTradeStrategyViewModel : ToolPlugin
    {
        /// <summary>
        /// 查询策略信息
        /// </summary>
        private async Task QueryStrategyInfo()
        {
            // The list is built locally and then published in one assignment below, so bindings
            // see one collection replacement rather than many item additions.
            List<StrategyInfoQryResponse> strategyInfos = new List<StrategyInfoQryResponse>();

            StrategyInfoQryRequest request = new StrategyInfoQryRequest(SecuUser)
                {AlgoType = '1'};
            Reply<StrategyInfoQryResponse> reply = await QueryStrategyInfoAsync(request);

            if (!reply.HasError)
            {
                foreach (StrategyInfoQryResponse item in reply.Result)
                {
                    // Only StrategyNo and StrategyName are copied into new objects; any other
                    // fields of the reply items are dropped.
                    StrategyInfoQryResponse info = new StrategyInfoQryResponse()
                        {StrategyNo = item.StrategyNo, StrategyName = item.StrategyName,};

                    strategyInfos.Add(info);
                }
            }
            else
            {
                MessageBox.Error(reply.ErrorInfo, "查询日内交易策略列表失败");
            }

            // StrategyInfos is replaced even after an error, so a failed query leaves an empty
            // list. StrategyInfo is assigned only when at least one item exists, so with an empty
            // list it keeps its previous value.
            StrategyInfos = new ObservableCollection<StrategyInfoQryResponse>(strategyInfos);
            if (StrategyInfos.Count > 0)
                StrategyInfo = StrategyInfos[0];
        }

        /// <summary>
        /// 查询策略详情
        /// </summary>
        private async Task<Reply<StrategySchemeDetailQryResponse>> QueryStrategySchemeDetail()
        {
            // StrategyInfo must be non-null here; otherwise reading StrategyNo throws a
            // NullReferenceException before any request is sent.
            StrategySchemeDetailQryRequest request = new StrategySchemeDetailQryRequest(SecuUser)
                {StrategyNo = StrategyInfo.StrategyNo};

            return await SecuUser.Api.QueryStrategySchemeDetail(request);
        }

        /// <summary>
        /// 建立组合
        /// </summary>
        private async Task<Reply<StrategySchemeEntrustResponse>> StrategySchemeEntrust(
            List<DayTradeStrategySchemeCodeInfo> infos)
        {
            // The entrust way is derived from ToolMenuId, while the entrust source is TradeMenuId.
            StrategySchemeEntrustRequest request = new StrategySchemeEntrustRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                StrategyNo = StrategyInfo.StrategyNo,
                SchemeCodeInfos = infos,
                InitDate = SecuUser.InitDate,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(SecuUser),
            };

            return await SecuUser.Api.StrategySchemeEntrust(request);
        }

        /// <summary>
        /// 脚本池暂停
        /// </summary>
        private async Task<string> StrategySchemeDetailPause(IList<StrategySchemeDetailPauseRequest> requests)
        {
            int errCount = 0, sucCount = 0;
            StringBuilder errMsg = new StringBuilder();
            foreach (StrategySchemeDetailPauseRequest request in requests)
            {
                // The entrust way is written onto each caller-supplied request object before
                // sending, so the caller's requests are modified.
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);

                // Requests are sent one after another, each awaited. A failed reply is recorded
                // and does not stop the remaining requests.
                var reply = await SecuUser.Api.StrategySchemeDetailPause(request);
                if (reply.HasError)
                {
                    errCount++;
                    errMsg.AppendLine(string.Format(
                        "{0}暂停失败：{1}", request.SchemeDetailNo, reply.ErrorInfo));
                    continue;
                }

                sucCount++;
            }

            if (errCount > 0)
            {
                // The summary is inserted at position 0 so it comes before the per-item lines. For
                // example, with 5 requests of which 2 fail, the header reports 5 selected, 3
                // succeeded and 2 failed, followed by two failure lines.
                errMsg.Insert(0,
                    string.Format("共选中{0}只股票，脚本池暂停 成功{1}只, 失败{2}只, 请检查相关交易或原因！",
                        sucCount + errCount, sucCount, errCount));
            }

            // An empty string means every request succeeded or the list was empty; any other value
            // is the error report.
            return errMsg.ToString();
        }

        /// <summary>
        /// 脚本池启动
        /// </summary>
        private async Task<string> StrategySchemeDetailBuild(IList<StrategySchemeDetailBuildRequest> requests)
        {
            int errCount = 0, sucCount = 0;
            StringBuilder errMsg = new StringBuilder();
            foreach (StrategySchemeDetailBuildRequest request in requests)
            {
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);

                // Uses the same sequential, continue-on-failure pattern as the pause batch, with
                // start-specific messages.
                var reply = await SecuUser.Api.StrategySchemeDetailBuild(request);
                if (reply.HasError)
                {
                    errCount++;
                    errMsg.AppendLine(string.Format(
                        "{0}启动失败：{1}", request.SchemeDetailNo, reply.ErrorInfo));
                    continue;
                }

                sucCount++;
            }

            if (errCount > 0)
            {
                errMsg.Insert(0,
                    string.Format("共选中{0}只股票，脚本池启动 成功{1}只, 失败{2}只, 请检查相关交易或原因！",
                        sucCount + errCount, sucCount, errCount));
            }

            return errMsg.ToString();
        }

        /// <summary>
        /// 撤单
        /// </summary>
        private async Task<Reply<StrategySchemeDetailWithdrawResponse>> StrategySchemeDetailWithdraw(
            string schemeDetailNo, char ofFlag)
        {
            // schemeDetailNo and ofFlag are passed through unchanged; the entrust way and station
            // are filled in the same way as for the entrust request.
            StrategySchemeDetailWithdrawRequest request = new StrategySchemeDetailWithdrawRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                SchemeDetailNo = schemeDetailNo,
                OfFlag = ofFlag,
                OpStation = GetOpStation(SecuUser),
            };

            return await SecuUser.Api.StrategySchemeDetailWithdraw(request);
        }

        /// <summary>
        /// 日内交易浮动收益查询
        /// </summary>
        private async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryDayTradeStrategyFloatIncome(
            DayTradeStrategyFloatIncomeQryRequest request)
        {
            // The caller builds the request in full; nothing is added here.
            return await SecuUser.Api.QueryDayTradeStrategyFloatIncome(request);
        }
    }
}
