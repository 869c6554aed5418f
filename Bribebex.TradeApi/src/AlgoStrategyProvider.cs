/*
 * Plain settable record pairing a strategy provider's integer id with its name.
 */
namespace Bribebex.TradeApi
{
    public class AlgoStrategyProvider
    {
        
            public int StrategyProviderId { get; set; }

            public string StrategyProviderName { get; set; }
    }
}
