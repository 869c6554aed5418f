/*
 * Wraps a ChromiumWebBrowser in a WPF ContentControl that implements IWpfWebBrowser. The browser
 * and a collapsed SearchControl share one Grid, so the find bar is drawn over the page. The
 * constructor hooks the browser's CefSharp events. Some public events add and remove handlers
 * directly on the inner browser. Others are raised again from private delegate fields after the
 * CefSharp argument types are converted into this library's Cef*EventArgs. Script interop goes
 * through JavascriptObjectRepository, and each frame load and each object registration runs a
 * small script that makes sure window.chrome.webview exists. Instances register with
 * WebBrowserManager.Manager when constructed and unregister in Dispose, so every instance should
 * be disposed.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using System.Windows;


using TORREBEX.WPF.WebBrowser;


namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary> CefSharp浏览器控件 </summary>
    public class CefWebBrowser : System.Windows.Controls.ContentControl, TORREBEX.WPF.WebBrowser.IWpfWebBrowser, IDisposable
    {
        //==============================================================
        // 浏览器控件
        //==============================================================
        #region 浏览器控件
        private readonly ChromiumWebBrowser browser;
        /// <summary>
        /// Find bar laid over the page. It starts collapsed. Ctrl+F or ShowSearchControl shows it,
        /// and Escape hides it, whether pressed in the page or in the bar itself.
        /// </summary>
        private SearchControl _searchControl;
        /// <summary>
        /// Bridge object exposed to page script under the fixed name "ResponseToScript". It
        /// receives this control in its constructor, so it can call back into this wrapper.
        /// </summary>
        private CdpScriptRunner _responseToScript;

        /// <summary>
        /// Builds the visual tree before wiring events. The browser is added to the grid first and
        /// the search bar second, so in the shared grid cell the bar renders above the page.
        /// </summary>
        public CefWebBrowser()
        {
            // Defaults to true, so the input blur after each load is active until
            // CefWebBrowser_Loaded reads this element's real input-method setting.
            _isInputMethodEnabled = true;
            System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();
            Content = grid;

            browser = new ChromiumWebBrowser();



            // The search bar receives the inner browser directly, so its find requests go straight
            // to it and not through this wrapper.
            _searchControl = new SearchControl(browser);
            _searchControl.Visibility = System.Windows.Visibility.Collapsed;
            // The top offset of 16 and right offset of 72 are the same numbers
            // CustomPopupPlacementCallback uses. Change both places together to keep them aligned.
            _searchControl.Margin = new System.Windows.Thickness(0, 16, 72, 0);
            // The bar is a sibling of the browser, not a child, so key presses inside it never
            // tunnel through the browser's PreviewKeyDown. Escape therefore needs its own handler
            // here.
            _searchControl.PreviewKeyDown += SearchControl_PreviewKeyDown;

            grid.Children.Add(browser);
            grid.Children.Add(_searchControl);
            #region 事件
            // Except PreviewKeyDown, which drives the find bar, each of these handlers converts or
            // filters the CefSharp event and then raises this control's matching public event
            // through its private delegate field.
            browser.ConsoleMessage += Browser_ConsoleMessage;
            browser.FrameLoadEnd += Browser_FrameLoadEnd;
            browser.FrameLoadStart += Browser_FrameLoadStart;
            browser.LoadError += Browser_LoadError;
            browser.LoadingStateChanged += Browser_LoadingStateChanged;
            browser.StatusMessage += Browser_StatusMessage;
            browser.BeforePopupEvent += Browser_BeforePopupEvent;
            browser.BeforeResourceLoad += Browser_BeforeResourceLoad;
            browser.PreviewKeyDown += Browser_PreviewKeyDown;
            browser.BeforeCloseEvent += Browser_BrowserClosing;
            #endregion

            // Created after the event wiring and registered just below. The same instance stays
            // bound for the whole lifetime of this control.
            _responseToScript = new CdpScriptRunner(this);

            #region js交互对象
            //js交互对象
            CefSharpSettings.WcfEnabled = true;
            // Together with the line above, these are static CefSharpSettings, so they apply to
            // every browser in the process, not just this one. RegisterJsObject assigns the same
            // two values again.
            CefSharpSettings.WcfTimeout = TimeSpan.Zero;
            // Legacy binding lets page script reach registered objects without first calling
            // CefSharp.BindObjectAsync.
            browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            // The isAsync argument is false, so this is a synchronous binding: script calls block
            // until .NET returns. This is the mode that relies on the WCF setting enabled above.
            browser.JavascriptObjectRepository.Register("ResponseToScript", _responseToScript, false, BindingOptions.DefaultBinder);
            #endregion
            // InputMethod.IsInputMethodEnabled is an inherited attached property. It is read on
            // Loaded, once this control sits inside its window's tree and can inherit the value.
            Loaded += CefWebBrowser_Loaded;
            // Paired with UnRegisterAliveBrowser in Dispose; an instance that is never disposed
            // stays registered with the manager.
            WebBrowserManager.Manager.RegisterAliveBrowser(this);
        }

        /// <summary>
        /// Handles Escape typed inside the find bar. Other keys pass through untouched, and
        /// e.Handled is not set even for Escape.
        /// </summary>
        private void SearchControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (_searchControl.Visibility == System.Windows.Visibility.Visible)
                {
                    HideSearch();
                }
            }
        }

        private void CefWebBrowser_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_searchControl.Visibility == System.Windows.Visibility.Visible)
            {
                ShowSearch();
            }
        }

        /// <summary>
        /// Popup placement callback that puts the popup at x = (ActualWidth - 320) - 72, y = 16.
        /// For example, ActualWidth 1000 gives x = 608 and y = 16. Both entries use the same point.
        /// WPF tries them in order, and the primary axis tells it which direction to shift along
        /// when a popup would run off screen.
        /// </summary>
        public System.Windows.Controls.Primitives.CustomPopupPlacement[] CustomPopupPlacementCallback(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset)
        {
            System.Windows.Controls.Primitives.CustomPopupPlacement ttpPlacement1 =
                new System.Windows.Controls.Primitives.CustomPopupPlacement(new System.Windows.Point((ActualWidth - 320) - 72, 16), System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical);

            System.Windows.Controls.Primitives.CustomPopupPlacement ttpPlacement2 =
                new System.Windows.Controls.Primitives.CustomPopupPlacement(new System.Windows.Point((ActualWidth - 320) - 72, 16), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);

            System.Windows.Controls.Primitives.CustomPopupPlacement[] customPopupPlacements = new System.Windows.Controls.Primitives.CustomPopupPlacement[] {
               ttpPlacement1, ttpPlacement2
            };
            return customPopupPlacements;
        }



        #region 事件转换
        /// <summary>
        /// Backing fields for the events whose add and remove accessors are written out below. Each
        /// holds the combined handler list for one re-raised event, and the compare-and-swap loops
        /// replace it with a new delegate instead of changing it in place.
        /// </summary>
        private System.EventHandler<CefConsoleMessageEventArgs> _consoleMessage;
        private System.EventHandler<CefLoadEndEventArgs> _frameLoadEnd;
        private System.EventHandler<CefLoadStartEventArgs> _frameLoadStart;
        private System.EventHandler<CefLoadErrorEventArgs> _loadError;
        private System.EventHandler<CefLoadingStateChangedEventArgs> _loadingStateChanged;
        private System.EventHandler<CefStatusMessageEventArgs> _statusMessage;
        private System.EventHandler<BeforePopupEventArgs> _beforePopupEvent;
        private System.EventHandler<EventArgs> _browserClosing;
        private System.EventHandler<BeforeResourceLoadEventArgs> _beforeResourceLoad;

        /// <summary>
        /// Converts CefSharp's console message into CefConsoleMessageEventArgs. The level is cast
        /// straight to LogSeverity, which depends on both enums using the same numeric values.
        /// </summary>
        private void Browser_ConsoleMessage(object sender, CefSharp.ConsoleMessageEventArgs e)
        {
            if (_consoleMessage != null)
            {
                // sender is forwarded exactly as the inner browser reported it, not replaced with
                // this control.
                _consoleMessage(sender, new CefConsoleMessageEventArgs(e.Message, e.Source, e.Line, (LogSeverity)e.Level));
            }
        }

        /// <summary>
        /// Raises FrameLoadEnd first, then makes sure window.chrome.webview exists in the page, so
        /// scripts that use that object find at least an empty one.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {

            if (_frameLoadEnd != null)
            {
                // The converted args carry this wrapper, the HTTP status code and the URL of the
                // frame that finished loading.
                _frameLoadEnd(sender, new CefLoadEndEventArgs(this, e.HttpStatusCode, e.Url));
                
            }
            // Any exception from queuing the script is swallowed, so this step cannot stop
            // load-end handling for later frames.
            try
            {
                // In JavaScript, loose == null is also true for undefined. The object is therefore
                // created whenever the property is missing, and an existing object is kept. This
                // runs for every frame that finishes loading.
                var proc = "if(null==window.chrome.webview){window.chrome.webview={};}";
                this.ExecuteJavaScriptAsync(proc);
            }
            catch
            {
            }
        }

        private void Browser_FrameLoadStart(object sender, CefSharp.FrameLoadStartEventArgs e)
        {
            if (_frameLoadStart != null)
            {
                // Converted args carry this wrapper and the starting URL.
                _frameLoadStart(sender, new CefLoadStartEventArgs(this, e.Url));
            }
        }

        private void Browser_LoadError(object sender, CefSharp.LoadErrorEventArgs e)
        {
            if (_loadError != null)
            {
                // The CefSharp error code is cast to CefErrorCode, which depends on the two enums
                // sharing numeric values. The error text and failed URL are copied unchanged.
                _loadError(sender, new CefLoadErrorEventArgs(this, (CefErrorCode)e.ErrorCode, e.ErrorText, e.FailedUrl));
            }
        }

        /// <summary>
        /// Mirrors whether WPF input method is enabled on this control. It is set in the
        /// constructor and again on Loaded, and it decides whether the blur step runs after each
        /// load.
        /// </summary>
        private bool _isInputMethodEnabled;

        /// <summary>
        /// Raises LoadingStateChanged first. Then, after loading finishes and input method is
        /// enabled, it asks the page whether an input element has focus and removes that focus.
        /// </summary>
        private async void Browser_LoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs e)
        {
            if (_loadingStateChanged != null)
            {
                _loadingStateChanged(sender, new CefLoadingStateChangedEventArgs(this, e.CanGoBack, e.CanGoForward, e.IsLoading));
            }

            // Runs only for notifications where IsLoading is false, so the check happens when
            // loading completes, not when it starts.
            if (!e.IsLoading && _isInputMethodEnabled)
            {
                //判断一下焦点是否在输入框上，如果是，那么让其失去焦点
                string js = "(function(){" +
                            " var elems = document.getElementsByTagName('input');" +
                             "var isHaveFocus=0; for(var i = 0;i<elems.length;i++){" +
                            "if(elems[i] == document.activeElement){ " +
                            "isHaveFocus=1;" +
                            "}" +
                            "}" +
                            "return isHaveFocus"
                            + "})();";
                // Called on the inner browser directly, not through this class's
                // EvaluateScriptAsync, so the focused-frame selection done there does not apply.
                var result = await this.browser.EvaluateScriptAsync(js);
                int isHaveFocus = 0;
                // A null result skips the blur. Otherwise any positive value means an input had
                // focus; the script here only returns 1 in that case.
                if (null != result && (int)result > 0)
                {
                    isHaveFocus = (int)result;
                    Console.WriteLine(isHaveFocus);
                    string jsActiveInput = "document.activeElement.blur();";
                    // Blurring document.activeElement moves focus off the input. The call is
                    // queued and not awaited.
                    browser.ExecuteJavaScriptAsync(jsActiveInput);
                }
            }


        }

        private void Browser_StatusMessage(object sender, CefSharp.StatusMessageEventArgs e)
        {
            if (_statusMessage != null)
            {
                // Converted args carry this wrapper and the new status text.
                _statusMessage(sender, new CefStatusMessageEventArgs(this, e.Value));
            }
        }

        /// <summary>
        /// No conversion here: the CefSharp-side BeforePopupEventArgs object is forwarded as it is.
        /// </summary>
        private void Browser_BeforePopupEvent(object sender, BeforePopupEventArgs e)
        {

            if (_beforePopupEvent != null)
            {
                _beforePopupEvent(sender, e);
            }
        }

        /// <summary>
        /// DownloadHandler.IsDownload holds back this control's BeforeCloseEvent once. While the
        /// flag is set, subscribers are not called, and the flag is then cleared in every case. For
        /// example, with IsDownload true the first close raises nothing and resets the flag to
        /// false, and the next close is raised normally.
        /// </summary>
        private void Browser_BrowserClosing(object sender, EventArgs e)
        {

            if (_browserClosing != null && !DownloadHandler.IsDownload)
            {
                _browserClosing(sender, e);
            }

            DownloadHandler.IsDownload = false;
        }

        /// <summary>
        /// The CefSharp-side BeforeResourceLoadEventArgs object is forwarded unchanged.
        /// </summary>
        private void Browser_BeforeResourceLoad(object sender, BeforeResourceLoadEventArgs e)
        {
            if (_beforeResourceLoad != null)
            {
                _beforeResourceLoad(sender, e);
            }
        }


        #endregion
        /// <summary>
        /// Ctrl+F opens the find bar only while the left Ctrl key is held; right Ctrl alone does
        /// not match. Escape hides the bar when it is visible. e.Handled is left as it was in both
        /// cases.
        /// </summary>
        private void Browser_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F && e.KeyboardDevice.IsKeyDown(System.Windows.Input.Key.LeftCtrl))
            {
                ShowSearch();
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (_searchControl.Visibility == System.Windows.Visibility.Visible)
                {
                    HideSearch();
                }
            }
        }
        #region IWebBrowser 实现
        /// <summary>
        /// These command properties return the inner browser's own commands, so bindings to them
        /// act directly on it.
        /// </summary>
        public System.Windows.Input.ICommand BackCommand
        {
            get { return browser.BackCommand; }
        }

        public System.Windows.Input.ICommand ForwardCommand
        {
            get { return browser.ForwardCommand; }
        }

        public System.Windows.Input.ICommand ReloadCommand
        {
            get { return browser.ReloadCommand; }
        }

        public System.Windows.Input.ICommand PrintCommand
        {
            get { return browser.PrintCommand; }
        }

        public System.Windows.Input.ICommand ZoomInCommand
        {
            get { return browser.ZoomInCommand; }
        }

        public System.Windows.Input.ICommand ZoomOutCommand
        {
            get { return browser.ZoomOutCommand; }
        }

        public System.Windows.Input.ICommand ZoomResetCommand
        {
            get { return browser.ZoomResetCommand; }
        }

        public System.Windows.Input.ICommand ViewSourceCommand
        {
            get { return browser.ViewSourceCommand; }
        }

        public System.Windows.Input.ICommand CleanupCommand
        {
            get { return browser.CleanupCommand; }
        }

        public System.Windows.Input.ICommand StopCommand
        {
            get { return browser.StopCommand; }
        }

        public System.Windows.Input.ICommand CutCommand
        {
            get { return browser.CutCommand; }
        }

        public System.Windows.Input.ICommand CopyCommand
        {
            get { return browser.CopyCommand; }
        }

        public System.Windows.Input.ICommand PasteCommand
        {
            get { return browser.PasteCommand; }
        }

        public System.Windows.Input.ICommand SelectAllCommand
        {
            get { return browser.SelectAllCommand; }
        }

        public System.Windows.Input.ICommand UndoCommand
        {
            get { return browser.UndoCommand; }
        }

        public System.Windows.Input.ICommand RedoCommand
        {
            get { return browser.RedoCommand; }
        }

        public System.Windows.Input.ICommand ShowDevToolsCommand
        {
            get { return browser.ShowDevToolsCommand; }
        }

        public System.Windows.Input.ICommand CloseDevToolsCommand
        {
            get { return browser.CloseDevToolsCommand; }
        }


        /// <summary>
        /// js警报对话框事件
        /// </summary>
        public event System.EventHandler<JsAlertEventArgs> JsAlert
        {
            // Pass-through events like this one add and remove handlers on the inner browser
            // itself. Nothing is stored in this class, and subscribers get whatever sender and
            // args the inner browser raises.
            add { browser.JsAlert += value; }
            remove { browser.JsAlert -= value; }
        }
        /// <summary>
        /// js确认对话框事件
        /// </summary>
        public event System.EventHandler<JsConfirmEventArgs> JsConfirm
        {
            add { browser.JsConfirm += value; }
            remove { browser.JsConfirm -= value; }
        }
        /// <summary>
        /// js打印事件
        /// </summary>
        public event System.EventHandler<UserPrintPreviewEventArgs> UserPrintPreview
        {
            add { browser.UserPrintPreview += value; }
            remove { browser.UserPrintPreview -= value; }
        }

        /// <summary>
        /// 资源响应事件
        /// </summary>
        public event System.EventHandler<ResponseEventArgs> ResourceResponse
        {
            add { browser.ResourceResponse += value; }
            remove { browser.ResourceResponse -= value; }
        }

        /// <summary>
        /// 下载完成事件
        /// </summary> 
        public event System.EventHandler<DownloadEventArgs> DownloadCompleted
        {
            add
            {
                // Download events are subscribed on the inner browser; this class keeps no
                // download state of its own apart from reading DownloadHandler.IsDownload when
                // closing.
                browser.DownloadCompleted += value;
            }
            remove
            {
                browser.DownloadCompleted -= value;
            }
        }

        /// <summary>
        /// 下载更新事件
        /// </summary>
        public event System.EventHandler<DownloadEventArgs> DownloadUpdated
        {
            add
            {
                browser.DownloadUpdated += value;
            }
            remove
            {
                browser.DownloadUpdated -= value;
            }


        }
        /// <summary> 认证错误事件 </summary>
        public event System.EventHandler<CefCertificateErrorEventArgs> CertificateError
        {
            add
            {
                browser.CertificateError += value;
            }
            remove
            {
                browser.CertificateError -= value;
            }
        }
        /// <summary>
        /// 输出控制台信息事件
        /// </summary>
        public event System.EventHandler<CefConsoleMessageEventArgs> ConsoleMessage
        {
            // Lock-free subscribe. It reads the current list, builds a combined delegate and
            // stores it only if the field still holds the snapshot. If another thread changed the
            // field in the meantime, CompareExchange returns the newer value and the loop retries
            // from it. For example, threads A and B both read list L; A stores L+a, then B's
            // exchange returns L+a instead of L, so B rebuilds as L+a+b.
            add
            {
                EventHandler<CefConsoleMessageEventArgs> snapshot;
                EventHandler<CefConsoleMessageEventArgs> current = _consoleMessage;
                do
                {
                    snapshot = current;
                    EventHandler<CefConsoleMessageEventArgs> updated =
                        (EventHandler<CefConsoleMessageEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _consoleMessage, updated, snapshot);

                } while (current != snapshot);
            }
            // Same loop using Delegate.Remove. Removing a handler that is not subscribed leaves
            // the list unchanged. Removing the last one sets the field to null, which the raising
            // handler checks before invoking.
            remove
            {
                EventHandler<CefConsoleMessageEventArgs> snapshot;
                EventHandler<CefConsoleMessageEventArgs> current = _consoleMessage;
                do
                {
                    snapshot = current;
                    EventHandler<CefConsoleMessageEventArgs> updated =
                        (EventHandler<CefConsoleMessageEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _consoleMessage, updated, snapshot);

                } while (current != snapshot);
            }
        }
        /// <summary>
        /// 页面加载完成时触发事件
        /// </summary>
        public event System.EventHandler<CefLoadEndEventArgs> FrameLoadEnd
        {
            // Same compare-and-swap subscription as ConsoleMessage, on _frameLoadEnd. Subscribers
            // run before the window.chrome.webview script is queued.
            add
            {
                EventHandler<CefLoadEndEventArgs> snapshot;
                EventHandler<CefLoadEndEventArgs> current = _frameLoadEnd;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadEndEventArgs> updated =
                        (EventHandler<CefLoadEndEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _frameLoadEnd, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<CefLoadEndEventArgs> snapshot;
                EventHandler<CefLoadEndEventArgs> current = _frameLoadEnd;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadEndEventArgs> updated =
                        (EventHandler<CefLoadEndEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _frameLoadEnd, updated, snapshot);

                } while (current != snapshot);
            }
        }
        /// <summary>
        /// 页面开始加载时触发事件
        /// </summary>
        public event System.EventHandler<CefLoadStartEventArgs> FrameLoadStart
        {
            // Same compare-and-swap subscription, on _frameLoadStart.
            add
            {
                EventHandler<CefLoadStartEventArgs> snapshot;
                EventHandler<CefLoadStartEventArgs> current = _frameLoadStart;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadStartEventArgs> updated =
                        (EventHandler<CefLoadStartEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _frameLoadStart, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<CefLoadStartEventArgs> snapshot;
                EventHandler<CefLoadStartEventArgs> current = _frameLoadStart;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadStartEventArgs> updated =
                        (EventHandler<CefLoadStartEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _frameLoadStart, updated, snapshot);

                } while (current != snapshot);
            }
        }
        /// <summary>
        /// 加载出错时触发事件
        /// </summary>
        public event System.EventHandler<CefLoadErrorEventArgs> LoadError
        {
            // Same compare-and-swap subscription, on _loadError.
            add
            {
                EventHandler<CefLoadErrorEventArgs> snapshot;
                EventHandler<CefLoadErrorEventArgs> current = _loadError;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadErrorEventArgs> updated =
                        (EventHandler<CefLoadErrorEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _loadError, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<CefLoadErrorEventArgs> snapshot;
                EventHandler<CefLoadErrorEventArgs> current = _loadError;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadErrorEventArgs> updated =
                        (EventHandler<CefLoadErrorEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _loadError, updated, snapshot);

                } while (current != snapshot);
            }
        }
        /// <summary>
        /// 加载状态变更时触发事件
        /// </summary>
        public event System.EventHandler<CefLoadingStateChangedEventArgs> LoadingStateChanged
        {
            // Same compare-and-swap subscription, on _loadingStateChanged. Subscribers run before
            // the focused-input check.
            add
            {
                EventHandler<CefLoadingStateChangedEventArgs> snapshot;
                EventHandler<CefLoadingStateChangedEventArgs> current = _loadingStateChanged;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadingStateChangedEventArgs> updated =
                        (EventHandler<CefLoadingStateChangedEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _loadingStateChanged, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<CefLoadingStateChangedEventArgs> snapshot;
                EventHandler<CefLoadingStateChangedEventArgs> current = _loadingStateChanged;
                do
                {
                    snapshot = current;
                    EventHandler<CefLoadingStateChangedEventArgs> updated =
                        (EventHandler<CefLoadingStateChangedEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _loadingStateChanged, updated, snapshot);

                } while (current != snapshot);
            }
        }
        /// <summary>
        /// 状态栏信息变更时触发
        /// </summary>
        public event System.EventHandler<CefStatusMessageEventArgs> StatusMessage
        {
            // Same compare-and-swap subscription, on _statusMessage.
            add
            {
                EventHandler<CefStatusMessageEventArgs> snapshot;
                EventHandler<CefStatusMessageEventArgs> current = _statusMessage;
                do
                {
                    snapshot = current;
                    EventHandler<CefStatusMessageEventArgs> updated =
                        (EventHandler<CefStatusMessageEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _statusMessage, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<CefStatusMessageEventArgs> snapshot;
                EventHandler<CefStatusMessageEventArgs> current = _statusMessage;
                do
                {
                    snapshot = current;
                    EventHandler<CefStatusMessageEventArgs> updated =
                        (EventHandler<CefStatusMessageEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _statusMessage, updated, snapshot);

                } while (current != snapshot);
            }
        }
        /// <summary>
        /// 添加地址属性(Address)的依赖项属性修改时触发
        /// </summary>
        public event System.Windows.DependencyPropertyChangedEventHandler AddressChanged
        {
            // Dependency-property change events come from the inner browser, so OldValue and
            // NewValue describe its property, not a property of this control.
            add { browser.AddressChanged += value; }
            remove { browser.AddressChanged -= value; }
        }

        /// <summary>
        /// 添加浏览器初始化状态(IsBrowserInitialized）的依赖项属性修改时
        /// </summary>
        public event System.Windows.DependencyPropertyChangedEventHandler IsBrowserInitializedChanged
        {
            add { browser.IsBrowserInitializedChanged += value; }
            remove { browser.IsBrowserInitializedChanged -= value; }
        }

        /// <summary>
        /// 窗口触发每次渲染触发事件
        /// </summary>
        public event System.EventHandler<CefRenderingEventArgs> Rendering
        {
            add { browser.Rendering += value; }
            remove { browser.Rendering -= value; }
        }

        /// <summary>
        /// JavaScript更改标题执行此操作
        /// </summary>
        public event System.Windows.DependencyPropertyChangedEventHandler TitleChanged
        {
            add { browser.TitleChanged += value; }
            remove { browser.TitleChanged -= value; }
        }


        /// <summary> 触发弹出新窗口事件 </summary>
        public event System.EventHandler<BeforePopupEventArgs> BeforePopupEvent
        {
            // Same compare-and-swap subscription, on _beforePopupEvent.
            add
            {
                EventHandler<BeforePopupEventArgs> snapshot;
                EventHandler<BeforePopupEventArgs> current = _beforePopupEvent;
                do
                {
                    snapshot = current;
                    EventHandler<BeforePopupEventArgs> updated =
                        (EventHandler<BeforePopupEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _beforePopupEvent, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<BeforePopupEventArgs> snapshot;
                EventHandler<BeforePopupEventArgs> current = _beforePopupEvent;
                do
                {
                    snapshot = current;
                    EventHandler<BeforePopupEventArgs> updated =
                        (EventHandler<BeforePopupEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _beforePopupEvent, updated, snapshot);

                } while (current != snapshot);
            }
        }



        /// <summary> 当浏览器关闭前 </summary>
        public event System.EventHandler<EventArgs> BeforeCloseEvent
        {
            // Backs BeforeCloseEvent with _browserClosing. It is raised from
            // Browser_BrowserClosing, which skips it once while the download flag is set.
            add
            {
                EventHandler<EventArgs> snapshot;
                EventHandler<EventArgs> current = _browserClosing;
                do
                {
                    snapshot = current;
                    EventHandler<EventArgs> updated =
                        (EventHandler<EventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _browserClosing, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<EventArgs> snapshot;
                EventHandler<EventArgs> current = _browserClosing;
                do
                {
                    snapshot = current;
                    EventHandler<EventArgs> updated =
                        (EventHandler<EventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _browserClosing, updated, snapshot);

                } while (current != snapshot);
            }
        }

        /// <summary> 触发资源访问前 </summary>
        public event System.EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad
        {
            // Same compare-and-swap subscription, on _beforeResourceLoad.
            add
            {
                EventHandler<BeforeResourceLoadEventArgs> snapshot;
                EventHandler<BeforeResourceLoadEventArgs> current = _beforeResourceLoad;
                do
                {
                    snapshot = current;
                    EventHandler<BeforeResourceLoadEventArgs> updated =
                        (EventHandler<BeforeResourceLoadEventArgs>)Delegate.Combine(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _beforeResourceLoad, updated, snapshot);

                } while (current != snapshot);
            }
            remove
            {
                EventHandler<BeforeResourceLoadEventArgs> snapshot;
                EventHandler<BeforeResourceLoadEventArgs> current = _beforeResourceLoad;
                do
                {
                    snapshot = current;
                    EventHandler<BeforeResourceLoadEventArgs> updated =
                        (EventHandler<BeforeResourceLoadEventArgs>)Delegate.Remove(snapshot, value);
                    current =
                        System.Threading.Interlocked.CompareExchange(
                            ref _beforeResourceLoad, updated, snapshot);

                } while (current != snapshot);
            }
        }

        /// <summary> 创建新的Browser窗口前发生 </summary>
        public event System.EventHandler<BeforeBrowserEventArgs> BeforeBrowserEvent
        {
            add { browser.BeforeBrowserEvent += value; }
            remove { browser.BeforeBrowserEvent -= value; }
        }
        /// <summary> 发送证书时发出并提示选择要发送的证书</summary>
        public event System.EventHandler<CefCertInfoEventArgs> CertificateSelected
        {
            add { browser.CertificateSelected += value; }
            remove { browser.CertificateSelected -= value; }
        }
        /// <summary> 执行协议前触发 </summary>
        public event System.EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution
        {
            add { browser.BeforeProtocolExecution += value; }
            remove { browser.BeforeProtocolExecution -= value; }
        }


        /// <summary>
        /// 获取或设置网页缩放比例
        /// </summary>
        public double ZoomLevel
        {
            get
            {
                return browser.ZoomLevel;
            }
            set
            {
                browser.ZoomLevel = value;
            }
        }

        public double ZoomLevelIncrement
        {
            get
            {
                return browser.ZoomLevelIncrement;
            }
            set
            {
                browser.ZoomLevelIncrement = value;
            }
        }

        /// <summary> 网页标题(只读) </summary>
        public string Title
        {
            get { return browser.Title; }
        }

        public bool IgnoreServerErrorPage { get; set; }

        /// <summary> 首次加载Uri(加载前设置可得URl) </summary>
        public string StartUrl
        {
            get { return browser.StartUrl; }
            // Also sets the address when nothing real has loaded yet: Address is copied from the
            // new value only if it is null, empty or about:blank. For example, with Address
            // "about:blank", setting StartUrl to a page also sets Address to that page. If Address
            // already holds a page, only StartUrl changes.
            set
            {
                browser.StartUrl = value;
                if (string.IsNullOrEmpty(this.Address) || this.Address == "about:blank")
                {
                    this.Address = value;
                }
            }
        }

        /// <summary> URI或网址 </summary>
        public string Address
        {
            get { return browser.Address; }
            set { browser.Address = value; }
        }

        /// <summary> 是否初始化完成(只读) </summary>
        public bool IsBrowserInitialized
        {
            get { return browser.IsBrowserInitialized; }
        }

        /// <summary> 网页是否正在加载中（只读） </summary>
        public bool IsLoading
        {
            get { return browser.IsLoading; }
        }


        /// <summary> 是否为当前工具提示文本（只读） </summary>
        public string TooltipText
        {
            get { return browser.TooltipText; }
        }

        /// <summary> 是否可以向前跳转(只读) </summary>
        public bool CanGoForward
        {
            get { return browser.CanGoForward; }
        }

        /// <summary> 是否可以向后跳转(只读)</summary>
        public bool CanGoBack
        {
            get { return browser.CanGoBack; }
        }

        /// <summary>
        /// Exposes the inner browser's newRequestHandler. The setter uses as, so any value that is
        /// not an IRequestHandler is stored as null.
        /// </summary>
        public object RequestHandler
        {
            get { return browser.newRequestHandler; }
            set { browser.newRequestHandler = value as IRequestHandler; }
        }

        /// <summary> 下载文件默认存储路径 </summary>
        public string DefaultDownloadPath
        {
            // The path is stored on the inner browser's download handler and read from there.
            get { return browser._downloadHandler.defaultDownloadPath; }
            set { browser._downloadHandler.defaultDownloadPath = value; }
        }

        public System.Windows.Media.BitmapScalingMode BitmapScalingMode
        {
            get { return browser.bitmapScalingMode; }
            set { browser.bitmapScalingMode = value; }
        }

        /// <summary> 设置是否为IME输入模式 </summary>
        public bool IsAutoSetFocus
        {
            get { return browser.isAutoFocus; }
            // Reads and writes the inner browser's isAutoFocus field.
            set { browser.isAutoFocus = value; }
        }
        #endregion

        public void SetBackgroundColor(uint a, uint r, uint g, uint b)
        {
            // The four channel values are passed through unchanged in a, r, g, b order.
            browser.SetBackgroundColor(a, r, g, b);
        }

        /// <summary> 返回上一页 </summary>
        public void Back()
        {
            browser.Back();
        }

        /// <summary> 清理，回收IWebBrowser浏览器引擎资源。 </summary>
        public void Cleanup()
        {
            browser.Cleanup();
        }

        /// <summary> 关闭开发者工具窗口 </summary>
        public void CloseDevTools()
        {
            browser.CloseDevTools();
        }

        /// <summary> 复制选定的文本到剪切板 </summary>
        public void Copy()
        {
            browser.Copy();
        }

        /// <summary> 剪切选定的文本到剪切板 </summary>
        public void Cut()
        {
            browser.Cut();
        }

        /// <summary> 删除所有cookies并返回查看是否操作成功，注意：只是对上一次Load()之后有效。 </summary>
        public bool DeleteAllCookies()
        {
            return browser.DeleteAllCookies();
        }

        /// <summary> 删除一个指定的cookies并返回查看是否操作成功，注意：只是对上一次Load()之后有效。 </summary>
        public bool DeleteCookie(string cookieName)
        {
            return browser.DeleteCookie(cookieName);
        }

        /// <summary> 释放资源 </summary>
        public void Dispose()
        {
            // Disposes the inner browser only if it is not already disposed, so calling Dispose
            // more than once does not dispose it twice. Unregistration from the manager is
            // requested on every call.
            if (!browser.IsDisposed)
            {
                browser.Dispose();
            }
            WebBrowserManager.Manager.UnRegisterAliveBrowser(this);
        }

        /// <summary> 使用JavaScript中提供的回调在JavaScript中异步使用可选参数  </summary>
        /// <param name="javascriptCallback">也许是JavaScript func::Function类型、IJavascriptCallback可执行的.NET回调</param>
        /// <param name="parms">输入执行方法所需的参数</param>
        public void ExecuteAsync(object javascriptCallback, params object[] parms)
        {
            // Anything that is not an IJavascriptCallback, including null, is ignored without an
            // error. The callback is started and not awaited.
            if (javascriptCallback is CefSharp.IJavascriptCallback)
                ((CefSharp.IJavascriptCallback)javascriptCallback).ExecuteAsync(parms);
        }

        /// <summary> JavaScript异步执行的脚本、function类型 </summary>
        public void ExecuteJavaScriptAsync(string script)
        {
            browser.ExecuteJavaScriptAsync(script);
        }

        /// <summary> 使用参数作为参数异步执行在JavaScript中命名的方法 </summary>
        /// <param name="method">JavaScript方法名称</param>
        /// <param name="args">参数，可以是JavaScript函数或数组等的字符串格式，请正确的使用json字符串格式化</param>
        public void ExecuteJavaScriptMethodAsync(string method, string args)
        {
            browser.ExecuteJavaScriptMethodAsync(method, args);
        }

        /// <summary> 向前跳转 </summary>
        public void Forward()
        {
            browser.Forward();
        }

        /// <summary> 检索给定URL的cookie(每次加载前将清空)，如果URL为null，则返回所有cookie。 </summary>
        public System.Collections.Generic.List<CefCookie> GetCookies()
        {
            return browser.GetCookies();
        }

        /// <summary> 获取给定名称的cookie值，如果没有找到cookie，则返回null。 </summary>
        public string GetCookieValue(string name)
        {
            return browser.GetCookieValue(name);
        }

        /// <summary> 获取上一次文件输入的路径 </summary>
        public string GetLastInputFilePath()
        {
            return browser.GetLastInputFilePath();
        }

        /// <summary> 加载指定的URL网页 </summary>
        public void Load(string url)
        {
            browser.Load(url);
        }

        /// <summary> 从String直接加载HTML内容加载 </summary>
        public void LoadString(string html)
        {
            browser.LoadString(html);
        }

        /// <summary> 将剪贴板中的内容粘贴到浏览器中。 </summary>
        public void Paste()
        {
            browser.Paste();
        }

        /// <summary> 直接打印薄记 </summary>
        public void Print()
        {
            browser.Print();
        }

        /// <summary> 使用<see cref="!:PdfPrintSetting"/>参数打印为pdf文件格式 </summary>
        public void PrintToPdf(string path)
        {
            browser.PrintToPdf(path);
        }

        /// <summary> 再重试 </summary>
        public void Redo()
        {
            browser.Redo();
        }

        /// <summary> 将JavaScript异步对象绑定到窗口对象的属性中。 </summary>
        /// <param name="name">必须符合JS的属性名称</param>
        /// <param name="objectToBind">object参数</param>
        /// <param name="camelCaseJavascriptNames">为JS属性名称设置标记，此参数必须要true否则.Net先回调其他对象方法后从回调JS时无法触发<see cref="!:IRoutedScriptExecutor.ScriptExecute"/>事件或触发事件但JS为null而报错。</param>
        public void RegisterAsyncJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            // Injects the SDK helpers first, then registers the object with isAsync true, so
            // methods called from page script return promises. BindingOptions.DefaultBinder is
            // used.
            SetJsObject(name, objectToBind);
            browser.JavascriptObjectRepository.Register(name, objectToBind, true, BindingOptions.DefaultBinder);
            try
            {
                // Same window.chrome.webview check as after a frame load, so the object also
                // exists in a page that has already loaded.
                this.ExecuteJavaScriptAsync("if(null==window.chrome.webview){window.chrome.webview={};}");
            }
            catch
            {
            }
        }

        /// <summary> 将JavaScript同步对象绑定到窗口对象的属性中。 </summary>
        /// <param name="name">必须符合JS的属性名称</param>
        /// <param name="objectToBind">object参数</param>
        /// <param name="camelCaseJavascriptNames">为JS属性名称设置标记</param>
        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            // Synchronous variant. The static WCF settings are set again before registering with
            // isAsync false, the same mode the constructor uses for ResponseToScript.
            SetJsObject(name, objectToBind);
            //设置交互性开关
            CefSharpSettings.WcfEnabled = true;
            CefSharpSettings.WcfTimeout = TimeSpan.Zero;
            browser.JavascriptObjectRepository.Register(name, objectToBind, false, BindingOptions.DefaultBinder);
            try
            {
                this.ExecuteJavaScriptAsync("if(null==window.chrome.webview){window.chrome.webview={};}");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Acts only on an object registered under the exact name nativeMethods. By reflection, a
        /// public property SdkUtils, if present, receives a USdkUtils built on the inner browser. A
        /// property SdkContext, if present, receives a USdkContext built from the browser
        /// identifier. Any exception from reflection, such as a missing setter or a type mismatch,
        /// is swallowed.
        /// </summary>
        private void SetJsObject(string name, object objectToBind)
        {
            try
            {
                if(name != "nativeMethods")
                {
                    // Any other name leaves the object as it was, so calling this for every
                    // registration is harmless.
                    return;
                }
                var USdkUtilsProperty = objectToBind.GetType().GetProperty("SdkUtils");
                if(null != USdkUtilsProperty)
                {
                    USdkUtilsProperty.SetValue(objectToBind, new TORREBEX.WPF.WebBrowser.CefSharp100.Sdk.USdkUtils(this.browser));
                }
                
                var jsExecPats = objectToBind.GetType().GetProperty("SdkContext");
                if(null == jsExecPats)
                {
                    // A missing SdkContext property ends the method here; SdkUtils may already
                    // have been set by then.
                    return;
                }
                // If the inner browser or its BrowserCore is null, the identifier falls back to 0,
                // and the context is built with 0.
                jsExecPats.SetValue(objectToBind, new TORREBEX.WPF.WebBrowser.CefSharp100.Sdk.USdkContext(this.browser?.BrowserCore?.Identifier??0));
                
            }
            catch
            {
                return;
            }

        }

        /// <summary> 再次加载当前页 </summary>
        public void Reload()
        {
            browser.Reload();
        }

        /// <summary> 全选 </summary>
        public void SelectAll()
        {
            browser.SelectAll();
        }

       
        public void SetCefAutoTestTitle()
        {
            // Overwrites the page title with the fixed string 'cef' through the inner browser. The
            // script is queued and not awaited.
            this.browser.ExecuteJavaScriptAsync("document.title='cef'");
        }

        /// <summary> cookie为每次加载前进行设置，保证每次为跳转之后才有效。 </summary>
        public bool SetCookie(CefCookie cookie)
        {
            return browser.SetCookie(cookie);
        }

        /// <summary> 显示开发工具控制台 </summary>
        public void ShowDevTools()
        {
            browser.ShowDevTools();
        }

        /// <summary> 停止 </summary>
        public void Stop()
        {
            browser.Stop();
        }

        /// <summary> 撤销 </summary>
        public void Undo()
        {
            browser.Undo();
        }

        /// <summary> 以文件格式打开当前URL的查看源模式 </summary>
        public void ViewSource()
        {
            browser.ViewSource();
        }

        //以下为网页的整体缩放方法

        public void ZoomIn()
        {
            browser.ZoomIn();
        }

        public void ZoomOut()
        {
            browser.ZoomOut();
        }

        public void ZoomReset()
        {
            browser.ZoomReset();
        }

        public void SetFocus()
        {
            if(null == this.browser)
                return;
            // Focus goes to the inner browser element, not to this ContentControl.
            this.browser.Focus();
        }


        /// <summary>
        /// With isCycle true, the call toggles the bar. With false, the default, it always shows
        /// the bar, and if the bar is already visible it reruns the search and takes focus again.
        /// </summary>
        public void ShowSearchControl(bool isCycle = false)
        {
            if (isCycle)
            {
                if (_searchControl.Visibility == System.Windows.Visibility.Visible)
                {
                    HideSearch();
                }
                else
                {
                    ShowSearch();
                }
            }
            else
            {
                ShowSearch();
            }
        }

        /// <summary>
        /// Visibility is set before RefFind and SetFocus. A collapsed WPF element cannot take
        /// keyboard focus, so doing it the other way round would leave the bar without focus.
        /// </summary>
        private void ShowSearch()
        {
            _searchControl.Visibility = System.Windows.Visibility.Visible;
            _searchControl.RefFind();
            _searchControl.SetFocus();
        }
        /// <summary>
        /// Passing true to StopFinding also clears the highlighted matches. Focus then goes back to
        /// the page, so typing continues there.
        /// </summary>
        private void HideSearch()
        {
            _searchControl.Visibility = System.Windows.Visibility.Collapsed;
            browser.StopFinding(true);

            browser.Focus();
        }

        /// <summary> 异步执行javascript脚本，可返回JavaScript执行结果。 </summary>
        public async System.Threading.Tasks.Task<object> EvaluateScriptAsync(string script)
        {
            if (browser.GetFocusedFrame() == null)
            {
                return await browser.EvaluateScriptAsync(script);
            }
            else
            {
                return (await browser.GetFocusedFrame().EvaluateScriptAsync(script, @"about:blank", 1, null)).Result;
            }
        }


        /// <summary>
        /// Explicit interface implementation that returns this control's WPF Dispatcher to callers
        /// that hold only an IWpfWebBrowser.
        /// </summary>
        System.Windows.Threading.Dispatcher TORREBEX.WPF.WebBrowser.IWpfWebBrowser.Dispatcher
        {
            get => this.Dispatcher;
        }
        
        /// <summary>
        /// Replaces the constructor's default of true with this element's actual input-method
        /// setting. Browser_LoadingStateChanged reads it after every load.
        /// </summary>
        private void CefWebBrowser_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _isInputMethodEnabled = System.Windows.Input.InputMethod.GetIsInputMethodEnabled(this);
        }
    }

        #endregion
}
