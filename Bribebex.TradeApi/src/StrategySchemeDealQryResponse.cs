/*
 * One row of a strategy scheme deal query, covering several groups of fields: which scheme, detail
 * and strategy it belongs to, the stock and entrust behind it, and the fill's side, price, amount,
 * balance and time. Every property stores and returns its value through the base class's GetValue
 * and SetValue, keyed by a lambda that names the property. No property here is a plain
 * auto-property, unlike the SerialNo replies.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeDealQryResponse : BindableBase, IResponse
    {
        public int InitDate
        {
            // Both lambdas name InitDate itself. A copied property block must rename both lambdas,
            // or it would hand the base class another property's expression.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// SchemeNo and SchemeDetailNo are strings while StrategyNo is an int, so each should be
        /// compared as its own type.
        /// </summary>
        public string SchemeNo
        {
            get { return GetValue(() => SchemeNo); }
            set { SetValue(() => SchemeNo, value); }
        }

        public string SchemeDetailNo
        {
            get { return GetValue(() => SchemeDetailNo); }
            set { SetValue(() => SchemeDetailNo, value); }
        }

        public int StrategyNo
        {
            get { return GetValue(() => StrategyNo); }
            set { SetValue(() => StrategyNo, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// The same name and type appear on StrategySchemeEntrustQryResponse.
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        public string BusinessId
        {
            get { return GetValue(() => BusinessId); }
            set { SetValue(() => BusinessId, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 委托属性字符串
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        /// <summary>
        /// 成交买入/卖出标志。B：买入；S；卖出。
        /// </summary>
        public char EntrustBS
        {
            // Being a char, an unset value is '\0', which is neither B nor S.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public double BusinessPrice
        {
            // A double, so sums of several prices may carry binary rounding.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 当时成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 发生金额
        /// </summary>
        public double BusinessBalance
        {
            // Stored as assigned, not computed. For example, a price of 10.5 and an amount of 200
            // do not by themselves make this 2100.
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public int BusinessTime
        {
            // Kept as a raw int like InitDate; no conversion to a time happens in this class.
            get { return GetValue(() => BusinessTime); }
            set { SetValue(() => BusinessTime, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string PositionStr
        {
            // An opaque string that nothing in this class interprets.
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
    }
}
