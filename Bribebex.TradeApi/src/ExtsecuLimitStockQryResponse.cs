/*
 * Holds one row of a restricted-shareholding query result as an object WPF views can bind to.
 * Every property except PositionStr keeps its value through the GetValue and SetValue helpers of
 * BindableBase rather than in its own backing field, so the base class owns the state.
 * Implementing IResponse lets the row be passed wherever the trade API expects a response object.
 * No property checks or converts what it is given: callers set raw values and read them back
 * unchanged.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// One row of restricted shareholdings; all properties except PositionStr notify bound views
    /// via BindableBase.
    /// </summary>
    public class ExtsecuLimitStockQryResponse : BindableBase,IResponse
    {
        /// <summary>
        /// Each accessor passes GetValue or SetValue a lambda that names its own property. That
        /// lambda must name the enclosing property exactly. An accessor copied from a neighbour
        /// that still names the neighbour would read or write the neighbour's value instead.
        /// </summary>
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
        /// <summary>
        /// StockAccount, SeatNo and StockCode are plain strings with no format check, so an empty
        /// or null value is stored as given.
        /// </summary>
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
        /// <summary>
        /// The three Shdc fields and StockProperty are raw strings with no mapping to enums here,
        /// so any lookup of what a value means has to happen in the consuming code.
        /// </summary>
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
        /// <summary>
        /// FrozenAmount and OcpusedAmount share the int type of CurrentAmount. Arithmetic across
        /// them stays in int: for example, 1000 minus 200 minus 300 gives 500, and the result can
        /// go below zero if the parts exceed the total.
        /// </summary>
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
        /// <summary>
        /// StockName and SecuStockType are independent strings, and nothing ties them to StockCode,
        /// so changing one property leaves the others as they were.
        /// </summary>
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
        /// <summary>
        /// The remaining members use the same GetValue and SetValue pattern, written on one line
        /// each. Their declared types vary between int, string and char, so any code that fills
        /// them must convert each source value to that exact type.
        /// </summary>
        public int BanlAmountC { get { return GetValue(() => BanlAmountC); } set { SetValue(() => BanlAmountC, value); } }
        public int BanlInstanInfo { get { return GetValue(() => BanlInstanInfo); } set { SetValue(() => BanlInstanInfo, value); } }
        public string BusinessEndTime { get { return GetValue(() => BusinessEndTime); } set { SetValue(() => BusinessEndTime, value); } }
        /// <summary>
        /// BusinessOpDate is an int while BusinessStartTime and BusinessEndTime are strings, so
        /// comparing them needs one side converted first.
        /// </summary>
        public int BusinessOpDate { get { return GetValue(() => BusinessOpDate); } set { SetValue(() => BusinessOpDate, value); } }
        public string BusinessStartTime { get { return GetValue(() => BusinessStartTime); } set { SetValue(() => BusinessStartTime, value); } }
        /// <summary>
        /// CheckFlag and CheckFlagNorm, like ProcessFlag, SecuBizScopeFlag and TestpaperMatchFlag
        /// further down, hold a single char. A longer source value must be reduced to one character
        /// before it can be assigned.
        /// </summary>
        public char CheckFlag { get { return GetValue(() => CheckFlag); } set { SetValue(() => CheckFlag, value); } }
        public char CheckFlagNorm { get { return GetValue(() => CheckFlagNorm); } set { SetValue(() => CheckFlagNorm, value); } }
        public int EstInterest { get { return GetValue(() => EstInterest); } set { SetValue(() => EstInterest, value); } }
        public string ExistDebts { get { return GetValue(() => ExistDebts); } set { SetValue(() => ExistDebts, value); } }
        /// <summary>
        /// Ext1 and Ext2 accept any string, and nothing here constrains their content.
        /// </summary>
        public string Ext1 { get { return GetValue(() => Ext1); } set { SetValue(() => Ext1, value); } }
        public string Ext2 { get { return GetValue(() => Ext2); } set { SetValue(() => Ext2, value); } }
        /// <summary>
        /// IncomeInterest, Interest, IncomePurBalAmt and PurBalAmt hold their values as strings,
        /// whereas EstInterest is an int. Summing them needs parsing, and a value such as "12.50"
        /// cannot go into EstInterest without losing the fraction.
        /// </summary>
        public string IncomeInterest { get { return GetValue(() => IncomeInterest); } set { SetValue(() => IncomeInterest, value); } }
        public string IncomePurBalAmt { get { return GetValue(() => IncomePurBalAmt); } set { SetValue(() => IncomePurBalAmt, value); } }
        public string Interest { get { return GetValue(() => Interest); } set { SetValue(() => Interest, value); } }
        public int IssueOfferPricedisc { get { return GetValue(() => IssueOfferPricedisc); } set { SetValue(() => IssueOfferPricedisc, value); } }
        public char ProcessFlag { get { return GetValue(() => ProcessFlag); } set { SetValue(() => ProcessFlag, value); } }
        public string PurBalAmt { get { return GetValue(() => PurBalAmt); } set { SetValue(() => PurBalAmt, value); } }
        public char SecuBizScopeFlag { get { return GetValue(() => SecuBizScopeFlag); } set { SetValue(() => SecuBizScopeFlag, value); } }
        /// <summary>
        /// SecuId is a free-form string, unlike the int and char members around it, and it is
        /// stored without any check.
        /// </summary>
        public string SecuId { get { return GetValue(() => SecuId); } set { SetValue(() => SecuId, value); } }
        public char TestpaperMatchFlag { get { return GetValue(() => TestpaperMatchFlag); } set { SetValue(() => TestpaperMatchFlag, value); } }
    }
}
