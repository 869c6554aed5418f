/*
 * Reply that lists strategies. Each strategy_list entry becomes a BRINOLIAStrategyInfo, whose
 * UserVariables setter fills Params when that key is present.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class StrategyListResponse : CommonResponse
    {
        private BRINOLIAStrategyInfo[] data;

        [JsonProperty("strategy_list")]
        public BRINOLIAStrategyInfo[] Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
    }
}
