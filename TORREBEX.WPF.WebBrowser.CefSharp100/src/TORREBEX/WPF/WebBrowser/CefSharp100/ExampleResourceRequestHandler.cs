using CefSharp;
using CefSharp.Handler;
using System;
using System.Windows;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// request 资源处理器
    /// </summary>
    public class ExampleResourceRequestHandler : ResourceRequestHandler
    {
        /// <summary>
        /// beforeResourceLoad事件
        /// </summary>
        private readonly EventHandler<BeforeResourceLoadEventArgs> _onBeforeResourceLoad;

        /// <summary>
        /// 执行外部协议前触发
        /// </summary>
        private readonly EventHandler<BeforeProtocolExecutionEventArgs> _onBeforeProtocolExecution;

        /// <summary>
        /// 对请求的响应时触发
        /// </summary>
        private readonly EventHandler<ResponseEventArgs> _onResourceResponse;

        /// <summary>
        /// 浏览器
        /// </summary>
        private readonly IWebBrowser browser;

        /// <summary>
        /// 初始化ResourceRequestHandler
        /// </summary>
        /// <param name="chromium">浏览器控件</param>
        /// <param name="beforeResourceLoad">在资源加载之前触发</param>
        /// <param name="beforeProtocolExecution">Before the execution of external protocols</param>
        /// <param name="resourceResponse">资源响应时触发</param>
        internal ExampleResourceRequestHandler(IWebBrowser chromium, EventHandler<BeforeResourceLoadEventArgs> beforeResourceLoad, EventHandler<BeforeProtocolExecutionEventArgs> beforeProtocolExecution, EventHandler<ResponseEventArgs> resourceResponse)
        {
            browser = chromium;
            _onBeforeResourceLoad = beforeResourceLoad;
            _onBeforeProtocolExecution = beforeProtocolExecution;
            _onResourceResponse = resourceResponse;
        }

        /// <summary>
        /// 请求加载前条用
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <param name="callback">回调</param>
        /// <returns>是否拦截请求或下一个处理器无法处理</returns>
        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            // The args are built from a copy of the headers. Subscribers change that copy, and the
            // changes are merged back below.
            var args = new BeforeResourceLoadEventArgs(request.Headers, request.Url, request.Method);

            if (_onBeforeResourceLoad != null)
            {
                _onBeforeResourceLoad.Invoke(chromiumWebBrowser, args);
            }

            var headers = request.Headers;

            // Keys in the args overwrite or add headers. Removing a key from args.Headers does not
            // remove it from the request, because the merge starts from the request's current
            // headers.
            foreach (string key in args.Headers.Keys)
            {
                headers[key] = args.Headers[key];
            }

            // The headers must be assigned back, since changes to the collection returned by
            // Headers do not reach the request.
            request.Headers = headers;

            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    // Continue(true) lets the request proceed. The request is never cancelled
                    // here, whatever a subscriber does.
                    callback.Continue(true);

                    return CefReturnValue.Continue;
                }
            }

            return CefReturnValue.Continue;
        }

        /// <summary>
        /// 处理器调用前重定向,重定向只会发生在OnBeforeResourceLoad返回CefReturnValue.Continue
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        /// <param name="newUrl">新链接</param>
        protected override void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        /// <summary>
        /// 执行外部协议(如mailto:或本地附件路径)
        /// 询问用户是否允许使用外部程序打开链接
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <returns>返回 TRUE if the scheme can be handled and 返回false to handle the known scheme using the default implementation</returns>
        protected override bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            //黑名单
            if (request.Url.StartsWith("javascript:") || request.Url.StartsWith("javascript "))
            {
                // Returning false leaves javascript URLs to the default handling, so they are
                // never passed to an external program.
                return false;
            }

            // The scheme is everything before the first colon. A URL with no colon has no scheme
            // and is left to the default handling.
            int pos = request.Url.IndexOf(':');
            if (pos == -1)
            {
                return false;
            }

            string protocol = request.Url.Substring(0, pos);
            // The return value is "" when the registry key or value is missing, so the prompt may
            // show an empty program name.
            string program = GetProtocolDmdFile(protocol);     // Can be empty/null

            // Invoke event handler to ask user about open the link url by external protocol
            bool userNoticeHandled = false;
            bool allow = false;

            if (_onBeforeProtocolExecution != null)
            {
                var eventArgs = new BeforeProtocolExecutionEventArgs()
                {
                    Url = request.Url,
                    Program = program,
                    Protocol = protocol
                };

                _onBeforeProtocolExecution(chromiumWebBrowser, eventArgs);
                userNoticeHandled = eventArgs.UserNoticeHandled;
                allow = eventArgs.Allow;
            }
            else
            {
            }

            // The built-in prompt is shown unless a subscriber set UserNoticeHandled, and it
            // overrides any Allow a subscriber set without that flag.
            if (!userNoticeHandled)
            {
                // Ask user about open the link url by external protocol
                MessageBoxResult result = MessageBoxResult.Cancel;
                Action task = () =>
                {
                     result = MessageBox.Show(Window.GetWindow(this.browser as DependencyObject),
                      string.Format("是否允许使用 \"{0}\" 打开链接 \"{1}\" ？", program.Replace(".dmd", ""), request.Url),
                      "提示",
                      MessageBoxButton.YesNo);
                };
                // Invoke blocks until the user answers, because the answer is needed for the
                // return value. The dialog is owned by the browser's window, which stays modal
                // meanwhile.
                Application.Current.Dispatcher.Invoke(task);


                allow = (result == MessageBoxResult.Yes);
            }

            if (allow == true)
            {
                // Loading is stopped in both branches. True lets the OS launch the external
                // program for the URL, and false suppresses it.
                browser.StopLoad();

                return true;
            }
            else
            {
                // Ignore OR cancel request
                browser.StopLoad();

                return false;
            }
        }

        /// <summary>
        /// 当收到一个响应时执行
        /// WARNING: 虽然这个方法允许你处理请求,但是不被推荐
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        /// <returns>能处理这个请求返回true,否则返回false</returns>
        protected override bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            var args = new ResponseEventArgs(response.StatusText, response.StatusCode, (CefErrorCode)response.ErrorCode);
            // This handler only reports the response. Returning false lets the request continue
            // unchanged, with no restart or redirect.
            _onResourceResponse?.Invoke(chromiumWebBrowser, args);

            return false;
        }

        /// <summary>
        /// 获取响应过滤器,如果你想修改响应文本,在这里返回过滤器
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        /// <returns>响应返回空</returns>
        protected override IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        /// <summary>
        /// 当请求完成后执行，无论成功，失败，中止
        /// </summary>
        /// <param name="chromiumWebBrowser">浏览器控件</param>
        /// <param name="browser">浏览器</param>
        /// <param name="frame">框架</param>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        /// <param name="status">请求status</param>
        /// <param name="receivedContentLength">此值为-1除非开启 HTTP EMIT</param>
        protected override void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        /// <summary>
        /// Protocol dmd file.
        /// 根据指定的协议名获取打开默认的程序命令
        /// 例如：
        /// mailto  =>  OutlookExpress.exe
        /// http  =>  iexplorer.exe
        /// </summary>
        /// <returns>The protocol dmd file.</returns>
        /// <param name="protocol">protocol name</param>
        private string GetProtocolDmdFile(string protocol)
        {
            string file = "";

            try
            {
                // The value is the command registered under
                // HKEY_CLASSES_ROOT\<protocol>\shell\open\command. Any failure, including a
                // missing key that makes key null, leaves "", so the caller never gets null.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(protocol + "\\shell\\open\\command"))
                {
                    file = key.GetValue("").ToString();
                }
            }
            catch { }

            return file;
        }
    }
}
