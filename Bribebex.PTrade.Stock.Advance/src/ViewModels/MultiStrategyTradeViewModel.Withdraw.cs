/*
 * Lets the user cancel this panel's orders one at a time or as a batch, and rebuilds the panel's
 * order list from the account's order query. Each cancel asks for confirmation and shows its
 * outcome in a message box. EntrustInfos is read and replaced only while syncRoot is held.
 * QueryEntrustInfo matches each queried order to its entrustInfoMap entry by order number, which
 * supplies TradeNo and StrategyName.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Timer = System.Timers.Timer;
using System.Linq;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Controls;
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多策略量化交易
    /// </summary>
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 执行委托撤销
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        public async Task ExecEntrustInfoWithdraw(MultiStrategyTradeEntrustInfo entrustInfo)
        {
            // A null entry, or an order the last query marked as not cancellable, returns quietly
            // before any dialog appears.
            if (entrustInfo == null)
                return;

            if (!entrustInfo.EntrustQryResponse.CanCancel)
                return;

            if (MessageBox.Confirm(string.Format("确定要撤销单据编号:{0}?", GetEntrustNoView(entrustInfo.EntrustQryResponse.EntrustNo)), "黍贝多策略交易") != MessageBoxResult.Yes)
                return;

            // The stored query response is passed to WithdrawEntrust, and the result message is
            // shown only after the call returns.
            var response = await WithdrawEntrust(entrustInfo.EntrustQryResponse);
            if (response.HasError)
                MessageBox.Error(response.ErrorInfo, "委托撤销失败");
            else
                MessageBox.Success("委托撤销成功", "黍贝多策略交易");
        }

        /// <summary>
        /// 执行批量委托撤销
        /// </summary>
        /// <returns></returns>
        public async Task ExecBatchEntrustInfoWithdraw()
        {
            if (MessageBox.Confirm("确定要批量撤销可撤委托单？", "黍贝多策略交易") != MessageBoxResult.Yes)
                return;

            var entrustInfos = new List<MultiStrategyTradeEntrustInfo>();
            lock (syncRoot)
            {
                // ToList copies the collection while the lock is held, so Filter runs over a
                // snapshot. The resulting list is used outside the lock.
                entrustInfos = EntrustInfos.ToList().FindAll(Filter);
            }

            if (entrustInfos.Count == 0)
            {
                MessageBox.Info("无可撤委托单", "信息提示");
                return;
            }

            string resultInfo = string.Empty;
            if (entrustInfos.Count > 0)
            {
                var withdrawRequests = entrustInfos.Select(CreateWithdrawRequest).ToList();
                // All requests go in one call. The message reports SuccessNum from the response,
                // not the number of requests sent.
                var response = await SecuUser.BatchWithdraw(withdrawRequests);
                if (response.HasError)
                    resultInfo = string.Format("委托撤销失败：{0}", response.ErrorInfo);
                else
                    resultInfo = string.Format("成功批量撤销 {0} 个委托单。", response.Response.SuccessNum);
            }

            MessageBox.Info(resultInfo, "信息提示");
        }

        /// <summary>
        /// 查询委托信息
        /// </summary>
        /// <returns></returns>
        public async Task QueryEntrustInfo()
        {
            // IsIdle stays false from the start of the query until the list has been rebuilt.
            IsIdle = false;
            Predicate<EntrustQryResponse> match = IsReceiveResponse;
            await SecuUser.TradeData.QueryEntrustInfo();
            // IsReceiveResponse chooses which account orders come back, and the entrustInfoMap
            // check below narrows them further.
            var entrustInfos = SecuUser.TradeData.GetEntrustInfos(match);
            lock (syncRoot)
            {
                // The old collection is cleared and then replaced by a new instance built from
                // list. Both steps happen under syncRoot, so a batch cancel never reads a
                // half-built list.
                EntrustInfos.Clear();
                List<MultiStrategyTradeEntrustInfo> list = new List<MultiStrategyTradeEntrustInfo>();
                foreach (EntrustQryResponse entrustInfo in entrustInfos)
                {
                    // Only orders recorded in entrustInfoMap belong to this panel. All other
                    // orders of the account are skipped.
                    if (!entrustInfoMap.ContainsKey(entrustInfo.EntrustNo)) continue;

                    var multiStrategyTradeEntrustInfo = new MultiStrategyTradeEntrustInfo();
                    multiStrategyTradeEntrustInfo.TradeNo = entrustInfoMap[entrustInfo.EntrustNo].TradeNo;
                    multiStrategyTradeEntrustInfo.StrategyName = entrustInfoMap[entrustInfo.EntrustNo].StrategyName;
                    multiStrategyTradeEntrustInfo.EntrustQryResponse = entrustInfo;
                    list.Add(multiStrategyTradeEntrustInfo);
                    // The map entry also keeps the latest response, next to its TradeNo and
                    // StrategyName.
                    entrustInfoMap[entrustInfo.EntrustNo].EntrustQryResponse = entrustInfo;
                }

                EntrustInfos = new ObservableCollection<MultiStrategyTradeEntrustInfo>(list);
            }

            IsIdle = true;
        }



    }
}
