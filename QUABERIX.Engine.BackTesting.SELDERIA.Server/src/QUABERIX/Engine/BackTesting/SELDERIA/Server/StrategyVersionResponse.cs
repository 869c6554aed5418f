/*
 * Extends CommonResponse with the JSON object "strategy_version", which Newtonsoft.Json maps onto
 * a StrategyVersion instance.
 */
using Newtonsoft.Json;
namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class StrategyVersionResponse : CommonResponse
    {
        /// <summary>
        /// 策略版本
        /// </summary>
        [JsonProperty("strategy_version")]
        public StrategyVersion StrategyVersion { get; set; }
    }
}
