namespace XMJsL8WgwUtl1lYjtJ
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token
    /// made from it, the same one each time.
    /// </summary>
    internal static class N1SZKIc9egiDCIqGk8
    {
        public static string kUtldGN0lv(int index)
        {
            return "<StringTable:" + index + ">";
        }
    }
}
