/*
 * Declares data shapes for stock filtering, factor setup and trade parameters as plain snake_case
 * properties. Trade settings nest: WQuantTradeParamsInfo holds a regular_trade and a
 * condition_trade, each beside a string flag, and WQuantConditionTradeInfo splits into buy, sell,
 * not_buy and not_sell parts. Most numeric settings pair with a *_flag string, and flags are
 * strings rather than bools, so their values are compared as text.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// Key, name and value as strings; WQuantFQTypeInfo has the same three fields and
    /// WQuantKeyValueInfo adds unit, but they are separate types and do not convert into each
    /// other.
    /// </summary>
    public class WQuantKvnInfo
    {
        public string key { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }

    public class WQuantStatusInfo
    {
        /// <summary>
        /// ST, HALT and DELISTING are each strings, not bools, so their meaning rests on the text
        /// stored.
        /// </summary>
        public string ST { get; set; }
        public string HALT { get; set; }
        public string DELISTING { get; set; }
    }

    public class WQuantFilterParamsInfo
    {
        public WQuantStatusInfo status { get; set; }
        public List<WQuantKvnInfo> index { get; set; }
        public List<WQuantKvnInfo> market { get; set; }
        public string security_filter_flag { get; set; }
    }

    public class WQuantKeyValueInfo
    {
        public string key { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public string unit { get; set; }
    }

    /// <summary>
    /// Keeps each factor setting as one string, where WQuantFactorInit offers a list of
    /// WQuantKeyValueInfo options for the same four settings.
    /// </summary>
    public class WQuantFactorSaveInfo
    {
        public string factor { get; set; }
        public string factor_main { get; set; }
        public string factor_type { get; set; }
        public string algo_params { get; set; }
        public string algo_type { get; set; }
        public string algo_object { get; set; }
        public string selection_type { get; set; }
    }

    public class WQuantFactorInit
    {
        public string factor { get; set; }
        public string name { get; set; }
        public string factor_main { get; set; }
        public string factor_type { get; set; }
        public string factor_type_name { get; set; }
        public List<WQuantKeyValueInfo> algo_params { get; set; }
        public List<WQuantKeyValueInfo> algo_type { get; set; }
        public List<WQuantKeyValueInfo> algo_object { get; set; }
        public List<WQuantKeyValueInfo> selection_type { get; set; }
    }

    public class WQuantRegularTradeInfo
    {
        /// <summary>
        /// period and max_position are int and max_buy_weight is decimal, so an absent key reads as
        /// 0; time is a string left unparsed.
        /// </summary>
        public int period { get; set; }
        public string time { get; set; }
        public int max_position { get; set; }
        public string weight_type { get; set; }
        public decimal max_buy_weight { get; set; }
        public string max_buy_weight_flag { get; set; }
    }

    public class WQuantConditionTradeBuyInfo
    {
        /// <summary>
        /// Picking and buying have separate periods; time, max_position, max_hold_weight and
        /// min_buy_weight each come with their own _flag string, while weight_type has none.
        /// </summary>
        public int pick_period { get; set; }
        public int buy_period { get; set; }
        public string time { get; set; }
        public string time_flag { get; set; }
        public int max_position { get; set; }
        public string max_position_flag { get; set; }
        public string weight_type { get; set; }
        public decimal max_hold_weight { get; set; }
        public string max_hold_weight_flag { get; set; }
        public decimal min_buy_weight { get; set; }
        public string min_buy_weight_flag { get; set; }
    }

    public class WQuantConditionTradeSellInfo
    {
        public int sell_period { get; set; }
        public int hold_days { get; set; }
        public string hold_days_flag { get; set; }
        public decimal profit_trade_ratio { get; set; }
        public string profit_trade_ratio_flag { get; set; }
        public decimal loss_trade_ratio { get; set; }
        public string loss_trade_ratio_flag { get; set; }
        public decimal max_down { get; set; }
        public string max_down_flag { get; set; }
    }

    public class WQuantConditionTradeNoBuyInfo
    {
        public string down_limit_status { get; set; }
    }

    public class WQuantConditionTradeNoSellInfo
    {
        /// <summary>
        /// Repeats hold_days and hold_days_flag from the sell settings as separate copies, so
        /// setting one does not change the other.
        /// </summary>
        public string up_limit_status { get; set; }
        public int hold_days { get; set; }
        public string hold_days_flag { get; set; }
    }

    public class WQuantConditionTradeInfo
    {
        public WQuantConditionTradeBuyInfo buy { get; set; }
        public WQuantConditionTradeSellInfo sell { get; set; }
        public WQuantConditionTradeNoBuyInfo not_buy { get; set; }
        public WQuantConditionTradeNoSellInfo not_sell { get; set; }
    }

    public class WQuantTradeParamsInfo
    {
        public WQuantRegularTradeInfo regular_trade { get; set; }
        public string regular_trade_flag { get; set; }
        public WQuantConditionTradeInfo condition_trade { get; set; }
        public string condition_trade_flag { get; set; }
    }

    public class WQuantRiskControlInfo
    {
        public string risk_flag { get; set; }
    }

    public class WQuantCommonParamsInfo
    {
        /// <summary>
        /// fq_type is a list of options rather than one chosen value.
        /// </summary>
        public List<WQuantFQTypeInfo> fq_type { get; set; }
    }

    public class WQuantFQTypeInfo
    {
        public string key { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }
}
