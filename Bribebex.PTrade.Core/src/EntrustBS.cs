/*
 * Order direction, with Buy as 0 and Sell as 1.
 */
namespace Bribebex.PTrade.Core
{
    public enum EntrustBS
    {
        Buy = 0,
        Sell = 1
    }
}
