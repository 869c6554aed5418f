using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 【1业务消息】【查询期权持仓】返回Json内容
    /// </summary>
    public class QuantizationTradeOptionPositionInfos
    {

        /// <summary>
        /// 期权持仓列表
        /// </summary>
        public List<QuantizationTradeOptionPositionInfo> position;
    }
}
