namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Reports a status change of one algorithmic scheme under a given account.
    /// </summary>
    public class AlgoBarStatusMessage : MessageBase
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 方案代码
        /// </summary>
        public string SchemeCode { get; set; }

        /// <summary>
        /// 方案状态
        /// </summary>
        public char SchemeStatus { get; set; }

        /// <summary>
        /// 标的
        /// </summary>
        public string SchemeInsCode { get; set; }
    }
}
