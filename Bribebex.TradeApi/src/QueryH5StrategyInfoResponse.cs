namespace Bribebex.TradeApi
{
    /// <summary>
    /// This is a plain record with auto-properties and no change notice, so a binding will not see
    /// later edits to it.
    /// </summary>
    public class QueryH5StrategyInfoResponse : IResponse
    {
        /// <summary>
        /// 算法策略id
        /// </summary>
        public int StrategyId { get; set; }

        /// <summary>
        /// 算法策略名称
        /// </summary>
        public string StrategyName { get; set; }

        /// <summary>
        /// 算法服务商ID
        /// </summary>
        public int StrategyProviderId { get; set; }

        /// <summary>
        /// AlgoTCA算法策略类型
        /// （1.vwap 交易号段维度 2.vwap基金维度 3. VWAP基金拼盘维度 4.vwap交易单维度 5.vwap交易合单维度101.auto 交易号段维度 102.auto基金维度 103. auto基金拼盘维度 104.auto交易单维度 105.auto交易合单维度 201.Timing 交易号段维度 202.Timing基金维度 203. Timing基金拼盘维度 204.Timing交易单维度 205.Timing交易合单维度 10000.TWAP交易号段维度 10001.TWAP基金维度 10002. TWAP基金拼盘维度 10003.TWAP交易单维度 10004.TWAP交易合单维度 30000.POV交易号段维度 30001.POV基金维度 30002.POV基金拼盘维度 30003.POV交易单维度 30004.POV交易合单维度 40000.定盘 40001.LIMIT自定义方法 40002.PORTFOLIO自定义方法 40003.ITERATOR迭代器方法 40004.TOMORROW_VWAP_ORDER路由单方式 40005.SLICE_BLOCKTRADE盘后大宗 70000.（篮子）-生鲜算法 70001.生鲜3.0暂存 91001.执行算法-COS拆分服务）
        /// </summary>
        public int AlgoTcaStrategyClass { get; set; }

        /// <summary>
        /// 策略扩展信息
        /// </summary>
        public string ExtendInfo { get; set; }

        /// <summary>
        /// 是否开启对应算法
        /// </summary>
        public bool OpenSet { get; set; }
    }
}
