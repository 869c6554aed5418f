/*
 * Holds process-wide settings for the Alpha components: login details, the main window, the
 * message box and window types that AlphaContext instantiates, config file paths and a shared file
 * logger. The static constructor builds the logger from SystemSettings.xml at the default config
 * path. SetSystemConfigDir therefore only changes which files later readers use and does not
 * rebuild an existing logger. Login stores the LoginInfo that each new AlphaContext uses to log in
 * its back-test service, so it must run before any context is created.
 */
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Control;
using QUABERIX.Component.Alpha.Common.MessageBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace QUABERIX.Component.Alpha
{
    public class AlphaStatic
    {

        public const string TALTATORFoctorSource = "TALTATOR";

        public const string iBrainFoctorSource = "iBrain";

        public const string iBrainFoctor = "量化因子";

        public const string StockPool = "股票池";

        public const int Scale = 100;


        public const string PrdFactors = "prd";

        public const string TestFactors = "test";

        private static LoginInfo loginInfo ;

       /// <summary>
       /// 保存登录插件信息
       /// </summary>
        private static List<ILoginPlugin> loginPlugins = new List<ILoginPlugin>();

        // Kept as object, not Window, so the non-WPF services load where WPF does not.
        static object _window = null;
        /// <summary>
        /// Read each time an AlphaContext is constructed; SetMessageBox replaces it only for
        /// contexts created later.
        /// </summary>
        internal static Type MessageBox = typeof(AlphaMessageBox);
        // Looked up by name rather than typeof, so this class also loads where WPF does not (null there).
        internal static Type WindowType = Type.GetType("QUABERIX.Component.Alpha.Common.Control.AlphaWindows", false);

        /// <summary>
        /// These initializers run before the static constructor body, so CreateLogger already sees
        /// the default SystemSettingPath under the application base directory.
        /// </summary>
        internal static string ConfigServicePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Config\ConfigService.xml");
        internal static string SystemSettingPath = AppDomain.CurrentDomain.BaseDirectory + @"Config\SystemSettings.xml";

        static HsLogger _loger;

       static AlphaStatic()
        {
            CreateLogger();
        }

       /// <summary>
       /// 注册登录插件
       /// </summary>
       /// <param name="plugin"></param>
        public static void RegisterLoginPlugin(ILoginPlugin plugin)
        {
            // Contains uses the plugin's equality, so registering the same instance twice keeps
            // one entry.
            if (!loginPlugins.Contains(plugin))
                loginPlugins.Add(plugin);
        }

        /// <summary>
        /// 登录接口
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="pwd"></param>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public static LoginInfo Login(string userName, string pwd, string company_id)
        {
            // Each call replaces the stored LoginInfo with a new instance holding the operator
            // number and company id. That same instance is returned and is also exposed through
            // the LoginInfo property.
            loginInfo = new LoginInfo
            {
                operator_no = userName,
                company_id = company_id
            };

            return loginInfo;
        }

        /// <summary>
        /// Gets the main window.
        /// </summary>
        public static System.Windows.Window MainWindow
        {
            get { return (System.Windows.Window)_window; }
        }

        /// <summary>
        /// Sets the main window.
        /// </summary>
        /// <param name="window"></param>
        public static void SetMainWindow(System.Windows.Window window)
        {
            _window = window;
        }

        /// <summary>
        /// 设置自定义主题
        /// </summary>
        /// <typeparam name="TMessageBox"></typeparam>
        public static void SetMessageBox<TMessageBox>()
            where TMessageBox : IMessageBox
        {
            MessageBox = typeof(TMessageBox);
        }

        /// <summary>
        /// 设置自定义Window。
        /// </summary>
        /// <typeparam name="TWindow"></typeparam>
        public static void SetWindowType<TWindow>()
            where TWindow : System.Windows.Window
        {
            WindowType = typeof(TWindow);
        }



        public static void SetSystemConfigDir(string dir)
        {
            // Path.Combine with a single argument returns it unchanged, so dir is simply
            // concatenated: dir "conf" gives "conf\SystemSettings.xml" and
            // "conf\ConfigService.xml".
            SystemSettingPath = Path.Combine(dir + @"\SystemSettings.xml");
            ConfigServicePath = Path.Combine(dir + @"\ConfigService.xml");
        }

        static string GetNodeValue(string filePath, string nodeName)
        {
            XmlDocument xdc = new XmlDocument();
            try
            {
                xdc.Load(filePath);
                // The "//" prefix searches the whole document, so "Log/LogDir" matches the first
                // LogDir child of any Log element at any depth. A missing node, a missing or
                // unreadable file and malformed XML all yield an empty string.
                XmlNode dir = xdc.SelectSingleNode("//" + nodeName);
                if (dir == null)
                    return "";
                return dir.InnerText;
            }
            catch (Exception )
            {
                return "";
            }
        }

        static void CreateLogger()
        {
            _loger = new HsLogger(HSLogType.FILE);
            // An empty result, whether the node is absent or the file could not be read, falls
            // back to the relative directory Users/AlphaMind.
            var logFile = GetNodeValue(SystemSettingPath, "Log/LogDir");
            if (string.IsNullOrEmpty(logFile))
                _loger.SetLogDir("Users/AlphaMind");
            else
                _loger.SetLogDir(logFile);

            var logLevel = GetNodeValue(SystemSettingPath, "Logger/LogLevel");
            int nLogLevel;
            // The level is read as an integer and cast straight to HSLogLevel, so any integer is
            // accepted. Text that is not an integer, including an empty result, selects WARNING.
            if (int.TryParse(logLevel, out nLogLevel))
                _loger.SetIoLogLevel((HSLogLevel)nLogLevel);
            else
                _loger.SetIoLogLevel(HSLogLevel.WARNING);

        }

        /// <summary>
        /// Gets AlphaLogger instance.
        /// </summary>

        public static HsLogger Logger
        {
            get
            {
                // Recreates the logger only when the field is null, which after the static
                // constructor happens only if SetLogger(null) was called; the new logger reads the
                // current SystemSettingPath.
                if (_loger == null)
                    CreateLogger();
                return _loger;
            }
        }

        /// <summary>
        /// 获取登录信息。
        /// </summary>
        public static LoginInfo LoginInfo
        {
            get => loginInfo;
            set => loginInfo = value;
        }

        public static void SetLogger(HsLogger logger)
        {
            _loger = logger;
        }
    }
}
