/*
 * Bundles an exchange type, stock code and stock account for a query; the properties only store
 * and return values, with no checks, and the user goes to the Request base.
 */
namespace Bribebex.TradeApi;

public class RefLendAmountQryRequest : Request
{
	private string _exchangeType;

	private string _stockCode;

	private string _stockAccount;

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

	public RefLendAmountQryRequest(IUser user)
		: base(user)
	{
	}
}
