using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 【1业务消息】【查询期货多空持仓】返回Json内容
    /// </summary>
    public class QuantizationTradeFuturePositionInfos
    {

        /// <summary>
        /// 期货持仓列表
        /// </summary>
        public List<QuantizationTradeFuturePositionInfo> position;

        /// <summary>
        /// 权益余额(资产总金额)
        /// </summary>
        public decimal? equity_balance { get; set; }

        /// <summary>
        /// 可用金额
        /// </summary>
        public decimal? enable_balance { get; set; }
    }
}
