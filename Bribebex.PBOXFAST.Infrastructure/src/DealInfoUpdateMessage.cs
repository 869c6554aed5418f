namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 成交信息变更消息
    /// </summary>
    public class DealInfoUpdateMessage : MessageBase
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 证券属性
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 更新类型  A-Add  D-Delete  E-Edit
        /// </summary>
        public string UpdateType { get; set; }

    }
}
