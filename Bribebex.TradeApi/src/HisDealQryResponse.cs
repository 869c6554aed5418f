using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 历史成交查询应答
    /// </summary>
    public class HisDealQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Gets or sets the init date.
        /// </summary>
        /// <value>The init date.</value>
        public int InitDate
        {
            // Each accessor passes a lambda that names its own property, and the base class reads
            // and writes storage through that lambda. Keep the lambda pointing at the property it
            // sits in. If a pasted accessor keeps another property's name, the two properties end
            // up sharing one value.
            get { return GetValue(() => InitDate); }
            // The setter goes through SetValue, so a change notifies bound views. Assigning a
            // backing field directly would skip that notification, which is why this class has no
            // fields of its own.
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// Gets or sets the entrust date.
        /// </summary>
        /// <value>The entrust date.</value>
        public int EntrustDate
        {
            // EntrustDate is typed as int, the same as InitDate. Views bound to it receive an
            // integer and need their own formatting to show a calendar date.
            get { return GetValue(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
        }

        /// <summary>
        /// Gets or sets the serial no.
        /// </summary>
        /// <value>The serial no.</value>
        public int SerialNo
        {
            // SerialNo is an int, while EntrustNo, ReportNo, OrderId and BusinessId are strings.
            // Code that joins this record with others has to compare each identifier using its own
            // type.
            get { return GetValue(() => SerialNo); }
            set { SetValue(() => SerialNo, value); }
        }

        /// <summary>
        /// Gets or sets the type of the exchange.
        /// </summary>
        /// <value>The type of the exchange.</value>
        public string ExchangeType
        {
            // ExchangeType is a string, so an unset value and an empty value can both reach the
            // view. Converters bound to it should handle both.
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// Gets or sets the stock account.
        /// </summary>
        /// <value>The stock account.</value>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }

        /// <summary>
        /// Gets or sets the stock code.
        /// </summary>
        /// <value>The stock code.</value>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// Gets or sets the name of the stock.
        /// </summary>
        /// <value>The name of the stock.</value>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// Gets or sets the entrust bs.
        /// </summary>
        /// <value>The entrust bs.</value>
        public char EntrustBS
        {
            // EntrustBS holds a single char rather than a string. Triggers or converters that test
            // the buy/sell side must compare against a char value.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// Gets or sets the business price.
        /// </summary>
        /// <value>The business price.</value>
        public double BusinessPrice
        {
            // Prices and balances are stored as double. Values shown here can carry binary
            // rounding, so sums of BusinessPrice times an amount may differ slightly from the
            // balance fields.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// Gets or sets the business time.
        /// </summary>
        /// <value>The business time.</value>
        public int BusinessTime
        {
            // BusinessTime is an int. Ordering rows by it sorts them numerically, not as text.
            get { return GetValue(() => BusinessTime); }
            set { SetValue(() => BusinessTime, value); }
        }

        /// <summary>
        /// Gets or sets the business status.
        /// </summary>
        /// <value>The business status.</value>
        public char BusinessStatus
        {
            // BusinessStatus is a char, like EntrustBS and EntrustType. A change of type here
            // would break bindings that compare it as a char.
            get { return GetValue(() => BusinessStatus); }
            set { SetValue(() => BusinessStatus, value); }
        }

        /// <summary>
        /// Gets or sets the business times.
        /// </summary>
        /// <value>The business times.</value>
        public int BusinessTimes
        {
            get { return GetValue(() => BusinessTimes); }
            set { SetValue(() => BusinessTimes, value); }
        }

        /// <summary>
        /// Gets or sets the entrust no.
        /// </summary>
        /// <value>The entrust no.</value>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// Gets or sets the report no.
        /// </summary>
        /// <value>The report no.</value>
        public string ReportNo
        {
            get { return GetValue(() => ReportNo); }
            set { SetValue(() => ReportNo, value); }
        }

        /// <summary>
        /// Gets or sets the occur amount.
        /// </summary>
        /// <value>The occur amount.</value>
        public int OccurAmount
        {
            // OccurAmount and BusinessAmount are int. Quantities above Int32.MaxValue cannot be
            // represented in these properties.
            get { return GetValue(() => OccurAmount); }
            set { SetValue(() => OccurAmount, value); }
        }

        /// <summary>
        /// Gets or sets the post balance.
        /// </summary>
        /// <value>The post balance.</value>
        public double PostBalance
        {
            get { return GetValue(() => PostBalance); }
            set { SetValue(() => PostBalance, value); }
        }

        /// <summary>
        /// Gets or sets the position STR.
        /// </summary>
        /// <value>The position STR.</value>
        public string PositionStr
        {
            // PositionStr is kept as an opaque string. Nothing in this class parses it.
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary>
        /// Gets or sets the op account.
        /// </summary>
        /// <value>The op account.</value>
        public string OpAccount
        {
            get { return GetValue(() => OpAccount); }
            set { SetValue(() => OpAccount, value); }
        }

        /// <summary>
        /// Gets or sets the business balance.
        /// </summary>
        /// <value>The business balance.</value>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        /// <summary>
        /// Gets or sets the business amount.
        /// </summary>
        /// <value>The business amount.</value>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// Gets or sets the occur balance.
        /// </summary>
        /// <value>The occur balance.</value>
        public double OccurBalance
        {
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }

        /// <summary>
        /// Gets or sets the post amount.
        /// </summary>
        /// <value>The post amount.</value>
        public int PostAmount
        {
            get { return GetValue(() => PostAmount); }
            set { SetValue(() => PostAmount, value); }
        }

        /// <summary>
        /// Gets or sets the fare0.
        /// </summary>
        /// <value>The fare0.</value>
        public double Fare0
        {
            // Fare0 through Fare3 and FareX are independent properties. The class never totals
            // them, so any fee sum has to be computed by the caller.
            get { return GetValue(() => Fare0); }
            set { SetValue(() => Fare0, value); }
        }

        /// <summary>
        /// Gets or sets the fare1.
        /// </summary>
        /// <value>The fare1.</value>
        public double Fare1
        {
            get { return GetValue(() => Fare1); }
            set { SetValue(() => Fare1, value); }
        }

        /// <summary>
        /// Gets or sets the fare2.
        /// </summary>
        /// <value>The fare2.</value>
        public double Fare2
        {
            get { return GetValue(() => Fare2); }
            set { SetValue(() => Fare2, value); }
        }

        /// <summary>
        /// Gets or sets the fare3.
        /// </summary>
        /// <value>The fare3.</value>
        public double Fare3
        {
            get { return GetValue(() => Fare3); }
            set { SetValue(() => Fare3, value); }
        }

        /// <summary>
        /// Gets or sets the fare X.
        /// </summary>
        /// <value>The fare X.</value>
        public double FareX
        {
            get { return GetValue(() => FareX); }
            set { SetValue(() => FareX, value); }
        }

        /// <summary>
        /// Gets or sets the remark.
        /// </summary>
        /// <value>The remark.</value>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// Gets or sets the exchange rate.
        /// </summary>
        /// <value>The exchange rate.</value>
        public double ExchangeRate
        {
            get { return GetValue(() => ExchangeRate); }
            set { SetValue(() => ExchangeRate, value); }
        }

        /// <summary>
        /// Gets or sets the order id.
        /// </summary>
        /// <value>The order id.</value>
        public string OrderId
        {
            get { return GetValue(() => OrderId); }
            set { SetValue(() => OrderId, value); }
        }

        /// <summary>
        /// Gets or sets the business id.
        /// </summary>
        /// <value>The business id.</value>
        public string BusinessId
        {
            get { return GetValue(() => BusinessId); }
            set { SetValue(() => BusinessId, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare.
        /// </summary>
        /// <value>The exchange fare.</value>
        public double ExchangeFare
        {
            // ExchangeFare and ExchangeFare0 through ExchangeFare6 and ExchangeFareX are separate
            // values. Setting one does not update or notify any of the others.
            get { return GetValue(() => ExchangeFare); }
            set { SetValue(() => ExchangeFare, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare0.
        /// </summary>
        /// <value>The exchange fare0.</value>
        public double ExchangeFare0
        {
            get { return GetValue(() => ExchangeFare0); }
            set { SetValue(() => ExchangeFare0, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare1.
        /// </summary>
        /// <value>The exchange fare1.</value>
        public double ExchangeFare1
        {
            get { return GetValue(() => ExchangeFare1); }
            set { SetValue(() => ExchangeFare1, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare2.
        /// </summary>
        /// <value>The exchange fare2.</value>
        public double ExchangeFare2
        {
            get { return GetValue(() => ExchangeFare2); }
            set { SetValue(() => ExchangeFare2, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare3.
        /// </summary>
        /// <value>The exchange fare3.</value>
        public double ExchangeFare3
        {
            get { return GetValue(() => ExchangeFare3); }
            set { SetValue(() => ExchangeFare3, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare4.
        /// </summary>
        /// <value>The exchange fare4.</value>
        public double ExchangeFare4
        {
            get { return GetValue(() => ExchangeFare4); }
            set { SetValue(() => ExchangeFare4, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare5.
        /// </summary>
        /// <value>The exchange fare5.</value>
        public double ExchangeFare5
        {
            get { return GetValue(() => ExchangeFare5); }
            set { SetValue(() => ExchangeFare5, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare6.
        /// </summary>
        /// <value>The exchange fare6.</value>
        public double ExchangeFare6
        {
            get { return GetValue(() => ExchangeFare6); }
            set { SetValue(() => ExchangeFare6, value); }
        }

        /// <summary>
        /// Gets or sets the exchange fare X.
        /// </summary>
        /// <value>The exchange fare X.</value>
        public double ExchangeFareX
        {
            get { return GetValue(() => ExchangeFareX); }
            set { SetValue(() => ExchangeFareX, value); }
        }

        /// <summary>
        /// Gets or sets the clear fare0.
        /// </summary>
        /// <value>The clear fare0.</value>
        public double ClearFare0
        {
            // ClearFare0 and StandardFare0 each notify only for their own name. A view showing a
            // value derived from them must listen to both.
            get { return GetValue(() => ClearFare0); }
            set { SetValue(() => ClearFare0, value); }
        }

        /// <summary>
        /// Gets or sets the standard fare0.
        /// </summary>
        /// <value>The standard fare0.</value>
        public double StandardFare0
        {
            get { return GetValue(() => StandardFare0); }
            set { SetValue(() => StandardFare0, value); }
        }

        /// <summary>
        /// Gets or sets the type of the money.
        /// </summary>
        /// <value>The type of the money.</value>
        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }

        /// <summary>
        /// Gets or sets the curr time.
        /// </summary>
        /// <value>The curr time.</value>
        public int CurrTime
        {
            // CurrTime is an int, like BusinessTime. Both can be compared directly as numbers.
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }

        /// <summary>
        /// Gets or sets the type of the business.
        /// </summary>
        /// <value>The type of the business.</value>
        public string BusinessType
        {
            get { return GetValue(() => BusinessType); }
            set { SetValue(() => BusinessType, value); }
        }

        /// <summary>
        /// Gets or sets the name of the business.
        /// </summary>
        /// <value>The name of the business.</value>
        public string BusinessName
        {
            get { return GetValue(() => BusinessName); }
            set { SetValue(() => BusinessName, value); }
        }

        /// <summary>
        /// Gets or sets the account code.
        /// </summary>
        /// <value>The account code.</value>
        public string AccountCode
        {
            get { return GetValue(() => AccountCode); }
            set { SetValue(() => AccountCode, value); }
        }

        /// <summary>
        /// Gets or sets the asset no.
        /// </summary>
        /// <value>The asset no.</value>
        public string AssetNo
        {
            get { return GetValue(() => AssetNo); }
            set { SetValue(() => AssetNo, value); }
        }

        /// <summary>
        /// Gets or sets the entrust prop.
        /// </summary>
        /// <value>The entrust prop.</value>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        /// <summary>
        /// Gets or sets the entrust amount.
        /// </summary>
        /// <value>The entrust amount.</value>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// Gets or sets the entrust price.
        /// </summary>
        /// <value>The entrust price.</value>
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// Gets or sets the business date.
        /// </summary>
        /// <value>The business date.</value>
        public double BusinessDate
        {
            // BusinessDate is declared as double, while InitDate and EntrustDate are int. A
            // binding or sort that treats all three date fields alike sees different types for
            // this one.
            get { return GetValue(() => BusinessDate); }
            set { SetValue(() => BusinessDate, value); }
        }

        /// <summary>
        /// Gets or sets the type of the entrust.
        /// </summary>
        /// <value>The type of the entrust.</value>
        public char EntrustType
        {
            // EntrustType is a char, unlike EntrustProp, which is a string. The two need different
            // comparisons in converters.
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// Gets or sets the other fare.
        /// </summary>
        /// <value>The other fare.</value>
        public double OtherFare
        {
            get { return GetValue(() => OtherFare); }
            set { SetValue(() => OtherFare, value); }
        }

        /// <summary>
        /// Gets or sets the interest balance.
        /// </summary>
        /// <value>The interest balance.</value>
        public double InterestBalance
        {
            // InterestBalance is the last property. A new property added after it needs the same
            // GetValue/SetValue pair, referencing itself, so that it is stored and notified like
            // the rest.
            get { return GetValue(() => InterestBalance); }
            set { SetValue(() => InterestBalance, value); }
        }
    }
}
