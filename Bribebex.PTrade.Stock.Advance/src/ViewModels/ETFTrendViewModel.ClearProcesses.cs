/*
 * Clears finished ETF trend-arbitrage processes after the user confirms, and keeps the selected
 * trade number in step with the current process. For each finished process, ClearFinishedProcesses
 * drops it from ProcessInfos, from ETFTrendViewModels (by trade number) and from TradeNoInfos,
 * moving the selection to the "申购" entry if it was the one removed. CodeChanged selects the
 * TradeNoInfos entry whose key matches ProcessInfo.TradeNo.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF趋势套利
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 方法

        #region 操作

        #region ClearFinishedProcesses

        /// <summary>
        /// 清除已完成的进程
        /// </summary>
        private void ClearFinishedProcesses()
        {
            if (Bribebex.WPF.Core.MessageBox.Confirm("MSG_CONFIRM_CLEAR_PROCESSES", "CAPTION_CONFIRM") != MessageBoxResult.Yes)
            {
                return;
            }
            if (ProcessInfos.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Warn("MSG_NO_PROCESS", "CAPTION_WARN");
                return;
            }
            if (!ProcessInfos.Any(item => item.Status == "STATUS_FINISHED"))
            {
                Bribebex.WPF.Core.MessageBox.Warn("MSG_NO_FINISHED_PROCESS", "CAPTION_WARN");
                return;
            }
            // Snapshot into a separate list so that removing from ProcessInfos inside the loop
            // does not change the sequence being iterated.
            List<ETFProcessInfo> finishedProcessInfos = ProcessInfos.Where(item => item.Status == "STATUS_FINISHED").ToList();
            for (int i = 0; i < finishedProcessInfos.Count; i++)
            {
                ETFProcessInfo finishedProcessInfo = finishedProcessInfos[i];
                ProcessInfos.Remove(finishedProcessInfo);
                // The trade number's string form is the key into TradeNoInfos, so trade number
                // 1203 matches TradeNoKey "1203".
                int tradeNo = (int)finishedProcessInfo.TradeNo;
                ETFTrendViewModels.Remove(tradeNo);
                ETFTradeNoInfo tradeNoInfo = TradeNoInfos.FirstOrDefault(item => item.TradeNoKey == tradeNo.ToString());
                // When the removed entry is the current selection, the selection moves to the "申购"
                // entry before removal, so TradeNoInfo does not keep referring to an item no
                // longer in the list.
                if (TradeNoInfo.TradeNoKey == tradeNoInfo.TradeNoKey)
                {
                    TradeNoInfo = TradeNoInfos.FirstOrDefault(item => item.TradeNoKey == "申购");
                }
                TradeNoInfos.Remove(tradeNoInfo);
            }
        }

        #endregion

        #region QueryDetails(根据账户编号查询ETF详细信息)

        #endregion

        #region Clear(清除数据)

        #endregion

        #region SetActualPrice

        #endregion

        #region TradeNoChanged

        #endregion

        #region AutoPurchase

        #endregion

        #region SubscripeTradingComplete

        #endregion

        #region CodeChanged

        /// <summary>
        /// 代码变更
        /// </summary>
        private void CodeChanged()
        {
            if (ProcessInfo == null)
            {
                return;
            }
            // Already in step, so the reassignment is skipped.
            if (ProcessInfo.TradeNo.ToString() == TradeNoInfo.TradeNoKey)
            {
                return;
            }
            // FirstOrDefault returns null when no entry has this trade number.
            TradeNoInfo = TradeNoInfos.FirstOrDefault(item => item.TradeNoKey == ProcessInfo.TradeNo.ToString());
        }

        #endregion

        #endregion

        #endregion
    }
}
