/*
 * Runs a consumer loop that takes entrust query responses from a blocking queue and files each one
 * under its trade order. A response whose EntrustNo is already known replaces the stored response.
 * An unknown one is matched through its RequestId to a "tradeNo_strategyName" key and added as a
 * new entry. Under syncRoot, each change rebuilds the visible EntrustInfos list, then hands every
 * response for the same trade to that trade's record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 响应委托查询请求(需要根据子单Id与交易单的关系确定子单数据所属的交易单, 这个和网上交易客户端有所不同)
        /// </summary>
        private void HandleQryResponse()
        {
            // GetConsumingEnumerable blocks while the queue is empty, so this loop stays alive and
            // handles responses one at a time in arrival order.
            foreach (EntrustQryResponse entrustQryResponse in this.entrustQueue.GetConsumingEnumerable())
            {
                try
                {
                    //表示交易单号
                    string tradeNo = "";
                    MultiStrategyTradeEntrustInfo entrustInfo;
                    // A known EntrustNo means the entrust is already tied to a trade, so only its
                    // latest response is stored.
                    if (entrustInfoMap.TryGetValue(entrustQryResponse.EntrustNo, out entrustInfo))
                    {
                        lock (syncRoot)
                        {
                            tradeNo = entrustInfo.TradeNo;
                            this.entrustInfoMap[entrustQryResponse.EntrustNo].EntrustQryResponse = entrustQryResponse;
                            // The displayed list is rebuilt from the whole map each time: sorted
                            // descending by EntrustNo with IntComparer, passed through Filter,
                            // then swapped in as a new collection.
                            var entrustInfos = this.entrustInfoMap.Values.OrderByDescending(e => e.EntrustQryResponse.EntrustNo, new IntComparer()).ToList().FindAll(e => this.Filter(e));
                            this.EntrustInfos = new ObservableCollection<MultiStrategyTradeEntrustInfo>(entrustInfos);
                        }
                    }
                    else
                    {
                        //表示没有该成交数据,此时需要根据请求ID确定对应的交易单ID
                        string strategyInfo;
                        if (requestIdMap.TryGetValue(entrustQryResponse.RequestId, out strategyInfo))
                        {
                            // The stored key is split on '_': for "T1_Grid", tradeNo is "T1" and
                            // the strategy name is "Grid".
                            tradeNo = strategyInfo.Split('_')[0];
                            var strategyName2 = strategyInfo.Split('_')[1];
                            lock (syncRoot)
                            {
                                // The key is checked again under the lock before adding, so an
                                // existing entry is never overwritten here.
                                if (!entrustInfoMap.ContainsKey(entrustQryResponse.EntrustNo))
                                {
                                    //借助策略名称确定具体策略类型
                                    var newStrategyInfo = new MultiStrategyTradeEntrustInfo();
                                    newStrategyInfo.TradeNo = tradeNo;
                                    newStrategyInfo.StrategyName = strategyName2;
                                    newStrategyInfo.EntrustQryResponse = entrustQryResponse;
                                    this.entrustInfoMap.Add(entrustQryResponse.EntrustNo, newStrategyInfo);
                                }
                                var entrustInfos = this.entrustInfoMap.Values.OrderByDescending(e => e.EntrustQryResponse.EntrustNo, new IntComparer()).ToList().FindAll(e => this.Filter(e));
                                this.EntrustInfos = new ObservableCollection<MultiStrategyTradeEntrustInfo>(entrustInfos);
                            }
                        }
                    }
                    // If neither map matched, tradeNo stays empty and the trade update is skipped,
                    // but TriggerFilter still runs.
                    MultiStrategyTradeInfo tradeInfo;
                    //确定出tradeNos
                    if (!string.IsNullOrEmpty(tradeNo) && this.tradeInfoMap.TryGetValue(tradeNo, out tradeInfo))
                    {
                        // Collects every response in the map for this tradeNo, the current one
                        // included, so UpdateBusinessData always receives the trade's full entrust
                        // set.
                        List<EntrustQryResponse> tradeEntrusts = new List<EntrustQryResponse>();
                        foreach (var entry in entrustInfoMap)
                        {
                            if (entry.Value.TradeNo == tradeNo)
                            {
                                tradeEntrusts.Add(entry.Value.EntrustQryResponse);
                            }
                        }
                        tradeInfo.UpdateBusinessData(tradeEntrusts);
                    }
                    TriggerFilter();
                }
                catch (Exception ex)
                {
                    // A failure is logged and the loop moves on to the next queued response.
                    LogHelper.LogError(string.Format("TriggerEvent {0}", ex.Message), null);
                }
            }     
        }
    }
}
