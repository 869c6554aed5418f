/*
 * Hosts an embedded web page in a popup that is hidden rather than closed, and signs the user in
 * to that page through cookies. The constructor's browser-created handler wires browser events and
 * exposes an AIWebMenuActionCall object to page script, whose callbacks send menu records to
 * MenuOperationService and subscription links to the system shell. When the browser reports it is
 * initialized, the start URL is set, reachability is probed on a worker thread, and cookies built
 * from the current user are pushed into the browser. A one-minute timer recomputes the encrypted
 * login value after 1440 ticks or a date change, then rebuilds, deletes and re-sets the cookies in
 * that order.
 */
using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Bribebex.TradeApi;
using TORREBEX.WPF.WebBrowser;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as IPage under a string contract with NonShared policy, so each import gets its own
    /// instance, timer and cookie set.
    /// </summary>
    [Export("PTradeAIPopupViewModel", typeof(IPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PTradeAIPopupViewModel : Page
    {
        #region fields

        /// <summary>
        /// 判断是否可以登录定时器
        /// </summary>
        private Timer _aiTimer ;

        /// <summary>
        /// Encrypted login value sent as the QsmmEqsmm cookie; set by GetStrToSm3 in the
        /// constructor and refreshed by the timer.
        /// </summary>
        private string _sm3Value;

        /// <summary>
        /// 加密key
        /// </summary>
        private string key = "PTrade";
        
        /// <summary>
        /// Timer ticks since the last refresh; each tick is one minute, and it is reset to 0 when
        /// the value is recomputed.
        /// </summary>
        private int _minuteCount;
        /// <summary>
        /// Date the current login value was computed for; the timer compares it with today's date
        /// to refresh once the day changes.
        /// </summary>
        private DateTime _sm3Date;
        private Global _global;

        /// <summary>
        /// Null until the browser-created handler runs; most handlers check it before use.
        /// </summary>
        private IWpfWebBrowser browser;
        #endregion
        /// <summary>
        /// Reset only hides the window; no cookie, timer or browser state is cleared.
        /// </summary>
        public override void Reset()
        {
            HideWindow();
        }

        public PTradeAIPopupViewModel()
        {
            // SecuUser on this object supplies the fund account and partition id used in the login
            // value and cookies.
            _global = Bribebex.WPF.Core.IoC.Get<IGlobal>() as Global;

            //初始化按钮菜单事件对象
            var aiWebMenuAction = new AIWebMenuActionCall();
            // These lambdas route calls made by page script on the shared object to this
            // instance's handlers.
            aiWebMenuAction.HandleAIWebMenuAction += (data) => { this.HandleAIWebMenuAction(data); };
            aiWebMenuAction.HandleAISubscribeAction += (url) => { this.HandleSubscribeActionHandle(url); };

            // Runs once the browser control exists, since events and the script object can be
            // attached only to a created browser.
            this.AfterBrowserCreatedHandler = (browser) =>
            {
                this.browser = browser.Browser;
                this.browser.SetBackgroundColor(255, 10, 8, 25);

                // Exposes the object to page script as "operate", so script calls its
                // addAIWebMenuAction and subscribeAIAction methods.
                this.browser.RegisterJsObject("operate", aiWebMenuAction, true);

                this.browser.BeforePopupEvent += HandleBeforePopupEvent;

                this.browser.FrameLoadStart += HandleFrameLoadStart;

                this.browser.IsBrowserInitializedChanged += HandleBrowserInitializedChanged;
            };

            // System.Timers.Timer raises Elapsed on a thread pool thread, so the cookie refresh
            // runs off the UI thread.
            _aiTimer = new Timer();
            // 60000 ms is one minute per tick, which is what lets _minuteCount count minutes.
            _aiTimer.Interval = 60000;
            _aiTimer.Elapsed += _aiTimer_Elapsed;
            _aiTimer.Start();

            // Computed here so a value exists before the first cookie build at browser
            // initialization.
            _sm3Value = GetStrToSm3();
        }


        public ICommand RefreshCommand { get { return new DelegateCommand(Refresh); } }

        public ICommand TestCommand { get { return new DelegateCommand(Test); } }


        #region 按钮事件
        private void Refresh()
        {
            this.browser.Reload();
        }

        private void Test()
        {
            this.browser.ShowDevTools();
        }
        #endregion
        /// <summary>
        /// Refuses the close and hides the window instead, so the view model, its browser and its
        /// timer stay alive for the next show.
        /// </summary>
        public override bool CanClose()
        {
            this.IsVisible = false;
            HideWindow();
            return false;
        }

        #region 加密参数
        /// <summary>
        /// 获取终端接入设备标识（取配置1005的第二位字符）
        /// </summary>
        /// <returns></returns>
        string GetTerminalConfig()
        {
            // Maps the second character of terminal config 1005: '*' gives "", '#' gives "10",
            // '0'-'9' give 0-9, 'a'-'z' give 10-35 and 'A'-'Z' give 36-61; an empty or
            // one-character config, or any other character, leaves null.
            string result = null;
            string terminalTmp = TradeHelper.GetTerminalConfigStr(1005).Trim();
            if (!string.IsNullOrEmpty(terminalTmp))
            {
                if (terminalTmp.Length >= 2)
                {
                    char temp = terminalTmp.ToCharArray()[1];
                    if (temp.Equals('*'))
                    {
                        return "";
                    }
                    if (temp.Equals('#'))
                    {
                        result = "10";
                    }
                    else
                    {
                        //当Terminal为数字或大小写字母时，对应终端标识为0、1、2、...、9、a、b、...、z、A、B、...、Z，超过62个时为“*”，$字段为空时为“#”
                        int value = System.Convert.ToInt32(temp);
                        // Ranges are character codes: 48-57 digits, 97-122 lower case, 65-90 upper
                        // case. For example 'c' (99) - 87 = 12 and 'C' (67) - 29 = 38.
                        if (value >= 48 && value <= 57)
                        {
                            //数字
                            value = value - 48;
                            result = value.ToString();
                        }
                        else if (value >= 97 && value <= 122)
                        {
                            //小写字母
                            value = value - 87;
                            result = value.ToString();
                        }
                        else if (value >= 65 && value <= 90)
                        {
                            //大写字母
                            value = value - 29;
                            result = value.ToString();
                        }
                    }
                }

            }
            return result;
        }
        /// <summary>
        /// 设置浏览器Cookie信息
        /// </summary>
        void SetCookieInfo()
        {
            //AI地址,例如“http://203.0.113.10:60011/”提取 203.0.113.10
            Regex regex = new Regex(@"(?<=//)(?<host>((2(5[0-5]|[0-4]\d))|[0-1]?\d{1,2})(\.((2(5[0-5]|[0-4]\d))|[0-1]?\d{1,2})){3})(?=:)", RegexOptions.IgnoreCase);
            // Only a dotted IPv4 address directly followed by ':' matches, so the URL needs an
            // explicit port; a host name or a URL without a port gives no match and every cookie
            // gets an empty Domain.
            Match m = regex.Match(this.Url);

            // The collection is replaced on each call, so RemoveCookieInfo and
            // UpdateCookiesFromViewModel work on the latest four cookies.
            Cookies = new CookieCollection();
            //值字段
            string parttionId = _global.SecuUser.ParttionId.ToString();

            var domain = m.Groups["host"].Value;

            var cookie = new System.Net.Cookie(){ Domain=domain,Name= "QsmmEqsmm", Value = _sm3Value};
            Cookies.Add(cookie);

            cookie = new Cookie(){ Domain = domain,Name = "UEqsmmID", Value = _global.SecuUser.FundAccount };
            Cookies.Add(cookie);

            var cookieParttionId = new Cookie(){Domain = domain,Name = "PartitionId",Value = parttionId};
            Cookies.Add(cookieParttionId);

            var cookieTerminal = new Cookie(){ Domain = domain,Name = "Terminal",Value = GetTerminalConfig()};
            Cookies.Add(cookieTerminal);

            // The encrypted value is masked in the log, while the account, partition and terminal
            // are written as they are.
            LogHelper.LogInfo(string.Format("华融AI登录信息QsmmEqsmm:{0},UEqsmmID:{1},PartitionId:{2},Terminal:{3}", "******", _global.SecuUser.FundAccount,parttionId,cookieTerminal.Value));
        }
        /// <summary>
        /// 清除cookie
        /// </summary>
        void RemoveCookieInfo()
        {
            // Deletes browser cookies by name, taking the names from Cookies; after the timer
            // rebuilds the collection these are the same four names, so the browser's older copies
            // are removed.
            if (browser == null || string.IsNullOrEmpty(Url)) return;
            
                // Any failure while deleting is swallowed, so the timer tick still goes on to
                // UpdateCookiesFromViewModel.
                try
                {
                    foreach (Cookie item in Cookies)
                    {
                        browser.DeleteCookie(item.Name);
                    }
                }
                catch
                {
                }
        }

        /// <summary>
        /// 定时操作
        /// </summary>
        void _aiTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _minuteCount++;

            // Refreshes after 1440 ticks (24 × 60 one-minute ticks) or as soon as today's date
            // differs from _sm3Date, whichever comes first.
            if (_minuteCount >= 24 * 60 || System.DateTime.Now.Date != _sm3Date)
            {
                _minuteCount = 0;
                // Order matters: this updates the value and _sm3Date, SetCookieInfo builds cookies
                // carrying it, RemoveCookieInfo clears the old browser cookies with those names,
                // and UpdateCookiesFromViewModel writes the new ones.
                _sm3Value = GetStrToSm3();
                SetCookieInfo();
                RemoveCookieInfo();
                UpdateCookiesFromViewModel();
            }
        }
        /// <summary>
        ///  登录的15位加密串
        /// </summary>
        /// <returns></returns>
        string GetStrToSm3()
        {
            // Stores the date before encrypting so the plaintext and _sm3Date agree; the plaintext
            // is "<fund account>;<yyyyMMdd>;0001", for example account 123 gives
            // "123;yyyyMMdd;0001" with today's date.
            _sm3Date = System.DateTime.Now.Date;
            return SM34Helper.Encrypt(string.Format("{0};{1};0001", _global.SecuUser.FundAccount, _sm3Date.ToString("yyyyMMdd")), key);
        }
        #endregion

        #region 生命周期处理

        /// <summary>
        /// 浏览器创建之后的处理方法
        /// </summary>
        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            get { return GetValue(() => AfterBrowserCreatedHandler); }
            set { SetValue(() => AfterBrowserCreatedHandler, value); }
        }

        void HandleBeforePopupEvent(object sender, BeforePopupEventArgs e)
        {
            // Loads the popup's target URL in this same browser and marks the event handled,
            // rather than letting the popup proceed.
            if (browser != null)
            {
                browser.Load(e.TargetUrl);
                e.Handled = true;
            }
        }
        void HandleFrameLoadStart(object sender, CefLoadStartEventArgs e)
        {
            // Redirect, when set, maps a loading URL to another; a new load starts only when the
            // result differs, so a URL mapped to itself does not reload in a loop.
            if (this.Redirect != null)
            {
                string newUrl = this.Redirect(e.Url);
                if (newUrl != e.Url && browser != null)
                {
                    browser.Load(newUrl);
                }
            }
        }
        void HandleBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Url is copied so the background probe uses the value current at initialization.
                var checkUrl = this.Url;
                System.Threading.ThreadPool.QueueUserWorkItem(state =>
                {
                    // Uses a 6000 ms timeout; the result is only logged and does not stop the page
                    // from loading.
                    var httpState=CheckHttpStatus(checkUrl,6000);
                    if (httpState!="200")
                    {
                        LogHelper.LogInfo(string.Format("初始化时AI地址：{0} 连接异常,请检查AI地址是否可用.", httpState), "PTradeAIPopupViewModel");
                    }
                });

                if (browser != null)
                {
                    browser.StartUrl = this.Url;
                }
                SetCookieInfo();//先加载cookie
                UpdateCookiesFromViewModel();
            }
        }

        /// <summary>
        /// 访问对应的url地址是否正常
        /// </summary>
        /// <param name="url">访问地址</param>
        /// <param name="timeout">超时时间，单位ms</param>
        /// <returns></returns>
        private string CheckHttpStatus(string url, int timeout)
        {
            //控制tls协议版本
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The SecurityProtocol set just above is process-wide, so it also applies to every
            // later request in the application.
            HttpWebRequest request = null;
            try
            {
                request = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
                request.Timeout = timeout;
                // Returns the numeric status as text, e.g. HttpStatusCode.OK gives "200";
                // HttpWebRequest throws WebException on error statuses and timeouts, so those
                // cases return the exception message instead.
                return Convert.ToInt32((request.GetResponse() as HttpWebResponse).StatusCode).ToString();
            }
            catch(Exception err)
            {
                return err.Message;
            }
            finally
            {
                if (request != null) 
                {
                    // Runs on both the success and the failure path and releases the request.
                    request.Abort();
                    request = null;
                }
            }
        }

        /// <summary>
        /// 更新cookies相关的参数到浏览器
        /// </summary>
        private void UpdateCookiesFromViewModel()
        {
            // Does nothing until the browser exists and Cookies has entries; each
            // System.Net.Cookie is copied field by field into a CefCookie with no expiry.
            if (browser != null)
            {
                if (this.Cookies != null && this.Cookies.Count > 0)
                {
                    foreach (Cookie item in this.Cookies)
                    {
                        CefCookie cefCookie = new CefCookie()
                        {
                            Creation = item.TimeStamp,
                            Domain = item.Domain,
                            Expires = null,
                            HttpOnly = item.HttpOnly,
                            Name = item.Name,
                            Path = item.Path,
                            Secure = item.Secure,
                            Value = item.Value

                        };
                        browser.SetCookie(cefCookie);
                    }
                }
            }
        }

        /// <summary>
        /// 处理客户端操作
        /// </summary>
        /// <param name="data"></param>
        private void HandleAIWebMenuAction(string data)
        {
            try
            {
                if (string.IsNullOrEmpty(data))
                    return;

                // Expects exactly four ';'-separated fields with integers last: "a;b;3;7" calls
                // AddMenuOperation("a", "b", 3, 7); "a;b;3" is logged and ignored; "a;b;x;7" fails
                // int.Parse and is logged by the catch.
                string[] menuArr = data.Split(';');
                if (menuArr.Length != 4)
                {
                    LogHelper.LogInfo(string.Format("华融AI操作客户端时,解析客户端回传值:{0} 失败.", data));
                    return;
                }

                MenuOperationService.AddMenuOperation(menuArr[0], menuArr[1], int.Parse(menuArr[2]), int.Parse(menuArr[3]));

            }catch(Exception err){
                LogHelper.LogInfo(string.Format("华融AI操作客户端时,解析客户端回传值:{0} 失败.", err.Message));
            }
        }

        /// <summary>
        /// 订阅操作事件处理
        /// </summary>
        /// <param name="url"></param>
        private void HandleSubscribeActionHandle(string url)
        {
            // A null url throws inside the try and is swallowed by the empty catch, as are
            // failures to start the shell.
            try
            {
                //在浏览器中打开url
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                    url = "http://" + url;

                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    return;

                // UseShellExecute hands the URL to the shell, which opens it with the system's
                // default handler for web links.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = uri.AbsoluteUri,
                    UseShellExecute = true
                });
            }
            catch(Exception)
            {
            }
        }
        #endregion


        #region helper methods

        /// <summary>
        /// 隐藏当前视图
        /// </summary>
        public void HideWindow()
        {
            // Only a View that is a Window is hidden; any other view type is left as it is.
            Window window = this.View as Window;
            if (window != null)
            {
                window.Hide();
                return;
            }

        }
        #endregion
    }

    /// <summary>
    /// JS调用方法对象
    /// </summary>
    public class AIWebMenuActionCall
    {
        /// <summary>
        /// 菜单处理事件
        /// </summary>
        public Action<string> HandleAIWebMenuAction;
        /// <summary>
        /// 订阅处理事件
        /// </summary>
        public Action<string> HandleAISubscribeAction;

        /// <summary>
        /// 新增菜单操作
        /// </summary>
        /// <returns></returns>
        public void addAIWebMenuAction(string data)
        {
            // Page script calls land here; with no handler attached the call is ignored.
            if (HandleAIWebMenuAction != null)
            {
                HandleAIWebMenuAction(data);
            }
        }

        /// <summary>
        /// 订阅操作
        /// </summary>
        /// <returns></returns>
        public void subscribeAIAction(string url)
        {
            // The page passes the link as given; adding a scheme and opening it happen in the
            // attached handler.
            if (HandleAISubscribeAction != null)
            {
                HandleAISubscribeAction(url);
            }
        }
    }
}
