/*
 * Holds the fixed terms of one option contract as plain settable properties. These cover
 * identifiers for the option and its underlying with their markets, sizing and pricing inputs such
 * as multiplier, strike, rate, implied dividend and price tick, remaining calendar days, and the
 * type and style enums. There are no methods or checks, so values are stored exactly as assigned
 * and every field keeps its language default until set.
 */
namespace SELLAFEN.CalculateManager
{
	using System.Runtime.CompilerServices;
	using System.Diagnostics;

	public class CMOptionContractInfo
	{
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _optionCode;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _underlyingCode;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _optionMarketCode;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _underlyingMarketCode;

		/// <summary>
		/// Stored as an int, and no setter here rejects zero or negative values, so any caller that
		/// scales by it must handle those cases itself.
		/// </summary>
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _multiplier;

		/// <summary>
		/// Double fields start at 0.0, so an unset rate, strike, dividend or tick cannot be told
		/// apart from an explicit zero.
		/// </summary>
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _riskFreeRate;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _strikePrice;

		/// <summary>
		/// Whole calendar days as an int, unlike the double maturity times kept by
		/// CMOptionTCodeInfo and CMOptionExpiration; nothing here converts between the two.
		/// </summary>
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _calendarDaysRemaining;

		/// <summary>
		/// Enum fields start at the enum value 0 when the object is created, so an unset Type or
		/// Style reads as that value rather than as missing.
		/// </summary>
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private OptionType _type;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private OptionStyle _style;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _impliedDividend;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _priceTick;

		public string OptionCode
		{
			[CompilerGenerated]
			get
			{
				return _optionCode;
			}
			[CompilerGenerated]
			set
			{
				_optionCode = value;
			}
		}

		public string UnderlyingCode
		{
			[CompilerGenerated]
			get
			{
				return _underlyingCode;
			}
			[CompilerGenerated]
			set
			{
				_underlyingCode = value;
			}
		}

		public string OptionMarketCode
		{
			[CompilerGenerated]
			get
			{
				return _optionMarketCode;
			}
			[CompilerGenerated]
			set
			{
				_optionMarketCode = value;
			}
		}

		public string UnderlyingMarketCode
		{
			[CompilerGenerated]
			get
			{
				return _underlyingMarketCode;
			}
			[CompilerGenerated]
			set
			{
				_underlyingMarketCode = value;
			}
		}

		public int Multiplier
		{
			[CompilerGenerated]
			get
			{
				return _multiplier;
			}
			[CompilerGenerated]
			set
			{
				_multiplier = value;
			}
		}

		public double RiskFreeRate
		{
			[CompilerGenerated]
			get
			{
				return _riskFreeRate;
			}
			[CompilerGenerated]
			set
			{
				_riskFreeRate = value;
			}
		}

		public double StrikePrice
		{
			[CompilerGenerated]
			get
			{
				return _strikePrice;
			}
			[CompilerGenerated]
			set
			{
				_strikePrice = value;
			}
		}

		public int CalendarDaysRemaining
		{
			[CompilerGenerated]
			get
			{
				return _calendarDaysRemaining;
			}
			[CompilerGenerated]
			set
			{
				_calendarDaysRemaining = value;
			}
		}

		public OptionType Type
		{
			[CompilerGenerated]
			get
			{
				return _type;
			}
			[CompilerGenerated]
			set
			{
				_type = value;
			}
		}

		public OptionStyle Style
		{
			[CompilerGenerated]
			get
			{
				return _style;
			}
			[CompilerGenerated]
			set
			{
				_style = value;
			}
		}

		public double ImpliedDividend
		{
			[CompilerGenerated]
			get
			{
				return _impliedDividend;
			}
			[CompilerGenerated]
			set
			{
				_impliedDividend = value;
			}
		}

		public double PriceTick
		{
			[CompilerGenerated]
			get
			{
				return _priceTick;
			}
			[CompilerGenerated]
			set
			{
				_priceTick = value;
			}
		}
	}
}
