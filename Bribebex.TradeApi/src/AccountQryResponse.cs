namespace Bribebex.TradeApi
{
    /// <summary>
    /// 客户账户信息查询应答
    /// </summary>
    public class AccountQryResponse : IResponse
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 资产属性
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 持仓信息
        /// </summary>
        public string PositionStr { get; set; }
    }
}
