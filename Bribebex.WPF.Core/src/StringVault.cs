namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Stand-in for the hidden string vault: nothing is decoded; Decoder.Get gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class StringVault
    {
        public static readonly StringDecoder Decoder = new StringDecoder("StringVault");
    }

    /// <summary>
    /// Stand-in for the hidden resource strings, as <see cref="StringVault"/>.
    /// </summary>
    internal static class ResourceStrings
    {
        public static readonly StringDecoder Decoder = new StringDecoder("ResourceStrings");
    }

    internal sealed class StringDecoder
    {
        private readonly string name;

        public StringDecoder(string name)
        {
            this.name = name;
        }

        public string Get(int key)
        {
            return "{" + name + ":" + key + "}";
        }
    }
}
