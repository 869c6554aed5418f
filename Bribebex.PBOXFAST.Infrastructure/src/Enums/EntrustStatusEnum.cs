namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 委托状态（为了方便分析，简化状态）
    /// </summary>
    public enum EntrustStatusEnum
    {
        /// <summary>
        /// 全部
        /// </summary>
        [System.ComponentModel.Description("全部")]
        All,
        /// <summary>
        /// 挂单
        /// </summary>
        [System.ComponentModel.Description("挂单")]
        Wait,
        /// <summary>
        /// 已成
        /// </summary>
        [System.ComponentModel.Description("已成")]
        Success,
        /// <summary>
        /// 已撤或废单
        /// </summary>
        [System.ComponentModel.Description("已撤或废单")]
        Fail
    }
}
