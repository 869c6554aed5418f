using System;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 登录时返回的证书信息
    /// </summary>
    public class LicenseInfo
    {
        /// <summary>
        /// Set when login fails; ErrorInfo then holds the message and LicenceDate is not filled
        /// from a reply.
        /// </summary>
        public bool HasError { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get; set; }
        /// <summary>
        /// 证书授权日期
        /// </summary>
        public DateTime LicenceDate { get; set; }
    }
}
