namespace TORREBEX.WPF.WebBrowser.CefSharp100.Models
{
    /// <summary>
    /// The browser manager's default paths and the engine's command line switches it sets.
    /// </summary>
    public static class Values
    {
        public const string DefaultCachePath = "cache";
        public const string DefaultCookiesPath = "cookies";
        public const string DefaultLogPath = "debug.log";
        public const string DefaultLocale = "zh-CN";
        public const string LogFolderName = "log";
        public const string LogFileNameFormat = "cef_{0}.log";

        /// <summary>The setting that names the browser's subprocess program.</summary>
        public const string ClientAppName = "SecondProcessFileName";

        public const string SingleProcess = "single-process";
        public const string TouchEvent = "touch-events";
        public const string Off_Direct_Write = "disable-direct-write";
        public const string SetLocale = "lang";
        public const string AutoPlay = "disable-gesture-requirement-for-media-playback";
        public const string PepperFlash = "ppapi-flash-path";
        public const string EnablePepperFlash = "enable-system-flash";
        public const string DefaultValue = "1";
    }

    /// <summary>
    /// The value a switch takes when it only turns something on.
    /// </summary>
    public static class PropertyValues
    {
        public const string DefaultValue = "1";
    }
}
