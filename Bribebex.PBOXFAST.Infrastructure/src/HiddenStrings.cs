namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Decrypt gives an opaque token made
    /// from the key, the same one each time.
    /// </summary>
    public static class StringDecryptor
    {
        public static string Decrypt(int key)
        {
            return "{StringDecryptor:" + key + "}";
        }
    }

    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; QBiW2L5BQx gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class lqLGtbWMX1pQtnETtF
    {
        internal static class nyfZndRw0De21B2hDP
        {
            internal static string QBiW2L5BQx(int key)
            {
                return "{lqLGtbWMX1pQtnETtF:" + key + "}";
            }
        }
    }

    /// <summary>
    /// Stand-in for the hidden message table: nothing is decoded; Get gives an opaque token made
    /// from the message code, the same one each time.
    /// </summary>
    internal static class MessageCenter
    {
        internal static string Get(string code)
        {
            return "{MessageCenter:" + code + "}";
        }
    }
}
