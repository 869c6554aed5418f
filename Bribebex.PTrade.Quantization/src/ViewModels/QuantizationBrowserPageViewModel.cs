/*
 * Hosts a web page in an embedded browser and keeps that browser signed in by copying the page's
 * cookies into it. Browser events are wired only when AfterBrowserCreatedHandler is invoked with
 * the created browser, so every handler below depends on that call. Reset, whether called directly
 * or on session expiry, re-sets cookies and then reloads Url.
 */
using System.ComponentModel.Composition;
using System.Web;
using Bribebex.PTrade.Core;
using TORREBEX.WPF.WebBrowser;
using System.Windows;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Net;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export(typeof(IPage))]
    [Export("QuantizationBrowserPageViewModel", typeof(IPage)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationBrowserPageViewModel : Page
    {
        /// <summary>
        /// Null until AfterBrowserCreated runs, which is why the overrides and handlers check it
        /// before use.
        /// </summary>
        private IWpfWebBrowser _browser;
        /// <summary>
        /// Exposed to page script as "clientSession", so script can call BrowserSessionExpired and
        /// cause a Reset through the SessionExpired handler.
        /// </summary>
        private ClientSessionManager _clientSessionManager;
        public System.Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            get { return GetValue(() => AfterBrowserCreatedHandler); }
            set { SetValue(() => AfterBrowserCreatedHandler, value); }
        }
        public QuantizationBrowserPageViewModel()
        {
            _clientSessionManager = new ClientSessionManager();
            _clientSessionManager.SessionExpired += this._clientSessionManager_SessionExpired;
            // Stored as a bindable value instead of being run here, because the browser does not
            // exist yet; it is called later with the created browser.
            this.AfterBrowserCreatedHandler = new System.Action<ZaldeTroBrowser>(this.AfterBrowserCreated);
        }
        void AfterBrowserCreated(ZaldeTroBrowser webBrowser)
        {
            _browser = webBrowser.Browser;
            _browser.RegisterJsObject("clientSession", _clientSessionManager, true);
            _browser.BeforePopupEvent += _browser_BeforePopupEvent;
            _browser.FrameLoadStart += _browser_FrameLoadStart;

            _browser.ResourceResponse += _browser_ResourceResponse;

            _browser.IsBrowserInitializedChanged += _browser_IsBrowserInitializedChanged;

            _browser.BeforeBrowserEvent += _browser_BeforeBrowserEvent;
        }

        void _browser_BeforeBrowserEvent(object sender, BeforeBrowserEventArgs e)
        {
            // Requests whose address contains this program page are cancelled before they are
            // made, after their event arguments are logged as JSON under "QSkip".
            if (e.WebRequest.Url.Contains("http://api.example/program.html"))
            {
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo(Newtonsoft.Json.JsonConvert.SerializeObject(e), "QSkip");
                e.Cancel = true;
            }
        }

        void _browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // For an https Url the page goes through Reset, which sets cookies and then loads
                // Url. Otherwise Url only becomes the start address, and cookies are set
                // afterwards.
                if (Url != null && Url.IndexOf("https://") != -1)
                {
                    this.Reset();
                    return;
                }
                if (_browser != null)
                    _browser.StartUrl = Url;
                SetAllCookieToBrowser();
            }
        }

        void _browser_ResourceResponse(object sender, ResponseEventArgs e)
        {
            // A 403 leads to a fresh login only for https pages; other statuses and non-https
            // pages are ignored.
            if (e.ResponseStatusCode == 403)
            {
                //重新登录
                if (Url != null &&  Url.IndexOf("https://") != -1)
                {
                    QuantizationLoginHelper.ReLogin();
                }
            }
        }

        void _browser_BeforePopupEvent(object sender, BeforePopupEventArgs e)
        {
            // Popups load in this same browser, and marking the event handled stops a separate
            // window from opening.
            _browser.Load(e.TargetUrl);
            e.Handled = true;
        }

        void _browser_FrameLoadStart(object sender, CefLoadStartEventArgs e)
        {
            if (this.Redirect != null)
            {
                string redirectRs = this.Redirect(e.Url);
                // Redirect maps a URL to its replacement; loading only when the result differs
                // keeps an unchanged URL from being loaded again.
                if (redirectRs != e.Url)
                {
                    _browser.Load(redirectRs);
                }
            }
        }
        void _clientSessionManager_SessionExpired(object sender, System.EventArgs e)
        {
            this.Reset();
            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo("Session(Cookie)失效", "Session");
        }
        public override bool IsReady()
        {
            try
            {
                if (_browser != null && _browser.Address != null)
                {
                    // Ready means the browser is at a local file or an https address; any
                    // exception while reading Address counts as not ready.
                    return _browser.Address.IndexOf("file:///") != -1 || _browser.Address.IndexOf("https://") != -1;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return false;
        }
        public override void Reset()
        {
            // Cookies are set inside TaskHelper.Run, and only then is the reload sent to the UI
            // thread, so the address loads after its cookies are in place.
            TaskHelper.Run(() =>
            {
                SetAllCookieToBrowser();
                Execute.OnUIThread(ReloadUrl);
            });
        }
        public override void Backspace()
        {
            if (_browser != null)
            {
                _browser.Back();
            }
        }
        public override void ShowSearchControl()
        {
            if (_browser != null)
            {
                _browser.ShowSearchControl(false);
            }
        }
        private void SetAllCookieToBrowser()
        {
            if (_browser != null && this.Cookies != null && this.Cookies.Count > 0)
            {
                try
                {
                    // Clearing first stops cookies from an earlier session from lingering; a
                    // failed delete is swallowed and copying goes on.
                    this._browser.DeleteAllCookies();
                }
                catch (System.Exception)
                {
                }
                foreach (Cookie cookie in this.Cookies)
                {
                    // Fields map one to one, except that the cookie's TimeStamp becomes its
                    // creation time.
                    CefCookie _cefcookie = new CefCookie()
                    {
                        Creation = cookie.TimeStamp,
                        Domain = cookie.Domain,
                        Expires = cookie.Expires,
                        HttpOnly = cookie.HttpOnly,
                        Name = cookie.Name,
                        Path = cookie.Path,
                        Secure = cookie.Secure,
                        Value = cookie.Value
                    };
                    this._browser.SetCookie(_cefcookie);
                }
            }
        }

        private void ReloadUrl()
        {
            if (this._browser != null)
            {
                this._browser.Address = this.Url;
                this._browser.Load(this._browser.Address);
            }
        }
    }

    /// <summary>
    /// Bridge object for page script: BrowserSessionExpired is the entry point script can call, and
    /// it raises SessionExpired with empty arguments.
    /// </summary>
    public class ClientSessionManager
    {
        public event System.EventHandler SessionExpired;
        public void BrowserSessionExpired()
        {
            this.OnSessionExpired();
        }
        protected virtual void OnSessionExpired()
        {
            if (this.SessionExpired != null)
            {
                this.SessionExpired(this, System.EventArgs.Empty);
            }
        }
    }
}
