namespace Bribebex.TradeApi
{
    /// <summary>
    /// 多策略数据查询响应
    /// </summary>
    public class MultiStrategyDataQryResponse : IResponse
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 资产性质
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 多策略-数据类型
        /// </summary>
        public char MultiStrategyDataType { get; set; }

        /// <summary>
        /// 多策略-数据记录号
        /// </summary>
        public int MultiStrategyDataNo { get; set; }

        /// <summary>
        /// 多策略-数据
        /// </summary>
        public string MultiStrategyData { get; set; }
    }
}
