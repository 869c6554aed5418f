namespace Bribebex.PTrade.DayTrade
{
    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    internal static class ShortcutKey
    {
        public const string BoxFreshDayTradeInterface = "BoxFreshDayTradeInterface";

        public const string BoxFilterEntrust = "BoxFilterEntrust";
    }
}
