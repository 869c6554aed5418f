namespace QUABERIX.Component.Alpha.Common.EventAggregatorService
{
    /// <summary>
    /// Identifies one subscription to an event.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
