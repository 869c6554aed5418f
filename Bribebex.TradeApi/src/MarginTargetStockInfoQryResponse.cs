/*
 * Carries one row of a margin-trading target-stock query result: market, security code, type and
 * name, financing and lending ratios with their status flags, asset price, position string,
 * currency, available quantity and two end dates. Deriving from BindableBase and implementing
 * IResponse means it can be handled both as a response message and as a BindableBase. The class
 * declares no fields. Every getter and setter passes a lambda that refers to the same property
 * into the base class's GetValue or SetValue, so the values are held by the base class. Nothing is
 * computed or validated: each setter stores what it receives.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券标的股票查询落库响应消息
    /// </summary>
    public class MarginTargetStockInfoQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType
        {
            // When adding a property by copying this pattern, change the lambda, the type argument
            // and the property type together; the lambda must refer to the property being
            // declared.
            get { return GetValue<string>(() => ExchangeType); }
            set { SetValue<string>(() => ExchangeType, value); }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set { SetValue<string>(() => StockCode, value); }
        }

        /// <summary>
        /// 证券类别
        /// </summary>
        public string StockType
        {
            get { return GetValue<string>(() => StockType); }
            set { SetValue<string>(() => StockType, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue<string>(() => StockName); }
            set { SetValue<string>(() => StockName, value); }
        }

        /// <summary>
        /// 融资比例
        /// </summary>
        public double FinRatio
        {
            // Stored as a double with no range check, so any ratio the sender supplies, including
            // zero or a negative, is kept as given.
            get { return GetValue<double>(() => FinRatio); }
            set { SetValue<double>(() => FinRatio, value); }
        }

        /// <summary>
        /// 融资浮动比例
        /// </summary>
        public double FinFloatRatio
        {
            get { return GetValue<double>(() => FinFloatRatio); }
            set { SetValue<double>(() => FinFloatRatio, value); }
        }

        /// <summary>
        /// 融资状态
        /// </summary>
        public char FinStatus
        {
            // A single-character code; this class assigns no meaning to its values and accepts any
            // character.
            get { return GetValue<char>(() => FinStatus); }
            set { SetValue<char>(() => FinStatus, value); }
        }

        /// <summary>
        /// 融券比例
        /// </summary>
        public double SloRatio
        {
            get { return GetValue<double>(() => SloRatio); }
            set { SetValue<double>(() => SloRatio, value); }
        }

        /// <summary>
        /// 融券浮动比例
        /// </summary>
        public double SloFloatRatio
        {
            get { return GetValue<double>(() => SloFloatRatio); }
            set { SetValue<double>(() => SloFloatRatio, value); }
        }

        /// <summary>
        /// 融券状态
        /// </summary>
        public char SloStatus
        {
            get { return GetValue<char>(() => SloStatus); }
            set { SetValue<char>(() => SloStatus, value); }
        }

        /// <summary>
        /// 资产价格
        /// </summary>
        public double AssetPrice
        {
            get { return GetValue<double>(() => AssetPrice); }
            set { SetValue<double>(() => AssetPrice, value); }
        }

        /// <summary>
        /// 头寸标识
        /// </summary>
        public string PositionStr
        {
            get { return GetValue<string>(() => PositionStr); }
            set { SetValue<string>(() => PositionStr, value); }
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string MoneyType
        {
            get { return GetValue<string>(() => MoneyType); }
            set { SetValue<string>(() => MoneyType, value); }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int EnableAmount
        {
            // A 32-bit int, so quantities beyond int.MaxValue cannot be represented.
            get { return GetValue<int>(() => EnableAmount); }
            set { SetValue<int>(() => EnableAmount, value); }
        }

        /// <summary>
        /// 融资截止日期
        /// </summary>
        public int MarginBuyEndDate
        {
            // Held as a plain int rather than a date type; no date format is checked here.
            get { return GetValue<int>(() => MarginBuyEndDate); }
            set { SetValue<int>(() => MarginBuyEndDate, value); }
        }

        /// <summary>
        /// 融券截止日期
        /// </summary>
        public int ShortSellEndDate
        {
            get { return GetValue<int>(() => ShortSellEndDate); }
            set { SetValue<int>(() => ShortSellEndDate, value); }
        }
    }
}
