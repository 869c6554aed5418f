using System.Net;
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Mutable session state with no validation or locking; every member is a plain auto-property,
    /// so callers must set related values together, such as a login flag with its cookie container
    /// and server address. Each linked service keeps its own cookie container, and IsLocalMode is
    /// nullable, so null is a third state distinct from false and means the mode has not been set.
    /// Reference properties start null and flags start false, so permissions read as denied until
    /// assigned; T2ProxyPort starts at zero.
    /// </summary>
    public class QuantizationContext
    {
        /// <summary>
        /// 是否已经登录
        /// </summary>
        public bool IsLogin { get; set; }

        /// <summary>
        /// 登录状态cookies
        /// </summary>
        public CookieContainer CookieContainer { get; set; }
        /// <summary>
        /// 当前用户服务器
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// 当前证券账户token
        /// </summary>
        public string UserToken { get; set; }
        /// <summary>
        /// 当前用户是否允许使用大图工具
        /// </summary>
        public bool IsBTEnable { get; set; }

        /// <summary>
        /// 当前用户是否已登录大图工具
        /// </summary>
        public bool IsBTLogin { get; set; }

        /// <summary>
        /// 大图工具登录状态cookie
        /// </summary>
        public CookieContainer  BTCookieContainer { get; set; }
        /// <summary>
        /// 大图工具的访问的url
        /// </summary>
        public string BTServer { get; set; }

        /// <summary>
        /// 当前用户是否追踪宝已登录
        /// </summary>
        public bool IsSmartInvestLogin { get; set; }

        /// <summary>
        /// 追踪宝对应的cookies
        /// </summary>
        public CookieContainer SmartInvestCookieContainer { get; set; }
        /// <summary>
        /// 追踪宝地址
        /// </summary>
        public string SmartInvestServer { get; set; }

        #region 本地盘中数加到服务端登录模式相关
        /// <summary>
        /// 是否启用本地盘中数计算功能
        /// </summary>
        public bool? IsLocalMode { get; set; }
        /// <summary>
        /// 本地Hub服务器
        /// </summary>
        public string LocalHubServer { get; set; }
        /// <summary>
        /// 本地查询服务器
        /// </summary>
        public string LocalQueryServer { get; set; }

        /// <summary>
        /// 本地服务登录的cookiecontainer
        /// </summary>
        public CookieContainer LocalCookieContainer { get; set; }

        /// <summary>
        /// 是否有服务端交易权限
        /// </summary>
        public bool HasServerTradeAuthority { get; set; }
        /// <summary>
        /// 是否有本地交易权限
        /// </summary>
        public bool HasLocalTradeAuthority { get; set; }

        /// <summary>
        /// 是否有服务端回测权限
        /// </summary>
        public bool HasServerBackTestingAuthority { get; set; }
        /// <summary>
        /// 是否有本地回测权限
        /// </summary>
        public bool HasLocalBackTestingAuthority { get; set; }

        #endregion


        /// <summary>
        /// Get and Set T2Proxy Ip
        /// </summary>
        public string T2ProxyIp { get; set; }
        /// <summary>
        /// Get and Set T2Proxy Port
        /// </summary>
        public int T2ProxyPort { get; set; }
    }
}
