using Newtonsoft.Json;
using System;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 委托最大数量查询响应
	/// </summary>
	public class OptionQryEnAmountResponse : Response
	{
		/// <summary>
		/// 开仓最大委托数量
		/// </summary>
		public Int32 EnableAmount { get; set; }

		/// <summary>
		/// 备兑开仓最大委托数量
		/// </summary>
		public Int32 MaxEntrustAmount { get; set; }

		/// <summary>
		/// 合约最新手续费费率详细提示
		/// </summary>
		public String NoticeInfo { get; set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		public OptionQryEnAmountResponse()
		{ }
	}
}
