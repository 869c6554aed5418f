/*
 * Holds one historical entrust record of a margin account as a set of bindable properties. The
 * record covers dates and times, accounts, stock identifiers, the entrusted price and amount, the
 * filled amount, price and balance, status and type codes, and order ids. Every property is a
 * plain pass-through to the base class's GetValue and SetValue and passes a lambda that names the
 * property itself, so this class declares no fields of its own. Nothing here checks, converts or
 * links values: whoever fills the record supplies each one as it stands.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.Models
{
    public class MarginHisEntrustInfo : BindableBase
    {
        /// <summary>
        /// Dates and times in this class are stored as int and are never parsed or range-checked
        /// here.
        /// </summary>
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public int BatchNo
        {
            get { return GetValue(() => BatchNo); }
            set { SetValue(() => BatchNo, value); }
        }

        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// EntrustBS, EntrustType and EntrustStatus are single-character codes kept exactly as set,
        /// with no check against a list of allowed values.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        /// <summary>
        /// Prices and balances are double, so decimal prices may carry binary rounding error;
        /// compare or display them with a tolerance or a fixed format.
        /// </summary>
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
        /// BusinessAmount, EntrustAmount and WithdrawAmount are set separately, and no member here
        /// relates one to another.
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        public int ReportNo
        {
            get { return GetValue(() => ReportNo); }
            set { SetValue(() => ReportNo, value); }
        }

        public int ReportTime
        {
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); }
        }
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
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
        public int EntrustDate
        {
            get { return GetValue(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
        }
       
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        public string CancelInfo
        {
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }
        public int WithdrawAmount
        {
            get { return GetValue(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
        /// <summary>
        /// OrderId and OrigOrderId are separate strings, and the class does not link a record to
        /// the one named by OrigOrderId.
        /// </summary>
        public string OrderId
        {
            get { return GetValue(() => OrderId); }
            set { SetValue(() => OrderId, value); }
        }
        public string OrigOrderId
        {
            get { return GetValue(() => OrigOrderId); }
            set { SetValue(() => OrigOrderId, value); }
        }
        /// <summary>
        /// BusinessBalance is stored as given and is not derived here from BusinessPrice times
        /// BusinessAmount, so a caller that needs the two to agree must set both.
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        public string SeatNo
        {
            get { return GetValue(() => SeatNo); }
            set { SetValue(() => SeatNo, value); }
        }
        public double FrozenBalance
        {
            get { return GetValue(() => FrozenBalance); }
            set { SetValue(() => FrozenBalance, value); }
        }
        /// <summary>
        /// CurrDate sits beside InitDate and EntrustDate as a third int date, and the class keeps
        /// no relation among them.
        /// </summary>
        public int CurrDate
        {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); }
        }
     

    }

}
