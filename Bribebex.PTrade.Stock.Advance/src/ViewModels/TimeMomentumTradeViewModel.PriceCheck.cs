/*
 * Screens pending time-momentum buy entrusts against live quote snapshots, sends orders for those
 * that pass, and withdraws them later. A scan timer calls
 * TimeMomentumTradeViewModel_MonitorPriceInterval, which runs CheckPrice on each pending entrust.
 * A passing entrust is priced, sized and sent through TimeMtmentumEntrustHandle. EntrustForcibly
 * and RegisterForcibly record each request in mPendingRequestStockWithdrawns with a Stopwatch
 * timestamp, which WithdrawStock later measures before calling WithdrawEntrust. Several checks
 * keep sticky flags on the entrust (HasUpDown, HasDeviateAvePrice, HasNDaysHigh), so results
 * depend on earlier timer ticks as well as the current snapshot.
 */
using TORREBEX.Communication;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.Core;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Collections;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class TimeMomentumTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Runs the enabled gates in a fixed order and returns false at the first one that fails;
        /// true means every enabled gate passed. It is not a pure check: it sets HasUpDown,
        /// HasDeviateAvePrice, HasNDaysHigh and Amp on entrustInfo, and these carry over to the
        /// next call for the same entrust.
        /// </summary>
        private bool CheckPrice(TimeMomentumEntrustInfo entrustInfo, QuoteSnapshot snapshot)
        {
            // ETF&封涨封跌不做检查
            if (new string[] { "ETF" }.Contains(entrustInfo.StockType))
            {
                // The flag is read before this call's snapshot can set it, so the tick on which an
                // ETF first touches its limit still goes through the later checks. Every call
                // after that returns false.
                if (entrustInfo.HasUpDown)
                {
                    LogHelper.LogInfo($"{entrustInfo.StockCode}封涨封跌不做检查");
                    return false;
                }
                // A high equal to the limit-up price, or a low equal to the limit-down price
                // below, means the limit was touched today.
                if (snapshot.HighPrice == snapshot.UpPrice)
                {
                    entrustInfo.HasUpDown = true;
                }
                if (snapshot.LowPrice == snapshot.DownPrice)
                {
                    entrustInfo.HasUpDown = true;
                }
            }
            // The bounds are inclusive: ChangePct passes when LimitChangePctDown <= ChangePct <=
            // LimitChangePctUp.
            if (this.IsLimitChangePct)
            {
                if (snapshot.ChangePct < this.LimitChangePctDown
                    || snapshot.ChangePct > this.LimitChangePctUp)
                {
                    LogHelper.LogInfo($"{entrustInfo.StockCode} 判断涨跌幅限制 不满足条件, 当前涨跌幅为 {snapshot.ChangePct}");
                    return false;
                }
            }
            if (this.IsCompareTrendPrice)
            {
                // A set TrendPriceTag rejects without recomputing; otherwise CalTrendPrice
                // returning true also rejects.
                if (entrustInfo.TrendPriceTag)
                {
                    LogHelper.LogInfo($"{entrustInfo.StockCode} 判断趋势价 不满足条件");
                    return false;
                }
                if (entrustInfo.CalTrendPrice())
                {
                    LogHelper.LogInfo($"{entrustInfo.StockCode} 判断趋势价 不满足条件");
                    return false;
                }
            }
            if (this.IsLimitLowPrice)
            {
                // Example: PreClose 10.00 and LimitLowPricePct -3 give 10 * (1 - 0.03) = 9.70, so
                // a day low of 9.65 rejects and 9.70 passes.
                decimal lowPricePct = snapshot.PreClose * (1 + this.LimitLowPricePct / 100);
                if (snapshot.LowPrice < lowPricePct)
                {
                    LogHelper.LogInfo($"{entrustInfo.StockCode} 最低价限制 不满足条件, 当前最低价为{snapshot.LowPrice}, 最低判断价为{lowPricePct}");
                    return false;
                }
            }
            if (IsAveragePriceDeviate)
            {
                // HasDeviateAvePrice is sticky: once set, every later call rejects the entrust
                // while this option stays on.
                if (entrustInfo.HasDeviateAvePrice)
                {
                    return false;
                }
                if (entrustInfo.CalDeviateAvePrice(UpAveragePriceDeviate, DownAveragePriceDeviate))
                {
                    entrustInfo.HasDeviateAvePrice = true;
                    return false;
                }
                // Signed percent distance of the last price from the weighted average. Example:
                // LastPrice 10.20 and WAvgPrice 10.00 give 2, which fails when
                // UpAveragePriceDeviate is 1.5. A price 2% below fails when
                // DownAveragePriceDeviate is under 2.
                decimal avePrice = (snapshot.LastPrice - snapshot.WAvgPrice) / snapshot.WAvgPrice * 100;
                if (avePrice > this.UpAveragePriceDeviate
                    || avePrice < -this.DownAveragePriceDeviate)
                {
                    entrustInfo.HasDeviateAvePrice = true;
                    LogHelper.LogInfo($"{new { entrustInfo.StockCode, sunDeviatePoint = avePrice, snapshot.LastPrice, snapshot.WAvgPrice }}均价偏离不满足条件");
                    return false;
                }
            }
            if (this.IsCompareNClosePrice)
            {
                // Requires a strictly higher last price; equal to the N-day close also rejects.
                if (snapshot.LastPrice <= entrustInfo.NdaysClosePrice)
                {
                    LogHelper.LogInfo($"{entrustInfo.StockCode} 最新价与{this.CompareNClosePriceDays}天前收盘价比较不满足条件");
                    return false;
                }
            }
            if (this.IsCompareNHighPrice)
            {
                // During call auction only a price below the N-day high rejects, and HasNDaysHigh
                // is left alone.
                if (QuoteHelper.IsCallAuction(snapshot))
                {
                    if (snapshot.LastPrice < entrustInfo.NDaysHighPrice)
                    {
                        LogHelper.LogInfo($"{entrustInfo.StockCode} 最新价{this.CompareNHighPriceDays}日最高价比较不满足条件, 最新价{snapshot.LastPrice},{this.CompareNHighPriceDays}日最高价为{entrustInfo.NDaysHighPrice}");
                        return false;
                    }
                }
                else
                {
                    // In continuous trading a dip below the N-day high rejects and clears
                    // HasNDaysHigh, so a later return to the high counts as a fresh breakout.
                    if (snapshot.LastPrice < entrustInfo.NDaysHighPrice)
                    {
                        LogHelper.LogInfo($"{entrustInfo.StockCode} 最新价{this.CompareNHighPriceDays}日最高价比较不满足条件, 最新价{snapshot.LastPrice},{this.CompareNHighPriceDays}日最高价为{entrustInfo.NDaysHighPrice}");
                        entrustInfo.HasNDaysHigh = false;
                        return false;
                    }
                    // After a breakout has been recorded, every later tick rejects until the price
                    // falls below the high again.
                    if (entrustInfo.HasNDaysHigh)
                        return false;
                    // The breakout is recorded but this call still passes. Only the first tick at
                    // or above the high gets through to the factor checks.
                    if (snapshot.HighPrice >= entrustInfo.NDaysHighPrice && snapshot.LastPrice >= entrustInfo.NDaysHighPrice)
                    {
                        entrustInfo.HasNDaysHigh = true;
                    }
                }
            }
            // Each enabled factor recomputes the entrust's statistics over a third of its TimeLine
            // before comparing. RegionTime is divided by 3 in the same way where it sets a tick
            // count below.
            foreach (TimeMomentumFactorInfo factor in this.TimeMomentumFactors.Where(a => a.Enabled))
            {
                entrustInfo.CalFactors(factor.TimeLine / 3);
                if (!CheckFactor(factor, entrustInfo))
                {
                    LogHelper.LogInfo($"因子{factor.TimeLine} 不满足条件, code:{entrustInfo.StockCode},当前速度:{entrustInfo.Speed},总笔数:{entrustInfo.TotalAmount},金额:{entrustInfo.TotalBalance}, 量比:{entrustInfo.VolRatio}, 振幅:{entrustInfo.Amplitude}");
                    return false;
                }
            }
            if (this.IsLimitRegionAmplitude)
            {
                decimal maxPrice = 0, minPrice = 0;
                // Compares RegionTime with the seconds elapsed since 09:30 today. If the region
                // reaches back to the open or earlier, only the most recent RegionTime / 3 ticks
                // set the range.
                if (RegionTime >= (DateTime.Now.TimeOfDay - Convert.ToDateTime("09:30:00").TimeOfDay).TotalSeconds)
                {
                    IList<TickInfo> ticks = QuaberixContext.QuoteAdapter.GetTick(snapshot.ProdCode, snapshot.MarketCode, 0, 0, SearchDirection.Backward, RegionTime / 3);
                    maxPrice = ticks.Select(t => t.TransactionPrice).Max();
                    minPrice = ticks.Select(t => t.TransactionPrice).Min();
                }
                else
                {
                    // Otherwise up to 240 one-minute bars are fetched, and bars with a zero open
                    // price are dropped.
                    List<KLineInfo> klines = QuoteHelper.GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode, period: KLinePeriod.Minute, date: 0, time: -1, count: 240).Where(t => t.OpenPrice != 0).ToList();  //剔除停牌分钟线
                    IList<TickInfo> ticks = QuaberixContext.QuoteAdapter.GetTick(snapshot.ProdCode, snapshot.MarketCode, 0, 0, SearchDirection.Down, RegionTime / 3);
                    decimal ticksMaxPrice = ticks.Select(t => t.TransactionPrice).Max();
                    decimal ticksMinPrice = ticks.Select(t => t.TransactionPrice).Min();
                    // Example: RegionTime 300 gives 300 / 60 + 2 = 7, and the last 7 entries of
                    // the bar list are removed. If 7 or fewer bars remain, the list is cleared and
                    // the ticks alone set the range.
                    int klisCount = RegionTime / 60 + 2; //将要比较的K线数量
                    if (klines.Count > klisCount)
                    {
                        klines.RemoveRange(klines.Count - klisCount, klisCount);
                    }
                    else
                    {
                        klines.Clear();
                    }
                    if (klines.Count > 0)
                    {
                        // The range covers both the remaining bars and the ticks: the higher of
                        // the two highs and the lower of the two lows.
                        maxPrice = klines.Select(t => t.HighPrice).ToList().Max();
                        minPrice = klines.Select(t => t.LowPrice).Min();
                        maxPrice = maxPrice > ticksMaxPrice ? maxPrice : ticksMaxPrice;
                        minPrice = minPrice < ticksMinPrice ? minPrice : ticksMinPrice;
                    }
                    else
                    {
                        maxPrice = ticksMaxPrice;
                        minPrice = ticksMinPrice;
                    }
                }
                // Range as a percent of the previous close. Example: max 10.50, min 10.10 and
                // PreClose 10.00 give 4, which fails when RegionChangePctDown is 3.
                entrustInfo.Amp = (maxPrice - minPrice) / snapshot.PreClose * 100;
                if (entrustInfo.Amp > RegionChangePctDown)
                {
                    LogHelper.LogInfo($"{entrustInfo.StockCode} 区域振幅限制 不满足条件, 判断值{RegionChangePctDown}, 当前上涨{entrustInfo.Amp}");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Speed, TotalAmount and VolRatio are minimums, and Amplitude is a maximum. Each is
        /// checked only when its own flag is set. Values are converted to double and compared
        /// through DoubleHelper.
        /// </summary>
        private bool CheckFactor(TimeMomentumFactorInfo factor, TimeMomentumEntrustInfo entrustInfo)
        {
            if (factor.IsSpeedEnabled && DoubleHelper.DoubleLessThan((double)entrustInfo.Speed, (double)factor.Speed))
            {
                return false;
            }
            if (factor.IsTotalAmountEnabled && DoubleHelper.DoubleLessThan((double)entrustInfo.TotalAmount, (double)factor.TotalAmount))
            {
                return false;
            }
            // The factor's TotalBalance is in millions. Example: 2 requires a traded balance of at
            // least 2,000,000.
            if (factor.IsTotalBalanceEnabled && DoubleHelper.DoubleLessThan((double)entrustInfo.TotalBalance, (double)factor.TotalBalance * 1000000))
            {
                return false;
            }
            if (factor.IsVolRatioEnabled && DoubleHelper.DoubleLessThan((double)entrustInfo.VolRatio, (double)factor.VolRatio))
            {
                return false;
            }
            if (factor.IsAmplitudeEnabled && DoubleHelper.DoubleGreaterThan((double)entrustInfo.Amplitude, (double)factor.Amplitude))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The price step depends on stock type, exchange type and the user's node type. It scales
        /// PriceOffset when entrust prices are computed.
        /// </summary>
        private void SetEntrustPriceInterval(string stockType, string exchangeType)
        {
            this.EntrustPriceInterval = TradeHelper.GetPriceStep(stockType, exchangeType, this.SecuUser.NodeType);
        }

        /// <summary>
        /// Clears the stored input-confirmation response so a later confirmation starts empty.
        /// </summary>
        private void ResetResponse()
        {
            this.mInputConfirmResponse = null;
        }

        /// <summary>
        /// Scan timer handler. It works on a copy of the pending entrusts, so the dictionary can
        /// change while the loop runs. It stops the timer once nothing is pending.
        /// </summary>
        private async void TimeMomentumTradeViewModel_MonitorPriceInterval(object sender, ElapsedEventArgs e)
        {
            List<TimeMomentumEntrustInfo> entrustInfos = this.mPendingRequestStockEntrusts.Values.ToList();
            if (entrustInfos.Count == 0)
            {
                this.mScanTimer.Stop();
                return;
            }
            foreach (TimeMomentumEntrustInfo item in entrustInfos)
            {
                // Codes matching IsQuoteShortStockType are skipped, as are codes with no snapshot.
                if (StockTypeHelper.IsQuoteShortStockType(item.StockCode))
                {
                    continue;
                }
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode);
                if (snapshot == null) continue;
                if (CheckPrice(item, snapshot))
                {
                    // A passing check is acted on at most once per LastCheckPriceInterval seconds.
                    // Example: last check at 10:00:00 with interval 5 and now 10:00:03 gives
                    // 10:00:05, which is later than now, so the item is skipped.
                    if (!item.LastCheckPriceTime.AddSeconds(item.LastCheckPriceInterval).CompareTo(DateTime.Now).Equals(-1))
                        continue;

                    item.LastCheckPriceTime = DateTime.Now;
                    item.LastCheckPricePrice = snapshot.LastPrice;
                }
                else
                {
                    // A failed check resets the recorded price to 0 and the item waits for the
                    // next tick.
                    item.LastCheckPricePrice = 0;
                    continue;
                }
                // Items past Trigger are skipped. A Trigger item is still priced but then reaches
                // the Start check below.
                if (item.Status > TimeMomentumStatus.Trigger)
                {
                    continue;
                }
                // The snapshot subscription is cancelled before the order is sent.
                QuoteHelper.CancelSubscribeSnapshot(item.StockCode, item.MarketCode, this);
                SetEntrustPriceInterval(MarketExchangeTypeHelper.MarketCodeToStockType(item.MarketCode), item.ExchangeType);
                // With NotChecked the amount is sized on bid price 1, and EntrustForcibly and
                // RegisterForcibly send the order at price 1 with entrust prop "4". Otherwise the
                // price is the chosen handicap price lowered by PriceOffset ticks of
                // EntrustPriceInterval.
                item.EntrustPrice = this.PriceProp == Handicap.None ? QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1) : (QuoteHelper.GetHandicapPrice(item.StockCode, item.MarketCode, this.PriceProp) - item.PriceOffset * EntrustPriceInterval);
                
                // Buys whole lots of 100. EntrustBalance is multiplied by 10000, divided by the
                // price, truncated, then rounded down to a multiple of 100. Example: 5 and 12.34
                // give 50000 / 12.34 = 4051.86, then 4051 and 4000 shares.
                item.EntrustAmount = (int)(EntrustBalance * 10000 / item.EntrustPrice) / 100 * 100;

                // Any item not in Start ends the whole handler, so the items after it wait for the
                // next timer tick.
                if (item.Status != TimeMomentumStatus.Start)
                {
                    return;
                }
                // Status moves to Trigger before the entrust is handled, so a later tick skips
                // this item.
                item.Status = TimeMomentumStatus.Trigger;
                TimeMtmentumEntrustHandle(item, item.SpecialMark);
                LogHelper.LogInfo($"{item.StockCode}触发委托", "TimeMomentumTradeViewModel.MonitorPriceInterval");
            }
        }

        private void LastWithdrawMonitor(object sender, ElapsedEventArgs e)
        {
            // Milliseconds since today's StopTime. Example: StopTime 14:55:00 and now 14:55:01.5
            // give 1500, which falls inside the 0 to 3000 window, so scanning stops.
            double interval = (DateTime.Now.TimeOfDay - this.StopTime.TimeOfDay).TotalMilliseconds;
            if (interval >= 0 && interval < 3000)
            {
                mScanTimer.Stop();

                Stop();

                LogHelper.LogInfo($"已停止", "TimeMomentumTradeViewModel.LastWithdrawMonitor");
                return;
            }
        }

        /// <summary>
        /// Once IsTradingTime is true, stops mErrorTimer and triggers every pending entrust at
        /// current handicap prices without running CheckPrice. Sizing and status rules are the same
        /// as in the scan handler.
        /// </summary>
        private void EmulateProcessingTime(object sender, ElapsedEventArgs e)
        {
            if (IsTradingTime())
            {
                mErrorTimer.Stop();
                foreach (TimeMomentumEntrustInfo newestCondition in mPendingRequestStockEntrusts.Values)
                {
                    QuoteHelper.CancelSubscribeSnapshot(newestCondition.StockCode, newestCondition.MarketCode, this);
                    SetEntrustPriceInterval(MarketExchangeTypeHelper.MarketCodeToStockType(newestCondition.MarketCode), newestCondition.ExchangeType);
                    newestCondition.EntrustPrice = this.PriceProp == Handicap.None ? QuoteHelper.GetHandicapPrice(newestCondition.StockCode, newestCondition.MarketCode, Handicap.BidPrice1) : (QuoteHelper.GetHandicapPrice(newestCondition.StockCode, newestCondition.MarketCode, this.PriceProp) - newestCondition.PriceOffset * EntrustPriceInterval);
                    newestCondition.EntrustAmount = (int)(EntrustBalance * 10000 / newestCondition.EntrustPrice) / 100 * 100;
                    // As in the scan handler, an entrust not in Start ends the whole loop.
                    if (newestCondition.Status != TimeMomentumStatus.Start)
                    {
                        return;
                    }
                    newestCondition.Status = TimeMomentumStatus.Trigger;
                    TimeMtmentumEntrustHandle(newestCondition, newestCondition.SpecialMark);
                    LogHelper.LogInfo($"{newestCondition.StockCode}触发委托", $"{nameof(TimeMomentumTradeViewModel)}.{nameof(EmulateProcessingTime)}");
                }
            }
        }

        private void WithdrawStock(TimeMomentWithdrawInfo msg)
        {
            // Before mThirdFixedTime, every message is queued again regardless of its status.
            if (DateTime.Now.TimeOfDay < mThirdFixedTime.TimeOfDay)
            {
                mTaskWithdrawnCollections.Add(msg);
                return;
            }
            // 判断委托以后是否已过撤单间隔，未过继续等待
            if ("02".Contains(msg.EntrustStatus))
            {
                // Stopwatch ticks divided by Frequency gives whole seconds since the entrust was
                // sent, using integer division. Example: a 25,000,000 tick gap at 10,000,000 per
                // second is 2, so a limit of 3 queues it again.
                if ((Stopwatch.GetTimestamp() - msg.EntrustTime) / Stopwatch.Frequency < mConfigLimit)
                {
                    mTaskWithdrawnCollections.Add(msg);
                    return;
                }
                // 撤单
                WithdrawEntrust(msg);
                SwerveTradeMessage swerveTradeMessage = new SwerveTradeMessage();
                swerveTradeMessage.InitTime = DateTime.Now.ToString("HH:mm:ss");
                swerveTradeMessage.Message = $"系统撤单{msg.User.FundAccount} 合同编号 {GetEntrustNoView(msg.EntrustNo)}";
                Execute.BeginOnUIThread(() =>
                {
                    EntrustQryResponses.Add(swerveTradeMessage);
                });
                // Messages whose status is not found in "02" are neither withdrawn nor queued
                // again.
                msg.IsWithdrawing = false;
            }
        }

        /// <summary>
        /// Sends an ordinary entrust with the requestId the caller supplies, and returns that same
        /// id. With PriceProp None it overwrites entrustInfo.EntrustPrice with 1 before the request
        /// is built.
        /// </summary>
        private int EntrustForcibly(TimeMomentumEntrustInfo entrustInfo, SecuUser secuUser, int entrustAmount, int requestId)
        {
            string entrustProp = "0";
            if (this.PriceProp == Handicap.None)
            {
                entrustProp = "4";
                entrustInfo.EntrustPrice = 1;
            }
            EntrustRequest entrustRequest = new EntrustRequest(secuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                ExchangeType = entrustInfo.ExchangeType,
                StockCode = entrustInfo.StockCode,
                StockName = entrustInfo.StockName,
                EntrustAmount = entrustAmount,
                EntrustPrice = entrustInfo.EntrustPrice,
                EntrustBs = '1',
                EntrustProp = entrustProp,
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(this.SecuUser)
            };
            secuUser.Api.EntrustAsync(entrustRequest, requestId);
            // 加入撤单消息字典
            mPendingRequestStockWithdrawns.TryAdd(requestId, new TimeMomentWithdrawInfo()
            {
                EntrustPrpo = entrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                EntrustTime = Stopwatch.GetTimestamp(),
                User = secuUser
            });
            // This registration with DataService happens only on this path; RegisterForcibly does
            // not make it.
            this.DataService.AddRequest(secuUser, requestId);
            return requestId;
        }

        /// <summary>
        /// Margin-account version of EntrustForcibly. sellType becomes EntrustType and
        /// mSameEntrustDealFlag becomes RegisteSureFlag. Price handling and withdraw bookkeeping
        /// are the same.
        /// </summary>
        private int RegisterForcibly(TimeMomentumEntrustInfo entrustInfo, CreUser creUser, int entrustAmount, int requestId, char sellType)
        {
            string entrustProp = "0";
            if (this.PriceProp == Handicap.None)
            {
                entrustProp = "4";
                entrustInfo.EntrustPrice = 1;
            }
            MarginEntrustRequest marginEntrustRequest = new MarginEntrustRequest(creUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, creUser),
                ExchangeType = entrustInfo.ExchangeType,
                StockCode = entrustInfo.StockCode,
                EntrustAmount = entrustAmount,
                EntrustPrice = entrustInfo.EntrustPrice,
                EntrustBs = '1',
                EntrustProp = entrustProp,
                EntrustType = sellType,
                AssetProp = creUser.AssetProp,
                RegisteSureFlag = mSameEntrustDealFlag,
                CompactId = "0",
                CashGroupProp = '1',
                QuoteNo = "0",
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(creUser)
            };
            creUser.Api.MarginEntrustAsync(marginEntrustRequest, requestId);
            // 加入撤单消息字典
            this.mPendingRequestStockWithdrawns.TryAdd(requestId, new TimeMomentWithdrawInfo()
            {
                EntrustPrpo = entrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                EntrustTime = Stopwatch.GetTimestamp(),
                User = creUser
            });
            return requestId;
        }

        /// <summary>
        /// Chooses the withdraw request type from the stored user. A SecuUser goes through its
        /// SecuApiService. Any other user is cast with as to CreUser and sent through the company
        /// service. Each withdraw gets a fresh request id that is not tracked here.
        /// </summary>
        private void WithdrawEntrust(TimeMomentWithdrawInfo task)
        {
            if (task.User is SecuUser)
            {
                var user = task.User as SecuUser;
                WithdrawRequest withdrawRequest = new WithdrawRequest(user)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, user),
                    EntrustNo = task.EntrustNo,
                    EntrustProp = "0",
                    ExchangeType = task.ExchangeType,
                    OpStation = this.GetOpStation(user)
                };
                int requestId = Bribebex.PBOXFAST.Infrastructure.RequestId.New();
                user.SecuApiService.WithdrawAsync(withdrawRequest, requestId);
            }
            else
            {
                var user = task.User as CreUser;
                var withdrawRequest = new MarginWithdrawRequest(user)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, user),
                    EntrustNo = task.EntrustNo,
                    ExchangeType = task.ExchangeType,
                    AssetProp = user.AssetProp,
                    OpStation = this.GetOpStation(user)
                };
                int requestId = Bribebex.PBOXFAST.Infrastructure.RequestId.New();
                CompanyService.Instance.GetCompany(user).MarginWithdrawAsync(withdrawRequest, requestId);
            }
        }
    }
}
