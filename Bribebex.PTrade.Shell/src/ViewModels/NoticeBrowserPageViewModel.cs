/*
 * Shows a notice or web page in an embedded CEF browser. The constructor sets
 * AfterBrowserCreatedHandler, which keeps the inner browser and subscribes to its popup,
 * frame-load and initialization events. When the browser reports that it is initialized, the page
 * URL's HTTP status may be checked on a worker thread, with an error box for any result other than
 * "200". The start URL and cookies are then applied. Popups open in the same browser, and every
 * frame load is passed through Redirect, loading the new URL whenever Redirect changes it.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using TORREBEX.WPF.WebBrowser;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    ///     交易指南公告面板
    /// </summary>
    [Export("NoticeBrowserPageViewModel", typeof(IPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NoticeBrowserPageViewModel : Page
    {
        /// <summary>
        /// Stays null until AfterBrowserCreated runs, which is why every handler checks it first.
        /// </summary>
        IWpfWebBrowser _browser;

        public NoticeBrowserPageViewModel()
        {
            AfterBrowserCreatedHandler = AfterBrowserCreated;
        }

        private void Browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the flag turns true, not when it turns false.
            if ((bool) e.NewValue)
            {
                // The status check runs only when Is64System returns true.
                if (Is64System())
                {
                    // The request runs on a worker thread for up to 6000 ms; the result is shown on this thread.
                    var url = Url;
                    Task.Run(() => GetStatusCode(url, 6000)).ContinueWith(t =>
                    {
                        // message is either the numeric code as text or an exception message. An
                        // HTTP 404 makes GetResponse throw a WebException, so the text shown is
                        // that exception's message rather than "404". A success code such as 204
                        // also differs from "200" and triggers the error box.
                        var message = t.Result;
                        if (message != "200")
                        {
                            MessageBox.Error(string.Format("访问 = {0}，请联系客服查看。", message), "提示");
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                if (_browser != null)
                {
                    _browser.StartUrl = Url;
                }
                // Cookies are copied into the browser after StartUrl has been set.
                SetCefCookie();
            }
        }

        /// <summary>   获取访问指定网页状态 </summary>
        /// <param name="httpURL">      HTTP e.g. www.baidu.com. </param>
        /// <param name="timeOutByMS">  Time out in Milliseconds. </param>
        /// <returns>   The status code. </returns>
        private string GetStatusCode(string httpURL, int timeOutByMS)
        {
            //访问指定网站，检测访问返回状态
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            //创建web请求对象
            HttpWebRequest request = null;
            // The SecurityProtocol assignment above changes a process-wide setting, not just this
            // request.
            try
            {
                request = (HttpWebRequest)WebRequest.CreateDefault(new Uri(httpURL));
                // Timeout is in milliseconds and bounds the GetResponse call below.
                request.Timeout = timeOutByMS;
                // The HttpStatusCode enum is converted to its number, e.g. OK → 200 → "200".
                var res = Convert.ToInt32(((HttpWebResponse)request.GetResponse()).StatusCode);
                return res.ToString();
            }
            catch (Exception ex)
            {
                // Every failure, including timeouts and HTTP error codes, returns the exception
                // text, which the caller shows to the user.
                return ex.Message;
            }
            finally
            {
                if (request != null)
                {
                    // Abort runs in finally, so it happens on both the success and the failure
                    // path.
                    request.Abort();
                    request = null;
                }
            }
        }

        #region AfterBrowserCreatedHandler

        /// <summary>   Gets or sets the action to execute after browse created. </summary>
        /// <value> The after browser created handler. </value>
        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            get { return GetValue(() => AfterBrowserCreatedHandler); }
            set { SetValue(() => AfterBrowserCreatedHandler, value); }
        }

        #endregion AfterBrowserCreatedHandler

        /// <summary>
        /// Redirect maps a URL to the one to show; a browser Load happens only when the mapped URL
        /// differs from e.Url.
        /// </summary>
        private void Browser_FrameLoadStart(object sender, CefLoadStartEventArgs e)
        {
            if (Redirect != null)
            {
                var currUrl = Redirect(e.Url);
                if (currUrl != e.Url && _browser != null)
                {
                    _browser.Load(currUrl);
                }
            }
        }

        /// <summary>   Browser before popup. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Before popup event information. </param>
        private void Browser_BeforePopup(object sender, BeforePopupEventArgs e)
        {
            // Marking the popup handled keeps it in this browser; when _browser is null the popup
            // is left unhandled.
            if (_browser != null)
            {
                _browser.Load(e.TargetUrl);
                e.Handled = true;
            }
        }

        /// <summary>   Sets cef cookie. </summary>
        private void SetCefCookie()
        {
            // Each System.Net cookie is copied field by field into a CefCookie, with Expires set
            // to null instead of the cookie's own expiry.
            if (_browser != null && Cookies != null && Cookies.Count > 0)
            {
                foreach (Cookie cookie in Cookies)
                {
                    var cefCookie = new CefCookie
                    {
                        Creation = cookie.TimeStamp,
                        Domain = cookie.Domain,
                        Expires = null,
                        HttpOnly = cookie.HttpOnly,
                        Name = cookie.Name,
                        Path = cookie.Path,
                        Secure = cookie.Secure,
                        Value = cookie.Value
                    };
                    _browser.SetCookie(cefCookie);
                }
            }
        }

        /// <summary>   是否64位的客户端系统 </summary>
        private bool Is64System()
        {
            //判断该配置项是否为true，未配置时默认为true
            var global = (Global)IoC.Get<IGlobal>();
            var key = "SystemIs64";
            // A missing SystemIs64 item counts as true, so the status check runs by default.
            return global.SystemConfig.HasItem(key) ? SettingService.Read<bool>(key) : true;
        }

        /// <summary>
        /// The browser-creation callback keeps the inner browser and subscribes to the three events
        /// that drive this page.
        /// </summary>
        private void AfterBrowserCreated(ZaldeTroBrowser browser)
        {
            _browser = browser.Browser;
            _browser.BeforePopupEvent += Browser_BeforePopup;
            _browser.FrameLoadStart += Browser_FrameLoadStart;
            _browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
        }
    }
}
