namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Texts of the trade factor list: headings, and format strings that take the value as {0}.
    /// KeyConstant and KeyHyperlink tell the row template to show the value as text or as a link.
    /// </summary>
    public static class StaticResource
    {
        public const string KeyConstant = "Constant";
        public const string KeyHyperlink = "Hyperlink";

        public const string Trade_Default = "默认策略";
        public const string Trade_Parameter = "下单参数";
        public const string Trade_StopLoss = "止损策略";
        public const string Trade_RiskManagement = "风险控制";

        public const string Trade_BuyScale = "买入参考比例: {0}";
        public const string Trade_ProfitScale = "止盈比例: {0}";
        public const string Trade_LossScale = "止损比例: {0}";
        public const string Trade_FundUtilizationRate = "资金使用比例: {0}";
        public const string Trade_AverageCommunityFund = "单只个股资金: {0}";
        public const string Trade_MaximumPosition = "最大持仓数: {0}";
        public const string Trade_CapitalIsUsedForEachTransaction = "单批交易资金: {0}";
        public const string Trade_HoldingPeriodDays = "持有天数: {0}";

        public const string Trade_PbLow = "市净率大于: {0}";
        public const string Trade_PbHigh = "市净率小于: {0}";
        public const string Trade_PeLow = "市盈率大于: {0}";
        public const string Trade_PeHigh = "市盈率小于: {0}";
        public const string Trade_TotalValueLow = "总市值大于: {0}";
        public const string Trade_TotalValueHigh = "总市值小于: {0}";
        public const string Trade_CirculationValue = "流通市值小于: {0}";
        public const string Trade_CirculationValueLow = "流通市值大于: {0}";
        public const string Trade_DividendScale = "股息率大于: {0}";
        public const string Trade_TransferRatio = "送转比例大于: {0}";
        public const string Trade_GrowAheadForecast = "业绩预增: {0}";
        public const string Trade_FloatValue = "流通股本: {0}";
        public const string Trade_Naps = "每股净资产大于: {0}";
        public const string Trade_ReturnOnEquity = "净资产收益率大于: {0}";

        public const string Trade_ifIndustryIndexMa = "行业指数";
        public const string Trade_ifIndustryIndexMa5 = "站上5日均线;";
        public const string Trade_ifIndustryIndexMa10 = "站上10日均线;";
        public const string Trade_ifIndustryIndexMa20 = "站上20日均线;";
        public const string Trade_ifIndustryIndexMa30 = "站上30日均线;";
        public const string Trade_ifIndustryIndexMa60 = "站上60日均线;";
        public const string Trade_ifIndustryIndexMa120 = "站上120日均线;";
    }
}
