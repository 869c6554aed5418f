namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Values that 018's day-trade strategy screen reads and no file gives (named in the README).
    /// </summary>
    public static partial class Constant
    {
        /// <summary>Caption of the day-trade strategy screen's message boxes (an opaque token made from its name).</summary>
        public const string TIPS = "{Constant:TIPS}";
    }
}
