/*
 * Holds an account's quota figures for one exchange type as bindable properties. Each property
 * stores and reads its value through the BindableBase GetValue and SetValue helpers with a
 * self-naming lambda, with no backing fields.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// EnableAmount and StibEnableQuota are separate ints. Neither setter reads or limits the
    /// other, and negative values are not rejected.
    /// </summary>
    public class PurchaseQuotaQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get => GetValue(() => FundAccount); set => SetValue(() => FundAccount, value); }
        /// <summary>
        /// 证券账户
        /// </summary>
        public string StockAccount { get => GetValue(() => StockAccount); set => SetValue(() => StockAccount, value); }
        /// <summary>
        /// 可申购数量
        /// </summary>
        public int EnableAmount { get => GetValue(() => EnableAmount); set => SetValue(() => EnableAmount, value); }
        /// <summary>
        /// 科创板可申购数量
        /// </summary>
        public int StibEnableQuota { get => GetValue(() => StibEnableQuota); set => SetValue(() => StibEnableQuota, value); }
    }
}
