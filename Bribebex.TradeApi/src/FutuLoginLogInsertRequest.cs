using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货登录日志上传
    /// </summary>
    public class FutuLoginLogInsertRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public FutuLoginLogInsertRequest(IUser user) : base(user)
        {
            // Defaults to '0' for every login record; callers that need another client type must
            // overwrite it after construction.
            ClientType = '0';
            // Reads the entry assembly's version, so the string follows whichever executable hosts
            // this library. GetEntryAssembly can return null when no managed entry point exists,
            // which would throw here.
            TerminalVersion = $"Bribebex.Client.BID {Assembly.GetEntryAssembly().GetName().Version}";
            // Captured once at construction, so the record carries the user the process runs as,
            // not any later change.
            ClientUserName = Environment.UserName;
        }

        /// <summary>
        /// 登陆的本地 IP ，如果本地是通过 NAT/ 代理的方式登陆的， IP 地址 不是真实的登陆机器 IP
        /// </summary>
        public string LoginStation { get; set; }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public char ClientType { get; set; }

        /// <summary>
        /// 终端版本
        /// </summary>
        public string TerminalVersion { get; set; }

        /// <summary>
        /// 客户端操作系统版本号
        /// </summary>
        public string ClientOsType { get; set; }

        /// <summary>
        /// 计算机名
        /// </summary>
        public string ClientCompName { get; set; }

        /// <summary>
        /// 客户端的操作系统用户名
        /// </summary>
        public string ClientUserName { get; set; }

        /// <summary>
        /// 登陆类型
        /// </summary>
        public char LoginType { get; set; }

        /// <summary>
        /// 备用
        /// </summary>
        public string Remark { get; set; }
    }
}
