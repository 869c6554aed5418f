namespace QUABERIX.Engine.IQFormula
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each label gives an opaque token made
    /// from its number, the same one each time.
    /// </summary>
    internal static class _FieldBase64
    {
        internal static readonly string label_0 = Token(0);
        internal static readonly string label_32 = Token(32);
        internal static readonly string label_54 = Token(54);
        internal static readonly string label_642 = Token(642);
        internal static readonly string label_668 = Token(668);
        internal static readonly string label_678 = Token(678);

        private static string Token(int key)
        {
            return "{_FieldBase64:" + key + "}";
        }
    }
}
