namespace Bribebex.TradeApi
{
    /// <summary>
    /// 计划终止请求类
    /// </summary>
    public class SchemeTerminateRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchemeTerminateRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 用户账号
        /// </summary>
        public string OperatorNo { get; set; }
        /// <summary>
        /// 投资单元编号
        /// </summary>
        public string InvestunitId { get; set; }
        /// <summary>
        /// 计划批次号
        /// </summary>
        public long SchemeBatchNo { get; set; }
    }
}
