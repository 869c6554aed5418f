namespace Bribebex.PTrade.Menu.Instrument
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Fl7Ceq4iy gives an opaque token
    /// made from the key, the same one each time. The tokens are valid XML names, since the tools
    /// dialog reads a module and attributes of menu.registry under them.
    /// </summary>
    internal static class ResourcePaths
    {
        internal static string Fl7Ceq4iy(int key)
        {
            return "ResourcePaths_Fl7Ceq4iy_" + key;
        }
    }
}
