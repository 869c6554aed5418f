namespace Bribebex.PTrade.Shell.Common
{
    /// <summary>
    /// Texts of the shell's notices.
    /// </summary>
    public static class StaticRes
    {
        /// <summary>
        /// The relogin notice; {0} is the seconds left.
        /// </summary>
        public const string 微服务等待登录 = "微服务等待登录 {0}";
    }
}
