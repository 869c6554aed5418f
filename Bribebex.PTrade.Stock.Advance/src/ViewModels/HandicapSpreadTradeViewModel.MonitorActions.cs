/*
 * Handles user actions on the stocks watched in spread-trade monitor groups. ProcessAddToAction
 * checks the shown quote against the monitor settings and rejects stocks that are already
 * monitored. It then fetches stock info, builds a monitor record and adds it, under a lock, both
 * to the current group and to a lookup keyed by stock code. StartMonitor and StopMonitor subscribe
 * or unsubscribe snapshots for each record's stock and optional target before starting or stopping
 * the record. The other batch methods loop over the selected records, write one group log line and
 * set IsReady, while the withdraw methods cancel entrusts through BatchWithdraw.
 */
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 委托添加到报表
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        async void ProcessAddToAction()
        {
            // The null test short-circuits before ProdCode is read, and the stock being shown must
            // be the same as StockCode.
            if (QuoteCode == null || StockCode != QuoteCode.ProdCode)
            {
                MessageBox.Info(@"手动跳转的股票不能和当前监控股票不一致！", @"优矿数据提示");
                return;
            }
            // The target is only checked when a target code is set; a null TargetQuoteCode gives a
            // null ProdCode, which fails against any non-empty code.
            if (!string.IsNullOrEmpty(MonitorParameter.TargetStockCode))
            {
                if (TargetQuoteCode?.ProdCode != MonitorParameter.TargetStockCode)
                {
                    MessageBox.Info(@"手动跳转的标的股票不能和当前监控的标的股票不一致！", @"优矿数据提示");
                    return;
                }
            }
            // A failed parameter check ends the action here without any message from this method.
            if (!MonitorParameter.ValidCheck(false))
                return;
            //监控股票已经存在
            HandicapSpreadTradeMonitorInfo monitorInfo;
            // TryGetValue leaves monitorInfo null when the code is absent, so a non-null result
            // means the stock is already monitored and is rejected, keeping one record per code.
            _groupMonitorInfo.TryGetValue(QuoteCode.ProdCode, out monitorInfo);
            if (monitorInfo != null)
            {
                HandicapSpreadTradeGroupInfo groupInfo;

                // When the group id has no entry in _monitorGroupInfos, the message shows the raw
                // GroupId instead of a title.
                _monitorGroupInfos.TryGetValue(monitorInfo.GroupId, out groupInfo);
                if (groupInfo != null)
                    MessageBox.Info(string.Format(@"股票监控已经分配到【{0}】分组中！", groupInfo.Title), @"优矿数据提示");
                else
                    MessageBox.Info(string.Format(@"股票监控已经分配到【{0}】分组中！", monitorInfo.GroupId), @"优矿数据提示");
                return;
            }
            // The converted exchange type is only used for the query; the record below stores the
            // ExchangeType returned in the response.
            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            var ret = await GetStockInfo(exchangeType, QuoteCode.ProdCode);
            if (ret.HasError)
            {
                MessageBox.Error(ret.ErrorInfo, @"错误提示");
                return;
            }
            // The price step comes from the stock type, the exchange type and the user's node
            // type; TimeInterval is taken from _parameter rather than MonitorParameter; both
            // percent inputs are stored divided by 100.
            monitorInfo = new HandicapSpreadTradeMonitorInfo
            {
                GroupId = CurrentGroup.Id,
                StockCode = QuoteCode.ProdCode,
                StockName = (QuoteCode as QuoteSnapshot)?.Name,
                MarketCode = QuoteCode.MarketCode,
                ExchangeType = ret.Response.ExchangeType,
                PriceInterval = TradeHelper.GetPriceStep(ret.Response.StockType, ret.Response.ExchangeType, SecuUser.NodeType),
                TimeInterval = _parameter.TimeInterval,
                MonitorParameter = new HandicapSpreadTradeMonitorParameter
                {
                    TargetStockCode = TargetQuoteCode?.ProdCode,
                    TargetMarketCode = TargetQuoteCode?.MarketCode,
                    TargetStockName = (TargetQuoteCode as QuoteSnapshot)?.Name,
                    BuyBasis = MonitorParameter.BuyBasis,
                    SellBasis = MonitorParameter.SellBasis,
                    TargetUpPercent = MonitorParameter.TargetUpPercent / 100,
                    TargetDownPercent = MonitorParameter.TargetDownPercent / 100,
                    SpreadPitfall = MonitorParameter.SpreadPitfall,
                    EntrustAmount = MonitorParameter.EntrustAmount
                }
            };
            // The quote callback is attached before the record enters the shared collections.
            monitorInfo.SetHandleMonitorAction(HandleUpdateQuote);
            lock (_lockObject)
            {
                CurrentGroup.MonitorInfos.Add(monitorInfo);
                // The group list and the code-keyed lookup are updated together under the lock, so
                // a stock is never in one without the other; a key already present in _groupMonitorInfo
                // makes Add throw.
                _groupMonitorInfo.Add(monitorInfo.StockCode, monitorInfo);
            }
        }

        /// <summary>
        /// 执行股票监控
        /// </summary>
        /// <param name="infos"></param>
        public void StartMonitor(IEnumerable<HandicapSpreadTradeMonitorInfo> infos)
        {
            // The title is read once for the final log line and is null when there is no current
            // group.
            string groupName = CurrentGroup?.Title;
            foreach (var info in infos)
            {
                // Each record has its own try, so one failed subscription or start is logged with
                // the stock code, name and exception message, and the loop goes on.
                try
                {
                    // The snapshot for the stock, and for its target when one is set, is
                    // subscribed before the record starts.
                    SubscribeSnapshot(new QuoteCode(info.StockCode, info.MarketCode));
                    if (!string.IsNullOrEmpty(info.MonitorParameter.TargetStockCode))
                    {
                        SubscribeSnapshot(new QuoteCode(info.MonitorParameter.TargetStockCode, info.MonitorParameter.TargetMarketCode));
                    }
                    info.StartMonitor();
                }
                catch (Exception ex)
                {
                    LogPlugin.AddLog(string.Format(@"【{0}-{1}】，监控失败，参数：{2}", info.StockCode, info.StockName, ex.Message));
                }
            }
            LogPlugin.AddLog(string.Format(@"【{0}】，监控开启……", groupName), HSLogLevel.Info);
            // IsReady is set after the loop even when some records failed.
            IsReady = true;
        }

        /// <summary>
        /// 停止执行股票监控
        /// </summary>
        /// <param name="infos"></param>
        public virtual void StopMonitor(List<HandicapSpreadTradeMonitorInfo> infos)
        {
            // Mirrors StartMonitor: both snapshots are unsubscribed before the record stops, with
            // the same per-record error logging.
            string groupName = CurrentGroup?.Title;
            foreach (var info in infos)
            {
                try
                {
                    CancelSubscribeSnapshot(new QuoteCode(info.StockCode, info.MarketCode));
                    if (!string.IsNullOrEmpty(info.MonitorParameter.TargetStockCode))
                    {
                        CancelSubscribeSnapshot(new QuoteCode(info.MonitorParameter.TargetStockCode, info.MonitorParameter.TargetMarketCode));
                    }
                    info.StopMonitor();
                }
                catch (Exception ex)
                {
                    LogPlugin.AddLog(string.Format(@"【{0}-{1}】，取消监控失败，参数：{2}", info.StockCode, info.StockName, ex.Message));
                }
            }
            LogPlugin.AddLog(string.Format(@"【{0}】，监控结束……", groupName), HSLogLevel.Info);
            IsReady = true;
        }

        /// <summary>
        /// 重置执行股票监控
        /// </summary>
        /// <param name="infos"></param>
        public void ResetMonitor(List<HandicapSpreadTradeMonitorInfo> infos)
        {
            string groupName = CurrentGroup?.Title;
            // Reset only touches the records and leaves subscriptions as they are; with no try, an
            // exception stops the loop and skips the log line and IsReady.
            foreach (var info in infos)
            {
                info.ResetMonitor();
            }
            LogPlugin.AddLog(string.Format(@"【{0}】，重置监控完成……", groupName), HSLogLevel.Info);
            IsReady = true;
        }

        /// <summary>
        /// 修改所有选中项的监控参数
        /// </summary>
        /// <param name="infos"></param>
        public void ModifyMonitorParameter(List<HandicapSpreadTradeMonitorInfo> infos)
        {
            // The dialog is seeded from the first record's parameters, so infos must not be empty
            // or the indexer throws.
            var form = new HandicapSpreadTradeModifyViewModel(infos[0].MonitorParameter);
            bool? bl = WindowManager.ShowDialog(form, null, true, false);
            // Only an explicit true result applies the edited parameter to every selected record;
            // false or null leaves them all unchanged.
            if (bl != null && bl == true)
            {
                foreach (var info in infos)
                {
                    info.UpdateMonitorParameter(form.MonitorParameter, true);
                }
            }
        }

        /// <summary>
        /// 撤销所有选中的委托信息
        /// </summary>
        /// <param name="infos"></param>
        public void WithdrawInfos(List<HandicapSpreadTradeMonitorInfo> infos)
        {
            string groupName = CurrentGroup?.Title;
            foreach (var info in infos)
            {
                // No try here, so an exception from one record stops the remaining withdrawals.
                WithdrawInfo(info);
            }
            LogPlugin.AddLog(string.Format(@"【{0}】，撤销监控完成……", groupName), HSLogLevel.Info);
            IsReady = true;
        }

        /// <summary>
        /// 以买一价卖出所有选中的股票
        /// </summary>
        /// <param name="infos"></param>
        public void BidOneSellingInfos(List<HandicapSpreadTradeMonitorInfo> infos)
        {
            string groupName = CurrentGroup?.Title;
            foreach (var info in infos)
            {
                // Uses the same clearing routine as ClearingInfos, told apart only by the
                // BidOneSelling status.
                CommonClearing(info, HandicapSpreadEntrustStatus.BidOneSelling);
            }
            LogPlugin.AddLog(string.Format(@"【{0}】，卖出完成……", groupName), HSLogLevel.Info);
            IsReady = true;
        }

        /// <summary>
        /// 清仓当前监控的股票
        /// </summary>
        /// <param name="infos"></param>
        public void ClearingInfos(List<HandicapSpreadTradeMonitorInfo> infos)
        {
            string groupName = CurrentGroup?.Title;
            foreach (var info in infos)
            {
                // The Clearing status is what sets this apart from BidOneSellingInfos.
                CommonClearing(info, HandicapSpreadEntrustStatus.Clearing);
            }
            LogPlugin.AddLog(string.Format(@"【{0}】，清仓监控完成……", groupName), HSLogLevel.Info);
            IsReady = true;
        }

        /// <summary>
        /// 委托撤单操作
        /// </summary>
        /// <param name="entrustInfo"></param>
        public async Task WithdrawEntrust(EntrustQryResponse entrustInfo)
        {
            // A null entrust is ignored without a message.
            if (entrustInfo != null)
            {
                if (!entrustInfo.CanCancel)
                {
                    MessageBox.Info(@"该委托已经不能撤单！", @"优矿数据提示");
                    return;
                }
                // The single entrust is wrapped in a list so the batch withdraw call can be
                // reused.
                var list = new List<EntrustQryResponse>
                {
                   entrustInfo
                };
                var response = await BatchWithdraw(list);

                // Only errors are reported; a successful withdrawal shows nothing.
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, @"错误提示");
                }
            }
        }

        /// <summary>
        /// 撤销所有委托操作
        /// </summary>
        public async Task WithdrawAllWaitingInfo()
        {
            // Selects every stored entrust whose CanCancel is true; an empty result shows a notice
            // and sends no request.
            var list = DataService.GetSecuEntrustInfos(y => y.CanCancel);
            if (list.Count == 0)
            {
                MessageBox.Info(@"目前没有任何委托可撤销！", @"优矿数据提示");
                return;
            }
            var response = await BatchWithdraw(list);
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, @"错误提示");
            }
        }

        /// <summary>
        /// 撤销所有委托操作
        /// </summary>
        public async Task WithdrawAllInfo()
        {
            // Same filter and flow as WithdrawAllWaitingInfo: all cancellable entrusts go to one
            // batch withdraw, and only an error is shown.
            var list = DataService.GetSecuEntrustInfos(y => y.CanCancel);
            if (list.Count == 0)
            {
                MessageBox.Info(@"目前没有任何委托可撤销！", @"优矿数据提示");
                return;
            }
            var response = await BatchWithdraw(list);
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, @"错误提示");
            }
        }
    }
}
