using CefSharp;
using CefSharp.Handler;
using TORREBEX.WPF.WebBrowser.CefSharp100.Extension;
using SslExtensions;
using System;
using System.Windows;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// Request Handler Example
    /// </summary>
    public class ExampleRequestHandler : RequestHandler
    {
        /// <summary>
        /// Versiones en cadena
        /// </summary>
        public static readonly string VersionNumberString = string.Format("Chromium: {0}, CEF: {1}, CefSharp: {2}", Cef.ChromiumVersion, Cef.CefVersion, Cef.CefSharpVersion);

        /// <summary>
        /// 当请求完成重定向检查前被调用,如果页面没有重定向则可能会被跳过
        /// </summary>
        public event EventHandler<BeforeBrowserEventArgs> BeforeBrowser;

        /// <summary>
        /// Called when a particular URL requests SSL client certificates, but is
        /// unable to obtain one from the OS security cache
        /// </summary>
        public event EventHandler<CefCertInfoEventArgs> CertificateSelected;

        /// <summary>
        /// 证书错误事件
        /// </summary>
        public event EventHandler<CefCertificateErrorEventArgs> CertificateError;

        /// <summary>
        /// 在加载资源之前触发,在这里你可以编辑请求头
        /// </summary>
        public event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad;

        /// <summary>
        /// Before the execution of external protocols
        /// </summary>
        public event EventHandler<BeforeProtocolExecutionEventArgs> BeforeProtocolExecution;

        /// <summary>
        /// 资源响应时触发
        /// </summary>
        public event EventHandler<ResponseEventArgs> ResoureResponse;

        /// <summary>
        /// 资源请求处理器
        /// </summary>
        private ExampleResourceRequestHandler resourceRequestHandler;

        /// <summary>
        /// 浏览器
        /// </summary>
        private readonly IWebBrowser browser;

        /// <summary>
        /// 初始化ExampleRequestHandler
        /// </summary>
        /// <param name="chromium">浏览器控件</param>
        internal ExampleRequestHandler(IWebBrowser chromium)
        {
            // The resource handler is created lazily on the first request that finds a
            // BeforeResourceLoad subscriber and is then reused for every later request.
            resourceRequestHandler = null;
            browser = chromium;
        }

        /// <summary>
        /// 拦截导航请求
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <param name="userGesture">是否用户触发</param>
        /// <param name="isRedirect">是否是重定向</param>
        /// <returns>返回true拦截请求</returns>
        protected override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            // When a BeforeBrowser subscriber exists, its Cancel flag decides the navigation and
            // the static-resource allow list below is skipped entirely.
            if (this.BeforeBrowser != null)
            {
                var req = new WebRequestWrapper(request);
                var args = new BeforeBrowserEventArgs(req, isRedirect);
                this.BeforeBrowser(this, args);

                return args.Cancel;
            }

            #region 默认处理
            //对静态资源请求的拦截
            if (!string.IsNullOrEmpty(WebBrowserManager.StaticDomains) && request.Url.StartsWith("https://static."))
            {
                int nIndex = request.Url.LastIndexOf("/");
                if (nIndex >= 0)
                {
                    string urlEnd = request.Url.Substring(nIndex + 1);
                    if (WebBrowserManager.StaticDomains.Contains(urlEnd))
                    {
                        return false;
                    }
                }
                // Returning true cancels the navigation, so a static URL whose last segment is not
                // in the list is blocked.
                return true;
            }
            return false;
            #endregion
        }

        /// <summary>
        /// 拦截打开新标签页请求
        /// https://github.com/cefsharp/CefSharp/issues/2093
        /// </summary>
        /// <param name="chromiumWebBrowser"></param>
        /// <param name="browser"></param>
        /// <param name="frame"></param>
        /// <param name="targetUrl"></param>
        /// <param name="targetDisposition"></param>
        /// <param name="userGesture"></param>
        /// <returns></returns>
        protected override bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            // Returning false leaves opening the URL in a new tab or window to CEF's default
            // handling.
            return false; //新窗口功能
        }

        /// <summary>
        /// 需要认证的信息
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="originUrl">源链接</param>
        /// <param name="isProxy">是否代理</param>
        /// <param name="host">主机</param>
        /// <param name="port">端口</param>
        /// <param name="realm">方法</param>
        /// <param name="scheme">方案</param>
        /// <param name="callback">回调</param>
        /// <returns></returns>
        protected override bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            // Proxy challenges are always answered with the configured proxy user and password,
            // and the request waits on the callback, so true must be returned.
            if (isProxy == true)
            {
                callback.Continue(ProxyConfig.User, ProxyConfig.PassWord);
                return true;
            }
            else
            {
                // Non-proxy challenges release the callback and return false, so CEF falls back to
                // its default handling, which cancels the request.
                callback.Dispose();
            }

            return false;//默认处理
        }

        /// <summary>
        /// 当请求需要一个客户端SSL的证书,callback.Select(cert);
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器</param>
        /// <param name="browser">浏览器</param>
        /// <param name="isProxy">isProxy</param>
        /// <param name="host">host</param>
        /// <param name="port">端口</param>
        /// <param name="certificates">证书列表</param>
        /// <param name="callback">回调</param>
        /// <returns>始终返回true</returns>
        protected override bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            // Invoke blocks this CEF thread until the UI thread has raised the event and called
            // Select, so the subscriber may safely show a WPF dialog. With no subscriber, Select
            // receives whatever Certificate the args hold by default.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var args = new CefCertInfoEventArgs(certificates);
                if (this.CertificateSelected != null)
                {
                    this.CertificateSelected(chromiumWebBrowser, args);
                }

                callback.Select(args.Certificate);
            });

            // True tells CEF the selection is made through the callback; false would make CEF pick
            // the first certificate itself.
            return true;//必须
        }

        /// <summary>
        /// 渲染进程终止时记录日志
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="status">状态</param>
        protected override void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
            // BeginInvoke queues the logging on the UI thread without blocking CEF, so Address is
            // read later and may already have changed.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                LogAsyncWriter.Default.Error($"链接地址：{chromiumWebBrowser.Address}，CefTerminationStatus：{status}");
                LogAsyncWriter.Default.RecordComputerInfo();
            }));
        }

        /// <summary>
        /// 当Quota请求在沙盒模式中不支持或没有callback.Continue(true)加入
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器</param>
        /// <param name="browser">浏览器</param>
        /// <param name="originUrl">源链接</param>
        /// <param name="newSize">新大小</param>
        /// <param name="callback">回调</param>
        /// <returns>是否拦截请求</returns>
        protected override bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            // Disposing the callback without calling Continue, then returning false, leaves the
            // quota request to CEF's default handling, which denies it.
            if (callback.IsDisposed == false)
            {
                using (callback)
                {
                }
            }

            return false;//默认处理
        }

        /// <summary>
        /// 证书错误事件
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="errorCode">错误码</param>
        /// <param name="requestUrl">请求链接</param>
        /// <param name="sslInfo">sslInfo</param>
        /// <param name="callback">回调</param>
        /// <returns></returns>
        protected override bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefSharp.CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    if (this.CertificateError != null)
                    {
                        // The event fires with the browser control replaced by this handler as
                        // sender, unlike the certificate-selection event.
                        var args = new CefCertificateErrorEventArgs((CefErrorCode)errorCode, requestUrl, sslInfo.ToCefSslInfo());
                        this.CertificateError(this, args);

                        // Only an explicit Continue from a subscriber accepts the bad certificate.
                        // With no subscriber, or when it declines, false makes CEF cancel the
                        // request.
                        if (args.Continue)
                        {
                            callback.Continue(true);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 在请求资源加载之前初始化设置,在这里你可以过滤请求
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <param name="isNavigation">为true请求为导航类型</param>
        /// <param name="isDownload">为true请求为下载类型</param>
        /// <param name="requestInitiator">请求发起人</param>
        /// <param name="disableDefaultHandling">禁用默认处理</param>
        /// <returns>如果不拦截请求返回null</returns>
        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // The handler captures the delegate values current at creation, so subscribers added
            // or removed later are not seen by it. Without a BeforeResourceLoad subscriber, null
            // means no resource, protocol or response hooks run at all.
            if (this.BeforeResourceLoad != null)
            {
                if (resourceRequestHandler == null)
                    resourceRequestHandler = new ExampleResourceRequestHandler(this.browser, this.BeforeResourceLoad, this.BeforeProtocolExecution, this.ResoureResponse);

                return resourceRequestHandler;
            }

            return null;
        }
    }
}
