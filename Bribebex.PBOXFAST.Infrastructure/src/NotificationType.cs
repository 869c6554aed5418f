namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 通知-交易类型枚举定义
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Default is value 0 and has no pushed trade kind. The values from 1 up are explicit, so
        /// order does not matter but each number must stay unique.
        /// </summary>
        [System.ComponentModel.Description("默认")]
        Default,

        /// <summary>
        /// 证券成交主推
        /// </summary>
        [System.ComponentModel.Description("证券成交主推")]
        Secu = 1,

        /// <summary>
        /// 期货成交主推
        /// </summary>
        [System.ComponentModel.Description("期货成交主推")]
        Futu = 2,

        /// <summary>
        /// 收益互换成交主推
        /// </summary>
        [System.ComponentModel.Description("收益互换成交主推")]
        Swap = 3,

        /// <summary>
        /// 算法总线成交主推
        /// </summary>
        [System.ComponentModel.Description("算法总线成交主推")]
        AlgoBar = 4,
        /// <summary>
        /// AlgoBar 的别名（019 AlgoBarTradeData 以此发布算法成交主推）
        /// </summary>
        AlgoDealReturn = AlgoBar,
        
        /// <summary>
        /// 期权成交主推
        /// </summary>
        [System.ComponentModel.Description("期权成交主推")]
        Option = 5,

        /// <summary>
        /// 行情预警信息推送
        /// </summary>
        [System.ComponentModel.Description("行情预警信息推送")]
        MarketWarn = 6,
        /// <summary>
        /// 终端公告推送
        /// </summary>
        [System.ComponentModel.Description("终端公告推送")]
        TerminalNotice = 7,
        /// <summary>
        /// 事前风控预警推送
        /// </summary>
        [System.ComponentModel.Description("事前风控预警推送")]
        RiskWarn = 8,
        /// <summary>
        /// 策略交易触发消息推送
        /// </summary>
        [System.ComponentModel.Description("策略交易触发消息推送")]
        StrategyMonitor = 9,
        /// <summary>
        /// 登录消息推送
        /// </summary>
        [System.ComponentModel.Description("登录消息推送")]
        LoginNotice = 10,
        Submit = 11,
        EntrustWarn = 12,
        ImportMessage = 13,
        ExportMessage = 14,
        Notice = 15,
        LiveOpen = 16,
    }
}
