/*
 * Defines four regional groupings of global markets, valued zero to three in declaration order.
 */
namespace QUABERIX.Adapter.ComponentData
{
    public enum GlobalIndexType
    {
        EuropeMarket,
        AmericanMarket,
        AsiaMarket,
        GreaterChina,
    }
}
