/*
 * Plain data holder: a user_id string and an array of model id strings.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class StrategyModelInfo
    {
        public string user_id {
            get;
            set;
        }
        public string[] model_id_list {
            get;
            set;
        }
    }
}
