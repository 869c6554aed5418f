namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Default is value 0, the standard edition. Values are implicit, so only append new modes at
    /// the end.
    /// </summary>
    public enum RunMode
    {
        /// <summary>
        /// 标准版
        /// </summary>
        Default,
        /// <summary>
        /// 极速版
        /// </summary>
        Lite,
        /// <summary>
        /// 数据中心模式，只读取数据不下单
        /// </summary>
        DataService,
        /// <summary>
        /// 急速版
        /// </summary>
        Urgent,
        /// <summary>
        /// 无行情版
        /// </summary>
        NoQuote,
        Trade,
        YTrader,
        Simulative,
        LongYuan,
        THybrid,
        Bomb1016,
        PreCompetitionMode,
        PRETEST,
        PriceCompetitionMode,
        BackTest,
        RapidTradingModule,
        RapidTradingModuleFundsMaint,
        RapidBuildingModule,
        Joint,
        ClientReal,
    }
}
