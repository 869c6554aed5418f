namespace nuyMmEnK2wwRXICp1I
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token made from it, the
    /// same one each time.
    /// </summary>
    internal static class LocalizedStrings
    {
        public static string MgltTfSJss(int index)
        {
            return "{LocalizedStrings:" + index + "}";
        }
    }
}

namespace fKiWeJpPEh7fYU9o95
{
    /// <summary>
    /// Stand-in for a hidden string: nothing is decoded; it gives an opaque token, the same one each time.
    /// </summary>
    internal static class cu0GVJEEXWnS1fDB58
    {
        public static string xutoyEADBP()
        {
            return "{cu0GVJEEXWnS1fDB58.xutoyEADBP}";
        }
    }
}
