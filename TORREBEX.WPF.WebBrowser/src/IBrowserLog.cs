using System;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// 日志接口
    /// </summary>
    public interface IBrowserLog
    {
        /// <summary>
        /// 错误形式输出
        /// </summary>
        /// <param name="msg"></param>
        void Error(string msg);
        /// <summary>
        /// 抛出异常形式输出
        /// </summary>
        /// <param name="ex"></param>
        void Exception(Exception ex);
    }
}
