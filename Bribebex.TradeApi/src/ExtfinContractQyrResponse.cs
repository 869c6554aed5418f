/*
 * Holds one row of a query response as a set of typed properties, most of which keep their values
 * through the base class's GetValue and SetValue rather than in fields of their own. Each such
 * accessor passes a lambda naming its own property, and that lambda is the only argument telling
 * the base class which value is meant. PositionStr is the only property with a private backing
 * field, so its reads and writes never reach the base class. The class adds no methods, defaults
 * or validation, so whoever fills or reads an instance decides what each value means.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// Derives from BindableBase for the value storage its properties use, and is typed as an
	/// IResponse so instances can be passed wherever that interface is accepted.
	/// </summary>
	public class ExtfinContractQyrResponse : BindableBase, IResponse
	{
		/// <summary>
		/// Every property written like this follows one pattern: the getter returns what GetValue
		/// yields for the selected property and the setter passes the new value to SetValue.
		/// Because the lambda alone identifies the value, a copied line that keeps another
		/// property's lambda would read and write that other property's value. The NoInlining
		/// attribute on each accessor stops the JIT from inlining it into callers.
		/// </summary>
		public int InitDate { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => InitDate)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => InitDate), value); }
		public int SerialNo { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => SerialNo)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => SerialNo), value); }
		public int BranchNo { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => BranchNo)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => BranchNo), value); }
		public string ClientID { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => ClientID)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => ClientID), value); }
		public string FundAccount { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => FundAccount)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => FundAccount), value); }
		public string StockAccount { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => StockAccount)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => StockAccount), value); }
		public string ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => ExchangeType)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => ExchangeType), value); }
		public string StockCode { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => StockCode)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => StockCode), value); }
		public string StockName { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => StockName)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => StockName), value); }
		/// <summary>
		/// EntrustBS is a single char rather than a string, so a caller must supply exactly one
		/// character; the same holds for BrpContractStatus and TprSourceType.
		/// </summary>
		public char EntrustBS { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => EntrustBS)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => EntrustBS), value); }
		/// <summary>
		/// Backing field for PositionStr, the only value in this class held outside the base
		/// class's storage; it starts as null.
		/// </summary>
		private string _mPositionStr;
		/// <summary>
		/// Plain get and set over the field, so assigning it only stores the value and skips
		/// whatever SetValue does for the other properties.
		/// </summary>
		public string PositionStr { [MethodImpl(MethodImplOptions.NoInlining)] get => _mPositionStr; [MethodImpl(MethodImplOptions.NoInlining)] set => _mPositionStr = value; }
		/// <summary>
		/// Balances and rates are double, so sums and comparisons of them carry binary
		/// floating-point rounding, unlike the int EntrustAmount just below.
		/// </summary>
		public double EntrustBalance { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => EntrustBalance)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => EntrustBalance), value); }
		public int EntrustAmount { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => EntrustAmount)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => EntrustAmount), value); }
		public int DateBack { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => DateBack)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => DateBack), value); }
		/// <summary>
		/// ExpireYearRate and RealYearRate are stored separately; nothing in this class derives one
		/// from the other.
		/// </summary>
		public double ExpireYearRate { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => ExpireYearRate)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => ExpireYearRate), value); }
		public string PropSeatNo { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => PropSeatNo)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => PropSeatNo), value); }
		public string StockType { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => StockType)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => StockType), value); }
		/// <summary>
		/// Dates such as InitDate, EntrustDate, DateBack and DateClear are held as int rather than
		/// DateTime, so no calendar check happens on assignment and any int is accepted.
		/// </summary>
		public int EntrustDate { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => EntrustDate)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => EntrustDate), value); }
		/// <summary>
		/// BackBalance and RealBackBalance, like DateBack and RealDateBack, are independent values;
		/// no property here computes one from its partner or keeps the pair in step.
		/// </summary>
		public double BackBalance { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => BackBalance)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => BackBalance), value); }
		public double RealYearRate { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => RealYearRate)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => RealYearRate), value); }
		public double RealBackBalance { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => RealBackBalance)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => RealBackBalance), value); }
		public int RealDateBack { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => RealDateBack)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => RealDateBack), value); }
		public string OrigReportID { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => OrigReportID)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => OrigReportID), value); }
		/// <summary>
		/// A one-character status; the class keeps no list of allowed values and accepts any char.
		/// </summary>
		public char BrpContractStatus { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => BrpContractStatus)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => BrpContractStatus), value); }
		public int DateClear { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => DateClear)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => DateClear), value); }
		public string Remark { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => Remark)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => Remark), value); }
		public string ClientName { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => ClientName)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => ClientName), value); }
		/// <summary>
		/// RealBackTerm is an int stored on its own, with no link in this class to RealDateBack or
		/// DateBack.
		/// </summary>
		public int RealBackTerm { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => RealBackTerm)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => RealBackTerm), value); }
		public string AgencyNo { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => AgencyNo)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => AgencyNo), value); }
		public string BondInvestorType { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => BondInvestorType)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => BondInvestorType), value); }
		public string BondInvestorId { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => BondInvestorId)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => BondInvestorId), value); }
		public string BondInvestorName { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => BondInvestorName)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => BondInvestorName), value); }
		public string TraderId { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => TraderId)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => TraderId), value); }
		/// <summary>
		/// The Oppo properties mirror AgencyNo, BondInvestorId, BondInvestorType, BondInvestorName
		/// and TraderId field by field, but each is stored separately, with no check that the two
		/// sets differ or match.
		/// </summary>
		public string OppoAgency { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => OppoAgency)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => OppoAgency), value); }
		public string OppoBondInvestorId { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => OppoBondInvestorId)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => OppoBondInvestorId), value); }
		public string OppoBondInvestorType { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => OppoBondInvestorType)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => OppoBondInvestorType), value); }
		public string OppoBondInvestorName { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => OppoBondInvestorName)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => OppoBondInvestorName), value); }
		public string OppoTraderId { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => OppoTraderId)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => OppoTraderId), value); }
		public char TprSourceType { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => TprSourceType)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => TprSourceType), value); }
		/// <summary>
		/// Fruits and ExchoutFruits are separate doubles with no relation enforced here.
		/// </summary>
		public double Fruits { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => Fruits)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => Fruits), value); }
		public double ExchoutFruits { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => ExchoutFruits)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => ExchoutFruits), value); }
		/// <summary>
		/// New properties can follow the same GetValue and SetValue pattern; use a plain field like
		/// PositionStr only for a value that must stay out of the base class's storage.
		/// </summary>
		public string StockProperty { [MethodImpl(MethodImplOptions.NoInlining)] get => GetValue((() => StockProperty)); [MethodImpl(MethodImplOptions.NoInlining)] set => SetValue((() => StockProperty), value); }
	}
}
