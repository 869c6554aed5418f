namespace Bribebex.TradeApi
{
    /// <summary>
    /// OF代码表查询
    /// </summary>
    public class OFCodeTableQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        /// <summary>
        /// OF代码状态
        /// </summary>
        public char OfCodeStatus { get { return GetValue(() => OfCodeStatus); } set { SetValue(() => OfCodeStatus, value); } }
        /// <summary>
        /// 申购单位净值
        /// </summary>
        public double AppUnit { get { return GetValue(() => AppUnit); } set { SetValue(() => AppUnit, value); } }
        /// <summary>
        /// 申购单位份额
        /// </summary>
        public int SubUnit { get { return GetValue(() => SubUnit); } set { SetValue(() => SubUnit, value); } }
        /// <summary>
        /// 赎回单位净值
        /// </summary>
        public double RedemptionUnit { get { return GetValue(() => RedemptionUnit); } set { SetValue(() => RedemptionUnit, value); } }
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
    }
}
