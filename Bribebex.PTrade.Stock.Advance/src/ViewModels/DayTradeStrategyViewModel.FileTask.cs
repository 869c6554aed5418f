/*
 * Handles stock-portfolio tasks for the day-trade strategy view: submitting a portfolio task,
 * querying task details, and starting or pausing task details in batch. Each action first checks
 * local rows and collects one message per rejected row in a StringBuilder. It then either shows
 * those messages through MessageBox or awaits the matching server call and reports the result.
 * Start and pause copy SchemeDetailInfos under _lock before checking it, and after a successful
 * request they reload the detail list by awaiting ShowSchemeDetailInfos.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    ///     当日交易
    /// </summary>
    public partial class DayTradeStrategyViewModel : ToolPlugin
    {
        #region - Methods -

        /// <summary>
        /// 创建股票组合任务
        /// </summary>
        private async void CreateFileTask()
        {
            // Nothing happens without a selected strategy.
            if (StrategyInfo != null)
            {
                // Only rows with a positive ReportAmount are submitted, so rows left at zero are
                // skipped. An empty result means no row had a positive amount.
                var schemeCodes = SchemeCodeInfos.Where(p => p.ReportAmount > 0).ToList();
                if (schemeCodes.Count == 0)
                {
                    MessageBox.Error("非空股票数量为0,请至少选择1只股票进行任务提交", "提示");
                    return;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(string.Empty);
                List<DayTradeStrategySchemeCodeInfo> infos = new List<DayTradeStrategySchemeCodeInfo>();
                foreach (var info in schemeCodes)
                {
                    // Strategy 499 only needs a nonzero amount, while every other strategy needs
                    // at least 1000.
                    if (StrategyInfo.StrategyNo == 499)
                    {
                        if (info.ReportAmount == 0)
                        {
                            sb.AppendLine($"交易组合-{info.SchemeCode}:任务提交数量不能为0");
                            continue;
                        }
                    }
                    else
                    {
                        if (info.ReportAmount < 1000)
                        {
                            sb.AppendLine($"交易组合-{info.SchemeCode}:任务提交数量不能小于1000");
                            continue;
                        }
                    }

                    // The amount must be a whole multiple of 100. For example, 1050 fails because
                    // 1050 % 100 = 50, while 1100 passes. It also may not exceed CurrentAmount or
                    // SchemeEnableAmount.
                    if (info.ReportAmount % 100 != 0)
                    {
                        sb.AppendLine($"交易组合-{info.SchemeCode}:任务提交数量必须为100整数倍");
                        continue;
                    }

                    if (info.ReportAmount > info.CurrentAmount)
                    {
                        sb.AppendLine($"交易组合-{info.SchemeCode}:任务提交数量超过当前数量");
                        continue;
                    }

                    if (info.ReportAmount > info.SchemeEnableAmount)
                    {
                        sb.AppendLine($"交易组合-{info.SchemeCode}:任务提交数量超过组合可使用数量");
                        continue;
                    }

                    infos.Add(info);
                }

                // If any row fails, nothing is submitted. All failures are shown together, one per
                // line, so the user can correct every row at once.
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    MessageBox.Error(sb.ToString(), "提示");
                    return;
                }

                // Stock names are looked up from code and exchange type for every submitted row
                // before the request is sent.
                schemeCodes.ForEach(p =>
                {
                    p.StockName = MarketExchangeTypeHelper.GetStockName(p.SchemeCode, p.ExchangeType);
                });
                // Only rows that passed every check reach this call. When no error was collected,
                // that is the same set as schemeCodes.
                var res = await StrategySchemeEntrust(infos);
                if (res.HasError)
                {
                    MessageBox.Error(res.ErrorInfo, "提示");
                }
                else
                {
                    // On success, the returned SchemeNo is shown after formatting by
                    // GetEntrustNoView.
                    MessageBox.Success($"本次委托记录编号为{GetEntrustNoView(res.Response.SchemeNo)}的任务修改请求已提交,服务器正在处理中,请随后查询", "成功");
                }
            }
        }

        /// <summary>
        /// 查询组合任务
        /// </summary>
        private async void FileTaskQry()
        {
            // IsIdle stays false for the whole query and is set back to true whether or not the
            // query reported an error.
            IsIdle = false;
            var res = await ShowSchemeDetailInfos();
            if (res.HasError)
            {
                MessageBox.Error(res.ErrorInfo, "提示");
            }

            IsIdle = true;
        }

        /// <summary>
        /// 启动任务
        /// </summary>
        private async void StartTask()
        {
            List<StrategySchemeDetailQryResponse> lstData = new List<StrategySchemeDetailQryResponse>();
            // Rows are copied under _lock so the checks below run on a fixed snapshot. The
            // predicate accepts every row in SchemeDetailInfos.
            lock (_lock)
            {
                lstData = SchemeDetailInfos.Where(p =>true).ToList();
            }
            if (lstData.Count <= 0)
            {
                MessageBox.Error("请至少选择1条记录进行操作", "提示");
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(string.Empty);
            List<StrategySchemeDetailBuildRequest> infos = new List<StrategySchemeDetailBuildRequest>();
            foreach (var info in lstData)
            {
                // Only details in status '3' can be started. Any other row gets a message and is
                // left out of the request.
                if (info.SchemeDetailStatus != '3')
                {
                    sb.AppendLine($"明细编号为{info.SchemeDetailNo}的任务状态非“商户已上传股票”,无法启动");
                    continue;
                }

                StrategySchemeDetailBuildRequest req = new StrategySchemeDetailBuildRequest(SecuUser)
                {
                    SchemeDetailNo = info.SchemeDetailNo,
                    SchemeNo = info.SchemeNo,
                    StrategyNo =  info.StrategyNo
                };
                infos.Add(req);
            }

            // There are three outcomes. If no row was rejected, a plain confirmation is asked. If
            // some rows were rejected but others are valid, the rejections are shown and the user
            // chooses whether to go on with the rest. If every row was rejected, only the error is
            // shown.
            if (string.IsNullOrEmpty(sb.ToString()))
            {
                if (MessageBox.Confirm("确认要启动选中的任务吗？", "提示") != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                if (infos.Count == 0)
                {
                    MessageBox.Error(sb.ToString(), "提示");
                    return;
                }
                if (MessageBox.Confirm($"{sb}是否继续执行其它任务", "提示") !=
                    MessageBoxResult.Yes) return;
            }

            // The returned string carries the error. Null or empty means the batch was accepted.
            var res = await StrategySchemeDetailBuild(infos);
            if (!string.IsNullOrEmpty(res))
            {
                MessageBox.Error(res, "提示");
            }
            else
            {
                MessageBox.Success($"{string.Format("本次批量启动任务请求已经提交，系统正在异步处理，请在任务启动列表查询查看执行状态，失败的任务将通知您原因", String.Empty)}", "成功");
                // The list is reloaded so the new statuses of the started details are displayed.
                await ShowSchemeDetailInfos();
            }
        }

        /// <summary>
        /// 暂停任务
        /// </summary>
        private async void PauseTask()
        {
            List<StrategySchemeDetailQryResponse> lstData = new List<StrategySchemeDetailQryResponse>();
            lock (_lock)
            {
                lstData = SchemeDetailInfos.Where(p => true).ToList();
            }

            if (lstData.Count <= 0)
            {
                MessageBox.Error("请至少选择1条记录进行操作", "提示");
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(string.Empty);
            List<StrategySchemeDetailPauseRequest> infos = new List<StrategySchemeDetailPauseRequest>();
            foreach (var info in lstData)
            {
                // Only details in status 'e' can be paused. Other rows are reported and skipped.
                if (info.SchemeDetailStatus != 'e')
                {
                    sb.AppendLine($"明细编号为{info.SchemeDetailNo}的任务状态非“任务正在运行”,无法启动");
                    continue;
                }

                StrategySchemeDetailPauseRequest req = new StrategySchemeDetailPauseRequest(SecuUser)
                {
                    SchemeDetailNo = info.SchemeDetailNo,
                    SchemeNo = info.SchemeNo,
                    StrategyNo = info.StrategyNo
                };
                infos.Add(req);
            }

            // Uses the same three-way confirmation as starting tasks: a plain confirm, continue
            // with the valid rows, or an error only when none is valid.
            if (string.IsNullOrEmpty(sb.ToString()))
            {
                if (MessageBox.Confirm("确认要暂停选中的任务吗？", "提示") != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                if (infos.Count == 0)
                {
                    MessageBox.Error(sb.ToString(), "提示");
                    return;
                }
                if (MessageBox.Confirm($"{sb}是否继续执行其它任务", "提示") !=
                    MessageBoxResult.Yes) return;
            }

            // Null or empty means accepted. Otherwise the text is shown as the error and the list
            // is not reloaded.
            var res = await StrategySchemeDetailPause(infos);
            if (!string.IsNullOrEmpty(res))
            {
                MessageBox.Error(res, "提示");
            }
            else
            {
                MessageBox.Success($"{string.Format("本次批量暂停任务请求已经提交，系统正在异步处理，请在任务启动列表查询查看执行状态，失败的任务将通知您原因", String.Empty)}", "成功");
                await ShowSchemeDetailInfos();
            }
        }
        #endregion
    }
}
