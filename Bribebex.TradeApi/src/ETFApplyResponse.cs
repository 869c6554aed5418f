namespace Bribebex.TradeApi
{
	/// <summary>
	/// ETF申赎响应
	/// </summary>
	public class ETFApplyResponse : EntrustResponse
	{
	}
}
