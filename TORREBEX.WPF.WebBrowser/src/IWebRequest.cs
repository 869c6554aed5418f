using System;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// 请求对象
    /// </summary>
    public interface IWebRequest
    {
        /// <summary>
        /// 获取请求的HTTP头
        /// </summary>
        System.Collections.Specialized.NameValueCollection Headers { get; }
        /// <summary>
        /// 获取请求的Url
        /// </summary>
        string Url { get; }
        /// <summary>
        /// Refer的URL
        /// </summary>
        string ReferrerUrl { get; }
        /// <summary>
        /// 此请求的标识
        /// </summary>
        UInt64 Identifier { get; }
        /// <summary>
        /// HTTP请求方式，如Get/Post
        /// </summary>
        string Method { get; }
        /// <summary>
        /// 请求资源的类型
        /// </summary>
        int ResourceType { get; }
        /// <summary>
        /// Refer的策略
        /// </summary>
        int ReferrerPolicy { get; }
        /// <summary>
        /// 请求的Post数据
        /// </summary>
        object Data { get; }
        /// <summary>
        /// 资源型的枚举值
        /// </summary>
        int TransitionType { get; }
        /// <summary>
        /// 请求是否已经释放
        /// </summary>
        bool IsDisposed { get; }
        /// <summary>
        /// 请求是否是只读
        /// </summary>
        bool IsReadOnly { get; }
    }
}
