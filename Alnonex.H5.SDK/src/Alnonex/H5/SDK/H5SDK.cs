using System;
using h5sdkCSharp;

namespace Alnonex.H5.SDK
{
    /// <summary>
    /// H5SDK操作类，是初始化h5Sdk的切入点
    /// </summary>
    /// <example>
    /// IH5SdkAdapter h5SdkAdapter = H5SDK.CreateH5SdkAdapter(“xxx”, “xxx”);
    /// </example>
    public static class H5SDK
    {
        /// <summary>
        /// 用户登录错误类型
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// 成功
            /// </summary>
            Successed = 0,
            /// <summary>
            /// 客户端本地原因导致的断开
            /// </summary>
            Disconnected = 1,
            /// <summary>
            /// 用户没有授权
            /// </summary>
            Unauthorized = 2,
            /// <summary>
            /// 超时
            /// </summary>
            Timeout = 3,
            /// <summary>
            /// 未知错误
            /// </summary>
            Unkown = 4
        }

        /// <summary>
        /// 自动释放报文
        /// </summary>
        public static bool AutoRelease { get; private set; }

        /// <summary>
        /// 创建H5Sdk
        /// </summary>
        /// <param name="appKey">应用的key</param>
        /// <param name="appSecret">应用的秘钥</param>
        /// <param name="dataPath">缓存目录，可选</param>
        /// <param name="logPath">日志目录，可选</param>
        /// <param name="autoReleaseMsg">是否自动释放接收报文对象，可选</param>
        /// <returns>H5Sdk对象</returns>
        public static IH5SdkAdapter CreateH5SdkAdapter(string appKey, string appSecret, string dataPath = null, string logPath = null, bool autoReleaseMsg = true)
        {
            // Both the key and the secret must be non-empty; a null or empty value for either
            // stops creation before any native path is set.
            if (string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(appSecret))
            {
                throw new ArgumentNullException("App Key or App Secret is null");
            }

            //设置缓存目录
            if (!string.IsNullOrEmpty(dataPath))
            {
                // Path setters run before the adapter is built so the native library sees them; a
                // null or empty path leaves its own default in place.
                h5sdkCSharp.CPH5Interface.H5SetH5DataPath(dataPath);
            }

            //设置日志目录
            if (!string.IsNullOrEmpty(logPath))
            {
                h5sdkCSharp.CPH5Interface.H5SetH5LogPath(logPath);
            }

            // This flag is static and process-wide, so each call overwrites the setting for every
            // session, including ones created earlier.
            AutoRelease = autoReleaseMsg;
            return new H5SdkBridge.H5SdkAdapter(appKey, appSecret);
        }
    }
}
