using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// The HS300 and ZZ500 values match StockPoolConstType. The industry codes "1" to "4" are
    /// repeated in TestIndustryConstType below, and the two sets must stay equal where both are
    /// used.
    /// </summary>
    internal class TestStockPoolConstType
    {
        /// <summary>
        /// 沪深300
        /// </summary>
        [Description("沪深300")]
        public const string HS300 = "000300|XBHS";

        /// <summary>
        /// 中证500
        /// </summary>
        [Description("中证500")]
        public const string ZZ500 = "000905|XBHS";

        /// <summary>
        /// 申万一级的聚源编码
        /// </summary>
        [Description("申万一级")]
        public const string SWSF = "1";

        /// <summary>
        /// 申万二级的聚源编码
        /// </summary>
        [Description("申万二级")]
        public const string SWSS = "2";

        /// <summary>
        /// 中信一级的聚源编码
        /// </summary>
        [Description("中信一级")]
        public const string CITF = "3";

        /// <summary>
        /// 中信二级的聚源编码
        /// </summary>
        [Description("中信二级")]
        public const string CITS = "4";
    }
    /// <summary>
    /// 尝试独立，这是独立的一个行业类型
    /// </summary>
    internal class TestIndustryConstType
    {
        /// <summary>
        /// 申万一级的聚源编码
        /// </summary>
        [Description("申万一级")]
        public const string SWSF = "1";

        /// <summary>
        /// 申万二级的聚源编码
        /// </summary>
        [Description("申万二级")]
        public const string SWSS = "2";

        /// <summary>
        /// 中信一级的聚源编码
        /// </summary>
        [Description("中信一级")]
        public const string CITF = "3";

        /// <summary>
        /// 中信二级的聚源编码
        /// </summary>
        [Description("中信二级")]
        public const string CITS = "4";
    }
    /// <summary>
    /// Same "code|XBHS" form as the pools above, with ZZ800 added.
    /// </summary>
    internal class TestAchievementConstType
    {
        /// <summary>
        /// 沪深300
        /// </summary>
        [Description("沪深300")]
        public const string HS300 = "000300|XBHS";

        /// <summary>
        /// 中证500
        /// </summary>
        [Description("中证500")]
        public const string ZZ500 = "000905|XBHS";
        /// <summary>
        /// 中证800
        /// </summary>
        [Description("中证800")]
        public const string ZZ800 = "000906|XBHS";
    }
}
