/*
 * Holds the result fields of a super-conversion relation query as auto-properties: one product
 * given by ProdtaNo and ProdCode, paired with another given by SwitchProdtaNo and SwitchProdCode,
 * plus the mode and status as single chars.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 【产品超级转换关系查询】
    /// </summary>
    public class ExtProdSuperTransRelaQryResponse : Response
    {

        public string ProdtaNo
        {
            get;
            set;
        }

        public string ProdCode
        {
            get;
            set;
        }

        /// <summary>
        /// This pair mirrors ProdtaNo and ProdCode field for field, naming the other side of the
        /// relation.
        /// </summary>
        public string SwitchProdtaNo
        {
            get;
            set;
        }

        public string SwitchProdCode
        {
            get;
            set;
        }

        /// <summary>
        /// <para>[超级转换方式]</para>
        /// <para>[super_switch_mode]</para>
        /// </summary>
        public char SuperSwitchMode
        {
            get;
            set;
        }

        /// <summary>
        /// <para>[超级转换状态]</para>
        /// <para>[convert_status]</para>
        /// </summary>
        public char ConvertStatus
        {
            get;
            set;
        }

    }
}
