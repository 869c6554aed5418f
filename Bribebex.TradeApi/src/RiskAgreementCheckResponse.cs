namespace Bribebex.TradeApi
{
	/// <summary>
	/// 查询是否需要签约或续签
	/// </summary>
	public class RiskAgreementCheckResponse : Response
	{
		/// <summary>
        ///是否需要签字，1需要签字，0不需要签字
        /// </summary>
		public char NeedRegisteFlag { get; set; }

		/// <summary>
        ///备注
        /// </summary>
		public string Remark { get; set; }
	}
}
