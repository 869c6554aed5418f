namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// Keys of the shell's own user settings.
    /// </summary>
    public static class ConstantLocal
    {
        /// <summary>
        /// The module last shown, as the bottom bar keeps it.
        /// </summary>
        public const string KEY_MODULE_LAST_OPEN_MODULE = "MenuID";

        /// <summary>
        /// The product name shown in the version dialog.
        /// </summary>
        public const string S_APP_NAME = "AppName";
    }
}
