/*
 * Tests one stock's opening call-auction orders against the "Aa" family of abnormal-trading
 * thresholds (Aa001 to Aa006), which are loaded from AbnormalBehaviorRiskService settings.
 * UpdateSnapshot stores the price move, the last price and the market bid/offer totals, and
 * computes the limit-band prices once. UpdateEntrustInfos keeps the user's orders priced at or
 * beyond that band and totals them per side. RiskCheck tests those stored totals after the fact,
 * while EntrustRiskCheck projects whether one new order would push them over the thresholds and
 * how many shares could still be placed. All of these share the fields under the inherited Locker,
 * and the check methods read only what the two update methods last stored.
 */
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bribebex.PTrade.Core
{
    //异常交易行为风控A1集合竞价参与度不真实风控

    /// <summary>
    /// 风险指标Aa 集合竞价参与度不真实
    /// Aa001：集合竞价阶段开盘价占涨跌停百分比 Aa002：集合竞价申报数量、金额 Aa003：集合竞价申报量占比 Aa004：集合竞价撤单量占比 Aa005：最低最高涨跌幅 Aa006：集合竞价判断指标涨跌幅
    /// </summary>
    public class OpenCallAuctionFalseReport : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// Band edges derived from the previous close and Aa001; 0 means not yet computed, which
        /// UpdateSnapshot treats as its cue to compute them.
        /// </summary>
        private double LimitUpPrice = 0;
        private double LimitDownPrice = 0;
        /// <summary>
        /// Price used to value orders whose price equals 1; it falls back to the previous close
        /// when the snapshot has no last price.
        /// </summary>
        private double LastPrice = 0;
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double UpDownPercent { get; set; }
        /// <summary>
        /// 最高买入价
        /// </summary>
        public double MaxBuyPrice { get; set; }
        /// <summary>
        /// 最低卖出价
        /// </summary>
        public double MinSellPrice { get; set; }
        /// <summary>
        /// 买入申报总额
        /// </summary>
        public double EntrustBuyBalance { get; set; }
        /// <summary>
        /// 买入申报总量
        /// </summary>
        public long EntrustBuyAmount { get; set; }
        /// <summary>
        /// 全市场买入申报总量
        /// </summary>
        public long MarketEntrustBuyAmount { get; set; }
        /// <summary>
        /// 买入撤单总量
        /// </summary>
        public long WithdrawBuyAmount { get; set; }
        /// <summary>
        /// 卖出申报总额
        /// </summary>
        public double EntrustSellBalance { get; set; }
        /// <summary>
        /// 卖出申报总量
        /// </summary>
        public long EntrustSellAmount { get; set; }
        /// <summary>
        /// 全市场卖出申报总量
        /// </summary>
        public long MarketEntrustSellAmount { get; set; }
        /// <summary>
        /// 卖出撤单总量
        /// </summary>
        public long WithdrawSellAmount { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OpenCallAuctionFalseReport()
        {
            // The parameter table is built once here; ParamDict is rebuilt only when InitParamDict
            // is called again.
            InitParamDict();
        }

        /// <summary>
        /// 初始化风控参数
        /// </summary>
        public override void InitParamDict()
        {
            // Later code indexes ParamDict by Aa001 to Aa006 directly, so those keys must exist
            // among the service settings or the indexer throws KeyNotFoundException.
            RiskIndexType = 'A';
            RiskIndexId = "Aa";
            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            foreach (var fullRiskIndexId in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if (fullRiskIndexId.StartsWith(RiskIndexId))
                {
                    // Each matching key overwrites IsEnable and RiskTriggerWarnModel, so the
                    // values kept come from whichever Aa entry is enumerated last; EnableFlag '1'
                    // enables the check and any other value disables it.
                    IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[fullRiskIndexId].EnableFlag == '1' ? true : false;
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[fullRiskIndexId].RiskTriggerWarnModel;
                    ParamDict.Add(fullRiskIndexId, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[fullRiskIndexId]);
                }
            }
        }

        /// <summary>
        /// 根据股票快照更新风控数据
        /// </summary>
        /// <param name="snapshot">股票快照</param>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，执行OpenCallAuctionFalseReport-UpdateSnapshot方法，代码：{snapshot.ProdCode}，IsEnable：{IsEnable}");
            // When disabled nothing is stored, so the fields keep their previous values.
            if (!IsEnable)
            {
                return;
            }

            // Shared fields are written under the inherited Locker, so the check methods see
            // snapshot values that are consistent with each other.
            lock (Locker)
            {
                //更新当前股票的信息
                UpDownPercent = (double)snapshot.ChangePct;
                LastPrice = (double)(snapshot.LastPrice == 0 ? snapshot.PreClose : snapshot.LastPrice);
                // The band is computed only while either edge is still 0, from PreClose and
                // Aa001's parameter A taken as a percentage: PreClose 10.00 with A = 10 gives
                // 11.00 and 9.00.
                if (LimitUpPrice == 0 || LimitDownPrice == 0)
                {
                    var param = ParamDict["Aa001"];
                    LimitUpPrice = (double)(snapshot.PreClose) * (1 + (param.RiskParameterA / 100));
                    LimitDownPrice = (double)(snapshot.PreClose) * (1 - (param.RiskParameterA / 100));
                }
                // Market-wide totals are replaced by each snapshot and later serve as the
                // denominators of the Aa003 participation ratio.
                MarketEntrustBuyAmount = (long)snapshot.TotalBid;
                MarketEntrustSellAmount = (long)snapshot.TotalOffer;
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-UpdateSnapshot方法，UpDownPercent：{UpDownPercent}，LastPrice：{LastPrice}，MarketEntrustBuyAmount：{MarketEntrustBuyAmount}，MarketEntrustSellAmount：{MarketEntrustSellAmount}");
            }
        }

        /// <summary>
        /// 更新股票委托查询信息
        /// </summary>
        /// <param name="entrustInfos">当前用户委托查询列表</param>
        public void UpdateEntrustInfos(string stockCode, List<EntrustQryResponse> entrustInfos)
        {
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，执行OpenCallAuctionFalseReport-UpdateEntrustInfos方法，stockCode：{stockCode}，IsEnable：{IsEnable}");
            if (!IsEnable)
            {
                return;
            }

            lock (Locker)
            {
                // Only orders priced at or beyond a band edge are counted, and this list is also
                // what the check methods copy into their results. While the band is still 0, every
                // non-negative price passes the first test.
                TriggerEntrustInfos = entrustInfos.Where(i => i.EntrustPrice >= LimitUpPrice || i.EntrustPrice <= LimitDownPrice).ToList();
                //买入委托列表
                var buyEntrustInfos = TriggerEntrustInfos.Where(i => i.EntrustBS == '1').ToList();
                //卖出委托列表
                var sellEntrustInfos = TriggerEntrustInfos.Where(i => i.EntrustBS == '2').ToList();
               
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-UpdateEntrustInfos方法，MaxBuyPrice：{MaxBuyPrice}，MinSellPrice：{MinSellPrice}");
                // The extreme prices are refreshed only while the sides are not crossed; once
                // MaxBuyPrice exceeds MinSellPrice, both stay fixed for the life of the object. A
                // side with no qualifying orders keeps its old value.
                if (MaxBuyPrice == 0 || MinSellPrice == 0 || (MaxBuyPrice <= MinSellPrice))
                {
                    if (buyEntrustInfos.Count() > 0)
                    {
                        MaxBuyPrice = buyEntrustInfos.Max(i => i.EntrustPrice);
                    }
                    if (sellEntrustInfos.Count() > 0)
                    {
                        MinSellPrice = sellEntrustInfos.Min(i => i.EntrustPrice);
                    }
                }
                // Totals are recomputed from the whole list on each call rather than accumulated,
                // so each call replaces them with the figures of the list passed in. An order
                // priced at 1 is valued at LastPrice.
                EntrustBuyBalance = buyEntrustInfos.Sum(i => (i.EntrustPrice == 1 ? LastPrice : i.EntrustPrice) * i.EntrustAmount);
                EntrustBuyAmount = buyEntrustInfos.Sum(i => i.EntrustAmount);
                WithdrawBuyAmount = buyEntrustInfos.Sum(i => i.WithdrawAmount);
                EntrustSellBalance = sellEntrustInfos.Sum(i => (i.EntrustPrice == 1 ? LastPrice : i.EntrustPrice) * i.EntrustAmount);
                EntrustSellAmount = sellEntrustInfos.Sum(i => i.EntrustAmount);
                WithdrawSellAmount = sellEntrustInfos.Sum(i => i.WithdrawAmount);
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-UpdateEntrustInfos方法，EntrustBuyBalance：{EntrustBuyBalance}，EntrustBuyAmount：{EntrustBuyAmount}，WithdrawBuyAmount：{WithdrawBuyAmount}，EntrustSellBalance：{EntrustSellBalance}，EntrustSellAmount：{EntrustSellAmount}，WithdrawSellAmount：{WithdrawSellAmount}");
            }
        }

        /// <summary>
        /// 风控监控
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，执行OpenCallAuctionFalseReport-RiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}");
            // The default result reports no trigger, and every early return below hands it back
            // unchanged.
            var result = new AbnormalBehaviorRiskResult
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
                // Gate Aa006: the absolute ChangePct must be at least parameter A.
                var param = ParamDict["Aa006"];
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，Math.Abs(UpDownPercent)：{Math.Abs(UpDownPercent)}，param.RiskParameterA：{param.RiskParameterA}");
                if (Math.Abs(UpDownPercent) < param.RiskParameterA)
                {
                    return result;
                }
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，MaxBuyPrice：{MaxBuyPrice}，MinSellPrice：{MinSellPrice}");
                // The sides must be crossed, with the highest band-edge buy above the lowest
                // band-edge sell; a zero on either side means no such order was seen.
                if (MaxBuyPrice == 0 || MinSellPrice == 0 || MaxBuyPrice <= MinSellPrice)
                {
                    return result;
                }

                param = ParamDict["Aa002"];
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，EntrustBuyAmount：{EntrustBuyAmount}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000}，EntrustBuyBalance：{EntrustBuyBalance}，param.RiskParameterB * 10000：{param.RiskParameterB * 10000}");
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，EntrustSellAmount：{EntrustSellAmount}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000}，EntrustSellBalance：{EntrustSellBalance}，param.RiskParameterB * 10000：{param.RiskParameterB * 10000}");
                // Gate Aa002 uses thresholds in units of 10000: A = 10 means 100000 shares and B =
                // 1000 means a balance of 10000000, and meeting either one suffices. The sell side
                // is examined only when the buy side misses both, so a buy side that passes here
                // but fails a later gate ends the check untriggered.
                if (EntrustBuyAmount >= param.RiskParameterA * 10000 || EntrustBuyBalance >= param.RiskParameterB * 10000)
                {
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，进入买入方向申报数量、金额判断");
                    // Guards the divisions below, because an empty own or market total cannot
                    // yield a ratio.
                    if (EntrustBuyAmount == 0 || MarketEntrustBuyAmount == 0)
                    {
                        return result;
                    }
                    param = ParamDict["Aa003"];
                    // Gate Aa003, with A as a percentage: 40000 own shares against a market bid of
                    // 100000 gives 0.4, which passes A = 30.
                    var entrustRate = (double)EntrustBuyAmount / MarketEntrustBuyAmount;
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，entrustRate：{entrustRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                    if (entrustRate < param.RiskParameterA / 100)
                    {
                        return result;
                    }
                    param = ParamDict["Aa004"];
                    // Gate Aa004: the withdrawn share of the user's own orders must reach A
                    // percent; 25000 withdrawn of 40000 gives 0.625, which passes A = 50.
                    var withdrawRate = (double)WithdrawBuyAmount / EntrustBuyAmount;
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，WithdrawBuyAmount：{WithdrawBuyAmount}，EntrustBuyAmount：{EntrustBuyAmount}，withdrawRate：{withdrawRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                    if (withdrawRate < param.RiskParameterA / 100)
                    {
                        return result;
                    }

                    // Fills the inherited TriggerParamDict with buy-side figures before it is
                    // attached to the result.
                    RiskCheckTriggerParam('1');
                    result.IsTriggered = true;
                    result.TriggerParamDict = TriggerParamDict;
                    // The list is copied so the result does not share the inherited
                    // TriggerEntrustInfos instance.
                    result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
                }
                else if (EntrustSellAmount >= param.RiskParameterA * 10000 || EntrustSellBalance >= param.RiskParameterB * 10000)
                {
                    // Applies the same zero guard and the same Aa003 and Aa004 gates as the buy
                    // branch, using the sell totals and the market offer total.
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，进入卖出方向申报数量、金额判断");
                    if (EntrustSellAmount == 0 || MarketEntrustSellAmount == 0)
                    {
                        return result;
                    }
                    param = ParamDict["Aa003"];
                    var entrustRate = (double)EntrustSellAmount / MarketEntrustSellAmount;
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，entrustRate：{entrustRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                    if (entrustRate < param.RiskParameterA / 100)
                    {
                        return result;
                    }
                    param = ParamDict["Aa004"];
                    var withdrawRate = (double)WithdrawSellAmount / EntrustSellAmount;
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-RiskCheck方法，WithdrawSellAmount：{WithdrawSellAmount}，EntrustSellAmount：{EntrustSellAmount}，withdrawRate：{withdrawRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                    if (withdrawRate < param.RiskParameterA / 100)
                    {
                        return result;
                    }

                    RiskCheckTriggerParam('2');
                    result.IsTriggered = true;
                    result.TriggerParamDict = TriggerParamDict;
                    result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
                }
            }
            return result;
        }

        /// <summary>
        /// 期望成交价格风控监控
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            // Pre-trade projection that decides whether adding one order of entrustAmount at
            // entrustPrice on side entrustBS would meet the thresholds RiskCheck tests, without
            // changing any stored totals.
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，执行OpenCallAuctionFalseReport-EntrustRiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}，entrustPrice:{entrustPrice}，LimitUpPrice:{LimitUpPrice}，LimitDownPrice:{LimitDownPrice}");
            var result = new AbnormalBehaviorRiskResult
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
                // Orders priced at 0 or strictly inside the band never count toward this
                // indicator, so they cannot trigger it.
                if (entrustPrice == 0 || (entrustPrice < LimitUpPrice && entrustPrice > LimitDownPrice))
                {
                    return result;
                }
                // Same Aa006 price-move gate as RiskCheck.
                var param = ParamDict["Aa006"];
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，Math.Abs(UpDownPercent)：{Math.Abs(UpDownPercent)}， param.RiskParameterA：{param.RiskParameterA}");
                if (Math.Abs(UpDownPercent) < param.RiskParameterA)
                {
                    return result;
                }
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，MaxBuyPrice：{MaxBuyPrice}， MinSellPrice：{MinSellPrice}");
                // When the stored sides are not yet crossed, this order is tried as the one that
                // would cross them.
                if (MaxBuyPrice == 0 || MinSellPrice == 0 || MaxBuyPrice <= MinSellPrice)
                {
                    var maxBuyPrice = MaxBuyPrice;
                    var minSellPrice = MinSellPrice;
                    if (entrustBS == '1')
                    {
                        // A buy raises the hypothetical highest buy, and a sell lowers the lowest
                        // sell, taking its own price outright when no sell has been seen. Example:
                        // a stored buy of 11.00, no sell, and a new sell at 9.00 give 11.00 >
                        // 9.00, so the sides would cross.
                        maxBuyPrice = Math.Max(maxBuyPrice, entrustPrice);
                    }
                    else
                    {
                        minSellPrice = minSellPrice == 0 ? entrustPrice : Math.Min(minSellPrice, entrustPrice);
                    }
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，maxBuyPrice：{maxBuyPrice}， minSellPrice：{minSellPrice}");
                    // If the sides stay uncrossed even with this order, nothing triggers.
                    if (maxBuyPrice == 0 || minSellPrice == 0 || maxBuyPrice <= minSellPrice)
                    {
                        return result;
                    }

                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck-CheckOtherBS(entrustBS)方法");
                    // This order would complete the crossing, so the opposite side's existing
                    // orders are judged; if they already meet Aa002 to Aa004, the trigger is
                    // reported at once with EnableAmount left at 0. Otherwise the check falls
                    // through to the order's own side.
                    if (CheckOtherBS(stockCode, entrustBS))
                    {
                        Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck-CheckOtherBS(entrustBS)方法结果：True");
                        OtherEntrustRiskCheckTriggerParam(entrustBS);
                        result.IsTriggered = true;
                        result.TriggerParamDict = TriggerParamDict;
                        result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
                        return result;
                    }
                }
                // Selects the totals of the order's own side: buy by default, and sell when
                // entrustBS is '2'.
                var entrustedAmount = EntrustBuyAmount;
                var entrustedBalance = EntrustBuyBalance;
                var marketEntrustedAmount = MarketEntrustBuyAmount;
                var withdrawedAmount = WithdrawBuyAmount;
                if (entrustBS == '2')
                {
                    entrustedAmount = EntrustSellAmount;
                    entrustedBalance = EntrustSellBalance;
                    marketEntrustedAmount = MarketEntrustSellAmount;
                    withdrawedAmount = WithdrawSellAmount;
                }

                param = ParamDict["Aa002"];
                // Aa002 headroom in shares: with A = 10 and 80000 shares already entrusted, 20000
                // more reaches the amount threshold.
                var amountLimit = (param.RiskParameterA * 10000) - entrustedAmount;
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，param.RiskParameterA ：{param.RiskParameterA}， entrustedAmount：{entrustedAmount}， amountLimit：{amountLimit}");
                // Balance headroom is converted to shares at the order price, or at LastPrice when
                // the price is 1 and LastPrice is positive: (10000000 - 9000000) / 10.00 gives
                // 100000 shares.
                var balanceLimit = ((param.RiskParameterB * 10000) - entrustedBalance) / (entrustPrice == 1 && LastPrice > 0 ? LastPrice : entrustPrice);
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，param.RiskParameterB ：{param.RiskParameterB}， entrustedBalance：{entrustedBalance}， entrustPrice：{entrustPrice}， balanceLimit：{balanceLimit}");
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，entrustAmount：{entrustAmount}， amountLimit：{amountLimit}， balanceLimit：{balanceLimit}");
                // The order stays untriggered only if it is under both headrooms, which projects
                // the either-or Aa002 gate.
                if (entrustAmount < amountLimit && entrustAmount < balanceLimit)
                {
                    return result;
                }

                param = ParamDict["Aa003"];
                // Solves (entrusted + x) / (market + x) >= r for x, treating the order as adding
                // to the market total too: r = 0.3, a market of 100000 and 20000 entrusted give
                // (30000 - 20000) / 0.7 ≈ 14285.7.
                var rateLimit = ((param.RiskParameterA / 100 * marketEntrustedAmount) - entrustedAmount) / (1 - (param.RiskParameterA / 100));
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，param.RiskParameterA ：{param.RiskParameterA}， marketEntrustedAmount：{marketEntrustedAmount}， entrustedAmount：{entrustedAmount}， rateLimit：{rateLimit}");
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，entrustAmount：{entrustAmount}， rateLimit：{rateLimit}");
                // An order smaller than the Aa003 headroom leaves the participation ratio below r,
                // so nothing triggers.
                if (entrustAmount < rateLimit)
                {
                    return result;
                }

                param = ParamDict["Aa004"];
                // Solves withdrawn / (entrusted + x) >= q for x, giving withdrawn / q - entrusted:
                // 30000 withdrawn, 40000 entrusted and q = 0.5 give 20000, so a larger order would
                // dilute the withdrawal ratio below q.
                var withdrawLimit = (withdrawedAmount - ((param.RiskParameterA / 100) * entrustedAmount)) / (param.RiskParameterA / 100);
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，withdrawedAmount：{withdrawedAmount}， param.RiskParameterA：{param.RiskParameterA}， entrustedAmount：{entrustedAmount}， withdrawLimit：{withdrawLimit}");
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-EntrustRiskCheck方法，entrustAmount：{entrustAmount}， withdrawLimit：{withdrawLimit}");
                if (entrustAmount > withdrawLimit)
                {
                    return result;
                }

                // The smallest of the three headrooms is the size at which the order would first
                // reach an Aa002 or Aa003 threshold; with 20000, 100000 and 14285.7, it is
                // 14285.7.
                var enableAmount = Math.Min(Math.Min(balanceLimit, amountLimit), rateLimit);
                // The value is truncated to int, passed to Utility.Round with 100 and
                // RoundType.Floor, and any negative result is clamped to 0.
                result.EnableAmount = Math.Max(Utility.Round((int)enableAmount, 100, RoundType.Floor), 0);

                // The trigger figures include this order's amount, unlike the opposite-side path,
                // which reports the totals from before the order.
                EntrustRiskCheckTriggerParam(entrustPrice, entrustAmount, entrustBS);
                result.IsTriggered = true;
                result.TriggerParamDict = TriggerParamDict;
                result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }
            return result;
        }

        /// <summary>
        /// 用户委托方向相反委托报单情况
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        /// <param name="entrustBS">委托方向</param>
        /// <returns>是否触发</returns>
        private bool CheckOtherBS(string stockCode, char entrustBS)
        {
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，执行OpenCallAuctionFalseReport-CheckOtherBS方法，stockCode：{stockCode}，entrustBS：{entrustBS}");
            // Takes the side opposite entrustBS: sell totals for a buy order and buy totals for a
            // sell order. It runs inside EntrustRiskCheck's lock and changes no state.
            var entrustedAmount = EntrustSellAmount;
            var entrustedBalance = EntrustSellBalance;
            var marketEntrustedAmount = MarketEntrustSellAmount;
            var withdrawedAmount = WithdrawSellAmount;
            if (entrustBS == '2')
            {
                entrustedAmount = EntrustBuyAmount;
                entrustedBalance = EntrustBuyBalance;
                marketEntrustedAmount = MarketEntrustBuyAmount;
                withdrawedAmount = WithdrawBuyAmount;
            }
            var param = ParamDict["Aa002"];
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-CheckOtherBS方法，entrustedAmount：{entrustedAmount}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000}，entrustedBalance：{entrustedBalance}，param.RiskParameterB * 10000：{param.RiskParameterB * 10000}");
            // Fails only when both Aa002 thresholds are missed, matching RiskCheck's either-or
            // test.
            if (entrustedAmount < (param.RiskParameterA * 10000) && entrustedBalance < (param.RiskParameterB * 10000))
            {
                return false;
            }

            if (entrustedAmount == 0 || marketEntrustedAmount == 0)
            {
                return false;
            }

            // The Aa003 and Aa004 gates are the same ratio tests as in RiskCheck, applied to the
            // opposite side without the new order.
            param = ParamDict["Aa003"];
            var entrustRate = (double)entrustedAmount / marketEntrustedAmount;
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-CheckOtherBS方法，entrustRate：{entrustRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
            if (entrustRate < param.RiskParameterA / 100)
            {
                return false;
            }

            param = ParamDict["Aa004"];
            var withdrawRate = (double)withdrawedAmount / entrustedAmount;
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo($"异常风控日志，OpenCallAuctionFalseReport-CheckOtherBS方法，withdrawRate：{withdrawRate}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
            if (withdrawRate < param.RiskParameterA / 100)
            {
                return false;
            }
            // All gates passed, so the opposite side alone meets the indicator.
            return true;
        }

        /// <summary>
        /// 风控监控触发项
        /// </summary>
        /// <param name="entrustBS">委托方向</param>
        private void RiskCheckTriggerParam(char entrustBS)
        {
            // A new dictionary is built on each trigger rather than cleared, so a dictionary
            // already placed in an earlier result is not altered by these methods.
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Aa001", $"{ParamDict["Aa001"].RiskParameterA}");
            // Aa002 is reported as amount/10000 and balance/10000 joined by a full-width comma,
            // matching the 10000 unit of its thresholds; 40000 shares and a balance of 4500000
            // give 4，450.
            TriggerParamDict.Add("Aa002", $"{(entrustBS == '1' ? EntrustBuyAmount / 10000d : EntrustSellAmount / 10000d)}，{(entrustBS == '1' ? EntrustBuyBalance / 10000 : EntrustSellBalance / 10000)}");
            // Percentage figures default to 100 when their denominator is 0; 40000 of 100000
            // reports 40.
            var value = 100.0;
            if (entrustBS == '1')
            {
                if (MarketEntrustBuyAmount > 0)
                {
                    value = Math.Round((double)EntrustBuyAmount / MarketEntrustBuyAmount * 100, 2);
                }
            }
            else if (entrustBS == '2')
            {
                if (MarketEntrustSellAmount > 0)
                {
                    value = Math.Round((double)EntrustSellAmount / MarketEntrustSellAmount * 100, 2);
                }
            }
            TriggerParamDict.Add("Aa003", $"{value}");
            value = 100;
            if (entrustBS == '1' && EntrustBuyAmount > 0)
            {
                value = Math.Round((double)WithdrawBuyAmount / EntrustBuyAmount * 100, 2);
            }
            if (entrustBS == '2' && EntrustSellAmount > 0)
            {
                value = Math.Round((double)WithdrawSellAmount / EntrustSellAmount * 100, 2);
            }
            TriggerParamDict.Add("Aa004", $"{value}");
            TriggerParamDict.Add("Aa005", string.Empty);//对应最低、最高涨跌幅，可放宽但不可用
            // Aa006 reports ChangePct as last stored by UpdateSnapshot.
            TriggerParamDict.Add("Aa006", UpDownPercent.ToString());
        }

        /// <summary>
        /// 风控预估计算触发项
        /// </summary>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustAmount">委托数量</param>
        /// <param name="entrustBS">委托方向</param>
        private void EntrustRiskCheckTriggerParam(double entrustPrice, double entrustAmount, char entrustBS)
        {
            // Uses the same layout as RiskCheckTriggerParam, but each figure includes the proposed
            // entrustAmount, and the balance adds entrustAmount times entrustPrice as given.
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Aa001", $"{ParamDict["Aa001"].RiskParameterA}");
            TriggerParamDict.Add("Aa002", $"{(entrustBS == '1' ? (EntrustBuyAmount + entrustAmount) / 10000 : (EntrustSellAmount + entrustAmount) / 10000)}，{(entrustBS == '1' ? (EntrustBuyBalance + entrustAmount * entrustPrice) / 10000 : (EntrustSellBalance + entrustAmount * entrustPrice) / 10000)}");
            var value = 100.0;
            if (entrustBS == '1')
            {
                if (MarketEntrustBuyAmount > 0)
                {
                    // entrustAmount is a double, so these divisions are floating point without
                    // casts: 30000 stored plus 10000 new over a market of 100000 reports 40.
                    value = Math.Round((EntrustBuyAmount + entrustAmount) / MarketEntrustBuyAmount * 100, 2);
                }
            }
            else if (entrustBS == '2')
            {
                if (MarketEntrustSellAmount > 0)
                {
                    value = Math.Round((EntrustSellAmount + entrustAmount) / MarketEntrustSellAmount * 100, 2);
                }
            }
            TriggerParamDict.Add("Aa003", $"{value}");
            value = 100;
            if (entrustBS == '1' && (EntrustBuyAmount + entrustAmount) > 0)
            {
                // The withdrawn total is unchanged while the order enlarges the denominator: 30000
                // over 40000 plus 20000 reports 50.
                value = Math.Round(WithdrawBuyAmount / (EntrustBuyAmount + entrustAmount) * 100, 2);
            }
            if (entrustBS == '2' && (EntrustSellAmount + entrustAmount) > 0)
            {
                value = Math.Round(WithdrawSellAmount / (EntrustSellAmount + entrustAmount) * 100, 2);
            }
            TriggerParamDict.Add("Aa004", $"{value}");
            TriggerParamDict.Add("Aa005", string.Empty);//对应最低、最高涨跌幅，可放宽但不可用
            TriggerParamDict.Add("Aa006", UpDownPercent.ToString());
        }

        /// <summary>
        /// 其他委托方向风控预估计算触发项
        /// </summary>
        /// <param name="entrustBS">委托方向</param>
        private void OtherEntrustRiskCheckTriggerParam(char entrustBS)
        {
            // Reports the opposite side's stored totals, which are the figures CheckOtherBS
            // judged, without the new order.
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Aa001", $"{ParamDict["Aa001"].RiskParameterA}");
            //逐笔触发，使用本笔触发前已委托数量
            TriggerParamDict.Add("Aa002", $"{(entrustBS == '1' ? EntrustSellAmount / 10000d : EntrustBuyAmount / 10000d)}，{(entrustBS == '1' ? EntrustSellBalance / 10000 : EntrustBuyBalance / 10000)}");
            // Unlike the other two builders, a missing denominator reports 0 here instead of 100.
            var value = 0.0;
            if (entrustBS == '1')
            {
                if (MarketEntrustSellAmount > 0)
                {
                    value = Math.Round((double)EntrustSellAmount / MarketEntrustSellAmount * 100, 2);
                }
            }
            else if (entrustBS == '2')
            {
                if (MarketEntrustBuyAmount > 0)
                {
                    value = Math.Round((double)EntrustBuyAmount / MarketEntrustBuyAmount * 100, 2);
                }
            }
            TriggerParamDict.Add("Aa003", $"{value}");
            value = 0;
            if (entrustBS == '1' && EntrustSellAmount > 0)
            {
                value = Math.Round((double)WithdrawSellAmount / EntrustSellAmount * 100, 2);
            }
            if (entrustBS == '2' && EntrustBuyAmount > 0)
            {
                value = Math.Round((double)WithdrawBuyAmount / EntrustBuyAmount * 100, 2);
            }
            TriggerParamDict.Add("Aa004", $"{value}");
            TriggerParamDict.Add("Aa005", string.Empty);//对应最低、最高涨跌幅，可放宽但不可用
            TriggerParamDict.Add("Aa006", UpDownPercent.ToString());
        }
    }
}
