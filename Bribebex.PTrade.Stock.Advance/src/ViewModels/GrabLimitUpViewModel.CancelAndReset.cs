/*
 * Cancels the orders a triggered entry placed, resets all monitoring state, and switches the view
 * between ordinary and credit (margin) trading. The cancel path picks the securities user or the
 * margin user by the triggered entry's type. It builds withdraw requests only for orders the local
 * trade data still marks cancellable, then sends them as one batch. Reset and the credit toggle
 * both share `_marginTargetStocks`: it is emptied or reloaded, then handed to `EntrustPanel` as
 * its target stock list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.Log;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        /// <summary>
        /// Fire-and-forget because it is `async void`, so callers cannot await it or catch its
        /// exceptions. An entrust type of '0' takes the `SecuUser` path, and any other value takes
        /// the `CreUser` margin path. Both paths build requests, write one count log, and withdraw
        /// only when at least one request exists.
        /// </summary>
        private async void CancelTriggeredEntrusts(GrabLimitUpTriggeredInfo triggeredInfo)
        {
            if (triggeredInfo.EntrustType == '0')
            {
                var entrusts = new List<WithdrawRequest>();
                for (var i = 0; i < triggeredInfo.EntrustNos.Count; i++)
                {
                    var entrustNo = triggeredInfo.EntrustNos[i];
                    // Order numbers missing from the user's entrust dictionary, or no longer
                    // cancellable, are skipped. For example, with three triggered numbers of which
                    // one has already filled, only two requests are built.
                    if (!this.SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out var entrust) ||
                        !entrust.CanCancel)
                        continue;
                    var req = new WithdrawRequest(SecuUser)
                    {
                        EntrustNo = entrust.EntrustNo,
                        EntrustProp = entrust.EntrustProp,
                        ExchangeType = entrust.ExchangeType
                    };
                    entrusts.Add(req);
                }
                // The log carries the stock code, the triggered count and the built-request count,
                // so any gap between the two counts shows how many orders were skipped.
                var logInfo = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132270), triggeredInfo.StockCode, triggeredInfo.EntrustNos.Count, entrusts.Count);
                this.LogPlugin.AddLog(logInfo, HSLogLevel.Debug);
                this.LogInfo(logInfo);
                if (entrusts.Count > 0)
                {
                    var batchRep = await this.SecuUser.BatchWithdraw(entrusts);
                    // On error the log shows the error info; otherwise it shows the success count
                    // from the batch response.
                    var wdLog = batchRep.HasError ? string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(36808), triggeredInfo.StockCode, batchRep.ErrorInfo) : string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132328), triggeredInfo.StockCode, batchRep.Response.SuccessNum);
                    this.LogPlugin.AddLog(wdLog, HSLogLevel.Debug);
                    this.LogInfo(wdLog);
                }
            }
            else
            {
                var entrusts = new List<MarginWithdrawRequest>();
                for (var i = 0; i < triggeredInfo.EntrustNos.Count; i++)
                {
                    var entrustNo = triggeredInfo.EntrustNos[i];
                    // The `CreUser` null check runs on each iteration. If it is null, every number
                    // is skipped, the list stays empty, and only the count log is written.
                    if (this.CreUser == null || !this.CreUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out var entrust) ||
                        !entrust.CanCancel)
                        continue;
                    // Margin withdrawals also carry the user's asset property and the original
                    // order's entrust type and buy/sell direction.
                    var req = new MarginWithdrawRequest(CreUser)
                    {
                        EntrustNo = entrust.EntrustNo,
                        EntrustProp = entrust.EntrustProp,
                        AssetProp = CreUser.AssetProp,
                        ExchangeType = entrust.ExchangeType,
                        EntrustType = entrust.EntrustType,
                        EntrustBS = entrust.EntrustBS
                    };
                    entrusts.Add(req);
                }
                var logInfo = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132270), triggeredInfo.StockCode, triggeredInfo.EntrustNos.Count, entrusts.Count);
                this.LogPlugin.AddLog(logInfo, HSLogLevel.Debug);
                this.LogInfo(logInfo);
                if (entrusts.Count > 0)
                {
                    var batchRep = await this.CreUser.BatchWithdraw(entrusts);
                    var wdLog = batchRep.HasError ? string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(36808), triggeredInfo.StockCode, batchRep.ErrorInfo) : string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132328), triggeredInfo.StockCode, batchRep.Response.SuccessNum);
                    this.LogPlugin.AddLog(wdLog, HSLogLevel.Debug);
                    this.LogInfo(wdLog);
                }
            }
        }
        /// <summary>
        /// On error the user is shown the message and _marginTargetStocks keeps its previous value.
        /// </summary>
        private async Task QueryMarginTargetStockInfos()
        {
            var req = new MarginTargetStockInfoQryRequest(CreUser);
            var rep = await CreUser.Api.QueryMarginTargetStockInfo(req);
            if (rep.HasError)
            {
                MessageBox.Error(rep.ErrorInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            // The field is replaced only on success.
            _marginTargetStocks = rep.Result;
        }
        /// <summary>
        /// Clears every monitor, trigger, snapshot and forbid-code dictionary and replaces the
        /// bound collections with fresh empty ones. Monitoring stops before the reloads begin.
        /// </summary>
        private async void ResetMonitorData()
        {
            this.LogPlugin.AddLog(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132368), HSLogLevel.Debug);
            this._monitorInfoDict.Clear();
            this.IsMonitoring = false;
            this._triggeredInfoDict.Clear();
            this._snapshotDict.Clear();
            this.MonitorInfos = new ObservableCollection<GrabLimitUpMonitorInfo>();
            this.CustomMonitorInfos = new ObservableCollection<GrabLimitUpMonitorInfo>();
            this._forbidCodeInfoDict.Clear();
            this.ForbidCodeInfos = new ObservableCollection<GrabLimitUpForbidCodeInfo>();
            this._customMonitorInfoDict.Clear();
            // Emptied first, so an empty list reaches the panel when the query is skipped (no
            // credit user, or a Granary node) or when it fails.
            this._marginTargetStocks = new List<MarginTargetStockInfoQryResponse>();
            if (this.UseCredit)
            {
                if (this.CreUser != null && CreUser.NodeType != NodeType.Granary)
                    await this.QueryMarginTargetStockInfos();
                this.EntrustPanel.TargetStockInfos = _marginTargetStocks;
            }

            this.LogPlugin.AddLog(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132404), HSLogLevel.Debug);
        }
        /// <summary>
        /// When credit is checked, shows a one-time tip, then validates the credit account. On
        /// failure the box is unchecked and the method returns without changing `UseCredit`. Both
        /// exits set `IsReady` and clear `TipInfo`.
        /// </summary>
        private async Task ApplyUseCreditAsync()
        {
            if (this.UseCreditChecked)
            {
                if (!this._creditTipShown)
                {
                    string hits = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132428);
                    // Uses the credit user when present, otherwise the securities user. The cast
                    // gives both operands of `??` the same type.
                    var sendUser = (User)this.CreUser ?? this.SecuUser;
                    // The Granary node type selects a different tip text.
                    if (sendUser.NodeType == NodeType.Granary)
                        hits = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(132546);
                    MessageBox.Info(hits, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    this._creditTipShown = true;
                }

                if (!CheckCreditAccount())
                {
                    this.UseCreditChecked = false;
                    this.IsReady = true;
                    this.TipInfo = string.Empty;
                    return;
                }
            }


            // When credit was unchecked, this turns `UseCredit` off, and no queries or refreshes
            // follow.
            this.UseCredit = this.UseCreditChecked;
            if (this.UseCredit)
            {
                if (this.CreUser.NodeType != NodeType.Granary)
                    await this.QueryMarginTargetStockInfos();
                this.EntrustPanel.TargetStockInfos = _marginTargetStocks;
                // `First()` requires each margin view to have at least one panel; with none it
                // throws.
                await this.MarginEntrustQueryView.Panels.First().OnRefresh();
                await this.MarginCapitalQueryView.Panels.First().OnRefresh();
            }

            // Set on both enable and disable, so the entrust panel follows the checkbox.
            this.EntrustPanel.UseCredit = this.UseCreditChecked;

            this.IsReady = true;
            this.TipInfo = string.Empty;
        }
    }
}
