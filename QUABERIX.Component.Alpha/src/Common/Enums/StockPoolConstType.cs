using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// Pool codes take the form "code|XBHS". The Description attribute holds the display name shown
    /// for each pool.
    /// </summary>
    internal class StockPoolConstType
    {
        /// <summary>
        /// 沪深300
        /// </summary>
        [Description("沪深300")]
        public const string HS300 = "000300|XBHS";
        /// <summary>
        /// 上证50
        /// </summary>
        [Description("上证50")]
        public const string SZ50 = "000016|XBHS";
        /// <summary>
        /// 上证180
        /// </summary>
        [Description("上证180")]
        public const string SZ180 = "000010|XBHS";
        /// <summary>
        /// 上证380
        /// </summary>
        [Description("上证380")]
        public const string SZ380 = "000009|XBHS";
        /// <summary>
        /// 中证100
        /// </summary>
        [Description("中证100")]
        public const string ZZ100 = "000903|XBHS";
        /// <summary>
        /// 中证500
        /// </summary>
        [Description("中证500")]
        public const string ZZ500 = "000905|XBHS";
    }
}
