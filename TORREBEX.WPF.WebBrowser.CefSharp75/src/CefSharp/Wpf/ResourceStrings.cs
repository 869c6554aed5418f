namespace CefSharp.Wpf
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token made from it, the
    /// same one each time.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string Get(int index) => global::ResourceStrings.ResourceStrings.GetString(index);
    }
}

namespace ResourceStrings
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token made from it, the
    /// same one each time.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string GetString(int index) => "{ResourceStrings:" + index + "}";
    }
}
