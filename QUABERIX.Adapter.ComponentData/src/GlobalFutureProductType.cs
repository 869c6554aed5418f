/*
 * Lists six overseas futures exchanges, valued zero to five in declaration order.
 */
namespace QUABERIX.Adapter.ComponentData
{
    public enum GlobalFutureProductType
    {
        LME,
        COMEX,
        NYMEX,
        CME,
        CBOT,
        ICE,
    }
}
