/*
 * Gathers the fields for a lending request: eight values with explicit backing fields plus nine
 * auto-properties, all plain storage with no validation, with the user passed to the Request base
 * constructor.
 */
namespace Bribebex.TradeApi;

public class RefStkLendRequest : Request
{
	private string _quoteNo;

	private string _stockAccount;

	private string _exchangeType;

	private string _stockCode;

	/// <summary>
	/// Amounts are ints, so they cannot hold values beyond the int range, and an unset amount stays
	/// 0.
	/// </summary>
	private int _entrustAmount;

	private int _refTerm;

	private string _refbusiCode;

	private double _refbaseRate;

	public string QuoteNo
	{
		get
		{
			return _quoteNo;
		}
		set
		{
			_quoteNo = value;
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

	public int EntrustAmount
	{
		get
		{
			return _entrustAmount;
		}
		set
		{
			_entrustAmount = value;
		}
	}

	public int RefTerm
	{
		get
		{
			return _refTerm;
		}
		set
		{
			_refTerm = value;
		}
	}

	public string RefbusiCode
	{
		get
		{
			return _refbusiCode;
		}
		set
		{
			_refbusiCode = value;
		}
	}

	public double RefbaseRate
	{
		get
		{
			return _refbaseRate;
		}
		set
		{
			_refbaseRate = value;
		}
	}

	public RefStkLendRequest(IUser user)
		: base(user)
	{
	}
	public string BrokerNo { get; set; }
	public int BusinessAmount { get; set; }
	public string CloseType { get; set; }
	public string CreditId { get; set; }
	/// <summary>
	/// The bounds are strings while EntrustPrice is a double, so this class does no numeric
	/// comparison between the bounds and the price.
	/// </summary>
	public string EntrustLbound { get; set; }
	public double EntrustPrice { get; set; }
	public string EntrustUbound { get; set; }
	public string MarketNo { get; set; }
	public string StockBsFlag { get; set; }
}
