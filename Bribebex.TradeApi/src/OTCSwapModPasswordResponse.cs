using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC换汇修改密码
    /// </summary>
	public class OTCSwapModPasswordResponse : IResponse
	{
		/// <summary>
		/// 错误代码
		/// </summary>
		public string ErrorNo { get; set; }
		/// <summary>
		/// 错误信息
		/// </summary>
		public string ErrorInfo { get; set; }
	}
}
