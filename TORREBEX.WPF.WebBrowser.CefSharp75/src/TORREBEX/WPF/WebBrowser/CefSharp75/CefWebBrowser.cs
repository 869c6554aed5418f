/*
 * Wraps a CefSharp ChromiumWebBrowser in a WPF ContentControl and puts a find-in-page
 * SearchControl on top of it, so callers use the browser through IWpfWebBrowser rather than
 * CefSharp types. Most commands, properties and methods pass straight through to the wrapped
 * browser. Some events are forwarded by add/remove. Others are caught by private handlers that
 * rebuild them as Cef* event args carrying this control. The handlers also hold extra behaviour:
 * Ctrl+F opens the search box, a close notice is held back while a download flag is set, and a
 * page showing a 503 heading is reloaded. An IME controller is exposed to page script when the
 * control is built, and the IME-enabled flag that gates the 503 check is read only when the
 * control's Loaded event fires.
 */
using CefSharp;
using TORREBEX.WPF.WebBrowser.CefSharp75.Handlers;
using Ime;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CefSharp75ChromiumWebBrowser = CefSharp.Wpf.ChromiumWebBrowser;

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    public class CefWebBrowser
        : ContentControl,
          IWpfWebBrowser,
          IDisposable
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and never replaced, so every delegating member below
        /// reaches the same browser instance; the null check in SetFocus can therefore never fail
        /// after construction.
        /// </summary>
        private readonly CefSharp75ChromiumWebBrowser _chromiumWebBrowser;

        /// <summary>
        /// Starts Hidden; it becomes visible through Ctrl+F in OnBrowserKeyDown or through
        /// ShowSearchControl, and nothing shown hides it again except the toggle mode of
        /// ShowSearchControl.
        /// </summary>
        private SearchControl SearchControl;

        //IME
        bool _isInputMethodEnabled = true;

        /// <summary>
        /// Exposed to page JavaScript under the name "evaluateScript" in the constructor.
        /// </summary>
        private ImeController _imeController;
        
        /// <summary>
        /// Backs IgnoreServerErrorPage and defaults to false.
        /// </summary>
        private bool ignoreServerErrorPage = false;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///初始化 <see cref="CefWebBrowser"/> 类的新实例。
        /// </summary>
        public CefWebBrowser()
        {
            // A Grid lets the browser and the search box share one cell; the child added later is
            // drawn above the earlier one, so the SearchControl overlays the page.
            var container = new Grid();
            Content = container;
            _chromiumWebBrowser = new CefSharp75ChromiumWebBrowser();
            this.SearchControl = new SearchControl(_chromiumWebBrowser);
            this.SearchControl.Visibility = System.Windows.Visibility.Hidden;
            // Margin order is left, top, right, bottom, so the search box sits 5 units from the
            // top edge and 20 from the right edge of its alignment area.
            this.SearchControl.Margin = new Thickness(0, 5, 20, 0);
            container.Children.Add(_chromiumWebBrowser);
            container.Children.Add(SearchControl);

            // These subscriptions feed the private On* handlers, which re-raise the events through
            // this control's own events of the same names.
            _chromiumWebBrowser.ConsoleMessage += OnConsoleMessage;
            _chromiumWebBrowser.FrameLoadEnd += OnFrameLoadEnd;
            _chromiumWebBrowser.FrameLoadStart += OnFrameLoadStart;
            _chromiumWebBrowser.LoadError += OnLoadError;
            _chromiumWebBrowser.LoadingStateChanged += OnLoadingStateChanged;
            _chromiumWebBrowser.StatusMessage += OnStatusMessage;
            _chromiumWebBrowser.BeforePopupEvent += OnBeforePopupEvent;
            _chromiumWebBrowser.BeforeResourceLoad += OnBeforeResourceLoad;
            _chromiumWebBrowser.PreviewKeyDown += OnBrowserKeyDown;
            _chromiumWebBrowser.BeforeCloseEvent += OnBeforeCloseEvent;

            //绑定输入脚本方法
            _imeController = new ImeController(this);
            // The registration happens before any page loads, so script on the first page can
            // already reach the IME controller.
            _chromiumWebBrowser.RegisterJsObject("evaluateScript", _imeController);
            // The IME flag can only be read once the control is in the visual tree, so reading it
            // waits for Loaded.
            Loaded += OnLoaded;
        }

        #endregion Constructors


        #region Browser Command

        /// <summary>
        /// All command properties return the wrapped browser's command objects themselves, so
        /// binding to them here behaves the same as binding to the inner browser.
        /// </summary>
        public ICommand BackCommand
        {
            get { return _chromiumWebBrowser.BackCommand; }
        }

        public ICommand ForwardCommand
        {
            get { return _chromiumWebBrowser.ForwardCommand; }
        }

        public ICommand ReloadCommand
        {
            get { return _chromiumWebBrowser.ReloadCommand; }
        }

        public ICommand PrintCommand
        {
            get { return _chromiumWebBrowser.PrintCommand; }
        }

        public ICommand ZoomInCommand
        {
            get { return _chromiumWebBrowser.ZoomInCommand; }
        }

        public ICommand ZoomOutCommand
        {
            get { return _chromiumWebBrowser.ZoomOutCommand; }
        }

        public ICommand ZoomResetCommand
        {
            get { return _chromiumWebBrowser.ZoomResetCommand; }
        }

        public ICommand ViewSourceCommand
        {
            get { return _chromiumWebBrowser.ViewSourceCommand; }
        }

        public ICommand CleanupCommand
        {
            get { return _chromiumWebBrowser.CleanupCommand; }
        }

        public ICommand StopCommand
        {
            get { return _chromiumWebBrowser.StopCommand; }
        }

        public ICommand CutCommand
        {
            get { return _chromiumWebBrowser.CutCommand; }
        }

        public ICommand CopyCommand
        {
            get { return _chromiumWebBrowser.CopyCommand; }
        }

        public ICommand PasteCommand
        {
            get { return _chromiumWebBrowser.PasteCommand; }
        }

        public ICommand SelectAllCommand
        {
            get { return _chromiumWebBrowser.SelectAllCommand; }
        }

        public ICommand UndoCommand
        {
            get { return _chromiumWebBrowser.UndoCommand; }
        }

        public ICommand RedoCommand
        {
            get { return _chromiumWebBrowser.RedoCommand; }
        }

        public ICommand ShowDevToolsCommand
        {
            get { return _chromiumWebBrowser.ShowDevToolsCommand; }
        }

        public ICommand CloseDevToolsCommand
        {
            get { return _chromiumWebBrowser.CloseDevToolsCommand; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Events declared with add/remove attach the caller's handler directly to the wrapped
        /// browser, so the sender they see is the inner ChromiumWebBrowser and the args are
        /// CefSharp's own.
        /// </summary>
        public event EventHandler<JsAlertEventArgs> JsAlert
        {
            add { _chromiumWebBrowser.JsAlert += value; }
            remove { _chromiumWebBrowser.JsAlert -= value; }
        }

        public event EventHandler<JsConfirmEventArgs> JsConfirm
        {
            add { _chromiumWebBrowser.JsConfirm += value; }
            remove { _chromiumWebBrowser.JsConfirm -= value; }
        }

        public event EventHandler<UserPrintPreviewEventArgs> UserPrintPreview
        {
            add { _chromiumWebBrowser.UserPrintPreview += value; }
            remove { _chromiumWebBrowser.UserPrintPreview -= value; }
        }

        public event EventHandler<ResponseEventArgs> ResourceResponse
        {
            add { _chromiumWebBrowser.ResourceResponse += value; }
            remove { _chromiumWebBrowser.ResourceResponse -= value; }
        }

        public event EventHandler<DownloadEventArgs> DownloadCompleted
        {
            add { _chromiumWebBrowser.DownloadCompleted += value; }
            remove { _chromiumWebBrowser.DownloadCompleted -= value; }
        }

        public event EventHandler<DownloadEventArgs> DownloadUpdated
        {
            add { _chromiumWebBrowser.DownloadUpdated += value; }
            remove { _chromiumWebBrowser.DownloadUpdated -= value; }
        }

        public event EventHandler<CefCertificateErrorEventArgs> CertificateError
        {
            add { _chromiumWebBrowser.CertificateError += value; }
            remove { _chromiumWebBrowser.CertificateError -= value; }
        }

        #region FrameEvents

        /// <summary>
        /// 当Frame控制台信息发生改变是调用
        /// </summary>
        public event EventHandler<CefConsoleMessageEventArgs> ConsoleMessage;

        /// <summary>
        /// Unlike the forwarded events, this and the events below are raised from the private
        /// handlers; their args are rebuilt and, except ConsoleMessage, carry this control as the
        /// browser.
        /// </summary>
        public event EventHandler<CefLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<CefLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<CefLoadErrorEventArgs> LoadError;

        public event EventHandler<CefLoadingStateChangedEventArgs> LoadingStateChanged;

        public event EventHandler<CefStatusMessageEventArgs> StatusMessage;

        #endregion FrameEvents

        public event DependencyPropertyChangedEventHandler AddressChanged
        {
            add { _chromiumWebBrowser.AddressChanged += value; }
            remove { _chromiumWebBrowser.AddressChanged -= value; }
        }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged
        {
            add { _chromiumWebBrowser.IsBrowserInitializedChanged += value; }
            remove { _chromiumWebBrowser.IsBrowserInitializedChanged -= value; }
        }

        public event EventHandler<CefRenderingEventArgs> Rendering
        {
            add { _chromiumWebBrowser.Rendering += value; }
            remove { _chromiumWebBrowser.Rendering -= value; }
        }

        public event DependencyPropertyChangedEventHandler TitleChanged
        {
            add { _chromiumWebBrowser.TitleChanged += value; }
            remove { _chromiumWebBrowser.TitleChanged -= value; }
        }

        /// <summary>
        /// Raised by OnBeforePopupEvent with the inner browser's args object unchanged, so changes
        /// a handler makes to it reach the wrapped browser.
        /// </summary>
        public event EventHandler<BeforePopupEventArgs> BeforePopupEvent;

        /// <summary>
        /// Raised by OnBeforeCloseEvent only while DownloadHandler.IsDownload is false.
        /// </summary>
        public event EventHandler<EventArgs> BeforeCloseEvent;

        public event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad;

        public event EventHandler<BeforeBrowserEventArgs> BeforeBrowserEvent
        {
            add { _chromiumWebBrowser.BeforeBrowserEvent += value; }
            remove { _chromiumWebBrowser.BeforeBrowserEvent -= value; }
        }

        public event EventHandler<CefCertInfoEventArgs> CertificateSelected
        {
            add { _chromiumWebBrowser.CertificateSelected += value; }
            remove { _chromiumWebBrowser.CertificateSelected -= value; }
        }

        public event EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution
        {
            add { _chromiumWebBrowser.BeforeProtocolExecution += value; }
            remove { _chromiumWebBrowser.BeforeProtocolExecution -= value; }
        }

        #endregion Events

        #region Properties

        public double ZoomLevel
        {
            get { return _chromiumWebBrowser.ZoomLevel; }
            set { _chromiumWebBrowser.ZoomLevel = value; }
        }

        public double ZoomLevelIncrement
        {
            get { return _chromiumWebBrowser.ZoomLevelIncrement; }
            set { _chromiumWebBrowser.ZoomLevelIncrement = value; }
        }

        public string Title
        {
            get { return _chromiumWebBrowser.Title; }
        }
        public bool IgnoreServerErrorPage
        {
            get { return ignoreServerErrorPage; }
            set { ignoreServerErrorPage = value; }
        }

        public string StartUrl
        {
            get { return _chromiumWebBrowser.StartUrl; }
            set
            {
                _chromiumWebBrowser.StartUrl = value;
                // The new StartUrl is also navigated to only when no real page is set yet. For
                // example, with Address null or "about:blank", setting StartUrl to a site also
                // loads that site; with Address already at another page, only the stored StartUrl
                // changes.
                if (string.IsNullOrEmpty(Address) || Address == "about:blank")
                {
                    Address = value;
                }
            }
        }

        public string Address
        {
            get { return _chromiumWebBrowser.Address; }
            set { _chromiumWebBrowser.Address = value; }
        }

        public bool IsBrowserInitialized
        {
            get { return _chromiumWebBrowser.IsBrowserInitialized; }
        }

        public bool IsLoading
        {
            get { return _chromiumWebBrowser.IsLoading; }
        }

        public string TooltipText
        {
            get { return _chromiumWebBrowser.TooltipText; }
        }

        public bool CanGoForward
        {
            get { return _chromiumWebBrowser.CanGoForward; }
        }

        public bool CanGoBack
        {
            get { return _chromiumWebBrowser.CanGoBack; }
        }

        public object RequestHandler
        {
            // Reads and writes a field of the wrapped browser rather than a CefSharp property.
            get { return _chromiumWebBrowser.newRequestHandler; }
            // The "as" cast means a value that is not an IRequestHandler is stored as null rather
            // than throwing.
            set { _chromiumWebBrowser.newRequestHandler = value as IRequestHandler; }
        }

        public string DefaultDownloadPath
        {
            // Reads the path straight from the wrapped browser's download handler, so it holds as
            // long as that handler object exists.
            get { return _chromiumWebBrowser._downloadHandler.defaultDownloadPath; }
            set { _chromiumWebBrowser._downloadHandler.defaultDownloadPath = value; }
        }

        public BitmapScalingMode BitmapScalingMode
        {
            get { return _chromiumWebBrowser.bitmapScalingMode; }
            set { _chromiumWebBrowser.bitmapScalingMode = value; }
        }

        public bool IsAutoSetFocus
        {
            get { return _chromiumWebBrowser.isAutoFocus; }
            set { _chromiumWebBrowser.isAutoFocus = value; }
        }

        #endregion Properties

        #region Methods

        public void SetBackgroundColor(uint a, uint r, uint g, uint b)
        {
            _chromiumWebBrowser.SetBackgroundColor(a, r, g, b);
        }

        public void Back()
        {
            _chromiumWebBrowser.Back();
        }

        public void Cleanup()
        {
            _chromiumWebBrowser.Cleanup();
        }

        public void CloseDevTools()
        {
            _chromiumWebBrowser.CloseDevTools();
        }

        public void Copy()
        {
            _chromiumWebBrowser.Copy();
        }

        public void Cut()
        {
            _chromiumWebBrowser.Cut();
        }

        public bool DeleteAllCookies()
        {
            return _chromiumWebBrowser.DeleteAllCookies();
        }

        public bool DeleteCookie(string cookieName)
        {
            return _chromiumWebBrowser.DeleteCookie(cookieName);
        }

        public void Dispose()
        {
            // The IsDisposed guard lets Dispose be called more than once without disposing the
            // inner browser twice.
            if (!_chromiumWebBrowser.IsDisposed)
            {
                _chromiumWebBrowser.Dispose();
            }
        }

        public void ExecuteAsync(object javascriptCallback, params object[] parms)
        {
            // A value that is not an IJavascriptCallback, including null, makes the call do
            // nothing, with no error.
            var callback = javascriptCallback as IJavascriptCallback;
            callback?.ExecuteAsync(parms);
        }

        public void ExecuteJavaScriptAsync(string script)
        {
            _chromiumWebBrowser.ExecuteJavaScriptAsync(script);
        }

        public void ExecuteJavaScriptMethodAsync(string method, string args)
        {
            _chromiumWebBrowser.ExecuteJavaScriptMethodAsync(method, args);
        }

        public void Forward()
        {
            _chromiumWebBrowser.Forward();
        }

        public async Task<object> EvaluateScriptAsync(string script)
        {
            // With no focused frame, the call goes to the wrapped browser's own evaluation and
            // returns what that yields.
            if (_chromiumWebBrowser.GetFocusedFrame() == null)
            {
                return await _chromiumWebBrowser.EvaluateScriptAsync(script);
            }
            // When a frame has focus, the script runs in that frame instead of the main frame, and
            // only the Result of the response is returned to the caller.
            var response = await _chromiumWebBrowser.GetFocusedFrame().EvaluateScriptAsync(script);
            return response.Result;
        }

        public List<CefCookie> GetCookies()
        {
            return _chromiumWebBrowser.GetCookies();
        }

        public string GetCookieValue(string name)
        {
            return _chromiumWebBrowser.GetCookieValue(name);
        }

        public string GetLastInputFilePath()
        {
            return _chromiumWebBrowser.GetLastInputFilePath();
        }

        public void Load(string url)
        {
            _chromiumWebBrowser.Load(url);
        }

        public void LoadString(string html)
        {
            _chromiumWebBrowser.LoadString(html);
        }

        public void Paste()
        {
            _chromiumWebBrowser.Paste();
        }

        public void Print()
        {
            _chromiumWebBrowser.Print();
        }

        public void PrintToPdf(string path)
        {
            _chromiumWebBrowser.PrintToPdf(path);
        }

        public void Redo()
        {
            _chromiumWebBrowser.Redo();
        }

        public void RegisterAsyncJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            // The camelCaseJavascriptNames argument is not passed on; binding always uses
            // BindingOptions.DefaultBinder.
            _chromiumWebBrowser.RegisterAsyncJsObject(name, objectToBind, BindingOptions.DefaultBinder);
        }

        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            // As with the async variant, the default binder is always used whatever
            // camelCaseJavascriptNames holds.
            _chromiumWebBrowser.RegisterJsObject(name, objectToBind, BindingOptions.DefaultBinder);
        }

        public void Reload()
        {
            _chromiumWebBrowser.Reload();
        }

        public void SelectAll()
        {
            _chromiumWebBrowser.SelectAll();
        }

        public void SetCefAutoTestTitle()
        {
            // Prefixes the current document title in the page itself; calling it twice adds the
            // prefix twice.
            _chromiumWebBrowser.ExecuteJavaScriptAsync("document.title = 'CefAutoTest-'+document.title;");
        }

        public bool SetCookie(CefCookie cookie)
        {
            return _chromiumWebBrowser.SetCookie(cookie);
        }
        public void ShowDevTools()
        {
            _chromiumWebBrowser.ShowDevTools();
        }

        public void Stop()
        {
            _chromiumWebBrowser.Stop();
        }

        public void Undo()
        {
            _chromiumWebBrowser.Undo();
        }

        public void ViewSource()
        {
            _chromiumWebBrowser.ViewSource();
        }

        public void ZoomIn()
        {
            _chromiumWebBrowser.ZoomIn();
        }

        public void ZoomOut()
        {
            _chromiumWebBrowser.ZoomOut();
        }

        public void ZoomReset()
        {
            _chromiumWebBrowser.ZoomReset();
        }

        public void SetFocus()
        {
            // Focus goes to the inner browser so keyboard input, including the Ctrl+F check,
            // reaches the page.
            if(_chromiumWebBrowser != null)
                _chromiumWebBrowser.Focus();
        }

        public void ShowSearchControl(bool isCycle = false)
        {
            // In toggle mode Hidden becomes Visible and any other state becomes Hidden; otherwise
            // the box is always shown.
            if (isCycle)
                this.SearchControl.Visibility = (this.SearchControl.Visibility == System.Windows.Visibility.Hidden ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden);
            else           
                this.SearchControl.Visibility = System.Windows.Visibility.Visible;
            // Focus is moved to the search box after either branch, even when the toggle has just
            // hidden it.
            this.SearchControl.SetFocus();
        }

        #region
        /// <summary>
        /// An explicit implementation satisfies IWpfWebBrowser with this control's own WPF
        /// dispatcher, which is the UI thread it was created on.
        /// </summary>
        Dispatcher IWpfWebBrowser.Dispatcher => this.Dispatcher;
        #endregion
        #endregion 添加代理事件函数

        #region 代理传递事件

        #region

        private void OnConsoleMessage(object a, ConsoleMessageEventArgs b)
        {
            // The sender passed on is the inner browser, and only message, source and line are
            // copied into the new args.
            ConsoleMessage?.Invoke(a, new CefConsoleMessageEventArgs(b.Message, b.Source, b.Line));
        }

        private void OnFrameLoadEnd(object a, FrameLoadEndEventArgs b)
        {
            FrameLoadEnd?.Invoke(a, new CefLoadEndEventArgs(this, b.HttpStatusCode, b.Url));
        }

        private void OnFrameLoadStart(object a, FrameLoadStartEventArgs b)
        {
            FrameLoadStart?.Invoke(a, new CefLoadStartEventArgs(this, b.Url));
        }

        private void OnLoadError(object a, LoadErrorEventArgs b)
        {
            LoadError?.Invoke(a, new CefLoadErrorEventArgs(this, b.ErrorCode, b.ErrorText, b.Url));
        }

        private async void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // Listeners are told of the state change before the 503 check runs, so they never wait
            // on the script evaluation below.
            LoadingStateChanged?.Invoke(sender, new CefLoadingStateChangedEventArgs(this, e.CanGoBack, e.CanGoForward, e.IsLoading));


            //判断错误页面，并刷新
            if ((e.IsLoading == false) && (_isInputMethodEnabled == false))
            {
                // The check runs only once loading has stopped and only when IME was found
                // disabled at Loaded. The script looks for an element with id "heading" whose
                // innerHTML exactly equals the 503 error text; it yields 1 on a match and 0
                // otherwise.
                var jsJudgeServerErr = "var  myheading  = document.getElementById('heading');if(myheading!= null){ if(myheading.innerHTML=='错误 503') {1;}else{0;}}else{  0;}";
                var errorPage = await this._chromiumWebBrowser.EvaluateScriptAsync(jsJudgeServerErr);
                // A null result, for example when evaluation returns nothing, skips the reload; a
                // result of 1 means the 503 page is showing.
                if (errorPage != null  && (int)errorPage > 0)
                {
                    Console.WriteLine((int)errorPage);
                    // The reload is deferred to the page's window.onload while the error page is
                    // still loading, and called directly once it has fully loaded; a repeated 503
                    // page schedules the next reload the same way.
                    var jsReLoadServerError = "if (document.readyState === 'complete') { location.reload(); } else { window.onload = function () { location.reload(); }; }";
                    this._chromiumWebBrowser.ExecuteJavaScriptAsync(jsReLoadServerError);
                }
            }
        }

        private void OnStatusMessage(object a, StatusMessageEventArgs b)
        {
            // Only the status text is copied, together with this control as the browser.
            StatusMessage?.Invoke(a, new CefStatusMessageEventArgs(this, b.Value));
        }

        private void OnBeforePopupEvent(object a, BeforePopupEventArgs b)
        {
            BeforePopupEvent?.Invoke(a, b);
        }

        private void OnBeforeCloseEvent(object a, EventArgs b)
        {
            // DownloadHandler.IsDownload is a flag shared through the handler type. While it is
            // true, one close notice is swallowed so that a download does not look like the
            // browser closing.
            if (BeforeCloseEvent != null && !DownloadHandler.IsDownload)
            {
                BeforeCloseEvent.Invoke(a, b);
            }
            // The flag is cleared after every close, so a single download suppresses at most one
            // BeforeCloseEvent.
            DownloadHandler.IsDownload = false;
        }

        private void OnBeforeResourceLoad(object a, BeforeResourceLoadEventArgs b)
        {
            BeforeResourceLoad?.Invoke(a, b);
        }
        #endregion

        private void OnBrowserKeyDown(object a, KeyEventArgs b)
        {
            // Only the left Ctrl key counts, and the key event is not marked handled, so Ctrl+F
            // still reaches the page as well.
            if(b.Key == Key.F && b.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
            {
                // Unlike ShowSearchControl with toggle mode, Ctrl+F only ever shows the box.
                this.SearchControl.Visibility = System.Windows.Visibility.Visible;
                this.SearchControl.SetFocus();
            }
        }

        #endregion 代理传递事件

        #region Private Method

        #region IME输入法

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Reads the InputMethod.IsInputMethodEnabled attached value for this control. Until
            // Loaded fires the field stays true, so the 503 reload check in OnLoadingStateChanged
            // does not run for loads that finish before then.
            _isInputMethodEnabled = InputMethod.GetIsInputMethodEnabled(this);          
        }
        #endregion

        #endregion 私有方法
    }
}
