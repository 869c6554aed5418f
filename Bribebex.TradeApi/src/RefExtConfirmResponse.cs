namespace Bribebex.TradeApi
{
	/// <summary>
	/// 展期确认(字段:逆回购展期确认)
	/// </summary>
	public class RefExtConfirmResponse : EntrustResponse
	{
	}
}
