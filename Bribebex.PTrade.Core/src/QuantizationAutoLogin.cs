/*
 * Logs a user into remote quant, backtest or smart-invest hub servers, or into a local hub, and
 * keeps that session alive. StartUpAutoLogin and LocalLogin store the credentials and start a
 * one-shot timer that runs the login and retries it every 10 seconds while it fails. A server
 * login runs QuantizationLogin, then LoginServers, then TryLogin. TryLogin probes the TCP port,
 * fetches pre-login cookies (CheckServer), may query the Python version, and posts encrypted
 * credentials (Login). The session cookies and server address are then copied into the global
 * QuantizationContext, and a check timer sends a heartbeat about once a minute. When the heartbeat
 * fails, or ReLogin has set the relogin flag, the check timer runs the whole login again. The
 * smart-invest and backtest flags, fixed in the constructor, choose which cookie fields, server
 * field and message types each step uses.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Management;
using System.Security.Cryptography;
using System.Collections;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Bribebex.Core;
using System.Web.Security;
using System.Text.RegularExpressions;
using Bribebex.License;
using System.IO;
using System.Security.AccessControl;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using Request = Bribebex.Core.Request;
using Response = Bribebex.Core.Response;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// One instance serves one mode (quant, backtest or smart-invest, with local mode read from
    /// config). Its timer callbacks run on thread-pool threads and share the credential, cookie and
    /// status fields below.
    /// </summary>
    public class QuantizationAutoLogin
    {
        /// <summary>
        /// Resource paths that Request appends to a server address. PATH_LOGIN is also used as the
        /// log category when the login request throws.
        /// </summary>
        private const string PATH_CHECK_SERVER = "/checkserver";
        private const string PATH_LOGIN = "/hub/oauth_callback";
        private const string PATH_CHECK_STATUS = "/check_status?format=json";
        private const string PATH_QUERY_PYTHONVERSION = "/query_server/python_version_qry";
        //切换标识
        public const string VIP_SERVER_SWITCH_FLAG = "#";
        /// <summary>
        /// Timer due times in milliseconds. 10000 is the retry delay after a failed login and the
        /// delay before the first health check; 60000 is the gap between later checks. Every timer
        /// here is created or changed with a Timeout.Infinite period, so it fires once per Change
        /// call.
        /// </summary>
        public const int QT_LOGIN_CHECK_INTERVAL = 10000;
        public const int QT_SERVER_CHECK_INTERVAL = 60000;
        /// <summary>
        /// Heartbeat resource chosen once in the constructor and used by CheckRequest for both
        /// remote and local checks.
        /// </summary>
        private string pathCheckRequest ;
        private System.Threading.Timer autoTimer;
        private System.Threading.Timer checkServerTimer;
        /// <summary>
        /// Full server list, split by QuantServerInfo.IsVip on every QuantizationLogin call, so a
        /// list swapped in by UpdateServersInfo takes effect on the next login.
        /// </summary>
        private List<QuantServerInfo> servers;
        private string accountName;
        private string password;
        /// <summary>
        /// Set by ReLogin and cleared by the next server check, which then runs a full login even
        /// if the heartbeat succeeds.
        /// </summary>
        private bool relogin;
        private bool isBackTest;
        /// <summary>
        /// Shared by both check callbacks so that the "connection failed" and "reconnected" notices
        /// appear once per change of state, not on every check.
        /// </summary>
        private bool isDisConnected;
        /// <summary>
        /// Only CheckStatus reads or writes this; it remembers whether the previous status response
        /// contained "down".
        /// </summary>
        private bool serverStatus = true;
        /// <summary>
        /// Set by LoginServers to each address before it is tried, so after a successful login it
        /// holds the address that accepted it. Used by the heartbeat, the docker check and the
        /// published messages.
        /// </summary>
        public string Server;
        //ROUTE
        public string strRoute;
        //VIP用户设置
        private bool IsVip = false;
        /// <summary>
        /// Sent as python_version in the login request when non-empty; filled from the version
        /// query or from UpdatePythonVersion.
        /// </summary>
        private string PythonVersion = "";
        private string PythonVersionContent;
        /// <summary>
        /// Keeps the version query to once per login run; TryLogin clears it when a login fails so
        /// the next attempt queries again.
        /// </summary>
        private bool isVersionQueryed = false;
        /// <summary>
        /// Value of the jupyterhub-hub-login cookie taken from the last successful login response;
        /// only the quant (non-backtest, non-smart-invest) context receives it.
        /// </summary>
        private string UserToken = "";

        /// <summary>
        /// Session cookies from a successful login in quant, backtest or local mode.
        /// UpdateQuantServerId and each new login replace the whole container instead of editing
        /// it.
        /// </summary>
        public CookieContainer CookieContainer;
        /// <summary>
        /// Pre-login cookies from CheckServer, sent with the login and Python-version requests.
        /// CheckServer clears them and then fills this list or the smart-invest one.
        /// </summary>
        private List<Cookie> SvrCookies;
        /// <summary>
        /// When true, every step reads and writes the SmartInvest* fields and publishes
        /// smart-invest messages instead of the quant ones.
        /// </summary>
        private bool isSmartInvest;
        private string SmartInvestServer;
        private CookieContainer SmartInvestCookieContainer;
        private List<Cookie> SmartInvestSvrCookies;

        /// <summary>
        /// Timers used only by the local-hub login path started from LocalLogin.
        /// </summary>
        private System.Threading.Timer qtLocalLoginTimer;
        private System.Threading.Timer qtLocalServerCheckTimer;
        /// <summary>
        /// The heartbeat path and the global local-mode flag are fixed here. AutoTimerCallback and
        /// CheckRequest read that flag later to choose between the local hub and the remote
        /// servers.
        /// </summary>
        public QuantizationAutoLogin(List<QuantServerInfo> ser, bool isbt,bool isSmartInvest)
        {
            this.servers = ser;
            this.isBackTest = isbt;
            this.isSmartInvest = isSmartInvest;
            // Chooses the heartbeat resource from a setting; the same path is then used for every
            // check this instance makes.
            if (SettingService.Read<bool>("System/Quantization/IsUseQueryService"))
            {
                this.pathCheckRequest = "/heartbeat";
            }
            else
            {
                this.pathCheckRequest = "/services/trade/status/qry";
            }
            var global = (Global)IoC.Get<IGlobal>();
            // Writes the config value, false when the key is absent, into the shared global
            // context on every construction, so the most recently built instance decides the mode.
            global.QuantizationContext.IsLocalMode = ConfigHelper.Read<bool>("Default/Quantization", "IsQuantLocalService", false);
        }

        /// <summary>
        /// 更新服务器信息
        /// </summary>
        /// <param name="ser"></param>
        public void UpdateServersInfo(List<QuantServerInfo> ser)
        {
            this.servers = ser;
        }

        /// <summary>
        /// 更新python版本
        /// </summary>
        /// <param name="pythonVersion"></param>
        public void UpdatePythonVersion(string pythonVersion)
        {
            this.PythonVersion = pythonVersion;
        }

        /// <summary>
        /// 获取PythonVersion查询返回结果内容
        /// </summary>
        /// <returns></returns>
        public string GetPythonVersionContent()
        {
            return this.PythonVersionContent;
        }

        /// <summary>
        /// 是否查询python版本
        /// </summary>
        /// <returns></returns>
        public bool IsVersionQueryed()
        {
            return this.isVersionQueryed;
        }
        /// <summary>
        /// 开机自动登录
        /// </summary>
        public bool StartUpAutoLogin(string account, string pwd)
        {
            // With no servers configured, this publishes a failure in the message type of the
            // current mode and returns false without storing credentials or starting a timer.
            if (servers == null || servers.Count == 0)
            {
                if (isSmartInvest)
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestLoginMessage>>().Publish(new SmartInvestLoginMessage(false, "未配置智投服务器地址！"));
                }
                else
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Publish(new QuantizationLoginMessage(false, isBackTest, "未配置量化服务器地址！"));
                }
                return false;
            }
            // Credentials are kept in fields because timer callbacks receive no arguments, and
            // every retry and relogin reuses them.
            accountName = account;
            password = pwd;
            //开机启动的登录不出这个窗体了
            if (autoTimer == null)
            {
                // A due time of 0 runs AutoTimerCallback once on a pool thread right away; only a
                // failed attempt reschedules it. The timer is created once, so a later call just
                // replaces the stored credentials.
                autoTimer = new Timer(AutoTimerCallback, null, 0, Timeout.Infinite);
            }
            return true;
        }
        /// <summary>
        /// 本地登录入口
        /// </summary>
        /// <param name="account"></param>
        /// <param name="pwd"></param>
        public bool LocalLogin(string account, string pwd)
        {
            // The local path needs LocalHubServer from the global context; without it, this
            // publishes a failure and starts nothing.
            if (string.IsNullOrEmpty(((Global)IoC.Get<IGlobal>()).QuantizationContext.LocalHubServer))
            {
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantLocalLoginMessage>>().Publish(new QuantLocalLoginMessage(false, "本地量化登录地址为空！"));
                return false;
            }
            accountName = account;
            password = pwd;
            if (qtLocalLoginTimer == null)
            {
                // Runs QTLocalLoginTimerCallback at once. That callback retries every 10000 ms
                // while the login fails and starts the local check timer once it succeeds.
                qtLocalLoginTimer = new Timer(QTLocalLoginTimerCallback, null, 0, Timeout.Infinite);
            }
            return true;
        }
        /// <summary>
        /// 断线后重连
        /// </summary>
        public void ReLogin()
        {
            // Same empty-server guard as StartUpAutoLogin; the relogin flag is left untouched.
            if (servers == null || servers.Count == 0)
            {
                if (isSmartInvest)
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestLoginMessage>>().Publish(new SmartInvestLoginMessage(false, "未配置智投服务器地址！"));
                }
                else
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Publish(new QuantizationLoginMessage(false, isBackTest, "未配置量化服务器地址！"));
                }
                return;
            }
            // The flag is set first so the check callback sees it. Changing the timer to 1000 ms
            // pulls the next check forward. Before the first successful server login there is no
            // check timer, so the flag waits and forces a login on the first check.
            relogin = true;
            checkServerTimer?.Change(1000, Timeout.Infinite);
        }

        /// <summary>
        /// 根据终端参数iLoginType(1002)调整Cookie中QuantServerId,可以从前台用户信息中获取
        /// </summary>
        /// <param name="serverId"></param>
        public void UpdateQuantServerId(string serverId)
        {
            // Every cookie is copied into a new container, and any cookie named quant_server_id
            // gets the new value. A null or empty container gives an empty one, and without such a
            // cookie the others are copied unchanged.
            CookieContainer newCookieContainer = new CookieContainer();
            var cookies = GetAllCookies(CookieContainer);
            var global = (Global)IoC.Get<IGlobal>();
            for (int i = 0; i < cookies.Count; i++)
            {
                if (cookies[i].Name == "quant_server_id")
                {
                    cookies[i].Value = serverId;
                }
                newCookieContainer.Add(cookies[i]);
            }
            this.CookieContainer = newCookieContainer;
            // The global quant context is pointed at the new container, so later requests that
            // read it send the updated server id.
            global.QuantizationContext.CookieContainer = this.CookieContainer;
        }

        #region 私有方法

        /// <summary>
        /// The mode flag from the constructor decides which path runs. Both paths reschedule
        /// autoTimer after 10000 ms on failure, so attempts repeat until one succeeds.
        /// </summary>
        private void AutoTimerCallback(object state)
        {
            var global = (Global)IoC.Get<IGlobal>();
            if (global.QuantizationContext.IsLocalMode is true)
            {
                OnQTLocalLogin();
            }
            else
            {
                OnQTServerLogin();
            }
        }
        /// <summary>
        /// Health check for the remote servers, run 10000 ms after the first successful login and
        /// then 60000 ms after each check finishes.
        /// </summary>
        private void CheckServerTimerCallback(object state)
        {
            // The heartbeat is always sent because it is the left operand. A pending relogin
            // forces the full login even when the heartbeat returns 200.
            if (CheckRequest() == false || relogin)
            {
                if (relogin)
                {
                    LogHelper.LogError("研究页面返回403错误，将触发重新登录", isSmartInvest ? "智投" : "量化");
                    relogin = false;
                }
                // The full server selection runs again, with VIP routing, retries and fallback,
                // not just the last server.
                Reply reply = this.QuantizationLogin(accountName, password);
                if (!reply.HasError)
                {
                    // The context is updated in two steps, connection details first and then the
                    // logged-in flag. WaitForDockerStatus then blocks this timer thread until
                    // docker is ready when login_type is 1, so the relogin message is published
                    // only afterwards.
                    this.UpdateQuantizationContext(false);
                    LogHelper.LogInfo($"login_type={QuantizationStatic.ClientConfig.login_type}", "量化登录");
                    this.UpdateQuantizationContext(true);
                    WaitForDockerStatus().Wait();
                    if (isSmartInvest)
                    {
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestReLoginMessage>>().Publish(new SmartInvestReLoginMessage(true, SmartInvestServer));
                    }
                    else
                    {
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Publish(new QuantizationReLoginMessage(true, isBackTest, Server));
                    }
                    // A recovery notice appears only if an earlier failed check set
                    // isDisConnected.
                    if (isDisConnected)
                    {
                        isDisConnected = false;
                        Notification.Success(isSmartInvest?"智投服务已重新连接":"量化服务已重新连接");
                    }
                }
                else
                {
                    // The failure message and notice are sent only on the first failure. Later
                    // failures stay silent until a success clears isDisConnected.
                    if (!isDisConnected)
                    {
                        if (isSmartInvest)
                        {
                            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestReLoginMessage>>().Publish(new SmartInvestReLoginMessage(false, reply.ErrorInfo));
                        }
                        else
                        {
                            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Publish(new QuantizationReLoginMessage(false, isBackTest, reply.ErrorInfo));
                        }
                        isDisConnected = true;
                        Notification.Error(isSmartInvest ? "智投服务连接失败" : "量化服务连接失败");
                    }
                }
            }
            else
            {
                // Heartbeat is fine: if the previous check had failed, this announces the
                // recovery.
                if (isDisConnected)
                {
                    isDisConnected = false;

                    Notification.Success(isSmartInvest ? "智投服务已重新连接" : "量化服务已重新连接");
                }
            }
            // Rescheduled after every run, whatever the outcome, so checks keep going and never
            // stack from this path.
            this.checkServerTimer.Change(QT_SERVER_CHECK_INTERVAL, Timeout.Infinite);
        }
        private void ReadAccountRouteSet()
        {
            //客户在控制台设置的优先线路
            strRoute = null;
            // The second character of terminal config 1005 is the route flag. Strings shorter than
            // two characters leave strRoute null, which makes the account non-VIP.
            string strRouteSet = TradeHelper.GetTerminalConfigStr(1005).Trim();
            if (!string.IsNullOrEmpty(strRouteSet) && strRouteSet.Length >= 2)
            {
                // "*" keeps strRoute null, which counts as non-VIP; "#" selects the VIP switch
                // flag; other characters map to a number.
                var routeSetSub = strRouteSet.ToCharArray(1, 1);
                char flag = routeSetSub[0];
                if (flag.Equals('*'))
                {
                    //账户在研究不是VIP线路 无法切换 返回两个线路同时请求登录和查询
                    return;
                }
                else if (flag.Equals('#'))
                {
                    strRoute = VIP_SERVER_SWITCH_FLAG;
                }
                else//'0'-'9':number 'a'-'z':weight 'G'-'V':special
                {
                    // Worked examples: '7' (55) gives 55-48 = 7; 'c' (99) gives 99-87 = 12; 'G'
                    // (71) gives 71-29 = 42. Any character outside 0-9, a-z and A-Z leaves
                    // strRoute null.
                    int assic = Convert.ToInt32(flag);
                    if (assic >= 48 && assic <= 57)
                    {
                        assic = assic - 48;
                        strRoute = assic.ToString();
                    }
                    else if (assic >= 97 && assic <= 122)
                    {
                        assic = assic - 87;
                        strRoute = assic.ToString();
                    }
                    else if (assic >= 65 && assic <= 90)
                    {
                        assic = assic - 29;
                        strRoute = assic.ToString();
                    }
                }
            }
            //判断是否是VIP账号
            IsVip = !string.IsNullOrEmpty(strRoute);
            // IsVip is true exactly when a route was set above, either "#" or one of the mapped
            // numbers.
            LogHelper.LogInfo($"读取量化权限标识，Route={strRoute}，IsVip={IsVip}", "量化登录");
        }
        public Reply QuantizationLogin(string account, string pwd)
        {
            // Backtest logins skip the route read, so IsVip and strRoute keep their earlier
            // values: false and null unless an earlier call set them.
            if (!this.isBackTest)
            {
                //读取账户路由
                ReadAccountRouteSet();
            }
            //VIP用户和普通用户服务器列表
            IEnumerable<QuantServerInfo> vipServers = from i in servers where i.IsVip == true select i;
            // Both groups are recomputed from servers on each call. A server counts as VIP only
            // through its own IsVip flag, not the account route.
            IEnumerable<QuantServerInfo> commonServers = from i in servers where i.IsVip == false select i;
            Reply reply = new Reply();
            //VIP登录成功后 不需要再次检查ROUTE 
            //VIP账户 登录VIP地址失败后再次登录普通地址
            if (IsVip && vipServers != null && vipServers.Count() > 0)
            {
                // A VIP account with at least one VIP server tries those first. LoginServers walks
                // them in order and stops at the first success.
                reply = LoginServers(account, pwd, vipServers.ToList());
                LogHelper.LogInfo($"VIP账号登录VIP地址，HasError={reply.HasError}，ErrorNo={reply.ErrorNo}", "量化登录");
                // Only 502 or 503 from the VIP servers leads to up to three more VIP rounds, then
                // to the common servers. Example: 503, then 502, then success stops after the
                // second retry. Any other VIP error is returned with no fallback.
                if (reply.HasError && (reply.ErrorNo == 502 || reply.ErrorNo == 503))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        reply = LoginServers(account, pwd, vipServers.ToList());
                        LogHelper.LogInfo($"VIP账号登录VIP地址重试第{i + 1}次，HasError={reply.HasError}，ErrorNo={reply.ErrorNo}", "量化登录");
                        if(!(reply.HasError && (reply.ErrorNo == 502 || reply.ErrorNo == 503)))
                        {
                            LogHelper.LogInfo($"VIP账号登录VIP地址重试第{i + 1}次后结束", "量化登录");
                            break;
                        }
                    }
                    if (reply.HasError)
                    {
                        // Three retries did not produce a success, so the common list is tried;
                        // its result, success or not, becomes the reply.
                        reply = LoginServers(account, pwd, commonServers.ToList());
                        LogHelper.LogInfo($"VIP账号登录普通地址，HasError={reply.HasError}，ErrorNo={reply.ErrorNo}", "量化登录");
                    }
                }
            }
            else
            {
                // Non-VIP accounts, and VIP accounts when no VIP server is configured, use only
                // the common servers.
                reply = LoginServers(account, pwd, commonServers.ToList());
                LogHelper.LogInfo($"非VIP账号登录普通地址，HasError={reply.HasError}，ErrorNo={reply.ErrorNo}", "量化登录");
            }
            return reply;
        }
        /// <summary>
        /// The parameter shadows the servers field, so only the passed subset is tried. An empty
        /// subset gives an error reply without touching Server or SmartInvestServer.
        /// </summary>
        public Reply LoginServers(string account, string pwd, List<QuantServerInfo> servers)
        {
            var result = new Reply();
            if (servers == null || servers.Count == 0)
            {
                result.SetError(isSmartInvest?"无有效的智投地址":"无有效的量化地址");
                return result;
            }
            foreach (var server in servers)
            {
                if (isSmartInvest)
                {
                    // The address is recorded before the attempt because CheckRequest,
                    // WaitForDockerStatus and the published messages read it later. On total
                    // failure it holds the last address tried.
                    SmartInvestServer = server.ServerAddress;
                }
                else
                {
                    Server = server.ServerAddress;
                }
                // The loop returns the reply of the last attempt, which is either the first
                // success or the final server's error.
                result = TryLogin(account, pwd, server.ServerAddress);
                if (!result.HasError)
                {
                    break;
                }
            }
            return result;
        }
        
        public Reply TryLogin(string account, string pwd, string serverAdderss)
        {
            Reply reply = new Reply();
            // The TCP connect probe lets unreachable hosts fail fast with a generic connection
            // error before any HTTP request is made.
            bool isConn = CheckServerConnect(serverAdderss);
            if (!isConn)
            {
                reply.SetError(isSmartInvest ? "智投服务器连接失败" : "量化服务器连接失败");
                return reply;
            }
            // This must run before Login and the version query, because both build their requests
            // from the cookie list it stores.
            CheckServer(serverAdderss, account);
            if (!this.isVersionQueryed)
            {
                // Only queried once per login run; the query itself also checks a setting and may
                // do nothing.
                QuantizationQueryPythonVersion(account, serverAdderss);
            }

            reply = Login(account, pwd, serverAdderss);
            if (reply.HasError)
            {
                // Clearing the flag lets the next server, or the next retry round, query the
                // Python version again.
                isVersionQueryed = false;
                LogHelper.LogError(serverAdderss + "登录失败，" + reply.ErrorInfo, isSmartInvest ? "智投登录" : "量化登录");
            }
            return reply;
        }

        /// <summary>
        /// 量化查询PythonVersion
        /// </summary>
        public void QuantizationQueryPythonVersion(string account, string ser)
        {
            // The setting turns the query off entirely; when it is off, PythonVersion keeps
            // whatever UpdatePythonVersion last set.
            if (!SettingService.Read<bool>("System/Quantization/IsQueryPythonVerson"))
            {
                return;
            }
            if (this.isVersionQueryed)
            {
                return;
            }
            // The flag is set before the request, so an empty or failed answer is not retried
            // within the same login run.
            this.isVersionQueryed = true;
            this.PythonVersionContent = QueryPythonVersion(account, ser);
            if (!StringExtensions.IsEmpty(PythonVersionContent))
            {
                // The raw JSON is kept in PythonVersionContent for callers of
                // GetPythonVersionContent. The version is adopted and announced only when ErrorNo
                // is 0.
                QuantizationPythonVersion QPV = JsonConvert.DeserializeObject<QuantizationPythonVersion>(PythonVersionContent);
                if (QPV !=null && QPV.ErrorNo == 0)
                {
                    this.PythonVersion = QPV.PythonVersion;
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationPythonVersionMessage>>().Publish(new QuantizationPythonVersionMessage(this.PythonVersionContent));
                }

            }
        }
        /// <summary>
        /// 获取服务域名Cookie
        /// </summary>
        /// <param name="server"></param>
        /// <param name="account"></param>
        private void CheckServer(string server, string account)
        {
            // Both lists are cleared first, so a stale list from another server never goes out
            // with this server's requests.
            this.SvrCookies = null;
            this.SmartInvestSvrCookies = null;
            // On failure the current mode gets an empty list.
            List<Cookie> cookies = new List<Cookie>();
            try
            {
                Global global = (Global)IoC.Get<IGlobal>();
                // These two values become the shard and quant_server_id cookies, scoped to the
                // server's host.
                string shard = global.SecuUser.ParttionId.ToString();
                string quantServerId = global.SecuUser.QuantServerId;
                Regex regex = new Regex(@"(http|https)://(?<domain>[^(:|/]*)", RegexOptions.IgnoreCase);
                string domain = regex.Match(server).Groups["domain"].Value;
                Cookie shard1 = new Cookie { Domain = domain, Name = "shard", Value = shard };
                Cookie quantServerId1 = new Cookie { Domain = domain, Name = "quant_server_id", Value = quantServerId };
                // A VIP account with a numeric route builds its route, shard and server-id cookies
                // locally and never calls /checkserver. The "#" switch flag and non-VIP accounts
                // use the request below.
                if (IsVip && strRoute != VIP_SERVER_SWITCH_FLAG)
                {
                    Cookie route = new Cookie { Domain = domain, Name = "route", Value = strRoute };
                    cookies.Add(route);
                    cookies.Add(shard1);
                    cookies.Add(quantServerId1);
                }
                else
                {
                    // The server answers the GET with its own cookies. The whole response
                    // container replaces the list, so the locally built shard and server-id
                    // cookies only count if the response carries them.
                    Request request = new Request
                    {
                        Domain = server,
                        Resource = PATH_CHECK_SERVER,
                        Method = Method.GET
                    };
                    request.AddParameters("userid", account);
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(shard1);
                    request.CookieContainer.Add(quantServerId1);
                    cookies = this.GetAllCookies(request.GetResponse().CookieContainer);
                }
                
            }
            catch(Exception ex)
            {
               
                // Any exception is logged and the empty list still gets stored below, so later
                // requests go out without these cookies.
                LogHelper.LogError(server + ex.Message, "CheckServer");

            }

            if (this.isSmartInvest)
            {
                this.SmartInvestSvrCookies = cookies;
            }
            else
            {
                this.SvrCookies = cookies;
            }
            
        }
        /// <summary>
        /// 检查服务器端口是否已连接
        /// </summary>
        /// <param name="server"></param>
        private bool CheckServerConnect(string server)
        {
            // Exceptions from a malformed URI, a DNS lookup or the connect itself all end up as
            // false.
            try
            {
                // Uri.Port falls back to the scheme's default port when the address has none.
                Uri uri = new Uri(server);
                string host = uri.Host;
                int port = uri.Port;
                IPAddress address;
                if (!IPAddress.TryParse(host, out address))
                {
                    IPAddress[] addresses = Dns.GetHostAddresses(host);
                    // An IPv4 address is preferred; without one, the first address of any family
                    // is used.
                    address = addresses.FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? addresses[0];
                }
                IPEndPoint ipe = new IPEndPoint(address, port);
                TimeOutSocket sock = new TimeOutSocket();
                // The attempt is bounded by the 3000 timeout value passed to TimeOutSocket;
                // returning without an exception counts as reachable.
                sock.Connect(ipe, 3000);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 登录量化平台
        /// </summary>
        /// <param name="account"></param>
        /// <param name="pwd"></param>
        /// <param name="server"></param>
        /// <param name="isLocalLogin"></param>
        /// <returns></returns>
        private Reply Login(string account, string pwd, string server, bool isLocalLogin = false)
        {
            // Used both for remote servers and, with isLocalLogin true, for the local hub. On
            // success the new session cookies replace the mode's container, and nothing is kept on
            // failure.
            Reply reply = new Reply();
            try
            {
                var sationValue = GetLoginStation();
                Request request = CreateLoginRequest(account, pwd, server, sationValue, isLocalLogin);
                Response response = request.GetResponse();
                var httpResult = (int)response.Status;
                // The HTTP status goes to SetError together with the text; QuantizationLogin's
                // retry looks for 502 and 503 in ErrorNo.
                if (httpResult >= 400)
                {
                   
                    reply.SetError(httpResult, "登录请求处理失败，服务器返回状态码： " + httpResult);
                }
                else
                {
                    // A 2xx or 3xx status is not enough: a nonzero ReturnCode in the JSON body is
                    // also a failure, with the server's own error text.
                    QuantizationLoginInfo loginInfo = JsonConvert.DeserializeObject<QuantizationLoginInfo>(response.Content);
                    if (loginInfo.ReturnCode != 0)
                    {
                        reply.SetError(loginInfo.ReturnCode, loginInfo.ErrorInfo);
                    }
                    else
                    {
                        // The token is read from the raw Set-Cookie header, apart from the cookie
                        // container below.
                        UserToken = GetLoginUserToken(response.ResponseHeader);
                        var cookieContainer = new CookieContainer();
                        var container = this.GetAllCookies(response.CookieContainer);
                        // Each cookie's Path is forced to "/" so it goes with every resource on
                        // the server, such as the heartbeat and docker checks, not just the login
                        // path.
                        for (int i = 0; i < container.Count; i++)
                        {
                            container[i].Path = "/";
                            cookieContainer.Add(container[i]);
                        }
                        if (isSmartInvest)
                        {
                            SmartInvestCookieContainer = cookieContainer;
                        }
                        else
                        {
                            CookieContainer = cookieContainer;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(server + ex.Message, PATH_LOGIN);
                reply.SetError(ex.Message);
            }
            return reply;
        }
        private string GetLoginStation()
        {
            // One specific console format value switches to StationHelper; any other value,
            // including a missing one, builds the default pipe-separated string.
            string opStationFormat = SettingService.Read<string>("System/OpStationFormat/Securities"); //控制台设置的OpStationFormat格式
            string stationValue = null;
            if (opStationFormat == "ixvirel")//定制格式
            {
                stationValue = StationHelper.GetOpStation("", UserType.Credit, null, null);
            }
            else
            {
                // Eleven fields joined by '|' in the order request IP, local IP, MAC, disk serial,
                // host name, CPU serial, partition info, volume serial, app version, OS version
                // and client port. Each is cut by LengthLimit to its configured maximum.
                stationValue = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}",
               StationLengthLimitHelper.LengthLimit(AppEnvironment.GetRealIP(), StationLengthLimitHelper.GetIPFieldMaxLength(AppEnvironment.GetRealIP())), //ReqLocalIP
               StationLengthLimitHelper.LengthLimit(AppEnvironment.GetLocalIP(), StationLengthLimitHelper.GetIPFieldMaxLength(AppEnvironment.GetLocalIP())), //LocalIP
               StationLengthLimitHelper.LengthLimit(GetQtLoginMac(), StationLengthLimitHelper.GetFieldMaxLength("Mac")), //MAC
               StationLengthLimitHelper.LengthLimit(AppEnvironment.DiskSerialNumber, StationLengthLimitHelper.GetFieldMaxLength("Disk")), //磁盘
               StationLengthLimitHelper.LengthLimit(AppEnvironment.HostName, StationLengthLimitHelper.GetFieldMaxLength("HostName")), //主机名
               StationLengthLimitHelper.LengthLimit(AppEnvironment.CPUSerialNumber, StationLengthLimitHelper.GetFieldMaxLength("CPU")), //CPU
               StationLengthLimitHelper.LengthLimit(AppEnvironment.DiskPartitionInfo, StationLengthLimitHelper.GetFieldMaxLength("DiskPartitionInfo")), //磁盘分区信息 
               StationLengthLimitHelper.LengthLimit(AppEnvironment.DiskVolumeSerialNumber, StationLengthLimitHelper.GetFieldMaxLength("DiskVolumeSerialNumber")), //C盘卷标号
               StationLengthLimitHelper.LengthLimit(AppEnvironment.AppVersion, StationLengthLimitHelper.GetFieldMaxLength("Version")), //App版本号
               StationLengthLimitHelper.LengthLimit(AppEnvironment.OSVersion, StationLengthLimitHelper.GetFieldMaxLength("OSVersion")), //OS版本号
               StationLengthLimitHelper.LengthLimit(AppEnvironment.GetRealPort().ToString(), StationLengthLimitHelper.GetFieldMaxLength("RealPort"))); //客户端端口号        
            }
            return stationValue;
        }
        
        /// <summary>
        /// 创建登录请求
        /// </summary>
        /// <param name="account"></param>
        /// <param name="pwd"></param>
        /// <param name="server"></param>
        /// <param name="station"></param>
        /// <returns></returns>
        private Request CreateLoginRequest(string account, string pwd, string server, string station, bool isLocalLogin)
        {
            // Expects the current mode's cookie list from CheckServer. The username, password and
            // AGW fields use the same encryption setting as encrypt_type, so the server knows
            // which method to reverse.
            Request request = new Request
            {
                Domain = server,
                Resource = PATH_LOGIN,
                Method = Method.POST
            };
            request.CookieContainer = new CookieContainer();
            // The cookies from CheckServer, such as route, shard and quant_server_id, go with the
            // login request.
            var cookies = isSmartInvest ? SmartInvestSvrCookies : SvrCookies;
            for (int i = 0; i < cookies.Count; i++)
            {
                request.CookieContainer.Add(cookies[i]);
            }
            request.AddParameters("op_station_info", station);
            request.AddParameters("account_type", "PTRADE_INTERFACE");
            bool IsEnableSM34Encrypt = SettingService.Read<bool>("System/Quantization/IsEnableSM34Encrypt");
            // "2" announces SM34 and "1" the MD5/AES scheme; GetEncryptLoginPrameters reads the
            // same setting, so the flag and the encoding agree.
            request.AddParameters("encrypt_type", IsEnableSM34Encrypt?"2":"1");
            var global = (Global)IoC.Get<IGlobal>();
            if (global != null && global.IsQuantizationOfflineMode)
            {
                // login_type is sent only in offline mode. WaitForDockerStatus later reads
                // ClientConfig.login_type to decide whether to wait.
                request.AddParameters("login_type", "1");
            }
            request.AddParameters("username", GetEncryptLoginPrameters(account));
            request.AddParameters("password", GetEncryptLoginPrameters(pwd));
            // The stored AGW password is first decrypted with LicenseHelper and then encrypted
            // again with the login scheme for sending.
            var cfg = global.UserConfig.GetItem("AGWAccountConfig");
            if (cfg != null)
            {
                request.AddParameters("agw_account", GetEncryptLoginPrameters(cfg.GetAttribute("account")));
                request.AddParameters("agw_password", GetEncryptLoginPrameters(LicenseHelper.Decrypt(cfg.GetAttribute("password"))));
            }

            if (!StringExtensions.IsEmpty(this.PythonVersion))
            {
                request.AddParameters("python_version", this.PythonVersion);
            }

            // In local mode the request also carries win_mode=1 and the configured local request
            // port.
            if (global.QuantizationContext.IsLocalMode is true)
            {
                //向附加信息 添加win_mode等于1的信息数据
                request.AddParameters("win_mode", "1");
                request.AddParameters("hqserver_port", SettingService.Read<string>("System/Quantization/InterfaceService/LocalRequestModePort"));
            }

            string OpEntrustWay = SettingService.Read<string>("System/Quantization/QTLoginOpEntrustWay");
            string NodeType = global.SecuUser.NodeType.ToString();
            // The helper returns '\0' when no entrust way applies to this node type, and then the
            // parameter is left out.
            char ntype = TradeHelper.GetUserDefinedOpEntrustWay(OpEntrustWay, NodeType);
            if (ntype != '\0')
            {
                request.AddParameters("op_entrust_way", ntype.ToString());
            }
            if (isLocalLogin)//向研究传递本地登录相关配置
            {
                // The local-hub login also sends the T2 server, proxy and license file path. These
                // are always SM34-encrypted, whatever the encryption setting says.
                request.AddParameters("servers", SM34Encrypt(UcfContext.T2.ServerAddress));
                request.AddParameters("proxy_ip", SM34Encrypt(global.QuantizationContext.T2ProxyIp));
                request.AddParameters("proxy_port", SM34Encrypt(global.QuantizationContext.T2ProxyPort.ToString()));

                var currentGrp = SettingService.ReadCurrentTradeGroup();
                string license_file = currentGrp.GetAttribute("license_file");
                request.AddParameters("license_file", SM34Encrypt(Path.GetFullPath(license_file)));
                request.AddParameters("xc_flag", UfxCallback.IsXCMode ? "1" : "0");//表示信创模式
            }
            return request;
        }
        /// <summary>
        /// 检查研究请求
        /// </summary>
        /// <returns></returns>
        private bool CheckRequest()
        {
            // Sends a heartbeat with the current session cookies. Any status other than 200,
            // including redirects, counts as a lost session and leads to a relogin.
            string ser;
            CookieContainer cookString;
            if (isSmartInvest)
            {
                ser = SmartInvestServer;
            }
            else
            {
                var global = (Global)IoC.Get<IGlobal>();
                // In local mode the heartbeat goes to the local hub; otherwise it goes to the
                // server that last accepted a login.
                ser = global.QuantizationContext.IsLocalMode is true ? global.QuantizationContext.LocalHubServer : Server;
            }
            // The cookie container is used as is, so the heartbeat proves the session from the
            // last login is still valid.
            cookString = isSmartInvest ? SmartInvestCookieContainer : CookieContainer;
                Request request = new Request
                {
                    Domain = ser,
                    Resource = this.pathCheckRequest,
                    Method = Method.POST
                };
                request.AddParameters("user_id", accountName);
                request.AddParameters("type", "MA");
                request.CookieContainer = cookString;
                int httpResult = (int)request.GetResponse().Status;
                if (httpResult == 200)
                {
                    return true;
                }
                else
                {
                    LogHelper.LogError($"心跳检测返回{httpResult}错误，将触发重新登录", isSmartInvest ? "智投" : "量化");
                    return false;
                }
        }

        //检查服务器的状态，如果服务器处于维护中，则返回false
        private bool CheckStatus()
        {
            // Returns false only once, on the first non-"down" answer after a "down" one. Example:
            // "down" returns true and records it, the next normal answer returns false, and later
            // ones return true. A null body or an HTTP error returns true and leaves the state as
            // it was.
            string ser = isSmartInvest ? SmartInvestServer : Server;
            Request request = new Request
            {
                Domain = ser,
                Resource = PATH_CHECK_STATUS,
                Method = Method.GET
            };
            Response response = request.GetResponse();
            if ((int)response.Status < 400)
            {
                var content = response.Content;
                if (content == null)
                {
                    return true;
                }
                if (content.Contains("down"))
                {
                    this.serverStatus = false;
                }
                else
                {
                    if (this.serverStatus == false)
                    {
                        this.serverStatus = true;
                        return false;
                    }
                    this.serverStatus = true;
                }
            }

            return true;
        }
        /// <summary>
        /// Like the login request, it sends the CheckServer cookies. An HTTP status of 400 or more
        /// is logged and gives null, which the caller treats as empty.
        /// </summary>
        private string QueryPythonVersion(string account, string server)
        {
            Request request = new Request
            {
                Domain = server,
                Resource = PATH_QUERY_PYTHONVERSION,
                Method = Method.POST
            };
            request.AddParameters("user_id", account);
            request.CookieContainer = new CookieContainer();
            var cookies = isSmartInvest ? SmartInvestSvrCookies : SvrCookies;
            for (int i = 0; i < cookies.Count; i++)
            {
                request.CookieContainer.Add(cookies[i]);
            }
            Response response = request.GetResponse();
            var httpResult = (int)response.Status;
            if (httpResult >= 400)
            {
                LogHelper.LogInfo(httpResult + "错误，查询Python版本失败", isSmartInvest ? "智投交易" : "量化交易");
                return null;
            }
            return response.Content;
        }
        /// <summary> 
 		/// 加上密码字符串序列 生成MD5 小写密文 
 		/// </summary> 
 		/// <returns></returns> 
        private string Md5Salt()
        {
            // The first character's ASCII code mod 32 sets how many leading characters are
            // appended as salt. Example: 'A' (65) gives 1, so AuthCode plus its first character is
            // hashed; 'z' (122) gives 26, which needs an AuthCode of at least 26 characters.
            string pwd = SettingService.Read<string>("System/Quantization/AuthCode");
            var pwd2 = Encoding.ASCII.GetBytes(pwd.Substring(0, 1));
            int changeNum = pwd2[0];
            string pwd3 = pwd.Substring(0, changeNum % 32);
            //FormsAuthentication.HashPasswordForStoringInConfigFile 会自动增加一个盐进行加密 如果自己连接密码和 盐 加密则 密码就和服务器不匹配
            return FormsAuthentication.HashPasswordForStoringInConfigFile(pwd + pwd3, "MD5").ToLower();
        }
        //去mdsora取出密码的位置16字节拼成iv  
        private string GetAESIV(string szSrc)
        {
            // Builds the 16-character IV used with the Md5Salt key. Any input that is not 32
            // characters long gets a fixed 16-character fallback.
            string AesIV = "";
            if (szSrc.Length != 32)
            {
                AesIV = "abcdefghijklmnop";
            }
            else
            {
                // Keeps the characters at even indexes 0, 2, ..., 30 of the 32-character MD5 hex,
                // which gives 16 characters and a 16-byte IV.
                for (int i = 0; i < szSrc.Length; i++)
                {
                    if ((i % 2) == 0)
                    {
                        AesIV += szSrc[i];
                    }
                }
            }
            return AesIV;
        }
        /// <summary>
        /// AES 加密方法
        /// </summary>
        /// <param name="data">待加密的消息</param>
        /// <param name="key">密钥</param>
        /// <param name="vector">向量（初始化向量）指在密码块链（CBC）（这是一种强大的加密技术）中用于实现该技术所需的随机化的可选字节数组</param> 
        /// <returns></returns>
        private byte[] AESEncrypt(string data, string key, string vector)
        {
            // The plaintext is padded with spaces to at least 32 characters before encoding. The
            // 32-character hex key gives 32 UTF-8 bytes, so AES runs with a 256-bit key in CBC
            // mode.
            string badData = "";
            badData = data.PadRight(32, ' ');
            byte[] bKey = Encoding.UTF8.GetBytes(key);
            byte[] bText = Encoding.UTF8.GetBytes(badData);
            // RijndaelManaged defaults to a 128-bit block and PKCS7 padding. A 32-byte input
            // therefore gains a full padding block and encrypts to 48 bytes.
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            //向量
            rijndaelManaged.IV = Encoding.UTF8.GetBytes(vector);

            rijndaelManaged.Key = bKey;
            rijndaelManaged.Mode = CipherMode.CBC;
            ICryptoTransform transform = rijndaelManaged.CreateEncryptor();
            return transform.TransformFinalBlock(bText, 0, bText.Length);     // 加密
        }
        /// <summary>
        /// Turns bytes into lowercase hex with two digits each and no separators, for instance
        /// 0xAB, 0x01 becomes "ab01".
        /// </summary>
        private string ByteToString(byte[] inbytes)
        {
            string outStr = "";
            foreach (byte ssss in inbytes)
            {
                outStr = outStr + string.Format("{0:X2} ", ssss);
            }
            outStr = outStr.Replace(" ", "");
            return outStr.ToLower();
        }
        /// <summary>
        /// 获取全量Cookie
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        private List<Cookie> GetAllCookies(CookieContainer container)
        {
            // Gives every cookie in the container whatever its domain or path, where GetCookies
            // only answers for one Uri. A null container gives an empty list.
            List<Cookie> list = new List<Cookie>();
            if (container != null)
            {
                // Reads the container's non-public per-domain table by reflection; each value in
                // it holds a sorted list of cookie collections keyed by path.
                Hashtable table = (Hashtable)container.GetType().InvokeMember("m_domainTable", 
                    BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null,
                    container,
                    new object[] { });
                foreach (object pathList in table.Values)
                {
                    // Each path list is read through its non-public m_list field, and every cookie
                    // of every collection is added to the result.
                    SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember("m_list",
                    BindingFlags.NonPublic | BindingFlags.GetField
                    | BindingFlags.Instance, null, pathList, new object[] { });
                    foreach (CookieCollection colCookies in lstCookieCol.Values)
                        foreach (Cookie c in colCookies)
                            list.Add(c);
                }
            }
            return list;
        }

        
        /// <summary>
        /// 获取研究Cookie中SID值
        /// </summary>
        /// <param name="responseHeader">响应HTTP头信息：HttpWebResponse.Headers</param>
        /// <returns></returns>
        private string GetLoginUserToken(WebHeaderCollection responseHeader)
        {
            // Looks for the quoted value of the jupyterhub-hub-login cookie in the Set-Cookie
            // header. A null header, no match or an exception all give an empty string.
            string res = string.Empty;
            try
            {
                if (responseHeader != null) {
                    string cookieValue = responseHeader[HttpResponseHeader.SetCookie];
                    if (!string.IsNullOrEmpty(cookieValue))
                    {
                        string pattern = "jupyterhub-hub-login=\"([^\"]+)\"";
                        Match match = Regex.Match(cookieValue, pattern);

                        if (match.Success)
                        {
                            res = match.Groups[1].Value; // 提取jupyterhub-hub-login的value值
                        }
                    }
                }            
            }
            catch (Exception e)
            {
                LogHelper.LogException(e);
            }
            return res;
        }

        /// <summary>
        /// The MAC from the logged-in user wins, with colons removed unless the setting asks to
        /// keep them. Without it, AppEnvironment.GetMac is called with ':' when colons are wanted
        /// and ' ' otherwise.
        /// </summary>
        private string GetQtLoginMac()
        {
            bool isQtOpStationMacWithColon = SettingService.Read<bool>("System/Quantization/IsQtOpStationMACWithColon");
            string secuMac = ((Global)IoC.Get<IGlobal>()).SecuUser.ClientMAC;
            if (!string.IsNullOrEmpty(secuMac))
            {
                if (!isQtOpStationMacWithColon)
                {
                    return secuMac.Replace(":", "");
                }
                else
                {
                    return secuMac;
                }  
            }
            else
            {
                if (!isQtOpStationMacWithColon)
                {
                    return AppEnvironment.GetMac(' ');
                }
                else
                {
                    return AppEnvironment.GetMac(':');
                }
            }
        }

        /// <summary>
        /// Encodes one login field for the request body, either with SM34 or with AES under the
        /// MD5-salted key.
        /// </summary>
        private string GetEncryptLoginPrameters(string value)
        {
            if (SettingService.Read<bool>("System/Quantization/IsEnableSM34Encrypt"))
            {
                return SM34Encrypt(value);
            }
            // The key is the 32-character MD5 hex of the salted AuthCode, and the IV comes from
            // its even-indexed characters.
            string pwd = Md5Salt();
            string pwdIV = GetAESIV(pwd);
            byte[] encrypted = AESEncrypt(value, pwd, pwdIV);
            var str = ByteToString(encrypted);
            // Only the first 64 hex characters are sent, which is the first 32 cipher bytes.
            // Example: a 10-character account is padded to 32 bytes, encrypts to 48 bytes and 96
            // hex characters, and is cut to 64.
            return  str.Substring(0, 64);
        }

        /// <summary>
        /// Applies SM34Helper with a fixed key; used for every field when SM34 is switched on, and
        /// always for the local-hub fields.
        /// </summary>
        private string SM34Encrypt(string value)
        {
            string key = "<SM34_KEY>";
            return SM34Helper.Encrypt(value, key);
        }

        /// <summary>
        /// When login_type is 1, this polls CheckDocker with the mode's user, server and cookies
        /// every 3000 ms until it returns 1. Exceptions are logged and polling goes on, so there is
        /// no upper limit on the wait.
        /// </summary>
        private async Task WaitForDockerStatus()
        {
            if (QuantizationStatic.ClientConfig.login_type == 1)
            {
                while (true)
                {
                    try
                    {

                        // Server and cookies are read again on every poll, so they come from the
                        // last successful login.
                        int status = QuantizationStatic.GetApi().CheckDocker(QuantizationStatic.UserName, isSmartInvest ? this.SmartInvestServer : this.Server, isSmartInvest ? this.SmartInvestCookieContainer : this.CookieContainer);

                        LogHelper.LogInfo($"CheckDocker={status}", "量化登录");
                        if (status == 1)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogException(e);
                    }

                    await Task.Delay(3000);
                }

            }
        }
        /// <summary>
        /// 更新全局的量化上下文中登录信息
        /// </summary>
        /// <param name="isDockerComplete">登录下单后Docker是否已启动</param>
        private void UpdateQuantizationContext(bool isDockerComplete)
        {
            // Passing false publishes the server and cookies of the current mode, and passing true
            // then marks that mode as logged in. Callers pass false first, so the flag never comes
            // before the connection details.
            var global = (Global)IoC.Get<IGlobal>();
            if (!isDockerComplete)
            {
                // Backtest takes precedence over smart-invest. Both backtest and quant read
                // CookieContainer and Server, because both modes keep their session there.
                if (isBackTest)
                {
                    global.QuantizationContext.BTCookieContainer = this.CookieContainer;
                    global.QuantizationContext.BTServer = this.Server;
                }
                else if (isSmartInvest)
                {
                    global.QuantizationContext.SmartInvestCookieContainer = this.SmartInvestCookieContainer;
                    global.QuantizationContext.SmartInvestServer = this.SmartInvestServer;
                }
                else
                {
                    global.QuantizationContext.CookieContainer = this.CookieContainer;
                    global.QuantizationContext.Server = this.Server;
                    global.QuantizationContext.UserToken = UserToken;
                }
            }
            else
            {
                if (isBackTest)
                {
                    global.QuantizationContext.IsBTLogin = true;
                }
                else if (isSmartInvest)
                {
                    global.QuantizationContext.IsSmartInvestLogin = true;
                }else
                {
                    global.QuantizationContext.IsLogin = true;
                }
            }
        }
        /// <summary>
        /// 量化本地部署登录回调方法
        /// </summary>
        /// <param name="state"></param>
        private void QTLocalLoginTimerCallback(object state)
        {
            // In local-hub mode the login goes straight to LocalHubServer, skipping the port
            // probe, the cookie fetch and the VIP routing.
            var global = (Global)IoC.Get<IGlobal>();
            Reply reply = Login(accountName, password, global.QuantizationContext.LocalHubServer,true);
            if (!reply.HasError)
            {
                // Login wrote the new session into CookieContainer, unless this is a smart-invest
                // instance, and that container is published as the local one.
                global.QuantizationContext.LocalCookieContainer = this.CookieContainer;
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantLocalLoginMessage>>().Publish(new QuantLocalLoginMessage(true,""));
                if (qtLocalServerCheckTimer == null)
                {
                    // The local check timer is created once; its first check comes 10000 ms after
                    // this first success.
                    qtLocalServerCheckTimer = new Timer(QTLocalServerCheckTimerCallback, null, QT_LOGIN_CHECK_INTERVAL, Timeout.Infinite);
                }
            }
            else
            {
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantLocalLoginMessage>>().Publish(new QuantLocalLoginMessage(false, reply.ErrorInfo));
                // A failed local login is announced every time and retried 10000 ms later.
                qtLocalLoginTimer?.Change(QT_LOGIN_CHECK_INTERVAL, Timeout.Infinite);
            }
        }
        /// <summary>
        /// 量化本地部署服务器状态检查方法
        /// </summary>
        /// <param name="state"></param>
        private void QTLocalServerCheckTimerCallback(object state)
        {
            // Same logic as the server check but without a full QuantizationLogin: a failed
            // heartbeat only repeats the direct local-hub login.
            if (CheckRequest() == false)
            {
                var global = (Global)IoC.Get<IGlobal>();
                Reply reply = Login(accountName, password, global.QuantizationContext.LocalHubServer,true);
                if (!reply.HasError)
                {
                    global.QuantizationContext.LocalCookieContainer = this.CookieContainer;
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantLocalLoginMessage>>().Publish(new QuantLocalLoginMessage(true, ""));
                    if (isDisConnected)
                    {
                        isDisConnected = false;
                        Notification.Success("量化服务已重新连接");
                    }
                }
                else
                {
                    if (!isDisConnected)
                    {
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantLocalLoginMessage>>().Publish(new QuantLocalLoginMessage(false, reply.ErrorInfo));
                        isDisConnected = true;
                        Notification.Error("量化服务连接失败");
                    }
                }
            }
            else
            {
                if (isDisConnected)
                {
                    isDisConnected = false;
                    Notification.Success("量化服务已重新连接");
                }
            }
            // Rescheduled after every run, so local checks continue 60000 ms apart.
            this.qtLocalServerCheckTimer.Change(QT_SERVER_CHECK_INTERVAL, Timeout.Infinite);
        }
        /// <summary>
        /// 本地量化本地登录
        /// </summary>
        private void OnQTLocalLogin()
        {
            // Runs when the local-mode flag is set but this instance was started by
            // StartUpAutoLogin. It still logs in through QuantizationLogin, publishes the quant
            // login message, and neither waits for docker nor starts a check timer.
            Reply reply = this.QuantizationLogin(accountName, password);
            if (!reply.HasError)
            {
                this.UpdateQuantizationContext(false);
                LogHelper.LogInfo($"login_type={QuantizationStatic.ClientConfig.login_type}", "量化登录");
                this.UpdateQuantizationContext(true);
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Publish(new QuantizationLoginMessage(true, isBackTest, Server));
            }
            else
            {
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Publish(new QuantizationLoginMessage(false, isBackTest, reply.ErrorInfo));
                // On failure the startup timer retries 10000 ms later with the stored credentials.
                autoTimer?.Change(QT_LOGIN_CHECK_INTERVAL, Timeout.Infinite);
            }
        }
        /// <summary>
        /// 量化服务器登录
        /// </summary>
        private void OnQTServerLogin()
        {
            // Normal remote startup login: server selection, two-step context update, and a docker
            // wait on this timer thread before success is announced.
            Reply reply = this.QuantizationLogin(accountName, password);
            if (!reply.HasError)
            {
                this.UpdateQuantizationContext(false);
                LogHelper.LogInfo($"login_type={QuantizationStatic.ClientConfig.login_type}","量化登录");
                this.UpdateQuantizationContext(true);
                WaitForDockerStatus().Wait();
                if (isSmartInvest)
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestLoginMessage>>().Publish(new SmartInvestLoginMessage(true, SmartInvestServer));
                }
                else
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Publish(new QuantizationLoginMessage(true, isBackTest, Server));
                }
                if (checkServerTimer == null)
                {
                    // Health checks start 10000 ms after the first success. Later logins come from
                    // the check callback itself, and the existing timer is reused.
                    checkServerTimer = new Timer(CheckServerTimerCallback, null, QT_LOGIN_CHECK_INTERVAL, Timeout.Infinite);
                }
            }
            else
            {
                if (isSmartInvest)
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestLoginMessage>>().Publish(new SmartInvestLoginMessage(false, reply.ErrorInfo));
                }
                else
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Publish(new QuantizationLoginMessage(false, isBackTest, reply.ErrorInfo));
                }
                // A failed startup login is announced in the current mode's message type and
                // retried 10000 ms later, until one attempt succeeds.
                autoTimer?.Change(QT_LOGIN_CHECK_INTERVAL, Timeout.Infinite);
            }
        }
        #endregion
    }
}
