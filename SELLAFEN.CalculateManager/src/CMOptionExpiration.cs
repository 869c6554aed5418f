/*
 * Keeps one expiry's strike rows and refreshes their implied volatilities and Greeks together.
 * UpdateTcodesInfo sorts OptionTCodes by strike and runs UpdateFirstIV on both legs of every row
 * twice. It then merges the two legs' MidIV into one shared TheoreticalIV, calls UpdateTCodesGeeks
 * and clears NeedCalc. NeedPublish and SubscriberList are only held here, and within this class
 * only NeedCalc is changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using QUABERIX.Core;

namespace SELLAFEN.CalculateManager
{
	public class CMOptionExpiration
	{
		protected static object _expirationLock;

		protected double _daysOfYear;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _underlyingCode;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _calendarDaysRemaining;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _calendarMaturityTime;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<CMOptionTCodeInfo> _optionTCodes;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CMOptionTCodeInfo _atmOptionTCode;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _needCalc;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _needPublish;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<string> _subscriberList;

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

		public List<CMOptionTCodeInfo> OptionTCodes
		{
			[CompilerGenerated]
			get
			{
				return _optionTCodes;
			}
			[CompilerGenerated]
			set
			{
				_optionTCodes = value;
			}
		}

		public CMOptionTCodeInfo ATMOptionTCode
		{
			[CompilerGenerated]
			get
			{
				return _atmOptionTCode;
			}
			[CompilerGenerated]
			set
			{
				_atmOptionTCode = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTcodesInfo()
        {
            // OrderBy builds a new list that replaces the property, so a reference to the old list
            // keeps the old order. The sort is stable, so rows with equal strikes keep their
            // relative order, and a null OptionTCodes throws ArgumentNullException.
            OptionTCodes = (from p in OptionTCodes
                            orderby p.StrikePrice
                            select p).ToList();
            foreach (CMOptionTCodeInfo optionTCode in OptionTCodes)
            {
                // A new lock object per row, shared only by that row's two legs, so it does not
                // serialize work across rows or across calls.
                object objLock = new object();
                optionTCode.COptionCode.UpdateFirstIV(objLock, this);
                optionTCode.POptionCode.UpdateFirstIV(objLock, this);
            }

            // This second pass repeats UpdateFirstIV after every row has had its first update and
            // then reads MidIV, treating NaN as a missing value.
            foreach (CMOptionTCodeInfo optionTCode in OptionTCodes)
            {
                object objLock = new object();
                optionTCode.COptionCode.UpdateFirstIV(objLock, this);
                optionTCode.POptionCode.UpdateFirstIV(objLock, this);
                if (double.IsNaN(optionTCode.POptionCode.MidIV) && double.IsNaN(optionTCode.COptionCode.MidIV))
                {
                    // With both MidIV values NaN, the row's TheoreticalIV keeps whatever it held
                    // before.
                    continue;
                }

                if (!double.IsNaN(optionTCode.POptionCode.MidIV) && double.IsNaN(optionTCode.COptionCode.MidIV))
                {
                    optionTCode.POptionCode.TheoreticalIV = (optionTCode.COptionCode.TheoreticalIV = optionTCode.POptionCode.MidIV);
                }
                else if (double.IsNaN(optionTCode.POptionCode.MidIV) && !double.IsNaN(optionTCode.COptionCode.MidIV))
                {
                    optionTCode.POptionCode.TheoreticalIV = (optionTCode.COptionCode.TheoreticalIV = optionTCode.COptionCode.MidIV);
                }
                else
                {
                    // When both are present, the average is used: MidIV 0.20 and 0.24 give 0.22 on
                    // both legs. When only one is present, that value is copied to both legs as
                    // above.
                    optionTCode.POptionCode.TheoreticalIV = (optionTCode.COptionCode.TheoreticalIV = (optionTCode.POptionCode.MidIV + optionTCode.COptionCode.MidIV) / 2.0);
                }
            }

            // Greeks run only after every row's TheoreticalIV has been set, and an exception
            // anywhere earlier leaves NeedCalc true.
            UpdateTCodesGeeks();
            NeedCalc = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTCodesGeeks()
		{
			foreach (CMOptionTCodeInfo optionTCode in OptionTCodes)
			{
				optionTCode.COptionCode.UpdateGeeks();
				optionTCode.POptionCode.UpdateGeeks();
			}
		}

		public bool NeedCalc
		{
			[CompilerGenerated]
			get
			{
				return _needCalc;
			}
			[CompilerGenerated]
			set
			{
				_needCalc = value;
			}
		}

		public bool NeedPublish
		{
			[CompilerGenerated]
			get
			{
				return _needPublish;
			}
			[CompilerGenerated]
			set
			{
				_needPublish = value;
			}
		}

		public List<string> SubscriberList
		{
			[CompilerGenerated]
			get
			{
				return _subscriberList;
			}
			[CompilerGenerated]
			set
			{
				_subscriberList = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public CMOptionExpiration()
        {
            // _daysOfYear is set to 365.0 per instance and is protected, so derived classes can
            // read or replace it.
            _daysOfYear = 365.0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CMOptionExpiration()
        {
            _expirationLock = new object();
        }
    }
}
