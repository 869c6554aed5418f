/*
 * Configures and starts the CefSharp browser engine for a WPF host, and holds browser state shared
 * across the process. The setters and properties record cache, cookie, log, locale, proxy and
 * feature choices. Start reads them once to build CefSettings, so they must be set before it runs.
 * Before building the settings, Start validates the cache index and raises CacheIndexCheckFailed,
 * where a handler can ask for selected cache entries to be backed up, deleted, or both. The
 * manager also reads and writes the Internet Explorer browser-emulation registry value for the
 * running executable, and sets and flushes cookies through the global cookie manager. It keeps two
 * weak-reference registries of live browsers: a static one for IWebBrowser and a per-instance one
 * for IWpfWebBrowser.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    using CefSharp;
    using CefSharp.Structs;

    using CacheIndexHelper;
    using CookieExtensions;
    using TORREBEX.WPF.Core;
    using TORREBEX.WPF.WebBrowser.CefSharp100.Models;

    public class WebBrowserManager : IWebBrowserManager
    {
        #region Private Fields
        /// <summary>
        /// Tick count subtracted from the current UTC ticks in the constructor to get whole seconds
        /// for the log file name.
        /// </summary>
        private const long UnixEpochTicks = 621355968000000000L;

        private string _cachePath = Values.DefaultCachePath;

        private string _cookiesPath = Values.DefaultCookiesPath;

        private string _logPath = Values.DefaultLogPath;

        private string _locale = Values.DefaultLocale;

        private TORREBEX.WPF.WebBrowser.LogSeverity _severity = TORREBEX.WPF.WebBrowser.LogSeverity.Default;

        private bool _enableDirectWrite = true;

        private ICookieManager _cookieManager;

        /// <summary>
        /// Weak references let registered browsers be garbage-collected; every lookup skips entries
        /// whose target is gone, and access is guarded by the static syncObj2.
        /// </summary>
        private readonly List<WeakReference<IWpfWebBrowser>> _aliveBrowsers = new List<WeakReference<IWpfWebBrowser>>();
        #endregion

        #region Private Static Fields
        /// <summary>
        /// Entry names relative to CachePath that OnCacheIndexCheckFailed copies into the bak
        /// folder when a backup is requested and removes when deletion is requested.
        /// </summary>
        internal static string[] PreservedFiles = new[]
        {
            "Cookies",
            "Cookies-journal",
            "History",
            "History-journal",
            "Visited Links",
            "Local Storage",
            "QuotaManager",
            "QuotaManager-journal"
        };

        /// <summary>
        /// Relative subdirectories handled like PreservedFiles, but copied recursively through
        /// CopyAll and deleted together with their contents.
        /// </summary>
        internal static string[] PreservedDirectories = new[]
        {
            @"databases\file__0",
            @"IndexedDB\file__0.indexeddb.leveldb"
        };

        /// <summary>
        /// Static, so AllowExtensionName set on any instance is seen by every instance.
        /// </summary>
        internal static string _allowExtensionName = string.Empty;

        /// <summary>
        /// Static and read by IsUploadFileFromLocalDisabled; NativeOpenFileDialog on any instance
        /// changes it for the whole process.
        /// </summary>
        internal static bool _nativeOpenFileDialog = true;
        #endregion

        public WebBrowserManager()
        {
            // Each manager gets its own log file, placed under the assembly's folder and named
            // from the creation time in Unix seconds. With 10,000,000 ticks per second, a time
            // whose ticks are UnixEpochTicks + 25,000,000 gives 2, so the file name is
            // LogFileNameFormat filled with 2. SetLogParam can later replace this path.
            string assemblyDirectory = Path.GetDirectoryName(typeof(WebBrowserManager).Assembly.Location);
            long unixSeconds = (DateTime.Now.ToUniversalTime().Ticks - UnixEpochTicks) / TimeSpan.TicksPerSecond;
            _logPath = Path.Combine(assemblyDirectory, Values.LogFolderName, string.Format(Values.LogFileNameFormat, unixSeconds));
        }

        /// <summary>
        /// The manager that the program loaded through TORREBEX.WPF.WebBrowser.WebBrowserManager.
        /// </summary>
        public static WebBrowserManager Manager => TORREBEX.WPF.WebBrowser.WebBrowserManager.Manager as WebBrowserManager;

        /// <summary>
        /// The static resource names that navigation to a static domain may load; empty lets every navigation go.
        /// </summary>
        public static string StaticDomains { get; set; }

        /// <summary>
        /// While the native open dialog is on, a single-file upload is left to the engine's own dialog.
        /// </summary>
        public static bool IsUploadFileFromLocalDisabled => _nativeOpenFileDialog;

        #region IWebBrowserManager Implementations
        public event EventHandler<CacheIndexCheckEventArgs> CacheIndexCheckFailed;

        public bool EnableFlash { get; set; }

        public bool EnableDirectWrite { get { return _enableDirectWrite; } set { _enableDirectWrite = value; } }

        public string HostApplicationPath { get; set; }

        public bool IgnoreCertificateErrors { get; set; }

        /// <summary>
        /// A nonzero value enables remote debugging in Start; see the port range there.
        /// </summary>
        public int DebuggingPort { get; set; } = 0;

        public bool IsSingleProcess { get; set; } = false;

        public bool BackspaceNavigation { get; set; } = false;

        public string LogPath { get { return _logPath; } }

        public string CachePath { get { return this._cachePath; } }

        public string CookiesPath { get { return this._cookiesPath; } }

        public TORREBEX.WPF.WebBrowser.LogSeverity LogSeverity { get { return _severity; } }

        public string Locale { get { return _locale; } set { _locale = value; } }

        public bool IsCanUseMenus { get; set; }

        public PrintPreviewMode PrintPreviewMode { get; set; }

        public string AllowExtensionName { get { return _allowExtensionName; } set { _allowExtensionName = value; } }

        public bool NativeOpenFileDialog { get { return _nativeOpenFileDialog; } set { _nativeOpenFileDialog = value; } }

        /// <summary>
        /// Returns false for every url and hash, without doing any work.
        /// </summary>
        public bool BeginClientAuth(string url, string hashString)
        {
            return false;
        }

        /// <summary>
        /// Arguments that are not an IJavascriptCallback are ignored. The task returned by
        /// ExecuteAsync is not awaited, so failures inside the script call are not observed here,
        /// and synchronous exceptions are swallowed.
        /// </summary>
        public void ExecuteAsync(object javascriptCallback, params object[] parms)
        {
            try
            {
                IJavascriptCallback jsCallback = javascriptCallback as IJavascriptCallback;
                if (jsCallback != null)
                {
                    jsCallback.ExecuteAsync(parms);
                }
            }
            catch { }
        }

        /// <summary>
        /// Blocks the calling thread until the cookie store flush finishes, then returns the flush
        /// result.
        /// </summary>
        public bool FlushCookies()
        {
            ICookieManager cookieManager = Cef.GetGlobalCookieManager();

            var flushTask = cookieManager.FlushStoreAsync();
            flushTask.Wait();

            return flushTask.Result;
        }

        public IEVersion GetIEVersion()
        {
            // The emulation value is keyed by the executable's friendly name, the same key
            // SetIEVersion writes.
            string lowItName = AppDomain.CurrentDomain.FriendlyName;
            try
            {
                Microsoft.Win32.RegistryKey regKey = null;

                // A 32-bit process on a 64-bit OS checks the Wow6432Node key first. If that key
                // exists, its answer is returned even when the name has no value there, and the
                // native key is not consulted.
                if (!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem)
                {
                    // The key is opened read-only under LocalMachine, so reading needs no write
                    // access to HKLM.
                    regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", false);
                    if (regKey != null)
                    {
                        // If the key exists but has no value for this name, GetValue returns null,
                        // which converts to an empty string that does not parse, so IE7 is used.
                        string value = Convert.ToString(regKey.GetValue(lowItName));
                        IEVersion ret = IEVersion.IE7;

                        // A stored DWORD comes back as numeric text, which Enum.TryParse turns
                        // into that numeric enum value; any text that does not parse falls back to
                        // IE7.
                        if (!Enum.TryParse<IEVersion>(value, out ret))
                        {
                            ret = IEVersion.IE7;
                        }

                        regKey.Close();

                        return ret;
                    }
                }

                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", false);
                if (regKey != null)
                {
                    string value = Convert.ToString(regKey.GetValue(lowItName));
                    IEVersion ret = IEVersion.IE7;

                    if (!Enum.TryParse<IEVersion>(value, out ret))
                    {
                        ret = IEVersion.IE7;
                    }

                    regKey.Close();

                    return ret;
                }

                // Neither key exists, so IE7 is the default.
                return IEVersion.IE7;
            }
            catch (Exception e)
            {
                // Any registry failure, such as a security exception, is wrapped in an
                // ApplicationException with the original as the inner exception.
                throw new ApplicationException(string.Format(@"讀取客戶端IE版本設定失敗", lowItName), e);
            }
        }

        /// <summary>
        /// A non-empty path replaces the cache path and null clears it, while an empty string
        /// leaves the current value unchanged. A cleared or empty path makes Start skip the
        /// CachePath and UserDataPath settings.
        /// </summary>
        public void SetCachePath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                _cachePath = path;
            }
            else if (path == null)
            {
                _cachePath = null;
            }
        }

        /// <summary>
        /// Caches the global cookie manager on first use. Any failure, including a conversion
        /// error, is swallowed, so callers get no signal that the cookie was not set.
        /// </summary>
        public void SetCookie(string uri, CefCookie cefCookie)
        {
            try
            {
                if (this._cookieManager == null) this._cookieManager = Cef.GetGlobalCookieManager();
                if (this._cookieManager == null) return;

                this._cookieManager.SetCookie(uri, CookieConversionExtensions.ToCefSharpCookie(cefCookie));
            } catch (Exception) { }
            
            return;
        }

        /// <summary>
        /// Null or empty paths are ignored, so the previous cookie path stays.
        /// </summary>
        public void SetCookiePath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                _cookiesPath = path;
            }
        }

        /// <summary>
        /// Writes the version as a DWORD under the executable's friendly name, creating the key if
        /// it does not exist.
        /// </summary>
        public void SetIEVersion(IEVersion version)
        {
            string lowItName = AppDomain.CurrentDomain.FriendlyName;
            int dwordVersion = (int)version;

            try
            {
                Microsoft.Win32.RegistryKey regKey = null;
                
                // The key is opened writable under LocalMachine, so this normally needs elevated
                // rights; a failure here goes to the catch and stops before the Wow6432Node write.
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true);
                if (regKey == null)
                {
                    regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION");
                }

                if (regKey != null)
                {
                    regKey.SetValue(lowItName, dwordVersion, Microsoft.Win32.RegistryValueKind.DWord);
                    regKey.Close();
                }

                // A 32-bit process on a 64-bit OS also writes the Wow6432Node copy, matching the
                // key GetIEVersion reads first in that case.
                if (!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem)
                {
                    regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true);
                    if (regKey == null)
                    {
                        regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION");
                    }

                    if (regKey != null)
                    {
                        regKey.SetValue(lowItName, dwordVersion, Microsoft.Win32.RegistryValueKind.DWord);
                        regKey.Close();
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format("設定客戶端IE版本設定失敗: name: {0} version:{1}",
                    lowItName, dwordVersion), e);
            }
        }

        /// <summary>
        /// The severity is always replaced, but a null or empty path keeps the current log path,
        /// for example the one built in the constructor.
        /// </summary>
        public void SetLogParam(TORREBEX.WPF.WebBrowser.LogSeverity severity, string path)
        {
            _severity = severity;
            if (!string.IsNullOrEmpty(path))
            {
                _logPath = path;
            }
        }

        /// <summary>
        /// Only stores the values in the shared ProxyConfig; this method does not pass them to the
        /// engine.
        /// </summary>
        public void SetProxyServer(string proxyserver, string user, string password)
        {
            ProxyConfig.ProxyServer = proxyserver;
            ProxyConfig.User = user;
            ProxyConfig.PassWord = password;
        }

        public void Shutdown()
        {
            Cef.Shutdown();
        }

        public void Start()
        {
            string[] args = Environment.GetCommandLineArgs();
            // ExecuteSubprocess returns -1, so Start always goes on to initialize the engine.
            int exitCode = ExecuteSubprocess(args);
            if (exitCode != -1) { return; }

            CacheIndexValidator cacheCheck = new CacheIndexValidator(this.CachePath);
            string failMessage;
            // The validator reports through an out message; on failure the event handler decides
            // about backup and deletion before the engine opens the cache.
            bool checkResult = cacheCheck.Validata(out failMessage);
            if (!checkResult)
            {
                this.OnCacheIndexCheckFailed(failMessage);
            }

            // With the multi-threaded message loop on, the external message pump must stay off, so
            // one flag drives both settings.
            bool multiThreadedMessageLoop = true;
            // Without a HostApplicationPath, the subprocess path is the base directory, the app
            // setting named by Values.ClientAppName, and ".exe". LogSeverity is cast directly, so
            // the two enums must share numeric values.
            CefSettings settings = new CefSettings
            {
                MultiThreadedMessageLoop = multiThreadedMessageLoop,
                ExternalMessagePump = !multiThreadedMessageLoop,
                LogFile = LogPath,
                LogSeverity = (CefSharp.LogSeverity)LogSeverity,
                IgnoreCertificateErrors = IgnoreCertificateErrors,
                BrowserSubprocessPath = string.IsNullOrEmpty(HostApplicationPath) ? AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings[Values.ClientAppName] + @".exe" : HostApplicationPath,
                Locale = Locale
            };
            UcfContext.BizLogger.LogInfo(@"ProcessPath: " + settings.BrowserSubprocessPath);
            settings.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/56.0.2924.87 Safari/537.36";
            // A requested port is used only if it lies strictly between 1024 and 65535, otherwise
            // 8088 is used. For example, 9222 stays 9222, while 80 or 65535 become 8088.
            if (DebuggingPort != 0)
            {
                var port = 8088;
                if (DebuggingPort > 1024 && DebuggingPort < 65535) port = DebuggingPort;
                settings.RemoteDebuggingPort = port;
            }
            // The relative cache path is made absolute, and the same folder also serves as the
            // user data path.
            if (!String.IsNullOrEmpty(CachePath))
            {
                settings.CachePath = Path.GetFullPath(CachePath);
                settings.UserDataPath = settings.CachePath;
            }

            Cef.EnableHighDPISupport();
            settings.WindowlessRenderingEnabled = true;

            if (IsSingleProcess)
            {
                settings.CefCommandLineArgs.Add(Values.SingleProcess, PropertyValues.DefaultValue);
            }

            settings.CefCommandLineArgs.Add(Values.TouchEvent, PropertyValues.DefaultValue);
            if (!EnableDirectWrite)
            {
                settings.CefCommandLineArgs.Add(Values.Off_Direct_Write, PropertyValues.DefaultValue);
            }

            // The locale goes both to the engine's locale switch and to the Accept-Language list.
            settings.CefCommandLineArgs.Add(Values.SetLocale, Locale);
            settings.AcceptLanguageList = Locale;

            settings.CefCommandLineArgs.Add("enable-media-stream", PropertyValues.DefaultValue);
            settings.CefCommandLineArgs.Add(Values.AutoPlay, PropertyValues.DefaultValue);

            IBrowserProcessHandler browserProcessHandler;
            // Flash loads the pepper plugin from an x86 subfolder next to the CefSharp assembly; a
            // missing assembly stops Start with FileNotFoundException.
            if (this.EnableFlash)
            {
                System.Reflection.Assembly curAssembly = System.Reflection.Assembly.GetAssembly(typeof(Cef));
                if (null == curAssembly) { throw new FileNotFoundException("CefSharp Assembly not exists."); }
                string newPepperFlashPath = Path.Combine(new FileInfo(curAssembly.Location).DirectoryName, @"x86\pepflashplayer.dll");

                settings.CefCommandLineArgs.Add(Values.PepperFlash, newPepperFlashPath);
                settings.CefCommandLineArgs.Add(Values.EnablePepperFlash, Values.DefaultValue);
            }

            browserProcessHandler = new BrowserProcessHandler();
            // Engine initialization happens here, after every setting and command-line switch
            // above has been added.
            CefExample.Init(settings, browserProcessHandler);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns -1, which Start treats as the signal to continue.
        /// </summary>
        private int ExecuteSubprocess(string[] args)
        {
            return -1;
        }

        /// <summary>
        /// Handlers receive a fresh object as sender and may set IsBackup and IsDelete on the
        /// shared args. Backup runs before delete so the copies are taken before the originals are
        /// removed.
        /// </summary>
        protected void OnCacheIndexCheckFailed(string errorMessage)
        {
            var args = new CacheIndexCheckEventArgs();
            args.ErrorMessage = errorMessage;
            if (this.CacheIndexCheckFailed != null)
            {
                this.CacheIndexCheckFailed(new object(), args);
            }

            if (args.IsBackup)
            {
                // Any existing bak folder under the cache is replaced by an empty one, so the
                // File.Copy calls below, which do not overwrite, do not collide with old copies.
                var dirInfo = new DirectoryInfo(this.CachePath);
                var targetDir = Path.Combine(dirInfo.FullName, @"bak");
                try
                {
                    if (Directory.Exists(targetDir))
                    {
                        // The recursive delete removes the old backup together with its contents.
                        Directory.Delete(targetDir, true);
                    }
                    Directory.CreateDirectory(targetDir);
                }
                catch (Exception) { }
                
                foreach (var preservedFile in PreservedFiles)
                {
                    // Each copy has its own try, so a missing or locked entry does not stop the
                    // rest.
                    try
                    {
                        File.Copy(Path.Combine(this.CachePath, preservedFile), Path.Combine(targetDir, preservedFile));
                    } catch (Exception) { }
                }

                foreach (var preseredDir in PreservedDirectories)
                {
                    try
                    {
                        CopyAll(new DirectoryInfo(Path.Combine(this.CachePath, preseredDir)), new DirectoryInfo(Path.Combine(targetDir, preseredDir)));
                    }
                    catch (Exception) { }
                }
            }

            if (args.IsDelete)
            {
                // Files and directories are deleted only if present, and each deletion failure is
                // swallowed on its own.
                foreach (var preservedFile in PreservedFiles)
                {
                    try
                    {
                        string filePath = Path.Combine(this.CachePath, preservedFile);
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    }
                    catch (Exception) { }
                }

                foreach (var preseredDir in PreservedDirectories)
                {
                    try
                    {
                        string dirPath = Path.Combine(this.CachePath, preseredDir);
                        if (Directory.Exists(dirPath))
                        {
                            Directory.Delete(dirPath, true);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Maps each source path into the target by swapping the source root for the target root,
        /// then overwrites existing files. A missing target folder is created first, so the copy
        /// also works into a new location.
        /// </summary>
        internal static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (!target.Exists)
            {
                target.Create();
            }

            // Copy each file into the directory
            foreach (var fileInfo in source.EnumerateFiles())
            {
                File.Copy(fileInfo.FullName, fileInfo.FullName.Replace(source.FullName, target.FullName), true);
            }

            // Copy each subdirectory using recursion
            foreach (var subDir in source.EnumerateDirectories())
            {
                var copySubDir = subDir.FullName.Replace(source.FullName, target.FullName);
                // A subdirectory that already exists in the target is reused, and its contents
                // are refreshed by the recursive copy.
                DirectoryInfo nextTargetSubDir = Directory.CreateDirectory(copySubDir);
                CopyAll(subDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Reference-equal duplicates are not added twice. After adding, collected entries are
        /// pruned; the nested lock on syncObj is the same monitor and re-enters.
        /// </summary>
        public static void RegisterAliveBrowser(IWebBrowser browser)
        {
            lock (syncObj)
            {
                var alreadyExists = riAliveBrowsers.Any(x =>
                {
                    IWebBrowser aliveBrowser;
                    if (x.TryGetTarget(out aliveBrowser) && aliveBrowser == browser) return true;

                    return false;
                });

                if (alreadyExists) return;

                riAliveBrowsers.Add(new WeakReference<IWebBrowser>(browser));

                CleanAliveBrowserList();
            }
        }

        /// <summary>
        /// Removes only the first live match. Register prevents duplicates, so there is at most one
        /// such entry; collected entries remain until the next prune.
        /// </summary>
        public static void UnregisterAliveBrowser(IWebBrowser browser)
        {
            lock (syncObj)
            {
                WeakReference<IWebBrowser> existBrowser = riAliveBrowsers.FirstOrDefault(x =>
                {
                    IWebBrowser aliveBrowser;

                    if (x.TryGetTarget(out aliveBrowser) && aliveBrowser == browser) return true;

                    return false;
                });

                if (existBrowser != null)
                {
                    riAliveBrowsers.Remove(existBrowser);
                }
            }
        }

        /// <summary>
        /// Returns a new list of the targets still alive, which holds strong references to them
        /// while the caller keeps it.
        /// </summary>
        public static List<IWebBrowser> GetAliveBrowser()
        {
            lock (syncObj)
            {
                return riAliveBrowsers.Select(x =>
                {
                    IWebBrowser aliveBrowser;
                    if (x.TryGetTarget(out aliveBrowser)) return aliveBrowser;

                    return null;
                }).Where(x => x != null).ToList();
            }
        }

        /// <summary>
        /// Drops entries whose target has been collected from the static IWebBrowser list only.
        /// </summary>
        private static void CleanAliveBrowserList()
        {
            lock (syncObj)
            {
                var deadList = riAliveBrowsers.Where(x =>
                {
                    IWebBrowser deadBrowser;
                    if (!x.TryGetTarget(out deadBrowser)) return true;

                    return false;
                }).
                    ToList();

                foreach (var weakRef in deadList)
                {
                    riAliveBrowsers.Remove(weakRef);
                }
            }
        }

        public void CheckRuntimeDependency()
        {
            // Delegates the check to RuntimeDependencyChecker for the CEFSHARPR40 runtime type.
            RuntimeDependencyChecker.CheckRuntimeDependency(RuntimeType.CEFSHARPR40);
        }

        /// <summary>
        /// Snapshot of this instance's live IWpfWebBrowser targets, taken under the static
        /// syncObj2.
        /// </summary>
        public List<IWpfWebBrowser> GetAliveWebBrowser()
        {
            lock (syncObj2)
            {
                return _aliveBrowsers.Select(x =>
                {
                    IWpfWebBrowser aliveBrowser;

                    if (x.TryGetTarget(out aliveBrowser)) return aliveBrowser;

                    return null;
                }).
                    Where(x => x != null).
                    ToList();
            }
        }

        /// <summary>
        /// Like the static overload, but for this instance's list. CleanAliveBrowserList takes
        /// syncObj while syncObj2 is held, so code that takes both locks should keep that order.
        /// </summary>
        public void RegisterAliveBrowser(IWpfWebBrowser browser)
        {
            lock (syncObj2)
            {
                var alreadyExists = _aliveBrowsers.Any(x =>
                {
                    IWpfWebBrowser aliveBrowser;
                    if (x.TryGetTarget(out aliveBrowser) && aliveBrowser == browser) return true;

                    return false;
                });

                if (alreadyExists) return;

                _aliveBrowsers.Add(new WeakReference<IWpfWebBrowser>(browser));

                CleanAliveBrowserList();
            }
        }

        /// <summary>
        /// Removes the first entry whose live target is this browser; nothing happens if the
        /// browser was never registered.
        /// </summary>
        public void UnRegisterAliveBrowser(IWpfWebBrowser browser)
        {
            lock (syncObj2)
            {
                var existBrowser = _aliveBrowsers.FirstOrDefault(x =>
                {
                    IWpfWebBrowser aliveBrowser;

                    if (x.TryGetTarget(out aliveBrowser) && aliveBrowser == browser) return true;
                    
                    return false;
                });

                if (existBrowser != null)
                {
                    _aliveBrowsers.Remove(existBrowser);
                }
            }
        }
        #endregion

        #region Private Static Fileds
        private static readonly bool HostApplicationDebug = Debugger.IsAttached;

        /// <summary>
        /// Guards riAliveBrowsers and is shared by all instances.
        /// </summary>
        private static readonly object syncObj = new object();

        private static readonly List<WeakReference<IWebBrowser>> riAliveBrowsers = new List<WeakReference<IWebBrowser>>();

        /// <summary>
        /// Static, so one lock serializes access to the _aliveBrowsers lists of every manager
        /// instance.
        /// </summary>
        private static readonly object syncObj2 = new object();

        #endregion
    }
}
