// Plain stand-in for the program's windowless Chromium control (CefSharp 100): it keeps its address, title and
// state, holds the browser's handlers and hands on their events; no engine loads or draws a page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using CefSharp;
using CefSharpLoadEvents;
using Commands;
using TORREBEX.WPF.WebBrowser.CefSharp100.Rendering;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).AddressChanged?.Invoke(d, e)));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).TitleChanged?.Invoke(d, e)));

        public static readonly DependencyProperty IsBrowserInitializedProperty = DependencyProperty.Register("IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser),
            new PropertyMetadata(false, (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        private readonly LifeSpanHandler lifeSpanHandler = new LifeSpanHandler();
        private readonly JsDialogHandler jsDialogHandler;
        private readonly ExampleRequestHandler requestHandler;
        private readonly DialogHandler dialogHandler;
        private readonly MouseHWheelHandler mouseHWheelHandler;
        private readonly TfUIElementSink tfUIElementSink;
        private protected readonly BrowserLoadEventRelay loadEventRelay;

        internal readonly DownloadHandler _downloadHandler = new DownloadHandler();
        internal IRequestHandler newRequestHandler;
        internal BitmapScalingMode bitmapScalingMode;
        internal bool isAutoFocus;

        public ChromiumWebBrowser()
        {
            jsDialogHandler = new JsDialogHandler(this);
            requestHandler = new ExampleRequestHandler(this);
            dialogHandler = new DialogHandler(this);
            LifeSpanHandler = lifeSpanHandler;
            DownloadHandler = _downloadHandler;
            JsDialogHandler = jsDialogHandler;
            RequestHandler = requestHandler;
            DialogHandler = dialogHandler;
            DisplayHandler = new DisplayHandlers.DisplayHandler(this);
            LoadHandler = loadEventRelay = new BrowserLoadEventRelay(this, string.Empty);
            MenuHandler = new ContextMenuHandler();
            KeyboardHandler = new Win32KeyboardHandler();
            RenderHandler = new AllocHGlobalWritableBitmapRenderHandler(96, 96);

            BackCommand = new RelayCommand(Back, () => CanGoBack);
            ForwardCommand = new RelayCommand(Forward, () => CanGoForward);
            ReloadCommand = new RelayCommand(Reload);
            PrintCommand = new RelayCommand(Print);
            ZoomInCommand = new RelayCommand(ZoomIn);
            ZoomOutCommand = new RelayCommand(ZoomOut);
            ZoomResetCommand = new RelayCommand(ZoomReset);
            ViewSourceCommand = new RelayCommand(ViewSource);
            CleanupCommand = new RelayCommand(Cleanup);
            StopCommand = new RelayCommand(Stop);
            CutCommand = new RelayCommand(Cut);
            CopyCommand = new RelayCommand(Copy);
            PasteCommand = new RelayCommand(Paste);
            SelectAllCommand = new RelayCommand(SelectAll);
            UndoCommand = new RelayCommand(Undo);
            RedoCommand = new RelayCommand(Redo);
            ShowDevToolsCommand = new RelayCommand(ShowDevTools);
            CloseDevToolsCommand = new RelayCommand(CloseDevTools);

            // Horizontal wheel messages reach the control through its window's message hook.
            mouseHWheelHandler = new MouseHWheelHandler(this);
            PresentationSource.AddSourceChangedHandler(this, (s, e) =>
            {
                mouseHWheelHandler.UnSetup();
                if (e.NewSource is HwndSource source)
                    mouseHWheelHandler.Setup(source);
            });

            // The input method's composition goes to the browser that holds the keyboard focus.
            tfUIElementSink = new TfUIElementSink(this);
            tfUIElementSink.TfDelegateEvent += info => info.Flag |= IsKeyboardFocusWithin;
        }

        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public IDialogHandler DialogHandler { get; set; }
        public IDisplayHandler DisplayHandler { get; set; }
        public ILoadHandler LoadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IFocusHandler FocusHandler { get; set; }
        public IRenderHandler RenderHandler { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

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

        /// <summary>The engine's browser; none runs here.</summary>
        public IBrowser BrowserCore => null;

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
        public event EventHandler<CefSharp.LoadErrorEventArgs> LoadError;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        public event EventHandler<CefRenderingEventArgs> Rendering;

        public event EventHandler<BeforePopupEventArgs> BeforePopupEvent { add => lifeSpanHandler.BeforePopupEvent += value; remove => lifeSpanHandler.BeforePopupEvent -= value; }
        public event EventHandler<EventArgs> BeforeCloseEvent { add => lifeSpanHandler.BeforeCloseEvent += value; remove => lifeSpanHandler.BeforeCloseEvent -= value; }
        public event EventHandler<DownloadEventArgs> DownloadCompleted { add => _downloadHandler.DownloadCompleted += value; remove => _downloadHandler.DownloadCompleted -= value; }
        public event EventHandler<DownloadEventArgs> DownloadUpdated { add => _downloadHandler.DownloadUpdated += value; remove => _downloadHandler.DownloadUpdated -= value; }
        public event EventHandler<JsAlertEventArgs> JsAlert { add => jsDialogHandler.JsAlert += value; remove => jsDialogHandler.JsAlert -= value; }
        public event EventHandler<JsConfirmEventArgs> JsConfirm { add => jsDialogHandler.JsConfirm += value; remove => jsDialogHandler.JsConfirm -= value; }
        public event EventHandler<UserPrintPreviewEventArgs> UserPrintPreview { add => jsDialogHandler.UserPrintPreview += value; remove => jsDialogHandler.UserPrintPreview -= value; }
        public event EventHandler<BeforeBrowserEventArgs> BeforeBrowserEvent { add => requestHandler.BeforeBrowser += value; remove => requestHandler.BeforeBrowser -= value; }
        public event EventHandler<CefCertInfoEventArgs> CertificateSelected { add => requestHandler.CertificateSelected += value; remove => requestHandler.CertificateSelected -= value; }
        public event EventHandler<CefCertificateErrorEventArgs> CertificateError { add => requestHandler.CertificateError += value; remove => requestHandler.CertificateError -= value; }
        public event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad { add => requestHandler.BeforeResourceLoad += value; remove => requestHandler.BeforeResourceLoad -= value; }
        public event EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution { add => requestHandler.BeforeProtocolExecution += value; remove => requestHandler.BeforeProtocolExecution -= value; }
        public event EventHandler<ResponseEventArgs> ResourceResponse { add => requestHandler.ResoureResponse += value; remove => requestHandler.ResoureResponse -= value; }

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

        public IBrowserHost GetBrowserHost() => BrowserCore?.GetHost();

        public string GetLastInputFilePath() => dialogHandler.LastOpenFilePathForUpload;

        public List<CefCookie> GetCookies() => CookieHandler.GetCookiesByUrl(Address);

        public string GetCookieValue(string name) => GetCookies().FirstOrDefault(c => c.Name == name)?.Value;

        public bool SetCookie(CefCookie cookie) => CookieHandler.SetCookie(Address, cookie);

        public bool DeleteCookie(string cookieName) => CookieHandler.DeleteCookie(Address, cookieName);

        public bool DeleteAllCookies() => CookieHandler.DeleteCookie();

        /// <summary>No engine scrolls the page sideways.</summary>
        public void OnMouseHWheel(MouseHWheelEventArgs e)
        {
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            mouseHWheelHandler.Dispose();
            tfUIElementSink.Dispose();
            RenderHandler?.Dispose();
        }
    }
}
