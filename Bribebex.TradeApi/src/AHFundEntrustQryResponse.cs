/*
 * Holds one row of an entrust query result as a bindable object. Every property reads and writes
 * through the inherited GetValue and SetValue, passing a lambda that names the property itself, so
 * values are kept by BindableBase rather than in fields of this class. It implements IResponse
 * directly instead of deriving from Response, so unlike the Response subclasses it carries no
 * TradeMsgType. The class has no constructor or logic of its own, and a caller fills it property
 * by property.
 */
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class AHFundEntrustQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Kept as a string, not a number, so entrust numbers are handled as text;
        /// AHFundWithdrawResponse exposes EntrustNo the same way.
        /// </summary>
        public string EntrustNo
        {
            // Getter and setter pass the same property lambda; when adding or copying a property,
            // change both lambdas to the new name.
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// Date and time are held as plain ints rather than DateTime, and this class does no
        /// conversion.
        /// </summary>
        public int CurrDate
        {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); }
        }

        public int CurrTime
        {
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }

        public int BranchNo
        {
            get { return GetValue(() => BranchNo); }
            set { SetValue(() => BranchNo, value); }
        }

        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public string ClientId
        {
            get { return GetValue(() => ClientId); }
            set { SetValue(() => ClientId, value); }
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

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// Amount fields are whole ints while the matching balance fields are doubles, so
        /// quantities here cannot hold fractions.
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public double EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        public int ReportTime
        {
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); }
        }

        public string AllotNo
        {
            get { return GetValue(() => AllotNo); }
            set { SetValue(() => AllotNo, value); }
        }

        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        /// <summary>
        /// ReturnCode and ReturnInfo are both kept as text; the code is not parsed into a number
        /// here.
        /// </summary>
        public string ReturnCode
        {
            get { return GetValue(() => ReturnCode); }
            set { SetValue(() => ReturnCode, value); }
        }

        public string ReturnInfo
        {
            get { return GetValue(() => ReturnInfo); }
            set { SetValue(() => ReturnInfo, value); }
        }

        /// <summary>
        /// A single char, unlike BusinessFlag, which is an int, so compare it against char literals
        /// rather than strings.
        /// </summary>
        public char EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        public int BusinessFlag
        {
            get { return GetValue(() => BusinessFlag); }
            set { SetValue(() => BusinessFlag, value); }
        }

        public string BusinessName
        {
            get { return GetValue(() => BusinessName); }
            set { SetValue(() => BusinessName, value); }
        }

        public double Discount
        {
            get { return GetValue(() => Discount); }
            set { SetValue(() => Discount, value); }
        }

        public string TransCode
        {
            get { return GetValue(() => TransCode); }
            set { SetValue(() => TransCode, value); }
        }

        public double Fare
        {
            get { return GetValue(() => Fare); }
            set { SetValue(() => Fare, value); }
        }

        /// <summary>
        /// Kept as opaque text; AccountQryResponse exposes a PositionStr of the same name and type.
        /// </summary>
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
    }
}
