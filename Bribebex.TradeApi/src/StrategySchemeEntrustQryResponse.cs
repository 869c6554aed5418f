/*
 * One row of a strategy scheme entrust query, covering several groups of fields. It records the
 * scheme, detail and strategy it belongs to, and the order's number, time, status, stock, side,
 * price and amount. It also holds the filled amount, price and balance, plus exchange, properties,
 * cancel text and a position string. Every property stores its value through the base class's
 * GetValue and SetValue, keyed by a lambda naming the property. Most field names and types match
 * StrategySchemeDealQryResponse, with order-side fields added such as EntrustTime, EntrustStatus,
 * EntrustPrice, EntrustAmount and CancelInfo.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeEntrustQryResponse : BindableBase, IResponse
    {
        public int InitDate
        {
            // Each lambda must name its own property; a copied block needs both lambdas renamed.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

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

        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// A raw int like InitDate; no conversion to a time happens here.
        /// </summary>
        public int EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        public char EntrustStatus
        {
            // A char, so an unset status is '\0'; the codes it may hold are not defined in this
            // class.
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// As in the deal row, an unset char side is '\0'.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// Nothing here ties BusinessAmount to EntrustAmount. For example, 500 ordered with 300
        /// filled is stored just as readily as 300 with 500.
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// A separate field from EntrustPrice; neither price is derived from the other.
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// Stored as assigned, never computed from BusinessPrice times BusinessAmount.
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 委托属性字符串
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        public string CancelInfo
        {
            // A plain string that no code in this class checks or parses.
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }

        public string PositionStr
        {
            // As in the deal row, kept opaque; nothing here parses it.
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
    }
}
