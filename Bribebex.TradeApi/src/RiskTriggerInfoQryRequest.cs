/*
 * A query request with int start and end dates, a position string and a request number, each
 * stored unchanged; the user goes to the Request base.
 */
namespace Bribebex.TradeApi;

public class RiskTriggerInfoQryRequest : Request
{
	/// <summary>
	/// The dates are plain ints that default to 0 when unset.
	/// </summary>
	private int _startDate;

	private int _endDate;

	private string _positionStr;

	private int _requestNum;

	public int StartDate
	{
		get
		{
			return _startDate;
		}
		set
		{
			_startDate = value;
		}
	}

	public int EndDate
	{
		get
		{
			return _endDate;
		}
		set
		{
			_endDate = value;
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

	public RiskTriggerInfoQryRequest(IUser user)
		: base(user)
	{
	}
}
