using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Placed-order record for a plan item; like the deal record, each property notifies bound
    /// views when set.
    /// </summary>
    public class StrategySchemeEntrustQryResponse : BindableBase, IResponse
    {
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value, null); }
        }

        public string SchemeNo
        {
            get { return GetValue(() => SchemeNo); }
            set { SetValue(() => SchemeNo, value, null); }
        }

        public string SchemeDetailNo
        {
            get { return GetValue(() => SchemeDetailNo); }
            set { SetValue(() => SchemeDetailNo, value, null); }
        }

        public int StrategyNo
        {
            get { return GetValue(() => StrategyNo); }
            set { SetValue(() => StrategyNo, value, null); }
        }

        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value, null); }
        }

        public int EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value, null); }
        }

        /// <summary>
        /// A char status code; an unset record holds '\0', so status display needs a case for it.
        /// </summary>
        public char EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value, null); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value, null); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value, null); }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value, null); }
        }

        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value, null); }
        }

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value, null); }
        }

        /// <summary>
        /// Filled quantity so far against EntrustAmount; the difference is what remains open on the
        /// order.
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value, null); }
        }

        /// <summary>
        /// Fill price, separate from EntrustPrice, which is the price the order was placed at.
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value, null); }
        }

        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value, null); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value, null); }
        }

        /// <summary>
        /// 委托属性字符串
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value, null); }
        }

        public string CancelInfo
        {
            // Text describing a cancellation; it can be null when the order has not been
            // cancelled.
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value, null); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            // Kept from the response so a later paged query can continue from this record.
            set { SetValue(() => PositionStr, value, null); }
        }
    }
}
