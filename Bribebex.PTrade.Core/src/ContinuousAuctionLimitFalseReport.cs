/*
 * Tracks limit-up or limit-down state for one instrument and flags large orders resting at the
 * limit price whose quantity is then largely withdrawn. UpdateSnapshot stores the limit price, the
 * side and the market queue size from the best bid or offer. UpdateEntrustInfos then sums the
 * given entrusts' resting and withdrawn quantity at that price and side. RiskCheck tests those
 * totals against the Ac002, Ac003 and Ac004 settings and counts occurrences. EntrustRiskCheck runs
 * the same tests on a prospective order and computes how much could still be placed. Every update
 * and check reads or writes the shared state under Locker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 连续竞价涨跌停申报风险指标
    /// </summary>
    public class ContinuousAuctionLimitFalseReport : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// True only while the latest snapshot was at limit up or limit down; UpdateEntrustInfos
        /// and both checks do nothing while it is false.
        /// </summary>
        public bool LimitStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Sum of EntrustingAmount over the entrusts kept by UpdateEntrustInfos' price-and-side
        /// filter.
        /// </summary>
        public long LimitEntrustingAmount
        {
            get;
            set;
        }

        /// <summary>
        /// LimitEntrustingAmount times LimitPrice, recomputed in UpdateEntrustInfos.
        /// </summary>
        public double LimitEntrustingBalance
        {
            get;
            set;
        }

        /// <summary>
        /// Shares queued on the market's best level at the limit: the best bid or offer amount
        /// times SharesPerHand.
        /// </summary>
        public long MarketLimitEntrustingAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Sum of WithdrawAmount over the same filtered entrusts as LimitEntrustingAmount.
        /// </summary>
        public long LimitWithdrawAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Counts distinct order-total states that passed every RiskCheck gate before the Ac004
        /// comparison; nothing in this class decreases it.
        /// </summary>
        public int LimitFalseReportTimes
        {
            get;
            set;
        }

        /// <summary>
        /// Price taken from the last limit snapshot; entrust prices are compared with it by exact
        /// double equality.
        /// </summary>
        private double LimitPrice;
        /// <summary>
        /// '1' after a limit-up snapshot (bid side), '2' after limit down (offer side); matched
        /// against EntrustBS.
        /// </summary>
        private char LimitBS = '1';
        /// <summary>
        /// Set once RiskCheck has counted the current totals and cleared when UpdateEntrustInfos
        /// sees either sum change, so unchanged totals add to LimitFalseReportTimes only once.
        /// </summary>
        private bool UpdateTriggered;

        public ContinuousAuctionLimitFalseReport()
        {
            // Settings are read here, so AbnormalBehaviorRiskSettingDictionary must already be
            // filled; later changes are not seen unless InitParamDict runs again.
            InitParamDict();
        }

        public override void InitParamDict()
        {
            RiskIndexType = 'A';
            RiskIndexId = "Ac";
            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            // Copies every setting whose id starts with "Ac" into a fresh ParamDict. The checks
            // index Ac002, Ac003 and Ac004 directly, so those ids must be among the copies or the
            // Dictionary indexer throws.
            foreach(string id in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if(id.StartsWith(RiskIndexId))
                {
                    // Each matching entry overwrites IsEnable and RiskTriggerWarnModel, so both
                    // end up from the last id enumerated.
                    IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[id].EnableFlag == '1' ? true : false;
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[id].RiskTriggerWarnModel;
                    ParamDict.Add(id, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[id]);
                }
            }
        }

        public void UpdateSnapshot(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLimitFalseReport-UpdateSnapshot方法，代码：{snapshot.ProdCode}，IsEnable：{IsEnable}");
            // IsEnable is read outside the lock, so the snapshot is skipped whenever the indicator
            // is off.
            if(!IsEnable)
            {
                return;
            }
            // A snapshot that is neither limit-up nor limit-down clears LimitStatus and leaves the
            // previous limit price in place.
            lock(Locker)
            {
                // 本方基准价为涨停价
                if(snapshot.IsLimitUp())
                {
                    // At limit up, the best bid level is the queue at the limit. Its amount is
                    // multiplied by SharesPerHand; for example, 500 × 100 gives 50000 shares.
                    var bidOfferInfo = snapshot.BidInfos[0];
                    LimitStatus = true;
                    MarketLimitEntrustingAmount = bidOfferInfo.Amount * snapshot.SharesPerHand;
                    LimitPrice = (double)bidOfferInfo.Price;
                    LimitBS = '1';
                    LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-UpdateSnapshot方法，snapshot.IsLimitUp()：{"True"}，LimitStatus：{LimitStatus}，MarketLimitEntrustingAmount：{MarketLimitEntrustingAmount}，LimitPrice：{LimitPrice}，LimitBS：{LimitBS}");
                }
                else if(snapshot.IsLimitDown())
                {
                    // At limit down, the offer side is used instead and the side code becomes '2'.
                    var offerInfo = snapshot.OfferInfos[0];
                    LimitStatus = true;
                    MarketLimitEntrustingAmount = offerInfo.Amount * snapshot.SharesPerHand;
                    LimitPrice = (double)offerInfo.Price;
                    LimitBS = '2';
                    LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-UpdateSnapshot方法，snapshot.IsLimitDown()：{"True"}，LimitStatus：{LimitStatus}，MarketLimitEntrustingAmount：{MarketLimitEntrustingAmount}，LimitPrice：{LimitPrice}，LimitBS：{LimitBS}");
                }
                else
                {
                    LimitStatus = false;
                }
            }
        }

        public void UpdateEntrustInfos(string stockCode , List<EntrustQryResponse> entrustInfos)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLimitFalseReport-UpdateEntrustInfos方法，stockCode：{stockCode}，IsEnable：{IsEnable}，LimitStatus：{LimitStatus}");
            if(!IsEnable)
            {
                return;
            }
            lock(Locker)
            {
                // Without a current limit, totals from the previous limit episode stay as they
                // were.
                if(!LimitStatus)
                {
                    return;
                }
                // Keeps entrusts at exactly LimitPrice on the LimitBS side with something resting
                // or withdrawn. This replaces the shared TriggerEntrustInfos that triggered
                // results copy.
                TriggerEntrustInfos = entrustInfos.Where(i => i.EntrustPrice == LimitPrice && i.EntrustBS == LimitBS && (i.EntrustingAmount > 0 || i.WithdrawAmount > 0)).ToList();
                int entrustingAmount = TriggerEntrustInfos.Sum(i => i.EntrustingAmount);
                int withdrawAmount = TriggerEntrustInfos.Sum(i => i.WithdrawAmount);
                // Any change in either sum marks a new state that RiskCheck may count again.
                if(entrustingAmount != LimitEntrustingAmount || withdrawAmount != LimitWithdrawAmount)
                {
                    UpdateTriggered = false;
                }
                LimitEntrustingAmount = entrustingAmount;
                LimitWithdrawAmount = withdrawAmount;
                // For example, 50000 shares at 10.0 gives a balance of 500000.
                LimitEntrustingBalance = LimitEntrustingAmount * LimitPrice;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-UpdateEntrustInfos方法，LimitEntrustingAmount：{LimitEntrustingAmount}，LimitEntrustingBalance：{LimitEntrustingBalance}，LimitWithdrawAmount：{LimitWithdrawAmount}");
            }
        }

        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLimitFalseReport-RiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}，LimitStatus：{LimitStatus}，LimitEntrustingAmount：{LimitEntrustingAmount}，LimitEntrustingBalance：{LimitEntrustingBalance}");
            // Every early return hands back this untriggered result with empty trigger data.
            var result = new AbnormalBehaviorRiskResult
            {
                RiskIndexType = RiskIndexType,
                RiskIndexId = RiskIndexId,
                RiskTriggerWarnModel = RiskTriggerWarnModel,
                ParamDict = ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                TriggerEntrustInfos = new List<EntrustQryResponse>()
            };
            if(!IsEnable)
            {
                return result;
            }
            lock(Locker)
            {
                if(!LimitStatus)
                {
                    return result;
                }
                // With nothing resting at the limit there is nothing to assess. This also keeps
                // LimitEntrustingAmount nonzero for the withdraw-rate division below, because the
                // balance is that amount times the price.
                if(LimitEntrustingAmount == 0 && LimitEntrustingBalance == 0)
                {
                    return result;
                }
                // Ac002's A and B are in units of 10,000 shares and 10,000 of balance, and C is a
                // percentage. The check continues if either the amount or the balance reaches its
                // threshold; for example, A=10 means 100000 shares.
                var param = ParamDict["Ac002"];
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-RiskCheck方法，LimitEntrustingAmount：{LimitEntrustingAmount}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000}，LimitEntrustingBalance：{LimitEntrustingBalance}， param.RiskParameterB * 10000：{param.RiskParameterB * 10000}");
                if(LimitEntrustingAmount < param.RiskParameterA * 10000 && LimitEntrustingBalance < param.RiskParameterB * 10000)
                {
                    return result;
                }
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-RiskCheck方法，MarketLimitEntrustingAmount：{MarketLimitEntrustingAmount}");
                // Guards the division below when the market queue is empty.
                if(MarketLimitEntrustingAmount == 0)
                {
                    return result;
                }
                // For example, 50000 / 200000 = 0.25 against C=30 (0.3) returns untriggered.
                double entrustingRate = LimitEntrustingAmount / (double)MarketLimitEntrustingAmount;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-RiskCheck方法，LimitEntrustingAmount：{LimitEntrustingAmount}，MarketLimitEntrustingAmount：{MarketLimitEntrustingAmount}，entrustingRate：{entrustingRate}，param.RiskParameterC / 100：{param.RiskParameterC / 100}");
                if(entrustingRate < param.RiskParameterC / 100)
                {
                    return result;
                }
                param = ParamDict["Ac003"];
                // Ac003's A is a percentage of resting quantity that has been withdrawn; for
                // example, 40000 / 50000 = 0.8 passes a threshold of A=50.
                double withdrawRate = LimitWithdrawAmount / (double)LimitEntrustingAmount;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-RiskCheck方法，LimitWithdrawAmount：{LimitWithdrawAmount}，LimitEntrustingAmount：{LimitEntrustingAmount}，withdrawRate：{withdrawRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                if(withdrawRate < param.RiskParameterA / 100)
                {
                    return result;
                }
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-RiskCheck方法，UpdateTriggered：{UpdateTriggered}");
                // Counts this state only once, however often RiskCheck runs before the totals
                // change.
                if(!UpdateTriggered)
                {
                    LimitFalseReportTimes += 1;
                    UpdateTriggered = true;
                }
                param = ParamDict["Ac004"];
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-RiskCheck方法，LimitFalseReportTimes：{LimitFalseReportTimes}，(int)param.RiskParameterA：{(int)param.RiskParameterA}");
                // Ac004's A, truncated to int, is the number of counted states needed to trigger.
                if(LimitFalseReportTimes < (int)param.RiskParameterA)
                {
                    return result;
                }
                RiskCheckTriggerParam();
                result.IsTriggered = true;
                result.TriggerParamDict = TriggerParamDict;
                // The caller gets its own copy rather than the shared field's list.
                result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }
            return result;
        }

        /// <summary>
        /// Pre-order check. It triggers only when an order at the limit price and side would keep
        /// or push the totals over every Ac002 and Ac003 threshold. In that case EnableAmount
        /// reports how much could be placed while staying below them.
        /// </summary>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            LogHelper.LogInfo($"异常风控日志，执行ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}，LimitStatus：{LimitStatus}，entrustPrice:{entrustPrice}，LimitPrice:{LimitPrice}，entrustBS:{entrustBS}，LimitBS:{LimitBS}");
            var result = new AbnormalBehaviorRiskResult
            {
                RiskIndexType = RiskIndexType,
                RiskIndexId = RiskIndexId,
                RiskTriggerWarnModel = RiskTriggerWarnModel,
                ParamDict = ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                TriggerEntrustInfos = new List<EntrustQryResponse>()
            };
            if(!IsEnable)
            {
                return result;
            }
            lock(Locker)
            {
                if(!LimitStatus)
                {
                    return result;
                }
                // Orders at another price or on the other side cannot add to the tracked totals.
                if(entrustPrice != LimitPrice || entrustBS != LimitBS)
                {
                    return result;
                }
                var param = ParamDict["Ac004"];
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，LimitFalseReportTimes：{LimitFalseReportTimes}，(int)param.RiskParameterA + 1：{(int)param.RiskParameterA + 1}");
                // Needs at least Ac004's A + 1 counted states, one more than RiskCheck needs to
                // trigger.
                if(LimitFalseReportTimes < (int)param.RiskParameterA + 1)
                {
                    return result;
                }
                param = ParamDict["Ac002"];
                // Shares left before the amount threshold; for example, 100000 − 50000 = 50000.
                double amountLimit = param.RiskParameterA * 10000 - LimitEntrustingAmount;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，param.RiskParameterA：{param.RiskParameterA}，LimitEntrustingAmount：{LimitEntrustingAmount}，amountLimit：{amountLimit}");
                // Shares left before the balance threshold at this price; for example, (1000000 −
                // 500000) / 10 = 50000.
                double balanceLimit = (param.RiskParameterB * 10000 - LimitEntrustingBalance) / entrustPrice;
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，param.RiskParameterB：{param.RiskParameterB}，LimitEntrustingBalance：{LimitEntrustingBalance}，entrustPrice：{entrustPrice}，balanceLimit：{balanceLimit}");
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，entrustAmount：{entrustAmount}，amountLimit：{amountLimit}，balanceLimit：{balanceLimit}");
                // An order below both remaining limits keeps the Ac002 amount and balance gate
                // closed.
                if(entrustAmount < amountLimit && entrustAmount < balanceLimit)
                {
                    return result;
                }
                // Solves (L + x) / (M + x) = c for x, treating the new order as joining the market
                // queue. For example, with M=200000, L=50000 and C=30: (60000 − 50000) / 0.7 ≈
                // 14286.
                double rateLimit = (param.RiskParameterC / 100 * MarketLimitEntrustingAmount - LimitEntrustingAmount) / (1 - param.RiskParameterC / 100);
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，param.RiskParameterC：{param.RiskParameterC}，MarketLimitEntrustingAmount：{MarketLimitEntrustingAmount}，LimitEntrustingAmount：{LimitEntrustingAmount}，rateLimit：{rateLimit}");
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，entrustAmount：{entrustAmount}，rateLimit：{rateLimit}");
                if(entrustAmount < rateLimit)
                {
                    return result;
                }
                param = ParamDict["Ac003"];
                // Solves W / (L + x) = a for x. For example, with W=40000, L=50000 and A=50:
                // (40000 − 25000) / 0.5 = 30000; a larger order would push the withdraw rate below
                // the threshold.
                double withdrawLimit = (LimitWithdrawAmount - param.RiskParameterA / 100 * LimitEntrustingAmount) / (param.RiskParameterA / 100);
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，LimitWithdrawAmount：{LimitWithdrawAmount}，param.RiskParameterA：{param.RiskParameterA}，LimitEntrustingAmount：{LimitEntrustingAmount}，withdrawLimit：{withdrawLimit}");
                LogHelper.LogInfo($"异常风控日志，ContinuousAuctionLimitFalseReport-EntrustRiskCheck方法，entrustAmount：{entrustAmount}，withdrawLimit：{withdrawLimit}");
                if(entrustAmount > withdrawLimit)
                {
                    return result;
                }
                // The smallest remaining margin is truncated to int and passed to Utility.Round
                // with step 100 and RoundType.Floor. Math.Max then turns negative margins into 0.
                double enableAmount = Math.Min(Math.Min(amountLimit, balanceLimit), rateLimit);
                result.EnableAmount = Math.Max(Utility.Round((int)enableAmount, 100, RoundType.Floor), 0);
                EntrustRiskCheckTriggerParam(entrustPrice, entrustAmount);
                result.IsTriggered = true;
                result.TriggerParamDict = TriggerParamDict;
                result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }
            return result;
        }

        private void RiskCheckTriggerParam()
        {
            // Builds the report: quantities and balances in units of 10,000, rates as percentages
            // to two decimals. Each rate defaults to 100 when its denominator is zero, and Ac001
            // is present with an empty value.
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Ac001", string.Empty);
            double entrustingAmount = LimitEntrustingAmount / 10000.0;
            double entrustingBalance = LimitEntrustingBalance / 10000.0;
            double entrustingRate = 100;
            if(MarketLimitEntrustingAmount > 0)
            {
                entrustingRate = Math.Round(LimitEntrustingAmount / (double)MarketLimitEntrustingAmount * 100, 2);
            }
            // The three Ac002 figures are joined with a full-width comma.
            TriggerParamDict.Add("Ac002", string.Format("{0}，{1}，{2}", entrustingAmount, entrustingBalance, entrustingRate));
            double withdrawRate = 100;
            if(LimitEntrustingAmount > 0)
            {
                withdrawRate = Math.Round(LimitWithdrawAmount / (double)LimitEntrustingAmount * 100, 2);
            }
            TriggerParamDict.Add("Ac003", string.Format("{0}", withdrawRate));
            TriggerParamDict.Add("Ac004", string.Format("{0}", LimitFalseReportTimes));
        }

        private void EntrustRiskCheckTriggerParam(double entrustPrice, double entrustAmount)
        {
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Ac001", string.Empty);
            // Same report as RiskCheckTriggerParam, but with the prospective order added to
            // resting quantity and balance.
            double entrustingAmount = (LimitEntrustingAmount + entrustAmount) / 10000.0;
            double entrustingBalance = (LimitEntrustingBalance + entrustAmount * entrustPrice) / 10000.0;
            double entrustingRate = 100;
            if(MarketLimitEntrustingAmount > 0)
            {
                // entrustAmount is a double, so this division is floating point without a cast.
                entrustingRate = Math.Round((LimitEntrustingAmount + entrustAmount) / MarketLimitEntrustingAmount * 100, 2);
            }
            TriggerParamDict.Add("Ac002", string.Format("{0}，{1}，{2}", entrustingAmount, entrustingBalance, entrustingRate));
            double withdrawRate = 100;
            if(LimitEntrustingAmount + entrustAmount > 0)
            {
                withdrawRate = Math.Round(LimitWithdrawAmount / (LimitEntrustingAmount + entrustAmount) * 100, 2);
            }
            TriggerParamDict.Add("Ac003", string.Format("{0}", withdrawRate));
            TriggerParamDict.Add("Ac004", string.Format("{0}", LimitFalseReportTimes));
        }
    }
}
