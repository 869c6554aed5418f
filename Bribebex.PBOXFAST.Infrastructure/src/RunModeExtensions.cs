/*
 * Adds a check on a RunMode value that is true for Lite or NoQuote and false for any other mode.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class RunModeExtensions
    {
        public static bool IsLiteOrNoQuote(this RunMode runMode)
        {
            return runMode == RunMode.Lite || runMode == RunMode.NoQuote;
        }
    }
}
