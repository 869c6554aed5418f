using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// One row of restricted shareholdings; all properties except PositionStr notify bound views
    /// via BindableBase.
    /// </summary>
    public class ExtsecuLimitStockQryResponse : BindableBase,IResponse
    {
        public string ExchangeType
        {
            get
            {
                return GetValue(() => ExchangeType);
            }
            set
            {
                SetValue(() => ExchangeType, value);
            }
        }
        public string StockAccount
        {
            get
            {
                return GetValue(() => StockAccount);
            }
            set
            {
                SetValue(() => StockAccount, value);
            }
        }
        public string SeatNo
        {
            get
            {
                return GetValue(() => SeatNo);
            }
            set
            {
                SetValue(() => SeatNo, value);
            }
        }
        public string StockCode
        {
            get
            {
                return GetValue(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }
        }
        public string ShdcStockType
        {
            get
            {
                return GetValue(() => ShdcStockType);
            }
            set
            {
                SetValue(() => ShdcStockType, value);
            }
        }
        public string ShdcCirculateType
        {
            get
            {
                return GetValue(() => ShdcCirculateType);
            }
            set
            {
                SetValue(() => ShdcCirculateType, value);
            }
        }
        public string ShdcAuthorityType
        {
            get
            {
                return GetValue(() => ShdcAuthorityType);
            }
            set
            {
                SetValue(() => ShdcAuthorityType, value);
            }
        }
        /// <summary>
        /// Share amounts are int, so a missing field reads as 0 and holdings above int.MaxValue
        /// cannot be held.
        /// </summary>
        public int CurrentAmount
        {
            get
            {
                return GetValue(() => CurrentAmount);
            }
            set
            {
                SetValue(() => CurrentAmount, value);
            }
        }
        public int FrozenAmount
        {
            get
            {
                return GetValue(() => FrozenAmount);
            }
            set
            {
                SetValue(() => FrozenAmount, value);
            }
        }
        public string StockProperty
        {
            get
            {
                return GetValue(() => StockProperty);
            }
            set
            {
                SetValue(() => StockProperty, value);
            }
        }
        public int OcpusedAmount
        {
            get
            {
                return GetValue(() => OcpusedAmount);
            }
            set
            {
                SetValue(() => OcpusedAmount, value);
            }
        }
        /// <summary>
        /// Unlike the other members, PositionStr raises no change notification, so views bound to
        /// it do not update.
        /// </summary>
        public string PositionStr { set; get; }
        /// <summary>
        /// The market value is decimal, unlike the double money fields in the transaction record,
        /// so mixing the two needs an explicit conversion.
        /// </summary>
        public decimal LimitSecuMarketValue
        {
            get
            {
                return GetValue(() => LimitSecuMarketValue);
            }
            set
            {
                SetValue(() => LimitSecuMarketValue, value);
            }
        }
        public string StockName
        {
            get
            {
                return GetValue(() => StockName);
            }
            set
            {
                SetValue(() => StockName, value);
            }
        }
        public string SecuStockType
        {
            get
            {
                return GetValue(() => SecuStockType);
            }
            set
            {
                SetValue(() => SecuStockType, value);
            }
        }
    }
}
