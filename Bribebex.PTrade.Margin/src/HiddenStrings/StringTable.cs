/// <summary>
/// Stand-in for the part's hidden string table: nothing is decoded; GDRWvhVx6y gives an opaque
/// token made from the key, the same one each time.
/// </summary>
internal static class OQT7GZWcFRZ5vOGXLU
{
    internal static class yaBllfZE1BRrbKOYHM
    {
        internal static string GDRWvhVx6y(int key)
        {
            return "{OQT7GZWcFRZ5vOGXLU:" + key + "}";
        }
    }
}

/// <summary>
/// Stand-in for the packer's start-up hook that the constructors call first; it does nothing.
/// </summary>
internal static class T7vU5H0NWo5tYqiUtG
{
    internal static class tk5spK9WDR57Q2IlXS
    {
        internal static void auMUHwyzL8fEP()
        {
        }
    }
}

/// <summary>
/// Stand-in for the other hidden string lookup that some view models read: nothing is decoded;
/// Get gives an opaque token made from the key, the same one each time.
/// </summary>
internal static class ProtectedStrings
{
    internal static string Get(int key)
    {
        return "{ProtectedStrings:" + key + "}";
    }
}

namespace Bribebex.PTrade.Margin
{
    /// <summary>
    /// Stand-in for the hidden string table that the history queries read: nothing is decoded; Get
    /// gives an opaque token made from the index, the same one each time.
    /// </summary>
    internal static class StringResources
    {
        internal static string Get(int index)
        {
            return "{StringResources:" + index + "}";
        }

        // Named entries the margin contract list reads (its type choices are both set and
        // switched on by these): opaque tokens made from the names, nothing decoded.
        internal const string Contract = "{StringResources:Contract}";
        internal const string ContractOpened = "{StringResources:ContractOpened}";
        internal const string ContractHold = "{StringResources:ContractHold}";
        internal const string ContractClosed = "{StringResources:ContractClosed}";
        internal const string PositionsWeek = "{StringResources:PositionsWeek}";
        internal const string Tips = "{StringResources:Tips}";
        internal const string ApplyForSucceeded = "{StringResources:ApplyForSucceeded}";
        internal const string ComparedPositionsLimit = "{StringResources:ComparedPositionsLimit}";
    }
}
