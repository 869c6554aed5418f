namespace Bribebex.PTrade.BorrowSecuChannel.Models
{
    /// <summary>
    /// 续约委托信息类
    /// </summary>
    public class IntentionExtendEntrustInfo
    {
        /// <summary>
        /// 标的券代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 市场
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount { get; set; }
        /// <summary>
        /// 待续期合约号
        /// </summary>
        public string ContractNoS { get; set; }
        /// <summary>
        /// 卖券还款/买券还券
        /// </summary>
        public char BusinessType { get; set; }
        /// <summary>
        /// 续期天数
        /// </summary>
        public int EntrustTerm { get; set; }
        /// <summary>
        /// 续费标准
        /// </summary>
        public double EntrustRate { get; set; }
        /// <summary>
        /// 续约数量
        /// </summary>
        public int EntrustAmount { get; set; }
        /// <summary>
        /// OrderSide carries no description here; give it only values its consumers accept.
        /// </summary>
        public int OrderSide { get; set; }
        /// <summary>
        /// 续期结束日期
        /// </summary>
        public int CompactEndDate { get; set; }

    }
}
