namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// Stand-ins for the export service's hidden string tables: nothing is decoded; each gives an
    /// opaque token made from the key, the same one each time.
    /// </summary>
    internal static class EncryptedStrings
    {
        internal static string Get(int key)
        {
            return "{EncryptedStrings:" + key + "}";
        }
    }

    internal static class StringResource
    {
        internal static string Get(int key)
        {
            return "{StringResource:" + key + "}";
        }
    }

    internal static class ResourceStrings
    {
        internal static string Get(int key)
        {
            return "{ResourceStrings:" + key + "}";
        }
    }
}

namespace smZ7ID43bFWgxRxgVm
{
    /// <summary>
    /// Stand-in for another version's hidden string table: nothing is decoded; N4em9PI9Pj gives an
    /// opaque token made from the key, the same one each time.
    /// </summary>
    internal static class c4BnMBFG7qxEVkM4NH
    {
        internal static string N4em9PI9Pj(int key)
        {
            return "{c4BnMBFG7qxEVkM4NH:" + key + "}";
        }
    }
}
