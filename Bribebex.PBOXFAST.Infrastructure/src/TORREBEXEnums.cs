namespace Bribebex.PBOXFAST.Infrastructure.TORREBEXEnums
{
    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    public static class ConfigItemKey
    {
        public const string SoundKey = "SoundKey";
        public const string SoundItemKey = "SoundItemKey";
        public const string EntrustSucceedSound = "EntrustSucceedSound";
    }

    /// <summary>
    /// 快捷委托的行情模式（018 QuickEntrustViewModel 按模式分派买卖快捷操作）
    /// </summary>
    public enum EntrustMode
    {
        H5q,
        H5q_Level2
    }

    /// <summary>
    /// 快捷委托的买卖快捷键：值为 018 QuickEntrustSettingViewModel 读写这两个快捷键所用的名字
    /// </summary>
    public static class ShortcutEvent
    {
        public const string BuyEntrustShortcut = "QuickEntrustBuy";
        public const string SellEntrustShortcut = "QuickEntrustSell";
    }
}
