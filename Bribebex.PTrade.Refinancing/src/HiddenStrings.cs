namespace Bribebex.PTrade.Refinancing
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; r8K4CQLdK8 gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class MsgText
    {
        internal static string r8K4CQLdK8(int key)
        {
            return "{MsgText:" + key + "}";
        }
    }
}
