namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 水止运行产生的委托单。
    /// </summary>
    public class AlgorithmOrder
    {
        /// <summary>
        /// 获取或设置证券代码。
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 获取或设置市场代码。
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 获取或设买卖标志。
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 获取或设置委托数量。
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 获取或设置委托价格。
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// 获取或设置委托类型。
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 获取或设置委托标识。
        /// </summary>
        public string EntrustNo { get; set; }
    }
}
