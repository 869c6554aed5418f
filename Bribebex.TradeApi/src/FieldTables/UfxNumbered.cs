using FieldNameTable;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.EntrustPriceStr.cs names through ufx: tokens of the hidden field-name table, by
    /// number, which nothing here decodes.
    /// </summary>
    internal static class ufx
    {
        public static readonly string V94 = FieldNames.Get(94);
        public static readonly string V142 = FieldNames.Get(142);
        public static readonly string V394 = FieldNames.Get(394);
        public static readonly string V456 = FieldNames.Get(456);
        public static readonly string V488 = FieldNames.Get(488);
        public static readonly string V584 = FieldNames.Get(584);
        public static readonly string V612 = FieldNames.Get(612);
        public static readonly string V1002 = FieldNames.Get(1002);
        public static readonly string V1032 = FieldNames.Get(1032);
        public static readonly string V1176 = FieldNames.Get(1176);
        public static readonly string V1328 = FieldNames.Get(1328);
        public static readonly string V1356 = FieldNames.Get(1356);
        public static readonly string V1690 = FieldNames.Get(1690);
        public static readonly string V1712 = FieldNames.Get(1712);
        public static readonly string V2732 = FieldNames.Get(2732);
        public static readonly string V3628 = FieldNames.Get(3628);
        public static readonly string V4210 = FieldNames.Get(4210);
        public static readonly string V4240 = FieldNames.Get(4240);
        public static readonly string V4414 = FieldNames.Get(4414);
        public static readonly string V5508 = FieldNames.Get(5508);
        public static readonly string V5540 = FieldNames.Get(5540);
        public static readonly string V8418 = FieldNames.Get(8418);
        public static readonly string V8440 = FieldNames.Get(8440);
        public static readonly string V8686 = FieldNames.Get(8686);
        public static readonly string V8712 = FieldNames.Get(8712);
        public static readonly string V8936 = FieldNames.Get(8936);
        public static readonly string V9556 = FieldNames.Get(9556);
        public static readonly string V14300 = FieldNames.Get(14300);
        public static readonly string V25404 = FieldNames.Get(25404);
        public static readonly string V25442 = FieldNames.Get(25442);
        public static readonly string V25468 = FieldNames.Get(25468);
        public static readonly string V25496 = FieldNames.Get(25496);
        public static readonly string V31564 = FieldNames.Get(31564);
        public static readonly string V31592 = FieldNames.Get(31592);
    }
}
