namespace Bribebex.TradeApi
{
    /// <summary>Captions of the trade layer's message boxes.</summary>
    public static partial class Language
    {
        /// <summary>Caption of a box that shows a counter's error (the "错误" the other parts pass).</summary>
        public const string error4Client = "错误";
    }
}
