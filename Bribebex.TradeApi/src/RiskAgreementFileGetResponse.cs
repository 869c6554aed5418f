namespace Bribebex.TradeApi
{
	/// <summary>
	/// 获取签约协议
	/// </summary>
	public class RiskAgreementFileGetResponse : Response
	{
		/// <summary>
        ///项目编号
        /// </summary>
		public string ProId { get; set; }

		/// <summary>
        ///类型编号
        /// </summary>
		public string TypeId { get; set; }

		/// <summary>
        ///类型名称
        /// </summary>
		public string TypeName { get; set; }

		/// <summary>
        ///附件编号
        /// </summary>
		public string AttId { get; set; }

		/// <summary>
        ///文件地址(愿意brief的url)
        /// </summary>
		public string RiskSignUrl { get; set; }

		/// <summary>
        ///附件大小
        /// </summary>
		public string AttSize { get; set; }

		/// <summary>
        ///附件标题
        /// </summary>
		public string AttTit { get; set; }

		/// <summary>
        ///版本号
        /// </summary>
		public string Version { get; set; }

		/// <summary>
        ///协议摘要名称
        /// </summary>
		public string ExpTit { get; set; }

		/// <summary>
        ///协议摘要内容
        /// </summary>
		public string ExpContent { get; set; }

		/// <summary>
        ///类型b：base64签字 0不需要签章
        /// </summary>
		public string SignType { get; set; }
	}
}
