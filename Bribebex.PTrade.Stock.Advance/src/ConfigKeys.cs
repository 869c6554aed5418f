namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Keys under which the weekly K-line monitor saves and reads back its own settings; each key is its own name.
    /// </summary>
    public static class ConfigKeys
    {
        public const string DEFAULT_TOOL_CONFIG = "DEFAULT_TOOL_CONFIG";
        public const string USER_TOOL_KEY = "USER_TOOL_KEY_{0}";
        public const string TOOL_AVERAGE_BUSINESS_AMOUNT_DAYS = "TOOL_AVERAGE_BUSINESS_AMOUNT_DAYS";
        public const string TOOL_BUSINESS_AMOUNT_DAYS = "TOOL_BUSINESS_AMOUNT_DAYS";
        public const string TOOL_CONDITION3_HIGH_TO_LOW_DAYS = "TOOL_CONDITION3_HIGH_TO_LOW_DAYS";
        public const string TOOL_CONDITION3_HIGH_TO_LOW_DOWN_PERCENT = "TOOL_CONDITION3_HIGH_TO_LOW_DOWN_PERCENT";
        public const string TOOL_CONDITION4_DAY_MALE_KLINE_COUNT = "TOOL_CONDITION4_DAY_MALE_KLINE_COUNT";
        public const string TOOL_CONDITION4_HIGH_PRICE_DAYS_ONE = "TOOL_CONDITION4_HIGH_PRICE_DAYS_ONE";
        public const string TOOL_CONDITION4_HIGH_PRICE_DAYS_TWO = "TOOL_CONDITION4_HIGH_PRICE_DAYS_TWO";
        public const string TOOL_CONDITION4_HIGH_TO_LOW_DAYS = "TOOL_CONDITION4_HIGH_TO_LOW_DAYS";
        public const string TOOL_CONDITION4_HIGH_TO_LOW_DOWN_PERCENT = "TOOL_CONDITION4_HIGH_TO_LOW_DOWN_PERCENT";
        public const string TOOL_CONDITION4_LAST_TO_HIGH_DAYS = "TOOL_CONDITION4_LAST_TO_HIGH_DAYS";
        public const string TOOL_CURR_K_LINE_TURNOVER_RATIO = "TOOL_CURR_K_LINE_TURNOVER_RATIO";
        public const string TOOL_DAY_MALE_K_LINE_MAX_COUNT = "TOOL_DAY_MALE_K_LINE_MAX_COUNT";
        public const string TOOL_DAY_SINGLE_COUNT = "TOOL_DAY_SINGLE_COUNT";
        public const string TOOL_DAY_SINGLE_UP_PERCENT = "TOOL_DAY_SINGLE_UP_PERCENT";
        public const string TOOL_DOWN_PERCENT = "TOOL_DOWN_PERCENT";
        public const string TOOL_DOWN_PERCENT_BY_HIGH_PRICE = "TOOL_DOWN_PERCENT_BY_HIGH_PRICE";
        public const string TOOL_EMABLE_GEM = "TOOL_EMABLE_GEM";
        public const string TOOL_EMABLE_KSH = "TOOL_EMABLE_KSH";
        public const string TOOL_EMABLE_MAIN = "TOOL_EMABLE_MAIN";
        public const string TOOL_EMABLE_POSITION_CODE = "TOOL_EMABLE_POSITION_CODE";
        public const string TOOL_EMABLE_SMSE = "TOOL_EMABLE_SMSE";
        public const string TOOL_ENTRUST_BALANCE = "TOOL_ENTRUST_BALANCE";
        public const string TOOL_ENTRUST_PRICE_RATE_BUY = "TOOL_ENTRUST_PRICE_RATE_BUY";
        public const string TOOL_ENTRUST_PRICE_RATE_SELL = "TOOL_ENTRUST_PRICE_RATE_SELL";
        public const string TOOL_GEMMAX_UP_PERCENT = "TOOL_GEMMAX_UP_PERCENT";
        public const string TOOL_GEM_DAY_SINGLE_COUNT = "TOOL_GEM_DAY_SINGLE_COUNT";
        public const string TOOL_GEM_DAY_SINGLE_UP_PERCENT = "TOOL_GEM_DAY_SINGLE_UP_PERCENT";
        public const string TOOL_GEM_MAX_UP_PERCENT_RETURN = "TOOL_GEM_MAX_UP_PERCENT_RETURN";
        public const string TOOL_HIGH_PRICE_DAYS_ONE = "TOOL_HIGH_PRICE_DAYS_ONE";
        public const string TOOL_HIGH_PRICE_DAYS_TWO = "TOOL_HIGH_PRICE_DAYS_TWO";
        public const string TOOL_HIGH_PRICE_TO_BUY_PRICE_DAYS = "TOOL_HIGH_PRICE_TO_BUY_PRICE_DAYS";
        public const string TOOL_HIGH_PRICE_TO_LAST_PRICE_DAYS = "TOOL_HIGH_PRICE_TO_LAST_PRICE_DAYS";
        public const string TOOL_IS_USED = "TOOL_IS_USED";
        public const string TOOL_LAST_DAY_LOW_PRICE_RATE = "TOOL_LAST_DAY_LOW_PRICE_RATE";
        public const string TOOL_LAST_K_LINELOW_PRICE_RATE = "TOOL_LAST_K_LINELOW_PRICE_RATE";
        public const string TOOL_LAST_K_LINE_BUSINESS_VOLUME_RATE = "TOOL_LAST_K_LINE_BUSINESS_VOLUME_RATE";
        public const string TOOL_LAST_K_LINE_CLOSE_PRICE_RATE = "TOOL_LAST_K_LINE_CLOSE_PRICE_RATE";
        public const string TOOL_LAST_K_LINE_UP_PERCENT = "TOOL_LAST_K_LINE_UP_PERCENT";
        public const string TOOL_LAST_PRICE_CONDITION = "TOOL_LAST_PRICE_CONDITION";
        public const string TOOL_MALE_K_LINE_COUNT = "TOOL_MALE_K_LINE_COUNT";
        public const string TOOL_MALE_K_LINE_MAX_COUNT = "TOOL_MALE_K_LINE_MAX_COUNT";
        public const string TOOL_MALE_K_LINE_UP_PERCENT = "TOOL_MALE_K_LINE_UP_PERCENT";
        public const string TOOL_MAX_ENTRUST_BALANCE = "TOOL_MAX_ENTRUST_BALANCE";
        public const string TOOL_MAX_UP_PERCENT = "TOOL_MAX_UP_PERCENT";
        public const string TOOL_MAX_UP_PERCENT_RETURN = "TOOL_MAX_UP_PERCENT_RETURN";
        public const string TOOL_POSITION_LOSS_RATE = "TOOL_POSITION_LOSS_RATE";
        public const string TOOL_POSITION_PROFIT_RATE = "TOOL_POSITION_PROFIT_RATE";
        public const string TOOL_SINGLE_K_LINE_COUNT = "TOOL_SINGLE_K_LINE_COUNT";
        public const string TOOL_SINGLE_K_LINE_UP_PERCENT = "TOOL_SINGLE_K_LINE_UP_PERCENT";
    }
}
