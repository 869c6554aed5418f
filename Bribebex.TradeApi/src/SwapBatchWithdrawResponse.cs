/*
 * Carries the result of a batch swap withdrawal: how many items succeeded and failed, plus a list
 * of per-item withdrawal responses.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
	public class SwapBatchWithdrawResponse : Response
	{
        /// <summary>
        /// 构造函数
        /// </summary>
        public SwapBatchWithdrawResponse()
        {
            // Responses starts as an empty list so callers can enumerate it without a null check,
            // though its public setter can still replace it.
            Responses = new List<SwapSecuWithdrawResponse>();
        }

        /// <summary>
        /// 成功数量
        /// </summary>
        public int SuccessNum { get; set; }
        /// <summary>
        /// 失败数量
        /// </summary>
        public int FailNum { get; set; }

        /// <summary>
        /// 批量响应
        /// </summary>
        public IList<SwapSecuWithdrawResponse> Responses { get; set; } 
	}
}
