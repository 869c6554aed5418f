/*
 * Watches a stock whose quote is sealed at its price limit and flags the account when its own
 * resting orders at that price form too large a share of the sealed queue.
 * UpdateContinuousEndSnapshot fixes the limit price, side and starting queue size from one
 * snapshot. UpdateSnapshot then tracks the queue, and UpdateEntrustInfos refreshes the account's
 * orders; all of these run under the shared Locker. RiskCheck tests the current state against the
 * Cb002, Cb003 and Cb004 thresholds. EntrustRiskCheck tests a proposed order and reports how many
 * shares may still be placed. Until a limit snapshot arrives, LimitStatus stays false and every
 * check returns an untriggered result.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class CloseCallAuctionKeepLimit : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// Only UpdateContinuousEndSnapshot writes this, and only to true; every update and check
        /// method returns early while it is false.
        /// </summary>
        public bool LimitStatus { get; set; } = false;

        /// <summary>
        /// Measured in shares, not hands: the best-level hand count times SharesPerHand.
        /// </summary>
        public long BeginMarketLimitEntrustingAmount { get; set; } = 0;

        public double BeginMarketLimitEntrustingBalance { get; set; } = 0;

        //收盘时的委托数量
        public long EndMarketLimitEntrustingAmount { get; set; } = 0;

        //收盘时的委托金额(元)
        public double EndMarketLimitEntrustingBalance { get; set; } = 0;

        /// <summary>
        /// Shares still resting in the account's own orders at exactly LimitPrice and LimitBS,
        /// summed by UpdateEndLimitEntrustingAmount.
        /// </summary>
        public long EndLimitEntrustingAmount { get; set; } = 0;

        /// <summary>
        /// The sealed price as a double; own orders and proposed orders must equal it exactly to be
        /// counted.
        /// </summary>
        private double LimitPrice = 0;

        /// <summary>
        /// A private copy of the last order list passed to UpdateEntrustInfos, so later changes to
        /// the caller's list do not affect it.
        /// </summary>
        private List<EntrustQryResponse> EntrustInfos = new List<EntrustQryResponse>();

        /// <summary>
        /// '1' after a limit-up snapshot (bid side) and '2' after a limit-down snapshot (offer
        /// side); it is compared directly with each order's EntrustBS.
        /// </summary>
        private char LimitBS = '1';

        /// <summary>
        /// Settings are read once here, so AbnormalBehaviorRiskService must already hold its
        /// setting dictionary when the object is created.
        /// </summary>
        public CloseCallAuctionKeepLimit()
        {
            InitParamDict();
        }

        public override void InitParamDict()
        {
            this.RiskIndexType = 'C';

            this.RiskIndexId = "Cb";

            this.ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            // Every setting whose id begins with "Cb" is kept; IsEnable and RiskTriggerWarnModel
            // are overwritten on each match, so they end up taken from the last matching key in
            // enumeration order.
            foreach (var modelId in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if (modelId.StartsWith(this.RiskIndexId))
                {
                    this.IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[modelId].EnableFlag == '1';
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[modelId].RiskTriggerWarnModel;
                    this.ParamDict.Add(modelId, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[modelId]);
                }
            }
        }

        /// <summary>
        /// 更新行情快照
        /// 记录封单价位（按涨跌停价），记录开盘封单委托数量及开盘封单委托总金额
        /// </summary>      
        public void UpdateContinuousEndSnapshot(QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionKeepLimit-UpdateContinuousEndSnapshot方法，代码：{snapshot.ProdCode}，IsEnable：{this.IsEnable}");
            if (!this.IsEnable)
            {
                return;
            }

            lock (Locker)
            {
                // A limit-up quote is sealed by buyers, so the best bid supplies price and size.
                // If the quote is at neither limit, the earlier limit state and queue values are
                // left untouched.
                if (QuoteHelper.IsLimitUp(snapshot, false))
                {
                    var bidInfo = snapshot.BidInfos[0];
                    this.LimitStatus = true;
                    this.LimitBS = '1';
                    this.LimitPrice = (double)bidInfo.Price;
                    // Example: 5000 hands at the best bid with 100 shares per hand gives 500000
                    // shares; at a price of 10.0 the balance is 5,000,000.
                    this.BeginMarketLimitEntrustingAmount = bidInfo.Amount * snapshot.SharesPerHand;
                    this.BeginMarketLimitEntrustingBalance = this.BeginMarketLimitEntrustingAmount * LimitPrice;
                    LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-UpdateContinuousEndSnapshot方法，snapshot.IsLimitUp()：{true}，LimitStatus：{this.LimitStatus}，LimitBS：{this.LimitBS}，LimitPrice：{this.LimitPrice}，BeginMarketLimitEntrustingAmount：{this.BeginMarketLimitEntrustingAmount}，BeginMarketLimitEntrustingBalance：{this.BeginMarketLimitEntrustingBalance}");
                }
                else if (QuoteHelper.IsLimitDown(snapshot, false))
                {
                    var offerInfo = snapshot.OfferInfos[0];
                    this.LimitStatus = true;
                    this.LimitBS = '2';
                    this.LimitPrice = (double)offerInfo.Price;
                    this.BeginMarketLimitEntrustingAmount = offerInfo.Amount * snapshot.SharesPerHand;
                    this.BeginMarketLimitEntrustingBalance = this.BeginMarketLimitEntrustingAmount * LimitPrice;
                    LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-UpdateContinuousEndSnapshot方法，snapshot.IsLimitDown()：{true}，LimitStatus：{this.LimitStatus}，LimitBS：{this.LimitBS}，LimitPrice：{this.LimitPrice}，BeginMarketLimitEntrustingAmount：{this.BeginMarketLimitEntrustingAmount}，BeginMarketLimitEntrustingBalance：{this.BeginMarketLimitEntrustingBalance}");
                }

                // The own-order total depends on LimitPrice and LimitBS, so it is recomputed as
                // soon as they may have changed.
                UpdateEndLimitEntrustingAmount(snapshot.ProdCode);
            }
        }

        /// <summary>
        /// 更新行情快照
        /// 计算收盘封单委托数量及封单委托总金额
        /// </summary>      
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionKeepLimit-UpdateSnapshot方法，代码：{snapshot.ProdCode}，IsEnable：{this.IsEnable}，LimitStatus：{this.LimitStatus}");
            if (!this.IsEnable)
            {
                return;
            }

            lock (Locker)
            {
                if (!LimitStatus)
                {
                    return;
                }

                // Last price at the up price means a limit-up seal, so the bid side is read; any
                // other price reads the offer side. The snapshot must carry at least two levels on
                // that side.
                var bidInfos = snapshot.LastPrice == snapshot.UpPrice ? snapshot.BidInfos : snapshot.OfferInfos;
                // The two best levels are summed and converted from hands to shares, so the queue
                // figure includes the next level as well as the top one.
                this.EndMarketLimitEntrustingAmount = (bidInfos[0].Amount + bidInfos[1].Amount) * snapshot.SharesPerHand;
                // Balance is valued at the last price, not at the stored LimitPrice.
                this.EndMarketLimitEntrustingBalance = this.EndMarketLimitEntrustingAmount * (double)snapshot.LastPrice;
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-UpdateSnapshot方法，EndMarketLimitEntrustingAmount：{this.EndMarketLimitEntrustingAmount}，EndMarketLimitEntrustingBalance：{this.EndMarketLimitEntrustingBalance}");
            }
        }

        /// <summary>
        /// 更新委托
        /// </summary>
        public void UpdateEntrustInfos(string stockCode, List<EntrustQryResponse> entrustInfos)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionKeepLimit-UpdateEntrustInfos方法，stockCode：{stockCode}，IsEnable：{this.IsEnable}，LimitStatus：{this.LimitStatus}");
            if (!this.IsEnable)
            {
                return;
            }

            lock (Locker)
            {
                // The list is copied before the own-order total is recomputed from it.
                this.EntrustInfos = new List<EntrustQryResponse>(entrustInfos);
                UpdateEndLimitEntrustingAmount(stockCode);
            }
        }

        /// <summary>
        /// Returns an untriggered result unless every stage passes in order: a limit is set, the
        /// starting queue is non-zero and reaches Cb002, the current queue is non-zero and reaches
        /// Cb003, the account holds orders at the limit, and its share reaches Cb004.
        /// </summary>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionKeepLimit-RiskCheck方法，stockCode：{stockCode}，IsEnable：{this.IsEnable}，LimitStatus：{this.LimitStatus}，BeginMarketLimitEntrustingAmount：{this.BeginMarketLimitEntrustingAmount}，BeginMarketLimitEntrustingBalance：{this.BeginMarketLimitEntrustingBalance}");

            var riskResult = new AbnormalBehaviorRiskResult
            {
                RiskIndexType = this.RiskIndexType,
                RiskIndexId = this.RiskIndexId,
                RiskTriggerWarnModel = RiskTriggerWarnModel,
                ParamDict = this.ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<EntrustQryResponse>()
            };

            if (!this.IsEnable)
            {
                return riskResult;
            }

            lock (Locker)
            {
                if (!LimitStatus)
                {
                    return riskResult;
                }

                // A zero starting queue means no usable limit snapshot, so nothing is evaluated.
                if (this.BeginMarketLimitEntrustingAmount == 0 || this.BeginMarketLimitEntrustingBalance == 0)
                {
                    return riskResult;
                }

                // The settings must contain Cb002, Cb003 and Cb004 once a limit is set; a missing
                // key makes the dictionary indexer throw.
                var param = this.ParamDict["Cb002"];
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-RiskCheck方法，BeginMarketLimitEntrustingAmount：{this.BeginMarketLimitEntrustingAmount}，BeginMarketLimitEntrustingBalance：{this.BeginMarketLimitEntrustingBalance}，EndMarketLimitEntrustingAmount：{this.EndMarketLimitEntrustingAmount}，EndMarketLimitEntrustingBalance：{this.EndMarketLimitEntrustingBalance}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000}，param.RiskParameterB * 10000：{param.RiskParameterB * 10000}");
                // Parameters are given in units of 10,000. The check passes if either the share
                // count or the balance reaches its threshold. Example: A = 50 and B = 1000 require
                // 500000 shares or a balance of 10,000,000.
                if (this.BeginMarketLimitEntrustingAmount < param.RiskParameterA * 10000 &&
                    this.BeginMarketLimitEntrustingBalance < param.RiskParameterB * 10000)
                {
                    return riskResult;
                }

                // This also covers the case where UpdateSnapshot has not yet run since the limit
                // was detected.
                if (this.EndMarketLimitEntrustingAmount == 0 || this.EndMarketLimitEntrustingBalance == 0)
                {
                    return riskResult;
                }

                param = this.ParamDict["Cb003"];
                if (this.EndMarketLimitEntrustingAmount < param.RiskParameterA * 10000 &&
                    this.EndMarketLimitEntrustingBalance < param.RiskParameterB * 10000)
                {
                    return riskResult;
                }

                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-RiskCheck方法，EndLimitEntrustingAmount：{this.EndLimitEntrustingAmount}");
                // Without own resting orders at the limit, there is no share to measure.
                if (this.EndLimitEntrustingAmount == 0)
                {
                    return riskResult;
                }

                param = this.ParamDict["Cb004"];
                // Own resting shares divided by the sealed queue. Example: 30000 of 100000 gives
                // 0.3, which triggers when Cb004 A is 25 (0.25).
                var entrustingRate = this.EndLimitEntrustingAmount / (double)this.EndMarketLimitEntrustingAmount;
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-RiskCheck方法，entrustingRate：{entrustingRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                if (entrustingRate < param.RiskParameterA / 100)
                {
                    return riskResult;
                }

                // This builds TriggerParamDict, which the result then shares. The trigger order
                // list is copied so that later updates do not change the returned result.
                RiskIndexTriggerParam();
                riskResult.IsTriggered = true;
                riskResult.TriggerParamDict = this.TriggerParamDict;
                riskResult.TriggerEntrustInfos = new List<EntrustQryResponse>(this.TriggerEntrustInfos);
            }

            return riskResult;
        }

        /// <summary>
        /// A proposed order is checked only when it matches the sealed price and side exactly. It
        /// triggers only if it reaches the Cb003 amount or balance headroom and also reaches the
        /// Cb004 share headroom; the starting queue must still meet Cb002.
        /// </summary>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionKeepLimit-EntrustRiskCheck方法，stockCode：{stockCode}，IsEnable：{this.IsEnable}，LimitStatus：{this.LimitStatus}，entrustPrice：{entrustPrice}，LimitPrice：{this.LimitPrice}，entrustBS：{entrustBS}，LimitBS：{this.LimitBS}");

            var riskResult = new AbnormalBehaviorRiskResult
            {
                RiskIndexType = this.RiskIndexType,
                RiskIndexId = this.RiskIndexId,
                RiskTriggerWarnModel = RiskTriggerWarnModel,
                ParamDict = this.ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<EntrustQryResponse>()
            };

            if (!this.IsEnable)
            {
                return riskResult;
            }

            lock (Locker)
            {
                if (!LimitStatus)
                {
                    return riskResult;
                }

                // Orders at another price or on the other side cannot add to the sealed queue, so
                // they pass.
                if (entrustPrice != this.LimitPrice || entrustBS != this.LimitBS)
                {
                    return riskResult;
                }

                var param = this.ParamDict["Cb002"];
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-EntrustRiskCheck方法，BeginMarketLimitEntrustingAmount：{BeginMarketLimitEntrustingAmount}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000}，BeginMarketLimitEntrustingBalance：{BeginMarketLimitEntrustingBalance}，param.RiskParameterB * 10000：{param.RiskParameterB * 10000}");
                if (this.BeginMarketLimitEntrustingAmount < param.RiskParameterA * 10000 &&
                    this.BeginMarketLimitEntrustingBalance < param.RiskParameterB * 10000)
                {
                    return riskResult;
                }

                param = this.ParamDict["Cb003"];
                // This is the shares left before the current queue reaches the Cb003 amount
                // threshold. Example: 500000 minus a queue of 300000 leaves 200000.
                var amountLimit = param.RiskParameterA * 10000 - this.EndMarketLimitEntrustingAmount;
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-EntrustRiskCheck方法，param.RiskParameterA：{param.RiskParameterA}，EndMarketLimitEntrustingAmount：{this.EndMarketLimitEntrustingAmount}，amountLimit：{amountLimit}");
                // This converts the remaining balance headroom to shares at the order price.
                // Example: (10,000,000 - 3,000,000) / 10.0 gives 700000.
                var balanceLimit = (param.RiskParameterB * 10000 - this.EndMarketLimitEntrustingBalance) / entrustPrice;
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-EntrustRiskCheck方法，param.RiskParameterB：{param.RiskParameterB}，EndMarketLimitEntrustingBalance：{this.EndMarketLimitEntrustingBalance}，entrustPrice：{entrustPrice}，balanceLimit：{balanceLimit}");
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-EntrustRiskCheck方法，entrustAmount：{entrustAmount}，amountLimit：{amountLimit}，balanceLimit：{balanceLimit}");
                // An order below both headrooms keeps the queue under the Cb003 thresholds, so it
                // passes.
                if (entrustAmount < amountLimit && entrustAmount < balanceLimit)
                {
                    return riskResult;
                }

                param = this.ParamDict["Cb004"];
                // This is the order size at which the resting limit orders plus the new order
                // reach the configured share of the sealed queue. It uses RiskParameterA for the
                // share and in the divisor. For example, A = 30, a queue of 100000
                // and own orders of 20000 give (30000 - 20000) / 0.7, about 14285.
                var rateLimit = (param.RiskParameterA / 100 * this.EndMarketLimitEntrustingAmount - this.EndLimitEntrustingAmount) / (1 - param.RiskParameterA / 100);
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-EntrustRiskCheck方法，param.RiskParameterC：{param.RiskParameterC}，EndMarketLimitEntrustingAmount：{this.EndMarketLimitEntrustingAmount}，EndLimitEntrustingAmount：{this.EndLimitEntrustingAmount}，param.RiskParameterA：{param.RiskParameterA}，rateLimit：{rateLimit}");
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-EntrustRiskCheck方法，entrustAmount：{entrustAmount}，rateLimit：{rateLimit}");
                if (entrustAmount < rateLimit)
                {
                    return riskResult;
                }

                // The allowed size is the tightest of the three headrooms. With the examples
                // above, min(200000, 700000, 14285) gives 14285.
                var enableAmountLimit = Math.Min(Math.Min(amountLimit, balanceLimit), rateLimit);

                //生成允许最大委托数
                var entrustAmountMaxLimit = (int)enableAmountLimit;

                //转换为允许委托数
                riskResult.EnableAmount = Math.Max(Utility.Round(entrustAmountMaxLimit, 100, RoundType.Floor), 0);

                // The ratio reported here counts the proposed order alongside the resting ones,
                // unlike RiskCheck.
                EntrustRiskIndexTriggerParam(entrustAmount);

                riskResult.IsTriggered = true;
                riskResult.TriggerParamDict = this.TriggerParamDict;
                riskResult.TriggerEntrustInfos = new List<EntrustQryResponse>(this.TriggerEntrustInfos);
            }

            return riskResult;
        }

        /// <summary>
        /// Both callers already hold Locker; this method does not take it. It also replaces the
        /// inherited TriggerEntrustInfos with the matching orders.
        /// </summary>
        private void UpdateEndLimitEntrustingAmount(string stockCode)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionKeepLimit-UpdateEndLimitEntrustingAmount方法，stockCode：{stockCode}");

            if (!LimitStatus)
            {
                return;
            }

            // Only orders that still have unfilled shares at exactly the limit price and side
            // count toward the account's part of the queue.
            this.TriggerEntrustInfos = this.EntrustInfos.Where(i => i.EntrustPrice == this.LimitPrice
                                                                && i.EntrustBS == this.LimitBS
                                                                && i.EntrustingAmount > 0).ToList();
            this.EndLimitEntrustingAmount = this.TriggerEntrustInfos.Sum(i => i.EntrustingAmount);
            LogHelper.LogInfo($"异常风控日志，CloseCallAuctionKeepLimit-UpdateEndLimitEntrustingAmount方法，EndLimitEntrustingAmount：{this.EndLimitEntrustingAmount}");
        }

        /// <summary>
        /// Reports the observed values in the same 10,000 units as the thresholds; Cb001 carries no
        /// value.
        /// </summary>
        private void RiskIndexTriggerParam()
        {
            this.TriggerParamDict = new Dictionary<string, string>();

            this.TriggerParamDict.Add("Cb001", string.Empty);

            this.TriggerParamDict.Add("Cb002", $"{this.BeginMarketLimitEntrustingAmount / 10000d}，{this.BeginMarketLimitEntrustingBalance / 10000d}");

            this.TriggerParamDict.Add("Cb003", $"{this.EndMarketLimitEntrustingAmount / 10000d}，{this.EndMarketLimitEntrustingBalance / 10000d}");

            // 100 is reported when the queue size is zero, which avoids dividing by it.
            var entrustingRate = 100.0;
            if (this.EndMarketLimitEntrustingAmount > 0)
            {
                entrustingRate = Math.Round(this.EndLimitEntrustingAmount / (double)this.EndMarketLimitEntrustingAmount * 100, 2);
            }
            this.TriggerParamDict.Add("Cb004", $"{entrustingRate}");
        }

        /// <summary>
        /// Same layout as RiskIndexTriggerParam, but the Cb004 ratio includes the proposed order.
        /// </summary>
        private void EntrustRiskIndexTriggerParam(double entrustAmount)
        {
            this.TriggerParamDict = new Dictionary<string, string>();

            this.TriggerParamDict.Add("Cb001", string.Empty);

            this.TriggerParamDict.Add("Cb002", $"{this.BeginMarketLimitEntrustingAmount / 10000d}，{this.BeginMarketLimitEntrustingBalance / 10000d}");

            this.TriggerParamDict.Add("Cb003", $"{this.EndMarketLimitEntrustingAmount / 10000d}，{this.EndMarketLimitEntrustingBalance / 10000d}");

            var entrustingRate = 100.0;
            if (this.EndMarketLimitEntrustingAmount > 0)
            {
                // Example: 20000 resting plus a proposed 15000 against a queue of 100000 gives 35
                // percent.
                entrustingRate = Math.Round((this.EndLimitEntrustingAmount + entrustAmount) / this.EndMarketLimitEntrustingAmount * 100, 2);
            }
            this.TriggerParamDict.Add("Cb004", $"{entrustingRate}");
        }
    }
}
