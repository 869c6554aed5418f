/*
 * A plain data holder for a stock: its code, market code, market name and exchange type, all
 * stored as strings.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.WPF.Controls.Models;

public class StockInfo
{
	/// <summary>
	/// Each property reads and writes its backing field directly, with no validation and no change
	/// notification. Every field starts as null.
	/// </summary>
	private string stockCode;

	private string marketCode;

	private string marketName;

	private string exchangeType;

	public string StockCode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return stockCode;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			stockCode = value;
		}
	}

	public string MarketCode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return marketCode;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			marketCode = value;
		}
	}

	public string MarketName
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return marketName;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			marketName = value;
		}
	}

	public string ExchangeType
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return exchangeType;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			exchangeType = value;
		}
	}
}
