
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Reply to a covered-option stock query; each property already carries a Chinese summary
    /// giving its meaning and, for ExchangeType and StockType, the code values, so callers compare
    /// against those codes.
    /// </summary>
    public class OptionQryCoveredResponse : Response
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; } 
       /// <summary>
       /// 交易所类别1：上海期权2：深圳期权4：中金所期权
       /// </summary>
        public string ExchangeType { get; set; } 
        /// <summary>
        /// 标的证券代码
        /// </summary>
        public string StockCode { get; set; } 
        /// <summary>
        /// 标的证券名称
        /// </summary>
        public string StockName { get; set; } 
      /// <summary>
      /// 标的证券类别1：沪A2：沪B3：深A4：深B
      /// </summary>
        public char StockType { get; set; } 
    /// <summary>
    /// 可用数量
    /// </summary>
        public int EnableAmount { get; set; } 
    /// <summary>
    /// 标的证券账户代码
    /// </summary>
        public string StockAccount { get; set; } 
    }
}
