using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The packer field types that PTradeApi.Bond.cs names through CharDataType.
    /// </summary>
    internal static class CharDataType
    {
        public const T2PackerFieldType Char = T2PackerFieldType.Char;
        public const T2PackerFieldType Double = T2PackerFieldType.Double;
        public const T2PackerFieldType Int = T2PackerFieldType.Int;
        public const T2PackerFieldType LongInt = T2PackerFieldType.LongInt;
        public const T2PackerFieldType String = T2PackerFieldType.String;
    }
}
