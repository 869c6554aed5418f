namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// Clone comes from ICloneable and returns object, so callers cast back to IStrategy. How deep
    /// the copy goes is up to each implementation.
    /// </summary>
    public interface IStrategy : System.ICloneable
    {
        /// <summary>
        /// This is get-only here, so callers cannot change the strategy kind through this
        /// interface.
        /// </summary>
        StrategyType StrategyType { get; }

        /// <summary>
        /// A get-only single character whose possible values are set by each implementation.
        /// </summary>
        char EntrustBS { get; }

        /// <summary>
        /// 是否选中
        /// </summary>
        bool IsChecked { get; set; }

        /// <summary>
        /// 禁用选中
        /// </summary>
        bool DisableChecked { get; set; }

        /// <summary>
        /// 需要定时集合竞价
        /// </summary>
        bool NeedCallAution { get; set; }

        /// <summary>
        /// 用于标记该策略
        /// </summary>
        string StrategyKey { get; set; }

        /// <summary>
        /// 运行状态
        /// </summary>
        StrategyStatus StrategyStatus { get; set; }

        /// <summary>
        /// 日志方法
        /// </summary>
        System.Action<string> LogAction { get; set; }

        /// <summary>
        /// 监控起始时间
        /// </summary>
        System.DateTime BeginTime { get; set; }

        /// <summary>
        /// 监控结束时间
        /// </summary>
        System.DateTime EndTime { get; set; }

        /// <summary>
        /// 委托盘口
        /// </summary>
        Core.TriggerHandicap EntrustHandicap { get; set; }

        /// <summary>
        /// 校验是否触发
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        bool Verify(QUABERIX.Common.Models.QuoteSnapshot snapshot);

        /// <summary>
        /// 重置策略
        /// </summary>
        void Reset();

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="quoteCode"></param>
        void UpdateParam(QUABERIX.Common.Models.QuoteCode quoteCode);

        /// <summary>
        /// 校验参数
        /// </summary>
        /// <returns></returns>
        bool CheckParams();

        /// <summary>
        /// 校验市场是否支持参与
        /// </summary>
        /// <param name="marketCode"></param>
        /// <returns></returns>
        bool CheckMarketCode(string marketCode);
    }
}
