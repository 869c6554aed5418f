using FieldNameTable;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.ExtsecuLimitMaxBuy.cs names through _F, spelled from the constant names; the numbered ones are tokens of the hidden field-name table, which nothing here decodes.
    /// </summary>
    internal static class _F
    {
        public static readonly string c1002 = FieldNames.Get(1002);
        public static readonly string c1032 = FieldNames.Get(1032);
        public static readonly string c1176 = FieldNames.Get(1176);
        public static readonly string c1180 = FieldNames.Get(1180);
        public static readonly string c1328 = FieldNames.Get(1328);
        public static readonly string c13336 = FieldNames.Get(13336);
        public static readonly string c13342 = FieldNames.Get(13342);
        public static readonly string c13388 = FieldNames.Get(13388);
        public static readonly string c1343 = FieldNames.Get(1343);
        public static readonly string c1388 = FieldNames.Get(1388);
        public static readonly string c1404 = FieldNames.Get(1404);
        public static readonly string c14062 = FieldNames.Get(14062);
        public static readonly string c142 = FieldNames.Get(142);
        public static readonly string c16796 = FieldNames.Get(16796);
        public static readonly string c1690 = FieldNames.Get(1690);
        public static readonly string c1712 = FieldNames.Get(1712);
        public static readonly string c1736 = FieldNames.Get(1736);
        public static readonly string c17582 = FieldNames.Get(17582);
        public static readonly string c1760 = FieldNames.Get(1760);
        public static readonly string c1784 = FieldNames.Get(1784);
        public static readonly string c18882 = FieldNames.Get(18882);
        public static readonly string c24486 = FieldNames.Get(24486);
        public static readonly string c24506 = FieldNames.Get(24506);
        public static readonly string c24582 = FieldNames.Get(24582);
        public static readonly string c24584 = FieldNames.Get(24584);
        public static readonly string c24618 = FieldNames.Get(24618);
        public static readonly string c24650 = FieldNames.Get(24650);
        public static readonly string c24694 = FieldNames.Get(24694);
        public static readonly string c24726 = FieldNames.Get(24726);
        public static readonly string c24760 = FieldNames.Get(24760);
        public static readonly string c24794 = FieldNames.Get(24794);
        public static readonly string c24828 = FieldNames.Get(24828);
        public static readonly string c24854 = FieldNames.Get(24854);
        public static readonly string c24918 = FieldNames.Get(24918);
        public static readonly string c24956 = FieldNames.Get(24956);
        public static readonly string c25070 = FieldNames.Get(25070);
        public static readonly string c25102 = FieldNames.Get(25102);
        public static readonly string c25142 = FieldNames.Get(25142);
        public static readonly string c25174 = FieldNames.Get(25174);
        public static readonly string c25206 = FieldNames.Get(25206);
        public static readonly string c2732 = FieldNames.Get(2732);
        public static readonly string c3009 = FieldNames.Get(3009);
        public static readonly string c33912 = FieldNames.Get(33912);
        public static readonly string c34416 = FieldNames.Get(34416);
        public static readonly string c34716 = FieldNames.Get(34716);
        public static readonly string c34766 = FieldNames.Get(34766);
        public static readonly string c34798 = FieldNames.Get(34798);
        public static readonly string c34832 = FieldNames.Get(34832);
        public static readonly string c34874 = FieldNames.Get(34874);
        public static readonly string c34916 = FieldNames.Get(34916);
        public static readonly string c35246 = FieldNames.Get(35246);
        public static readonly string c3536 = FieldNames.Get(3536);
        public static readonly string c35794 = FieldNames.Get(35794);
        public static readonly string c36106 = FieldNames.Get(36106);
        public static readonly string c36160 = FieldNames.Get(36160);
        public static readonly string c36182 = FieldNames.Get(36182);
        public static readonly string c3628 = FieldNames.Get(3628);
        public static readonly string c36382 = FieldNames.Get(36382);
        public static readonly string c3650 = FieldNames.Get(3650);
        public static readonly string c37004 = FieldNames.Get(37004);
        public static readonly string c37444 = FieldNames.Get(37444);
        public static readonly string c37488 = FieldNames.Get(37488);
        public static readonly string c37510 = FieldNames.Get(37510);
        public static readonly string c37530 = FieldNames.Get(37530);
        public static readonly string c37790 = FieldNames.Get(37790);
        public static readonly string c394 = FieldNames.Get(394);
        public static readonly string c4210 = FieldNames.Get(4210);
        public static readonly string c4240 = FieldNames.Get(4240);
        public static readonly string c4346 = FieldNames.Get(4346);
        public static readonly string c5508 = FieldNames.Get(5508);
        public static readonly string c5540 = FieldNames.Get(5540);
        public static readonly string c5818 = FieldNames.Get(5818);
        public static readonly string c6116 = FieldNames.Get(6116);
        public static readonly string c612 = FieldNames.Get(612);
        public static readonly string c6768 = FieldNames.Get(6768);
        public static readonly string c7028 = FieldNames.Get(7028);
        public static readonly string c7144 = FieldNames.Get(7144);
        public static readonly string c838 = FieldNames.Get(838);
        public static readonly string c8418 = FieldNames.Get(8418);
        public static readonly string c8440 = FieldNames.Get(8440);
        public static readonly string c858 = FieldNames.Get(858);
        public static readonly string c8686 = FieldNames.Get(8686);
        public static readonly string c8712 = FieldNames.Get(8712);
        public static readonly string c8738 = FieldNames.Get(8738);
        public static readonly string c94 = FieldNames.Get(94);
    }
}
