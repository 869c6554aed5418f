namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Identifies one subscription to an event, so that it can be removed later.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
