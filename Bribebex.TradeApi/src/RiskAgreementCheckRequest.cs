/*
 * Holds the stock and entrust details for a risk agreement check, each stored as given behind a
 * private field, and sends the user to the Request base.
 */
namespace Bribebex.TradeApi;

public class RiskAgreementCheckRequest : Request
{
	private string _exchangeType;

	private string _stockAccount;

	private string _stockCode;

	/// <summary>
	/// EntrustType and EntrustBs are single chars, so each code fits in one character; unset they
	/// read '\0'.
	/// </summary>
	private char _entrustType;

	private char _entrustBs;

	private string _entrustProp;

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

	public string StockAccount
	{
		get
		{
			return _stockAccount;
		}
		set
		{
			_stockAccount = value;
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

	public char EntrustType
	{
		get
		{
			return _entrustType;
		}
		set
		{
			_entrustType = value;
		}
	}

	public char EntrustBs
	{
		get
		{
			return _entrustBs;
		}
		set
		{
			_entrustBs = value;
		}
	}

	public string EntrustProp
	{
		get
		{
			return _entrustProp;
		}
		set
		{
			_entrustProp = value;
		}
	}

	public RiskAgreementCheckRequest(IUser user)
		: base(user)
	{
	}
}
