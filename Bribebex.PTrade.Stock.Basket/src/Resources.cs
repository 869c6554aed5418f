namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// Texts of the basket screens by key; a key with no text is shown as itself.
    /// </summary>
    internal static partial class Resources
    {
        public static string Str(string key)
        {
            return key == "ReminderCaption" ? Strings.MessageBoxTitle : key;
        }
    }
}
