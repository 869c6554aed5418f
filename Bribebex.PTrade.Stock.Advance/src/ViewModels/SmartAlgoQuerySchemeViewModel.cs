/*
 * Drives a WPF query view of smart-algo strategy schemes in which the user ticks rows and then
 * recovers, pauses, stops or withdraws them in batches. Each command snapshots the ticked rows
 * from Service.StrategySchemeInfos and splits them by SchemeStatus into sendable requests and
 * rejection lines. It then asks for confirmation and passes the requests to a per-operation helper
 * that calls SecuUser.Api once per scheme. A helper returns an empty string when every call
 * succeeded, or else a summary followed by per-scheme failure reasons, and the command shows an
 * error or a success box accordingly. Service is assigned in OnOpened, and the commands and
 * Refresh read it without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Properties;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF exports this view model under a string contract as an IPlugin, and the NonShared policy
    /// gives each import its own instance.
    /// </summary>
    [Export("SmartAlgoQuerySchemeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SmartAlgoQuerySchemeViewModel : QueryPlugin
    {
        /// <summary>
        /// Held only while the four commands copy the ticked rows out of the shared scheme
        /// collection.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// 获取或设置智手动挡服务
        /// </summary>
        public SmartAlgoService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }
        /// <summary>
        /// 获取或设置是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback pushes the new value onto IsChecked of every scheme currently in
                // the collection, so the header box ticks or clears all loaded rows at once. Rows
                // added afterwards keep whatever IsChecked they arrive with.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var item in Service.StrategySchemeInfos)
                    {
                        item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// 转入
        /// </summary>
        public ICommand RecoverCommand
        {
            // Each read of this property, like the three below, builds a fresh AsyncCommand around
            // the matching method.
            get { return new AsyncCommand(Recover); }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public ICommand PauseCommand { get { return new AsyncCommand(Pause); } }

        /// <summary>
        /// 终结
        /// </summary>
        public ICommand StopCommand { get { return new AsyncCommand(Stop); } }
        /// <summary>
        /// 撤销
        /// </summary>
        public ICommand WithdrawCommand { get { return new AsyncCommand(Withdraw); } }

        public override async void OnOpened()
        {
            base.OnOpened();
            // The view binds to the shared singleton service, so the scheme list it shows is the
            // one that service holds.
            Service = SmartAlgoService.Instance;
            // A failed strategy-info query is reported but does not stop the view from going on to
            // load the scheme list.
            var reply = await Service.StrategyInfosQry();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, WPFResource.PromptInfo);
            }
            // The scheme list itself is loaded through the base class refresh path, which leads to
            // the Refresh override below.
            await OnRefresh();
        }
        /// <summary>
        /// 转入
        /// </summary>
        /// <returns></returns>
        async Task Recover()
        {
            List<StrategySchemeInfoQryResponse> selectedRows = new List<StrategySchemeInfoQryResponse>();
            lock (_syncRoot)
            {
                // ToList copies the ticked rows into a new list, so the validation and the later
                // awaited calls work on this fixed batch even if ticks change meanwhile.
                selectedRows = Service.StrategySchemeInfos.Where(i => i.IsChecked).ToList();
            }

            // With nothing ticked, the user gets an error and no dialog or API call follows.
            if (selectedRows.Count <= 0)
            {
                MessageBox.Error(WPFResource.NotSelectAnyResult, WPFResource.PromptInfo);
                return;
            }

            var errorstr = new StringBuilder();
            errorstr.Append(string.Empty);
            var requests = new List<StrategySchemeBuildRequest>();
            foreach (var info in selectedRows)
            {
                // Only status '3' may be recovered; any other row adds one line naming its
                // SchemeNo to the rejection text and is left out of the batch.
                if (info.SchemeStatus != '3')
                {
                    errorstr.AppendLine(string.Format("方案编号{0}方案状态非暂停状态，不能转入智手动挡", info.SchemeNo));
                    continue;
                }

                var request = new StrategySchemeBuildRequest(SecuUser)
                {
                    SchemeNo = info.SchemeNo,
                    StrategyNo = info.StrategyNo,
                };
                requests.Add(request);
            }

            // An empty rejection text means every ticked row passed, so a plain confirmation is
            // enough. Otherwise the rejections are shown together with the confirmation question.
            if (string.IsNullOrEmpty(errorstr.ToString()))
            {
                if (MessageBox.Confirm("确定要将这些智手动挡方案转入智手动挡吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                // Every ticked row was rejected, so only the reasons are shown and nothing is
                // sent.
                if (requests.Count == 0)
                {
                    MessageBox.Error(errorstr.ToString(), WPFResource.PromptInfo);
                    return;
                }

                // Example: three rows ticked, one not in status '3'. The dialog lists that row's
                // SchemeNo and asks whether to recover the other two, and answering anything but
                // Yes cancels all of them.
                if (
                    MessageBox.Confirm(errorstr + Environment.NewLine + "确定要将这些方案转入智手动挡吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // An empty result means every request succeeded, and any non-empty text is shown as an
            // error.
            var result = await RecoverProject(requests);
            if (!string.IsNullOrEmpty(result))
            {
                MessageBox.Error(result, WPFResource.PromptInfo);
            }
            else
            {
                MessageBox.Success(string.Format("方案转入成功！"), WPFResource.PromptSucced);
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        /// <returns></returns>
        async Task Pause()
        {
            List<StrategySchemeInfoQryResponse> selectedRows = new List<StrategySchemeInfoQryResponse>();
            lock (_syncRoot)
            {
                selectedRows = Service.StrategySchemeInfos.Where(i => i.IsChecked).ToList();
            }

            if (selectedRows.Count <= 0)
            {
                MessageBox.Error(WPFResource.NotSelectAnyResult, WPFResource.PromptInfo);
                return;
            }

            var errorstr = new StringBuilder();
            errorstr.Append(string.Empty);
            var requests = new List<StrategySchemePauseRequest>();
            foreach (var info in selectedRows)
            {
                // Pause accepts only status '1'. Other rows are reported and skipped, following
                // the same confirm-then-send flow as Recover.
                if (info.SchemeStatus != '1')
                {
                    errorstr.AppendLine(string.Format("方案编号{0}方案状态非运行中状态，不能暂停", info.SchemeNo));
                    continue;
                }

                var request = new StrategySchemePauseRequest(SecuUser)
                {
                    SchemeNo = info.SchemeNo,
                    StrategyNo = info.StrategyNo,
                };
                requests.Add(request);
            }

            if (string.IsNullOrEmpty(errorstr.ToString()))
            {
                if (MessageBox.Confirm("确定要暂停这些方案吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                if (requests.Count == 0)
                {
                    MessageBox.Error(errorstr.ToString(), WPFResource.PromptInfo);
                    return;
                }

                if (
                    MessageBox.Confirm(errorstr + Environment.NewLine + "确定要暂停这些方案吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // Only the rows that passed the status check reach PausePlan, and it is never called
            // with an empty list because that case returns earlier.
            var result = await PausePlan(requests);

            if (!string.IsNullOrEmpty(result))
            {
                MessageBox.Error(result, WPFResource.PromptInfo);
            }
            else
            {
                MessageBox.Success(string.Format("方案暂停成功！"), WPFResource.PromptSucced);
            }
        }

        /// <summary>
        /// 终结
        /// </summary>
        /// <returns></returns>
        async Task Stop()
        {
            List<StrategySchemeInfoQryResponse> selectedRows = new List<StrategySchemeInfoQryResponse>();
            lock (_syncRoot)
            {
                selectedRows = Service.StrategySchemeInfos.Where(i => i.IsChecked).ToList();
            }

            if (selectedRows.Count <= 0)
            {
                MessageBox.Error(WPFResource.NotSelectAnyResult, WPFResource.PromptInfo);
                return;
            }

            var errorstr = new StringBuilder();
            errorstr.Append(string.Empty);
            var requests = new List<StrategySchemeDeleteRequest>();
            foreach (var info in selectedRows)
            {
                // A row whose status is one of '0', '3', '6', '7' or '8' is reported and skipped.
                // Any other status gets a stop request.
                if (info.SchemeStatus == '0' ||
             info.SchemeStatus == '3' ||
             info.SchemeStatus == '6' ||
             info.SchemeStatus == '7' ||
             info.SchemeStatus == '8')
                {
                    errorstr.AppendLine(string.Format("方案编号{0}方案状态处于初始化、暂停/修改后暂停、已终结、已删除状态，不能终结", info.SchemeNo));
                    continue;
                }

                // Stop sends a delete-type request carrying both the scheme and the strategy
                // number.
                var request = new StrategySchemeDeleteRequest(SecuUser)
                {
                    SchemeNo = info.SchemeNo,
                    StrategyNo = info.StrategyNo,
                };
                requests.Add(request);
            }

            if (string.IsNullOrEmpty(errorstr.ToString()))
            {
                if (MessageBox.Confirm("确定要终结这些方案吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                if (requests.Count == 0)
                {
                    MessageBox.Error(errorstr.ToString(), WPFResource.PromptInfo);
                    return;
                }

                if (
                    MessageBox.Confirm(errorstr + Environment.NewLine + "确定要终结这些方案吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // Stop is the one command here that re-queries the scheme list after success. The
            // reply of that query is not checked, and nothing is re-queried when any request
            // fails.
            var result = await StopPlan(requests);
            if (!string.IsNullOrEmpty(result))
            {
                MessageBox.Error(result, WPFResource.PromptInfo);
            }
            else
            {
                MessageBox.Success(string.Format("方案终结成功！"), WPFResource.PromptSucced);
                await Service.StrategySchemeQry();
            }
        }

        /// <summary>
        /// 撤销
        /// </summary>
        /// <returns></returns>
        async Task Withdraw()
        {
            List<StrategySchemeInfoQryResponse> selectedRows = new List<StrategySchemeInfoQryResponse>();
            lock (_syncRoot)
            {
                selectedRows = Service.StrategySchemeInfos.Where(i => i.IsChecked).ToList();
            }

            if (selectedRows.Count <= 0)
            {
                MessageBox.Error(WPFResource.NotSelectAnyResult, WPFResource.PromptInfo);
                return;
            }

            var errorstr = new StringBuilder();
            errorstr.Append(string.Empty);
            var requests = new List<StrategySchemeWithdrawRequest>();
            foreach (var info in selectedRows)
            {
                // Withdraw accepts rows in status '1' or '3'. Any other status is reported with
                // its SchemeNo and skipped.
                if (info.SchemeStatus != '1' &&
             info.SchemeStatus != '3')
                {
                    errorstr.AppendLine(string.Format("方案编号{0}方案状态处于运行中或暂停状态，才能撤销", info.SchemeNo));
                    continue;
                }

                // Unlike the other three requests, a withdraw request carries only SchemeNo and no
                // StrategyNo.
                var request = new StrategySchemeWithdrawRequest(SecuUser)
                {
                    SchemeNo = info.SchemeNo,
                };
                requests.Add(request);
            }

            if (string.IsNullOrEmpty(errorstr.ToString()))
            {
                if (MessageBox.Confirm("确定要撤销这些方案吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                if (requests.Count == 0)
                {
                    MessageBox.Error(errorstr.ToString(), WPFResource.PromptInfo);
                    return;
                }

                if (
                    MessageBox.Confirm(errorstr + Environment.NewLine + "确定要撤销这些方案吗？", WPFResource.Confirm) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // As in the other commands, the helper returns an empty string on full success and the
            // failure text otherwise.
            var result = await WithdrawProject(requests);

            if (!string.IsNullOrEmpty(result))
            {
                MessageBox.Error(result, WPFResource.PromptInfo);
            }
            else
            {
                MessageBox.Success(string.Format("方案撤销成功！"), WPFResource.PromptSucced);
            }
        }


        /// <summary>
        /// This only reloads the scheme list through the service. A failed query is shown to the
        /// user, and the list bound to the view depends on what the service holds.
        /// </summary>
        protected override async Task Refresh()
        {
            var reply = await Service.StrategySchemeQry();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, WPFResource.PromptInfo);
                return;
            }
        }
        /// <summary>
        /// Sends each pause request and collects failures. It returns an empty string when all
        /// succeed and a report when any fail, for example a header counting 4 selected, 3
        /// succeeded and 1 failed, followed by one line per failure.
        /// </summary>
        async Task<string> PausePlan(IList<StrategySchemePauseRequest> requests)
        {
            var sb = new StringBuilder();
            var failCount = 0;
            var successCount = 0;
            foreach (var requst in requests)
            {
                // Requests are awaited one after another, and a failed reply does not stop the
                // remaining requests from being sent.
                var reply = await SecuUser.Api.StrategySchemePause(requst);
                if (reply.HasError)
                {
                    failCount++;
                    sb.AppendLine(string.Format("方案暂停失败：方案编号{0}，失败原因：{1}", requst.SchemeNo,
                        reply.ErrorInfo));
                }
                else
                {
                    successCount++;
                }
            }

            if (failCount > 0)
            {
                // The summary header is inserted at position 0 after the loop, because the counts
                // are known only once every reply is in. It therefore sits above the per-scheme
                // failure lines.
                sb.Insert(0,
                    string.Format("此次方案暂停完成，共选中{0}个方案，{1}个方案暂停成功，{2}个方案暂停失败：\n", successCount + failCount, successCount,
                        failCount));
            }

            return sb.ToString();
        }
        /// <summary>
        /// Sends the recover (build) requests one at a time, keeping the same empty-on-success and
        /// summary-on-failure contract as PausePlan.
        /// </summary>
        async Task<string> RecoverProject(IList<StrategySchemeBuildRequest> requests)
        {
            var sb = new StringBuilder();
            var failCount = 0;
            var successCount = 0;
            foreach (var requst in requests)
            {
                // Each reply is checked on its own, so a partial batch can succeed for some
                // schemes and fail for others. Schemes that succeeded are not rolled back.
                var reply = await SecuUser.Api.StrategySchemeBuild(requst);
                if (reply.HasError)
                {
                    failCount++;
                    sb.AppendLine(string.Format("方案转入失败：方案编号{0}，失败原因：{1}", requst.SchemeNo,
                        reply.ErrorInfo));
                }
                else
                {
                    successCount++;
                }
            }

            if (failCount > 0)
            {
                sb.Insert(0,
                    string.Format("此次方案恢复完成，共选中{0}个方案，{1}个方案恢复成功，{2}个方案恢复失败：\n", successCount + failCount, successCount,
                        failCount));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sends the stop (delete) requests in sequence with the same reporting contract. Stop
        /// decides whether to re-query the scheme list based on whether this returns an empty
        /// string.
        /// </summary>
        async Task<string> StopPlan(IList<StrategySchemeDeleteRequest> requests)
        {
            var sb = new StringBuilder();
            var failCount = 0;
            var successCount = 0;
            foreach (var requst in requests)
            {
                var reply = await SecuUser.Api.StrategySchemeDelete(requst);
                if (reply.HasError)
                {
                    failCount++;
                    sb.AppendLine(string.Format("方案终结失败：方案编号{0}，失败原因：{1}", requst.SchemeNo,
                        reply.ErrorInfo));
                }
                else
                {
                    successCount++;
                }
            }

            if (failCount > 0)
            {
                // Example: 2 requests where the second fails give successCount 1 and failCount 1.
                // The header then reports 2 selected, 1 succeeded and 1 failed.
                sb.Insert(0,
                    string.Format("此次方案恢复完成，共选中{0}个方案，{1}个方案恢复成功，{2}个方案恢复失败：\n", successCount + failCount, successCount,
                        failCount));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="requests"></param>
        /// <returns></returns>
        async Task<string> WithdrawProject(IList<StrategySchemeWithdrawRequest> requests)
        {
            // Follows the same count-and-report loop as the other helpers, but calls the withdraw
            // API.
            var sb = new StringBuilder();
            var failCount = 0;
            var successCount = 0;
            foreach (var requst in requests)
            {
                var reply = await SecuUser.Api.StrategySchemeWithdraw(requst);
                if (reply.HasError)
                {
                    failCount++;
                    sb.AppendLine(string.Format("方案撤销失败：方案编号{0}，失败原因：{1}", requst.SchemeNo,
                        reply.ErrorInfo));
                }
                else
                {
                    successCount++;
                }
            }

            if (failCount > 0)
            {
                // The header appears only when at least one withdraw failed, so full success still
                // returns the empty string that Withdraw treats as success.
                sb.Insert(0,
                    string.Format("此次方案撤销完成，共选中{0}个方案，{1}个方案撤销成功，{2}个方案撤销失败：\n", successCount + failCount, successCount,
                        failCount));
            }

            return sb.ToString();
        }
    }
}
