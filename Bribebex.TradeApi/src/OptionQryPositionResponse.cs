/*
 * Holds a flat record of string identifiers, char flags, int quantities and dates, and double
 * money and volume figures, and computes nothing: each property returns what was last stored for
 * it. Two storage paths sit side by side. Properties backed by the private fields below read and
 * write those fields directly. The others pass a lambda naming themselves to the inherited
 * GetValue and SetValue, so their values live in storage the base class manages. No property
 * derives from or updates another, so they may be filled in any order.
 */
using System;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
namespace Bribebex.TradeApi;

/// <summary>
/// Derives from Response, which must supply the GetValue and SetValue members that many of these
/// properties depend on; changing the base class affects every such property at once.
/// </summary>
public class OptionQryPositionResponse : Response
{
	/// <summary>
	/// Backing fields for the directly stored properties. Each starts at its type's default until
	/// its setter runs: a string reads null, a char reads '\0' and a number reads 0. Nothing is
	/// checked or normalised on the way in.
	/// </summary>
	private string fundAccount;

	private string exchangeType;

	private string optionAccount;

	/// <summary>
	/// Char fields hold a single code character. Because an unset one is '\0', a test such as
	/// HoldType == '0' is false for a record whose HoldType was never set.
	/// </summary>
	private char holdType;

	private string optionCode;

	private string stockCode;

	private string contractCode;

	private string optionName;

	private char optionType;

	private string exchangeTypeTrans;

	private string holdTypeTrans;

	private string hedgeType;

	private char assetProp;

	private string stockAccount;

	/// <summary>
	/// optBln is a double while the neighbouring opt counts are ints. Copying optBln into one of
	/// them needs an explicit cast, which truncates toward zero, so 3.9 becomes 3 and -3.9 becomes
	/// -3.
	/// </summary>
	private double optBln;

	private int optTrdFrz;

	private int optTrdUfz;

	private int optTrdOtd;

	private int optTrdBln;

	private int optClrFrz;

	private int optClrOtd;

	private int optClrUfz;

	private double optBcost;

	private double optPlamt;

	private double optPlamtRlt;

	private double optPremium;

	private int optCvdAsset;

	private double optClsProfit;

	private double sumClsProfit;

	private double optFloatProfit;

	private int optClsUnmatched;

	private int optDailyOpenRlt;

	private int combedQty;

	private double exerciseAvl;

	private double profigCost;

	private double profitPrice;

	/// <summary>
	/// Both exe dates are plain ints. This class neither parses nor compares them, so date format
	/// and the order of begin and end depend entirely on whoever sets them.
	/// </summary>
	private int exeBeginDate;

	private int exeEndDate;

	private string stockType;

	private int impawnAmount;

	private double buyCost;

	private int blockRealQuota;

	private string parentContractId;

	private string moneyType;

	/// <summary>
	/// A plain property over a field. The setter stores the value without calling into the base
	/// class, so whatever SetValue does for the base-stored properties does not happen here.
	/// </summary>
	public string FundAccount
	{
		get
		{
			return fundAccount;
		}
		set
		{
			fundAccount = value;
		}
	}

	public string ExchangeType
	{
		get
		{
			return exchangeType;
		}
		set
		{
			exchangeType = value;
		}
	}

	public string OptionAccount
	{
		get
		{
			return optionAccount;
		}
		set
		{
			optionAccount = value;
		}
	}

	public char HoldType
	{
		get
		{
			return holdType;
		}
		set
		{
			holdType = value;
		}
	}

	public string OptionCode
	{
		get
		{
			return optionCode;
		}
		set
		{
			optionCode = value;
		}
	}

	public string StockCode
	{
		get
		{
			return stockCode;
		}
		set
		{
			stockCode = value;
		}
	}

	public string ContractCode
	{
		get
		{
			return contractCode;
		}
		set
		{
			contractCode = value;
		}
	}

	public string OptionName
	{
		get
		{
			return optionName;
		}
		set
		{
			optionName = value;
		}
	}

	public char OptionType
	{
		get
		{
			return optionType;
		}
		set
		{
			optionType = value;
		}
	}

	/// <summary>
	/// First of the base-stored properties. The lambda names this same property to tell GetValue
	/// and SetValue which value is meant; it is not meant to run as code, since running it would
	/// call this getter again. When a block is copied, the lambda must be renamed along with the
	/// property, or this property would read and write another one's value.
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

	public int HoldAmount
	{
		get
		{
			return GetValue(() => HoldAmount);
		}
		set
		{
			SetValue(() => HoldAmount, value);
		}
	}

	public int EnableAmount
	{
		get
		{
			return GetValue(() => EnableAmount);
		}
		set
		{
			SetValue(() => EnableAmount, value);
		}
	}

	public double CostPrice
	{
		get
		{
			return GetValue(() => CostPrice);
		}
		set
		{
			SetValue(() => CostPrice, value);
		}
	}

	public double MarketValue
	{
		get
		{
			return GetValue(() => MarketValue);
		}
		set
		{
			SetValue(() => MarketValue, value);
		}
	}

	public double CostBalance
	{
		get
		{
			return GetValue(() => CostBalance);
		}
		set
		{
			SetValue(() => CostBalance, value);
		}
	}

	public double IncomeBalance
	{
		get
		{
			return GetValue(() => IncomeBalance);
		}
		set
		{
			SetValue(() => IncomeBalance, value);
		}
	}

	public double RealHoldMargin
	{
		get
		{
			return GetValue(() => RealHoldMargin);
		}
		set
		{
			SetValue(() => RealHoldMargin, value);
		}
	}

	public double StaticHoldMargin
	{
		get
		{
			return GetValue(() => StaticHoldMargin);
		}
		set
		{
			SetValue(() => StaticHoldMargin, value);
		}
	}

	public double ExercisePrice
	{
		get
		{
			return GetValue(() => ExercisePrice);
		}
		set
		{
			SetValue(() => ExercisePrice, value);
		}
	}

	/// <summary>
	/// ExerciseDate is an int like the exe date fields, but it goes through SetValue into
	/// base-class storage rather than into a field.
	/// </summary>
	public int ExerciseDate
	{
		get
		{
			return GetValue(() => ExerciseDate);
		}
		set
		{
			SetValue(() => ExerciseDate, value);
		}
	}

	public double ExerciseIncome
	{
		get
		{
			return GetValue(() => ExerciseIncome);
		}
		set
		{
			SetValue(() => ExerciseIncome, value);
		}
	}

	/// <summary>
	/// EntrustBS and CoveredFlag are chars kept by the base class. Their value before any set
	/// therefore comes from GetValue, not from a '\0' field default as for HoldType and OptionType.
	/// </summary>
	public char EntrustBS
	{
		get
		{
			return GetValue(() => EntrustBS);
		}
		set
		{
			SetValue(() => EntrustBS, value);
		}
	}

	public char CoveredFlag
	{
		get
		{
			return GetValue(() => CoveredFlag);
		}
		set
		{
			SetValue(() => CoveredFlag, value);
		}
	}

	/// <summary>
	/// Volume figures are doubles while amount figures are ints. Moving a volume into an amount
	/// needs an explicit cast that drops the fraction, so 10.5 becomes 10.
	/// </summary>
	public double YdPositionVolume
	{
		get
		{
			return GetValue(() => YdPositionVolume);
		}
		set
		{
			SetValue(() => YdPositionVolume, value);
		}
	}

	public double PositionVolume
	{
		get
		{
			return GetValue(() => PositionVolume);
		}
		set
		{
			SetValue(() => PositionVolume, value);
		}
	}

	public double AvailablePositionVolume
	{
		get
		{
			return GetValue(() => AvailablePositionVolume);
		}
		set
		{
			SetValue(() => AvailablePositionVolume, value);
		}
	}

	public double PositionMargin
	{
		get
		{
			return GetValue(() => PositionMargin);
		}
		set
		{
			SetValue(() => PositionMargin, value);
		}
	}

	public double Premium
	{
		get
		{
			return GetValue(() => Premium);
		}
		set
		{
			SetValue(() => Premium, value);
		}
	}

	public double Commission
	{
		get
		{
			return GetValue(() => Commission);
		}
		set
		{
			SetValue(() => Commission, value);
		}
	}

	public double OpenFrozenVolume
	{
		get
		{
			return GetValue(() => OpenFrozenVolume);
		}
		set
		{
			SetValue(() => OpenFrozenVolume, value);
		}
	}

	public double CloseFrozenVolume
	{
		get
		{
			return GetValue(() => CloseFrozenVolume);
		}
		set
		{
			SetValue(() => CloseFrozenVolume, value);
		}
	}

	public double CombVolume
	{
		get
		{
			return GetValue(() => CombVolume);
		}
		set
		{
			SetValue(() => CombVolume, value);
		}
	}

	public double ExerciseFrozenVolume
	{
		get
		{
			return GetValue(() => ExerciseFrozenVolume);
		}
		set
		{
			SetValue(() => ExerciseFrozenVolume, value);
		}
	}

	public double FrozenMargin
	{
		get
		{
			return GetValue(() => FrozenMargin);
		}
		set
		{
			SetValue(() => FrozenMargin, value);
		}
	}

	public double ExerciseFrozenMargin
	{
		get
		{
			return GetValue(() => ExerciseFrozenMargin);
		}
		set
		{
			SetValue(() => ExerciseFrozenMargin, value);
		}
	}

	public double FrozenPremium
	{
		get
		{
			return GetValue(() => FrozenPremium);
		}
		set
		{
			SetValue(() => FrozenPremium, value);
		}
	}

	public double FrozenCommission
	{
		get
		{
			return GetValue(() => FrozenCommission);
		}
		set
		{
			SetValue(() => FrozenCommission, value);
		}
	}

	public double OpenVolume
	{
		get
		{
			return GetValue(() => OpenVolume);
		}
		set
		{
			SetValue(() => OpenVolume, value);
		}
	}

	public double CloseVolume
	{
		get
		{
			return GetValue(() => CloseVolume);
		}
		set
		{
			SetValue(() => CloseVolume, value);
		}
	}

	public double OpenBalance
	{
		get
		{
			return GetValue(() => OpenBalance);
		}
		set
		{
			SetValue(() => OpenBalance, value);
		}
	}

	public double CloseBalance
	{
		get
		{
			return GetValue(() => CloseBalance);
		}
		set
		{
			SetValue(() => CloseBalance, value);
		}
	}

	public double OpenCost
	{
		get
		{
			return GetValue(() => OpenCost);
		}
		set
		{
			SetValue(() => OpenCost, value);
		}
	}

	public double PositionCost
	{
		get
		{
			return GetValue(() => PositionCost);
		}
		set
		{
			SetValue(() => PositionCost, value);
		}
	}

	/// <summary>
	/// PositionProfit is stored, not derived from LastPrice, PositionCost or PositionVolume.
	/// Changing any of those leaves it as it was until it is set itself.
	/// </summary>
	public double PositionProfit
	{
		get
		{
			return GetValue(() => PositionProfit);
		}
		set
		{
			SetValue(() => PositionProfit, value);
		}
	}

	public double CloseProfit
	{
		get
		{
			return GetValue(() => CloseProfit);
		}
		set
		{
			SetValue(() => CloseProfit, value);
		}
	}

	public double OptionsMarketValue
	{
		get
		{
			return GetValue(() => OptionsMarketValue);
		}
		set
		{
			SetValue(() => OptionsMarketValue, value);
		}
	}

	/// <summary>
	/// AccountCode and AssetNo are the only strings in the base-stored group. What they return
	/// before being set depends on GetValue, whereas the field-backed strings return null.
	/// </summary>
	public string AccountCode
	{
		get
		{
			return GetValue(() => AccountCode);
		}
		set
		{
			SetValue(() => AccountCode, value);
		}
	}

	public string AssetNo
	{
		get
		{
			return GetValue(() => AssetNo);
		}
		set
		{
			SetValue(() => AssetNo, value);
		}
	}

	public double BeginCost
	{
		get
		{
			return GetValue(() => BeginCost);
		}
		set
		{
			SetValue(() => BeginCost, value);
		}
	}

	public double CurrentCost
	{
		get
		{
			return GetValue(() => CurrentCost);
		}
		set
		{
			SetValue(() => CurrentCost, value);
		}
	}

	/// <summary>
	/// The Uncome, Real and Frozen amount properties are independent ints, and none is computed
	/// from another. A caller that wants a figure such as RealBuyAmount minus RealSellAmount must
	/// compute it, and int subtraction wraps silently on overflow unless checked arithmetic is on.
	/// </summary>
	public int UncomeBuyAmount
	{
		get
		{
			return GetValue(() => UncomeBuyAmount);
		}
		set
		{
			SetValue(() => UncomeBuyAmount, value);
		}
	}

	public int UncomeSellAmount
	{
		get
		{
			return GetValue(() => UncomeSellAmount);
		}
		set
		{
			SetValue(() => UncomeSellAmount, value);
		}
	}

	public double PreBuyBalance
	{
		get
		{
			return GetValue(() => PreBuyBalance);
		}
		set
		{
			SetValue(() => PreBuyBalance, value);
		}
	}

	public double PreSellBalance
	{
		get
		{
			return GetValue(() => PreSellBalance);
		}
		set
		{
			SetValue(() => PreSellBalance, value);
		}
	}

	public int RealBuyAmount
	{
		get
		{
			return GetValue(() => RealBuyAmount);
		}
		set
		{
			SetValue(() => RealBuyAmount, value);
		}
	}

	public int RealSellAmount
	{
		get
		{
			return GetValue(() => RealSellAmount);
		}
		set
		{
			SetValue(() => RealSellAmount, value);
		}
	}

	public double TodayBuyFee
	{
		get
		{
			return GetValue(() => TodayBuyFee);
		}
		set
		{
			SetValue(() => TodayBuyFee, value);
		}
	}

	public double TodaySellFee
	{
		get
		{
			return GetValue(() => TodaySellFee);
		}
		set
		{
			SetValue(() => TodaySellFee, value);
		}
	}

	public int RealCurrentAmount
	{
		get
		{
			return GetValue(() => RealCurrentAmount);
		}
		set
		{
			SetValue(() => RealCurrentAmount, value);
		}
	}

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

	public int UnFrozenAmount
	{
		get
		{
			return GetValue(() => UnFrozenAmount);
		}
		set
		{
			SetValue(() => UnFrozenAmount, value);
		}
	}

	public int BusinessFrozenAmount
	{
		get
		{
			return GetValue(() => BusinessFrozenAmount);
		}
		set
		{
			SetValue(() => BusinessFrozenAmount, value);
		}
	}

	public int RealUnfrozenAmount
	{
		get
		{
			return GetValue(() => RealUnfrozenAmount);
		}
		set
		{
			SetValue(() => RealUnfrozenAmount, value);
		}
	}

	public int UncomeAmount
	{
		get
		{
			return GetValue(() => UncomeAmount);
		}
		set
		{
			SetValue(() => UncomeAmount, value);
		}
	}

	public double HoldIncomeFloat
	{
		get
		{
			return GetValue(() => HoldIncomeFloat);
		}
		set
		{
			SetValue(() => HoldIncomeFloat, value);
		}
	}

	public double FoptBalance
	{
		get
		{
			return GetValue(() => FoptBalance);
		}
		set
		{
			SetValue(() => FoptBalance, value);
		}
	}

	public double OptTotalMargin
	{
		get
		{
			return GetValue(() => OptTotalMargin);
		}
		set
		{
			SetValue(() => OptTotalMargin, value);
		}
	}

	public int EntrustDropAmount
	{
		get
		{
			return GetValue(() => EntrustDropAmount);
		}
		set
		{
			SetValue(() => EntrustDropAmount, value);
		}
	}

	public int RealOpenAmount
	{
		get
		{
			return GetValue(() => RealOpenAmount);
		}
		set
		{
			SetValue(() => RealOpenAmount, value);
		}
	}

	public int EntrustOpenAmount
	{
		get
		{
			return GetValue(() => EntrustOpenAmount);
		}
		set
		{
			SetValue(() => EntrustOpenAmount, value);
		}
	}

	public int DropAmount
	{
		get
		{
			return GetValue(() => DropAmount);
		}
		set
		{
			SetValue(() => DropAmount, value);
		}
	}

	public double DropBalance
	{
		get
		{
			return GetValue(() => DropBalance);
		}
		set
		{
			SetValue(() => DropBalance, value);
		}
	}

	public int OpenAmount
	{
		get
		{
			return GetValue(() => OpenAmount);
		}
		set
		{
			SetValue(() => OpenAmount, value);
		}
	}

	public int RealDropAmount
	{
		get
		{
			return GetValue(() => RealDropAmount);
		}
		set
		{
			SetValue(() => RealDropAmount, value);
		}
	}

	public double RealDropBalance
	{
		get
		{
			return GetValue(() => RealDropBalance);
		}
		set
		{
			SetValue(() => RealDropBalance, value);
		}
	}

	public double RealOpenBalance
	{
		get
		{
			return GetValue(() => RealOpenBalance);
		}
		set
		{
			SetValue(() => RealOpenBalance, value);
		}
	}

	public double LastPrice
	{
		get
		{
			return GetValue(() => LastPrice);
		}
		set
		{
			SetValue(() => LastPrice, value);
		}
	}

	/// <summary>
	/// AmountPerHand is an int set from outside, and no property here multiplies by it. A product
	/// such as 3 times an AmountPerHand of 100, giving 300, has to be worked out by the caller.
	/// </summary>
	public int AmountPerHand
	{
		get
		{
			return GetValue(() => AmountPerHand);
		}
		set
		{
			SetValue(() => AmountPerHand, value);
		}
	}

	public double AvgPrice
	{
		get
		{
			return GetValue(() => AvgPrice);
		}
		set
		{
			SetValue(() => AvgPrice, value);
		}
	}

	public double BuyCostBalance
	{
		get
		{
			return GetValue(() => BuyCostBalance);
		}
		set
		{
			SetValue(() => BuyCostBalance, value);
		}
	}

	public int ExecutableOption
	{
		get
		{
			return GetValue(() => ExecutableOption);
		}
		set
		{
			SetValue(() => ExecutableOption, value);
		}
	}

	public int LockablePosition
	{
		get
		{
			return GetValue(() => LockablePosition);
		}
		set
		{
			SetValue(() => LockablePosition, value);
		}
	}

	public int ExecutableUnderlying
	{
		get
		{
			return GetValue(() => ExecutableUnderlying);
		}
		set
		{
			SetValue(() => ExecutableUnderlying, value);
		}
	}

	public int LockedPosition
	{
		get
		{
			return GetValue(() => LockedPosition);
		}
		set
		{
			SetValue(() => LockedPosition, value);
		}
	}

	public int UsableLockedPosition
	{
		get
		{
			return GetValue(() => UsableLockedPosition);
		}
		set
		{
			SetValue(() => UsableLockedPosition, value);
		}
	}

	/// <summary>
	/// Every property from here to the end is field-backed again and pairs with a field declared at
	/// the top. A new property in this style needs both a field and a property, not a SetValue
	/// call.
	/// </summary>
	public string ExchangeTypeTrans
	{
		get
		{
			return exchangeTypeTrans;
		}
		set
		{
			exchangeTypeTrans = value;
		}
	}

	public string HoldTypeTrans
	{
		get
		{
			return holdTypeTrans;
		}
		set
		{
			holdTypeTrans = value;
		}
	}

	public string HedgeType
	{
		get
		{
			return hedgeType;
		}
		set
		{
			hedgeType = value;
		}
	}

	public char AssetProp
	{
		get
		{
			return assetProp;
		}
		set
		{
			assetProp = value;
		}
	}

	public string StockAccount
	{
		get
		{
			return stockAccount;
		}
		set
		{
			stockAccount = value;
		}
	}

	public double OptBln
	{
		get
		{
			return optBln;
		}
		set
		{
			optBln = value;
		}
	}

	/// <summary>
	/// The OptTrd and OptClr properties are separate ints; setting one never changes another, and
	/// no relation among them is kept here.
	/// </summary>
	public int OptTrdFrz
	{
		get
		{
			return optTrdFrz;
		}
		set
		{
			optTrdFrz = value;
		}
	}

	public int OptTrdUfz
	{
		get
		{
			return optTrdUfz;
		}
		set
		{
			optTrdUfz = value;
		}
	}

	public int OptTrdOtd
	{
		get
		{
			return optTrdOtd;
		}
		set
		{
			optTrdOtd = value;
		}
	}

	public int OptTrdBln
	{
		get
		{
			return optTrdBln;
		}
		set
		{
			optTrdBln = value;
		}
	}

	public int OptClrFrz
	{
		get
		{
			return optClrFrz;
		}
		set
		{
			optClrFrz = value;
		}
	}

	public int OptClrOtd
	{
		get
		{
			return optClrOtd;
		}
		set
		{
			optClrOtd = value;
		}
	}

	public int OptClrUfz
	{
		get
		{
			return optClrUfz;
		}
		set
		{
			optClrUfz = value;
		}
	}

	public double OptBcost
	{
		get
		{
			return optBcost;
		}
		set
		{
			optBcost = value;
		}
	}

	public double OptPlamt
	{
		get
		{
			return optPlamt;
		}
		set
		{
			optPlamt = value;
		}
	}

	public double OptPlamtRlt
	{
		get
		{
			return optPlamtRlt;
		}
		set
		{
			optPlamtRlt = value;
		}
	}

	public double OptPremium
	{
		get
		{
			return optPremium;
		}
		set
		{
			optPremium = value;
		}
	}

	public int OptCvdAsset
	{
		get
		{
			return optCvdAsset;
		}
		set
		{
			optCvdAsset = value;
		}
	}

	public double OptClsProfit
	{
		get
		{
			return optClsProfit;
		}
		set
		{
			optClsProfit = value;
		}
	}

	/// <summary>
	/// SumClsProfit is not computed from OptClsProfit or CloseProfit. Each is stored on its own, so
	/// they agree only if the caller sets them consistently.
	/// </summary>
	public double SumClsProfit
	{
		get
		{
			return sumClsProfit;
		}
		set
		{
			sumClsProfit = value;
		}
	}

	public double OptFloatProfit
	{
		get
		{
			return optFloatProfit;
		}
		set
		{
			optFloatProfit = value;
		}
	}

	public int OptClsUnmatched
	{
		get
		{
			return optClsUnmatched;
		}
		set
		{
			optClsUnmatched = value;
		}
	}

	public int OptDailyOpenRlt
	{
		get
		{
			return optDailyOpenRlt;
		}
		set
		{
			optDailyOpenRlt = value;
		}
	}

	public int CombedQty
	{
		get
		{
			return combedQty;
		}
		set
		{
			combedQty = value;
		}
	}

	public double ExerciseAvl
	{
		get
		{
			return exerciseAvl;
		}
		set
		{
			exerciseAvl = value;
		}
	}

	/// <summary>
	/// ProfigCost and ProfitPrice are separate doubles with no link in code, so a value set on one
	/// is not mirrored to the other.
	/// </summary>
	public double ProfigCost
	{
		get
		{
			return profigCost;
		}
		set
		{
			profigCost = value;
		}
	}

	public double ProfitPrice
	{
		get
		{
			return profitPrice;
		}
		set
		{
			profitPrice = value;
		}
	}

	/// <summary>
	/// ExeBeginDate and ExeEndDate map straight onto their fields, so a caller may set the end
	/// before the begin, or leave either at 0, without any error here.
	/// </summary>
	public int ExeBeginDate
	{
		get
		{
			return exeBeginDate;
		}
		set
		{
			exeBeginDate = value;
		}
	}

	public int ExeEndDate
	{
		get
		{
			return exeEndDate;
		}
		set
		{
			exeEndDate = value;
		}
	}

	public string StockType
	{
		get
		{
			return stockType;
		}
		set
		{
			stockType = value;
		}
	}

	public int ImpawnAmount
	{
		get
		{
			return impawnAmount;
		}
		set
		{
			impawnAmount = value;
		}
	}

	public double BuyCost
	{
		get
		{
			return buyCost;
		}
		set
		{
			buyCost = value;
		}
	}

	public int BlockRealQuota
	{
		get
		{
			return blockRealQuota;
		}
		set
		{
			blockRealQuota = value;
		}
	}

	public string ParentContractId
	{
		get
		{
			return parentContractId;
		}
		set
		{
			parentContractId = value;
		}
	}

	/// <summary>
	/// MoneyType is a free string stored as given, with no check against a set of allowed values;
	/// an empty string and null are both kept unchanged.
	/// </summary>
	public string MoneyType
	{
		get
		{
			return moneyType;
		}
		set
		{
			moneyType = value;
		}
	}
}
