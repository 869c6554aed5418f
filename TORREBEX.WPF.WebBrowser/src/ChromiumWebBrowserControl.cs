using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PluginLoading;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// The Chromium browser that ZaldeTroBrowser shows: it hosts the control of the browser plug-in
    /// that WebBrowserManager loads, and hands every call and event on to it.
    /// </summary>
    public class ChromiumWebBrowserControl : ContentControl, IWpfWebBrowser
    {
        private readonly IWpfWebBrowser browser;

        public ChromiumWebBrowserControl()
        {
            // The manager's first use loads the plug-in assembly that creates the control.
            if (WebBrowserManager.Manager != null)
                browser = PluginLoader.CreatePluginInstance() as IWpfWebBrowser;
            Content = browser;
        }

        public ICommand BackCommand => browser.BackCommand;
        public ICommand ForwardCommand => browser.ForwardCommand;
        public ICommand ReloadCommand => browser.ReloadCommand;
        public ICommand PrintCommand => browser.PrintCommand;
        public ICommand ZoomInCommand => browser.ZoomInCommand;
        public ICommand ZoomOutCommand => browser.ZoomOutCommand;
        public ICommand ZoomResetCommand => browser.ZoomResetCommand;
        public ICommand ViewSourceCommand => browser.ViewSourceCommand;
        public ICommand CleanupCommand => browser.CleanupCommand;
        public ICommand StopCommand => browser.StopCommand;
        public ICommand CutCommand => browser.CutCommand;
        public ICommand CopyCommand => browser.CopyCommand;
        public ICommand PasteCommand => browser.PasteCommand;
        public ICommand SelectAllCommand => browser.SelectAllCommand;
        public ICommand UndoCommand => browser.UndoCommand;
        public ICommand RedoCommand => browser.RedoCommand;
        public ICommand ShowDevToolsCommand => browser.ShowDevToolsCommand;
        public ICommand CloseDevToolsCommand => browser.CloseDevToolsCommand;

        public void Back() => browser.Back();
        public void Forward() => browser.Forward();
        public void Reload() => browser.Reload();
        public void Print() => browser.Print();
        public void ZoomIn() => browser.ZoomIn();
        public void ZoomOut() => browser.ZoomOut();
        public void ZoomReset() => browser.ZoomReset();
        public void ViewSource() => browser.ViewSource();
        public void Cleanup() => browser.Cleanup();
        public void Stop() => browser.Stop();
        public void Cut() => browser.Cut();
        public void Copy() => browser.Copy();
        public void Paste() => browser.Paste();
        public void SelectAll() => browser.SelectAll();
        public void Undo() => browser.Undo();
        public void Redo() => browser.Redo();
        public void ShowDevTools() => browser.ShowDevTools();
        public void CloseDevTools() => browser.CloseDevTools();

        public string GetLastInputFilePath() => browser.GetLastInputFilePath();
        public void Load(string url) => browser.Load(url);
        public void LoadString(string html) => browser.LoadString(html);
        public void ExecuteJavaScriptAsync(string script) => browser.ExecuteJavaScriptAsync(script);
        public void ExecuteJavaScriptMethodAsync(string method, string args) => browser.ExecuteJavaScriptMethodAsync(method, args);
        public bool DeleteCookie(string cookieName) => browser.DeleteCookie(cookieName);
        public bool DeleteAllCookies() => browser.DeleteAllCookies();
        public string GetCookieValue(string name) => browser.GetCookieValue(name);
        public List<CefCookie> GetCookies() => browser.GetCookies();
        public bool SetCookie(CefCookie cookie) => browser.SetCookie(cookie);
        public void PrintToPdf(string path) => browser.PrintToPdf(path);
        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true) => browser.RegisterJsObject(name, objectToBind, camelCaseJavascriptNames);
        public void RegisterAsyncJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true) => browser.RegisterAsyncJsObject(name, objectToBind, camelCaseJavascriptNames);
        public void ExecuteAsync(object javascriptCallback, params object[] parms) => browser.ExecuteAsync(javascriptCallback, parms);
        public Task<object> EvaluateScriptAsync(string script) => browser.EvaluateScriptAsync(script);
        public void SetCefAutoTestTitle() => browser.SetCefAutoTestTitle();
        public void SetFocus() => browser.SetFocus();
        public void ShowSearchControl(bool isCycle = false) => browser.ShowSearchControl(isCycle);
        public void SetBackgroundColor(uint a, uint r, uint g, uint b) => browser.SetBackgroundColor(a, r, g, b);
        public void Dispose() => browser.Dispose();

        public double ZoomLevel { get => browser.ZoomLevel; set => browser.ZoomLevel = value; }
        public double ZoomLevelIncrement { get => browser.ZoomLevelIncrement; set => browser.ZoomLevelIncrement = value; }
        public bool IgnoreServerErrorPage { get => browser.IgnoreServerErrorPage; set => browser.IgnoreServerErrorPage = value; }
        public string StartUrl { get => browser.StartUrl; set => browser.StartUrl = value; }
        public string Address { get => browser.Address; set => browser.Address = value; }
        public object RequestHandler { get => browser.RequestHandler; set => browser.RequestHandler = value; }
        public BitmapScalingMode BitmapScalingMode { get => browser.BitmapScalingMode; set => browser.BitmapScalingMode = value; }
        public string DefaultDownloadPath { get => browser.DefaultDownloadPath; set => browser.DefaultDownloadPath = value; }
        public bool IsAutoSetFocus { get => browser.IsAutoSetFocus; set => browser.IsAutoSetFocus = value; }
        public string Title => browser.Title;
        public bool IsBrowserInitialized => browser.IsBrowserInitialized;
        public bool IsLoading => browser.IsLoading;
        public string TooltipText => browser.TooltipText;
        public bool CanGoForward => browser.CanGoForward;
        public bool CanGoBack => browser.CanGoBack;

        public event EventHandler<JsAlertEventArgs> JsAlert { add => browser.JsAlert += value; remove => browser.JsAlert -= value; }
        public event EventHandler<JsConfirmEventArgs> JsConfirm { add => browser.JsConfirm += value; remove => browser.JsConfirm -= value; }
        public event EventHandler<UserPrintPreviewEventArgs> UserPrintPreview { add => browser.UserPrintPreview += value; remove => browser.UserPrintPreview -= value; }
        public event EventHandler<DownloadEventArgs> DownloadCompleted { add => browser.DownloadCompleted += value; remove => browser.DownloadCompleted -= value; }
        public event EventHandler<ResponseEventArgs> ResourceResponse { add => browser.ResourceResponse += value; remove => browser.ResourceResponse -= value; }
        public event EventHandler<DownloadEventArgs> DownloadUpdated { add => browser.DownloadUpdated += value; remove => browser.DownloadUpdated -= value; }
        public event EventHandler<CefCertificateErrorEventArgs> CertificateError { add => browser.CertificateError += value; remove => browser.CertificateError -= value; }
        public event EventHandler<CefConsoleMessageEventArgs> ConsoleMessage { add => browser.ConsoleMessage += value; remove => browser.ConsoleMessage -= value; }
        public event EventHandler<CefLoadEndEventArgs> FrameLoadEnd { add => browser.FrameLoadEnd += value; remove => browser.FrameLoadEnd -= value; }
        public event EventHandler<CefLoadStartEventArgs> FrameLoadStart { add => browser.FrameLoadStart += value; remove => browser.FrameLoadStart -= value; }
        public event EventHandler<CefLoadErrorEventArgs> LoadError { add => browser.LoadError += value; remove => browser.LoadError -= value; }
        public event EventHandler<CefLoadingStateChangedEventArgs> LoadingStateChanged { add => browser.LoadingStateChanged += value; remove => browser.LoadingStateChanged -= value; }
        public event EventHandler<CefStatusMessageEventArgs> StatusMessage { add => browser.StatusMessage += value; remove => browser.StatusMessage -= value; }
        public event DependencyPropertyChangedEventHandler AddressChanged { add => browser.AddressChanged += value; remove => browser.AddressChanged -= value; }
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged { add => browser.IsBrowserInitializedChanged += value; remove => browser.IsBrowserInitializedChanged -= value; }
        public event EventHandler<CefRenderingEventArgs> Rendering { add => browser.Rendering += value; remove => browser.Rendering -= value; }
        public event DependencyPropertyChangedEventHandler TitleChanged { add => browser.TitleChanged += value; remove => browser.TitleChanged -= value; }
        public event EventHandler<BeforePopupEventArgs> BeforePopupEvent { add => browser.BeforePopupEvent += value; remove => browser.BeforePopupEvent -= value; }
        public event EventHandler<EventArgs> BeforeCloseEvent { add => browser.BeforeCloseEvent += value; remove => browser.BeforeCloseEvent -= value; }
        public event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad { add => browser.BeforeResourceLoad += value; remove => browser.BeforeResourceLoad -= value; }
        public event EventHandler<BeforeBrowserEventArgs> BeforeBrowserEvent { add => browser.BeforeBrowserEvent += value; remove => browser.BeforeBrowserEvent -= value; }
        public event EventHandler<CefCertInfoEventArgs> CertificateSelected { add => browser.CertificateSelected += value; remove => browser.CertificateSelected -= value; }
        public event EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution { add => browser.BeforeProtocolExecution += value; remove => browser.BeforeProtocolExecution -= value; }
    }
}
