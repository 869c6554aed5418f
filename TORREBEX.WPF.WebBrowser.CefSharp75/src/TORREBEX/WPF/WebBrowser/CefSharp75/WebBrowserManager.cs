/*
 * Configures and starts the CEF browser runtime for a WPF host, and offers process-wide helpers
 * around it. Callers set paths, locale, logging and switches through properties and setters, then
 * call Start. Start first checks the cache index files with CacheIndexValidator and raises
 * CacheIndexCheckFailed so handlers can ask for a backup or deletion of those files. It then
 * builds a CefSettings object from the stored values and hands it to CefExample.Init. The cookie
 * helpers use the global CEF cookie manager, and the IE helpers read and write the
 * FEATURE_BROWSER_EMULATION registry value named after the running executable.
 */
#pragma warning disable CS0618

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    using CefSharp;
    using TORREBEX.WPF.WebBrowser.CefSharp75.Handlers;
    using CacheIndexHelper;
    using CookieInterop;
    using Microsoft.Win32;
    using System;
    using System.Configuration;
    using System.IO;
    using System.Reflection;

    public class WebBrowserManager : IWebBrowserManager
    {
        /// <summary>
        /// Holds the cache directory; Start uses it for the index check and, when it is non-empty,
        /// for CefSettings.
        /// </summary>
        private string _cachePath;
        /// <summary>
        /// Changed only by SetCookiePath; Start does not pass it into CefSettings.
        /// </summary>
        private string _cookiesPath;
        private string _logPath;
        private string _locale;
        /// <summary>
        /// Stays Disable until SetLogParam runs; Start casts it to CefSharp.LogSeverity by numeric
        /// value, so each member maps to the CefSharp member with the same underlying number.
        /// </summary>
        private TORREBEX.WPF.WebBrowser.LogSeverity _logSeverity;
        private bool _isEnableDirectWrite;
        /// <summary>
        /// Filled lazily by SetCookie and reused afterwards; while the lookup yields null it stays
        /// null, so a later call tries again.
        /// </summary>
        private ICookieManager _mCookieManager;

        /// <summary>
        /// 当缓存目录的索引文件校验失败后执行
        /// </summary>
        public event EventHandler<CacheIndexCheckEventArgs> CacheIndexCheckFailed;

        public WebBrowserManager()
        {
            _cachePath = "CACHE_PATH";
            _cookiesPath = "COOKIES_PATH";
            _logPath = "LOG_PATH";
            _locale = "LOCALE";
            _logSeverity = TORREBEX.WPF.WebBrowser.LogSeverity.Disable;
            // Direct write stays on unless EnableDirectWrite is set false before Start, which then
            // adds the disable-direct-write switch.
            _isEnableDirectWrite = true;
        }

        #region public member
        /// <summary>
        /// 获取或设置是否启用Flash
        /// </summary>
        public bool EnableFlash { get; set; }

        /// <summary>
        /// 获取或设置是否启用直接渲染
        /// </summary>
        public bool EnableDirectWrite
        {
            get
            {
                return _isEnableDirectWrite;
            }

            set
            {
                _isEnableDirectWrite = value;
            }
        }
        /// <summary>
        /// 浏览器继承路径
        /// </summary>
        public string HostApplicationPath { get; set; }

        /// <summary>
        /// 设置请求证书后，是否忽略请求远程服务器的SSL证书
        /// </summary>
        public bool IgnoreCertificateErrors { get; set; }

        /// <summary>
        /// 浏览器远程调试端口
        /// </summary>
        public int DebuggingPort { get; set; }

        /// <summary>
        /// 是否设置浏览器和应用程序为单进程运行
        /// </summary>
        public bool IsSingleProcess { get; set; }

        /// <summary>
        /// 获取或设置是否启用Backspace键返回历史功能
        /// </summary>
        public bool BackspaceNavigation { get; set; }
        /// <summary>
        /// 浏览器请求日志路径
        /// </summary>
        public string LogPath
        {
            get
            {
                return _logPath;
            }
        }

        /// <summary>
        /// 浏览器缓存路径
        /// </summary>
        public string CachePath
        {
            get
            {
                return _cachePath;
            }
        }

        /// <summary>
        /// 浏览器Cookie路径
        /// </summary>
        public string CookiesPath
        {
            get
            {
                return _cookiesPath;
            }
        }

        /// <summary>
        /// 浏览器请求日志详细级别
        /// </summary>
        public TORREBEX.WPF.WebBrowser.LogSeverity LogSeverity
        {
            get
            {
                return _logSeverity;
            }
        }

        /// <summary>
        /// 获取或设置浏览器语言
        /// </summary>
        public string Locale
        {
            get
            {
                return _locale;
            }

            set
            {
                _locale = value;
            }
        }

        /// <summary>
        /// 菜单可用
        /// </summary>
        public bool IsCanUseMenus { get; set; }

        /// <summary>
        /// 浏览器初始化打印预览模式
        /// </summary>
        public PrintPreviewMode PrintPreviewMode { get; set; }

        /// <summary>
        /// Backed by a static field, so a value set through any instance is seen by every instance.
        /// </summary>
        public string AllowExtensionName
        {
            get
            {
                return allowedExtensionName;
            }

            set
            {
                allowedExtensionName = value;
            }
        }

        /// <summary>
        /// Backed by a static field shared by all instances; it starts as true.
        /// </summary>
        public bool NativeOpenFileDialog
        {
            get
            {
                return nativeOpenFileDialogEnabled;
            }

            set
            {
                nativeOpenFileDialogEnabled = value;
            }
        }

        public bool BeginClientAuth(string url, string hashString)
        {
            return false;
        }

        /// <summary>
        /// Only an IJavascriptCallback is invoked, and its returned task is not awaited; any other
        /// object, including null, is ignored without error.
        /// </summary>
        public void ExecuteAsync(Object javascriptCallback, params Object[] parms)
        {
            if (javascriptCallback is CefSharp.IJavascriptCallback)
                ((CefSharp.IJavascriptCallback)javascriptCallback).ExecuteAsync(parms);
        }

        /// <summary>
        /// 强制刷新写Cookie到磁盘
        /// </summary>
        public bool FlushCookies()
        {
            // Blocks the calling thread until the flush task finishes, then returns the task's
            // Boolean result as is.
            var manager = Cef.GetGlobalCookieManager();
            var task = manager.FlushStoreAsync();
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// 获取IE浏览器的版本号
        /// </summary>
        /// <returns></returns>
        public IEVersion GetIEVersion()
        {
            string executeFileName = AppDomain.CurrentDomain.FriendlyName;
            try
            {
                RegistryKey key;
                // A 32-bit process on a 64-bit OS reads the Wow6432Node view first; if that key is
                // missing it falls through to the native key below.
                if (!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem)
                {
                    key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", false);
                    if (key != null)
                    {
                        // Convert.ToString turns a missing value into an empty string, which
                        // TryParse rejects, so the result is Default; a numeric string parses even
                        // when no enum member has that number.
                        String value = Convert.ToString(key.GetValue(executeFileName));
                        IEVersion version = IEVersion.Default;
                        if (!Enum.TryParse<IEVersion>(value, out version))
                        {
                            version = IEVersion.Default;
                        }
                        key.Close();
                        return version;
                    }
                }

                key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", false);
                if (key != null)
                {
                    String value = Convert.ToString(key.GetValue(executeFileName));
                    IEVersion version = IEVersion.Default;
                    if (!Enum.TryParse<IEVersion>(value, out version))
                    {
                        version = IEVersion.Default;
                    }
                    key.Close();
                    return version;
                }

                return IEVersion.Default;
            }
            catch (Exception ex)
            {
                // Any failure, such as a registry access error, is rethrown as an
                // ApplicationException naming the executable, with the original as the inner
                // exception.
                throw new ApplicationException(String.Format("程序({0})获取注册表键HKLM\\Software\\Microsoft\\Internet Explorer失败", executeFileName), ex);
            }
        }

        /// <summary>
        /// 设置浏览器页面缓存目录
        /// </summary>
        /// <param name="path"></param>
        public void SetCachePath(string path)
        {
            // A non-empty path replaces the cache path. Null clears it, so Start skips setting
            // CefSettings.CachePath. An empty string leaves the current value unchanged.
            if (!String.IsNullOrEmpty(path))
            {
                _cachePath = path;
            }
            else if (path == null)
                _cachePath = null;
        }

        /// <summary>
        /// 设置浏览器Cookie
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="cefCookie"></param>
        public void SetCookie(string uri, CefCookie cefCookie)
        {
            try
            {
                // The manager is looked up once and cached in the field for later calls.
                if (_mCookieManager == null)
                    _mCookieManager = Cef.GetGlobalCookieManager();

                if (_mCookieManager == null)
                    return;

                // The cookie is converted with CookieExtensions.ToCookie and set with no
                // completion callback; any exception from the lookup, conversion or setting is
                // swallowed, so the caller gets no sign of failure.
                _mCookieManager.SetCookie(uri, CookieExtensions.ToCookie(cefCookie), null);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 设置浏览器Cookie缓存目录
        /// </summary>
        /// <param name="path"></param>
        public void SetCookiePath(string path)
        {
            // Null and empty input keep the previous path.
            if (!String.IsNullOrEmpty(path))
            {
                _cookiesPath = path;
            }
        }

        /// <summary>
        /// 设置浏览器控件的IE兼容版本
        /// </summary>
        /// <param name="version"></param>
        public void SetIEVersion(IEVersion version)
        {
            string executeFileName = AppDomain.CurrentDomain.FriendlyName;
            // The enum's underlying number is stored as a DWORD under the executable's file name.
            int intVal = (int)version;
            try
            {
                RegistryKey key = null;

                // The native key is written first, opened for write or created if absent; a 32-bit
                // process on a 64-bit OS then also writes the Wow6432Node copy below, so both
                // registry views carry the same value.
                key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", true);
                if (key == null)
                    key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION");
                if (key != null)
                {
                    key.SetValue(executeFileName, intVal, RegistryValueKind.DWord);
                    key.Close();
                }

                if (!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem)
                {
                    key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", true);
                    if (key == null)
                        key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION");
                    if (key != null)
                    {
                        key.SetValue(executeFileName, intVal, RegistryValueKind.DWord);
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The message carries the executable name and the numeric version, and the
                // original exception is kept as the inner exception.
                throw new ApplicationException(String.Format("程序({0})注册表在键HKLM\\Software\\Microsoft\\Internet Explorer设置版本({1})失败", executeFileName, intVal), ex);
            }
        }

        /// <summary>
        /// 设置浏览器访问日志
        /// </summary>
        /// <param name="severity"></param>
        /// <param name="path"></param>
        public void SetLogParam(TORREBEX.WPF.WebBrowser.LogSeverity severity, String path)
        {
            // Severity is replaced on every call, while the path changes only when it is
            // non-empty.
            _logSeverity = severity;
            if (!String.IsNullOrEmpty(path))
            {
                _logPath = path;
            }
        }

        /// <summary>
        /// 设置代理服务器
        /// </summary>
        /// <param name="proxyserver"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        public void SetProxyServer(string proxyserver, string user, string password)
        {
            // The values are only stored on ProxyConfig; Start does not put them into CefSettings.
            ProxyConfig.ProxyServer = proxyserver;
            ProxyConfig.User = user;
            ProxyConfig.PassWord = password;
        }

        /// <summary>
        /// 销毁浏览器
        /// </summary>
        public void Shutdown()
        {
            Cef.Shutdown();
        }

        /// <summary>
        /// 启动应用程序的Cef+
        /// </summary>
        public void Start()
        {
            // The check runs before any CEF setup, so any backup or deletion asked for by handlers
            // finishes before CefExample.Init receives the settings.
            var validator = new CacheIndexValidator(this.CachePath);
            string errorMessage;
            if (!validator.Validata(out errorMessage))
            {
                this.OnCacheIndexCheckFailed(errorMessage);
            }

            // The flag drives two settings that are kept opposite: CEF runs its own message loop
            // thread, so the external pump is off.
            bool isMultiThreadedMessageLoop = true;

            // With no HostApplicationPath, the subprocess path is the base directory plus the
            // SecondProcessFileName app setting plus ".exe"; for example, a setting of "Sub" gives
            // BaseDirectory followed by "Sub.exe". A missing setting concatenates as empty, which
            // leaves just ".exe".
            CefSettings settings = new CefSettings()
            {
                MultiThreadedMessageLoop = isMultiThreadedMessageLoop,
                ExternalMessagePump = !isMultiThreadedMessageLoop,
                LogFile = LogPath,
                LogSeverity = (CefSharp.LogSeverity)_logSeverity,
                IgnoreCertificateErrors = this.IgnoreCertificateErrors,
                BrowserSubprocessPath = String.IsNullOrEmpty(HostApplicationPath) ? AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["SecondProcessFileName"] + @".exe" : HostApplicationPath,
                Locale = this.Locale,
                UserAgent = "",
            };

            if (this.IgnoreCertificateErrors)
                settings.CefCommandLineArgs.Add("--ignore-certificate-errors", string.Empty);

            // Zero leaves remote debugging off. Any other value first sets 8088 and is used only
            // if it lies between 1025 and 65534: 9222 is kept as is, while 80 or 70000 ends up as
            // 8088.
            if (this.DebuggingPort != 0)
            {
                settings.RemoteDebuggingPort = 8088;
                if (this.DebuggingPort > 1024 && DebuggingPort < 65535)
                    settings.RemoteDebuggingPort = this.DebuggingPort;
            }

            // The same directory serves as both cache and user data path; when it is null or
            // empty, both keep CEF's defaults.
            if (!String.IsNullOrEmpty(CachePath))
            {
                settings.CachePath = this.CachePath;
                settings.UserDataPath = this.CachePath;
            }

            // High DPI support is enabled before Init, alongside windowless rendering in the
            // settings.
            Cef.EnableHighDPISupport();
            settings.WindowlessRenderingEnabled = true;

            if (IsSingleProcess)
                settings.CefCommandLineArgs.Add("single-process", "1");
            // The GPU is disabled on every start, whatever the other options are.
            settings.CefCommandLineArgs.Add("disable-gpu", "1");

            if (!EnableDirectWrite)
                settings.CefCommandLineArgs.Add("disable-direct-write", "1");

            // Locale feeds both the lang switch and the Accept-Language list, so the value set
            // before Start drives both.
            settings.CefCommandLineArgs.Add("lang", Locale);
            settings.AcceptLanguageList = Locale;
            settings.CefCommandLineArgs.Add("use-fake-ui-for-media-stream", "1");
            settings.CefCommandLineArgs.Add("enable-npapi", "1");
            settings.CefCommandLineArgs.Add("allow-outdated-plugins", "1");

            if (this.EnableFlash)
            {
                // The plugin is expected next to the CefSharp assembly: for a library in D\bin,
                // the path becomes D\bin\pepflashplayer.dll. Nothing here checks that this file
                // exists.
                Assembly assembly = Assembly.GetAssembly(typeof(Cef));
                if (null == assembly)
                    throw new global::System.IO.FileNotFoundException("浏览器初始化失败，找不到Cef程序库");
                var location = new FileInfo(assembly.Location).DirectoryName;
                var flashPluginPath = System.IO.Path.Combine(location, @"pepflashplayer.dll");
                settings.CefCommandLineArgs.Add("ppapi-flash-path", flashPluginPath);
                settings.CefCommandLineArgs.Add("ppapi-flash-version", "26.0.0.126");
            }

            // Init with these settings and handler is the last step, so every change to settings
            // must come before this call.
            IBrowserProcessHandler browserProcessHandler = new BrowserProcessHandler();
            CefExample.Init(settings, browserProcessHandler);
        }
        #endregion

        #region private member

        /// <summary>
        /// 缓存索引队列恢复失败后执行的操作(删除或备份)
        /// </summary>
        /// <param name="errorMessage">索引队列的错误信息</param>
        protected void OnCacheIndexCheckFailed(string errorMessage)
        {
            // The args object is shared with the handlers, and its IsBackup and IsDelete flags are
            // read back after they run.
            var args = new CacheIndexCheckEventArgs();
            args.ErrorMessage = errorMessage;

            if (CacheIndexCheckFailed != null)
            {
                // Handlers run synchronously; with none attached, the flags keep whatever the new
                // args object holds.
                CacheIndexCheckFailed(new object(), args);
            }

            if (args.IsBackup)
            {
                var dirInfo = new DirectoryInfo(this.CachePath);
                // The backup goes into a cache_check folder inside CachePath, emptied and
                // recreated on each run, so an earlier backup is replaced; if this fails, the
                // error is ignored and the copies below fail silently.
                var destionDir = Path.Combine(dirInfo.FullName, "cache_check");

                try
                {
                    if (Directory.Exists(destionDir))
                    {
                        Directory.Delete(destionDir, true);
                    }
                    Directory.CreateDirectory(destionDir);
                }
                catch (Exception)
                {
                }

                // Each copy has its own try block, so a missing index file does not stop the
                // others; File.Copy without overwrite works because the folder was just recreated.
                foreach (var file in indexFileNames)
                {
                    try
                    {
                        File.Copy(Path.Combine(this.CachePath, file), Path.Combine(destionDir, file));
                    }
                    catch (Exception)
                    {
                    }
                }

                foreach (var dir in cacheDirectoryNames)
                {
                    try
                    {
                        CopyDirectory(new DirectoryInfo(Path.Combine(this.CachePath, dir)), new DirectoryInfo(Path.Combine(destionDir, dir)));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Deletion runs after the backup, so a handler that sets both flags gets a copy before
            // the files go.
            if (args.IsDelete)
            {
                foreach (var file in indexFileNames)
                {
                    try
                    {
                        var filePath = Path.Combine(this.CachePath, file);
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                foreach (var dir in cacheDirectoryNames)
                {
                    try
                    {
                        // Each cache subdirectory is removed recursively when present; errors are
                        // ignored per entry.
                        var destinpath = Path.Combine(this.CachePath, dir);
                        if (Directory.Exists(destinpath))
                        {
                            Directory.Delete(destinpath, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 递归复制目录
        /// </summary>
        /// <param name="source">待复制的源目录信息</param>
        /// <param name="destionation">目的目录的目录信息</param>
        internal static void CopyDirectory(DirectoryInfo source, DirectoryInfo destionation)
        {
            // The destination is created if missing, and existing files in it are overwritten.
            if (!destionation.Exists)
            {
                destionation.Create();
            }
            foreach (var fileInfo in source.EnumerateFiles())
            {
                // Target names come from swapping the source prefix for the destination: X\Cache\a
                // with destination X\cache_check\Cache maps to X\cache_check\Cache\a.
                File.Copy(fileInfo.FullName, fileInfo.FullName.Replace(source.FullName, destionation.FullName), true);
            }
            foreach (var directory in source.EnumerateDirectories())
            {
                var destionDirFullName = directory.FullName.Replace(source.FullName, destionation.FullName);
                // Each subdirectory is created under the destination, then filled by a recursive
                // call.
                var subDir = Directory.CreateDirectory(destionDirFullName);
                CopyDirectory(directory, subDir);
            }
        }
        #endregion

        #region static

        /// <summary>
        /// cef索引文件数组
        /// </summary>
        internal static string[] indexFileNames = { "LOCK", "lockfile", "Index", "index.txt", "data_0", "data_1", "data_2", "data_3" };

        /// <summary>
        /// 校验的目录数组
        /// </summary>
        internal static string[] cacheDirectoryNames = { "Cache", "Code Cache" };

        /// <summary>
        /// Shared by all instances through AllowExtensionName; it starts as an empty string.
        /// </summary>
        internal static String allowedExtensionName = String.Empty;

        /// <summary>
        /// Shared by all instances through NativeOpenFileDialog; it starts enabled.
        /// </summary>
        internal static Boolean nativeOpenFileDialogEnabled = true;
        #endregion
    }
}
