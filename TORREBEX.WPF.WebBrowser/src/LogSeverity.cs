/*
 * Logging levels run from Verbose 1 to Error 4, with Disable apart at 99.
 */
namespace TORREBEX.WPF.WebBrowser
{
    public enum LogSeverity
    {
        Default = 0,
        Verbose = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Disable = 99
    }
}
