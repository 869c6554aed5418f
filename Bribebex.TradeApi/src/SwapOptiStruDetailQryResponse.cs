/*
 * Holds one record of a query reply as a flat set of 34 fields, each behind a property whose
 * getter returns the backing field and whose setter overwrites it, with no checks, conversion or
 * derived values. Most values are kept as text; only the balance and begin price are doubles and
 * the start and end dates are ints. Any numeric parsing of the text fields is left to the code
 * that reads them, and nothing here ties one field to another.
 */
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
  /// <summary>
  /// Implements the IResponse interface directly rather than deriving from Response like the group
  /// account reply below, so it carries no base-class fields of its own.
  /// </summary>
  public class SwapOptiStruDetailQryResponse : IResponse
  {
    /// <summary>
    /// Until a setter runs, every string field is null, the two doubles are 0.0 and the two ints
    /// are 0, so a reader cannot tell an unset numeric field from a real zero.
    /// </summary>
    private string contractId;

    private string clientId;

    private string moneyType;

    /// <summary>
    /// Stored as a double, so decimal amounts keep binary floating-point rounding; for example 0.1
    /// plus 0.2 reads back as 0.30000000000000004.
    /// </summary>
    private double compactBalance;

    private string optionsTypeName;

    private string stockCode;

    private double beginPrice;

    /// <summary>
    /// Start and end dates are plain ints; nothing here checks their format or that the start comes
    /// before the end.
    /// </summary>
    private int startDate;

    private int endDate;

    private string tradeUnit;

    private string callPut;

    /// <summary>
    /// The strike and the level, ratio, weight and rate fields that follow are strings, so an empty
    /// string or non-numeric text is stored and returned unchanged.
    /// </summary>
    private string strikePrice;

    private string portfolioWeight;

    private string callableTriggeredBarrierLevel;

    private string kiBarrierLevel;

    private string callStrikePrice;

    private string callCap;

    private string callLeverageRatio;

    private string upperLeverageRatio;

    private string lowerLeverageRatio;

    private string haski;

    /// <summary>
    /// The next-observation date fields are text, unlike the int start and end dates, so their form
    /// is whatever the producer of the reply wrote.
    /// </summary>
    private string koObservDateNext;

    private string upperBarrierNextLevel;

    private string koRebateNextAnn;

    private string koRebateNextAbs;

    private string koEnhanceStrike;

    private string koEnhanceCoefficient;

    private string lizardOutNextObsdate;

    private string lizardOutBarrierLevel;

    private string lzdKoRebateRate;

    private string lzdKoRebateRateNextObsDate;

    private string putLeverageRatio;

    private string principalProtectedFloor;

    /// <summary>
    /// One string holds the whole observation date list; this class does not split it into separate
    /// entries or count them.
    /// </summary>
    private string koObservDateList;

    public string ContractId
    {
      // NoInlining on each accessor keeps the JIT from inlining it, so every property read or
      // write in this class stays a real method call that returns or stores the field as is.
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.contractId; }
      // The setter overwrites the field with no null check, so assigning null clears the value and
      // the getter then returns null.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.contractId = value; }
    }

    public string ClientId
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.clientId; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.clientId = value; }
    }

    public string MoneyType
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.moneyType; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.moneyType = value; }
    }

    public double CompactBalance
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.compactBalance; }
      // Any double is accepted here, including negative values, NaN and infinity.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.compactBalance = value; }
    }

    public string OptionsTypeName
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.optionsTypeName; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.optionsTypeName = value; }
    }

    public string StockCode
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.stockCode; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.stockCode = value; }
    }

    public double BeginPrice
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.beginPrice; }
      // Like the balance, the begin price takes any double without a range check.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.beginPrice = value; }
    }

    public int StartDate
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.startDate; }
      // A start date of 0 looks the same as one that was never set.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.startDate = value; }
    }

    public int EndDate
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.endDate; }
      // The end date is stored independently of the start date, so the two can be set in any
      // order.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.endDate = value; }
    }

    public string TradeUnit
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.tradeUnit; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.tradeUnit = value; }
    }

    public string CallPut
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.callPut; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.callPut = value; }
    }

    public string StrikePrice
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.strikePrice; }
      // The strike text is not parsed, so two strings for the same number, such as "1.0" and
      // "1.00", stay distinct.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.strikePrice = value; }
    }

    public string PortfolioWeight
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.portfolioWeight; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.portfolioWeight = value; }
    }

    public string CallableTriggeredBarrierLevel
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.callableTriggeredBarrierLevel; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.callableTriggeredBarrierLevel = value; }
    }

    public string KiBarrierLevel
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.kiBarrierLevel; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.kiBarrierLevel = value; }
    }

    public string CallStrikePrice
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.callStrikePrice; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.callStrikePrice = value; }
    }

    public string CallCap
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.callCap; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.callCap = value; }
    }

    public string CallLeverageRatio
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.callLeverageRatio; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.callLeverageRatio = value; }
    }

    public string UpperLeverageRatio
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.upperLeverageRatio; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.upperLeverageRatio = value; }
    }

    public string LowerLeverageRatio
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.lowerLeverageRatio; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.lowerLeverageRatio = value; }
    }

    public string Haski
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.haski; }
      // Haski is stored and returned as text like the other fields; nothing in this class
      // interprets it.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.haski = value; }
    }

    public string KoObservDateNext
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.koObservDateNext; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.koObservDateNext = value; }
    }

    public string UpperBarrierNextLevel
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.upperBarrierNextLevel; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.upperBarrierNextLevel = value; }
    }

    public string KoRebateNextAnn
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.koRebateNextAnn; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.koRebateNextAnn = value; }
    }

    public string KoRebateNextAbs
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.koRebateNextAbs; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.koRebateNextAbs = value; }
    }

    public string KoEnhanceStrike
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.koEnhanceStrike; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.koEnhanceStrike = value; }
    }

    public string KoEnhanceCoefficient
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.koEnhanceCoefficient; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.koEnhanceCoefficient = value; }
    }

    public string LizardOutNextObsdate
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.lizardOutNextObsdate; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.lizardOutNextObsdate = value; }
    }

    public string LizardOutBarrierLevel
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.lizardOutBarrierLevel; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.lizardOutBarrierLevel = value; }
    }

    public string LzdKoRebateRate
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.lzdKoRebateRate; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.lzdKoRebateRate = value; }
    }

    public string LzdKoRebateRateNextObsDate
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.lzdKoRebateRateNextObsDate; }
      // This next-date field is a string, so an empty value and a missing one (null) remain
      // distinguishable.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.lzdKoRebateRateNextObsDate = value; }
    }

    public string PutLeverageRatio
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.putLeverageRatio; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.putLeverageRatio = value; }
    }

    public string PrincipalProtectedFloor
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.principalProtectedFloor; }
      // The floor is text, so comparing it with the double balance or begin price needs parsing by
      // the caller.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.principalProtectedFloor = value; }
    }

    public string KoObservDateList
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.koObservDateList; }
      // The last property returns the list string exactly as set; strings are immutable, so a
      // caller cannot change the stored list through the returned reference.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.koObservDateList = value; }
    }
  }
}
