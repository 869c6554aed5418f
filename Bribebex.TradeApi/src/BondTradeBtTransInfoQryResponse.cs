/*
 * Defines two response types for the trade API: one that carries a single bond-trade transaction
 * query record, and an empty cancel response that takes all of its members from EntrustResponse.
 * The query response declares no fields of its own. Each property getter and setter hands off to
 * the inherited GetValue and SetValue, passing a lambda that refers to the property itself, so the
 * values live in the Response base class. A caller builds the object with the parameterless
 * constructor and then reads or assigns the typed properties.
 */
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;


namespace Bribebex.TradeApi
{
	/// <summary>
	/// Holds one query record as a flat set of typed properties. To add a field, copy the accessor
	/// pattern below and put the new property's own name inside both lambdas, because that lambda
	/// is how each accessor tells the base class which value it means.
	/// </summary>
	public class BondTradeBtTransInfoQryResponse : Response
	{
		/// <summary>
		/// The body is empty; the implicit Response base constructor still runs first, so any setup
		/// of the stored values happens there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BondTradeBtTransInfoQryResponse()
		{
			
		}
	
		
		/// <summary>
		/// InitDate is an int, unlike the string identifiers that follow. Its getter asks GetValue
		/// for int, so changing the property type also means changing the generic argument here to
		/// match.
		/// </summary>
		public int InitDate
		{
			// NoInlining stops the JIT from folding this accessor into its callers, so it stays a
			// separate call frame; the same attribute sits on both accessors of every property in
			// this class.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The lambda is passed, not called: it names InitDate so the base class can pick
				// the value to return. Invoking it here would re-enter this same getter and
				// recurse without end.
				return base.GetValue<int>(() => this.InitDate);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The setter passes the same lambda as the getter, so a value written here comes
				// back from the getter only while both lambdas name InitDate.
				base.SetValue(() => this.InitDate, value);
			}
		}
		
		public string ExecId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.ExecId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.ExecId, value);
			}
		}
		
		public string OrderId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.OrderId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.OrderId, value);
			}
		}
		
		public string QuoteId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.QuoteId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.QuoteId, value);
			}
		}
		
		public string QuoteReqId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.QuoteReqId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.QuoteReqId, value);
			}
		}
		
		/// <summary>
		/// HSQuoteReqId is stored under its own name, separate from QuoteReqId above; this class
		/// never copies one into the other, so setting one leaves the other as it was.
		/// </summary>
		public string HSQuoteReqId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.HSQuoteReqId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.HSQuoteReqId, value);
			}
		}
		
		public string TradeId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.TradeId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.TradeId, value);
			}
		}
		
		/// <summary>
		/// FundAccount and StockAccount are independent string properties; nothing here checks that
		/// they belong together.
		/// </summary>
		public string FundAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.FundAccount);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.FundAccount, value);
			}
		}
		
		public string StockAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.StockAccount);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.StockAccount, value);
			}
		}
		
		public string ExchangeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.ExchangeType);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.ExchangeType, value);
			}
		}
		
		public string EntrustProp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.EntrustProp);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.EntrustProp, value);
			}
		}
		
		/// <summary>
		/// EntrustBalance and EntrustPrice are double, while EntrustAmount below is int. For
		/// example, assigning 1500.5 to EntrustAmount needs an explicit cast, which drops the
		/// fraction and stores 1500.
		/// </summary>
		public double EntrustBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<double>(() => this.EntrustBalance);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.EntrustBalance, value);
			}
		}
		
		public double EntrustPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<double>(() => this.EntrustPrice);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.EntrustPrice, value);
			}
		}
		
		/// <summary>
		/// Because this is an int, amounts outside the int range or with fractions cannot be held
		/// here; the caller has to convert before assigning.
		/// </summary>
		public int EntrustAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<int>(() => this.EntrustAmount);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.EntrustAmount, value);
			}
		}
		
		/// <summary>
		/// EntrustBS holds a single char, not a string, so only one-character codes fit. A string
		/// from elsewhere has to be reduced to its char before assignment.
		/// </summary>
		public char EntrustBS
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<char>(() => this.EntrustBS);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.EntrustBS, value);
			}
		}
		
		public string StockCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.StockCode);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.StockCode, value);
			}
		}
		
		public string StockName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.StockName);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.StockName, value);
			}
		}
		
		public string StockNameLong
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.StockNameLong);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.StockNameLong, value);
			}
		}
		
		/// <summary>
		/// BondTradeTransStatus is also a char, read back with GetValue&lt;char&gt;, so a status
		/// longer than one character cannot be stored in it.
		/// </summary>
		public char BondTradeTransStatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<char>(() => this.BondTradeTransStatus);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.BondTradeTransStatus, value);
			}
		}
		
		public string Remark
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.Remark);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.Remark, value);
			}
		}
		
		public string AgencyNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.AgencyNo);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.AgencyNo, value);
			}
		}
		
		/// <summary>
		/// BondInvestorType, BondInvestorId and BrpInvestorName describe this side of the trade,
		/// alongside AgencyNo above and TraderId below.
		/// </summary>
		public string BondInvestorType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.BondInvestorType);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.BondInvestorType, value);
			}
		}
		
		public string BondInvestorId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.BondInvestorId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.BondInvestorId, value);
			}
		}
		
		public string BrpInvestorName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.BrpInvestorName);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.BrpInvestorName, value);
			}
		}
		
		public string TraderId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.TraderId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.TraderId, value);
			}
		}
		
		/// <summary>
		/// The Oppo-prefixed properties from here through OppoTraderId mirror AgencyNo,
		/// BondInvestorType, BondInvestorId, BrpInvestorName and TraderId one for one. Each is
		/// stored under its own name, so filling one side leaves the other untouched.
		/// </summary>
		public string OppoAgency
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.OppoAgency);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.OppoAgency, value);
			}
		}
		
		public string OppoBondInvestorType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.OppoBondInvestorType);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.OppoBondInvestorType, value);
			}
		}
		
		public string OppoBondInvestorId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.OppoBondInvestorId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.OppoBondInvestorId, value);
			}
		}
		
		public string OppoBrpInvestorName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.OppoBrpInvestorName);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.OppoBrpInvestorName, value);
			}
		}
		
		public string OppoTraderId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.OppoTraderId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.OppoTraderId, value);
			}
		}
		
		/// <summary>
		/// SettleType and SettlePeriod are kept as strings, so no parsing or range check happens on
		/// assignment.
		/// </summary>
		public string SettleType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.SettleType);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.SettleType, value);
			}
		}
		
		public string SettlePeriod
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.SettlePeriod);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.SettlePeriod, value);
			}
		}
		
		public string CbpConferId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.CbpConferId);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.CbpConferId, value);
			}
		}
		
		/// <summary>
		/// PositionStr is a plain string property with the same get and set forwarding as the rest.
		/// </summary>
		public string PositionStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.PositionStr);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.PositionStr, value);
			}
		}
		
		public string EntrustNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.EntrustNo);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.EntrustNo, value);
			}
		}
		
		/// <summary>
		/// BondInvestorName is a distinct property from BrpInvestorName above, with a separate
		/// stored value, so setting one does not fill the other.
		/// </summary>
		public string BondInvestorName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => this.BondInvestorName);				
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => this.BondInvestorName, value);
			}
		}
	}

	/// <summary>
	/// The cancel response adds no members. Every field it exposes comes from EntrustResponse, so
	/// callers read it through that base type's properties.
	/// </summary>
	public class BondTradeCancelResponse : EntrustResponse
	{
		/// <summary>
		/// Like the query response constructor, the body is empty; construction work happens only
		/// in the EntrustResponse chain.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BondTradeCancelResponse()
		{
			
		}
	}

}
