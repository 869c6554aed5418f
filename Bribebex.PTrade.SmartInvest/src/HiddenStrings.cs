namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; yvroLHigPC gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class wJRq0JtSfVTNKi8hN2
    {
        internal static class Gc9Hr8DdtZpZt1rrDf
        {
            internal static string yvroLHigPC(int key)
            {
                return "{wJRq0JtSfVTNKi8hN2:" + key + "}";
            }
        }
    }
}
