/*
 * Response shapes for strategy providers: a data list of entries, each an id and a name, both kept
 * as strings.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 策略供应商类
    /// </summary>
    public class QuantizationStrategyProvidersInfo
    {
        /// <summary>
        /// 策略列表
        /// </summary>
        public List<StrategyProvidersInfo> data { get; set; }
    }

    /// <summary>
    /// JsonProperty binds strategy_provider_id and strategy_provider_name from JSON to the
    /// camelCase properties below.
    /// </summary>
    public class StrategyProvidersInfo
    {
        /// <summary>
        /// 策略供应商ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("strategy_provider_id")]
        public string strategyProviderId { get; set; }

        /// <summary>
        /// 策略供应商名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("strategy_provider_name")]
        public string strategyProviderName { get; set; }
    }
}
