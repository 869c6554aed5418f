/*
 * Holds the result of an offline IPO subscription amount-limit query. Every property except
 * ApplyMaxAmount reads and writes through the BindableBase GetValue and SetValue pair, keyed by a
 * lambda naming the property itself. ApplyMaxAmount has no storage of its own.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 网下股票申购客户允许的金额上下限查询
    /// </summary>
    public class RefApplyAmountQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 允许申购数量上限
        /// </summary>
        public int HighAmount { get { return GetValue(() => HighAmount); } set { SetValue(() => HighAmount, value); } }
        /// <summary>
        /// 允许申购数量下限
        /// </summary>
        public int LowAmount { get { return GetValue(() => LowAmount); } set { SetValue(() => LowAmount, value); } }
        /// <summary>
        /// Alias of HighAmount: setting it to 500 stores 500 in HighAmount, and reading either
        /// property then returns 500.
        /// </summary>
        public int ApplyMaxAmount { get { return HighAmount; } set { HighAmount = value; } }
        /// <summary>
        /// Unlike the two integer limits, the identifying fields from here down are held as
        /// strings.
        /// </summary>
        public string ApplyType { get { return GetValue(() => ApplyType); } set { SetValue(() => ApplyType, value); } }
        public string BrokerNo { get { return GetValue(() => BrokerNo); } set { SetValue(() => BrokerNo, value); } }
        public string CreditId { get { return GetValue(() => CreditId); } set { SetValue(() => CreditId, value); } }
        public string MarketNo { get { return GetValue(() => MarketNo); } set { SetValue(() => MarketNo, value); } }
        public string StockAccount { get { return GetValue(() => StockAccount); } set { SetValue(() => StockAccount, value); } }
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
    }
}
