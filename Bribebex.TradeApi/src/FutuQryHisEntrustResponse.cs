/*
 * Carries one record of a FutuQryHisEntrustResponse as typed properties, with no methods, checks
 * or conversions of its own. Each getter and setter delegates to the GetValue and SetValue methods
 * inherited from Response, so no property has a backing field in this class and its state lives
 * wherever Response keeps it. Values therefore come back exactly as the base accessors return
 * them.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Deriving from Response is what supplies GetValue and SetValue; without that base the
    /// accessors below would not compile.
    /// </summary>
    public class FutuQryHisEntrustResponse : Response
    {
        /// <summary>
        /// Kept as an int rather than a DateTime, so any date parsing, arithmetic or formatting
        /// falls to the caller; the same holds for EntrustTime, ReportTime and ValidDate below.
        /// </summary>
        public int InitDate
        {
            // The lambda names this same property, and every accessor in the class follows that
            // pattern; when adding or copying a property, point both lambdas at the new property,
            // not at the one it was copied from.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// Held as a string rather than a number, so any leading characters or formatting are kept
        /// as stored, and callers sorting or comparing these must do so as strings.
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public string ClientName
        {
            get { return GetValue(() => ClientName); }
            set { SetValue(() => ClientName, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string FuturesAccount
        {
            get { return GetValue(() => FuturesAccount); }
            set { SetValue(() => FuturesAccount, value); }
        }

        public string FutuCode
        {
            get { return GetValue(() => FutuCode); }
            set { SetValue(() => FutuCode, value); }
        }

        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }

        /// <summary>
        /// Prices, margins and balances in this class are double, so a value such as 0.1 is a
        /// binary approximation and sums or equality checks on them may be off in the last digits.
        /// </summary>
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// This field, like EntrustBS, HedgeType, EntrustStatus, EntrustType, ForcedropReason and
        /// WeaveType, holds a single code character, and the class accepts any char without
        /// checking it against a set of allowed codes.
        /// </summary>
        public char FuturesDirection
        {
            get { return GetValue(() => FuturesDirection); }
            set { SetValue(() => FuturesDirection, value); }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public char HedgeType
        {
            get { return GetValue(() => HedgeType); }
            set { SetValue(() => HedgeType, value); }
        }

        public char EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        public int EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        public int ReportTime
        {
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); }
        }

        public int AmountPerHand
        {
            get { return GetValue(() => AmountPerHand); }
            set { SetValue(() => AmountPerHand, value); }
        }

        public int EntrustPerHand
        {
            get { return GetValue(() => EntrustPerHand); }
            set { SetValue(() => EntrustPerHand, value); }
        }

        /// <summary>
        /// The amount fields are independent ints; nothing here ties EntrustAmount, BusinessAmount
        /// and WithdrawAmount together, so a caller must not assume any sum or ordering between
        /// them holds.
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public int WithdrawAmount
        {
            get { return GetValue(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }

        public double CurrEntrustMargin
        {
            get { return GetValue(() => CurrEntrustMargin); }
            set { SetValue(() => CurrEntrustMargin, value); }
        }

        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        public string ConfirmId
        {
            get { return GetValue(() => ConfirmId); }
            set { SetValue(() => ConfirmId, value); }
        }

        public char ForcedropReason
        {
            get { return GetValue(() => ForcedropReason); }
            set { SetValue(() => ForcedropReason, value); }
        }

        public int BatchNo
        {
            get { return GetValue(() => BatchNo); }
            set { SetValue(() => BatchNo, value); }
        }

        /// <summary>
        /// Stored like any other string; no code in this class sets it, reads it or changes
        /// behaviour based on it.
        /// </summary>
        public string ErrorMessage
        {
            get { return GetValue(() => ErrorMessage); }
            set { SetValue(() => ErrorMessage, value); }
        }

        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        public string ArbitCode
        {
            get { return GetValue(() => ArbitCode); }
            set { SetValue(() => ArbitCode, value); }
        }

        public string SecondCode
        {
            get { return GetValue(() => SecondCode); }
            set { SetValue(() => SecondCode, value); }
        }

        public char WeaveType
        {
            get { return GetValue(() => WeaveType); }
            set { SetValue(() => WeaveType, value); }
        }

        public double SpringPrice
        {
            get { return GetValue(() => SpringPrice); }
            set { SetValue(() => SpringPrice, value); }
        }

        public int ValidDate
        {
            get { return GetValue(() => ValidDate); }
            set { SetValue(() => ValidDate, value); }
        }

        public int FexMinVolume
        {
            get { return GetValue(() => FexMinVolume); }
            set { SetValue(() => FexMinVolume, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        public double PreBuyFrozenBalance
        {
            get { return GetValue(() => PreBuyFrozenBalance); }
            set { SetValue(() => PreBuyFrozenBalance, value); }
        }

        public double PreSellBalance
        {
            get { return GetValue(() => PreSellBalance); }
            set { SetValue(() => PreSellBalance, value); }
        }

        /// <summary>
        /// The property is spelled CancleInfo, and its lambdas refer to it by that exact name, so
        /// renaming it means updating both accessors and every caller that uses the name.
        /// </summary>
        public string CancleInfo
        {
            get { return GetValue(() => CancleInfo); }
            set { SetValue(() => CancleInfo, value); }
        }

        public string AccountCode
        {
            get { return GetValue(() => AccountCode); }
            set { SetValue(() => AccountCode, value); }
        }
    }
}
