namespace Bribebex.TradeApi
{
    /// <summary>
    /// The hidden-string lookup that PTradeApi.UfxAsync.cs reads field names through. Nothing here decodes
    /// it: each label gives an opaque token made from it, the same one each time.
    /// </summary>
    internal static class EncStrings
    {
        public static string FromLabel(string label) => "#" + label;
    }
}
