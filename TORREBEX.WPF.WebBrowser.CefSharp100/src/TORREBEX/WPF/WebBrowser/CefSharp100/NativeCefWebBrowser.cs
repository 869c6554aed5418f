/*
 * Wraps a native Chromium browser control in a WPF ContentControl whose Grid content stacks the
 * browser and a popup search bar, and exposes it through IWpfWebBrowser. Most commands, properties
 * and methods pass straight to the inner browser, and many events forward their subscriptions to
 * it. Console, frame load, load error, loading state and status events are re-raised here with
 * converted argument types. The constructor registers the wrapper with WebBrowserManager and binds
 * "objForJS" for page script, and Dispose unregisters it. The search popup opens on Ctrl+F or
 * ShowSearchControl, closes on Escape, and is reopened on resize so its placement is recomputed.
 */
using CefSharp;
using TORREBEX.WPF.WebBrowser;
using TORREBEX.WPF.WebBrowser.CefSharp100.Sdk;
using TORREBEX.WPF.WebBrowser.CefSharp100.UCF.SLWNetWork64Tool.Common;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Key = System.Windows.Input.Key;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// Implements the browser interface by delegation: nearly every member reads or calls _browser,
    /// so behaviour comes from that inner control.
    /// </summary>
    public class NativeCefWebBrowser : ContentControl, IWpfWebBrowser, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so all delegated members can use it
        /// without a null check.
        /// </summary>
        private readonly NativeChromiumWebBrowser _browser;

        /// <summary>
        /// Starts as true and is replaced in OnLoaded by the control's IME setting. When false,
        /// OnLoadingStateChanged moves focus to an input after each finished load.
        /// </summary>
        private bool _enableInputMethod = true;

        /// <summary>
        /// Bound to page script as "objForJS" in the constructor with isAsync set to false, so
        /// calls from the page are synchronous.
        /// </summary>
        private HSObjectForJS _uObjForJs;
        private SearchControl _searchControl;
        /// <summary>
        /// Hosts the search control. Its position comes from CustomPopupPlacementCallback relative
        /// to this control.
        /// </summary>
        private PopupEx popup;

        public NativeCefWebBrowser()
        {
            var grid = new Grid();
            Content = grid;
            // The grid gets the browser first and the popup second, so the popup is layered after
            // the page content.
            _browser = new NativeChromiumWebBrowser();

            popup = new PopupEx();
            popup.SetTopmost(false);
            popup.CustomPopupPlacementCallback = CustomPopupPlacementCallback;
            // With StaysOpen true the popup does not close when focus leaves it. It closes only
            // through hideSearchControl or SearchControlVisibleChanged.
            popup.StaysOpen = true;

            _searchControl = new SearchControl(_browser);
            // When the search control stops being visible, SearchControlVisibleChanged ends the
            // find session, refocuses the page and clears the search text.
            _searchControl.IsVisibleChanged += SearchControlVisibleChanged;
            popup.Child = _searchControl;
            // Lets Escape typed inside the search box close the popup, as ControlKeyDown does for
            // keys pressed in the page.
            _searchControl.PreviewKeyDown += PopupControl_PreviewKeyDown;

            grid.Children.Add(_browser);
            grid.Children.Add(popup);

            // These six handlers turn CefSharp argument types into this library's Cef* types
            // before raising this wrapper's events of the same names.
            _browser.ConsoleMessage += OnConsoleMessage;
            _browser.FrameLoadEnd += OnFrameLoadEnd;
            _browser.FrameLoadStart += OnFrameLoadStart;
            _browser.LoadError += OnLoadError;
            _browser.LoadingStateChanged += OnLoadingStateChanged;
            _browser.StatusMessage += OnStatusMessage;
            _browser.PreviewKeyDown += ControlKeyDown;
            _browser.BeforePopupEvent += OnBeforePopup;
            _browser.BeforeResourceLoad += OnBeforeResourceLoad;
            _browser.BeforeCloseEvent += OnBrowserClose;

            // The wrapper is registered as alive here, and Dispose removes it on every call.
            WebBrowserManager.Manager.RegisterAliveBrowser(this);

            _uObjForJs = new HSObjectForJS(this);
            // CefSharpSettings is static, so these values apply to every browser in the process.
            // Synchronous JavaScript binding in CefSharp depends on WCF being enabled.
            CefSharpSettings.WcfEnabled = true;
            CefSharpSettings.WcfTimeout = TimeSpan.Zero; // 取消WCF超时限制
            // Legacy binding exposes registered objects to the page without the page calling
            // CefSharp's bind function first.
            _browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            _browser.JavascriptObjectRepository.Register("objForJS", _uObjForJs, false, BindingOptions.DefaultBinder);

            // Loaded captures the IME setting, and SizeChanged re-places the open search popup.
            this.Loaded += OnLoaded;
            this.SizeChanged += OnSizeChanged;
        }

        public ICommand BackCommand => _browser.BackCommand;

        public ICommand ForwardCommand => _browser.ForwardCommand;

        public ICommand ReloadCommand => _browser.ReloadCommand;

        public ICommand PrintCommand => _browser.PrintCommand;

        public ICommand ZoomInCommand => _browser.ZoomInCommand;

        public ICommand ZoomOutCommand => _browser.ZoomOutCommand;

        public ICommand ZoomResetCommand => _browser.ZoomResetCommand;

        public ICommand ViewSourceCommand => _browser.ViewSourceCommand;

        public ICommand CleanupCommand => _browser.CleanupCommand;

        public ICommand StopCommand => _browser.StopCommand;

        public ICommand CutCommand => _browser.CutCommand;

        public ICommand CopyCommand => _browser.CopyCommand;

        public ICommand PasteCommand => _browser.PasteCommand;

        public ICommand SelectAllCommand => _browser.SelectAllCommand;

        public ICommand UndoCommand => _browser.UndoCommand;

        public ICommand RedoCommand => _browser.RedoCommand;

        public ICommand ShowDevToolsCommand => _browser.ShowDevToolsCommand;

        public ICommand CloseDevToolsCommand => _browser.CloseDevToolsCommand;

        /// <summary>
        /// Events written with add/remove accessors hand subscriptions straight to the inner
        /// browser's event, so handlers receive its arguments unchanged.
        /// </summary>
        public event EventHandler<JsAlertEventArgs> JsAlert
        {
            add => _browser.JsAlert += value;
            remove => _browser.JsAlert -= value;
        }

        public event EventHandler<JsConfirmEventArgs> JsConfirm
        {
            add => _browser.JsConfirm += value;
            remove => _browser.JsConfirm -= value;
        }

        public event EventHandler<UserPrintPreviewEventArgs> UserPrintPreview
        {
            add => _browser.UserPrintPreview += value;
            remove => _browser.UserPrintPreview -= value;
        }

        public event EventHandler<ResponseEventArgs> ResourceResponse
        {
            add => _browser.ResourceResponse += value;
            remove => _browser.ResourceResponse -= value;
        }

        public event EventHandler<DownloadEventArgs> DownloadCompleted
        {
            add => _browser.DownloadCompleted += value;
            remove => _browser.DownloadCompleted -= value;
        }

        public event EventHandler<DownloadEventArgs> DownloadUpdated
        {
            add => _browser.DownloadUpdated += value;
            remove => _browser.DownloadUpdated -= value;
        }

        public event EventHandler<CefCertificateErrorEventArgs> CertificateError
        {
            add => _browser.CertificateError += value;
            remove => _browser.CertificateError -= value;
        }

        /// <summary>
        /// The events declared without accessors are raised only by the On* handlers below, using
        /// argument objects built from CefSharp's.
        /// </summary>
        public event EventHandler<CefConsoleMessageEventArgs> ConsoleMessage;

        public event EventHandler<CefLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<CefLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<CefLoadErrorEventArgs> LoadError;

        public event EventHandler<CefLoadingStateChangedEventArgs> LoadingStateChanged;

        public event EventHandler<CefStatusMessageEventArgs> StatusMessage;

        public event DependencyPropertyChangedEventHandler AddressChanged
        {
            add => _browser.AddressChanged += value;
            remove => _browser.AddressChanged -= value;
        }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged
        {
            add => _browser.IsBrowserInitializedChanged += value;
            remove => _browser.IsBrowserInitializedChanged -= value;
        }

        public event EventHandler<CefRenderingEventArgs> Rendering
        {
            add => _browser.Rendering += value;
            remove => _browser.Rendering -= value;
        }

        public event DependencyPropertyChangedEventHandler TitleChanged
        {
            add => _browser.TitleChanged += value;
            remove => _browser.TitleChanged -= value;
        }

        public event EventHandler<BeforePopupEventArgs> BeforePopupEvent;

        public event EventHandler<EventArgs> BeforeCloseEvent;

        public event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad;

        public event EventHandler<BeforeBrowserEventArgs> BeforeBrowserEvent
        {
            add => _browser.BeforeBrowserEvent += value;
            remove => _browser.BeforeBrowserEvent -= value;
        }

        public event EventHandler<CefCertInfoEventArgs> CertificateSelected
        {
            add => _browser.CertificateSelected += value;
            remove => _browser.CertificateSelected -= value;
        }

        public event EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution
        {
            add => _browser.BeforeProtocolExecution += value;
            remove => _browser.BeforeProtocolExecution -= value;
        }

        public double ZoomLevel
        {
            get => _browser.ZoomLevel;
            set => _browser.ZoomLevel = value;
        }

        public double ZoomLevelIncrement
        {
            get => _browser.ZoomLevelIncrement;
            set => _browser.ZoomLevelIncrement = value;
        }

        public string Title => _browser.Title;

        public bool IgnoreServerErrorPage { get; set; }

        public string StartUrl
        {
            get => _browser.StartUrl;
            set
            {
                _browser.StartUrl = value;
                if (string.IsNullOrEmpty(Address) || Address == "about:blank")
                {
                    Address = value;
                }
            }
        }

        public string Address
        {
            get => _browser.Address;
            set => _browser.Address = value;
        }

        Dispatcher IWpfWebBrowser.Dispatcher => this.Dispatcher;

        public bool IsBrowserInitialized => _browser.IsBrowserInitialized;

        public bool IsLoading => _browser.IsLoading;

        public string TooltipText => _browser.TooltipText;

        public bool CanGoForward => _browser.CanGoForward;

        public bool CanGoBack => _browser.CanGoBack;

        /// <summary>
        /// Any value that does not implement IRequestHandler is stored as null because of the "as"
        /// cast.
        /// </summary>
        public object RequestHandler
        {
            get => _browser.newRequestHandler;
            set => _browser.newRequestHandler = value as IRequestHandler;
        }

        /// <summary>
        /// Reads and writes the path field on the inner browser's download handler.
        /// </summary>
        public string DefaultDownloadPath
        {
            get => _browser._downloadHandler.defaultDownloadPath;
            set => _browser._downloadHandler.defaultDownloadPath = value;
        }

        public BitmapScalingMode BitmapScalingMode
        {
            get => _browser.bitmapScalingMode;
            set => _browser.bitmapScalingMode = value;
        }

        public bool IsAutoSetFocus
        {
            get => _browser.isAutoFocus;
            set => _browser.isAutoFocus = value;
        }

        public void SetBackgroundColor(uint a, uint r, uint g, uint b)
        {
            _browser.SetBackgroundColor(a, r, g, b);
        }

        public void Back()
        {
            _browser.Back();
        }

        public void Cleanup()
        {
            _browser.Cleanup();
        }

        public void CloseDevTools()
        {
            _browser.CloseDevTools();
        }

        public void Copy()
        {
            _browser.Copy();
        }

        public void Cut()
        {
            _browser.Cut();
        }

        public bool DeleteAllCookies()
        {
            return _browser.DeleteAllCookies();
        }

        public bool DeleteCookie(string cookieName)
        {
            return _browser.DeleteCookie(cookieName);
        }

        /// <summary>
        /// The guard keeps a second Dispose from disposing the inner browser again. Unregistration
        /// still runs on every call.
        /// </summary>
        public void Dispose()
        {
            if (!_browser.IsDisposed)
            {
                _browser.Dispose();
            }
            WebBrowserManager.Manager.UnRegisterAliveBrowser(this);
        }

        /// <summary>
        /// Runs only when the argument is a CefSharp IJavascriptCallback and does nothing for any
        /// other object. The task from ExecuteAsync is not awaited, so the call returns before the
        /// script runs.
        /// </summary>
        public void ExecuteAsync(object javascriptCallback, params object[] parms)
        {
            if (javascriptCallback is IJavascriptCallback)
                ((IJavascriptCallback)javascriptCallback).ExecuteAsync(parms);
        }

        public void ExecuteJavaScriptAsync(string script)
        {
            _browser.ExecuteJavaScriptAsync(script);
        }

        public void ExecuteJavaScriptMethodAsync(string method, string args)
        {
            _browser.ExecuteJavaScriptMethodAsync(method, args);
        }

        public void Forward()
        {
            _browser.Forward();
        }

        public List<CefCookie> GetCookies()
        {
            return _browser.GetCookies();
        }

        public string GetCookieValue(string name)
        {
            return _browser.GetCookieValue(name);
        }

        public string GetLastInputFilePath()
        {
            return _browser.GetLastInputFilePath();
        }

        public void Load(string url)
        {
            _browser.Load(url);
        }

        public void LoadString(string html)
        {
            _browser.LoadString(html);
        }

        public void Paste()
        {
            _browser.Paste();
        }

        public void Print()
        {
            _browser.Print();
        }

        public void PrintToPdf(string path)
        {
            _browser.PrintToPdf(path);
        }

        public void Redo()
        {
            _browser.Redo();
        }

        /// <summary>
        /// Registers the object for asynchronous calls (isAsync true). It then tells the page
        /// through window.CefInitFinish, guarded by a script try/catch so pages without that
        /// function raise no error, and by an empty .NET catch.
        /// </summary>
        public void RegisterAsyncJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            initialHSObjForJsClass(name, objectToBind);
            _browser.JavascriptObjectRepository.Register(name, objectToBind, true,
                BindingOptions.DefaultBinder);

            try
            {
                ExecuteJavaScriptAsync("try{window.CefInitFinish();}catch{}");
            }
            catch { }
        }

        /// <summary>
        /// Registers the object for synchronous calls (isAsync false), which is why the WCF
        /// settings are set again before registering.
        /// </summary>
        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            initialHSObjForJsClass(name, objectToBind);

            // 启用WCF支持
            CefSharpSettings.WcfEnabled = true;
            CefSharpSettings.WcfTimeout = TimeSpan.Zero; // 取消WCF超时限制
            _browser.JavascriptObjectRepository.Register(name, objectToBind, false,
                    BindingOptions.DefaultBinder);

            try
            {
                ExecuteJavaScriptAsync("try{window.CefInitFinish();}catch{}");
            }
            catch { }
        }

        /// <summary>
        /// Acts only for the name "uObj". Through reflection it fills the object's uSdkUtils and
        /// uSdkContext properties when they exist. The context id is the browser core's Identifier,
        /// or 0 when the core does not exist yet. Any exception is swallowed so registration still
        /// proceeds.
        /// </summary>
        private void initialHSObjForJsClass(string name, object objectToBind)
        {
            try
            {
                // For example, RegisterJsObject("other", obj) returns here and obj is bound
                // untouched.
                if (name != "uObj")
                {
                    return;
                }

                var prop = objectToBind.GetType().GetProperty("uSdkUtils");
                if (null != prop)
                {
                    prop.SetValue(objectToBind, new TORREBEX.WPF.WebBrowser.CefSharp100.Sdk.USdkUtils(this._browser));
                }

                prop = objectToBind.GetType().GetProperty("uSdkContext");
                if (null != prop)
                {
                    int? identifier = this._browser?.BrowserCore?.Identifier;
                    prop.SetValue(objectToBind, new TORREBEX.WPF.WebBrowser.CefSharp100.Sdk.USdkContext(identifier.GetValueOrDefault()));
                }
            }
            catch { }
        }

        public void Reload()
        {
            _browser.Reload();
        }

        public void SelectAll()
        {
            _browser.SelectAll();
        }

        /// <summary>
        /// Uses a fixed title string that page-side code or tools can match against.
        /// </summary>
        public void SetCefAutoTestTitle()
        {
            _browser.ExecuteJavaScriptAsync("try{document.title=\"cef_auto_test\"}catch{}");
        }

        public bool SetCookie(CefCookie cookie)
        {
            return _browser.SetCookie(cookie);
        }

        public void ShowDevTools()
        {
            _browser.ShowDevTools();
        }

        /// <summary>
        /// With no focused frame, it returns the inner browser's EvaluateScriptAsync result as it
        /// stands. Otherwise it evaluates the script in the focused frame and returns only the
        /// Result value of that response.
        /// </summary>
        public async Task<object> EvaluateScriptAsync(string script)
        {
            if (null == _browser.GetFocusedFrame())
            {
                return await _browser.EvaluateScriptAsync(script);
            }
            else
            {
                var responseEx = await _browser.GetFocusedFrame().EvaluateScriptAsync(script);
                return responseEx.Result;
            }
        }

        public void Stop()
        {
            _browser.Stop();
        }

        public void Undo()
        {
            _browser.Undo();
        }

        public void ViewSource()
        {
            _browser.ViewSource();
        }

        public void ZoomIn()
        {
            _browser.ZoomIn();
        }

        public void ZoomOut()
        {
            _browser.ZoomOut();
        }

        public void ZoomReset()
        {
            _browser.ZoomReset();
        }

        /// <summary>
        /// The null check matters only if this runs before the constructor has assigned _browser.
        /// </summary>
        public void SetFocus()
        {
            if (null == _browser)
                return;
            _browser.Focus();
        }

        /// <summary>
        /// With isCycle true the call toggles the popup: open becomes closed and closed becomes
        /// open. With isCycle false it always opens. Focus is sent to the search control in every
        /// case, including after closing.
        /// </summary>
        public void ShowSearchControl(bool isCycle = false)
        {
            if (isCycle)
            {
                if (popup.IsOpen == true)
                    hideSearchControl();
                else
                    showSeachControl();
            }
            else
            {
                showSeachControl();
            }

            this._searchControl.SetFocus();
        }

        /// <summary>
        /// Target and custom placement are set before IsOpen, so WPF calls
        /// CustomPopupPlacementCallback when it positions the popup. The popup and the content grid
        /// are then passed to PopopHelper.
        /// </summary>
        private void showSeachControl()
        {
            this._searchControl.Visibility = Visibility.Visible;
            popup.PlacementTarget = this;
            popup.Placement = PlacementMode.Custom;
            popup.IsOpen = true;
            popup.Focus();

            this._searchControl.SetFocus();

            PopopHelper.SetPopupPlacementTarget(popup, (System.Windows.Controls.Grid)Content);
        }

        /// <summary>
        /// Only closes the popup. Because the popup's child then stops being rendered, its
        /// IsVisible turns false, and SearchControlVisibleChanged does the cleanup.
        /// </summary>
        private void hideSearchControl()
        {
            popup.IsOpen = false;
        }

        /// <summary>
        /// Closing and reopening makes WPF run the placement callback again with the new
        /// ActualWidth. This runs only while the search bar is open.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (popup.IsOpen)
            {
                hideSearchControl();
                showSeachControl();
            }
        }

        /// <summary>
        /// The IME setting is read once, when the control loads. Later changes are not picked up.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _enableInputMethod = InputMethod.GetIsInputMethodEnabled(this);
        }

        #region otherPopup
        /// <summary>
        /// Both candidates use the same point, 392 units in from the right edge of ActualWidth and
        /// 16 down. For ActualWidth 1000 that is (608, 16). They differ only in the primary axis
        /// WPF uses if it must shift the popup to stay on screen.
        /// </summary>
        public CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            var firstPoint = new CustomPopupPlacement(new Point(ActualWidth - 320 - 72, 16), PopupPrimaryAxis.Vertical);
            var secondPoint = new CustomPopupPlacement(new Point(ActualWidth - 320 - 72, 16), PopupPrimaryAxis.Horizontal);
            return new[] { firstPoint, secondPoint };
        }

        /// <summary>
        /// Runs only on the change to hidden. Finding stops with the selection cleared, and focus
        /// returns to the page if the browser is still alive. The search text is cleared and the
        /// popup closed, with any exception swallowed.
        /// </summary>
        private void SearchControlVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!this._searchControl.IsVisible)
                {
                    if (_browser != null && !_browser.IsDisposed)
                    {
                        _browser.StopFinding(true);

                        _browser.Focus();
                    }
                    this._searchControl.ClearSearchText();

                    popup.IsOpen = false;
                }
            }
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Escape inside the search control closes the popup only while the control's Visibility is
        /// Visible.
        /// </summary>
        private void PopupControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this._searchControl.Visibility == Visibility.Visible)
                    hideSearchControl();
            }
        }

        /// <summary>
        /// Only the left Ctrl key is checked, so Ctrl+F with the right Ctrl key does not open the
        /// search bar. Ctrl+F opens the bar and returns, so Escape handling is skipped for that key
        /// press.
        /// </summary>
        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F && e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
            {
                showSeachControl();
                return;
            }

            if (e.Key == Key.Escape)
            {
                if (this._searchControl.Visibility == Visibility.Visible)
                    hideSearchControl();
            }
        }

        /// <summary>
        /// The level is cast to LogSeverity by numeric value, so both enums must share their
        /// numbering.
        /// </summary>
        private void OnConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            if (ConsoleMessage != null)
            {
                ConsoleMessage(sender, new CefConsoleMessageEventArgs(e.Message, e.Source, e.Line, (LogSeverity)e.Level));
            }
        }
        /// <summary>
        /// After relaying the event, it calls window.CefInitFinish again, so the page is notified
        /// after every frame load as well as after each object registration.
        /// </summary>
        private void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (FrameLoadEnd != null)
            {
                FrameLoadEnd(sender, new CefLoadEndEventArgs(this, e.HttpStatusCode, e.Url));
            }

            try
            {
                ExecuteJavaScriptAsync("try{window.CefInitFinish();}catch{}");
            }
            catch { }

        }

        // 加载开始，如果url只有跨域变化，只会有1次FrameLoadEnd事件，不会有2次FrameLoadStart事件
        private void OnFrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            if (FrameLoadStart != null)
            {
                FrameLoadStart(sender, new CefLoadStartEventArgs(this, e.Url));
            }
        }

        /// <summary>
        /// The CefSharp error code is cast to CefErrorCode by numeric value.
        /// </summary>
        private void OnLoadError(object sender, LoadErrorEventArgs e)
        {
            if (this.LoadError != null)
            {
                this.LoadError(sender, new CefLoadErrorEventArgs(this, (CefErrorCode)e.ErrorCode, e.ErrorText, e.Url));
            }
        }

        /// <summary>
        /// When loading finishes and IME is disabled, a script counts input elements whose type is
        /// not hidden. If any exist, the first input element in document order gets focus. For
        /// example, a page with one hidden and two text inputs gives 2, which triggers the focus
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (LoadingStateChanged != null)
            {
                LoadingStateChanged(sender, new CefLoadingStateChangedEventArgs(this, e.CanGoBack, e.CanGoForward, e.IsLoading));
            }
            if (!e.IsLoading && !_enableInputMethod)
            {
                string script = @"
							(function() {
								var inputs = document.getElementsByTagName('input');
								var res = 0;
								for(var i = 0; i < inputs.length; i++) {
									if(inputs[i].type != 'hidden') {
										res++;
									}
								}
								return res;
							})()";

                var result = await _browser.EvaluateScriptAsync(script);
                // The evaluation result is cast directly to int, so the script must return a
                // number.
                if (result != null)
                {
                    if ((int)result > 0)
                    {
                        Console.WriteLine((int)result);
                        string script2 = @"document.getElementsByTagName('input')[0].focus();";
                        _browser.ExecuteJavaScriptAsync(script2);
                    }
                }
            }
        }

        /// <summary>
        /// Re-raises the status text with this wrapper as the browser in the converted arguments.
        /// </summary>
        private void OnStatusMessage(object sender, StatusMessageEventArgs e)
        {
            if (StatusMessage != null)
            {
                StatusMessage(sender, new CefStatusMessageEventArgs(this, e.Value));
            }
        }

        /// <summary>
        /// Passes the original CefSharp arguments through, so changes handlers make to them are
        /// visible to the inner browser's caller.
        /// </summary>
        private void OnBeforePopup(object sender, BeforePopupEventArgs e)
        {
            if (BeforePopupEvent != null)
            {
                BeforePopupEvent(sender, e);
            }

        }

        /// <summary>
        /// BeforeCloseEvent is suppressed while DownloadHandler.IsDownload is set. The flag is
        /// cleared on every close, so each setting suppresses only one close notification.
        /// </summary>
        private void OnBrowserClose(object sender, EventArgs e)
        {
            if (BeforeCloseEvent != null && !DownloadHandler.IsDownload)
            {
                BeforeCloseEvent(sender, e);
            }
            DownloadHandler.IsDownload = false;
        }

        /// <summary>
        /// Relays the arguments unchanged to this wrapper's subscribers.
        /// </summary>
        private void OnBeforeResourceLoad(object sender, BeforeResourceLoadEventArgs e)
        {
            if (BeforeResourceLoad != null)
            {
                BeforeResourceLoad.Invoke(sender, e);
            }
        }
    }
}
