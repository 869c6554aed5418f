using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC换汇合约标的代码查询
    /// </summary>
	public class OTCSwapUnderlyCodeQryResponse : IResponse
	{
		/// <summary>
		/// 0O_EXCHANGE_TYPE 交易场所
		/// </summary>
		public char OptExchangeType { get; set; }
		/// <summary>
		/// 0O_UNDERLY_CODE 标的代码
		/// </summary>
		public string OptUnderlyCode { get; set; }
		/// <summary>
		/// 0O_UNDERLY_NAME 标的名称
		/// </summary>
		public string OptUnderlyName { get; set; }
		/// <summary>
		/// 0O_UNDERLY_STATUS 标的状态
		/// </summary>
		public char OptUnderlyStatus { get; set; }
		/// <summary>
		/// 0O_UNDERLY_TYPE 标的类型
		/// </summary>
		public char OptUnderlyType { get; set; }
		/// <summary>
		/// 0O_MULTIPLIER 合约乘数
		/// </summary>
		public int OptMultiplier { get; set; }
		/// <summary>
		/// 0EN_OTC_BUSIN_KIND 换汇业务品种
		/// </summary>
		public string EnOtcBusinKind { get; set; }
		/// <summary>
		/// 0POSITION_STR 定位串
		/// </summary>
		public string PositionStr { get; set; }
	}
}
