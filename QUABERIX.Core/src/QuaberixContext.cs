using System.Collections.Generic;
using System.Windows;
using QUABERIX.Adapter.Communication.http;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Config;
using QUABERIX.Core.Common;

namespace QUABERIX.Core
{
    /// <summary>
    /// 组件宿主的全局服务：行情适配器、主窗口、配置、开放接口配置、消息框与操作记录。
    /// </summary>
    public static class QuaberixContext
    {
        private static readonly Dictionary<string, string> _configs = new Dictionary<string, string>();

        static QuaberixContext()
        {
            QuoteAdapter = new QuaberixQuoteAdapter();
            ConfigurationManager = new ConfigurationManager();
            BehaviorAnalysisManager = new BehaviorAnalysisManager();
        }

        public static IQuoteBase QuoteAdapter { get; set; }

        // 字段不取 Window 类型，没有 WPF 的环境里也能使用其余服务
        private static object _mainWindow;

        public static Window MainWidow
        {
            get { return (Window)_mainWindow; }
            set { _mainWindow = value; }
        }

        /// <summary>开放接口的配置，登录后读入</summary>
        public static OpenApiConfig OpenApiConfigInfo { get; set; }

        public static ConfigurationManager ConfigurationManager { get; private set; }

        public static BehaviorAnalysisManager BehaviorAnalysisManager { get; private set; }

        public static IQuaberixMessageBox MessageBox { get; private set; }

        public static void SetMessageBox(IQuaberixMessageBox messageBox)
        {
            MessageBox = messageBox;
        }

        public static string GetConfig(string key)
        {
            lock (_configs)
            {
                string value;
                return key != null && _configs.TryGetValue(key, out value) ? value : null;
            }
        }

        public static void SetConfig(string key, string value)
        {
            lock (_configs)
            {
                _configs[key] = value;
            }
        }
    }
}
