using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// IUV量化版 - 登录结果消息
    /// </summary>
    public class SmartInvestLoginMessage : MessageBase
    {
        /// <summary>
        /// 用户是否已登录
        /// </summary>
        public bool IsLogin { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so every login result must state IsLogin and
        /// Message explicitly.
        /// </summary>
        public SmartInvestLoginMessage(bool isLogin, string message)
        {
            IsLogin = isLogin;
            Message = message;
        }
    }

    /// <summary>
    /// IUV量化版 - 重新登录结果消息
    /// </summary>
    public class SmartInvestReLoginMessage : MessageBase
    {
        /// <summary>
        /// 重新登录是否成功
        /// </summary>
        public bool IsSucceed { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// IsSucceed reports only the relogin outcome and is kept separate from IsLogin in the
        /// login message.
        /// </summary>
        public SmartInvestReLoginMessage(bool isSucceed, string message)
        {
            IsSucceed = isSucceed;
            Message = message;
        }
    }

    /// <summary>
    /// 本地量化版 - 登录结果消息
    /// </summary>
    public class QuantLocalLoginMessage : MessageBase
    {
        /// <summary>
        /// 用户是否已登录
        /// </summary>
        public bool IsLogin { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Same shape as the QUABERIX login message, but it is a distinct type, so subscribers to one
        /// never receive the other.
        /// </summary>
        public QuantLocalLoginMessage(bool isLogin, string message)
        {
            IsLogin = isLogin;
            Message = message;
        }
    }
}
