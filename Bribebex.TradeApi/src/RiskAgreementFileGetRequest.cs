/*
 * Holds the exchange, account and stock that identify a risk agreement file, plus signing and
 * device details; the constructor hands the user to the base Request, and no property checks its
 * value.
 */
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
	public string ContactWay { get; set; }
	public string DeviceID { get; set; }
	/// <summary>
	/// Unset char fields such as this and EntrustType read as '\0'.
	/// </summary>
	public char EntrustBs { get; set; }
	public string EntrustProp { get; set; }
	public char EntrustType { get; set; }
	public string Lseq { get; set; }
	public string SignType { get; set; }
	public string Version { get; set; }
}
