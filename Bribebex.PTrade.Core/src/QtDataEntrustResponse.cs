namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Entrust record. BusinessAmount is the filled part and EntrustAmount is the ordered quantity.
    /// Both are stored as received.
    /// </summary>
    public class QtDataEntrustResponse
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount { get; set; }

        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }
    }
}
