/*
 * Holds the inputs for a withdraw request, passing the user to the Request base and storing each
 * value as assigned.
 */
namespace Bribebex.TradeApi;

public class RefLendWithdrawRequest : Request
{
	private string _entrustNo;

	private string _exchangeType;

	public string EntrustNo
	{
		get
		{
			return _entrustNo;
		}
		set
		{
			_entrustNo = value;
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

	public RefLendWithdrawRequest(IUser user)
		: base(user)
	{
	}
	public string BrokerNo { get; set; }
	public string CreditId { get; set; }
	/// <summary>
	/// The array reference itself is stored, so later changes to the caller's array show through.
	/// </summary>
	public byte[] RefWithdrawObj { get; set; }
	public string StockAccount { get; set; }
}
