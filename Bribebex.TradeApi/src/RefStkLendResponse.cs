namespace Bribebex.TradeApi
{
	/// <summary>
	/// 申报(字段:逆回购申报)
	/// </summary>
	public class RefStkLendResponse : EntrustResponse
	{
		/// <summary>
        ///委托编号
        /// </summary>
		public string RealReportNo { get; set; }

		/// <summary>
        ///基准利率
        /// </summary>
		public double RefbaseRate { get; set; }
		public string RetMessage { get; set; }
	}
}
