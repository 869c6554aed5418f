using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 授权等级
    /// </summary>
    public enum AuthLevel
    {
        /// <summary>
        /// 联合授权
        /// </summary>
        [Description("联合授权")]
        Joint,
        /// <summary>
        /// 超级授权
        /// </summary>
        [Description("超级授权")]
        Super
    }
}
