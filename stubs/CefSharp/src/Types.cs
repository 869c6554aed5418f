// Plain stand-in for CefSharp's browser, request, callback and settings types: no Chromium engine runs behind them.
// Where CefSharp 75 (TORREBEX.WPF.WebBrowser.CefSharp75) and CefSharp 100 (TORREBEX.WPF.WebBrowser.CefSharp100) call a member in two forms, both are here.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CefSharp.Structs;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
    }

    public interface IBrowser : IDisposable
    {
        int Identifier { get; }
        IFrame FocusedFrame { get; }
        bool IsPopup { get; }
        bool IsDisposed { get; }
        bool HasDocument { get; }
        IBrowserHost GetHost();
        void CloseBrowser(bool forceClose);
        void Reload(bool ignoreCache = false);
        void StopLoad();
        void GoBack();
        void GoForward();
    }

    public interface IBrowserHost : IDisposable
    {
        IntPtr GetWindowHandle();
        void ShowDevTools();
        void CloseDevTools();
        void Print();
        void Find(int identifier, string searchText, bool forward, bool matchCase, bool findNext);
        void Find(string searchText, bool forward, bool matchCase, bool findNext);
        void StopFinding(bool clearSelection);
        void AddWordToDictionary(string word);
        void ImeSetComposition(string text, CompositionUnderline[] underlines, Range? replacementRange, Range? selectionRange);
        void ImeCancelComposition();
    }

    public interface IFrame : IDisposable
    {
        string Url { get; }
        void Undo();
        void Redo();
        void Cut();
        void Copy();
        void Paste();
        void Delete();
        void SelectAll();
        void ViewSource();
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    public interface IPostData : IDisposable
    {
    }

    public interface IRequest
    {
        ulong Identifier { get; }
        string Url { get; set; }
        string Method { get; set; }
        NameValueCollection Headers { get; set; }
        IPostData PostData { get; set; }
        string ReferrerUrl { get; }
        ReferrerPolicy ReferrerPolicy { get; }
        ResourceType ResourceType { get; }
        CefTransitionType TransitionType { get; }
        bool IsReadOnly { get; }
        bool IsDisposed { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; set; }
        string StatusText { get; set; }
        string MimeType { get; set; }
        NameValueCollection Headers { get; set; }
        CefErrorCode ErrorCode { get; set; }
    }

    public interface ICallback : IDisposable
    {
        void Continue();
        void Cancel();
    }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool allow);
    }

    public interface IAuthCallback : IDisposable
    {
        void Continue(string username, string password);
    }

    public interface ISelectClientCertificateCallback : IDisposable
    {
        void Select(X509Certificate2 selectedCert);
    }

    public interface IJsDialogCallback : IDisposable
    {
        void Continue(bool success, string userInput = "");
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
    }

    public interface IFileDialogCallback : IDisposable
    {
        void Continue(int selectedAcceptFilter, List<string> filePaths);
        void Continue(List<string> filePaths);
        void Cancel();
    }

    public interface IRunContextMenuCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Cancel();
    }

    public interface IContextMenuParams : IDisposable
    {
        ContextMenuType TypeFlags { get; }
        string SelectionText { get; }
        string MisspelledWord { get; }
    }

    public interface IMenuModel
    {
        int Count { get; }
        void Clear();
        CefMenuCommand GetCommandIdAt(int index);
        string GetLabelAt(int index);
        MenuItemType GetTypeAt(int index);
        bool IsEnabledAt(int index);
        bool Remove(CefMenuCommand commandId);
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo : IDisposable
    {
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        void SetAsWindowless(IntPtr parentHandle);
    }

    public interface IBrowserSettings : IDisposable
    {
    }

    public interface ISslInfo
    {
        CertStatus CertStatus { get; }
        X509Certificate2 X509Certificate { get; }
    }

    public interface IResponseFilter : IDisposable
    {
    }

    public interface IJavascriptCallback : IDisposable
    {
        bool CanExecute { get; }
        bool IsDisposed { get; }
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
        Task<JavascriptResponse> ExecuteWithTimeoutAsync(TimeSpan? timeout, params object[] parms);
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public interface ICookieManager : IDisposable
    {
        bool SetCookie(string url, Cookie cookie, ICallback callback = null);
        Task<bool> SetCookieAsync(string url, Cookie cookie);
        Task<List<Cookie>> VisitUrlCookiesAsync(string url, bool includeHttpOnly);
        Task<List<Cookie>> VisitAllCookiesAsync();
        Task<int> DeleteCookiesAsync(string url = null, string name = null);
        Task<bool> FlushStoreAsync();
    }

    /// <summary>The engine's global objects: with no engine here, initialising it fails.</summary>
    public static class Cef
    {
        public static string CefSharpVersion => "stand-in";

        public static string CefVersion => "stand-in";

        public static string ChromiumVersion => "stand-in";

        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler) => false;

        public static void Shutdown()
        {
        }

        public static void EnableHighDPISupport()
        {
        }

        /// <summary>No engine keeps cookies here: there is no global cookie manager.</summary>
        public static ICookieManager GetGlobalCookieManager() => null;
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }

        public static TimeSpan WcfTimeout { get; set; } = TimeSpan.FromSeconds(2);

        public static bool SubprocessExitIfParentProcessClosed { get; set; }

        public static bool FocusedNodeChangedEnabled { get; set; }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder { get; } = new BindingOptions();
    }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
    }

    /// <summary>Keeps the objects a browser binds to page script, by name; no page reads them here.</summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            if (objectToBind == null)
                throw new ArgumentNullException(nameof(objectToBind));
            if (objects.ContainsKey(name))
                throw new ArgumentException($"An object named {name} is already bound.", nameof(name));
            objects.Add(name, objectToBind);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public static class WebBrowserExtensions
    {
        public static void Find(this IWebBrowser browser, int identifier, string searchText, bool forward, bool matchCase, bool findNext)
        {
        }

        public static void StopFinding(this IWebBrowser browser, bool clearSelection)
        {
        }

        public static void StopLoad(this IWebBrowser browser)
        {
        }
    }

    /// <summary>Serves a resource from a stream.</summary>
    public class ResourceHandler
    {
        public Stream Stream { get; set; }

        public string MimeType { get; set; }

        public bool AutoDisposeStream { get; set; }

        public static ResourceHandler FromStream(Stream stream, string mimeType, bool autoDisposeStream) =>
            new ResourceHandler { Stream = stream, MimeType = mimeType, AutoDisposeStream = autoDisposeStream };

        /// <summary>The MIME type of a file extension (with or without its dot), as the registry of this machine names it.</summary>
        public static string GetMimeType(string extension) => System.Web.MimeMapping.GetMimeMapping("x." + (extension ?? string.Empty).TrimStart('.'));
    }

    public static class NativeMethodWrapper
    {
        public static void MemoryCopy(IntPtr dest, IntPtr src, int numberOfBytes)
        {
            var bytes = new byte[numberOfBytes];
            Marshal.Copy(src, bytes, 0, numberOfBytes);
            Marshal.Copy(bytes, 0, dest, numberOfBytes);
        }
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public bool HttpOnly { get; set; }
        public DateTime? Expires { get; set; }
        public DateTime Creation { get; set; }
        public DateTime LastAccess { get; set; }
    }

    public class DownloadItem
    {
        public bool IsValid { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
        public long CurrentSpeed { get; set; }
        public int PercentComplete { get; set; }
        public long TotalBytes { get; set; }
        public long ReceivedBytes { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string FullPath { get; set; }
        public int Id { get; set; }
        public string Url { get; set; }
        public string SuggestedFileName { get; set; }
        public string ContentDisposition { get; set; }
        public string MimeType { get; set; }
    }

    public class CefSettingsBase : IDisposable
    {
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
        public bool WindowlessRenderingEnabled { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public bool ExternalMessagePump { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public string CachePath { get; set; }
        public string UserDataPath { get; set; }
        public string Locale { get; set; }
        public string AcceptLanguageList { get; set; }
        public string LogFile { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public string UserAgent { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public int UncaughtExceptionStackSize { get; set; }
        public bool IgnoreCertificateErrors { get; set; }
        public IList<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme) => CefCustomSchemes.Add(scheme);

        public void Dispose()
        {
        }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public IBrowser Browser { get; set; }
        public IFrame Frame { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public IBrowser Browser { get; set; }
        public IFrame Frame { get; set; }
        public string Url { get; set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public IBrowser Browser { get; set; }
        public IFrame Frame { get; set; }
        public string Url { get; set; }
        public int HttpStatusCode { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public IBrowser Browser { get; set; }
        public bool CanGoBack { get; set; }
        public bool CanGoForward { get; set; }
        public bool IsLoading { get; set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public LogSeverity Level { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public int Line { get; set; }
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public string Value { get; set; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public string Address { get; set; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public string Title { get; set; }
    }

    public enum LogSeverity
    {
        Default = 0,
        Verbose = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Disable = 99,
    }

    public enum CefErrorCode
    {
        None = 0,
    }

    [Flags]
    public enum CertStatus
    {
        None = 0,
    }

    public enum CefMenuCommand
    {
        NotFound = -1,
        Back,
        Forward,
        Reload,
        ReloadNoCache,
        StopLoad,
        Undo,
        Redo,
        Cut,
        Copy,
        Paste,
        Delete,
        SelectAll,
        Find,
        Print,
        ViewSource,
        AddToDictionary,
        UserFirst = 26500,
        UserLast = 28500,
    }

    public enum MenuItemType
    {
        None,
        Command,
        Check,
        Radio,
        Separator,
        SubMenu,
    }

    [Flags]
    public enum ContextMenuType
    {
        None = 0,
        Page = 1,
        Frame = 2,
        Link = 4,
        Media = 8,
        Selection = 16,
        Editable = 32,
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
    }

    public enum WindowOpenDisposition
    {
        Unknown,
    }

    public enum KeyType
    {
        RawKeyDown,
        KeyDown,
        KeyUp,
        Char,
    }

    public enum CefFocusSource
    {
        FocusSourceNavigation,
        FocusSourceSystem,
    }

    public enum CefTerminationStatus
    {
        AbnormalTermination,
        ProcessWasKilled,
        ProcessCrashed,
        OutOfMemory,
    }

    public enum CefReturnValue
    {
        Cancel,
        Continue,
        ContinueAsync,
    }

    public enum CefJsDialogType
    {
        Alert,
        Confirm,
        Prompt,
    }

    public enum CefFileDialogMode
    {
        Open,
        OpenMultiple,
        OpenFolder,
        Save,
    }

    [Flags]
    public enum CefFileDialogFlags
    {
        None = 0,
    }

    public enum ReferrerPolicy
    {
        Default,
    }

    public enum ResourceType
    {
        MainFrame,
        SubFrame,
    }

    [Flags]
    public enum CefTransitionType : uint
    {
        LinkClicked = 0,
    }

    public enum UrlRequestStatus
    {
        Unknown,
        Success,
        IoPending,
        Canceled,
        Failed,
    }

    public static class DevToolsExtensions
    {
        public static DevTools.DevToolsClient GetDevToolsClient(this IWebBrowser chromiumWebBrowser) => new DevTools.DevToolsClient();
    }

    /// <summary>Creates COM objects through their interface's CoClass and releases them on Dispose.</summary>
    public sealed class ComReleaser : IDisposable
    {
        private readonly List<object> created = new List<object>();

        public T CreateComObject<T>()
        {
            var coClass = (CoClassAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(CoClassAttribute));
            if (coClass == null)
                throw new InvalidOperationException($"{typeof(T).Name} names no COM class.");
            object instance = Activator.CreateInstance(coClass.CoClass);
            created.Add(instance);
            return (T)instance;
        }

        public void Dispose()
        {
            foreach (object instance in created)
            {
                if (Marshal.IsComObject(instance))
                    Marshal.ReleaseComObject(instance);
            }
            created.Clear();
        }
    }
}

namespace CefSharp.Callback
{
    public interface IResourceReadCallback : IDisposable
    {
    }

    public interface IResourceSkipCallback : IDisposable
    {
    }
}

namespace CefSharp.Enums
{
    public enum CursorType
    {
        Pointer,
    }

    public enum TextInputMode
    {
        Default,
        None,
        Text,
    }
}

namespace CefSharp.Structs
{
    public struct Size
    {
        public int Width { get; }
        public int Height { get; }
    }

    public struct Rect
    {
        public Rect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
    }

    public struct Range
    {
        public Range(int from, int to)
        {
            From = from;
            To = to;
        }

        public int From { get; }
        public int To { get; }
    }

    public struct CompositionUnderline
    {
    }

    public struct CursorInfo
    {
    }
}

namespace CefSharp.DevTools
{
    public class DevToolsClient : IDisposable
    {
        public HeapProfilerClient HeapProfiler { get; } = new HeapProfilerClient();

        public void Dispose()
        {
        }
    }

    public class HeapProfilerClient
    {
        /// <summary>No JavaScript heap is here to collect: completes at once.</summary>
        public Task CollectGarbageAsync() => Task.CompletedTask;
    }
}

namespace CefSharp
{
    public class CefSettings : CefSettingsBase
    {
    }
}
