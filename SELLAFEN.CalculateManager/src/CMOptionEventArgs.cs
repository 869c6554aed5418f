/*
 * Carries an event payload for subscribers: a string key plus a list of aggregation calculation
 * responses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace SELLAFEN.CalculateManager
{
	public class CMOptionEventArgs : EventArgs
	{
		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _key;

		[CompilerGenerated]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<CMOptionAggregationCalcResponse> _optionCalcRes;

		public string key
		{
			[CompilerGenerated]
			get
			{
				return _key;
			}
			[CompilerGenerated]
			set
			{
				_key = value;
			}
		}

		public List<CMOptionAggregationCalcResponse> OptionCalcRes
		{
			[CompilerGenerated]
			get
			{
				return _optionCalcRes;
			}
			[CompilerGenerated]
			set
			{
				_optionCalcRes = value;
			}
		}

		/// <summary>
		/// Starts key as an empty string and the list as empty, so handlers can compare and iterate
		/// without null checks unless someone later assigns null.
		/// </summary>
		public CMOptionEventArgs()
		{
			key = "";
			OptionCalcRes = new List<CMOptionAggregationCalcResponse>();
		}
	}
}
