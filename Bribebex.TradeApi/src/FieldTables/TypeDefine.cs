using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field types that the OTC API names through TypeDefine.
    /// </summary>
    public static class TypeDefine
    {
        public const T2PackerFieldType T_char = T2PackerFieldType.Char;
        public const T2PackerFieldType T_int = T2PackerFieldType.Int;
        public const T2PackerFieldType T_string = T2PackerFieldType.String;
    }
}
