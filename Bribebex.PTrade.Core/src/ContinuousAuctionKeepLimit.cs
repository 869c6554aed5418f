/*
 * Tracks whether the instrument in the snapshots sits at limit-up or limit-down and how much of
 * the account's open orders queue at that limit price, then judges whether that queue is too
 * large. UpdateSnapshot stores the limit state, price, side and the market's first-level queue.
 * UpdateEntrustInfos sums the account's matching open orders. RiskCheck triggers only after the
 * thresholds in the "002" parameter set have held for RiskParameterD minutes. EntrustRiskCheck
 * tests a proposed order and reports how much could still be placed. State is read and written
 * under Locker, and both checks use only what the two updates last stored.
 */
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 连续竞价封板风控
    /// </summary>
    public class ContinuousAuctionKeepLimit: AbnormalBehaviorRiskBase
    {
        #region Field

        /// <summary>
        /// Price of the first opposite-queue level from the last limit snapshot, 0 until one
        /// arrives; order prices are matched against it by exact equality.
        /// </summary>
        private double LimitPrice;

        /// <summary>
        /// '1' after a limit-up snapshot and '2' after a limit-down one, matched against EntrustBS;
        /// it stays '1' until a limit-down is seen.
        /// </summary>
        private char LimitBS = '1';
        #endregion

        #region Property

        /// <summary>
        /// True only while the latest snapshot was at a limit; every other method returns early
        /// without it.
        /// </summary>
        public bool LimitStatus { get; set; }

        /// <summary>
        /// Sum of EntrustingAmount over the orders kept in TriggerEntrustInfos by the last
        /// UpdateEntrustInfos made while at the limit.
        /// </summary>
        public long LimitEntrustingAmount { get; set; }

        public double LimitEntrustingBalance { get; set; }

        /// <summary>
        /// First-level quantity scaled by SharesPerHand before it is compared with the account's
        /// order amounts; 0 makes RiskCheck return untriggered.
        /// </summary>
        public long MarketLimitEntrustingAmount { get; set; }

        /// <summary>
        /// Set when RiskCheck first finds every condition met and reset to null as soon as any
        /// fails, so the held duration restarts from the next full pass.
        /// </summary>
        public DateTime? KeepLimitReportTime { get; set; }

        #endregion


        #region Constructor

        public ContinuousAuctionKeepLimit() {
            // Settings are read at construction, so AbnormalBehaviorRiskSettingDictionary must
            // already be filled.
            InitParamDict();
        }
        #endregion

        #region Func
        public override void InitParamDict()
        {
            RiskIndexType = 'C';
            RiskIndexId = "Ca";
            // Rebuilt on each call; only the settings whose keys start with the index id are
            // copied in.
            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            foreach (var item in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if (item.StartsWith(RiskIndexId))
                {
                    // Overwritten for each matching key, so the last key enumerated decides; with
                    // no match IsEnable keeps its earlier value.
                    IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[item].EnableFlag == '1' ;
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[item].RiskTriggerWarnModel;
                    ParamDict.Add(item, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[item]);
                }
            }
        }

        /// <summary>
        /// 更新盘口数据
        /// </summary>
        /// <param name="snapshot"></param>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionKeepLimit-UpdateSnapshot方法，代码：{0}，IsEnable：{1}", snapshot.ProdCode, IsEnable), null);
            // The enable check is done before taking the lock, so a disabled instance never
            // touches the stored state.
            if (!IsEnable)
            {
                return;
            }
            lock (Locker)
            {
                // A snapshot that is off the limit clears LimitStatus and leaves the last limit
                // price, side and market queue as they were.
                if (snapshot.IsLimitUp())
                {
                    // At limit-up the buy side's first level is the queue holding the limit, and
                    // its price becomes LimitPrice.
                    BidOfferInfo buy1 = snapshot.BidInfos[0];
                    LimitStatus = true;
                    MarketLimitEntrustingAmount = buy1.Amount * snapshot.SharesPerHand;
                    LimitPrice = (double)buy1.Price;
                    LimitBS = '1';
                    LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-UpdateSnapshot方法，snapshot.IsLimitUp()：{0}，LimitStatus：{1}，MarketLimitEntrustingAmount：{2}，LimitPrice：{3}，LimitBS：{4}", "True", LimitStatus, MarketLimitEntrustingAmount, LimitPrice, LimitBS), null);
                }
                else if (snapshot.IsLimitDown())
                {
                    // At limit-down the sell side's first level plays that role instead.
                    BidOfferInfo sell1 = snapshot.OfferInfos[0];
                    LimitStatus = true;
                    MarketLimitEntrustingAmount = sell1.Amount * snapshot.SharesPerHand;
                    LimitPrice = (double)sell1.Price;
                    LimitBS = '2';
                    LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-UpdateSnapshot方法，snapshot.IsLimitDown()：{0}，LimitStatus：{1}，MarketLimitEntrustingAmount：{2}，LimitPrice：{3}，LimitBS：{4}", "True", LimitStatus, MarketLimitEntrustingAmount, LimitPrice, LimitBS), null);
                }
                else
                {
                    LimitStatus = false;
                }
            }
        }

        /// <summary>
        /// 更新委托数据
        /// </summary>
        /// <param name="entrustInfos"></param>
        public void UpdateEntrustInfos(string stockCode, List<EntrustQryResponse> entrustInfos)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionKeepLimit-UpdateEntrustInfos方法，stockCode：{0}，IsEnable：{1}", stockCode, IsEnable), null);
            if (!IsEnable)
            {
                return;
            }
            lock (Locker)
            {
                // Off the limit the previous sums and TriggerEntrustInfos stay as they were; the
                // checks ignore them until LimitStatus is true again.
                if (!LimitStatus)
                {
                    return;
                }
                // Orders with nothing left open are dropped. Example: open buys of 3000 and 2000
                // at limit price 10.5 plus one below it give 5000 and a balance of 52500.
                TriggerEntrustInfos = entrustInfos.Where(i => i.EntrustPrice == LimitPrice && i.EntrustBS == LimitBS && i.EntrustingAmount > 0).ToList();
                LimitEntrustingAmount = TriggerEntrustInfos.Sum(i => i.EntrustingAmount);
                LimitEntrustingBalance = LimitEntrustingAmount * LimitPrice;
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-UpdateEntrustInfos方法，LimitEntrustingAmount：{0}，LimitEntrustingBalance：{1}", LimitEntrustingAmount, LimitEntrustingBalance), null);
            }
        }

        /// <summary>
        /// 涨/跌停风控
        /// </summary>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionKeepLimit-RiskCheck方法，stockCode：{0}，IsEnable：{1}，LimitStatus：{2}，LimitEntrustingAmount：{3}，LimitEntrustingBalance：{4}", stockCode, IsEnable, LimitStatus, LimitEntrustingAmount, LimitEntrustingBalance), null);
            // Untriggered result with empty collections; every early return hands back this object
            // unchanged.
            AbnormalBehaviorRiskResult result = new AbnormalBehaviorRiskResult()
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
            if (!IsEnable)
            {
                return result;
            }
            lock (Locker)
            {
                if (!LimitStatus)
                {
                    KeepLimitReportTime = null;
                    return result;
                }
                // No open orders at the limit means nothing to judge, and the held duration is
                // cleared.
                if (LimitEntrustingAmount == 0 && LimitEntrustingBalance==0)
                {
                    KeepLimitReportTime = null;
                    return result;
                }
                // The "002" entry must be in ParamDict or the indexer throws KeyNotFoundException.
                RiskSettingQryResponse param = ParamDict[RiskIndexId + "002"];
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-RiskCheck方法，LimitEntrustingAmount：{0}，param.RiskParameterA * 10000：{1}，LimitEntrustingBalance：{2}， param.RiskParameterB * 10000：{3}", LimitEntrustingAmount, param.RiskParameterA * 10000, LimitEntrustingBalance, param.RiskParameterB * 10000), null);
                // Continues if either the amount or the balance reaches its threshold. Example: A
                // = 50 gives 500000, so an amount of 600000 passes even when the balance is below
                // B * 10000.
                if (LimitEntrustingAmount < param.RiskParameterA * 10000 && LimitEntrustingBalance < param.RiskParameterB * 10000)
                {
                    KeepLimitReportTime = null;
                    return result;
                }
                // Keeps the ratio below from dividing by zero.
                if (MarketLimitEntrustingAmount == 0)
                {
                    KeepLimitReportTime = null;
                    return result;
                }
                // Example: 600000 / 2000000 = 0.3, which is not below C = 25 read as 0.25, so the
                // check goes on.
                double entrustingRate = LimitEntrustingAmount / (double)MarketLimitEntrustingAmount;
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-RiskCheck方法，LimitEntrustingAmount：{0}，MarketLimitEntrustingAmount：{1}，entrustingRate：{2}，param.RiskParameterC / 100：{3}", LimitEntrustingAmount, MarketLimitEntrustingAmount, entrustingRate, param.RiskParameterC / 100), null);
                if (entrustingRate < param.RiskParameterC / 100)
                {
                    KeepLimitReportTime = null;
                    return result;
                }
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-RiskCheck方法，KeepLimitReportTime：{0}", KeepLimitReportTime), null);
                // The first full pass only stamps the time and reports nothing; a trigger needs a
                // later call at least D minutes on, with every call between them also passing.
                if (KeepLimitReportTime == null)
                {
                    KeepLimitReportTime = DateTime.Now;
                    return result;
                }
                else
                {
                    double totalMinutes = (DateTime.Now - KeepLimitReportTime.Value).TotalMinutes;
                    LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-RiskCheck方法，totalMinutes：{0}，param.RiskParameterD：{1}", totalMinutes, param.RiskParameterD), null);
                    if (totalMinutes < param.RiskParameterD)
                    {
                        return result;
                    }
                    // KeepLimitReportTime is not reset here, so each later call keeps triggering
                    // while the conditions hold.
                    RiskCheckTriggerParam();
                    result.IsTriggered = true;
                    result.TriggerParamDict = TriggerParamDict;
                    // A copy, so later updates to TriggerEntrustInfos do not change the returned
                    // list.
                    result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
                    return result;
                }
            }
        }

        /// <summary>
        /// 涨/跌停风控
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustAmount">委托数量</param>
        /// <param name="entrustBS">买卖方向</param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode,double entrustPrice,double entrustAmount,char entrustBS)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行ContinuousAuctionKeepLimit-EntrustRiskCheck方法，stockCode：{0}，IsEnable：{1}，LimitStatus：{2}，entrustPrice：{3}，LimitPrice：{4}，entrustBS：{5}，LimitBS：{6}", stockCode, IsEnable, LimitStatus, entrustPrice, LimitPrice, entrustBS, LimitBS), null);
            AbnormalBehaviorRiskResult result = new AbnormalBehaviorRiskResult()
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
            if (!IsEnable)
            {
                return result;
            }
            lock (Locker)
            {
                if (!LimitStatus)
                {
                    return result;
                }
                // Only an order at exactly the limit price and side can add to the limit queue.
                if (entrustPrice!= LimitPrice || entrustBS != LimitBS)
                {
                    return result;
                }
                RiskSettingQryResponse param = ParamDict[RiskIndexId+ "002"];

                // Remaining room below the amount threshold, negative once it is already passed.
                double amountLimit = param.RiskParameterA * 10000 - LimitEntrustingAmount;
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-EntrustRiskCheck方法，param.RiskParameterA ：{0}，LimitEntrustingAmount：{1}，amountLimit：{2}",param.RiskParameterA, LimitEntrustingAmount, amountLimit), null);

                // Remaining balance room turned into a quantity at the order price. Example: B =
                // 1000 gives 10000000; with 5000000 used at price 10 the room is 500000.
                double balanceLimit = (param.RiskParameterB * 10000 - LimitEntrustingBalance) / entrustPrice;
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-EntrustRiskCheck方法，param.RiskParameterB ：{0}，LimitEntrustingBalance：{1}，entrustPrice：{2}，balanceLimit：{3}",  param.RiskParameterB, LimitEntrustingBalance, entrustPrice, balanceLimit), null);

                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-EntrustRiskCheck方法，entrustAmount：{0}，amountLimit：{1}，balanceLimit：{2}", entrustAmount, amountLimit, balanceLimit), null);
                // Unlike RiskCheck, there is no held duration: reaching either remaining room
                // sends the order on to the ratio test.
                if (entrustAmount < amountLimit && entrustAmount < balanceLimit)
                {
                    return result;
                }
                // Solves (L + x) / (M + x) = c for x, counting the new order in both queues.
                // Example: c = 0.25, M = 2000000, L = 300000 gives (500000 - 300000) / 0.75 ≈
                // 266667.
                double rateLimit = (param.RiskParameterC / 100d * MarketLimitEntrustingAmount - LimitEntrustingAmount) / (1- param.RiskParameterC / 100d);
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-EntrustRiskCheck方法，param.RiskParameterC ：{0}，MarketLimitEntrustingAmount：{1}，LimitEntrustingAmount：{2}，rateLimit：{3}", param.RiskParameterC , MarketLimitEntrustingAmount ,LimitEntrustingAmount , rateLimit), null);
                LogHelper.LogInfo(string.Format("异常风控日志，ContinuousAuctionKeepLimit-EntrustRiskCheck方法，entrustAmount：{0}，rateLimit：{1}", entrustAmount, rateLimit), null);
                if (entrustAmount < rateLimit)
                {
                    return result;
                }
                // The smallest room is what may still be placed. Example: min(200000, 500000,
                // 266667) is 200000. It is truncated to int, passed to Utility.Round with 100 and
                // Floor, and Math.Max keeps a negative room at 0.
                double amount = Math.Min(Math.Min(amountLimit, balanceLimit), rateLimit);
                result.EnableAmount = Math.Max(Utility.Round((int)amount, 100, RoundType.Floor), 0);
                // The duration in these parameters comes from KeepLimitReportTime as RiskCheck
                // left it and is 0 when null.
                EntrustRiskCheckTriggerParam(entrustPrice, entrustAmount);
                result.IsTriggered = true;
                result.TriggerParamDict = TriggerParamDict;
                result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
                return result;
            }
        }
     


        /// <summary>
        /// 设置风控触发的参数集合
        /// </summary>
        private void RiskCheckTriggerParam()
        {
            // Fills "001" with an empty string and "002" with amount and balance divided by 10000,
            // the ratio as a percentage and the minutes held, joined by full-width commas.
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add(RiskIndexId + "001", string.Empty);
            double triggerParam1 = LimitEntrustingAmount / 10000d;
            double triggerParam2 = LimitEntrustingBalance / 10000d;
            // Reported as 100 when the market queue is 0.
            double triggerParam3 = 100;
            if (MarketLimitEntrustingAmount>0)
            {
                triggerParam3 = Math.Round((double)LimitEntrustingAmount / MarketLimitEntrustingAmount * 100, 2);
            }
            double triggerParam4 = 0;
            if (KeepLimitReportTime != null)
            {
                triggerParam4 = (DateTime.Now - KeepLimitReportTime.Value).TotalMinutes;
            }
            TriggerParamDict.Add(RiskIndexId + "002", string.Format("{0}，{1}，{2}，{3}", triggerParam1, triggerParam2, triggerParam3, triggerParam4));
        }
        /// <summary>
        /// 设置风控触发的参数集合
        /// </summary>
        private void EntrustRiskCheckTriggerParam(double entrustPrice, double entrustAmount)
        {
            // Same layout, but the proposed order is added to the amount and balance, and the
            // ratio divides by the unchanged market queue rather than the one used in rateLimit.
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add(RiskIndexId + "001", string.Empty);
            double triggerParam1 = (LimitEntrustingAmount+ entrustAmount) / 10000d;
            double triggerParam2 = (LimitEntrustingBalance +  entrustAmount* entrustPrice) / 10000d;
            double triggerParam3 = 100;
            if (MarketLimitEntrustingAmount > 0)
            {
                triggerParam3 = Math.Round((double)(LimitEntrustingAmount + entrustAmount) / MarketLimitEntrustingAmount * 100, 2);
            }
            double triggerParam4 = 0;
            if (KeepLimitReportTime != null)
            {
                triggerParam4 = (DateTime.Now - KeepLimitReportTime.Value).TotalMinutes;
            }
            TriggerParamDict.Add(RiskIndexId + "002", string.Format("{0}，{1}，{2}，{3}", triggerParam1, triggerParam2, triggerParam3, triggerParam4));
        }
        #endregion
    }
}
