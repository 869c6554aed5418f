using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Net.Cache;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace Bribebex.PTrade.Core
{
    #region 业务服务器API - QtDownloadErrorInfo
    /// <summary>
    /// 行情下载 - QtDownloadErrorInfo
    /// </summary>
    public class QtDownloadErrorInfo
    {
        /// <summary>
        /// 结果码
        /// </summary>
        public int error_no { set; get; }
        /// <summary>
        /// 结果信息
        /// </summary>
        public string error_info { set; get; }
        /// <summary>
        /// 结果扩展信息
        /// </summary>
        public string error_info_ext { set; get; }
    }
    #endregion
}
