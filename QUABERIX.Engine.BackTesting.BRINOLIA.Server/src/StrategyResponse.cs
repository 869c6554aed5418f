/*
 * Reply that carries a single strategy under the key strategy. It is deserialized into a
 * BRINOLIAStrategyInfo alongside the inherited error fields.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class StrategyResponse : CommonResponse
    {
        private BRINOLIAStrategyInfo strategy;

        [JsonProperty("strategy")]
        public BRINOLIAStrategyInfo Strategy
        {
            get
            {
                return this.strategy;
            }
            set
            {
                this.strategy = value;
            }
        }
    }
}
