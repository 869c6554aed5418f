namespace Bribebex.WPF.Core
{
    /// <summary>Captions of the framework's message boxes.</summary>
    public static class FrameworkLang
    {
        /// <summary>Caption of an error box (the "错误" the other parts pass).</summary>
        public const string IconDialogTitle_Error = "错误";
    }
}
