namespace Bribebex.PTrade.Core
{
    public abstract partial class Plugin
    {
        /// <summary>
        /// The screen's id (074's bond-bid screen sets it).
        /// </summary>
        public string Id { get; set; }
    }
}
