/*
 * Flags an account whose pending orders, at prices among the best five levels on one side of the
 * book, are large in quantity or value and large relative to the market's resting quantity at
 * those levels, once enough of its orders have been withdrawn. UpdateSnapshot stores the top five
 * market prices and quantities, and UpdateEntrustInfos stores the account's orders and withdrawal
 * count. Both then call UpdateFiveInfo, which recomputes the account's in-range totals and the
 * candidate trigger orders. RiskCheck judges the stored state, and EntrustRiskCheck judges the
 * state as if a proposed order were added and works out an allowed amount. All of this shared
 * state is read and written under Locker, and both checks need the settings keys Ab002 and Ab003
 * to be present in ParamDict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Keeps market depth and the account's order figures for one check. Callers supply the
    /// security code on each call, but the stored state is not keyed by it, so the code itself does
    /// not separate securities.
    /// </summary>
    public class ContinuousAuctionFalseReport : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// 连续竞价时段申报撤销数量
        /// </summary>
        public int WithdrawCount { get; set; }

        /// <summary>
        /// 买入方向五档申报金额
        /// </summary>
        public double FiveGearsEntrustingBuyBalance { get; set; }

        /// <summary>
        /// 买入方向五档申报数量（计算申报比例的，不分整手和零股）
        /// </summary>
        public long FiveGearsEntrustingBuyAmount { get; set; }

        /// <summary>
        /// 买入方向五档市压总计（计算申报比例的，不分整手和零股）
        /// </summary>
        public long MarketFiveGearsBuyAmount { get; set; }

        /// <summary>
        /// 卖出方向五档申报金额
        /// </summary>
        public double FiveGearsEntrustingSellBalance { get; set; }

        /// <summary>
        /// 卖出方向五档申报数量（计算申报比例的，不分整手和零股）
        /// </summary>
        public long FiveGearsEntrustingSellAmount { get; set; }

        /// <summary>
        /// 卖出方向五档市压总计（计算申报比例的，不分整手和零股）
        /// </summary>
        public long MarketFiveGearsSellAmount { get; set; }

        /// <summary>
        /// 买入方向五档价格
        /// </summary>
        private List<double> FiveBuyPriceList = new List<double>();

        /// <summary>
        /// 卖出方向五档价格
        /// </summary>
        private List<double> FiveSellPriceList = new List<double>();

        /// <summary>
        /// 待撤订单
        /// </summary>
        private List<EntrustQryResponse> EntrustInfos = new List<EntrustQryResponse>();

        /// <summary>
        /// Loads parameters when the object is built, so settings added to the static dictionary
        /// later are not seen until InitParamDict runs again.
        /// </summary>
        public ContinuousAuctionFalseReport()
        {
            InitParamDict();
        }

        /// <summary>
        /// 初始化指定异常交易策略对象以及异常交易风控参数字典
        /// </summary>
        public override void InitParamDict()
        {
            // RiskIndexId doubles as a key prefix, so "Ab" selects settings such as Ab002 and
            // Ab003.
            RiskIndexType = 'A';
            RiskIndexId = "Ab";

            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            // IsEnable and RiskTriggerWarnModel are overwritten for every matching key, so the
            // matching key enumerated last decides them. If no key matches, ParamDict stays empty
            // and IsEnable keeps its earlier value.
            foreach (var key in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if (key.StartsWith(RiskIndexId))
                {
                    IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].EnableFlag == '1';
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].RiskTriggerWarnModel;

                    ParamDict.Add(key, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key]);
                }
            }
        }

        /// <summary>
        /// 更新最新快照
        /// </summary>
        /// <param name="snapshot"></param>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionFalseReport-UpdateSnapshot方法，代码：{0}，IsEnable：{1}", snapshot.ProdCode, IsEnable));
            // When disabled, the snapshot is dropped, so the stored price levels and market
            // quantities keep their previous values.
            if (!IsEnable) return;
            lock (Locker)
            {
                // Take(5) yields fewer levels when the book is shallower. An empty side gives a
                // market quantity of 0 and an empty price list.
                var buyOfferInfos = snapshot.BidInfos.Take(5);
                var sellOfferInfos = snapshot.OfferInfos.Take(5);
                // Level quantities are summed and scaled by SharesPerHand, e.g. levels of 10 and
                // 20 with 100 shares per hand give 3000.
                MarketFiveGearsBuyAmount = buyOfferInfos.Sum(i => i.Amount) * snapshot.SharesPerHand;
                MarketFiveGearsSellAmount = sellOfferInfos.Sum(i => i.Amount) * snapshot.SharesPerHand;
                // Prices are kept as double because UpdateFiveInfo and EntrustRiskCheck test
                // membership by exact equality against order prices.
                FiveBuyPriceList = buyOfferInfos.Select(i => (double)i.Price).ToList();
                FiveSellPriceList = sellOfferInfos.Select(i => (double)i.Price).ToList();

                // The account's totals depend on which prices are in the top five, so they are
                // recomputed whenever those levels change.
                UpdateFiveInfo(snapshot.ProdCode);

                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-UpdateSnapshot方法，MarketFiveGearsBuyAmount：{0}，MarketFiveGearsSellAmount：{1}", MarketFiveGearsBuyAmount, MarketFiveGearsSellAmount));
            }
        }

        /// <summary>
        /// 更新待撤订单信息（含五档信息）
        /// </summary>
        /// <param name="entrustInfos"></param>
        public void UpdateEntrustInfos(string stockCode, List<EntrustQryResponse> entrustInfos)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionFalseReport-UpdateEntrustInfos方法，stockCode：{0}，IsEnable：{1}", stockCode, IsEnable));
            if (!IsEnable) return;
            lock (Locker)
            {
                // The incoming list is copied, so later changes by the caller do not alter the
                // stored orders.
                EntrustInfos = new List<EntrustQryResponse>(entrustInfos);
                // This counts orders with any withdrawn quantity, not the withdrawn quantity
                // itself.
                WithdrawCount = entrustInfos.Count(i => i.WithdrawAmount > 0);

                // The totals are recomputed against the current price levels, which may still be
                // empty if no snapshot has arrived.
                UpdateFiveInfo(stockCode);
            }
        }

        /// <summary>
        /// 风险判断
        /// </summary>
        /// <param name="stockCode">证券代码</param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionFalseReport-RiskCheck方法，stockCode：{0}，IsEnable：{1}", stockCode, IsEnable));
            // This untriggered result is returned unchanged whenever any gate below fails.
            var result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = RiskIndexType,
                RiskIndexId = RiskIndexId,
                RiskTriggerWarnModel = RiskTriggerWarnModel,
                ParamDict = ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<EntrustQryResponse>()
            };
            if (!IsEnable) return result;

            lock (Locker) //线程加锁-开始
            {
                // The indexer needs the Ab003 key to exist. Its RiskParameterA is the minimum
                // withdrawal count, e.g. 5 means that 4 withdrawals never trigger.
                var param = ParamDict["Ab003"];
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-RiskCheck方法，WithdrawCount：{0}，param.RiskParameterA：{1}", WithdrawCount, param.RiskParameterA));
                if (WithdrawCount < param.RiskParameterA)
                {
                    return result;
                }

                // Ab002 thresholds are scaled by 10000: RiskParameterA=10 means a quantity of
                // 100000, and RiskParameterB=50 means a value of 500000.
                param = ParamDict["Ab002"];
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-RiskCheck方法，FiveGearsEntrustingBuyAmount：{0}，param.RiskParameterA * 10000：{1}，FiveGearsEntrustingBuyBalance：{2}，param.RiskParameterB * 10000：{3}", FiveGearsEntrustingBuyAmount, param.RiskParameterA * 10000, FiveGearsEntrustingBuyBalance, param.RiskParameterB * 10000));
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-RiskCheck方法，FiveGearsEntrustingSellAmount：{0}，param.RiskParameterA * 10000：{1}，FiveGearsEntrustingSellBalance：{2}，param.RiskParameterB * 10000：{3}", FiveGearsEntrustingSellAmount, param.RiskParameterA * 10000, FiveGearsEntrustingSellBalance, param.RiskParameterB * 10000));

                // The buy side is tested first. The sell side is only examined when neither buy
                // threshold is reached, so a buy side that passes the thresholds but fails the
                // ratio ends the check untriggered.
                if (FiveGearsEntrustingBuyAmount >= param.RiskParameterA * 10000 || FiveGearsEntrustingBuyBalance >= param.RiskParameterB * 10000)
                {
                    LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-RiskCheck方法，买入方向五档申报数量、金额"));
                    // Both totals can be zero here only when the thresholds are zero or below.
                    // Returning early keeps an account with no in-range orders from triggering.
                    if (FiveGearsEntrustingBuyAmount == 0 && FiveGearsEntrustingBuyBalance == 0) return result;
                    // Returning here avoids dividing by a zero market quantity when the snapshot
                    // had no buy levels.
                    if (MarketFiveGearsBuyAmount == 0) return result;

                    // Example: own 60000 against a market 200000 gives 0.3. With RiskParameterC=30
                    // the limit is 0.30, so the check is not below it and triggers.
                    var entrustingRate = (double)FiveGearsEntrustingBuyAmount / MarketFiveGearsBuyAmount;
                    LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-RiskCheck方法，entrustingRate：{0}，param.RiskParameterC / 100：{1}", entrustingRate, param.RiskParameterC / 100d));
                    if (entrustingRate < param.RiskParameterC / 100d) return result;

                    // The result shares the TriggerParamDict instance, which is safe because
                    // RiskIndexTriggerParam replaces it with a new dictionary each time. The order
                    // list is copied and includes in-range orders from both sides.
                    RiskIndexTriggerParam('1');
                    result.IsTriggered = true;
                    result.TriggerParamDict = TriggerParamDict;
                    result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
                }
                else if (FiveGearsEntrustingSellAmount >= param.RiskParameterA * 10000 || FiveGearsEntrustingSellBalance >= param.RiskParameterB * 10000)
                {
                    LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-RiskCheck方法，卖出方向五档申报数量、金额"));
                    if (FiveGearsEntrustingSellAmount == 0 && FiveGearsEntrustingSellBalance == 0) return result;
                    if (MarketFiveGearsSellAmount == 0) return result;

                    var entrustingRate = (double)FiveGearsEntrustingSellAmount / MarketFiveGearsSellAmount;
                    LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-RiskCheck方法，FiveGearsEntrustingSellAmount：{0}，MarketFiveGearsSellAmount：{1}，entrustingRate：{2}，param.RiskParameterC / 100：{3}", 
                        FiveGearsEntrustingSellAmount, MarketFiveGearsSellAmount, entrustingRate, param.RiskParameterC / 100d));
                    if (entrustingRate < param.RiskParameterC / 100d) return result;

                    RiskIndexTriggerParam('2');
                    result.IsTriggered = true;
                    result.TriggerParamDict = TriggerParamDict;
                    result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
                }
            } //线程加锁-结束

            return result;
        }

        /// <summary>
        /// 风险判断
        /// </summary>
        /// <param name="stockCode">证券代码</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustAmount">委托数量</param>
        /// <param name="entrustBS">委托买卖方向</param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionFalseReport-EntrustRiskCheck方法，stockCode：{0}，IsEnable：{1}", stockCode, IsEnable));
            var result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = RiskIndexType,
                RiskIndexId = RiskIndexId,
                RiskTriggerWarnModel = RiskTriggerWarnModel,
                ParamDict = ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<EntrustQryResponse>()
            };
            if (!IsEnable) return result;

            lock (Locker) //线程加锁-开始
            {
                var param = ParamDict["Ab003"];
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，WithdrawCount：{0}，param.RiskParameterA：{1}", WithdrawCount, param.RiskParameterA));
                if (WithdrawCount < param.RiskParameterA)
                {
                    return result;
                }

                // The proposed order must sit at one of its own side's five stored prices, or it
                // is not judged at all.
                var priceList = entrustBS == '1' ? FiveBuyPriceList : FiveSellPriceList;

                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，!priceList.Contains(entrustPrice)：{0}，entrustPrice：{1}", !priceList.Contains(entrustPrice), entrustPrice));
                if (!priceList.Contains(entrustPrice)) return result;

                var entrustingBalance = FiveGearsEntrustingBuyBalance;
                var entrustingAmount = FiveGearsEntrustingBuyAmount;
                var marketEntrustingAmount = MarketFiveGearsBuyAmount;

                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，entrustBS：{0}", entrustBS));
                if (entrustBS == '2')
                {
                    entrustingBalance = FiveGearsEntrustingSellBalance;
                    entrustingAmount = FiveGearsEntrustingSellAmount;
                    marketEntrustingAmount = MarketFiveGearsSellAmount;
                }

                param = ParamDict["Ab002"];
                // This is the quantity still allowed before the Ab002 quantity threshold is
                // reached, e.g. A=10 with 70000 resting gives 30000. It turns negative once the
                // threshold is already passed.
                var amountLimit = param.RiskParameterA * 10000 - entrustingAmount;
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，param.RiskParameterA：{0}，entrustingAmount：{1}，amountLimit：{2}", param.RiskParameterA, entrustingAmount, amountLimit));
                // The remaining value allowance is turned into a quantity at the order's price,
                // e.g. B=50, a balance of 400000 and a price of 10 give 10000.
                var balanceLimit = (param.RiskParameterB * 10000 - entrustingBalance) / entrustPrice;
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，param.RiskParameterB：{0}，entrustingBalance：{1}，entrustPrice：{2}，balanceLimit：{3}", param.RiskParameterB, entrustingBalance, entrustPrice, balanceLimit));
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，entrustAmount：{0}，amountLimit：{1}，balanceLimit：{2}", entrustAmount, amountLimit, balanceLimit));
                // The check goes on only if the order reaches at least one of the two limits.
                if (entrustAmount < amountLimit && entrustAmount < balanceLimit) return result;

                // Algebraically, (c·M − E)/(1 − c) with c = RiskParameterC/100 is the added
                // quantity x at which (E + x)/(M + x) equals c, with E the account's resting
                // quantity and M the market quantity.
                var rateLimit = (param.RiskParameterC / 100 * marketEntrustingAmount - entrustingAmount) / (1 - param.RiskParameterC / 100);
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，param.RiskParameterC：{0}，marketEntrustingAmount：{1}，entrustingAmount：{2}，rateLimit：{3}", param.RiskParameterC, marketEntrustingAmount, entrustingAmount, rateLimit));
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-EntrustRiskCheck方法，entrustAmount：{0}，rateLimit：{1}", entrustAmount, rateLimit));
                // An order below the ratio limit does not trigger, even when it passes the
                // quantity or value limits.
                if (entrustAmount < rateLimit) return result;

                // The allowed amount is the smallest of the three limits, cast to int (which
                // truncates), passed to Utility.Round with 100 and Floor, and then held at 0 or
                // more by Math.Max, so limits that were already exceeded give 0.
                var min = Math.Min(Math.Min(amountLimit, balanceLimit), rateLimit);
                result.EnableAmount = Math.Max(Utility.Round((int)min, 100, RoundType.Floor), 0);

                // These trigger figures include the proposed order, unlike the ones RiskCheck
                // builds.
                EntrustRiskIndexTriggerParam(entrustPrice, entrustAmount, entrustBS);
                result.IsTriggered = true;
                result.TriggerParamDict = TriggerParamDict;
                result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }//线程加锁-结束

            return result;
        }

        /// <summary>
        /// 更新五档申报数量、金额、委托列表
        /// </summary>
        /// <param name="stockCode"></param>
        private void UpdateFiveInfo(string stockCode)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionFalseReport-UpdateFiveInfo方法，stockCode：{0}", stockCode));
            // An order counts only when it is on the side's direction, at an exact top-five price,
            // and still has resting quantity. Callers hold Locker, because this reads the stored
            // orders and prices and writes the totals.
            var buyInfos = EntrustInfos.Where(i => i.EntrustBS == '1' && FiveBuyPriceList.Contains(i.EntrustPrice) && i.EntrustingAmount > 0).ToList();
            var sellInfos = EntrustInfos.Where(i => i.EntrustBS == '2' && FiveSellPriceList.Contains(i.EntrustPrice) && i.EntrustingAmount > 0).ToList();

            FiveGearsEntrustingBuyAmount = buyInfos.Sum(i => i.EntrustingAmount);
            // Value is quantity times price per order, e.g. 1000 at 10 and 500 at 10.1 give an
            // amount of 1500 and a balance of 15050.
            FiveGearsEntrustingBuyBalance = buyInfos.Sum(i => i.EntrustingAmount * i.EntrustPrice);
            FiveGearsEntrustingSellAmount = sellInfos.Sum(i => i.EntrustingAmount);
            FiveGearsEntrustingSellBalance = sellInfos.Sum(i => i.EntrustingAmount * i.EntrustPrice);

            // Buy orders come first, then sell orders. A new list is assigned rather than cleared,
            // and both checks copy it whichever side triggered.
            var triggerEntrustInfos = new List<EntrustQryResponse>();
            triggerEntrustInfos.AddRange(buyInfos);
            triggerEntrustInfos.AddRange(sellInfos);
            TriggerEntrustInfos = triggerEntrustInfos;

            LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionFalseReport-UpdateFiveInfo方法，FiveGearsEntrustingBuyAmount：{0}，FiveGearsEntrustingBuyBalance：{1}，FiveGearsEntrustingSellAmount：{2}，FiveGearsEntrustingSellBalance：{3}",
                FiveGearsEntrustingBuyAmount, FiveGearsEntrustingBuyBalance, FiveGearsEntrustingSellAmount, FiveGearsEntrustingSellBalance));
        }

        /// <summary>
        /// 指标触发参数
        /// </summary>
        /// <param name="entrustBS"></param>
        private void RiskIndexTriggerParam(char entrustBS)
        {
            // A fresh dictionary is made because earlier results still hold a reference to the
            // previous one.
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Ab001", string.Empty);

            // Quantity and value are shown in units of ten thousand to match the parameter scale,
            // e.g. 60000 becomes 6.
            var num = entrustBS == '1' ? FiveGearsEntrustingBuyAmount / 10000d : FiveGearsEntrustingSellAmount / 10000d;
            var balance = entrustBS == '1' ? FiveGearsEntrustingBuyBalance / 10000d : FiveGearsEntrustingSellBalance / 10000d;

            // The rate shows 100 when the market quantity is zero. Otherwise it is a percentage
            // rounded to two places, e.g. 60000/200000 gives 30.
            var rate = 100d;
            if (entrustBS == '1')
            {
                if (MarketFiveGearsBuyAmount > 0)
                    rate = Math.Round(((double)FiveGearsEntrustingBuyAmount / MarketFiveGearsBuyAmount) * 100, 2);
            }
            else if (entrustBS == '2')
            {
                if (MarketFiveGearsSellAmount > 0)
                    rate = Math.Round(((double)FiveGearsEntrustingSellAmount / MarketFiveGearsSellAmount) * 100, 2);
            }

            // The three figures are joined with a full-width comma in the order quantity, value,
            // rate.
            TriggerParamDict.Add("Ab002", string.Format("{0}，{1}，{2}", num, balance, rate));
            // The withdrawal count that passed the Ab003 gate is recorded as it stood.
            TriggerParamDict.Add("Ab003", string.Format("{0}", this.WithdrawCount));
        }

        /// <summary>
        /// 委托指标触发参数
        /// </summary>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustBS"></param>
        private void EntrustRiskIndexTriggerParam(double entrustPrice, double entrustAmount, char entrustBS)
        {
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Ab001", string.Empty);

            // The proposed quantity and its value at entrustPrice are added to the account's
            // resting totals before scaling.
            var num = entrustBS == '1'
                ? (FiveGearsEntrustingBuyAmount + entrustAmount) / 10000d
                : (FiveGearsEntrustingSellAmount + entrustAmount) / 10000d;
            var balance = entrustBS == '1'
                ? (FiveGearsEntrustingBuyBalance + entrustAmount * entrustPrice) / 10000d
                : (FiveGearsEntrustingSellBalance + entrustAmount * entrustPrice) / 10000d;

            // The rate divides by the market quantity alone, e.g. (40000 + 30000)/200000 gives 35.
            // This differs from the ratio behind rateLimit, whose denominator also grows by the
            // order.
            var rate = 100d;
            if (entrustBS == '1')
            {
                if (MarketFiveGearsBuyAmount > 0)
                    rate = Math.Round(((FiveGearsEntrustingBuyAmount + entrustAmount) / MarketFiveGearsBuyAmount) * 100, 2);
            }
            else if (entrustBS == '2')
            {
                if (MarketFiveGearsSellAmount > 0)
                    rate = Math.Round(((FiveGearsEntrustingSellAmount + entrustAmount) / MarketFiveGearsSellAmount) * 100, 2);
            }

            // The figures use the same layout as RiskIndexTriggerParam, so consumers can read both
            // results alike.
            TriggerParamDict.Add("Ab002", string.Format("{0}，{1}，{2}", num, balance, rate));
            TriggerParamDict.Add("Ab003", string.Format("{0}", this.WithdrawCount));
        }
    }
}
