/*
 * Represents one strike row pairing two CMOptionCode legs, COptionCode and POptionCode, with the
 * strike, multiplier, remaining days, maturity time and underlying they share. The constructor
 * creates both legs, so code such as CMOptionExpiration.UpdateTcodesInfo can call into them
 * without null checks unless a caller replaces them with null. CompareTo orders rows by
 * StrikePrice alone, matching the strike sort that CMOptionExpiration applies.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace SELLAFEN.CalculateManager
{
	public class CMOptionTCodeInfo : IComparable<CMOptionTCodeInfo>
	{
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CMOptionCode _cOptionCode;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CMOptionCode _pOptionCode;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _underlyingCode;

		/// <summary>
		/// The Underlying object and the UnderlyingCode string are set independently, and nothing
		/// here keeps them matching.
		/// </summary>
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CMUnderlyingCode _underlying;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _strikePrice;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _multiplier;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _calendarDaysRemaining;

		/// <summary>
		/// A double set separately from the int CalendarDaysRemaining; nothing here derives one
		/// from the other.
		/// </summary>
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _calendarMaturityTime;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _covType;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _levelMonth;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CMOptionTCodeInfo()
		{
			COptionCode = new CMOptionCode();
			POptionCode = new CMOptionCode();
			// CovType starts at 0, the same value an unset int field would hold.
			CovType = 0;
		}

		public CMOptionCode COptionCode
		{
			[CompilerGenerated]
			get
			{
				return _cOptionCode;
			}
			[CompilerGenerated]
			set
			{
				_cOptionCode = value;
			}
		}

		public CMOptionCode POptionCode
		{
			[CompilerGenerated]
			get
			{
				return _pOptionCode;
			}
			[CompilerGenerated]
			set
			{
				_pOptionCode = value;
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

		public CMUnderlyingCode Underlying
		{
			[CompilerGenerated]
			get
			{
				return _underlying;
			}
			[CompilerGenerated]
			set
			{
				_underlying = value;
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

		public double CalendarMaturityTime
		{
			[CompilerGenerated]
			get
			{
				return _calendarMaturityTime;
			}
			[CompilerGenerated]
			set
			{
				_calendarMaturityTime = value;
			}
		}

		public int CovType
		{
			[CompilerGenerated]
			get
			{
				return _covType;
			}
			[CompilerGenerated]
			set
			{
				_covType = value;
			}
		}

		public int LevelMonth
		{
			[CompilerGenerated]
			get
			{
				return _levelMonth;
			}
			[CompilerGenerated]
			set
			{
				_levelMonth = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(CMOptionTCodeInfo other)
		{
			// A null other compares as smaller, so a non-null row sorts after null entries.
			if (other == null)
			{
				return 1;
			}
			// Uses double.CompareTo: 2.5 against 3.0 gives a negative result, equal strikes give
			// 0, and a NaN strike sorts before every number.
			return StrikePrice.CompareTo(other.StrikePrice);
		}
	}
}
