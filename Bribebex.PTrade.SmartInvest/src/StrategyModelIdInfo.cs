/*
 * Pairs a user_id with a model_id that is a string here, not an integer.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class StrategyModelIdInfo
    {
        public string user_id { get; set; }
        public string model_id { get; set; }
    }
}
