/*
 * Holds the parameters of a query request as settable properties; a caller builds it with an
 * IUser, which goes straight to the Request base constructor, then fills in the values it needs.
 */
namespace Bribebex.TradeApi;

public class RefEntrustQryRequest : Request
{
	private int _actionIn;

	private char _queryType;

	private string _exchangeType;

	private string _positionStr;

	private int _requestNum;

	private string _stockCode;

	public int ActionIn
	{
		get
		{
			return _actionIn;
		}
		set
		{
			_actionIn = value;
		}
	}

	public char QueryType
	{
		get
		{
			return _queryType;
		}
		set
		{
			_queryType = value;
		}
	}

	public string ExchangeType
	{
		get
		{
			return _exchangeType;
		}
		set
		{
			_exchangeType = value;
		}
	}

	public string PositionStr
	{
		get
		{
			return _positionStr;
		}
		set
		{
			_positionStr = value;
		}
	}

	public int RequestNum
	{
		get
		{
			return _requestNum;
		}
		set
		{
			_requestNum = value;
		}
	}

	public string StockCode
	{
		get
		{
			return _stockCode;
		}
		set
		{
			_stockCode = value;
		}
	}

	/// <summary>
	/// Nothing is set here, so until a caller assigns them, unset ints read 0, chars read '\0' and
	/// strings read null.
	/// </summary>
	public RefEntrustQryRequest(IUser user)
		: base(user)
	{
	}
	public string BrokerNo { get; set; }
	public string DateEnd { get; set; }
	public string DateStart { get; set; }
	public string StockAccount { get; set; }
}
