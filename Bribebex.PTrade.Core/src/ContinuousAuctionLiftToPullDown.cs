/*
 * Flags a stock when its day change is large and the user's recent deals are large, both in
 * absolute terms and as a share of market volume. UpdateSnapshot takes the change percent, the
 * bid/offer levels and a rolling three-minute market volume from quotes. UpdateDealInfos takes
 * deal lists. Both then call UpdateThreeMinInfo to recompute the user's three-minute volume,
 * turnover and related entrusts. RiskCheck tests that state against settings Bb001 to Bb003.
 * EntrustRiskCheck first adds a simulated fill for a new order and also returns how much could
 * still be entrusted. Shared state is read and written under Locker, and each public method
 * returns early when IsEnable is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;
using Bribebex.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Locker, IsEnable, ParamDict, TriggerParamDict, TriggerEntrustInfos and secuUser are not
    /// declared here, so they come from AbnormalBehaviorRiskBase.
    /// </summary>
    public class ContinuousAuctionLiftToPullDown : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// The snapshot's ChangePct as last pushed; its absolute value is compared directly with
        /// Bb001's RiskParameterA, so both must use the same scale.
        /// </summary>
        public double UpDownPercent { get; set; }

        /// <summary>
        /// Sum of BusinessAmount over DealInfos later than the window start, recomputed from zero
        /// by UpdateThreeMinInfo on every snapshot and deal update.
        /// </summary>
        public long ThreeMinBusinessAmount { get; set; }

        /// <summary>
        /// Same window and sum as ThreeMinBusinessAmount but over BusinessBalance; compared with
        /// Bb002's RiskParameterB times 10000.
        /// </summary>
        public double ThreeMinBusinessBalance { get; set; }

        /// <summary>
        /// Market volume over the window: the difference in cumulative TotalAmount between now and
        /// the oldest kept snapshot, times SharesPerHand. It keeps its last value when the window
        /// holds no earlier snapshot.
        /// </summary>
        public long MarketThreeMinBusinessAmount { get; set; }

        /// <summary>
        /// Kept in arrival order, so the first entry is taken as the oldest reading still inside
        /// the window; entries before the window start are dropped on each snapshot.
        /// </summary>
        List<SnapshotAmount> SnapshotAmountList = new List<SnapshotAmount>();
        /// <summary>
        /// Replaced by a copy on each UpdateDealInfos, so later changes to the caller's list do not
        /// affect the sums.
        /// </summary>
        List<DealQryResponse> DealInfos = new List<DealQryResponse>();
        /// <summary>
        /// Bid and offer levels are taken from the latest snapshot by reference and walked in
        /// stored order by EntrustRiskCheck.
        /// </summary>
        List<BidOfferInfo> BidInfos = new List<BidOfferInfo>();
        List<BidOfferInfo> OfferInfos = new List<BidOfferInfo>();

        public ContinuousAuctionLiftToPullDown()
        {
            InitParamDict();
        }

        public override void InitParamDict()
        {
            RiskIndexType = 'B';
            RiskIndexId = "Bb";
            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            // Every setting whose key starts with Bb is kept. IsEnable and RiskTriggerWarnModel
            // are overwritten on each match, so the last key enumerated decides them. The checks
            // read Bb001, Bb002 and Bb003 by index, so those keys must exist whenever the rule is
            // enabled.
            foreach (string riskId in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if (riskId.StartsWith(RiskIndexId))
                {
                    IsEnable = (AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[riskId].EnableFlag == '1');
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[riskId].RiskTriggerWarnModel;
                    ParamDict.Add(riskId, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[riskId]);
                }
            }
        }

        /// <summary>
        /// 股票快照推送更新算法中间数据
        /// </summary>
        /// <param name="snapshot"></param>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLiftToPullDown-UpdateSnapshot方法，代码：{snapshot.ProdCode}，IsEnable：{IsEnable}");
            if (!IsEnable) { return; }
            lock (Locker)
            {
                // Latest state that RiskCheck and EntrustRiskCheck read.
                UpDownPercent = (double)snapshot.ChangePct;
                BidInfos = snapshot.BidInfos;
                OfferInfos = snapshot.OfferInfos;

                //更新快照成交量记录，用于计算近3分钟市场成交量
                int beginTime = ObjectHelper.CastTo(Convert.ToDateTime(snapshot.DataTime).AddMinutes(-3).ToString("Hmmssfff"), 0);
                //午休时间修正：向前推3分钟落入午休时，跳过午休时段
                if (beginTime > 125700000 && beginTime < 130000000)
                {
                    //向前推 93 分钟，跨过 11:30 至 13:00 的午休
                    beginTime = ObjectHelper.CastTo(Convert.ToDateTime(snapshot.DataTime).AddMinutes(-93).ToString("Hmmssfff"), 0);
                }

                // beginTime is three minutes earlier as an Hmmssfff integer; 10:05:30.250 gives
                // 100530250. The hour has no leading zero, so numeric order still matches time
                // order. A snapshot at 13:01:00 gives 12:58:00, which is inside the lunch range,
                // so the window starts at 11:28:00 instead.
                SnapshotAmountList.RemoveAll(i => i.Time < beginTime);
                int time = ObjectHelper.CastTo(Convert.ToDateTime(snapshot.DataTime).ToString("Hmmssfff"), 0);
                // TotalAmount is cumulative for the day, so the window volume is the difference of
                // two readings.
                long amount = (long)snapshot.TotalAmount;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-UpdateSnapshot方法，amount：{amount}，SnapshotAmountList.Count：{SnapshotAmountList.Count}");
                if (SnapshotAmountList.Count > 0)
                {
                    // Example: oldest kept reading 5000, current 5600 and SharesPerHand 100 give
                    // 60000. On the first snapshot, or after a gap that empties the list, this
                    // value is not updated.
                    MarketThreeMinBusinessAmount = (amount - SnapshotAmountList.FirstOrDefault().Amount) * snapshot.SharesPerHand;
                    LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-UpdateSnapshot方法，SnapshotAmountList.FirstOrDefault().Amount：{SnapshotAmountList.FirstOrDefault().Amount}，snapshot.SharesPerHand：{snapshot.SharesPerHand}，MarketThreeMinBusinessAmount：{MarketThreeMinBusinessAmount}");
                }
                // Added after the difference is taken, so the current reading never serves as its
                // own baseline.
                SnapshotAmountList.Add(new SnapshotAmount { Time = time, Amount = amount });
                
                //更新近三分钟个股计算列表数据
                UpdateThreeMinInfo(snapshot.ProdCode, snapshot.DataTime);

                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-UpdateSnapshot方法，UpDownPercent：{UpDownPercent}，beginTime：{beginTime}，MarketThreeMinBusinessAmount：{MarketThreeMinBusinessAmount}");
            }
        }

        /// <summary>
        /// 成交回报明细更新算法中间数据
        /// </summary>
        /// <param name="stockCode"></param>
        public void UpdateDealInfos(string stockCode, List<DealQryResponse> dealInfos)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLiftToPullDown-UpdateDealInfos方法，stockCode：{stockCode}，IsEnable：{IsEnable}");
            if (!IsEnable) { return; }
            // Here the deal window is measured from the local clock, whereas UpdateSnapshot
            // measures it from the snapshot's DataTime.
            lock (Locker)
            {
                //先更新成交明细信息
                DealInfos = new List<DealQryResponse>(dealInfos);

                //更新近三分钟个股计算列表数据
                UpdateThreeMinInfo(stockCode, DateTime.Now);
            }
        }

        /// <summary>
        /// 股票订阅风控检查
        /// 1.当日涨跌幅计算: ABS(当日涨跌幅)>= 风控参数A
        /// 2.个股3分钟成交量计算: 近3分钟内成交量>=风控参数1，或近3分钟内成交额>=风控参数2  且近3分钟内成交量占总市场成交量 >= 风控参数3
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLiftToPullDown-RiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}");
            // Starts as an untriggered result with zero EnableAmount; every early return below
            // hands back this default.
            AbnormalBehaviorRiskResult abnormalBehaviorRiskResult = new AbnormalBehaviorRiskResult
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
            if (!IsEnable) { return abnormalBehaviorRiskResult; }
            lock (Locker)
            {
                RiskSettingQryResponse param = ParamDict["Bb001"];
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-RiskCheck方法，Math.Abs(UpDownPercent)：{Math.Abs(UpDownPercent)}，param.RiskParameterA ：{param.RiskParameterA}");
                // Gate one: no trigger while the absolute change percent is below Bb001's A.
                if (Math.Abs(UpDownPercent) < param.RiskParameterA)
                {
                    return abnormalBehaviorRiskResult;
                }

                param = ParamDict["Bb002"];
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-RiskCheck方法，ThreeMinBusinessAmount：{ThreeMinBusinessAmount}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000D}，ThreeMinBusinessBalance：{ThreeMinBusinessBalance}，param.RiskParameterB * 10000：{param.RiskParameterB * 10000D}");
                // Gate two passes if own volume reaches Bb002 A times 10000 or own turnover
                // reaches Bb002 B times 10000; only both being below stops the check.
                if (ThreeMinBusinessAmount < param.RiskParameterA * 10000D &&
                    ThreeMinBusinessBalance < param.RiskParameterB * 10000D)
                {
                    return abnormalBehaviorRiskResult;
                }

                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-RiskCheck方法，MarketThreeMinBusinessAmount：{MarketThreeMinBusinessAmount}");
                //如果市场成交量为0，则不触发
                if (MarketThreeMinBusinessAmount == 0)
                {
                    return abnormalBehaviorRiskResult;
                }

                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-RiskCheck方法，ThreeMinBusinessAmount：{ThreeMinBusinessAmount}");
                //如果近3分钟内成交量为0，则不触发
                if (ThreeMinBusinessAmount == 0)
                {
                    return abnormalBehaviorRiskResult;
                }

                //近3分钟成交量/市场成交量占比小于X
                param = ParamDict["Bb003"];
                // The two zero checks above keep this from dividing by zero. Example: own 30000
                // and market 100000 give 0.3; with Bb003 A of 25 the limit is 0.25, so the check
                // triggers.
                double businessRate = (double)ThreeMinBusinessAmount / MarketThreeMinBusinessAmount;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-RiskCheck方法，ThreeMinBusinessAmount：{ThreeMinBusinessAmount}，MarketThreeMinBusinessAmount：{MarketThreeMinBusinessAmount}，businessRate：{businessRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100D}");
                if (businessRate < param.RiskParameterA / 100D)
                {
                    return abnormalBehaviorRiskResult;
                }

                // RiskIndexTriggerParam builds a fresh dictionary, so a later call here does not
                // rewrite the one handed out; the entrust list is copied for the same reason.
                RiskIndexTriggerParam();
                abnormalBehaviorRiskResult.IsTriggered = true;
                abnormalBehaviorRiskResult.TriggerParamDict = TriggerParamDict;
                abnormalBehaviorRiskResult.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }
            return abnormalBehaviorRiskResult;
        }

        /// <summary>
        /// 委托数量风控检查
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustAmount">委托数量</param>
        /// <param name="entrustBS">委托方向</param>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}，entrustPrice：{entrustPrice}");
            AbnormalBehaviorRiskResult abnormalBehaviorRiskResult = new AbnormalBehaviorRiskResult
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
            if (!IsEnable) { return abnormalBehaviorRiskResult; }
            lock (Locker)
            {
                // A zero price returns untriggered before balanceLimit, which divides by
                // entrustPrice.
                if (entrustPrice == 0) { return abnormalBehaviorRiskResult; }

                RiskSettingQryResponse param = ParamDict["Bb001"];
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，Math.Abs(UpDownPercent)：{Math.Abs(UpDownPercent)}， param.RiskParameterA ：{param.RiskParameterA}");
                if (Math.Abs(UpDownPercent) < param.RiskParameterA)
                {
                    return abnormalBehaviorRiskResult;
                }

                //未匹配部分比价格大的档位
                List<BidOfferInfo> bidOfferInfos = BidInfos;
                // By default the order is matched against bid levels and stops at the first bid
                // below entrustPrice. With entrustBS '1' it is matched against offer levels and
                // stops at the first offer above entrustPrice.
                Func<double, bool> func = (price) => { return entrustPrice > price; };
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，entrustBS：{entrustBS}");
                if (entrustBS == '1')
                {
                    bidOfferInfos = OfferInfos;
                    func = (price) => { return entrustPrice < price; };
                }
                long businessAmount = 0;
                double remainAmount = entrustAmount;
                // Estimates the immediate fill: whole levels are taken while the remainder exceeds
                // them, then the remainder is taken and the walk ends. Example: offers 9.98 with
                // Amount 100 and 9.99 with 300, order 25000 at 10.00: 10000 fills, then 15000 of
                // 30000, giving 25000. An empty book gives 0.
                foreach (BidOfferInfo bidOfferInfo in bidOfferInfos)
                {
                    if (func((double)bidOfferInfo.Price)) { break; }
                    // A level's Amount is scaled by 100 before it is compared with entrustAmount.
                    long amount = bidOfferInfo.Amount * 100;
                    if (remainAmount > amount)
                    {
                        businessAmount += amount;
                        remainAmount -= amount;
                    }
                    else
                    {
                        // The remainder is truncated to an integer here.
                        businessAmount += (int)remainAmount;
                        remainAmount -= remainAmount;
                        break;
                    }
                }
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，businessAmount：{businessAmount}");
                
                //最大买量/卖量=近3分钟成交量-3分钟内成交总量小于等于X万股/手 
                param = ParamDict["Bb002"];
                // Headroom before own three-minute volume reaches the Bb002 volume threshold; it
                // is negative once the threshold is already exceeded.
                double amountLimit = param.RiskParameterA * 10000D - ThreeMinBusinessAmount;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，param.RiskParameterA：{param.RiskParameterA}，ThreeMinBusinessAmount：{ThreeMinBusinessAmount}，amountLimit：{amountLimit}");
                //最大买额/卖额=近3分钟成交额-3分钟内成交总额小于等于X万元
                double balanceLimit = (param.RiskParameterB * 10000D - ThreeMinBusinessBalance) / entrustPrice;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，param.RiskParameterB：{param.RiskParameterB}，ThreeMinBusinessBalance：{ThreeMinBusinessBalance}，entrustPrice：{entrustPrice}，balanceLimit：{balanceLimit}");
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，businessAmount：{businessAmount}，amountLimit：{amountLimit}，entrustAmount：{entrustAmount}，balanceLimit：{balanceLimit}");
                // balanceLimit turns the turnover headroom into a quantity at entrustPrice. The
                // order passes only if its estimated fill stays below both headrooms; reaching
                // either one goes on to the share test.
                if (businessAmount < amountLimit && businessAmount < balanceLimit)
                {
                    return abnormalBehaviorRiskResult;
                }

                //委托买入/卖出量小于等于X%的市场同时间成交量
                param = ParamDict["Bb003"];
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，param.RiskParameterA：{param.RiskParameterA}，MarketThreeMinBusinessAmount：{MarketThreeMinBusinessAmount}，ThreeMinBusinessAmount：{ThreeMinBusinessAmount}");
                // rateLimit is the fill x that solves (T + x) / (M + x) = r, where T is own
                // volume, M is market volume and r is Bb003 A over 100; the fill adds to both
                // volumes. Example: r 0.25, M 100000 and T 10000 give 15000 / 0.75 = 20000, and
                // 30000 / 120000 = 0.25.
                double rateLimit = (param.RiskParameterA / 100D * MarketThreeMinBusinessAmount - ThreeMinBusinessAmount) / (1 - param.RiskParameterA / 100D);
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-EntrustRiskCheck方法，businessAmount：{businessAmount}，rateLimit：{rateLimit}");
                if (businessAmount < rateLimit)
                {
                    return abnormalBehaviorRiskResult;
                }
                // The smallest headroom is the largest fill that stays clear of every threshold;
                // limits of 30000, 45000 and 20000 give 20000. It is cast to int, passed to
                // Utility.Round with 100 and RoundType.Floor, and clamped at zero, so already
                // exceeded limits yield 0.
                double minLimit = Math.Min(Math.Min(amountLimit, balanceLimit), rateLimit);
                abnormalBehaviorRiskResult.EnableAmount = Math.Max(Utility.Round((int)minLimit, 100, RoundType.Floor), 0);

                // Records the values with the simulated fill included.
                EntrustRiskIndexTriggerParam(businessAmount, entrustPrice);
                abnormalBehaviorRiskResult.IsTriggered = true;
                abnormalBehaviorRiskResult.TriggerParamDict = TriggerParamDict;
                abnormalBehaviorRiskResult.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }
            return abnormalBehaviorRiskResult;
        }

        /// <summary>
        /// 更新近三分钟个股计算列表数据
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="dateTime"></param>
        private void UpdateThreeMinInfo(string stockCode, DateTime dateTime)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLiftToPullDown-UpdateThreeMinInfo方法，stockCode：{stockCode}");
            // Uses the same window start and lunch adjustment as UpdateSnapshot, but from the
            // given dateTime.
            int beginTime = ObjectHelper.CastTo(dateTime.AddMinutes(-3).ToString("Hmmssfff"), 0);
            //午休时间修正：向前推3分钟落入午休时，跳过午休时段
            if (beginTime > 125700000 && beginTime < 130000000)
            {
                //向前推 93 分钟，跨过 11:30 至 13:00 的午休
                beginTime = ObjectHelper.CastTo(dateTime.AddMinutes(-93).ToString("Hmmssfff"), 0);
            }

            // TriggerEntrustInfos and both sums are rebuilt from zero on each call, so they
            // reflect only the current DealInfos and window.
            TriggerEntrustInfos = new List<EntrustQryResponse>();
            ThreeMinBusinessAmount = 0;
            ThreeMinBusinessBalance = 0;
            foreach (DealQryResponse dealInfo in DealInfos)
            {
                // BusinessTime is padded to Hmmssfff: 93512 becomes 093512, then 093512000, that
                // is 93512000, which matches beginTime's format. Deals exactly at beginTime are
                // excluded.
                if (ObjectHelper.CastTo(dealInfo.BusinessTime.ToString().PadLeft(6, '0').PadRight(9, '0'), 0) > beginTime)
                {
                    ThreeMinBusinessAmount += dealInfo.BusinessAmount;
                    ThreeMinBusinessBalance += dealInfo.BusinessBalance;

                    //取出近3分钟成交对应的委托记录
                    if (secuUser.TradeData.EntrustDictionary.ContainsKey(dealInfo.EntrustNo))
                    {
                        // A deal whose EntrustNo is not in the entrust dictionary still counts in
                        // the sums but adds no entrust. An entrust with several deals in the
                        // window is added once per deal.
                        EntrustQryResponse entrustQryResponse = secuUser.TradeData.EntrustDictionary[dealInfo.EntrustNo];
                        TriggerEntrustInfos.Add(entrustQryResponse);
                    }
                }
            }
            LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLiftToPullDown-UpdateThreeMinInfo方法，beginTime：{beginTime}，ThreeMinBusinessAmount：{ThreeMinBusinessAmount}，ThreeMinBusinessBalance：{ThreeMinBusinessBalance}");
        }

        /// <summary>
        /// 风控参数记录
        /// </summary>
        private void RiskIndexTriggerParam()
        {
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Bb001", $"{UpDownPercent}");
            // Volume and turnover are recorded in units of 10000, the scale the Bb002 thresholds
            // use.
            TriggerParamDict.Add("Bb002", $"{ThreeMinBusinessAmount / 10000D}，{ThreeMinBusinessBalance / 10000D}");
            // Falls back to 100 when market volume is not positive; otherwise the share is a
            // percentage rounded to two places.
            double rate = 100D;
            if (MarketThreeMinBusinessAmount > 0)
            {
                rate = Math.Round((double)ThreeMinBusinessAmount / MarketThreeMinBusinessAmount * 100D, 2);
            }
            TriggerParamDict.Add("Bb003", $"{rate}");
        }

        /// <summary>
        /// 委托风控参数记录
        /// </summary>
        private void EntrustRiskIndexTriggerParam(double businessAmount, double entrustPrice)
        {
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Bb001", $"{UpDownPercent}");
            // Volume adds the simulated fill, and turnover adds the fill times entrustPrice.
            TriggerParamDict.Add("Bb002", $"{(ThreeMinBusinessAmount + businessAmount) / 10000D}，{(ThreeMinBusinessBalance + businessAmount * entrustPrice) / 10000D}");
            double rate = 100D;
            if (MarketThreeMinBusinessAmount > 0)
            {
                // This share divides by market volume alone, without adding the fill to it as
                // rateLimit does.
                rate = Math.Round((ThreeMinBusinessAmount + businessAmount) / MarketThreeMinBusinessAmount * 100D, 2);
            }
            TriggerParamDict.Add("Bb003", $"{rate}");
        }
    }
    /// <summary>
    /// One snapshot reading: Time as an Hmmssfff integer and Amount as that snapshot's cumulative
    /// TotalAmount.
    /// </summary>
    public class SnapshotAmount
    {
        public int Time { get; set; }

        public long Amount { get; set; }
    }
}
