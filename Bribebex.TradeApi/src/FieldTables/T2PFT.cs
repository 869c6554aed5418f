using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The packer field types that PTradeApi.BankTransfer.cs names through T2PFT by their one-letter codes.
    /// </summary>
    internal static class T2PFT
    {
        public const T2PackerFieldType C = T2PackerFieldType.Char;
        public const T2PackerFieldType I = T2PackerFieldType.Int;
        public const T2PackerFieldType S = T2PackerFieldType.String;
    }
}
