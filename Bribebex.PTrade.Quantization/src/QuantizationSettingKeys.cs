namespace Bribebex.PTrade.Quantization
{
    /// <summary>Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.</summary>
    public static class ApplicationDefine
    {
        public const string UpLoadType = "UpLoadType";

        // Not its own name: the system-config item that QuantizationHttpPolling reads for the same upload-count fallback.
        public const string UpLoadStrategyCount = "其他";
    }

    /// <summary>
    /// The new-share shell's scene in the menu settings (a key into the program's own settings: its own name, and the shipped
    /// menu settings hold no such scene) and the contracts of its default panels (074 exports "QueryGroupPanel"; nothing exports "EntrustPanel").
    /// </summary>
    public static class PluginName
    {
        public const string SettingPanel = "SettingPanel";
        public const string EntrustPanel = "EntrustPanel";
        public const string QueryGroupPanel = "QueryGroupPanel";
    }
}
