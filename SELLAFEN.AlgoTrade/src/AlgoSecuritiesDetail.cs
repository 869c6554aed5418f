/*
 * Holds one basket row: stock code, name, market, target amount, held amount and a status, each
 * kept by the base class under its property expression. Clone gives a partial copy.
 */
using System.Runtime.CompilerServices;
using SELLAFEN.Common;
using TORREBEX.WPF.Core;

namespace SELLAFEN.AlgoTrade
{
	/// <summary>
	/// Per-stock input row for an algorithm. Its properties are stored through ViewModelBase, which
	/// raises change notifications.
	/// </summary>
	public class AlgoSecuritiesDetail : ViewModelBase, System.ICloneable
	{
		/// <summary>
		/// The POV monitor keys MonitorItems by this code, so two rows with the same code make
		/// Dictionary.Add throw during Init, which logs the error.
		/// </summary>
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

		/// <summary>
		/// Copied into the monitor item's StockMarket and paired with StockCode for every quote
		/// snapshot lookup.
		/// </summary>
		public string MarketCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => MarketCode);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => MarketCode, value);
			}
		}

		/// <summary>
		/// InitMonitorItems copies this into both TargetAmount and RemainAmount, so it caps the
		/// total the POV algorithm orders for this stock.
		/// </summary>
		public int AimAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => AimAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => AimAmount, value);
			}
		}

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

		public SecurityStatusEnum status
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<SecurityStatusEnum>(() => status);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => status, value);
			}
		}

		/// <summary>
		/// Copies the code, name, market and target amount only. HoldAmount and status keep their
		/// defaults in the copy.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Clone()
		{
			AlgoSecuritiesDetail algoSecuritiesDetail = new AlgoSecuritiesDetail();
			algoSecuritiesDetail.StockCode = StockCode;
			algoSecuritiesDetail.StockName = StockName;
			algoSecuritiesDetail.MarketCode = MarketCode;
			algoSecuritiesDetail.AimAmount = AimAmount;
			return algoSecuritiesDetail;
		}
	}
}
