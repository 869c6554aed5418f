/*
 * Cancels and places orders for the spread-trading view model, working from the order list that
 * DataService holds. RefreshSecuEntrustInfos reloads that list and hands each stock's orders to
 * its monitor in _groupMonitorInfo. WithdrawBuy and WithdrawBuyOver cancel pending 融资买入 orders,
 * the second only once the clock passes a configured cutoff. Clearing and ClearingBack cancel a
 * monitor's working orders for code '2' or '1'. CommonClearing guards a monitor's EntrustStatus
 * around OneSellClearing, which cancels working '2' orders, prices a new order from the quote
 * snapshot and sends it for the whole position.
 */
using TORREBEX.Log;
using QUABERIX.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 刷新一笔委托
        /// </summary>
        private async Task RefreshSecuEntrustInfos()
        {
            // IsIdle stays false for the whole refresh and is set back only after the await
            // completes.
            IsIdle = false;

            await DataService.RefreshSecuEntrustInfos();

            IsIdle = true;

            // Orders in the 四清委托 state are left out. Grouping is by stock code and Marker, so a
            // stock with two Marker values yields two groups.
            var entrustInfoGroups = DataService.GetSecuEntrustInfos(e => e.CurrentState != EntrustCurrentState.四清委托).GroupBy(e => new
            {
                e.StockCode,
                e.Marker
            });
            foreach (var entrustInfoGroup in entrustInfoGroups)
            {
                // Monitors are keyed by stock code only, so a stock with orders under several
                // Markers gets one UpdateEntrustInfos call per Marker group. Stocks with no
                // monitor are ignored.
                if (_groupMonitorInfo.ContainsKey(entrustInfoGroup.Key.StockCode))
                {
                    _groupMonitorInfo[entrustInfoGroup.Key.StockCode].UpdateEntrustInfos(entrustInfoGroup.ToList());
                }
            }
        }

        private async Task WithdrawBuy()
        {
            var entrustInfos = DataService.GetSecuEntrustInfos(e =>
                {
                    // An order is kept only if it is a 融资买入 order and is not fully filled,
                    // awaiting partial-fill confirmation, cancelled, rejected or 四清委托.
                    if (e.CurrentState == EntrustCurrentState.全部成交
                        || e.CurrentState == EntrustCurrentState.部分成交待确认 || e.CurrentState == EntrustCurrentState.已撤单 || e.CurrentState == EntrustCurrentState.四清委托
                        || e.CurrentState == EntrustCurrentState.已拒绝 || e.BUsiness != EntrustBusiness.融资买入)
                    {
                        return false;
                    }

                    return true;
                })
                .ToList();

            // With nothing to cancel, BatchWithdraw is not called at all.
            if (entrustInfos.Count <= 0)
            {
                return;
            }

            await BatchWithdraw(entrustInfos);
        }

        private async void WithdrawBuyOver()
        {
            var nowTime = DateTime.Now; //获取当前时间 
            // The time becomes an HHmmss integer, e.g. 14:55:30 gives 145530, so it compares
            // numerically with WithdrawBuyTime in the same form.
            var nowTime1 = Convert.ToInt32(nowTime.ToString("HHmmss"));

            if (nowTime1 < _parameter.WithdrawBuyTime)
            {
                return;
            }

            // The timer is stopped before any cancelling, so the cutoff handling goes no further
            // than this.
            _timer?.Stop();

            LogPlugin.AddLog("尾盘处理时间到：未成交的融资买入进行撤单", HSLogLevel.Operation);

            // This uses the same filter as WithdrawBuy but reads DataService.SecuEntrustInfos
            // directly rather than calling GetSecuEntrustInfos.
            var entrustInfos = DataService.SecuEntrustInfos.Where(e =>
                {
                    if (e.CurrentState == EntrustCurrentState.全部成交
                        || e.CurrentState == EntrustCurrentState.部分成交待确认 || e.CurrentState == EntrustCurrentState.已撤单
                        || e.CurrentState == EntrustCurrentState.已拒绝 || e.CurrentState == EntrustCurrentState.四清委托
                        || e.BUsiness != EntrustBusiness.融资买入)
                    {
                        return false;
                    }

                    return true;
                })
                .ToList();

            if (entrustInfos.Count <= 0)
            {
                LogPlugin.AddLog("尾盘处理时间到：未成交的融资买入进行撤单,无委托信息", HSLogLevel.Operation);
                return;
            }

            var replay = await BatchWithdraw(entrustInfos);
            if (replay.HasError)
            {
                LogPlugin.AddLog($"尾盘处理时间到：未成交的融资买入进行撤单，{replay.ErrorInfo}", HSLogLevel.Operation);
            }
            else
            {
                LogPlugin.AddLog("尾盘处理时间到：未成交的融资买入进行撤单成功", HSLogLevel.Operation);
            }
        }

        private async void Clearing(HandicapSpreadTradeMonitorInfo monitorInfo)
        {
            // Only the monitor's working orders for code '2' are cancelled. A failure is logged as
            // an error and nothing else changes.
            var entrustInfos = monitorInfo.GetEntrustingInfos('2');
            if (entrustInfos.Count > 0)
            {
                var replay = await BatchWithdraw(entrustInfos);
                if (replay.HasError)
                {
                    LogPlugin.AddLog($"标的【{monitorInfo.StockCode},{monitorInfo.StockName}】操作异常：{replay.ErrorInfo}", HSLogLevel.Error);
                }
            }
        }

        private async void ClearingBack(HandicapSpreadTradeMonitorInfo monitorInfo)
        {
            // This matches Clearing except that it cancels the monitor's working orders for code
            // '1'.
            var entrustInfos = monitorInfo.GetEntrustingInfos('1');
            if (entrustInfos.Count > 0)
            {
                var replay = await BatchWithdraw(entrustInfos);
                if (replay.HasError)
                {
                    LogPlugin.AddLog($"标的【{monitorInfo.StockCode},{monitorInfo.StockName}】操作异常：{replay.ErrorInfo}", HSLogLevel.Error);
                }
            }
        }

        /// <summary>
        /// 一般卖出
        /// </summary>
        private async void CommonClearing(HandicapSpreadTradeMonitorInfo monitorInfo, HandicapSpreadEntrustStatus entrustStatus)
        {
            // With no position there is nothing to sell, and EntrustStatus is left untouched.
            if (monitorInfo.Position <= 0)
            {
                return;
            }

            // These two checks keep a second sell from starting while a Sell1 sell or a clearing
            // is already under way for this monitor.
            if (monitorInfo.EntrustStatus == HandicapSpreadEntrustStatus.BidOneSelling)
            {
                LogPlugin.AddLog(
                    $"标的【{monitorInfo.StockCode},{monitorInfo.StockName}】处于【{EnumHelper.GetDescription(entrustStatus)}】量化状态,当前状态【正在一档卖出】，无需操作",
                    HSLogLevel.Operation);
                return;
            }
            if (monitorInfo.EntrustStatus == HandicapSpreadEntrustStatus.Clearing)
            {
                LogPlugin.AddLog(
                    $"标的【{monitorInfo.StockCode},{monitorInfo.StockName}】处于【{EnumHelper.GetDescription(entrustStatus)}】量化状态,当前状态【正在一键清仓】，无需操作",
                    HSLogLevel.Operation);
                return;
            }

            // The status is set before the await and reset to Normal after it, whatever
            // OneSellClearing returns.
            monitorInfo.EntrustStatus = entrustStatus;

            await OneSellClearing(monitorInfo, entrustStatus);

            monitorInfo.EntrustStatus = HandicapSpreadEntrustStatus.Normal;
        }

        /// <summary>
        /// 一般卖出
        /// </summary>
        /// <returns></returns>
        private async Task OneSellClearing(HandicapSpreadTradeMonitorInfo monitorInfo, HandicapSpreadEntrustStatus entrustStatus)
        {
            // Working '2' orders are cancelled first. If the cancel fails, no new order is placed
            // and the status goes back to Normal.
            var entrustInfos = monitorInfo.GetEntrustingInfos('2');
            if (entrustInfos.Count > 0)
            {
                var withdrawReplay = await BatchWithdraw(entrustInfos);
                if (withdrawReplay.HasError)
                {
                    LogPlugin.AddLog($"标的【{monitorInfo.StockCode},{monitorInfo.StockName},量化状态：{EnumHelper.GetDescription(entrustStatus)}】," +
                        $"撤单异常：{withdrawReplay.ErrorInfo}", HSLogLevel.Error);

                    monitorInfo.EntrustStatus = HandicapSpreadEntrustStatus.Normal;
                    return;
                }
            }
            var quoteSnapshot = QuoteHelper.GetSnapshot(monitorInfo.StockCode, monitorInfo.MarketCode);
            if (quoteSnapshot == null)
            {
                LogPlugin.AddLog(
                    $"标的【{monitorInfo.StockCode},{monitorInfo.StockName},量化状态：{EnumHelper.GetDescription(entrustStatus)}】行情不存在，请重试",
                    HSLogLevel.Error);
                monitorInfo.EntrustStatus = HandicapSpreadEntrustStatus.Normal;
                return;
            }

            Handicap handicap;
            // BidOneSelling always prices at Sell1. Every other status uses the configured
            // ClearanceHandicap.
            if (entrustStatus == HandicapSpreadEntrustStatus.BidOneSelling)
            {
                handicap = Handicap.Sell1;
            }
            else
            {
                handicap = _parameter.ClearanceHandicap;
            }

            var price = QuoteHelper.GetHandicapPrice(quoteSnapshot, handicap);

            // The order covers the whole Position at the chosen price and uses the same '2' code
            // that the cancel lookup used.
            var replay = await Entrust(monitorInfo.StockCode, monitorInfo.ExchangeType, price, monitorInfo.Position, '2');
            if (replay.HasError)
            {
                LogPlugin.AddLog(
                    $"标的【{monitorInfo.StockCode},{monitorInfo.StockName},量化状态：{EnumHelper.GetDescription(entrustStatus)}】," +
                    $"委托异常：{replay.ErrorInfo}",
                    HSLogLevel.Error);
                return;
            }

            // The new order number is registered with DataService and then passed to the monitor
            // along with the price, so the order can be tracked.
            DataService.AddEntrust(SecuUser, replay.Response.EntrustNo);

            monitorInfo.HandleEntrustResponse(replay.Response.EntrustNo, '2', price);
        }
    }
}
