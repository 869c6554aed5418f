using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// WPF封装的浏览器
    /// </summary>
    public interface IWpfWebBrowser : IDisposable
    {
        /// <summary>
        /// 后退
        /// </summary>
        ICommand BackCommand
        {
            get;
        }
        /// <summary>
        /// Each action is exposed twice: an ICommand for WPF bindings and a method for direct
        /// calls. Both name the same operation.
        /// </summary>
        void Back();
        /// <summary>
        /// 前进
        /// </summary>
        ICommand ForwardCommand
        {
            get;
        }
        /// <summary>
        /// CanGoForward reports whether there is a page to move forward to, and CanGoBack does the
        /// same for Back.
        /// </summary>
        void Forward();
        /// <summary>
        /// 重新加载
        /// </summary>
        ICommand ReloadCommand
        {
            get;
        }
        void Reload();
        /// <summary>
        /// 打印
        /// </summary>
        ICommand PrintCommand
        {
            get;
        }
        void Print();
        /// <summary>
        /// 放大
        /// </summary>
        ICommand ZoomInCommand
        {
            get;
        }
        void ZoomIn();
        /// <summary>
        /// 缩小
        /// </summary>
        ICommand ZoomOutCommand
        {
            get;
        }
        void ZoomOut();
        /// <summary>
        /// 重置缩放
        /// </summary>
        ICommand ZoomResetCommand
        {
            get;
        }
        /// <summary>
        /// ZoomReset undoes ZoomIn and ZoomOut by resetting ZoomLevel, instead of stepping it back.
        /// </summary>
        void ZoomReset();
        /// <summary>
        /// 查看源码
        /// </summary>
        ICommand ViewSourceCommand
        {
            get;
        }
        void ViewSource();
        /// <summary>
        /// 清理Cache
        /// </summary>
        ICommand CleanupCommand
        {
            get;
        }
        /// <summary>
        /// Per its summary, Cleanup clears the cache. It is not Dispose, which releases the browser
        /// itself.
        /// </summary>
        void Cleanup();
        /// <summary>
        /// 停止
        /// </summary>
        ICommand StopCommand
        {
            get;
        }
        void Stop();
        /// <summary>
        /// 剪切
        /// </summary>
        ICommand CutCommand
        {
            get;
        }
        void Cut();
        /// <summary>
        /// 复制
        /// </summary>
        ICommand CopyCommand
        {
            get;
        }
        void Copy();
        /// <summary>
        /// 粘贴
        /// </summary>
        ICommand PasteCommand
        {
            get;
        }
        void Paste();
        /// <summary>
        /// 选中所有
        /// </summary>
        ICommand SelectAllCommand
        {
            get;
        }
        void SelectAll();
        /// <summary>
        /// 撤销
        /// </summary>
        ICommand UndoCommand
        {
            get;
        }
        void Undo();
        /// <summary>
        /// 重做
        /// </summary>
        ICommand RedoCommand
        {
            get;
        }
        void Redo();
        /// <summary>
        /// 调试工具
        /// </summary>
        ICommand ShowDevToolsCommand
        {
            get;
        }
        void ShowDevTools();

        /// <summary>
        /// CloseDevToolsCommand has no summary of its own. It is the counterpart of
        /// ShowDevToolsCommand and closes what that opened.
        /// </summary>
        ICommand CloseDevToolsCommand
        {
            get;
        }
        /// <summary>
        /// CloseDevTools pairs with ShowDevTools in the same way CloseDevToolsCommand pairs with
        /// ShowDevToolsCommand.
        /// </summary>
        void CloseDevTools();
        /// <summary>
        /// 获取输入控件相关文件的路径
        /// </summary>
        /// <returns></returns>
        string GetLastInputFilePath();
        /// <summary>
        /// 加载指定的url地址
        /// </summary>
        /// <param name="url"></param>
        void Load(string url);
        /// <summary>
        /// 加载指定的html内容
        /// </summary>
        /// <param name="html"></param>
        void LoadString(string html);
        /// <summary>
        /// 在主框架下执行Js语句
        /// </summary>
        /// <param name="script"></param>
        void ExecuteJavaScriptAsync(string script);
        /// <summary>
        /// 在主框架下执行Js方法
        /// </summary>
        /// <param name="method"></param>
        void ExecuteJavaScriptMethodAsync(string method, string args);
        /// <summary>
        /// 删除cookie
        /// </summary>
        /// <param name="cookieName"></param>
        /// <returns></returns>
        bool DeleteCookie(string cookieName);
        /// <summary>
        /// 删除所有cookie
        /// </summary>
        /// <returns></returns>
        bool DeleteAllCookies();
        /// <summary>
        /// 获取Cookie的值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        string GetCookieValue(string name);
        /// <summary>
        /// 获取Cookies
        /// </summary>
        /// <returns></returns>
        List<CefCookie> GetCookies();
        /// <summary>
        /// 设置Cookie
        /// </summary>
        /// <param name="cookie"></param>
        /// <returns></returns>
        bool SetCookie(CefCookie cookie);
        /// <summary>
        /// 输出PDF
        /// </summary>
        /// <param name="path"></param>
        void PrintToPdf(string path);
        /// <summary>
        /// 提供给JS调用的对象
        /// </summary>
        /// <param name="name"></param>
        /// <param name="objectToBind"></param>
        /// <param name="camelCaseJavascriptNames"></param>
        void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true);
        /// <summary>
        /// 提供给JS调用的对象
        /// </summary>
        /// <param name="name"></param>
        /// <param name="objectToBind"></param>
        /// <param name="camelCaseJavascriptNames"></param>
        void RegisterAsyncJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true);
        /// <summary>
        /// 执行js
        /// </summary>
        /// <param name="javascriptCallback">js类</param>
        /// <param name="parms">参数</param>
        void ExecuteAsync(object javascriptCallback, params object[] parms);

        /// <summary>
        /// 在javascript里等待方法完成
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task<object> EvaluateScriptAsync(string script);
        /// <summary>
        /// 设置CEF自动化测试的文档标题
        /// </summary>
        void SetCefAutoTestTitle();

        /// <summary>
        /// 对象渲染线程的Dispatcher
        /// </summary>
        Dispatcher Dispatcher
        {
            // A WPF object may only be touched on the thread that owns its Dispatcher. Calls from
            // other threads, such as task continuations, must go through Invoke or BeginInvoke on
            // this Dispatcher.
            get;
        }
        /// <summary>
        /// 缩放浏览器
        /// </summary>
        double ZoomLevel
        {
            get;
            // Any double is accepted by the type, so no range is enforced by this contract.
            set;
        }
        /// <summary>
        /// 缩放等级
        /// </summary>
        double ZoomLevelIncrement
        {
            get;
            // This is a separate value from ZoomLevel; changing it alone does not change the
            // current zoom.
            set;
        }
        /// <summary>
        /// 页面标题
        /// </summary>
        string Title
        {
            // Title is read-only. Subscribe to TitleChanged, whose arguments carry OldValue and
            // NewValue, instead of polling.
            get;
        }
        /// <summary>
        /// 是否忽略服务器返回的错误页面
        /// </summary>
        bool IgnoreServerErrorPage
        {
            get;
            // This is a flag the host sets; it is only read by the implementation, and nothing
            // here raises an event for it.
            set;
        }
        /// <summary>
        /// 启动Url
        /// </summary>
        string StartUrl
        {
            get;
            // StartUrl is a separate setting from Address, which tracks the current page.
            set;
        }
        /// <summary>
        /// 当前Url
        /// </summary>
        string Address
        {
            get;
            // Address can be set as well as read, and AddressChanged reports changes with old and
            // new values.
            set;
        }
        /// <summary>
        /// 是否完成初始化
        /// </summary>
        bool IsBrowserInitialized
        {
            // IsBrowserInitialized is read-only. IsBrowserInitializedChanged signals when it
            // changes, so hosts can wait for it instead of polling.
            get;
        }
        /// <summary>
        /// 是否正在加载
        /// </summary>
        bool IsLoading
        {
            // IsLoading is read-only. LoadingStateChanged is the event that reports loading
            // changes.
            get;
        }
        /// <summary>
        /// 光标指向提示字符串，对应控件里的ToolTip属性
        /// </summary>
        string TooltipText
        {
            // TooltipText is read-only and maps to the control's ToolTip, per its summary.
            get;
        }
        /// <summary>
        /// 是否可以前进
        /// </summary>
        bool CanGoForward
        {
            get;
        }
        /// <summary>
        /// 是否可以后退
        /// </summary>
        bool CanGoBack
        {
            // CanGoBack is read-only, so callers check it before Back or BackCommand instead of
            // setting it.
            get;
        }
        /// <summary>
        /// Js调用了Alert方法
        /// </summary>
        event EventHandler<JsAlertEventArgs> JsAlert;
        /// <summary>
        /// Js调用了confirm方法
        /// </summary>
        event EventHandler<JsConfirmEventArgs> JsConfirm;
        /// <summary>
        /// 用户在客户端执行程序打印预览触发，可以设置文档的页数
        /// </summary>
        event EventHandler<UserPrintPreviewEventArgs> UserPrintPreview;
        /// <summary>
        /// 下载完成后触发
        /// </summary>
        event EventHandler<DownloadEventArgs> DownloadCompleted;
        /// <summary>
        /// 资源反馈后触发
        /// </summary>
        event EventHandler<ResponseEventArgs> ResourceResponse;
        /// <summary>
        /// 下载时周期性触发
        /// </summary>
        event EventHandler<DownloadEventArgs> DownloadUpdated;
        /// <summary>
        /// 证书错误事件
        /// </summary>
        event EventHandler<CefCertificateErrorEventArgs> CertificateError;
        /// <summary>
        /// JS控制台程序的消息
        /// </summary>
        event EventHandler<CefConsoleMessageEventArgs> ConsoleMessage;
        /// <summary>
        /// 网页加载成功
        /// </summary>
        event EventHandler<CefLoadEndEventArgs> FrameLoadEnd;
        /// <summary>
        /// 网页开始加载
        /// </summary>
        event EventHandler<CefLoadStartEventArgs> FrameLoadStart;
        /// <summary>
        /// 网页加载失败
        /// </summary>
        event EventHandler<CefLoadErrorEventArgs> LoadError;
        /// <summary>
        /// 页面加载状态变化
        /// </summary>
        event EventHandler<CefLoadingStateChangedEventArgs> LoadingStateChanged;
        /// <summary>
        /// 状态栏更新消息
        /// </summary>
        event EventHandler<CefStatusMessageEventArgs> StatusMessage;
        /// <summary>
        /// 地址变化
        /// </summary>
        event DependencyPropertyChangedEventHandler AddressChanged;
        /// <summary>
        /// 初化完成
        /// </summary>
        event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        /// <summary>
        /// 文档重绘
        /// </summary>
        event EventHandler<CefRenderingEventArgs> Rendering;
        /// <summary>
        /// 标题变化
        /// </summary>
        event DependencyPropertyChangedEventHandler TitleChanged;
        /// <summary>
        /// 新建窗口之前
        /// </summary>
        event EventHandler<BeforePopupEventArgs> BeforePopupEvent;
        /// <summary>
        /// 窗口关闭之前
        /// </summary>
        event EventHandler<EventArgs> BeforeCloseEvent;
        /// <summary>
        /// 加载资源之前
        /// </summary>
        event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad;
        /// <summary>
        /// 加载资源之后
        /// </summary>
        event EventHandler<BeforeBrowserEventArgs> BeforeBrowserEvent;
        /// <summary>
        /// ssl客户端证书验证
        /// </summary>
        event EventHandler<CefCertInfoEventArgs> CertificateSelected;
        /// <summary>
        /// 协议执行之前
        /// </summary>
        event EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution;
        /// <summary>
        /// 页面加载请求响应
        /// </summary>
        object RequestHandler
        {
            get;
            // RequestHandler is typed object, so any value compiles and a value of the wrong type
            // can only fail at run time.
            set;
        }
        /// <summary>
        /// 设置光标
        /// </summary>
        void SetFocus();
        /// <summary>
        /// 渲染方式和Chrome保持一致
        /// </summary>
        BitmapScalingMode BitmapScalingMode
        {
            get;
            // BitmapScalingMode is the WPF setting that controls how bitmaps are resampled when
            // scaled.
            set;
        }
        /// <summary>
        /// 默认下载路径
        /// </summary>
        string DefaultDownloadPath
        {
            get;
            // DefaultDownloadPath is read and written as a plain string; this contract does not
            // check that the path exists.
            set;
        }
        /// <summary>
        /// 显示查询框
        /// </summary>
        void ShowSearchControl(bool isCycle = false);

        /// <summary>
        /// .net自动化测试时，应该自动获取控件焦点，服务器环境或普通项目不需要
        /// </summary>
        bool IsAutoSetFocus { get; set; }

        /// <summary>
        /// 设置窗口背景色
        /// </summary>
        void SetBackgroundColor(uint a, uint r, uint g, uint b);
    }

}
