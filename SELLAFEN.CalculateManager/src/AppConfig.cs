using System;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 程序目录配置
    /// </summary>
    public class AppConfig
    {
        public static AppConfig Instance { get; } = new AppConfig();

        /// <summary>
        /// 程序所在目录，不带末尾的目录分隔符
        /// </summary>
        public string GAppDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }
    }
}
