/*
 * ExchangeType keeps an explicit backing field while the rest are auto-properties, and both kinds
 * just store what callers assign.
 */
namespace Bribebex.TradeApi;

public class RefLendCompactQryRequest : Request
{
	private string _exchangeType;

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

	public RefLendCompactQryRequest(IUser user)
		: base(user)
	{
	}
	public string DateFlag { get; set; }
	public char QueryDirection { get; set; }
	public char RefcompactStatus { get; set; }
	public string StockCode { get; set; }
}
