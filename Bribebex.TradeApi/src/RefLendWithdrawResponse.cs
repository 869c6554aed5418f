namespace Bribebex.TradeApi
{
	/// <summary>
	/// 撤单(字段:逆回购撤单)
	/// </summary>
	public class RefLendWithdrawResponse : IWithdrawResponse, IResponse
	{
		/// <summary>
        ///委托编号
        /// </summary>
		public string EntrustNo { get; set; }
		public string RetMessage { get; set; }
	}
}
