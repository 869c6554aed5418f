namespace Bribebex.TradeApi
{
    /// <summary>
    /// How a password shows where a request is written out, as in its JSON log: only this mark,
    /// never the password itself.
    /// </summary>
    public static class EntrustPasswordType
    {
        public static string ModeStr { get; set; } = "******";
    }
}
