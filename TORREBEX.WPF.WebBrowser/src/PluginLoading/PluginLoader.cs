/*
 * Loads a plugin assembly from a folder named in the application settings and exposes the object
 * it creates through a static facade, with event-argument and resource-lookup classes alongside.
 * The WebBrowserManager static constructor calls PluginLoader.LoadPlugin, which stores pluginName
 * and pluginAssembly in static fields; CreatePluginInstance reuses those fields, so it only works
 * after a successful LoadPlugin. Most WebBrowserManager properties and methods forward straight to
 * Manager, so when loading fails and Manager is null they throw NullReferenceException.
 * Cache-index failures raised by the manager are re-raised through WebBrowserManager's own event,
 * which Start wires up.
 */
#pragma warning disable 1591

namespace PluginLoading
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Text;
    using Microsoft.Win32;
    using System.Reflection;
    using System.Linq;
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using StringTable = global::CIavG0eogvUeIPA3wM.StringTable;

    /// <summary>
    /// Static and stateful: LoadPlugin fills pluginName and pluginAssembly, and
    /// CreatePluginInstance reads them, so the two calls must happen in that order.
    /// </summary>
    internal static class PluginLoader
    {
        static PluginLoader()
        {
            // pluginAssembly keeps its default of null. A CreatePluginInstance call before any
            // successful load therefore fails on the null assembly, and the catch turns that into
            // a logged null.
            pluginName = string.Empty;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object LoadPlugin()
        {
            object instance = null;

            try
            {
                // A missing setting gives null here, and Path.Combine then throws
                // ArgumentNullException, which ends in the catch below and a null result.
                string pluginFolder = ConfigurationManager.AppSettings[StringTable.QWuwZro6IJ(4646)];
                // Resolved against the application base directory rather than the working
                // directory. An absolute setting value makes Path.Combine return it unchanged.
                string pluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pluginFolder);
                if (!Directory.Exists(pluginPath))
                    return null;

                DirectoryInfo directory = new DirectoryInfo(pluginPath);
                // Converted to a List so that entries can be removed in place by the loop below.
                List<FileInfo> files = directory.GetFiles(StringTable.QWuwZro6IJ(4668)).ToList();
                // Walks backwards so that removing index i does not shift the entries still to be
                // visited. Walking forwards would skip the item after each removal.
                for (int i = files.Count - 1; i >= 0; i--)
                {
                    // The extension is upper-cased before comparing, so differently cased
                    // spellings of the same extension compare alike against the table string.
                    if (files[i].Extension.ToUpper() == StringTable.QWuwZro6IJ(4732))
                    {
                        files.Remove(files[i]);
                    }
                }
                // With no files left, files[0] throws ArgumentOutOfRangeException and the result
                // is null. With several files, whichever one GetFiles lists first is used. Each
                // Replace removes every occurrence of its string anywhere in the name, not only at
                // the end.
                pluginName = files[0].Name.Replace(StringTable.QWuwZro6IJ(4758), "").Replace(StringTable.QWuwZro6IJ(4770), "").Replace(StringTable.QWuwZro6IJ(4782), "");
                // The path is joined by plain concatenation, with the string under key 4794
                // between folder and name. The string under key 4758, which was stripped from the
                // name above, is appended again. The loaded assembly is kept for
                // CreatePluginInstance.
                pluginAssembly = Assembly.LoadFrom(pluginPath + StringTable.QWuwZro6IJ(4794) + pluginName + StringTable.QWuwZro6IJ(4758));
                // The manager type name is the stripped file name plus a fixed suffix, so the file
                // name and the type name inside the assembly have to match.
                string typeName = GetManagerTypeName(pluginName);
                instance = pluginAssembly.CreateInstance(typeName);
                return instance;
            }
            catch (Exception ex)
            {
                // Every failure in this method is logged and reported to the caller as null.
                TORREBEX.WPF.WebBrowser.BrowserLog.Exception(ex);
                instance = null;
                return instance;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object CreatePluginInstance()
        {
            object instance = null;

            try
            {
                // If LoadPlugin never set pluginName, this name is just the suffix, since
                // pluginName starts as an empty string.
                string typeName = GetInstanceTypeName(pluginName);
                instance = pluginAssembly.CreateInstance(typeName);
                return instance;
            }
            catch (Exception ex)
            {
                TORREBEX.WPF.WebBrowser.BrowserLog.Exception(ex);
                instance = null;
                return instance;
            }
        }
        /// <summary>
        /// Appends the manager suffix (key 4800). It differs from GetInstanceTypeName only in the
        /// table key used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetManagerTypeName(string name)
        {
            return name + StringTable.QWuwZro6IJ(4800);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetInstanceTypeName(string name)
        {
            // Appends the instance suffix (key 4840) to the same base name.
            return name + StringTable.QWuwZro6IJ(4840);
        }
        /// <summary>
        /// Written only by LoadPlugin and read by CreatePluginInstance.
        /// </summary>
        private static string pluginName;
        private static Assembly pluginAssembly;
    }
}

namespace TORREBEX.WPF.WebBrowser
{
    using PluginLoading;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Windows.Controls;
    using System.Windows;
    using System.Diagnostics;

    using System.Runtime.CompilerServices;
#pragma warning disable 0436
    /// <summary>
    /// Carries one text value. The constructor stores whatever it is given, null included.
    /// </summary>
    public class UserPrintPreviewEventArgs : EventArgs
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserPrintPreviewEventArgs(string printText)
        {
            PrintText = printText;
        }
        public string PrintText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return printTextValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { printTextValue = value; }
        }

        /// <summary>
        /// Hidden from debugger views so that only the PrintText property shows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string printTextValue;
    }
}
#pragma warning disable 0436

namespace TORREBEX.WPF.WebBrowser
{
    using PluginLoading;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Controls;
    using System.IO;
    using System.Windows.Media;
    using System.Windows;
    using System.Diagnostics;

    using System.Runtime.CompilerServices;
    /// <summary>
    /// Runs its static constructor once, on the first access to any member. That first access
    /// therefore triggers the disk scan and the plugin load.
    /// </summary>
    public static class WebBrowserManager
    {
        static WebBrowserManager()
        {
            object instance = PluginLoader.LoadPlugin();
            // `as` yields null both when loading failed and when the created object does not
            // implement IWebBrowserManager. Both cases leave Manager null.
            Manager = instance as IWebBrowserManager;
            // With Manager null, the default is skipped so that the class stays usable and
            // callers can check Manager.
            if (Manager != null)
                BackspaceNavigation = true;
            // Created whether or not the plugin loaded, so this list is usable even when Manager
            // is null.
            LocalResourceCacheList = new List<LocalResourceCache>();
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static IWebBrowserManager manager;

        /// <summary>
        /// The setter is private and only the static constructor assigns it, so the manager cannot
        /// be replaced later.
        /// </summary>
        public static IWebBrowserManager Manager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return manager; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { manager = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static List<LocalResourceCache> localResourceCacheList;

        /// <summary>
        /// The public setter lets callers replace the list or set it to null. Nothing in this class
        /// reads it.
        /// </summary>
        public static List<LocalResourceCache> LocalResourceCacheList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return localResourceCacheList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { localResourceCacheList = value; }
        }

        /// <summary>
        /// Pure pass-through to the plugin. Like all forwarding members below, it throws
        /// NullReferenceException when Manager is null.
        /// </summary>
        public static bool BackspaceNavigation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.BackspaceNavigation;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.BackspaceNavigation = value;
            }
        }

        public static bool NativeOpenFileDialog
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.NativeOpenFileDialog;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.NativeOpenFileDialog = value;
            }
        }

        /// <summary>
        /// Read-only here. The facade changes this value only through SetCachePath, which forwards
        /// to the manager.
        /// </summary>
        public static string CachePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.CachePath;
            }
        }

        /// <summary>
        /// Read-only here. The facade changes this value only through SetCookiePath.
        /// </summary>
        public static string CookiesPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.CookiesPath;
            }
        }

        /// <summary>
        /// The value is forwarded unchanged, with no range check at this layer.
        /// </summary>
        public static int DebuggingPort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.DebuggingPort;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.DebuggingPort = value;
            }
        }

        public static bool EnableFlash
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.EnableFlash;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.EnableFlash = value;
            }
        }
        public static bool EnableDirectWrite
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.EnableDirectWrite;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.EnableDirectWrite = value;
            }
        }

        public static bool IsSingleProcess
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.IsSingleProcess;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.IsSingleProcess = value;
            }
        }

        public static string HostApplicationPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.HostApplicationPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.HostApplicationPath = value;
            }
        }

        public static bool IgnoreCertificateErrors
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.IgnoreCertificateErrors;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.IgnoreCertificateErrors = value;
            }
        }

        public static string Locale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.Locale;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.Locale = value;
            }
        }

        /// <summary>
        /// Read-only here, like LogSeverity below. SetLogParam takes both values in one call.
        /// </summary>
        public static string LogPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.LogPath;
            }
        }

        public static LogSeverity LogSeverity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.LogSeverity;
            }
        }

        public static bool IsCanUseMenus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Manager.IsCanUseMenus;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Manager.IsCanUseMenus = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool BeginClientAuth(string url, string hashString)
        {
            // Forwards both strings unchanged and returns the manager's result.
            return Manager.BeginClientAuth(url, hashString);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FlushCookies()
        {
            return Manager.FlushCookies();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEVersion GetIEVersion()
        {
            return Manager.GetIEVersion();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCachePath(string path)
        {
            Manager.SetCachePath(path);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCookiePath(string path)
        {
            Manager.SetCookiePath(path);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIEVersion(IEVersion version)
        {
            Manager.SetIEVersion(version);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLogParam(LogSeverity severity, string path)
        {
            Manager.SetLogParam(severity, path);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetProxyServer(string proxyserver, string user, string password)
        {
            // All three strings, the password included, are passed through as given.
            Manager.SetProxyServer(proxyserver, user, password);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Shutdown()
        {
            // Does not detach the CacheIndexCheckFailed handler that Start attached.
            Manager.Shutdown();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Start()
        {
            // The handler is attached before Start so that failures raised while starting are
            // forwarded. Each call to Start detaches it first, so it stays attached only once.
            Manager.CacheIndexCheckFailed -= new EventHandler<CacheIndexCheckEventArgs>(OnManagerCacheIndexCheckFailed);
            Manager.CacheIndexCheckFailed += new EventHandler<CacheIndexCheckEventArgs>(OnManagerCacheIndexCheckFailed);
            // If Manager is null, the detach line above already throws, so Start is never reached.
            Manager.Start();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnManagerCacheIndexCheckFailed(object sender, CacheIndexCheckEventArgs e)
        {
            if (managerCacheIndexCheckFailed != null)
                managerCacheIndexCheckFailed(new object(), e);
        }

        /// <summary>
        /// Backing delegate for the custom event below. It is null when there are no subscribers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static EventHandler<CacheIndexCheckEventArgs> managerCacheIndexCheckFailed;

        public static event EventHandler<CacheIndexCheckEventArgs> ManagerCacheIndexCheckFailed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Lock-free update: read the delegate, combine it with the new handler, and store
                // the result only if the field still holds what was read. If another thread
                // changed it in between, CompareExchange returns that newer value and the loop
                // retries with it. Example: two threads adding A and B both read null, one stores
                // A, the other sees A, loops, and stores A+B.
                EventHandler<CacheIndexCheckEventArgs> current = managerCacheIndexCheckFailed;
                EventHandler<CacheIndexCheckEventArgs> original;
                do
                {
                    original = current;
                    EventHandler<CacheIndexCheckEventArgs> combined = (EventHandler<CacheIndexCheckEventArgs>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref managerCacheIndexCheckFailed, combined, original);
                }
                while (current != original);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
                // added leaves the list unchanged, and removing the last handler sets the field to
                // null.
                EventHandler<CacheIndexCheckEventArgs> current = managerCacheIndexCheckFailed;
                EventHandler<CacheIndexCheckEventArgs> original;
                do
                {
                    original = current;
                    EventHandler<CacheIndexCheckEventArgs> remaining = (EventHandler<CacheIndexCheckEventArgs>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref managerCacheIndexCheckFailed, remaining, original);
                }
                while (current != original);
            }
        }
        /// <summary>
        /// Pass-through to the manager.
        /// </summary>
        public static PrintPreviewMode PrintPreviewMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Manager.PrintPreviewMode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Manager.PrintPreviewMode = value; }
        }
        /// <summary>
        /// Pass-through; the string is neither parsed nor checked here.
        /// </summary>
        public static string AllowExtensionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Manager.AllowExtensionName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Manager.AllowExtensionName = value; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExecuteAsync(object javascriptCallback, params object[] parms)
        {
            // With no extra arguments, C# passes an empty array as parms, not null.
            Manager.ExecuteAsync(javascriptCallback, parms);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCookie(string uri, CefCookie cefCookie)
        {
            // Forwards the target URI and cookie object unchanged.
            Manager.SetCookie(uri, cefCookie);
        }
    }
}
#pragma warning disable 0436

namespace TORREBEX.WPF.WebBrowser
{
    using PluginLoading;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Diagnostics;

    using System.Runtime.CompilerServices;
    /// <summary>
    /// Both flags start true, so a handler that does nothing leaves them true. ErrorMessage starts
    /// as null.
    /// </summary>
    public class CacheIndexCheckEventArgs : EventArgs
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CacheIndexCheckEventArgs()
        {
            IsBackup = true;
            IsDelete = true;
        }
        public string ErrorMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return errorMessage; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { errorMessage = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string errorMessage;

        public bool IsBackup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isBackup; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { isBackup = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBackup;

        public bool IsDelete
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isDelete; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { isDelete = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isDelete;
    }
}
#pragma warning disable 0436

namespace TORREBEX.WPF.WebBrowser
{
    using PluginLoading;
    using System.Collections.Generic;
    using System.Diagnostics;

    using System.Runtime.CompilerServices;
    /// <summary>
    /// Holds a domain and a string-to-string map. The constructor creates an empty map, so
    /// PortAndPath is non-null unless a caller sets it to null.
    /// </summary>
    public class LocalResourceCache
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocalResourceCache()
        {
            // Uses the default string comparer, so keys are matched case-sensitively.
            PortAndPath = new Dictionary<string, string>();
        }
        public string Domain
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return domain; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { domain = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string domain;
        public Dictionary<string, string> PortAndPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return portAndPath; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { portAndPath = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, string> portAndPath;
    }
}
namespace TORREBEX.WPF.WebBrowser.Resources.Strings
{
#pragma warning disable 1591

    using System;

    /// <summary>
    ///  A strongly-typed resource class, for looking up localized strings, etc.
    ///</summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class StringResources {

        /// <summary>
        /// Created lazily by ResourceStore and reused after that.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceManager;

        /// <summary>
        /// Null unless set, in which case ResourceManager.GetString uses the current thread's
        /// CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal StringResources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        ///</summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceStore {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // The ResourceManager is built on first access and cached for later lookups.
                if (object.ReferenceEquals(resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("z3qJnoJQPAkHlkCNsh.F3KaErBbr1QyIxDfPK", typeof(StringResources).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        ///</summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return resourceCulture;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                resourceCulture = value;
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string LookupPrimaryText() {
            // The resource key comes from the string table. GetString returns null when no
            // resource has that key.
            return ResourceStore.GetString(global::CIavG0eogvUeIPA3wM.StringTable.QWuwZro6IJ(4872), resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string LookupSecondaryText() {
            // Same lookup as LookupPrimaryText, with a different table key.
            return ResourceStore.GetString(global::CIavG0eogvUeIPA3wM.StringTable.QWuwZro6IJ(4920), resourceCulture);
        }
    }
    #pragma warning restore 1591
}

namespace TORREBEX.WPF.WebBrowser.Resources.Messages
{
    #pragma warning disable 1591

    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class MessageResources {

        /// <summary>
        /// Created lazily by MessageStore and reused after that.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceManager;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MessageResources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager MessageStore {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // Built on first access and cached, the same pattern as StringResources.
                if (object.ReferenceEquals(resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("vyd1wL5P8L0K83SWsL.tr5xK4AtAXjqSchQBV", typeof(MessageResources).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo MessageCulture {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return resourceCulture;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                resourceCulture = value;
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string LookupMessage() {
            // Looks up one message by a key from the string table, using MessageCulture when it is
            // set. It returns null when the key is missing.
            return MessageStore.GetString(global::CIavG0eogvUeIPA3wM.StringTable.QWuwZro6IJ(4970), resourceCulture);
        }
    }
    #pragma warning restore 1591
}
