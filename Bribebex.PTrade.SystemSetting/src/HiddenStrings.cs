namespace pUePJHPdrWbcaXXgRS
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; HD8liCxi4Q gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class Gg50bIQ7R4YH4tcx1W
    {
        internal static string HD8liCxi4Q(int key)
        {
            return "[Gg50bIQ7R4YH4tcx1W:" + key + "]";
        }
    }
}
