/*
 * Carries the values for a confirm request as plain get/set properties over private fields, and
 * hands the user to the Request base constructor.
 */
namespace Bribebex.TradeApi;

public class RefExtConfirmRequest : Request
{
	private string _compactId;

	private string _oppcsfcCompactId;

	/// <summary>
	/// A double, so the rate carries binary floating-point rounding.
	/// </summary>
	private double _refbaseRate;

	private int _refTerm;

	private string _exchangeType;

	private int _entrustAmount;

	/// <summary>
	/// Held as an int rather than a date type, so any date format is left to whatever code fills or
	/// reads it.
	/// </summary>
	private int _openDate;

	public string CompactId
	{
		get
		{
			return _compactId;
		}
		set
		{
			_compactId = value;
		}
	}

	public string OppcsfcCompactId
	{
		get
		{
			return _oppcsfcCompactId;
		}
		set
		{
			_oppcsfcCompactId = value;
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

	public int OpenDate
	{
		get
		{
			return _openDate;
		}
		set
		{
			_openDate = value;
		}
	}

	public RefExtConfirmRequest(IUser user)
		: base(user)
	{
	}
}
