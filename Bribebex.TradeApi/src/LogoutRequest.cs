
/*
 * Adds only a settable TerminalVersion string to the base Request; the constructor does nothing
 * beyond forwarding the user.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 退出请求
    /// </summary>
    public class LogoutRequest : Request
    {
        public LogoutRequest(IUser user)
            : base(user)
        {
        }
        
        /// <summary>
        /// 终端版本号
        /// </summary>
        public string TerminalVersion { get; set; }


    }
}
