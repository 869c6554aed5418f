namespace Bribebex.PTrade.Core
{
    public abstract partial class Plugin
    {
        /// <summary>
        /// The screen's id (074's bond-bid screen sets it).
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The screen's own id, sent as the source of its messages (033's margin position query).
        /// </summary>
        public string GuidId { get; } = System.Guid.NewGuid().ToString();
    }
}
