/*
 * Holds one row of a delivery-order query result as a plain data object that also meets the
 * IResponse contract. Properties in the first block keep their values through the GetValue and
 * SetValue helpers inherited from BindableBase, so reads and writes go through the base class
 * rather than through a field declared here. The block starting at Address is made of
 * auto-properties with compiler-generated fields, so assigning them bypasses SetValue and whatever
 * the base class does on a change. No member computes, converts or validates anything; each value
 * is whatever the code filling the object assigns.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{	
	/// <summary>
	/// 交割单查询响应
	/// </summary>
	public class DeliveryOrderQryResponse : BindableBase, IResponse
	{
			/// <summary>
			/// InitDate, EntrustDate and the other date and time members are held as int, not
			/// DateTime, so any formatting or comparison as calendar values is left to the caller.
			/// </summary>
			public int InitDate
			{
				// The lambda refers to this same property in both the getter and the setter, and
				// each property in this block keeps that pairing; it is the only way the property
				// is identified to the base class helpers.
				get { return GetValue<int>(() => InitDate); }
				// SetValue receives the same property lambda as GetValue, so a write here and a
				// later read both refer to the same stored entry.
				set { SetValue(() => InitDate, value); }
			}

			public int EntrustDate
			{
				get { return GetValue<int>(() => EntrustDate); }
				set { SetValue(() => EntrustDate, value); }
			}

			public string StockCode
			{
				get { return GetValue<string>(() => StockCode); }
				set { SetValue(() => StockCode, value); }
			}

			public string StockName
			{
				get { return GetValue<string>(() => StockName); }
				set { SetValue(() => StockName, value); }
			}

			/// <summary>
			/// EntrustBS is a single char and is distinct from the auto-property EntrustBs further
			/// down; the two names differ only in case and hold separate values, so setting one
			/// leaves the other unchanged.
			/// </summary>
			public char EntrustBS
			{
				get { return GetValue<char>(() => EntrustBS); }
				set { SetValue(() => EntrustBS, value); }
			}

			/// <summary>
			/// Prices, balances and fares in this class are double while amounts are int, so a
			/// fractional quantity cannot be stored in BusinessAmount or the other int amounts.
			/// </summary>
			public double BusinessPrice
			{
				get { return GetValue<double>(() => BusinessPrice); }
				set { SetValue(() => BusinessPrice, value); }
			}

			public int BusinessTime
			{
				get { return GetValue<int>(() => BusinessTime); }
				set { SetValue(() => BusinessTime, value); }
			}

			public int BusinessAmount
			{
				get { return GetValue<int>(() => BusinessAmount); }
				set { SetValue(() => BusinessAmount, value); }
			}

			public string EntrustNo
			{
				get { return GetValue<string>(() => EntrustNo); }
				set { SetValue(() => EntrustNo, value); }
			}

			public int OccurAmount
			{
				get { return GetValue<int>(() => OccurAmount); }
				set { SetValue(() => OccurAmount, value); }
			}

			public double PostBalance
			{
				get { return GetValue<double>(() => PostBalance); }
				set { SetValue(() => PostBalance, value); }
			}

			public double BusinessBalance
			{
				get { return GetValue<double>(() => BusinessBalance); }
				set { SetValue(() => BusinessBalance, value); }
			}

			public double OccurBalance
			{
				get { return GetValue<double>(() => OccurBalance); }
				set { SetValue(() => OccurBalance, value); }
			}

			public int PostAmount
			{
				get { return GetValue<int>(() => PostAmount); }
				set { SetValue(() => PostAmount, value); }
			}

			/// <summary>
			/// Fare0 to Fare3 and FareX are five independent values; nothing here sums them or
			/// relates them to BusinessBalance or OccurBalance.
			/// </summary>
			public double Fare0
			{
				get { return GetValue<double>(() => Fare0); }
				set { SetValue(() => Fare0, value); }
			}

			public double Fare1
			{
				get { return GetValue<double>(() => Fare1); }
				set { SetValue(() => Fare1, value); }
			}

			public double Fare2
			{
				get { return GetValue<double>(() => Fare2); }
				set { SetValue(() => Fare2, value); }
			}

			public double Fare3
			{
				get { return GetValue<double>(() => Fare3); }
				set { SetValue(() => Fare3, value); }
			}

			public double FareX
			{
				get { return GetValue<double>(() => FareX); }
				set { SetValue(() => FareX, value); }
			}

			public string Remark
			{
				get { return GetValue<string>(() => Remark); }
				set { SetValue(() => Remark, value); }
			}

			public double ExchangeRate
			{
				get { return GetValue<double>(() => ExchangeRate); }
				set { SetValue(() => ExchangeRate, value); }
			}

			public string OrderId
			{
				get { return GetValue<string>(() => OrderId); }
				set { SetValue(() => OrderId, value); }
			}

			public int BusinessNo
			{
				get { return GetValue<int>(() => BusinessNo); }
				set { SetValue(() => BusinessNo, value); }
			}

			public string BusinessId
			{
				get { return GetValue<string>(() => BusinessId); }
				set { SetValue(() => BusinessId, value); }
			}

			/// <summary>
			/// ExchangeFare, ExchangeFare0 through ExchangeFare6 and ExchangeFareX are likewise
			/// stored separately, and no total is derived from them in this class.
			/// </summary>
			public double ExchangeFare
			{
				get { return GetValue<double>(() => ExchangeFare); }
				set { SetValue(() => ExchangeFare, value); }
			}

			public double ExchangeFare0
			{
				get { return GetValue<double>(() => ExchangeFare0); }
				set { SetValue(() => ExchangeFare0, value); }
			}

			public double ExchangeFare1
			{
				get { return GetValue<double>(() => ExchangeFare1); }
				set { SetValue(() => ExchangeFare1, value); }
			}

			public double ExchangeFare2
			{
				get { return GetValue<double>(() => ExchangeFare2); }
				set { SetValue(() => ExchangeFare2, value); }
			}

			public double ExchangeFare3
			{
				get { return GetValue<double>(() => ExchangeFare3); }
				set { SetValue(() => ExchangeFare3, value); }
			}

			public double ExchangeFare4
			{
				get { return GetValue<double>(() => ExchangeFare4); }
				set { SetValue(() => ExchangeFare4, value); }
			}

			public double ExchangeFare5
			{
				get { return GetValue<double>(() => ExchangeFare5); }
				set { SetValue(() => ExchangeFare5, value); }
			}

			public double ExchangeFare6
			{
				get { return GetValue<double>(() => ExchangeFare6); }
				set { SetValue(() => ExchangeFare6, value); }
			}

			public double ExchangeFareX
			{
				get { return GetValue<double>(() => ExchangeFareX); }
				set { SetValue(() => ExchangeFareX, value); }
			}

			public double ClearFare0
			{
				get { return GetValue<double>(() => ClearFare0); }
				set { SetValue(() => ClearFare0, value); }
			}

			public double StandardFare0
			{
				get { return GetValue<double>(() => StandardFare0); }
				set { SetValue(() => StandardFare0, value); }
			}

			/// <summary>
			/// CurrTime is separate from the auto-property CurTime below; both are int, and neither
			/// is copied from the other.
			/// </summary>
			public int CurrTime
			{
				get { return GetValue<int>(() => CurrTime); }
				set { SetValue(() => CurrTime, value); }
			}

			public string BusinessName
			{
				get { return GetValue<string>(() => BusinessName); }
				set { SetValue(() => BusinessName, value); }
			}

			/// <summary>
			/// BusinessType is a char like EntrustBS, so it holds exactly one character, whereas
			/// BusinessFlag below is a string of any length.
			/// </summary>
			public char BusinessType
			{
				get { return GetValue<char>(() => BusinessType); }
				set { SetValue(() => BusinessType, value); }
			}

			public int ReportTime
			{
				get { return GetValue<int>(() => ReportTime); }
				set { SetValue(() => ReportTime, value); }
			}

			public string PositionStr
			{
				get { return GetValue<string>(() => PositionStr); }
				set { SetValue(() => PositionStr, value); }
			}

			public string ExchangeType
			{
				get { return GetValue<string>(() => ExchangeType); }
				set { SetValue(() => ExchangeType, value); }
			}

			public int DateBack
			{
				get { return GetValue<int>(() => DateBack); }
				set { SetValue(() => DateBack, value); }
			}

			public int EntrustTime
			{
				get { return GetValue<int>(() => EntrustTime); }
				set { SetValue(() => EntrustTime, value); }
			}

			public string BusinessFlag
			{
				get { return GetValue<string>(() => BusinessFlag); }
				set { SetValue(() => BusinessFlag, value); }
			}

			public int BusinessCount
			{
				get { return GetValue<int>(() => BusinessCount); }
				set { SetValue(() => BusinessCount, value); }
			}

			public double ClearBalance
			{
				get { return GetValue<double>(() => ClearBalance); }
				set { SetValue(() => ClearBalance, value); }
			}

			public int EntrustAmount
			{
				get { return GetValue<int>(() => EntrustAmount); }
				set { SetValue(() => EntrustAmount, value); }
			}

			public double EntrustPrice
			{
				get { return GetValue<double>(() => EntrustPrice); }
				set { SetValue(() => EntrustPrice, value); }
			}

			public string EntrustProp
			{
				get { return GetValue<string>(() => EntrustProp); }
				set { SetValue(() => EntrustProp, value); }
			}

			public double InterestBalance
			{
				get { return GetValue<double>(() => InterestBalance); }
				set { SetValue(() => InterestBalance, value); }
			}

			public string StockAccount
			{
				get { return GetValue<string>(() => StockAccount); }
				set { SetValue(() => StockAccount, value); }
			}

			public string MoneyType
			{
				get { return GetValue<string>(() => MoneyType); }
				set { SetValue(() => MoneyType, value); }
			}

			public double OtherFare
			{
				get { return GetValue<double>(() => OtherFare); }
				set { SetValue(() => OtherFare, value); }
			}

			public int ClearAmount
			{
				get { return GetValue<int>(() => ClearAmount); }
				set { SetValue(() => ClearAmount, value); }
			}

			/// <summary>
			/// Commision is the last property that goes through GetValue and SetValue; every member
			/// after it is an auto-property.
			/// </summary>
			public double Commision
			{
				get { return GetValue<double>(() => Commision); }
				set { SetValue(() => Commision, value); }
			}
			/// <summary>
			/// From here on, strings start as null and numbers and chars as zero until they are
			/// assigned, and setting them makes no call into the base class.
			/// </summary>
			public string Address { get; set; }
			public string AssetProp { get; set; }
			public string CertProvenance { get; set; }
			public string ChannelId { get; set; }
			public string ClientGuid { get; set; }
			public string ClientIP { get; set; }
			public string ClientInfo { get; set; }
			public string ClientMAC { get; set; }
			/// <summary>
			/// CostPrice is a double like the price properties above, while CustEnterDate, DealDate
			/// and the other dates in this block stay int as in the first block.
			/// </summary>
			public double CostPrice { get; set; }
			public int CurTime { get; set; }
			public int CustEnterDate { get; set; }
			public string CustId { get; set; }
			public string CustIdKind { get; set; }
			public string CustIoprop { get; set; }
			public string CustName { get; set; }
			public string CustProvenance { get; set; }
			public int DealDate { get; set; }
			public int DelDate { get; set; }
			public string DelFlag { get; set; }
			public string DelName { get; set; }
			public string DistributeInfo { get; set; }
			/// <summary>
			/// EntrustBs is the auto-property counterpart of EntrustBS; it defaults to the null
			/// character until set, and code reading one name will not see a value written through
			/// the other.
			/// </summary>
			public char EntrustBs { get; set; }
			public string FunctionChoose { get; set; }
			public string MacId { get; set; }
			public string MacType { get; set; }
			public int OpBranchNo { get; set; }
			public string OpEntrustWay { get; set; }
			public string OpSite { get; set; }
			public string OpStation { get; set; }
			public string Phone { get; set; }
			public int PostDate { get; set; }
			/// <summary>
			/// StkId is an int, unlike the string StockCode above, so it cannot carry leading zeros
			/// or letters.
			/// </summary>
			public int StkId { get; set; }
			/// <summary>
			/// The class declares no constructor, so nothing here sets any property before the code
			/// building the response assigns it.
			/// </summary>
			public string Uid { get; set; }
	}
}
