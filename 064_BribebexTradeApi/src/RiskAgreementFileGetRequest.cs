namespace Bribebex.TradeApi;

/// <summary>
/// Fetches the risk agreement file for an exchange, account and stock.
/// </summary>
public class RiskAgreementFileGetRequest : Request
{
	private string _exchangeType;

	private string _stockAccount;

	private string _stockCode;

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

	public RiskAgreementFileGetRequest(IUser user)
		: base(user)
	{
	}
}
