namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 定时刷新同步消息
    /// </summary>
    public class TimingUpdateMessage : MessageBase
    {
        /// <summary>
        /// 资金账户（由于查询委托使用的主账户，后面所有查询使用）
        /// </summary>
        public string FundAccount { get; set; }
    }
}
