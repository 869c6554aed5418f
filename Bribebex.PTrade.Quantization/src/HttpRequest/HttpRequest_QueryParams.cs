/*
 * Defines plain data classes with public get/set properties and no logic. Property names stay in
 * lower snake_case (plus a few upper-case short names), so renaming one changes the member name
 * seen by any name-based mapping of these objects.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    // 策略监控菜单选择的策略数据
    public class MonitorChoseStrategyParams
    {
        /// <summary>
        /// Neither property has an initializer, so both are null until assigned.
        /// </summary>
        public string strategy_id { get; set; }
        public string strategy_name { get; set; }
    }

    // 模型中心的模板策略Id信息
    public class TemplateStrategyIdInfo
    {
        public string strategy_id { get; set; }
    }

    // 模板策略的交易Id
    public class TemplateTradeStatusInfo
    {
        public string trade_id { get; set; }
        public string trade_status { get; set; }
        public string trade_name { get; set; }
    }

    // 模型中心的模板异常报警资金信息
    public class TemplateAccountFundInfo
    {
        /// <summary>
        /// Both amounts are nullable, so null (value not supplied) stays distinct from a real 0.0
        /// balance.
        /// </summary>
        public double? total_asset { get; set; }
        public double? enable_balance { get; set; }
    }

    // 模型中心的模板异常报警持仓信息集合
    public class TemplateAccountHoldInfos
    {
        /// <summary>
        /// The list has no initializer and stays null until assigned, so check for null before
        /// iterating.
        /// </summary>
        public List<TemplateAccountHoldInfo> ma_hold_list { get; set; }
    }

    // 模型中心的模板异常报警持仓信息
    public class TemplateAccountHoldInfo
    {
        public string stock_code { get; set; }
        public string stock_name { get; set; }
        /// <summary>
        /// Every numeric field here is nullable, so a missing figure reads as null rather than
        /// zero.
        /// </summary>
        public double? hold_amount { get; set; }
        public double? enable_amount { get; set; }
        public double? last_price { get; set; }
        public double? cost_price { get; set; }
        public double? income_balance { get; set; }
        public double? profit_ratio { get; set; }
        public double? market_value { get; set; }
    }

    // 模型中心的卖出报警策略参数
    public class QuareLioMonitorJHJJSellParams
    {
        public string stock { get; set; }
        public string ob_status { get; set; }
        public string status { get; set; }
        /// <summary>
        /// These rate, price and time values are held as strings, so any numeric or time parsing is
        /// left to the code that reads them.
        /// </summary>
        public string jhjj_value_rate_info { get; set; }
        public string jhjj_sell_premium_price { get; set; }
        public string jhjj_sell_am_time { get; set; }
        public string jhjj_sell_pm_time { get; set; }
        /// <summary>
        /// Unlike the other fields in this class, this rate is a non-nullable double, so it reads 0
        /// when never set.
        /// </summary>
        public double jhjj_sell_rate { get; set; }
    }

    // 交易股票信息
    public class ZALBELIXTradeStockInfo
    {
        public string code { get; set; }
        public string name { get; set; }
        public string HY { get; set; }
        public string DY { get; set; }
        public string model { get; set; }
        public string GN { get; set; }
    }

    // 通用策略信息
    public class ZALBELIXCommonStrategyInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string content { get; set; }
    }
}
