using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC互转转账签到
    /// </summary>
	public class OTCSwapTurnToDealSignResponse : IResponse
	{
		/// <summary>
		/// 0LOCAL_DATE 日期
		/// </summary>
		public int InitDate { get; set; }
		/// <summary>
		/// 0SERIAL_NO 编号
		/// </summary>
		public int SerialNo { get; set; }
		/// <summary>
		/// 0ALLOT_NO 配售编号
		/// </summary>
		public string AllotNo { get; set; }
		/// <summary>
		/// 0CONFIRM_ARCHIVE_NO 对账归档编号
		/// </summary>
		public string ConfirmArchiveNo { get; set; }
		/// <summary>
		/// 1ERROR_NO 错误号
		/// </summary>
		public int ErrorNo { get; set; }
		/// <summary>
		/// 1ERROR_INFO 错误信息
		/// </summary>
		public string ErrorInfo { get; set; }
	}
}
