/*
 * Update kinds with implicit values 0 to 4, StrategyModelUpdate through Refresh.
 */
namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum EventAggregateUpdateType
    {
        StrategyModelUpdate,
        StockPoolUpdate,
        FactorsUpdate,
        SceneUpdate,
        Refresh
    }
}
