/*
 * Holds one order record from a swap entrust query as a bindable object for WPF views. Most
 * properties store their values through the base class's GetValue and SetValue rather than backing
 * fields. Each call passes a lambda that names the property itself. OrderStatus is the one setter
 * that also raises a change for CanCancel, a read-only value computed from OrderStatus. Reading
 * CanCancel clears IsChecked on an order that can no longer be cancelled. The identifiers at the
 * top and the block of plain auto-properties at the end bypass SetValue, so they carry data
 * without notifying bindings.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The base class is written fully qualified so it resolves to the one in Bribebex.WPF.Core,
    /// even though TORREBEX.WPF.Core is imported as well.
    /// </summary>
    public class SwapEntrustQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// BatchNo, RequestId and QuoteNo are plain auto-properties, so assigning them after a view
        /// has bound to this object raises no change notification from this class.
        /// </summary>
        public string BatchNo { get; set; }
        public int RequestId { get; set; }
        public string QuoteNo { get; set; }
        /// <summary>
        /// Each property from here on reads and writes through GetValue and SetValue, and the
        /// lambda is the only argument telling the base class which value is meant. When adding a
        /// property by copying one of these, the lambda must be renamed to the new property too.
        /// </summary>
        public string FundAccount
        {
            get
            {
                return GetValue(() => FundAccount);
            }
            set
            {
                SetValue(() => FundAccount, value);
            }
        }
        public string ContractId
        {
            get
            {
                return GetValue(() => ContractId);
            }
            set
            {
                SetValue(() => ContractId, value);
            }
        }
        public string UltraContractId
        {
            get
            {
                return GetValue(() => UltraContractId);
            }
            set
            {
                SetValue(() => UltraContractId, value);
            }
        }
        /// <summary>
        /// EntrustDate and EntrustTime are held as plain ints rather than a date type, and nothing
        /// here parses or validates them.
        /// </summary>
        public int EntrustDate
        {
            get
            {
                return GetValue(() => EntrustDate);
            }
            set
            {
                SetValue(() => EntrustDate, value);
            }
        }
        public int EntrustTime
        {
            get
            {
                return GetValue(() => EntrustTime);
            }
            set
            {
                SetValue(() => EntrustTime, value);
            }
        }
        public string OrderId
        {
            get
            {
                return GetValue(() => OrderId);
            }
            set
            {
                SetValue(() => OrderId, value);
            }
        }
        public int OrderSide
        {
            get
            {
                return GetValue(() => OrderSide);
            }
            set
            {
                SetValue(() => OrderSide, value);
            }
        }
        public int OrderType
        {
            get
            {
                return GetValue(() => OrderType);
            }
            set
            {
                SetValue(() => OrderType, value);
            }
        }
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
        public char AssetType
        {
            get
            {
                return GetValue(() => AssetType);
            }
            set
            {
                SetValue(() => AssetType, value);
            }
        }
        /// <summary>
        /// Setting OrderStatus also has to announce CanCancel, because CanCancel has no setter or
        /// storage of its own. Without the extra notification, a bound cancel control would keep
        /// showing the state for the old status.
        /// </summary>
        public char OrderStatus
        {
            get
            {
                return GetValue(() => OrderStatus);
            }
            set
            {
                SetValue(() => OrderStatus, value);
                // Raised after SetValue so that a binding re-reading CanCancel sees the new
                // OrderStatus. This line is unconditional, so it fires on every assignment.
                OnPropertyChanged(nameof(CanCancel));
            }
        }
        public string SecurityCode
        {
            get
            {
                return GetValue(() => SecurityCode);
            }
            set
            {
                SetValue(() => SecurityCode, value);
            }
        }
        public int EntrustAmount
        {
            get
            {
                return GetValue(() => EntrustAmount);
            }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }
        public double EntrustPrice
        {
            get
            {
                return GetValue(() => EntrustPrice);
            }
            set
            {
                SetValue(() => EntrustPrice, value);
            }
        }
        public int WithdrawAmount
        {
            get
            {
                return GetValue(() => WithdrawAmount);
            }
            set
            {
                SetValue(() => WithdrawAmount, value);
            }
        }
        public int BusinessAmount
        {
            get
            {
                return GetValue(() => BusinessAmount);
            }
            set
            {
                SetValue(() => BusinessAmount, value);
            }
        }
        public double BusinessPrice
        {
            get
            {
                return GetValue(() => BusinessPrice);
            }
            set
            {
                SetValue(() => BusinessPrice, value);
            }
        }
        public double BusinessBalance
        {
            get
            {
                return GetValue(() => BusinessBalance);
            }
            set
            {
                SetValue(() => BusinessBalance, value);
            }
        }
        public char CancelFlag
        {
            get
            {
                return GetValue(() => CancelFlag);
            }
            set
            {
                SetValue(() => CancelFlag, value);
            }
        }
        public string CompoFlag
        {
            get
            {
                return GetValue(() => CompoFlag);
            }
            set
            {
                SetValue(() => CompoFlag, value);
            }
        }
        public string CancelInfo
        {
            get
            {
                return GetValue(() => CancelInfo);
            }
            set
            {
                SetValue(() => CancelInfo, value);
            }
        }
        public string PositionStr
        {
            get
            {
                return GetValue(() => PositionStr);
            }
            set
            {
                SetValue(() => PositionStr, value);
            }
        }
        /// <summary>
        /// IsChecked marks the row as ticked, and CanCancel may reset it to false as a side effect
        /// of being read.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return GetValue(() => IsChecked);
            }
            set
            {
                SetValue(() => IsChecked, value);
            }
        }
        /// <summary>
        /// Computed on every read from OrderStatus, it is true unless the status character is one
        /// of 2, 5 or 6.
        /// </summary>
        public bool CanCancel
        {
            get
            {
                // OrderStatus is turned into a one-character string and searched for inside the
                // literal list. For example, '5' gives "5", which is found, so state is false,
                // while '1' gives "1", which is not found, so state is true.
                var state = !@"2,5,6".Contains(OrderStatus.ToString());
                // A getter with a side effect: when the order is not cancellable and the row is
                // still ticked, reading CanCancel unticks it through the IsChecked setter. This
                // happens only once something reads CanCancel, such as the binding refreshed by
                // the OrderStatus setter, so code that collects ticked rows won't pick the order
                // up after that read.
                if (!state && IsChecked)
                    IsChecked = false;
                return state;
            }
        }
        public string AlgoParam
        {
            get
            {
                return GetValue(() => AlgoParam);
            }
            set
            {
                SetValue(() => AlgoParam, value);
            }
        }
        public string AlgoParamText
        {
            get
            {
                return GetValue(() => AlgoParamText);
            }
            set
            {
                SetValue(() => AlgoParamText, value);
            }
        }
        public char TouchMode
        {
            get
            {
                return GetValue(() => TouchMode);
            }
            set
            {
                SetValue(() => TouchMode, value);
            }
        }
        public string Remark
        {
            get
            {
                return GetValue(() => Remark);
            }
            set
            {
                SetValue(() => Remark, value);
            }
        }
        public string PreTrade
        {
            get
            {
                return GetValue(() => PreTrade);
            }
            set
            {
                SetValue(() => PreTrade, value);
            }
        }
        public string AccountCode
        {
            get
            {
                return GetValue(() => AccountCode);
            }
            set
            {
                SetValue(() => AccountCode, value);
            }
        }
        public string AssetNo
        {
            get
            {
                return GetValue(() => AssetNo);
            }
            set
            {
                SetValue(() => AssetNo, value);
            }
        }
        public string ClientId
        {
            get
            {
                return GetValue(() => ClientId);
            }
            set
            {
                SetValue(() => ClientId, value);
            }
        }
        public string EntrustReference
        {
            get
            {
                return GetValue(() => EntrustReference);
            }
            set
            {
                SetValue(() => EntrustReference, value);
            }
        }
        public char MoneyType
        {
            get
            {
                return GetValue(() => MoneyType);
            }
            set
            {
                SetValue(() => MoneyType, value);
            }
        }
        public string SecurityName
        {
            get
            {
                return GetValue(() => SecurityName);
            }
            set
            {
                SetValue(() => SecurityName, value);
            }
        }
        public string ProductName
        {
            get
            {
                return GetValue(() => ProductName);
            }
            set
            {
                SetValue(() => ProductName, value);
            }
        }
        public string ClientName
        {
            get
            {
                return GetValue(() => ClientName);
            }
            set
            {
                SetValue(() => ClientName, value);
            }
        }

        /// <summary>
        /// The Double variants are stored separately from EntrustAmount, WithdrawAmount and
        /// BusinessAmount. Nothing in this class copies between the int and double forms, so
        /// whoever fills this object must set each one they need.
        /// </summary>
        public double EntrustAmountDouble
        {
            get
            {
                return GetValue(() => EntrustAmountDouble);
            }
            set
            {
                SetValue(() => EntrustAmountDouble, value);
            }
        }
        public double WithdrawAmountDouble
        {
            get
            {
                return GetValue(() => WithdrawAmountDouble);
            }
            set
            {
                SetValue(() => WithdrawAmountDouble, value);
            }
        }
        public double BusinessAmountDouble
        {
            get
            {
                return GetValue(() => BusinessAmountDouble);
            }
            set
            {
                SetValue(() => BusinessAmountDouble, value);
            }
        }

        /// <summary>
        /// From here every member is a plain auto-property with no change notification. The Trans
        /// strings sit beside their raw codes (OrderStatus, ExchangeType, OrderType, OrderSide,
        /// CoveredFlag, EntrustOC, EntrustProp) but are independent of them. Changing OrderStatus,
        /// for instance, leaves OrderStatusTrans as it was until the caller assigns it again.
        /// </summary>
        public string OrderStatusTrans { get; set; }
        public string ExchangeTypeTrans { get; set; }
        public string OrderTypeTrans { get; set; }
        public string OrderSideTrans { get; set; }
        public string CoveredFlag { get; set; }
        public string CoveredFlagTrans { get; set; }
        public string HedgeType { get; set; }
        public int FexMinVolume { get; set; }
        public string OfferType { get; set; }
        /// <summary>
        /// AssetProp is a plain char, unlike the bindable AssetType above, so changes to it are not
        /// announced to bound views.
        /// </summary>
        public char AssetProp { get; set; }
        public string EntrustOC { get; set; }
        public string EntrustOCTrans { get; set; }
        public string EntrustProp { get; set; }
        public string EntrustPropTrans { get; set; }
        public string CashGroupProp { get; set; }
        public string CbpconferID { get; set; }
        public string RefTerm { get; set; }
        public string ExportTime { get; set; }
        public string SchemeCode { get; set; }
        /// <summary>
        /// CreateTime is an int while ExportTime is a string, and neither is converted or checked
        /// here.
        /// </summary>
        public int CreateTime { get; set; }
        public string SettleWay { get; set; }
        public string OppoTraderId { get; set; }
        public string OppoBondInvestorId { get; set; }
        public string TradeReportType { get; set; }
    }
}
