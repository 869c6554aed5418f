using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using QUABERIX.Adapter.Communication.http;
using QUABERIX.Adapter.Information;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Config;
using QUABERIX.Core.Common;

namespace QUABERIX.Core
{
    /// <summary>
    /// 组件宿主的全局服务：行情与资讯适配器、主窗口、配置、开放接口配置、消息框与操作记录。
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

        /// <summary>交易适配器，登录后设入</summary>
        public static TradeAdapter TradeAdapter { get; set; }

        /// <summary>资讯适配器，由 InitInformationAdapter 按配置创建；未配置时为 null</summary>
        public static IInformationAdapter InformationAdapter { get; private set; }

        /// <summary>
        /// 按配置中的程序集与类名创建资讯适配器，并以其自定义数据初始化；配置为空时不设适配器。
        /// </summary>
        public static void InitInformationAdapter(InfoAdapterConfig config)
        {
            var adapter = config == null ? null : config.InformationAdapter;
            if (adapter == null || string.IsNullOrEmpty(adapter.Assembly) || string.IsNullOrEmpty(adapter.ClassName))
            {
                InformationAdapter = null;
                return;
            }
            var type = Assembly.Load(adapter.Assembly).GetType(adapter.ClassName, true);
            var informationAdapter = (IInformationAdapter)Activator.CreateInstance(type);
            informationAdapter.Initialize(adapter.CustomData ?? new List<InformationAdapterConfig>());
            InformationAdapter = informationAdapter;
        }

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

        /// <summary>A setting the program has set, else the one of the default configuration (QuoteInitializer loads its file).</summary>
        public static string GetConfig(string key)
        {
            lock (_configs)
            {
                string value;
                if (key == null) return null;
                return _configs.TryGetValue(key, out value) && value != null ? value : ConfigurationManager.GetDefaultConfigurationProvider()?.GetConfig<string>(key);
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
