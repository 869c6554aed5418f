namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 行情监控读取的系统配置项名称
    /// </summary>
    public static class SettingItemName
    {
        /// <summary>
        /// 行情接口配置项，配置了当前通道没有的AppKey、AppSecret
        /// </summary>
        public const string MarketInterfaceConfigName = "MarketInterfaceConfig";

        /// <summary>
        /// 行情监控配置项，值为是否输出负载日志
        /// </summary>
        public const string QuoteMonitorConfig = "QuoteMonitorConfig";
    }

    /// <summary>
    /// 行情监控读取的配置项属性名称
    /// </summary>
    public static class SettingAttribute
    {
        public const string QuoteMonitorQuoteServerIp = "QuoteMonitorQuoteServerIp";
        public const string QuoteMonitorQuoteServerPort = "QuoteMonitorQuoteServerPort";
        public const string QuoteMonitorInterval = "QuoteMonitorInterval";
        public const string TradeInfoAppKey = "TradeInfoAppKey";
        public const string TradeInfoAppSecret = "TradeInfoAppSecret";
    }
}
