namespace Bribebex.PTrade.Shell.Models
{
    using System.ComponentModel;

    /// <summary>
    /// Connection-test state for a trading server. Members carry no explicit values, so they number
    /// from 0 in declaration order; Unknow is 0 and is therefore the default.
    /// </summary>
    public enum StationStatus
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Description("未知")]
        Unknow,

        /// <summary>
        /// 测试中
        /// </summary>
        [Description("正在测试连接")]
        Testing,

        /// <summary>
        /// 失败
        /// </summary>
        [Description("连接失败")]
        Failed,

        /// <summary>
        /// 成功
        /// </summary>
        [Description("连接成功")]
        Success
    }

    /// <summary>
    /// Login state for a trading account. Unknown is 0 and is the default. The Description text is
    /// the Chinese label shown on screen.
    /// </summary>
    public enum AccountStatus
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Description("未知")]
        Unknown,
        /// <summary>
        /// 未登录
        /// </summary>
        [Description("未登录")]
        UnLogined,

        /// <summary>
        /// 登录中
        /// </summary>
        [Description("登录中")]
        Logining,

        /// <summary>
        /// 登录失败
        /// </summary>
        [Description("登录失败")]
        Failed,

        /// <summary>
        /// 已登录
        /// </summary>
        [Description("已登录")]
        Logined
    }
}
