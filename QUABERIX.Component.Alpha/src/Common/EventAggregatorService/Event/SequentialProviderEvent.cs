namespace QUABERIX.Component.Alpha.Common.EventAggregatorService.Event
{
    /// <summary>
    /// A provider event whose publishes are delivered one after another, never overlapping.
    /// </summary>
    public class SequentialProviderEvent<TMessage> : ProviderEvent<TMessage>
    {
        private readonly object _sync = new object();

        public override void Publish(TMessage payload)
        {
            lock (_sync)
            {
                base.Publish(payload);
            }
        }
    }
}
