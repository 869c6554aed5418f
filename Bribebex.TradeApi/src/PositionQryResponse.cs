/*
 * Holds one position record as a flat bag of values: account and security identifiers, holding and
 * frozen quantities, prices, cost and profit balances, and status flags. It implements IResponse.
 * Most properties keep their value in the BindableBase store through GetValue and SetValue. Nine
 * properties read and write private fields instead, and three are auto-properties, so those twelve
 * never pass through the base class. Nothing here computes one value from another; each property
 * returns only what was last assigned to it. The one exception is the alias over CostPrice, which
 * reads and writes CostPrice itself.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// No constructor is declared, so a record is built with the default constructor and then
	/// filled setter by setter. The private fields and auto-properties declared here start at their
	/// type defaults: null for strings, 0 for numbers and '\0' for chars.
	/// </summary>
	public class PositionQryResponse : BindableBase, IResponse
	{
		/// <summary>
		/// This is the first of nine private backing fields. Their properties skip
		/// GetValue/SetValue, so assigning to them changes only the field and never calls into
		/// BindableBase.
		/// </summary>
		private string exchangeTypeTrans;

		private string holdType;

		private string holdTypeTrans;

		private string hedgeType;

		/// <summary>
		/// A char field, so it holds exactly one UTF-16 code unit. It stays '\0' until AssetProp is
		/// assigned.
		/// </summary>
		private char assetProp;

		/// <summary>
		/// An int field, so it reads 0 until ImpawnAmount is set. It is kept apart from
		/// FrozenAmount, which lives in the base-class store.
		/// </summary>
		private int impawnAmount;

		private int blockRealQuota;

		private string parentContractId;

		private string moneyType;

		/// <summary>
		/// IsChecked is a bool kept in the same base-class store as the position values. It can be
		/// changed without touching any other property of the record.
		/// </summary>
		public bool IsChecked
		{
			// NoInlining tells the JIT to compile this accessor as a separate call rather than
			// inline it into callers. The same attribute is on every explicit accessor in the
			// class.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Both the getter and the setter pass a lambda that names this same property. When
				// adding a property, name it in both lambdas, as every GetValue/SetValue pair here
				// does.
				return GetValue<bool>(() => IsChecked);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => IsChecked, value);
			}
		}

		/// <summary>
		/// FundAccount and ClientName are plain strings. Nothing here checks format or length, and
		/// an empty string is stored as given.
		/// </summary>
		public string FundAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => FundAccount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => FundAccount, value);
			}
		}

		public string ClientName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ClientName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ClientName, value);
			}
		}

		/// <summary>
		/// ExchangeType is kept in the base store, but the related ExchangeTypeTrans uses a private
		/// field. Setting one leaves the other unchanged.
		/// </summary>
		public string ExchangeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ExchangeType);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ExchangeType, value);
			}
		}

		/// <summary>
		/// StockAccount, StockCode, StockName and StockType identify the holding as plain strings.
		/// No property here ties them together or checks them against each other.
		/// </summary>
		public string StockAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => StockAccount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => StockAccount, value);
			}
		}

		public string StockCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => StockCode);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => StockCode, value);
			}
		}

		public string StockName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => StockName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => StockName, value);
			}
		}

		public string StockType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => StockType);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => StockType, value);
			}
		}

		/// <summary>
		/// The quantity properties from here through EntrustSellAmount are int. They hold whole
		/// units between -2,147,483,648 and 2,147,483,647, and nothing rejects a negative count.
		/// </summary>
		public int HoldAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => HoldAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => HoldAmount, value);
			}
		}

		/// <summary>
		/// CurrentAmount, EnableAmount and HoldAmount are stored separately. For example, setting
		/// CurrentAmount to 500 leaves EnableAmount at whatever it last held, not 500.
		/// </summary>
		public int CurrentAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => CurrentAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => CurrentAmount, value);
			}
		}

		public int EnableAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => EnableAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => EnableAmount, value);
			}
		}

		public int RealBuyAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => RealBuyAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => RealBuyAmount, value);
			}
		}

		public int RealSellAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => RealSellAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => RealSellAmount, value);
			}
		}

		/// <summary>
		/// UncomeBuyAmount and UncomeSellAmount are stored on their own. They are not derived from
		/// RealBuyAmount or RealSellAmount.
		/// </summary>
		public int UncomeBuyAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => UncomeBuyAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => UncomeBuyAmount, value);
			}
		}

		public int UncomeSellAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => UncomeSellAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => UncomeSellAmount, value);
			}
		}

		public int EntrustSellAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => EntrustSellAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => EntrustSellAmount, value);
			}
		}

		/// <summary>
		/// Prices are double, a binary floating-point type, so decimal inputs are approximate. For
		/// example, 0.1 + 0.2 is 0.30000000000000004, so equality checks on prices or balances need
		/// a tolerance.
		/// </summary>
		public double LastPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => LastPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => LastPrice, value);
			}
		}

		/// <summary>
		/// CostPrice is also read and written through the BusinessPrice alias below. A value
		/// assigned through either name is seen by both.
		/// </summary>
		public double CostPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => CostPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => CostPrice, value);
			}
		}

		/// <summary>
		/// KeepCostPrice is independent of CostPrice and AvCostPrice; setting one does not update
		/// the others.
		/// </summary>
		public double KeepCostPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => KeepCostPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => KeepCostPrice, value);
			}
		}

		/// <summary>
		/// IncomeBalance and IncomeBalanceNofare are separate stored doubles. Neither is computed
		/// from the other or from any price here.
		/// </summary>
		public double IncomeBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => IncomeBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => IncomeBalance, value);
			}
		}

		/// <summary>
		/// HandFlag holds a single char. Its meaning comes from whoever assigns it; nothing here
		/// reads it.
		/// </summary>
		public char HandFlag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<char>(() => HandFlag);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => HandFlag, value);
			}
		}

		/// <summary>
		/// MarketValue is stored, not computed. With LastPrice 10.5 and CurrentAmount 200,
		/// MarketValue still returns what was last assigned, not 2100.
		/// </summary>
		public double MarketValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => MarketValue);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => MarketValue, value);
			}
		}

		/// <summary>
		/// AvBuyPrice and AvIncomeBalance are stored doubles with no link to BuyCost or
		/// CostBalance.
		/// </summary>
		public double AvBuyPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => AvBuyPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AvBuyPrice, value);
			}
		}

		public double AvIncomeBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => AvIncomeBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AvIncomeBalance, value);
			}
		}

		public double CostBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => CostBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => CostBalance, value);
			}
		}

		public double BuyCost
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => BuyCost);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => BuyCost, value);
			}
		}

		/// <summary>
		/// PositionStr is a string kept in the base store. Nothing here builds or parses it.
		/// </summary>
		public string PositionStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => PositionStr);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => PositionStr, value);
			}
		}

		/// <summary>
		/// ExchangeTypeTrans is field-backed. Its getter returns null until a value is assigned.
		/// </summary>
		public string ExchangeTypeTrans
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return exchangeTypeTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				exchangeTypeTrans = value;
			}
		}

		/// <summary>
		/// HoldType and HoldTypeTrans are both field-backed strings. Each must be assigned
		/// separately, since neither is filled from the other.
		/// </summary>
		public string HoldType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return holdType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				holdType = value;
			}
		}

		public string HoldTypeTrans
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return holdTypeTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				holdTypeTrans = value;
			}
		}

		/// <summary>
		/// HedgeType is field-backed, and its getter returns null when unset.
		/// </summary>
		public string HedgeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return hedgeType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				hedgeType = value;
			}
		}

		/// <summary>
		/// DelistFlag is a char in the base store, unlike AssetProp, which uses a private field.
		/// </summary>
		public char DelistFlag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<char>(() => DelistFlag);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DelistFlag, value);
			}
		}

		/// <summary>
		/// DelistDate is kept as an int. No conversion to a date type happens here, so any
		/// formatting belongs to callers.
		/// </summary>
		public int DelistDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => DelistDate);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DelistDate, value);
			}
		}

		/// <summary>
		/// AssetProp reads '\0' until assigned, because its value lives in the private char field.
		/// </summary>
		public char AssetProp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return assetProp;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				assetProp = value;
			}
		}

		/// <summary>
		/// ParValue is a stored double and is not used by any other property here.
		/// </summary>
		public double ParValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => ParValue);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ParValue, value);
			}
		}

		public double IncomeBalanceNofare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => IncomeBalanceNofare);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => IncomeBalanceNofare, value);
			}
		}

		public int ImpawnAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return impawnAmount;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				impawnAmount = value;
			}
		}

		/// <summary>
		/// FrozenAmount lives in the base store. It is a different value from both ImpawnAmount and
		/// the auto-property FreezeAmount near the end of the class.
		/// </summary>
		public int FrozenAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => FrozenAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => FrozenAmount, value);
			}
		}

		/// <summary>
		/// BlockRealQuota reads 0 until assigned, because its value lives in the private int field.
		/// </summary>
		public int BlockRealQuota
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return blockRealQuota;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				blockRealQuota = value;
			}
		}

		/// <summary>
		/// ProfitRatio is stored as given. It is not computed from CostPrice and LastPrice, so it
		/// keeps its value if either price changes.
		/// </summary>
		public double ProfitRatio
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => ProfitRatio);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ProfitRatio, value);
			}
		}

		/// <summary>
		/// AssetPrice and ProfitCost are separate stored doubles with no relation enforced to the
		/// other price fields.
		/// </summary>
		public double AssetPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => AssetPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AssetPrice, value);
			}
		}

		public double ProfitCost
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => ProfitCost);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ProfitCost, value);
			}
		}

		/// <summary>
		/// TotalIncome is a double, whereas TodayIncome further down is a string. Mixing them in
		/// arithmetic needs a parse first.
		/// </summary>
		public double TotalIncome
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => TotalIncome);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TotalIncome, value);
			}
		}

		/// <summary>
		/// TodayAvailPrVolume is an int quantity kept in the base store.
		/// </summary>
		public int TodayAvailPrVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => TodayAvailPrVolume);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TodayAvailPrVolume, value);
			}
		}

		/// <summary>
		/// The four balances PreBuyBalance, PreSellBalance, TodayBuyBalance and TodaySellBalance
		/// are set one by one. None of them is a running total of the others.
		/// </summary>
		public double PreBuyBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => PreBuyBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => PreBuyBalance, value);
			}
		}

		public double PreSellBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => PreSellBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => PreSellBalance, value);
			}
		}

		public double TodayBuyBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => TodayBuyBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TodayBuyBalance, value);
			}
		}

		public double TodaySellBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => TodaySellBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TodaySellBalance, value);
			}
		}

		/// <summary>
		/// AccountCode and AssetNo are strings kept in the base store, separate from FundAccount
		/// and StockAccount.
		/// </summary>
		public string AccountCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => AccountCode);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AccountCode, value);
			}
		}

		public string AssetNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => AssetNo);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AssetNo, value);
			}
		}

		/// <summary>
		/// AvCostPrice is a separate stored double and is not derived from CostBalance or any
		/// quantity.
		/// </summary>
		public double AvCostPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => AvCostPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AvCostPrice, value);
			}
		}

		/// <summary>
		/// OpenDate is stored as an int, like DelistDate, and is not converted here.
		/// </summary>
		public int OpenDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => OpenDate);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => OpenDate, value);
			}
		}

		/// <summary>
		/// InterestPrice is a stored double used by no other property in the class.
		/// </summary>
		public double InterestPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => InterestPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => InterestPrice, value);
			}
		}

		/// <summary>
		/// TradeUnit is held as an int but is not applied to any quantity here. HoldAmount and the
		/// other amounts are not scaled by it.
		/// </summary>
		public int TradeUnit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => TradeUnit);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TradeUnit, value);
			}
		}

		/// <summary>
		/// SubscribableQty, RedeemableQty and UnFrozenAmount are independent int quantities.
		/// </summary>
		public int SubscribableQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SubscribableQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => SubscribableQty, value);
			}
		}

		public int RedeemableQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => RedeemableQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => RedeemableQty, value);
			}
		}

		public int UnFrozenAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => UnFrozenAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => UnFrozenAmount, value);
			}
		}

		/// <summary>
		/// MarketProfit and DateProfit are stored doubles. They are not recalculated when prices or
		/// amounts change.
		/// </summary>
		public double MarketProfit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => MarketProfit);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => MarketProfit, value);
			}
		}

		/// <summary>
		/// SurplusAmount is an int kept in the base store.
		/// </summary>
		public int SurplusAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SurplusAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => SurplusAmount, value);
			}
		}

		public double DateProfit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => DateProfit);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DateProfit, value);
			}
		}

		/// <summary>
		/// DividendAmt is a double, while the nearby quantities UncomeQty, AllotmentQty and
		/// SubscribeQty are int.
		/// </summary>
		public double DividendAmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => DividendAmt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DividendAmt, value);
			}
		}

		public int UncomeQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => UncomeQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => UncomeQty, value);
			}
		}

		public int AllotmentQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => AllotmentQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AllotmentQty, value);
			}
		}

		public int SubscribeQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SubscribeQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => SubscribeQty, value);
			}
		}

		/// <summary>
		/// DilutekeepCostPrice keeps its lower-case "k" as declared. Callers and bindings must use
		/// the exact name.
		/// </summary>
		public double DilutekeepCostPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => DilutekeepCostPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DilutekeepCostPrice, value);
			}
		}

		/// <summary>
		/// DiluteUnclearProfit is a stored double with no link to DilutekeepCostPrice.
		/// </summary>
		public double DiluteUnclearProfit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => DiluteUnclearProfit);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DiluteUnclearProfit, value);
			}
		}

		/// <summary>
		/// RealSubsQty and RealRedeQty are separate int counts.
		/// </summary>
		public int RealSubsQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => RealSubsQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => RealSubsQty, value);
			}
		}

		public int RealRedeQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => RealRedeQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => RealRedeQty, value);
			}
		}

		/// <summary>
		/// TotalSellQty and TotalBuyQty are int counts, while TotalSellAmt and TotalBuyAmt below
		/// are double. A count and its amount are never checked against each other.
		/// </summary>
		public int TotalSellQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => TotalSellQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TotalSellQty, value);
			}
		}

		public int TotalBuyQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => TotalBuyQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TotalBuyQty, value);
			}
		}

		public double TotalSellAmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => TotalSellAmt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TotalSellAmt, value);
			}
		}

		public double TotalBuyAmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => TotalBuyAmt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TotalBuyAmt, value);
			}
		}

		/// <summary>
		/// AllotmentAmt is a double, separate from the int AllotmentQty.
		/// </summary>
		public double AllotmentAmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => AllotmentAmt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AllotmentAmt, value);
			}
		}

		/// <summary>
		/// RealBuyBalance and RealSellBalance are stored doubles, not products of RealBuyAmount or
		/// RealSellAmount and a price.
		/// </summary>
		public double RealBuyBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => RealBuyBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => RealBuyBalance, value);
			}
		}

		public double RealSellBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => RealSellBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => RealSellBalance, value);
			}
		}

		/// <summary>
		/// PurchaseRedeemableQty is an int kept separately from SubscribableQty and RedeemableQty.
		/// </summary>
		public int PurchaseRedeemableQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => PurchaseRedeemableQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => PurchaseRedeemableQty, value);
			}
		}

		/// <summary>
		/// BuyCostBalance is a separate stored double, distinct from BuyCost and CostBalance.
		/// </summary>
		public double BuyCostBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => BuyCostBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => BuyCostBalance, value);
			}
		}

		/// <summary>
		/// ETFRedemptionQty is an int, independent of the other ETF volume fields further down.
		/// </summary>
		public int ETFRedemptionQty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => ETFRedemptionQty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ETFRedemptionQty, value);
			}
		}

		/// <summary>
		/// FirstDayPos is an int kept in the base store.
		/// </summary>
		public int FirstDayPos
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => FirstDayPos);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => FirstDayPos, value);
			}
		}

		/// <summary>
		/// ChangePct is a stored double. Whether it is a fraction or a percentage is decided by
		/// whoever sets it.
		/// </summary>
		public double ChangePct
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => ChangePct);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ChangePct, value);
			}
		}

		/// <summary>
		/// BuyVolume and SellVolume are int counts kept apart from TotalBuyQty and TotalSellQty.
		/// </summary>
		public int BuyVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => BuyVolume);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => BuyVolume, value);
			}
		}

		public int SellVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SellVolume);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => SellVolume, value);
			}
		}

		/// <summary>
		/// SellFrozenVolume, ETFPurchaseFrozenVolume and AbnormalFrozenVolume are stored one by
		/// one. Their sum is not checked against FrozenAmount or FreezeAmount.
		/// </summary>
		public int SellFrozenVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SellFrozenVolume);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => SellFrozenVolume, value);
			}
		}

		public int ETFPurchaseFrozenVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => ETFPurchaseFrozenVolume);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ETFPurchaseFrozenVolume, value);
			}
		}

		public int AbnormalFrozenVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => AbnormalFrozenVolume);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AbnormalFrozenVolume, value);
			}
		}

		/// <summary>
		/// PreTotalVol is an int and is not compared with CurrentAmount or HoldAmount here.
		/// </summary>
		public int PreTotalVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => PreTotalVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => PreTotalVol, value);
			}
		}

		/// <summary>
		/// ETFRtnVol and ETFLeftVol are independent int counts. Setting one does not adjust the
		/// other.
		/// </summary>
		public int ETFRtnVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => ETFRtnVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ETFRtnVol, value);
			}
		}

		public int ETFLeftVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => ETFLeftVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ETFLeftVol, value);
			}
		}

		/// <summary>
		/// AvailYesterdayBal is a double, unlike the int volumes around it.
		/// </summary>
		public double AvailYesterdayBal
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => AvailYesterdayBal);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AvailYesterdayBal, value);
			}
		}

		/// <summary>
		/// SellFrzUndoneVol is an int kept apart from SellFrozenVolume.
		/// </summary>
		public int SellFrzUndoneVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SellFrzUndoneVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => SellFrzUndoneVol, value);
			}
		}

		/// <summary>
		/// OrderLockVol and UnlockedVol are separate values. Raising one does not lower the other.
		/// </summary>
		public int OrderLockVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => OrderLockVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => OrderLockVol, value);
			}
		}

		public int UnlockedVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => UnlockedVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => UnlockedVol, value);
			}
		}

		/// <summary>
		/// ETFOrderFrozenVol is an int, separate from ETFPurchaseFrozenVolume.
		/// </summary>
		public int ETFOrderFrozenVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => ETFOrderFrozenVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ETFOrderFrozenVol, value);
			}
		}

		/// <summary>
		/// CurCostAmt is a stored double with no link to CostBalance or BuyCostBalance.
		/// </summary>
		public double CurCostAmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => CurCostAmt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => CurCostAmt, value);
			}
		}

		/// <summary>
		/// DTrinBal and DTroutBal are declared int, not double, so a fractional value cannot be
		/// stored in them.
		/// </summary>
		public int DTrinBal
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => DTrinBal);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DTrinBal, value);
			}
		}

		public int DTroutBal
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => DTroutBal);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DTroutBal, value);
			}
		}

		/// <summary>
		/// DUncomeBuyVol and DUncomeSellVol are int counts, independent of UncomeBuyAmount and
		/// UncomeSellAmount.
		/// </summary>
		public int DUncomeBuyVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => DUncomeBuyVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DUncomeBuyVol, value);
			}
		}

		public int DUncomeSellVol
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => DUncomeSellVol);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DUncomeSellVol, value);
			}
		}

		/// <summary>
		/// DCurBuyAmt and DCurSellAmt are stored doubles and are not summed from any other field.
		/// </summary>
		public double DCurBuyAmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => DCurBuyAmt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DCurBuyAmt, value);
			}
		}

		public double DCurSellAmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => DCurSellAmt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DCurSellAmt, value);
			}
		}

		/// <summary>
		/// CurrIncomeBalance is a double, separate from IncomeBalance and TotalIncome.
		/// </summary>
		public double CurrIncomeBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => CurrIncomeBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => CurrIncomeBalance, value);
			}
		}

		/// <summary>
		/// TodayIncome is declared string. Arithmetic or numeric sorting needs a parse, and a null
		/// or empty value must be handled first.
		/// </summary>
		public string TodayIncome
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => TodayIncome);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TodayIncome, value);
			}
		}

		/// <summary>
		/// ParentContractId is field-backed and returns null until set.
		/// </summary>
		public string ParentContractId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return parentContractId;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				parentContractId = value;
			}
		}

		/// <summary>
		/// MoneyType is field-backed and returns null until set.
		/// </summary>
		public string MoneyType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return moneyType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				moneyType = value;
			}
		}
		/// <summary>
		/// The cost price under the name that PTradeApi's holding query reads it by (business_price).
		/// </summary>
		public double BusinessPrice { get => CostPrice; set => CostPrice = value; }
		/// <summary>
		/// FreezeAmount is an auto-property with its own storage. It reads 0 until set and is not
		/// the same value as FrozenAmount.
		/// </summary>
		public int FreezeAmount { get; set; }
		/// <summary>
		/// RealStatus is a char auto-property outside the base store, and it reads '\0' until
		/// assigned.
		/// </summary>
		public char RealStatus { get; set; }
		/// <summary>
		/// RealType is a char auto-property like RealStatus. It reads '\0' until assigned and
		/// bypasses SetValue.
		/// </summary>
		public char RealType { get; set; }
	}
}
