using System;
using TORREBEX.Log;

namespace Bribebex.PTrade.Core {
    /// <summary>
    ///     日志消息
    /// </summary>
    public partial class LogMessage {
        /// <summary>
        ///     时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        ///     消息等级
        /// </summary>
        public HSLogLevel Level { get; set; }

        /// <summary>
        ///     消息
        /// </summary>
        public string Message { get; set; }
    }
}
