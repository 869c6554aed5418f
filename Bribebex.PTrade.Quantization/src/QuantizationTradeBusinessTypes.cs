namespace Bribebex.PTrade.Quantization
{
    /// <summary>
    /// Business types of a selected quant trade (QuantizationTradeSelectedMessage.BusinessType) that the trade
    /// detail, capital and position panels compare against, and the quant account type (compare-only tokens: no
    /// file gives the business_type codes the quant server puts in that message, so no compare matches).
    /// </summary>
    public static class Common
    {
        public const string BusinessType1 = "{Common:BusinessType1}";
        public const string BusinessType2 = "{Common:BusinessType2}";
        public const string BusinessType3 = "{Common:BusinessType3}";
        public const string BusinessType4 = "{Common:BusinessType4}";
        public const string BusinessType5 = "{Common:BusinessType5}";
    }

    public static class RuleConst
    {
        public const string STOCKTRADE = "{RuleConst:STOCKTRADE}";
        public const string CreditStockTrade = "{RuleConst:CreditStockTrade}";
        public const string HKStockTrade = "{RuleConst:HKStockTrade}";
        public const string FutuTrade = "{RuleConst:FutuTrade}";
        public const string OptionTrade = "{RuleConst:OptionTrade}";
        public const string ACCOUNTTYPE_QUANTIZATION = "{RuleConst:ACCOUNTTYPE_QUANTIZATION}";
    }

    public static class BusinessType
    {
        public const string RealTrade = "{BusinessType:RealTrade}";
        public const string PaperTrade = "{BusinessType:PaperTrade}";
        public const string EmulatReal = "{BusinessType:EmulatReal}";
    }

    /// <summary>
    /// Exchange types of position rows that the quant position screen's two filters split on (compare-only tokens:
    /// no file gives the counter's codes, so the first filter keeps every row and the second none).
    /// </summary>
    public static class ApexOperationType
    {
        public const string HK_ORD_TYPE_HK_GP = "{ApexOperationType:HK_ORD_TYPE_HK_GP}";
        public const string USA_OPTION_SECURITY = "{ApexOperationType:USA_OPTION_SECURITY}";
    }
}
