/*
 * Warns when a security's absolute price change, this account's matchable volume or value, and its
 * share of the market's matched volume all reach their thresholds. UpdateSnapshot records the
 * price change, last price, market matched volume and the side of the market's unmatched residual,
 * while UpdateEntrustInfos stores a copy of the account's orders. Both then call
 * UpdateBusinssInfo, which estimates how much of those orders would match at the last price.
 * RiskCheck applies the Ba001, Ba002 and Ba003 settings to the current estimate. EntrustRiskCheck
 * applies the same tests to that estimate plus a prospective order and also returns a suggested
 * allowable quantity; state is updated and tested under the inherited Locker.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 异常账户行为风控-开盘集合竞价抬拉
    /// 　　　　当涨跌幅、成交量或成交额、成交占比均触及阈值时，发出预警。
    /// </summary>
    public class OpenCallAuctionLiftToPullDown : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double UpDownPercent { get; set; }

        /// <summary>
        /// 最近价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 成交量
        /// </summary>
        public long BusinessAmount { get; set; }
        
        /// <summary>
        /// 成交额
        /// </summary>
        public double BusinessBalance { get; set; }

        /// <summary>
        /// 市场成交量
        /// </summary>
        public long MarketBusinessAmount { get; set; }

        /// <summary>
        /// 市场委托量
        /// </summary>
        public long MarketEntrustingAmount { get; set; }

        /// <summary>
        /// 市场委托买卖方向
        /// </summary>
        public char MarketEntrustBS { get; set; }

        /// <summary>
        /// 委托信息
        /// </summary>
        private List<EntrustQryResponse> EntrustInfos = new List<EntrustQryResponse>();

        /// <summary>
        /// 初始化
        /// </summary>
        public OpenCallAuctionLiftToPullDown()
        {
            InitParamDict();
        }

        /// <summary>
        /// 初始化参数字典
        /// </summary>
        public override void InitParamDict()
        {
            RiskIndexType = 'B';
            RiskIndexId = "Ba";
            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            // Each setting whose key starts with "Ba" is copied in, and the last matching key
            // enumerated decides IsEnable and RiskTriggerWarnModel. The checks below need Ba001,
            // Ba002 and Ba003 to be present, or the dictionary lookups throw.
            foreach (string key in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if (key.StartsWith(RiskIndexId))
                {
                    IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].EnableFlag == '1' ? true : false;
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].RiskTriggerWarnModel;
                    ParamDict.Add(key, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key]);
                }
            }
        }

        /// <summary>
        /// 更新快照
        /// </summary>
        /// <param name="snapshot"></param>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行OpenCallAuctionLiftToPullDown-UpdateSnapshot方法，代码：{0}，IsEnable：{1}",
                    snapshot.ProdCode, IsEnable));
            if (!IsEnable) return;
            lock (Locker)
            {
                UpDownPercent = (double)snapshot.ChangePct;
                LastPrice = (double)snapshot.LastPrice;
                // The quantity at bid level 0 is taken as the market's matched volume. It and the
                // level-1 quantities are multiplied by SharesPerHand to turn hands into shares.
                // The snapshot needs at least two bid levels, and two offer levels when bid level
                // 1 is empty, or the indexing throws.
                MarketBusinessAmount = snapshot.BidInfos[0].Amount * snapshot.SharesPerHand;
                // A non-zero quantity at bid level 1 marks the residual as buy ('1'). Otherwise
                // the residual is taken as sell ('2') from offer level 1, even when that quantity
                // is also zero.
                if (snapshot.BidInfos[1].Amount > 0)
                {
                    MarketEntrustBS = '1';
                    MarketEntrustingAmount = snapshot.BidInfos[1].Amount * snapshot.SharesPerHand;
                }
                else
                {
                    MarketEntrustBS = '2';
                    MarketEntrustingAmount = snapshot.OfferInfos[1].Amount * snapshot.SharesPerHand;
                }
                // The estimate is recomputed after LastPrice changes, because which orders count
                // as matchable depends on it.
                this.UpdateBusinssInfo(snapshot.ProdCode);
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-UpdateSnapshot方法，UpDownPercent：{0}，LastPrice：{1}，MarketBusinessAmount：{2}，MarketEntrustBS：{3}，MarketEntrustingAmount：{4}",
                    this.UpDownPercent, this.LastPrice, this.MarketBusinessAmount, this.MarketEntrustBS, this.MarketEntrustingAmount));
            }
        }

        /// <summary>
        /// 更新委托信息
        /// </summary>
        /// <param name="entrustInfos"></param>
        public void UpdateEntrustInfos(string stockCode, List<EntrustQryResponse> entrustInfos)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行OpenCallAuctionLiftToPullDown-UpdateEntrustInfos方法，stockCode：{0}，IsEnable：{1}",
                    stockCode, IsEnable));
            if (!IsEnable) return;
            lock (Locker)
            {
                // A copy is stored so the caller's list can change freely. Before any snapshot
                // LastPrice is 0, so every buy with remaining quantity counts, and sells count
                // only if priced at or below 0.
                this.EntrustInfos = new List<TradeApi.EntrustQryResponse>(entrustInfos);
                this.UpdateBusinssInfo(stockCode);
            }
        }

        /// <summary>
        /// 风控检查
        /// </summary>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行OpenCallAuctionLiftToPullDown-RiskCheck方法，stockCode：{0}，IsEnable：{1}",
                    stockCode, this.IsEnable));
            AbnormalBehaviorRiskResult result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = this.RiskIndexType,
                RiskIndexId = this.RiskIndexId,
                RiskTriggerWarnModel = this.RiskTriggerWarnModel,
                ParamDict = this.ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>()
            };

            if (!IsEnable) return result;
            lock (Locker)
            {
                var param = ParamDict["Ba001"];
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-RiskCheck方法，Math.Abs(UpDownPercent)：{0}，param.RiskParameterA：{1}",
                    Math.Abs(this.UpDownPercent), param.RiskParameterA));
                // Gate 1: the absolute price change must reach Ba001's RiskParameterA; for
                // example, A = 5 passes −5.2 and 5.0 but not 4.9.
                if (Math.Abs(this.UpDownPercent) < param.RiskParameterA) return result;
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-RiskCheck方法，BusinessAmount：{0}，BusinessBalance：{1}",
                    this.BusinessAmount, this.BusinessBalance));
                // With no estimated matchable volume or value there is nothing to report.
                if (this.BusinessAmount == 0 && this.BusinessBalance == 0) return result;
                param = ParamDict["Ba002"];
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-RiskCheck方法，BusinessAmount：{0}，param.RiskParameterA * 10000：{1}，BusinessBalance：{2}，param.RiskParameterB * 10000：{3}",
                    this.BusinessAmount, param.RiskParameterA * 10000d, this.BusinessBalance, param.RiskParameterB * 10000d));
                // Gate 2 passes when either the volume reaches A × 10,000 or the value reaches B ×
                // 10,000. It fails only when both are below.
                if (BusinessAmount < param.RiskParameterA * 10000d && BusinessBalance < param.RiskParameterB * 10000d) return result;
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-RiskCheck方法，MarketBusinessAmount：{0}",
                    this.MarketBusinessAmount));
                // Guards the ratio below against division by zero.
                if (MarketBusinessAmount == 0) return result;
                param = ParamDict["Ba003"];
                // Gate 3 compares the share of market matched volume with Ba003's A read as a
                // percentage. For example, 5,000 of 10,000 is 0.5, which passes A = 30 (0.3).
                var businessRate = (double)BusinessAmount / MarketBusinessAmount;
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-RiskCheck方法，businessRate：{0}，param.RiskParameterA / 100：{1}",
                    businessRate, param.RiskParameterA / 100));
                if (businessRate < param.RiskParameterA / 100) return result;

                RiskIndexTriggerParam();
                result.IsTriggered = true;
                result.TriggerParamDict = this.TriggerParamDict;
                // The result gets its own copy of the matchable orders. The dictionary is shared
                // as is, because RiskIndexTriggerParam builds a new one on each trigger.
                result.TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>(this.TriggerEntrustInfos);
            }

            return result;
        }

        /// <summary>
        /// 委托风控检查
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，stockCode：{0}，IsEnable：{1}",
                    stockCode, this.IsEnable));
            AbnormalBehaviorRiskResult result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = this.RiskIndexType,
                RiskIndexId = this.RiskIndexId,
                RiskTriggerWarnModel = this.RiskTriggerWarnModel,
                ParamDict = this.ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>()
            };

            if (!IsEnable) return result;
            lock (Locker)
            {
                var param = ParamDict["Ba001"];
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，Math.Abs(UpDownPercent)：{0}，param.RiskParameterA ：{1}",
                    Math.Abs(this.UpDownPercent), param.RiskParameterA));
                // Gate 1 uses the current snapshot, since a new order does not change the recorded
                // price change.
                if (Math.Abs(this.UpDownPercent) < param.RiskParameterA) return result;
                // The new order's projected matched quantity, capped at the market's matched
                // volume.
                var businessAmount = Math.Min(entrustAmount, MarketBusinessAmount);
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustAmount：{0}，MarketBusinessAmount：{1}，businessAmount：{2}",
                                    entrustAmount, MarketBusinessAmount, businessAmount));
                // An order on the same side as the market residual is assumed not to match. The
                // same holds for buys priced below, and sells priced above, the last price; in all
                // three cases the order adds nothing.
                if (entrustBS == MarketEntrustBS)
                {
                    LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustBS：{0}，MarketEntrustBS：{1}，businessAmount：{2}",
                                        entrustBS, MarketEntrustBS, businessAmount));
                    businessAmount = 0;
                }
                if (entrustBS == '1' && entrustPrice < LastPrice)
                {
                    LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustBS：{0}，entrustPrice：{1}，LastPrice：{2}，businessAmount：{3}",
                                        entrustBS, entrustPrice, LastPrice, businessAmount));
                    businessAmount = 0;
                }
                if (entrustBS == '2' && entrustPrice > LastPrice)
                {
                    LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustBS：{0}，entrustPrice：{1}，LastPrice：{2}，businessAmount：{3}",
                                        entrustBS, entrustPrice, LastPrice, businessAmount));
                    businessAmount = 0;
                }
                param = ParamDict["Ba002"];
                // Shares left before the Ba002 volume threshold. For example, A = 1 gives 10,000;
                // with 6,000 already estimated, 4,000 remain.
                double amountLimit = param.RiskParameterA * 10000d - BusinessAmount;
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法， " +
                                        "param.RiskParameterA：{0}，BusinessAmount：{1}，amountLimit：{2}",
                                        param.RiskParameterA, BusinessAmount, amountLimit));
                // Shares left before the Ba002 value threshold, converted at the last price. For
                // example, B = 10 gives 100,000; with 72,000 already used at price 12, (100,000 −
                // 72,000) / 12 ≈ 2,333 remain.
                double balanceLimit = (param.RiskParameterB * 10000d - BusinessBalance) / LastPrice;
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法， " +
                                        "param.RiskParameterB：{0}，BusinessBalance：{1}，LastPrice：{2}，balanceLimit：{3}",
                                        param.RiskParameterB, BusinessBalance, LastPrice, balanceLimit));
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，businessAmount：{0}，amountLimit：{1}，balanceLimit：{2}",
                                    businessAmount, amountLimit, balanceLimit));
                // This mirrors gate 2: the order passes only if it stays below both remaining
                // limits.
                if (businessAmount < amountLimit && businessAmount < balanceLimit)
                {
                    return result;
                }
                param = ParamDict["Ba003"];
                // Solves (BusinessAmount + x) / (MarketBusinessAmount + x) = r for x, the extra
                // matched shares that would raise the account's share to r. For example, r = 0.3,
                // market 10,000 and own 2,000 give (3,000 − 2,000) / 0.7 ≈ 1,428.6.
                double rateLimit = (param.RiskParameterA / 100 * MarketBusinessAmount - BusinessAmount) / (1 - param.RiskParameterA / 100);
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，" +
                                        "param.RiskParameterA：{0}，MarketBusinessAmount：{1}，BusinessAmount：{2}，rateLimit：{3}",
                                        param.RiskParameterA, MarketBusinessAmount, BusinessAmount, rateLimit));
                LogHelper.LogInfo(string.Format("异常风控日志，OpenCallAuctionLiftToPullDown-EntrustRiskCheck方法，businessAmount：{0}，rateLimit：{1}",
                                    businessAmount, rateLimit));
                // Below this limit the share stays under the Ba003 threshold, so the order passes.
                if (businessAmount < rateLimit)
                {
                    return result;
                }
                // The suggested quantity is the tightest of the three remaining limits, truncated
                // to int, passed to Utility.Round with 100 and Floor, and clamped at 0. An already
                // exceeded limit therefore offers nothing.
                var enableAmount = Math.Min(Math.Min(amountLimit, balanceLimit), rateLimit);
                result.EnableAmount = Math.Max(Utility.Round((int)enableAmount, 100, RoundType.Floor), 0);
                // The trigger details use projected totals that include this order.
                this.EntrustRiskIndexTriggerParam(businessAmount, LastPrice);
                result.IsTriggered = true;
                result.TriggerParamDict = this.TriggerParamDict;
                result.TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>(this.TriggerEntrustInfos);
            }
            return result;
        }

        /// <summary>
        /// 更新成交信息
        /// </summary>
        private void UpdateBusinssInfo(string stockCode)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行OpenCallAuctionLiftToPullDown-UpdateBusinssInfo方法，stockCode：{0}",
                    stockCode));
            // A buy counts as matchable when priced at or above the last price, and a sell when
            // priced at or below it. Only orders with remaining quantity (EntrustingAmount) are
            // included.
            var buyEntrustInfos = EntrustInfos.Where(i => i.EntrustBS == '1' && i.EntrustPrice >= LastPrice && i.EntrustingAmount > 0).ToList();
            var sellEntrustInfos = EntrustInfos.Where(i => i.EntrustBS == '2' && i.EntrustPrice <= LastPrice && i.EntrustingAmount > 0).ToList();

            // Each side is capped at the market's matched volume. For example, buys of 3,000 and
            // 2,000 against a market volume of 4,000 give 4,000; adding 1,000 sold makes
            // BusinessAmount 5,000 and, at price 12, BusinessBalance 60,000.
            var buyAmount = Math.Min(buyEntrustInfos.Sum(i => i.EntrustingAmount), MarketBusinessAmount);
            var sellAmount = Math.Min(sellEntrustInfos.Sum(i => i.EntrustingAmount), MarketBusinessAmount);
            BusinessAmount = sellAmount + buyAmount;
            BusinessBalance = BusinessAmount * LastPrice;

            // The matchable orders, buys first, replace the previous TriggerEntrustInfos.
            List<TradeApi.EntrustQryResponse> info = new List<EntrustQryResponse>();
            info.AddRange(buyEntrustInfos);
            info.AddRange(sellEntrustInfos);
            TriggerEntrustInfos = info;
            LogHelper.LogInfo(string.Format("异常风控日志，执行OpenCallAuctionLiftToPullDown-UpdateBusinssInfo方法，BusinessAmount：{0}，BusinessBalance：{1}",
                    this.BusinessAmount, this.BusinessBalance));
        }

        /// <summary>
        /// 风控检查-参数计算
        /// </summary>
        private void RiskIndexTriggerParam()
        {
            this.TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Ba001", string.Format("{0}", this.UpDownPercent));
            // Volume and value are reported in units of 10,000, joined by a full-width comma.
            TriggerParamDict.Add("Ba002", string.Format("{0}，{1}", this.BusinessAmount / 10000d, this.BusinessBalance / 10000d));
            // The percentage share is rounded to two decimals. 100 is reported when there is no
            // market matched volume, but RiskCheck never reaches that case because it returns
            // early on zero.
            double rate = 100;
            if (MarketBusinessAmount > 0)
            {
                rate = Math.Round((double)this.BusinessAmount / MarketBusinessAmount * 100, 2);
            }
            TriggerParamDict.Add("Ba003", string.Format("{0}", rate));
        }

        /// <summary>
        /// 委托风控检查-参数计算
        /// </summary>
        /// <param name="businessAmount"></param>
        /// <param name="lastPrice"></param>
        private void EntrustRiskIndexTriggerParam(double businessAmount, double lastPrice)
        {
            this.TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Ba001", string.Format("{0}", this.UpDownPercent));
            // The projected totals add the new order's matchable quantity and its value at the
            // last price.
            TriggerParamDict.Add("Ba002", string.Format("{0}，{1}", (this.BusinessAmount + businessAmount) / 10000d,
                (this.BusinessBalance + businessAmount * lastPrice) / 10000d));
            double rate = 100;
            if (MarketBusinessAmount > 0)
            {
                // The new quantity is added only to the account's side of the ratio, not to
                // MarketBusinessAmount.
                rate = Math.Round((this.BusinessAmount + businessAmount) / MarketBusinessAmount * 100, 2);
            }
            TriggerParamDict.Add("Ba003", string.Format("{0}", rate));
        }
    }
}
