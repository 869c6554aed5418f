/*
 * Holds index codes as string constants, each tagged with a Description attribute naming the index
 * for display.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    public class IndexType
    {
        /// <summary>
        /// 沪深300
        /// </summary>
        [Description("沪深300")]
        public const string SS300 = "000300.XSHG"; 

        /// <summary>
        /// 上证50
        /// </summary>
        [Description("上证50")]
        public const string SZ50 = "000016.XSHG";
    }
}
