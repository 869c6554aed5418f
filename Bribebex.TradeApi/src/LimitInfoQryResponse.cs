/*
 * Carries one record for a limit-info query: account identifiers, the security, four quantities, a
 * market value and a position string. Every property is stored through the BindableBase
 * GetValue/SetValue pair, and each accessor passes a lambda that names its own property. The class
 * only stores values; it computes nothing and checks no relation between them. It implements
 * IResponse, so it can stand wherever that interface is expected.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 限制类相关信息查询Response
    /// </summary>
    public class LimitInfoQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 营业部代码
        /// </summary>
        public int BranchNo
        {
            // The branch number is an int, while the client and account identifiers below are
            // strings, so whoever fills this must supply each in its own type.
            get { return GetValue(() => BranchNo); }
            set { SetValue(() => BranchNo, value); }
        }

        /// <summary>
        /// 客户代码
        /// </summary>
        public string ClientId
        {
            get { return GetValue(() => ClientId); }
            set { SetValue(() => ClientId, value); }
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 股东代码
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 现有数量
        /// </summary>
        public int CurrentAmount
        {
            // Quantities are ints. Nothing here ties CurrentAmount to FrozenAmount,
            // FrozenAmountToday or EnableAmount; for example, the values 1000, 200, 0 and 900 are
            // stored just as given.
            get { return GetValue(() => CurrentAmount); }
            set { SetValue(() => CurrentAmount, value); }
        }

        /// <summary>
        /// 冻结数量
        /// </summary>
        public int FrozenAmount
        {
            get { return GetValue(() => FrozenAmount); }
            set { SetValue(() => FrozenAmount, value); }
        }

        /// <summary>
        /// 今日冻结数量
        /// </summary>
        public int FrozenAmountToday
        {
            get { return GetValue(() => FrozenAmountToday); }
            set { SetValue(() => FrozenAmountToday, value); }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 市值
        /// </summary>
        public double MarketValue
        {
            // This is the only double here; it is stored as set and is not derived from the
            // quantities or from any price.
            get { return GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }

        /// <summary>
        /// This property has no doc comment; it is stored and returned as an opaque string, with no
        /// parsing or checking here.
        /// </summary>
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

    }
}
