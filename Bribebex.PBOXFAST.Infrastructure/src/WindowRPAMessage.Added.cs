namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Members that 019's auto-import basket screen (pieces of other versions) reads and 001 does
    /// not hold.
    /// </summary>
    public partial class WindowRPAMessage
    {
        /// <summary>The screen a window message is for (the screen compares its own type name).</summary>
        public string Key { get; set; }
    }
}
