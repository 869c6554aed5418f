namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// Stand-in for the basket screens' hidden string table: nothing is decoded; dcp7Izua8 gives
    /// an opaque token made from its argument, the same one each time.
    /// </summary>
    internal static class qCFpgTgpsKvKJDVEh3P
    {
        internal static string dcp7Izua8(string key)
        {
            var code = new System.Text.StringBuilder();
            foreach (char c in key)
            {
                code.Append(((int)c).ToString("x"));
            }
            return "{qCFpgTgpsKvKJDVEh3P:" + code + "}";
        }
    }
}

namespace xHfNVOW46BrIQXAkl5
{
    /// <summary>
    /// Stand-in for another version's hidden string table: nothing is decoded; eN2vXpDCtS gives
    /// an opaque token made from the key, the same one each time.
    /// </summary>
    internal static class wDlnoncxKmE6kfdJvf
    {
        internal static string eN2vXpDCtS(int key)
        {
            return "{wDlnoncxKmE6kfdJvf:" + key + "}";
        }
    }
}
