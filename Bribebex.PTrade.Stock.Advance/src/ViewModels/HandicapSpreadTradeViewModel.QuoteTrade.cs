/*
 * Runs the per-quote order cycle for one monitored stock. HandleUpdateQuote buys when the position
 * is zero and sells when it is positive, through TryBuyAsync or TrySellAsync. Each of these checks
 * the stock's first bid or ask level, the monitor's basis and percent values, and an optional
 * reference stock (TargetStockCode) against the monitor and plugin parameters. It then places one
 * order, keeps the working order, or cancels it through WithdrawAsync. EntrustStatus on the
 * monitor guards against overlap: an update that finds Buying or Selling returns at once. A
 * cancelled order is not replaced in the same call; a later quote that finds no working order may
 * place a new one.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Controls;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.PTrade.Algorithm;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// The status is changed before the first await, so quote updates arriving while an order
        /// call is pending see a non-Normal status and are dropped. A negative Position matches
        /// neither branch and does nothing.
        /// </summary>
        private async void HandleUpdateQuote(HandicapSpreadTradeMonitorInfo monitorInfo, QuoteSnapshot snapshot)
        {

            /*
             * 如果监视信息的当前状态是停止或暂停的，不需要处理，
             * 如果监视信息的当前状态是正在买入或正在卖出的，也不需要处理，因为会引起并发编单，比较混乱。
             */

            if (monitorInfo.EntrustStatus != HandicapSpreadEntrustStatus.Normal)
                return;

            if (monitorInfo.Position == 0)
            {
                monitorInfo.EntrustStatus = HandicapSpreadEntrustStatus.Buying;

                // Any exception from TryBuyAsync escapes this async void method before the status
                // is reset, leaving the monitor in Buying.
                await TryBuyAsync(monitorInfo, snapshot);

                // The status is reset only if it is still Buying, so a status set elsewhere during
                // the await, such as stopped or paused, is kept rather than overwritten with
                // Normal.
                if (monitorInfo.EntrustStatus == HandicapSpreadEntrustStatus.Buying)
                    monitorInfo.EntrustStatus = HandicapSpreadEntrustStatus.Normal;
            }
            else
            {
                // The sell side uses the same guard and reset pattern as the buy side.
                if (monitorInfo.Position > 0)
                {
                    monitorInfo.EntrustStatus = HandicapSpreadEntrustStatus.Selling;

                    await TrySellAsync(monitorInfo, snapshot);

                    if (monitorInfo.EntrustStatus == HandicapSpreadEntrustStatus.Selling)
                        monitorInfo.EntrustStatus = HandicapSpreadEntrustStatus.Normal;
                }
            }
        }

        private async Task TryBuyAsync(HandicapSpreadTradeMonitorInfo monitorInfo, QuoteSnapshot snapshot)
        {
            // price1 is the stock's own first bid, while targetPrice1 is the monitor's
            // TargetBuyPrice1; the two are compared only in the SpreadPitfall check.
            double price1 = QuoteHelper.GetHandicapPrice(snapshot, Handicap.Buy1);
            double targetPrice1 = monitorInfo.TargetBuyPrice1;
            // volume is the Buy1 amount scaled by SharesPerHand, so it can be compared with the
            // order's share counts in the WithdrawRate check.
            long volume = QuoteHelper.GetHandicapAmount(snapshot, Handicap.Buy1) * snapshot.SharesPerHand;

            // Both placing a buy and keeping a working buy depend on this flag: CurrentBuyBasis
            // must be at least BuyBasis.
            bool buyChange = (monitorInfo.CurrentBuyBasis).DoubleGreaterThanEquals(monitorInfo.MonitorParameter.BuyBasis);

            var entrustingInfos = monitorInfo.GetEntrustingInfos(EntrustBs.Buy);

            // With no working buy order a new one may be placed; otherwise only the first working
            // order is examined and possibly cancelled.
            if (entrustingInfos.Count == 0)
            {
                //满足开始买入的条件
                if (buyChange)
                {
                    LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00009"), monitorInfo.StockCode,monitorInfo.StockName, monitorInfo.CurrentBuyBasis), HSLogLevel.Log);

                    #region 买入距离判断
                    //超过上涨百分比，则不买
                    if (monitorInfo.UpDownPercent.DoubleGreaterThan(_parameter.LimitUpDownPercent))
                    {
                        LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00010"), monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.UpDownPercent), HSLogLevel.Log);
                        return;
                    }
                    //媒介盘口参数不为0时才做判断
                    if (!string.IsNullOrEmpty(monitorInfo.MonitorParameter.TargetStockCode))
                    {
                        //媒介盘口大于上涨百分比也不买
                        if (monitorInfo.TargetUpDownPercent.DoubleGreaterThan(monitorInfo.MonitorParameter.TargetUpPercent))
                        {
                            LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00011"), monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.TargetUpDownPercent), HSLogLevel.Log);
                            return;
                        }
                        //媒介盘口大于下跌百分比也不买
                        else if (monitorInfo.TargetUpDownPercent.DoubleLessThan(-monitorInfo.MonitorParameter.TargetDownPercent))
                        {
                            LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00012"), monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.TargetUpDownPercent), HSLogLevel.Log);
                            return;
                        }
                        //买入方向，如果媒介盘口上涨超过设置上限
                        if (monitorInfo.MonitorParameter.RiseDifferenceLimit != 0)
                        {
                            // The stock's own change minus the reference stock's change, e.g. 3.0
                            // - 1.0 = 2.0, which blocks the buy when RiseDifferenceLimit is 1.5; a
                            // limit of 0 turns this check off.
                            double differ = monitorInfo.UpDownPercent - monitorInfo.TargetUpDownPercent;
                            if (differ.DoubleGreaterThan(monitorInfo.MonitorParameter.RiseDifferenceLimit))
                            {
                                LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00013"), monitorInfo.StockCode, monitorInfo.StockName, differ), HSLogLevel.Log);
                                return;
                            }
                        }
                    }
                    #endregion
                    //买入价格为买入档+价格差
                    double price = price1 + monitorInfo.PriceInterval;

                    //委托买入
                    var result = await Entrust(monitorInfo.StockCode, monitorInfo.ExchangeType, price, monitorInfo.MonitorParameter.EntrustAmount, EntrustBs.Buy);

                    // The order was sent at price1 plus PriceInterval for EntrustAmount shares,
                    // e.g. a Buy1 of 10.00 and an interval of 0.01 give 10.01. On error nothing is
                    // recorded, so the next quote repeats the checks and tries again.
                    if (result.HasError)
                    {
                        LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00016"), monitorInfo.StockCode,monitorInfo.StockName, result.ErrorInfo), HSLogLevel.Log_Error);
                        return;
                    }

                    // The order is registered with DataService and then with the monitor. This is
                    // presumably how GetEntrustingInfos finds it on later quotes, although that
                    // method's code is not visible here.
                    LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00017"), monitorInfo.StockCode,monitorInfo.StockName, GetEntrustNoView(result.Response.EntrustNo)), HSLogLevel.Log);
                    
                    //添加委托到本地
                    DataService.AddEntrust(SecuUser, result.Response.EntrustNo);

                    //做一个处理，新的委托，需要在监视信息内处理一次
                    monitorInfo.HandleEntrustResponse(result.Response.EntrustNo, EntrustBs.Buy, price);
                }
            }
            else
            {
                // Only the first working buy order is managed; any others in the list are left as
                // they are.
                var entrustInfo = entrustingInfos[0];

                //如果当前不再满足买入条件，则撤销委托
                if (!buyChange)
                {
                    // The buy condition has lapsed, so the working order is cancelled whatever its
                    // price.
                    LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00014"), monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.CurrentBuyBasis), HSLogLevel.Log);
                    await WithdrawAsync(entrustInfo, monitorInfo);
                }
                else if (entrustInfo.EntrustPrice.DoubleLessThan(price1))
                {
                    // The working bid is now below the best bid, so it is no longer first in the
                    // queue.
                    LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00015"), monitorInfo.StockCode,monitorInfo.StockName, entrustInfo.EntrustPrice, price1, monitorInfo.CurrentBuyBasis), HSLogLevel.Log);
                    //最大委托量比，最大委托/档位上相应的总量，如果大于设置值，则是危险的，会撤销
                    int dangerAmount = entrustInfo.EntrustAmount - entrustInfo.BusinessAmount;
                    // The order is kept while the Buy1 volume is below the unfilled amount times
                    // WithdrawRate. For example, 1000 unfilled at a rate of 3 gives 3000: 2000 at
                    // Buy1 keeps the order and 5000 cancels it.
                    if (volume < (dangerAmount * _parameter.WithdrawRate))
                    {
                        LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00020"), 
                            monitorInfo.StockCode, monitorInfo.StockName, volume, dangerAmount), HSLogLevel.Log);
                        return;
                    }

                    //撤销
                    await WithdrawAsync(entrustInfo, monitorInfo);
                }
                else if (monitorInfo.MonitorParameter.SpreadPitfall != 0 && (entrustInfo.EntrustPrice - targetPrice1).DoubleGreaterThanEquals(monitorInfo.MonitorParameter.SpreadPitfall))
                {
                    // The order is cancelled when it sits at least SpreadPitfall above
                    // TargetBuyPrice1. For example, 10.05 against 10.00 with a pitfall of 0.05
                    // cancels it. A pitfall of 0 turns the check off, and it is reached only when
                    // the order is not below Buy1.
                    LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TryBuyAsync_00021")
                        , monitorInfo.StockCode, monitorInfo.StockName, entrustInfo.EntrustPrice, targetPrice1), HSLogLevel.Log);
                    await WithdrawAsync(entrustInfo, monitorInfo);
                }
            }
        }

        /// <summary>
        /// Mirrors TryBuyAsync on the ask side, with some differences. It sells the whole Position,
        /// has no reference-stock down-limit or difference check, and does not cancel a working
        /// order when the sell condition lapses.
        /// </summary>
        private async Task TrySellAsync(HandicapSpreadTradeMonitorInfo monitorInfo, QuoteSnapshot snapshot)
        {
            double price1 = QuoteHelper.GetHandicapPrice(snapshot, Handicap.Sell1);
            double targetPrice1 = monitorInfo.TargetSellPrice1;
            long volume = QuoteHelper.GetHandicapAmount(snapshot, Handicap.Sell1) * snapshot.SharesPerHand;

            // CurrentSellBasis must be at least SellBasis both to place a sell and to cancel an
            // undercut one.
            bool sellChange = (monitorInfo.CurrentSellBasis).DoubleGreaterThanEquals(monitorInfo.MonitorParameter.SellBasis);

            var entrustingInfos = monitorInfo.GetEntrustingInfos(EntrustBs.Sell);

            if (entrustingInfos.Count == 0)
            {
                //满足开始卖出的条件
                if (sellChange)
                {
                    LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00005"), monitorInfo.StockCode
                        ,monitorInfo.StockName, monitorInfo.Position, monitorInfo.CurrentSellBasis), HSLogLevel.Log);

                    // The sell is blocked by the same plugin-wide LimitUpDownPercent as a buy,
                    // using the stock's own change.
                    if (monitorInfo.UpDownPercent.DoubleGreaterThan(_parameter.LimitUpDownPercent))
                    {
                        LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00006"), monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.UpDownPercent), HSLogLevel.Log);
                        return;
                    }
                    //媒介盘口参数不为0时才做判断
                    if (!string.IsNullOrEmpty(monitorInfo.MonitorParameter.TargetStockCode))
                    {
                        //媒介盘口大于上涨百分比也不卖
                        if (monitorInfo.TargetUpDownPercent.DoubleGreaterThan(monitorInfo.MonitorParameter.TargetUpPercent))
                        {
                            // When a reference stock is set, only its rise above TargetUpPercent
                            // blocks a sell.
                            LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00007"), monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.TargetUpDownPercent), HSLogLevel.Log);
                            return;
                        }
                    }
                    //卖出价格为卖出档价格-价格差
                    double price = price1 - monitorInfo.PriceInterval;

                    //委托卖出
                    var result = await Entrust(monitorInfo.StockCode, monitorInfo.ExchangeType, price, monitorInfo.Position, EntrustBs.Sell);

                    // The sell went in at Sell1 minus PriceInterval for the full Position, e.g.
                    // 10.20 - 0.01 = 10.19. On error nothing is recorded and a later quote
                    // retries.
                    if (result.HasError)
                    {
                        LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00008"),
                            monitorInfo.StockCode, monitorInfo.StockName, result.ErrorInfo), HSLogLevel.Log_Error);
                        return;
                    }
                    else
                    {
                        LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00009"),
                            monitorInfo.StockCode, monitorInfo.StockName, GetEntrustNoView(result.Response.EntrustNo)), HSLogLevel.Log);
                    }

                    //添加委托到本地
                    DataService.AddEntrust(SecuUser, result.Response.EntrustNo);

                    //做一个处理，新的委托，需要在监视信息内处理一次
                    monitorInfo.HandleEntrustResponse(result.Response.EntrustNo, EntrustBs.Sell, price);
                }
            }
            else
            {
                // Only the first working sell order is examined.
                var entrustInfo = entrustingInfos[0];

                //如果委托卖出价格大于当前的卖出档
                if (entrustInfo.EntrustPrice.DoubleGreaterThan(price1))
                {
                    // An undercut order is cancelled only while the sell condition holds;
                    // otherwise it stays unchanged.
                    if (sellChange)
                    {
                        LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00011")
                            ,monitorInfo.StockCode, monitorInfo.StockName, entrustInfo.EntrustPrice, price1, monitorInfo.CurrentSellBasis), HSLogLevel.Log);
                        //卖出最大委托量比
                        int dangerAmount = entrustInfo.EntrustAmount - entrustInfo.BusinessAmount;
                        // The order is kept while the Sell1 volume is below the unfilled amount
                        // times WithdrawRate, the same rule as on the buy side.
                        if (volume < (dangerAmount * _parameter.WithdrawRate))
                        {
                            LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00016"), 
                                monitorInfo.StockCode, monitorInfo.StockName, volume, dangerAmount), HSLogLevel.Log);
                            return;
                        }

                        await WithdrawAsync(entrustInfo, monitorInfo);
                    }
                }
                else if (monitorInfo.MonitorParameter.SpreadPitfall != 0 && (targetPrice1 - entrustInfo.EntrustPrice).DoubleGreaterThanEquals(monitorInfo.MonitorParameter.SpreadPitfall))
                {
                    // The order is cancelled when it sits at least SpreadPitfall below
                    // TargetSellPrice1, e.g. 9.95 against 10.00 with a pitfall of 0.05. This is
                    // checked only when the order is not above Sell1.
                    LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_TrySellAsync_00017"),
                        monitorInfo.StockCode, monitorInfo.StockName, entrustInfo.EntrustPrice, targetPrice1), HSLogLevel.Log);
                    await WithdrawAsync(entrustInfo, monitorInfo);
                }
            }
        }

        /// <summary>
        /// Sends the cancel and logs the outcome. It changes no monitor state, and a failed cancel
        /// is only logged, so a later quote that still finds the order may try again.
        /// </summary>
        private async Task WithdrawAsync(EntrustQryResponse entrustInfo, HandicapSpreadTradeMonitorInfo monitorInfo)
        {
            var result = await Withdraw(entrustInfo);

            if (result.HasError)
            {
                LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_WithdrawAsync_00009"),
                    monitorInfo.StockCode,monitorInfo.StockName, result.ErrorInfo), HSLogLevel.Log_Error);
            }
            else
            {
                LogPlugin.AddLog(string.Format(LanguageHelper.GetString("HandicapSpreadHandicapSpreadTradeViewModel_WithdrawAsync_00010"),
                    monitorInfo.StockCode,monitorInfo.StockName), HSLogLevel.Log);
            }
        }

    }
}
