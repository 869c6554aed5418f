/*
 * Decides whether the orders held for one security, or one new order, push closing-call-auction
 * trading past three configured limits: price change (Bc001), matched volume or turnover (Bc002),
 * and share of market volume (Bc003). InitParamDict loads the "Bc" settings once. UpdateSnapshot
 * and UpdateEntrustInfos then keep the market figures and the order list current, and both
 * recompute the orders' matchable volume through UpdateBusinssInfo. RiskCheck tests that stored
 * state as it stands. EntrustRiskCheck adds a prospective order's likely fill before testing, and
 * returns how many shares could still be entrusted. Every read and write of this shared state runs
 * under the base class Locker.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 9401-收盘集合竞价拉高砸低风控
    /// </summary>
    public class CloseCallAuctionLiftToPullDown : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double UpDownPercent { get; set; }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 委托成交量
        /// </summary>
        public long BusinessAmount { get; set; }

        /// <summary>
        /// 委托成交额
        /// </summary>
        public double BusinessBalance { get; set; }

        /// <summary>
        /// 实时行情成交量
        /// </summary>
        public long MarketBusinessAmount { get; set; }

        /// <summary>
        /// 时时行情最优委托量（卖1或买1）
        /// </summary>
        public long MarketEntrustingAmount { get; set; }

        /// <summary>
        /// 实时行情最优委托方向
        /// </summary>
        public char MarketEntrustBS { get; set; }

        /// <summary>
        /// 委托信息
        /// </summary>
        List<EntrustQryResponse> EntrustInfos = new List<EntrustQryResponse>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public CloseCallAuctionLiftToPullDown()
        {
            // Settings are read only here, so changes made later to AbnormalBehaviorRiskService's
            // dictionary take effect only if InitParamDict is called again.
            InitParamDict();
        }

        /// <summary>
        /// 初始化风控设置参数
        /// </summary>
        public override void InitParamDict()
        {
            //空间指标类型
            RiskIndexType = 'B';

            //空间指标id
            RiskIndexId = "Bc";

            // The dictionary is rebuilt rather than cleared, so results already handed out keep
            // the ParamDict they were given.
            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            // Stays false unless at least one setting key starts with "Bc", so an unconfigured
            // index never checks anything.
            IsEnable = false;
            foreach (var key in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                // Prefix match, so entries such as Bc001, Bc002 and Bc003 all land here under
                // their full keys, which RiskCheck and EntrustRiskCheck look up directly.
                if (key.StartsWith(RiskIndexId))
                {
                    // Overwritten on each matching key, so the last "Bc" entry enumerated decides
                    // the enable flag and warn model for the whole index.
                    IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].EnableFlag == '1';

                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].RiskTriggerWarnModel;
                    ParamDict.Add(key, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key]);
                }
            }
        }

        /// <summary>
        /// 更新市场行情信息
        /// </summary>
        /// <param name="snapshot">实时快照</param>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionLiftToPullDown-UpdateSnapshot方法，代码：{snapshot.ProdCode}，IsEnable：{IsEnable}");

            // While disabled, no market state is stored, so all figures keep their defaults until
            // a snapshot arrives after enabling.
            if (!IsEnable)
            {
                return;
            }

            lock (Locker)
            {
                // ChangePct is a percentage and is kept here as a fraction: for example 5.2
                // becomes 0.052, matching the RiskParameterA / 100 comparison in the checks.
                UpDownPercent = (double)(snapshot.ChangePct / 100);
                LastPrice = (double)snapshot.LastPrice;
                // The first bid level's amount, converted from hands to shares, serves as the
                // market's matched volume and also caps each side's matchable volume in
                // UpdateBusinssInfo.
                MarketBusinessAmount = snapshot.BidInfos[0].Amount * snapshot.SharesPerHand;
                // The second level records which side still has unmatched volume: buy ('1') if the
                // bid side has any, otherwise sell ('2'). EntrustRiskCheck treats an order on this
                // side as not filling.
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

                // Must run after LastPrice and MarketBusinessAmount are set, because the price
                // filter and the volume cap both read them.
                UpdateBusinssInfo(snapshot.ProdCode);

                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-UpdateSnapshot方法，UpDownPercent：{UpDownPercent}，LastPrice：{LastPrice}，MarketBusinessAmount：{MarketBusinessAmount}，MarketEntrustBS：{MarketEntrustBS}，MarketEntrustingAmount：{MarketEntrustingAmount}");
            }
        }

        /// <summary>
        /// 更新委托信息（按照价格区间过滤的同方向委托信息）
        /// </summary>
        /// <param name="stockCode">品种代码</param>
        /// <param name="entrustInfos">委托信息</param>
        public void UpdateEntrustInfos(string stockCode, List<EntrustQryResponse> entrustInfos)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionLiftToPullDown-UpdateEntrustInfos方法，stockCode：{stockCode}，IsEnable：{IsEnable}");

            if (!IsEnable)
            {
                return;
            }

            lock (Locker)
            {
                // Copied so the caller can change its list later without affecting the state used
                // by the checks.
                EntrustInfos = new List<EntrustQryResponse>(entrustInfos);
                // Recomputed immediately so BusinessAmount and TriggerEntrustInfos never lag
                // behind the new order list.
                UpdateBusinssInfo(stockCode);
            }
        }

        /// <summary>
        /// 风控检查
        /// </summary>
        /// <param name="stockCode">品种代码</param>
        /// <returns>异常行为风控检测结果</returns>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionLiftToPullDown-RiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}");

            var result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = RiskIndexType,                      //空间指标类型
                RiskIndexId = RiskIndexId,                          //空间指标id
                RiskTriggerWarnModel = RiskTriggerWarnModel,        //速度指标预警模型
                ParamDict = ParamDict,                              //风控指标参数设置字典
                IsTriggered = false,                                //是否触发风控
                TriggerParamDict = new Dictionary<string, string>(),//触发风控指标类型和触发风控指标触发参数字典
                EnableAmount = 0,                                   //可委托数量
                TriggerEntrustInfos = new List<EntrustQryResponse>()//触发风控的委托信息
            };

            //不启用风控不检查
            if (!IsEnable)
            {
                // A disabled index returns the default result: not triggered, with EnableAmount 0.
                return result;
            }

            lock (Locker)
            {
                // Bc001, Bc002 and Bc003 must all be present in ParamDict; a missing key throws
                // KeyNotFoundException from the indexer.
                var param = ParamDict["Bc001"];
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-RiskCheck方法，Math.Abs(UpDownPercent)：{Math.Abs(UpDownPercent)}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                // Too small a price move ends the check. For example, with RiskParameterA 7 the
                // limit is 0.07, so a move of −6.5% (0.065) passes, while +7% goes on to the
                // volume tests.
                if (Math.Abs(UpDownPercent) < param.RiskParameterA / 100)
                {
                    return result;
                }

                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-RiskCheck方法，BusinessAmount：{BusinessAmount}，BusinessBalance：{BusinessBalance}");
                // Orders with nothing matchable at the last price cannot take part in the auction
                // outcome, so there is nothing to flag.
                if (BusinessAmount == 0 && BusinessBalance == 0)
                {
                    return result;
                }

                param = ParamDict["Bc002"];
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-RiskCheck方法，BusinessAmount：{BusinessAmount}，param.RiskParameterA * 10000：{param.RiskParameterA * 10000}，BusinessBalance：{BusinessBalance}，param.RiskParameterB * 10000：{param.RiskParameterB * 10000}");
                // Either limit alone is enough to continue. Parameters are in units of 10,000: A =
                // 10 means 100,000 shares and B = 50 means 500,000 in turnover.
                if (BusinessAmount < param.RiskParameterA * 10000 && BusinessBalance < param.RiskParameterB * 10000)
                {
                    return result;
                }

                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-RiskCheck方法，MarketBusinessAmount：{MarketBusinessAmount}");
                // Guards the ratio below against division by zero.
                if (MarketBusinessAmount == 0)
                {
                    return result;
                }

                param = ParamDict["Bc003"];
                // For example, 30,000 matchable shares against 100,000 market shares gives 0.3,
                // which reaches a RiskParameterA of 30.
                double businessRate = (double)BusinessAmount / MarketBusinessAmount;
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-RiskCheck方法，BusinessAmount：{BusinessAmount}，MarketBusinessAmount：{MarketBusinessAmount}，businessRate：{businessRate}， param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                if (businessRate < param.RiskParameterA / 100)
                {
                    return result;
                }

                //风控触发参数设置
                RiskIndexTriggerParam();

                //风控触发结果
                result.IsTriggered = true;
                // The trigger dictionary is passed by reference, while the order list is copied so
                // later UpdateBusinssInfo calls cannot change this result.
                result.TriggerParamDict = TriggerParamDict;
                result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }

            return result;
        }

        /// <summary>
        /// 委托风控检查
        /// </summary>
        /// <param name="stockCode">品种代码</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustAmount">委托数量</param>
        /// <param name="entrustBS">委托买卖方向</param>
        /// <returns>异常行为风控检测结果</returns>
        public AbnormalBehaviorRiskResult EntrustRiskCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，stockCode：{stockCode}，IsEnable：{IsEnable}");

            var result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = RiskIndexType,                      //空间指标类型
                RiskIndexId = RiskIndexId,                          //空间指标id
                RiskTriggerWarnModel = RiskTriggerWarnModel,        //速度指标预警模型
                ParamDict = ParamDict,                              //风控指标参数设置字典
                IsTriggered = false,                                //是否触发风控
                TriggerParamDict = new Dictionary<string, string>(),//触发风控指标类型和触发风控指标触发参数字典
                EnableAmount = 0,                                   //可委托数量
                TriggerEntrustInfos = new List<EntrustQryResponse>()//触发风控的委托信息
            };

            //不启用风控不检查
            if (!IsEnable)
            {
                return result;
            }

            lock (Locker)
            {
                var param = ParamDict["Bc001"];
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，Math.Abs(UpDownPercent)：{Math.Abs(UpDownPercent)}，param.RiskParameterA / 100：{param.RiskParameterA / 100}");
                if (Math.Abs(UpDownPercent) < param.RiskParameterA / 100)
                {
                    return result;
                }

                // The new order can fill no more than the market's matched volume. It is assumed
                // to fill nothing on the side that still has unmatched volume, or when its price
                // would not reach the last price.
                double businessAmount = Math.Min(entrustAmount, MarketBusinessAmount);
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustAmount：{entrustAmount}，MarketBusinessAmount：{MarketBusinessAmount}，businessAmount：{businessAmount}");

                if (entrustBS == MarketEntrustBS)
                {
                    businessAmount = 0;
                    LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustBS：{entrustBS}，MarketEntrustBS：{MarketEntrustBS}，businessAmount：{businessAmount}");
                }

                if (entrustBS == '1' && entrustPrice < LastPrice)
                {
                    businessAmount = 0;
                    LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustBS：{entrustBS}，entrustPrice：{entrustPrice}，LastPrice：{LastPrice}，businessAmount：{businessAmount}");
                }

                if (entrustBS == '2' && entrustPrice > LastPrice)
                {
                    businessAmount = 0;
                    LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，entrustBS：{entrustBS}，entrustPrice：{entrustPrice}，LastPrice：{LastPrice}，businessAmount：{businessAmount}");
                }

                param = ParamDict["Bc002"];
                // Shares the new order may add before the volume limit is reached. If the existing
                // orders already exceed the limit, this is negative, so any order, even a zero
                // fill, fails this test.
                double amountLimit = param.RiskParameterA * 10000 - BusinessAmount;
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法， param.RiskParameterA：{param.RiskParameterA}，BusinessAmount：{BusinessAmount}，amountLimit：{amountLimit}");

                // Remaining turnover converted to shares at the last price: for example, (500,000
                // − 300,000) / 10 = 20,000 shares.
                double balanceLimit = (param.RiskParameterB * 10000 - BusinessBalance) / LastPrice;
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法， param.RiskParameterB：{param.RiskParameterB}，BusinessBalance：{BusinessBalance}，LastPrice：{LastPrice}，balanceLimit：{balanceLimit}");

                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，businessAmount：{businessAmount}，amountLimit：{amountLimit}，balanceLimit：{balanceLimit}");
                // Passing requires the projected fill to stay under both the share limit and the
                // turnover limit, which mirrors RiskCheck's either-limit trigger.
                if (businessAmount < amountLimit && businessAmount < balanceLimit)
                {
                    return result;
                }

                param = ParamDict["Bc003"];
                // Solves (BusinessAmount + x) / (MarketBusinessAmount + x) = r for x, where r =
                // RiskParameterA / 100. For example, with r = 0.3, market 100,000 and own 20,000,
                // x = 10,000 / 0.7 ≈ 14,285.7.
                double rateLimit = (param.RiskParameterA / 100 * MarketBusinessAmount - BusinessAmount) / (1 - param.RiskParameterA / 100);
                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法， param.RiskParameterA：{param.RiskParameterA}，MarketBusinessAmount：{MarketBusinessAmount}，BusinessAmount：{BusinessAmount}，rateLimit：{rateLimit}");

                LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-EntrustRiskCheck方法，businessAmount：{businessAmount}，rateLimit：{rateLimit}");
                if (businessAmount < rateLimit)
                {
                    return result;
                }

                // The tightest of the three remaining allowances is truncated to an int. It is
                // then passed to Utility.Round with 100 and RoundType.Floor, and negative results
                // are clamped to 0.
                double enableAmount = Math.Min(Math.Min(amountLimit, balanceLimit), rateLimit);
                result.EnableAmount = Math.Max(Utility.Round((int)enableAmount, 100, RoundType.Floor), 0);

                //风控触发参数设置
                EntrustRiskIndexTriggerParam(businessAmount, LastPrice);

                //风控触发结果
                result.IsTriggered = true;
                result.TriggerParamDict = TriggerParamDict;
                result.TriggerEntrustInfos = new List<EntrustQryResponse>(TriggerEntrustInfos);
            }

            return result;
        }

        /// <summary>
        /// 更新委托成交信息
        /// </summary>
        /// <param name="stockCode">品种代码</param>
        private void UpdateBusinssInfo(string stockCode)
        {
            LogHelper.LogInfo($"异常风控日志，执行CloseCallAuctionLiftToPullDown-UpdateBusinssInfo方法，stockCode：{stockCode}");

            // Only orders that would match at the last price count: buys priced at or above it,
            // sells at or below it, each with outstanding quantity.
            List<EntrustQryResponse> buyEntrustInfos = EntrustInfos.Where(i => i.EntrustBS == '1' && i.EntrustPrice >= LastPrice && i.EntrustingAmount > 0).ToList();
            List<EntrustQryResponse> sellEntrustInfos = EntrustInfos.Where(i => i.EntrustBS == '2' && i.EntrustPrice <= LastPrice && i.EntrustingAmount > 0).ToList();
            // Each side is capped separately by the market volume, so the total can reach twice
            // MarketBusinessAmount when both sides are large.
            long buyAmount = Math.Min(buyEntrustInfos.Sum(i => i.EntrustingAmount), MarketBusinessAmount);
            long sellAmount = Math.Min(sellEntrustInfos.Sum(i => i.EntrustingAmount), MarketBusinessAmount);

            BusinessAmount = sellAmount + buyAmount;
            // Turnover is valued at the last price, not at each order's own price.
            BusinessBalance = BusinessAmount * LastPrice;

            List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
            entrustInfos.AddRange(buyEntrustInfos);
            entrustInfos.AddRange(sellEntrustInfos);
            // Buys come first, then sells; this list is what the checks copy out as the triggering
            // orders.
            TriggerEntrustInfos = entrustInfos;

            LogHelper.LogInfo($"异常风控日志，CloseCallAuctionLiftToPullDown-UpdateBusinssInfo方法，BusinessAmount：{BusinessAmount}，BusinessBalance：{BusinessBalance}");
        }

        /// <summary>
        /// 风控触发参数设置
        /// </summary>
        private void RiskIndexTriggerParam()
        {
            //风控触发参数设置
            TriggerParamDict = new Dictionary<string, string>();
            // Recorded as a fraction, for example 0.052, not as a percentage.
            TriggerParamDict.Add("Bc001", string.Format("{0}", UpDownPercent));
            // Volume and turnover are both reported in units of 10,000 and separated by a
            // full-width comma, matching the Bc002 parameter units.
            TriggerParamDict.Add("Bc002", string.Format("{0}，{1}", (double)BusinessAmount / 10000, BusinessBalance / 10000));

            double businessRate = 100;
            if (MarketBusinessAmount > 0)
            {
                // Unlike the fraction stored for Bc001, this is a percentage rounded to two
                // places: 30,000 / 100,000 gives 30. When there is no market volume, it is
                // reported as 100.
                businessRate = Math.Round((double)BusinessAmount / MarketBusinessAmount * 100, 2);
            }
            TriggerParamDict.Add("Bc003", string.Format("{0}", businessRate));
        }

        /// <summary>
        /// 委托风控触发参数设置
        /// </summary>
        /// <param name="businessAmount">委托数量</param>
        /// <param name="lastPrice">最新价格</param>
        private void EntrustRiskIndexTriggerParam(double businessAmount, double lastPrice)
        {
            //风控触发参数设置
            TriggerParamDict = new Dictionary<string, string>();
            TriggerParamDict.Add("Bc001", string.Format("{0}", UpDownPercent));
            // Reports the projected totals after adding the new order's fill, with the fill valued
            // at lastPrice.
            TriggerParamDict.Add("Bc002", string.Format("{0}，{1}", (BusinessAmount + businessAmount) / 10000, (BusinessBalance + businessAmount * lastPrice) / 10000));

            double businessRate = 100;
            if (MarketBusinessAmount > 0)
            {
                // The denominator here is the market volume alone, not market volume plus the fill
                // used when the rate limit was derived. For example, 20,000 + 15,000 against
                // 100,000 is reported as 35.
                businessRate = Math.Round((BusinessAmount + businessAmount) / MarketBusinessAmount * 100, 2);
            }
            TriggerParamDict.Add("Bc003", string.Format("{0}", businessRate));
        }
    }
}
