namespace QUABERIX.Common.Models.Settings
{
    /// <summary>
    /// Hot-key settings: a shortcut is written as its key names joined by '+', e.g. "Ctrl+Shift+S".
    /// </summary>
    public static class HotKeySetting
    {
        public static readonly string[] Intervalkeynames = { "+" };
    }
}
