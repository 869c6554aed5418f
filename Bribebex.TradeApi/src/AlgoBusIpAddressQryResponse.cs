using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 程序化业务IP地址查询
    /// </summary>
	public class AlgoBusIpAddressQryResponse : IResponse
	{
		/// <summary>
		/// 0FundAccount 用户代码
		/// </summary>
		public string FundAccount { get; set; }
		/// <summary>
		/// 0HomePage 主页
		/// </summary>
		public string HomePage { get; set; }
		/// <summary>
		/// 0SZHomePage 深市备用主页
		/// </summary>
		public string SZHomePage { get; set; }
	}
}
