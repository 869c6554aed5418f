namespace Bribebex.PTrade.DayTrade.Models
{
    /// <summary>
    /// Stand-in for the language table, whose texts the program does not hold: nothing is decoded;
    /// each key and caption gives an opaque token made from its name, the same one each time.
    /// </summary>
    internal static class LanguageManager
    {
        internal const string PMESSAGE = "[LanguageManager:PMESSAGE]";
        internal const string BribebexError = "[LanguageManager:BribebexError]";
        internal const string BribebexInfomation = "[LanguageManager:BribebexInfomation]";
        internal const string BribebexNotice = "[LanguageManager:BribebexNotice]";
        internal const string WithdrawText = "[LanguageManager:WithdrawText]";

        internal static string GetLanguageKeyValue(string key)
        {
            return "[LanguageManager:" + key + "]";
        }
    }

    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get gives an opaque token made
    /// from the index, the same one each time.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int index)
        {
            return "[StringTable:" + index + "]";
        }
    }
}
