namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 负债消息类
    /// </summary>
    public class MarginCompactDebitMessage:MessageBase
    {
        /// <summary>
        /// 负债
        /// </summary>
        public double Debit { get; set; }
    }
}
