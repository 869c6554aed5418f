/*
 * Static helpers that read trading parameters and stock types from the global configuration, which
 * the static constructor resolves once through IoC. GetTradeParam looks a parameter up in the
 * TradeParams item. When the node type is listed in NodeTradeParams, a non-empty value found there
 * replaces it. GetConfigItemParam does the matching inside one item. GetAmountUnitStep turns
 * UNIT_STEP into an int, GetStockType picks a stock type by code prefix and exchange, and
 * GetNextOrToday gives today or the next weekday as a yyyyMMdd number.
 */
using System;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class TradeHelperBase
    {
        private static readonly IGlobal Global;

        /// <summary>
        /// 回购业务的证券类型
        /// </summary>
        public const string STOCKBUSITYPE_REPOSITORY = "4";

        /// <summary>
        /// 获得下单步长
        /// </summary>
        /// <param name="stockType">股票类型</param>
        /// <param name="exchangeType">交易所类型</param>
        /// <param name="nodeType">节点类型</param>
        /// <returns></returns>
        public static int GetAmountUnitStep(string stockType, string exchangeType, NodeType nodeType)
        {
            string unitStep = GetTradeParam("UNIT_STEP", stockType, exchangeType, nodeType);
            // An empty or missing step throws; a value that is not an integer makes int.Parse
            // throw FormatException.
            if (string.IsNullOrEmpty(unitStep))
                throw new InvalidOperationException("下单步长参数不能为空");
            return int.Parse(unitStep);
        }

        /// <summary>
        /// 获得交易参数
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <param name="stockType">股票类型</param>
        /// <param name="exchangeTpe">交易所类型</param>
        /// <param name="nodeType">节点类型</param>
        /// <param name="entrustProp">委托方式，默认为空字符串</param>
        /// <param name="entrustBs">开平方向，默认为'\0',买为'B'卖为'S'</param>
        /// <returns></returns>
        public static string GetTradeParam (string paramName, string stockType, string exchangeTpe, NodeType nodeType, string entrustProp = "", char entrustBs = '\0')
        {
            // Base value; empty when no item in TradeParams matches.
            string tempValue = GetConfigItemParam(Global.SystemConfig["TradeParams"], paramName, stockType, exchangeTpe, entrustProp, entrustBs);
            var nodeTypeConfig = Global.SystemConfig["NodeTradeParams"];
            // The item's own Value lists node type names split by commas and compared to the enum
            // name without trimming, so a Value of A,B enables the override for a node type named
            // B; an empty override keeps the base value.
            if (nodeTypeConfig.Value != null
                && Array.IndexOf(nodeTypeConfig.Value.Split(new char[] { ',' }), nodeType.ToString()) != -1 //如果存在当前节点类型的配置
                )
            {
                string tempValue2 = GetConfigItemParam(nodeTypeConfig, paramName, stockType, exchangeTpe, entrustProp, entrustBs);
                if (!string.IsNullOrEmpty(tempValue2))
                    tempValue = tempValue2;
            }
            return tempValue;
        }

        /// <summary>
        /// 获得证券类型
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public static string GetStockType(string stockCode, string exchangeType)
        {
            var o = Global.StockInfoConfig["Config"].Items;
            string result = "00";

            // The first item whose StockPrefix begins the code and whose ExchangeType equals
            // exchangeType wins, so item order decides between overlapping prefixes; with no match
            // the result stays "00".
            foreach (var item in o)
            {
                string prefix = item.GetAttribute("StockPrefix");
                string prefixExchangeType = item.GetAttribute("ExchangeType");
                if (stockCode.StartsWith(prefix) && prefixExchangeType == exchangeType)
                {
                    result = item.GetAttribute("StockType");
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 从一个配置项中查找符合条件的参数
        /// </summary>
        /// <param name="config">对应的配置项</param>
        /// <param name="paramName">参数名称</param>
        /// <param name="stockType">证券类型</param>
        /// <param name="exchangeTpe">交易所类型</param>
        /// <param name="entrustProp">委托方式</param>
        /// <param name="entrustBs">开平方向</param>
        /// <returns></returns>
        private static string GetConfigItemParam(ConfigItem config, string paramName, string stockType, string exchangeTpe, string entrustProp = "", char entrustBs = '\0')
        {
            // Every item is checked and each match overwrites result, so the last match in config
            // order wins, not the most specific: a generic UNIT_STEP=100 followed by STOCK_TYPE=0
            // with UNIT_STEP=10 gives 10 for stock type 0, and the reverse order gives 100.
            string result = string.Empty;
            foreach (var item in config.Items)
            {
                if (!string.IsNullOrEmpty(item.GetAttribute(paramName)))
                {
                    // An item without STOCK_TYPE matches any request and skips the other filters.
                    if (string.IsNullOrEmpty(item.GetAttribute("STOCK_TYPE")))
                    {
                        result = item.GetAttribute(paramName);
                        continue;
                    }
                    
                    if (stockType != item.GetAttribute("STOCK_TYPE"))
                        continue;
                    // An empty EXCHANGE_TYPE on an item matches any exchange.
                    if (!string.IsNullOrEmpty(item.GetAttribute("EXCHANGE_TYPE")) && exchangeTpe != item.GetAttribute("EXCHANGE_TYPE"))
                        continue;
                    // Checked only when the caller gives an entrust property; an item without
                    // ENTRUST_PROP then matches and its ENTRUST_BS is not checked.
                    if (!string.IsNullOrEmpty(entrustProp))
                    {
                        if (string.IsNullOrEmpty(item.GetAttribute("ENTRUST_PROP")))
                        {
                            result = item.GetAttribute(paramName);
                            continue;
                        }
                        else if (entrustProp != item.GetAttribute("ENTRUST_PROP"))
                            continue;
                    }
                    // The default '\0' means no direction was given, and ENTRUST_BS on the item is
                    // then ignored.
                    if (entrustBs != '\0')
                    {
                        if (string.IsNullOrEmpty(item.GetAttribute("ENTRUST_BS")))
                        {
                            result = item.GetAttribute(paramName);
                            continue;
                        }
                        else if (entrustBs.ToString() != item.GetAttribute("ENTRUST_BS"))
                            continue;
                    }
                    result = item.GetAttribute(paramName);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs before the first use of any member, so Global is resolved once and later IoC
        /// registrations do not reach it.
        /// </summary>
        static TradeHelperBase()
        {
            Global = IoC.Get<IGlobal>();
        }

        /// <summary>
        /// 当前交易日（yyyyMMdd）：today, or the next weekday when today is Saturday or Sunday.
        /// </summary>
        public static int GetNextOrToday()
        {
            var day = DateTime.Today;
            // Only Saturday and Sunday are skipped: a Saturday moves two days ahead to Monday and
            // a Sunday one day.
            while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
            {
                day = day.AddDays(1);
            }
            return int.Parse(day.ToString("yyyyMMdd"));
        }
    }
}
