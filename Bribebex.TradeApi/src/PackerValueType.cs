namespace Bribebex.TradeApi
{
    /// <summary>
    /// The last argument of IT2Packer.AddField as UFTApi's pieces name it: a request parameter
    /// field, packed with the 4 that the other packers pass.
    /// </summary>
    public static class PackerValueType
    {
        public const uint Param = 4;
    }
}
