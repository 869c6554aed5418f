using System.ComponentModel;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 与行情服务器交互的失败原因，描述即 OperateReply.ErrorInfo 的文字
    /// </summary>
    public enum OperateResult
    {
        /// <summary>
        /// 创建请求消息失败
        /// </summary>
        [Description("创建请求消息失败")]
        CreateMessageError,

        /// <summary>
        /// 同步请求没有应答
        /// </summary>
        [Description("同步请求没有应答")]
        SyncCallError,

        /// <summary>
        /// 应答报错，{0}为错误码，{1}为错误信息
        /// </summary>
        [Description("应答报错，错误码：{0}，错误信息：{1}")]
        ResponseError,
    }
}
