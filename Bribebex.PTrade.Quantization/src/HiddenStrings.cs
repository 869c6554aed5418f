namespace xxDindL9yTj23qUEGo
{
    /// <summary>
    /// Stand-in for the part's hidden string table: nothing is decoded; a8rfpDLGCW gives an opaque
    /// token made from the key, the same one each time.
    /// </summary>
    internal static class AoZFqLXV6M1hlBHlcp
    {
        internal static string a8rfpDLGCW(int key)
        {
            return "{AoZFqLXV6M1hlBHlcp:" + key + "}";
        }
    }
}

namespace Bribebex.PTrade.Quantization
{
    /// <summary>
    /// Stand-ins for the view models' hidden string tables: nothing is decoded; each gives an
    /// opaque token made from the key, the same one each time.
    /// </summary>
    internal static class ProtectedStrings
    {
        internal static string Get(int key)
        {
            return "{ProtectedStrings:" + key + "}";
        }
    }

    internal static class QuantizationStyleEffect
    {
        internal static string GetQuantStaticValue(int key)
        {
            return "{QuantizationStyleEffect:" + key + "}";
        }
    }
}

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// Stand-ins for the request pieces' hidden string tables: nothing is decoded; each gives an
    /// opaque token made from the key, the same one each time.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int key)
        {
            return "{StringTable:" + key + "}";
        }
    }

    internal static class StringResource
    {
        internal static string GetResources(int key)
        {
            return "{StringResource:" + key + "}";
        }
    }
}

namespace Bribebex.PTrade.Quantization
{
    /// <summary>
    /// Stand-in for the screens' hidden message table: nothing is decoded; GetContent gives an
    /// opaque token made from the key, the same one each time.
    /// </summary>
    internal static class GlobalLanguage
    {
        internal static string GetContent(int key)
        {
            return "{GlobalLanguage:" + key + "}";
        }
    }
}

namespace Local_0x06fc
{
    /// <summary>
    /// Stand-in for the RSI screens' hidden string table: nothing is decoded; ExtLocal_0xa40e gives
    /// an opaque token made from the key, the same one each time.
    /// </summary>
    internal static class Extension
    {
        internal static string ExtLocal_0xa40e(string key)
        {
            return "{Local_0x06fc:" + key + "}";
        }
    }
}

namespace LCrt8BD0K9XB90DJ36
{
    /// <summary>
    /// Stand-in for the start call that the hidden string table makes before its first lookup:
    /// nothing is decoded, so there is nothing to start.
    /// </summary>
    internal static class vZePcngeBOFrSE4cl8
    {
        internal static void xIpDekLzXcMuN()
        {
        }
    }
}
