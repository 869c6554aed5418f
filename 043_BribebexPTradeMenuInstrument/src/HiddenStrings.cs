namespace Bribebex.PTrade.Menu.Instrument
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Fl7Ceq4iy gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class ResourcePaths
    {
        internal static string Fl7Ceq4iy(int key)
        {
            return "{ResourcePaths:" + key + "}";
        }
    }
}
