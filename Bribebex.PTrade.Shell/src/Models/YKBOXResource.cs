namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// Captions of the shell's message boxes.
    /// </summary>
    internal static class YKBOXResource
    {
        public const string System = "系统";
    }
}
