// Plain stand-in for the program's windowless Chromium control (CefSharp 75): it keeps its address, title and state,
// holds the browser's handlers and hands on their events; no engine loads or draws a page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrowserDialogs;
using Commands;
using CookieInterop;
using LoadHandling;
using TORREBEX.WPF.WebBrowser;
using TORREBEX.WPF.WebBrowser.CefSharp75.Handlers;

namespace CefSharp.Wpf
{
    public delegate void TfDelegate(TransferInfo test);

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).AddressChanged?.Invoke(d, e)));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).TitleChanged?.Invoke(d, e)));

        public static readonly DependencyProperty IsBrowserInitializedProperty = DependencyProperty.Register("IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser),
            new PropertyMetadata(false, (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        private readonly LifeSpanHandler lifeSpanHandler = new LifeSpanHandler();
        private readonly ChromiumLoadHandler loadHandler;
        private readonly FileDialogHandler fileDialogHandler;
        private readonly TfUIElementSink tfUIElementSink;
        private readonly JavascriptObjectRepository javascriptObjectRepository = new JavascriptObjectRepository();

        internal readonly DownloadHandler _downloadHandler = new DownloadHandler();
        internal IRequestHandler newRequestHandler;
        internal BitmapScalingMode bitmapScalingMode;
        internal bool isAutoFocus;

        public ChromiumWebBrowser()
        {
            loadHandler = new ChromiumLoadHandler(this, Guid.NewGuid().ToString());
            fileDialogHandler = new FileDialogHandler(this);
            LifeSpanHandler = lifeSpanHandler;
            DownloadHandler = _downloadHandler;
            LoadHandler = loadHandler;
            DialogHandler = fileDialogHandler;

            BackCommand = new DelegateCommand(Back, () => CanGoBack);
            ForwardCommand = new DelegateCommand(Forward, () => CanGoForward);
            ReloadCommand = new DelegateCommand(Reload);
            PrintCommand = new DelegateCommand(Print);
            ZoomInCommand = new DelegateCommand(ZoomIn);
            ZoomOutCommand = new DelegateCommand(ZoomOut);
            ZoomResetCommand = new DelegateCommand(ZoomReset);
            ViewSourceCommand = new DelegateCommand(ViewSource);
            CleanupCommand = new DelegateCommand(Cleanup);
            StopCommand = new DelegateCommand(Stop);
            CutCommand = new DelegateCommand(Cut);
            CopyCommand = new DelegateCommand(Copy);
            PasteCommand = new DelegateCommand(Paste);
            SelectAllCommand = new DelegateCommand(SelectAll);
            UndoCommand = new DelegateCommand(Undo);
            RedoCommand = new DelegateCommand(Redo);
            ShowDevToolsCommand = new DelegateCommand(ShowDevTools);
            CloseDevToolsCommand = new DelegateCommand(CloseDevTools);

            // The input method's composition goes to the browser that holds the keyboard focus.
            tfUIElementSink = new TfUIElementSink(this);
            tfUIElementSink.TfDelegateEvent += info => info.Flag |= IsKeyboardFocusWithin;
        }

        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public ILoadHandler LoadHandler { get; set; }
        public IDialogHandler DialogHandler { get; set; }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsBrowserInitialized => (bool)GetValue(IsBrowserInitializedProperty);
        public string StartUrl { get; set; }
        public bool IsLoading { get; private set; }
        public bool CanGoBack { get; private set; }
        public bool CanGoForward { get; private set; }
        public string TooltipText { get; private set; }
        public double ZoomLevel { get; set; }
        public double ZoomLevelIncrement { get; set; } = 0.1;
        public bool IsDisposed { get; private set; }
        public bool IsPopup { get; private set; }

        public ICommand BackCommand { get; }
        public ICommand ForwardCommand { get; }
        public ICommand ReloadCommand { get; }
        public ICommand PrintCommand { get; }
        public ICommand ZoomInCommand { get; }
        public ICommand ZoomOutCommand { get; }
        public ICommand ZoomResetCommand { get; }
        public ICommand ViewSourceCommand { get; }
        public ICommand CleanupCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand CutCommand { get; }
        public ICommand CopyCommand { get; }
        public ICommand PasteCommand { get; }
        public ICommand SelectAllCommand { get; }
        public ICommand UndoCommand { get; }
        public ICommand RedoCommand { get; }
        public ICommand ShowDevToolsCommand { get; }
        public ICommand CloseDevToolsCommand { get; }

        public event DependencyPropertyChangedEventHandler AddressChanged;
        public event DependencyPropertyChangedEventHandler TitleChanged;
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        public event EventHandler<CefRenderingEventArgs> Rendering;
        public event EventHandler<JsAlertEventArgs> JsAlert;
        public event EventHandler<JsConfirmEventArgs> JsConfirm;
        public event EventHandler<UserPrintPreviewEventArgs> UserPrintPreview;
        public event EventHandler<ResponseEventArgs> ResourceResponse;
        public event EventHandler<CefCertificateErrorEventArgs> CertificateError;
        public event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad;
        public event EventHandler<BeforeBrowserEventArgs> BeforeBrowserEvent;
        public event EventHandler<CefCertInfoEventArgs> CertificateSelected;
        public event EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution;

        public event EventHandler<TORREBEX.WPF.WebBrowser.CefSharp75.LoadErrorEventArgs> LoadError { add => loadHandler.AddLoadErrorHandler(value); remove => loadHandler.RemoveLoadErrorHandler(value); }
        public event EventHandler<BeforePopupEventArgs> BeforePopupEvent { add => lifeSpanHandler.BeforePopupEvent += value; remove => lifeSpanHandler.BeforePopupEvent -= value; }
        public event EventHandler<EventArgs> BeforeCloseEvent { add => lifeSpanHandler.BeforeCloseEvent += value; remove => lifeSpanHandler.BeforeCloseEvent -= value; }
        public event EventHandler<DownloadEventArgs> DownloadCompleted { add => _downloadHandler.DownloadCompleted += value; remove => _downloadHandler.DownloadCompleted -= value; }
        public event EventHandler<DownloadEventArgs> DownloadUpdated { add => _downloadHandler.DownloadUpdated += value; remove => _downloadHandler.DownloadUpdated -= value; }

        public void Load(string url) => Address = url;

        /// <summary>No engine renders the markup.</summary>
        public void LoadString(string html)
        {
        }

        public void Back()
        {
        }

        public void Forward()
        {
        }

        public void Reload()
        {
        }

        public void Stop() => IsLoading = false;

        public void Print()
        {
        }

        public void PrintToPdf(string path)
        {
        }

        public void ViewSource()
        {
        }

        public void Cleanup()
        {
        }

        public void Cut()
        {
        }

        public void Copy()
        {
        }

        public void Paste()
        {
        }

        public void SelectAll()
        {
        }

        public void Undo()
        {
        }

        public void Redo()
        {
        }

        public void ShowDevTools()
        {
        }

        public void CloseDevTools()
        {
        }

        public void ZoomIn() => ZoomLevel += ZoomLevelIncrement;

        public void ZoomOut() => ZoomLevel -= ZoomLevelIncrement;

        public void ZoomReset() => ZoomLevel = 0;

        public void SetAsPopup() => IsPopup = true;

        public void SetBackgroundColor(uint a, uint r, uint g, uint b) => Background = new SolidColorBrush(Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));

        public void RegisterJsObject(string name, object objectToBind, BindingOptions options = null) => javascriptObjectRepository.Register(name, objectToBind, false, options);

        public void RegisterAsyncJsObject(string name, object objectToBind, BindingOptions options = null) => javascriptObjectRepository.Register(name, objectToBind, true, options);

        /// <summary>No page runs the script.</summary>
        public void ExecuteJavaScriptAsync(string script)
        {
        }

        public void ExecuteJavaScriptMethodAsync(string method, string args)
        {
        }

        /// <summary>No page runs the script, so there is no result.</summary>
        public Task<object> EvaluateScriptAsync(string script) => Task.FromResult<object>(null);

        /// <summary>No page is loaded, so no frame has the focus.</summary>
        public IFrame GetFocusedFrame() => null;

        /// <summary>No engine's browser runs here, so there is no host.</summary>
        public IBrowserHost GetBrowserHost() => null;

        public string GetLastInputFilePath() => fileDialogHandler.GetSelectedPath();

        public List<CefCookie> GetCookies() => Cef.GetGlobalCookieManager()?.VisitUrlCookiesAsync(Address, true).Result.ToCefCookies() ?? new List<CefCookie>();

        public string GetCookieValue(string name) => GetCookies().FirstOrDefault(c => c.Name == name)?.Value;

        public bool SetCookie(CefCookie cookie) => Cef.GetGlobalCookieManager()?.SetCookie(Address, cookie.ToCookie()) ?? false;

        public bool DeleteCookie(string cookieName) => Cef.GetGlobalCookieManager()?.DeleteCookiesAsync(Address, cookieName).Result >= 0;

        public bool DeleteAllCookies() => Cef.GetGlobalCookieManager()?.DeleteCookiesAsync().Result >= 0;

        public void Dispose()
        {
            if (!IsDisposed)
                tfUIElementSink.Dispose();
            IsDisposed = true;
        }
    }
}
