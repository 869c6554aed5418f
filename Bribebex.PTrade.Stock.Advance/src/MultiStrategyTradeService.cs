/*
 * Gathers static helpers for multi-strategy trading. They create strategy objects by reflection
 * and keep one replaceable template per strategy type. They also read position cost prices, count
 * trading seconds across the midday break, and cache one analysis-line sign per market and code,
 * recomputing it through APService under a lock when it is no longer effective. The remaining
 * helpers produce real-time analysis data, an average that mixes past daily closes with today's
 * open, and a list of permitted strategy indexes read from the user's menus.
 */
using QUABERIX.Common.Models;
using System.Collections.Generic;
using System.Linq;
using TORREBEX.Plus;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System;
using System.Collections.Concurrent;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class MultiStrategyTradeService
    {
        private static Dictionary<StrategyType, IStrategy> TemplateStrategyDics = new Dictionary<StrategyType, IStrategy>();
        /// <summary>
        /// Cached signs are keyed by market code and product code, so the same code on different
        /// markets has its own entry.
        /// </summary>
        private static ConcurrentDictionary<string, APSign> SignDic = new ConcurrentDictionary<string, APSign>();

        private static SecuUser SecuUser
        {
            get { return (SecuUser) IoC.Get<IGlobal>().SecuUser; }
        }

        private static List<int> _hasRightStrategyList;

        public static List<int> HasRightStrategyList
        {
            get { return _hasRightStrategyList; }
            set { _hasRightStrategyList = value; }
        }

        /// <summary>
        /// 根据策略类型反射出策略对象
        /// </summary>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        public static IStrategy GetStrategy(StrategyType strategyType)
        {
            // The type name is built as the StrategyType namespace plus the enum member name plus
            // "Strategy", looked up in IStrategy's assembly. The result is null if no such type
            // exists or if it is not a Strategy.
            return typeof(IStrategy).Assembly.CreateInstance(string.Format("{0}.{1}Strategy", strategyType.GetType().Namespace, strategyType)) as Strategy;
        }

        public static IStrategy GetTemplateStrategy(StrategyType strategyType)
        {
            // A cached template is returned as the same instance on every call. Without one, a new
            // instance is created each time and not stored.
            if (TemplateStrategyDics.ContainsKey(strategyType))
            {
                return TemplateStrategyDics[strategyType];
            }
            return GetStrategy(strategyType);
        }

        public static void SetTemplateStrategy(StrategyType strategyType, IStrategy parameter)
        {
            if (!TemplateStrategyDics.ContainsKey(strategyType))
            {
                TemplateStrategyDics.Add(strategyType, parameter);
            }
            else
            {
                TemplateStrategyDics[strategyType] = parameter;
            }
        }

        /// <summary>
        /// 台账交易获取持仓成本
        /// </summary>
        /// <param name="prodeCode"></param>
        /// <param name="marketCode"></param>
        public static double GetCostPrice(string prodeCode,string marketCode)
        {

            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(marketCode);

            var result = 0.0;
           // The position is matched on both stock code and the exchange type converted from the
           // market code. With no match, the cost price is 0.
           var position =  SecuUser.TradeData.PositionInfos.FirstOrDefault(i => i.StockCode == prodeCode && i.ExchangeType == exchangeType);
            if (position != null)
            {
                result = position.CostPrice;
            }

            return result;
        }

        public static double GetTotalSeconds(DateTime beginTime, DateTime endTime)
        {
            var result = endTime - beginTime;
            // The times are compared as six-digit HHmmss numbers. When the span starts at or
            // before 11:30:00 and ends at or after 13:00:00, the 5400-second midday gap is
            // removed: 10:00:00 to 14:00:00 gives 14400 - 5400 = 9000.
            if (beginTime.ToString(StringConstants.TimeFormat).CastTo<int>() <= 113000
                && endTime.ToString(StringConstants.TimeFormat).CastTo<int>() >= 130000)
            {
                return result.TotalSeconds - 5400;
            }
            return result.TotalSeconds;
        }

        public static APSign GetApLineSign(QuoteSnapshot snapshot,SignParam param = null)
        {
            var prodCode = snapshot.ProdCode;
            var signKey = snapshot.MarketCode + "|" + prodCode;
            // On first use for a key, a default sign is stored. Its SignParam then serves as the
            // parameter set when the caller passes none.
            var sign = SignDic.GetOrAdd(signKey, new APSign());
            var curTime = snapshot.DataTime.ToString(FormatHelper.HourMinuteFormat).CastTo<int>();
            if (param == null)
            {
                param = sign.SignParam;
            }

            // Returning an effective sign here avoids both the lock and a recomputation.
            if (sign.IsEffective(curTime, param))
            {
                return sign;
            }

            lock (sign)
            {
                var tempSign = SignDic[signKey];
                // The check is repeated inside the lock so that a thread that waited does not
                // recompute a sign another thread has just refreshed.
                if (sign.IsEffective(curTime, param))
                {
                    return sign;
                }
                var date = snapshot.DataTime.ToString(FormatHelper.EightDigitDateFormat).CastTo<int>();
                // The recomputed sign replaces the cache entry. Later calls for this key then test
                // and lock the new instance.
                tempSign = APService.GetAPData(prodCode, snapshot.MarketCode, date, curTime, param).Sign;
                SignDic[signKey] = tempSign;
                return tempSign;
            }
        }

        public static APData GetRealTimeApData(QuoteSnapshot snapshot, SignParam param = null)
        {
            var prodCode = snapshot.ProdCode;
            // The range end is one minute past the snapshot time in HHmm form, so a snapshot at
            // 10:29 queries bars up to 1030. The variable curSec holds the eight-digit date.
            var curTime = snapshot.DataTime.AddMinutes(1).ToString("HHmm").CastTo<int>();
            var curSec = snapshot.DataTime.ToString(FormatHelper.EightDigitDateFormat).CastTo<int>();
            if (param == null)
            {
                param = new APSign().SignParam;
            }
            return APService.GetAPData(prodCode, snapshot.MarketCode, curSec, curTime, param);
        }
        /// <summary>
        /// 获取开盘均线价
        /// </summary>
        /// <returns></returns>
        public static double GetOpenPriceMAAvgPrice(QuoteSnapshot snapshot, int count)
        {
            var datas = QuoteHelper.GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode,
                                                    KLinePeriod.Day, snapshot.MarketDate, -1, count - 1, SearchDirection.Backward, RightRecoveryMode.None);
            if (datas == null)
            {
                return 0;
            }
            if (datas.Count == 0)
            {
                return (double)snapshot.WAvgPrice;
            }
            // Example: count 5 with 4 earlier closes summing 40 and an open of 11 gives (40 +
            // 11)/5 = 10.2. A null result gives 0, and an empty result falls back to the weighted
            // average price.
            return (double)(datas.Sum(i => i.ClosePrice) + snapshot.OpenPrice) / (datas.Count + 1);
        }

        public static void SetStrategyTypeList()
        {
            // The list is rebuilt from scratch on each call, so it is empty whenever the menus are
            // missing.
            _hasRightStrategyList = new List<int>();
            UserMenu menu;

            ((Global)IoC.Get<IGlobal>()).UserMenus.TryGetValue(Constant.MENU_INSTRUMENT, out menu);
            if (menu != null)
            {
                UserMenu subMenu;

                menu.SubMenus.TryGetValue(Constant.TOOL_MULIT_STRATEGY_TRADE, out subMenu);
                if (subMenu != null)
                {
                    foreach (var subMenu2 in subMenu.SubMenus.Keys)
                    {
                        if (UfxCallback.IsXCMode)
                        {
                            // In this mode a key qualifies when its first five characters occur
                            // within the multi-strategy menu constant. Otherwise the whole
                            // constant must occur within the key.
                            var temp = subMenu2.Substring(0, 5);
                            if (Constant.TOOL_MULIT_STRATEGY_TRADE.Contains(temp))
                            {
                                // The last two characters are a 1-based number turned into a
                                // 0-based index, so a key ending in "03" adds 2.
                                var index = Convert.ToInt32(subMenu2.Substring(subMenu2.Length - 2)) - 1;
                                HasRightStrategyList.Add(index);
                            }
                        }
                        else if (subMenu2.Contains(Constant.TOOL_MULIT_STRATEGY_TRADE))
                        {
                            var index = Convert.ToInt32(subMenu2.Substring(subMenu2.Length - 2)) - 1;
                            HasRightStrategyList.Add(index);
                        }
                    }
                }
            }
        }
    }
}
