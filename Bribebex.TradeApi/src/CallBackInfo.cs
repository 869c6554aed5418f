using System;
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    using Bribebex.Core;
    using TORREBEX.Communication;
    using System.Collections.Concurrent;

    /// <summary>
    /// 回调请求信息
    /// </summary>
    public class CallBackInfo
    {
        /// <summary>
        /// 字节流
        /// </summary>
        public Byte[] Buffer { get; set; }
        /// <summary>
        /// 功能号
        /// </summary>
        public int FunctionNo { get; set; }
        /// <summary>
        /// 请求ID
        /// </summary>
        public int RequestId { get; set; }
        /// <summary>
        /// T2数据接口
        /// </summary>
        public IT2DataHandler DataHandler { get; set; }
        /// <summary>
        /// The calling API's key of the order of the reply (UfxFunction.EntrustKey).
        /// </summary>
        public Func<string, string, string> EntrustKey { get; set; }
    }
}
