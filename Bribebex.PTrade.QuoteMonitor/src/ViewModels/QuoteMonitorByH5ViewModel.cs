/*
 * Connects to an H5 quote server through the H5 SDK and relays its data to a separate local
 * process over two NetMQ sockets. The response socket answers JSON requests: subscribe or
 * unsubscribe codes or markets, snapshots, and K-line queries. The publisher socket forwards each
 * pushed snapshot record. Session callbacks sort incoming messages into two blocking queues, each
 * drained by its own background task. The query-reply consumer refreshes the shared market
 * dictionary and resubscribes everything recorded in subscribedCodes and subscribedMarkets. A
 * licence check in the constructor, repeated after system initialisation, gates the startup work
 * in OnOpened and the cleanup in OnClosed. OnOpened must run before the connect command, because
 * it loads the server address, port and credentials that the connect command reads.
 */
using Alnonex.H5.SDK;
using Microsoft.Win32;
using NetMQ;
using NetMQ.Sockets;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Bribebex.License;

namespace Bribebex.PTrade.QuoteMonitor.ViewModels
{
    /// <summary>
    /// MEF exports this view model under a string contract as an IPlugin, and NonShared gives every
    /// import its own instance with its own sockets, queues and subscription sets.
    /// </summary>
    [Export("QuoteMonitorByH5ViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuoteMonitorByH5ViewModel : Plugin
    {
        /// <summary>
        /// Filled by QueryQuoteServerConf with the decrypted configuration value and read only when
        /// QuoteServerConnectHandle creates the adapter; it stays null if neither configuration
        /// source holds a key.
        /// </summary>
        public string appKey;//认证平台分配的appKey
        public string appSecret;//认证平台分配的appSecret

        /// <summary>
        /// These three paths are relative; QuoteServerConnectHandle prefixes them with the current
        /// directory before handing them to the adapter.
        /// </summary>
        public string h5DataPath;//本地数据路径
        public string h5LogPath;//本地日志路径
        public string h5SdkParamPath;//参数文件保存路径

        private IH5SdkAdapter h5SdkAdapter;//H5SDK适配器
        public ISession h5Session;//行情服务器会话
        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitOne and then closes again. OnStartEvent
        /// sets it on every start, including reconnects, but only the connect task ever waits on
        /// it.
        /// </summary>
        private AutoResetEvent loginAutoResetEvent;//等待quoteserver连接成功后进行之后的操作，在LoginReply函数中置位

        /// <summary>
        /// Replaced by a new socket each time RequestModeStartHandle runs. The instance created in
        /// the constructor exists so that CloseRequestMode, also called from OnClosed, always has a
        /// socket to close.
        /// </summary>
        private ResponseSocket requestModeSocket;//交易接口独立进程请求响应模式，发布行情字段对象
        /// <summary>
        /// Replaced in PublishModeStartOrStopHandle on every start, because ClosePublishMode
        /// disposes the previous instance.
        /// </summary>
        private PublisherSocket publishModeScoket;//交易接口独立进程推送响应模式，发布行情字段对象

        /// <summary>
        /// Filled by OnReceivedEvent on the SDK callback thread and drained by the single consumer
        /// that PrepareTask starts; it has no capacity bound.
        /// </summary>
        private BlockingCollection<IHsCommMessage> realTimeHsCommMessages;//缓存队列
        /// <summary>
        /// Holds query-reply messages from OnReceivedEvent, consumed by HandleMessageFromSubQueue,
        /// which releases each one after PostSupplyHandle has run.
        /// </summary>
        private BlockingCollection<IHsCommMessage> requestReplyComMessages;//缓存队列
        /// <summary>
        /// Keyed by quoteCode. The request loop writes it through SubScribeCodeHandle and the reply
        /// consumer reads it in PostSupplyHandle to resubscribe codes.
        /// </summary>
        private Dictionary<string, H5SdkQuoteCode> subscribedCodes;//存储已订阅代码集合
        /// <summary>
        /// Written by SubScribeMarketHandle and replayed by PostSupplyHandle, which resubscribes
        /// each market that appears in a reply's market set.
        /// </summary>
        private HashSet<string> subscribedMarkets;//存储已订阅市场集合
        /// <summary>
        /// Shared between ShowError and ErrorInfosDoubleClick, which change it only while holding
        /// logErrorInfoBuilderLockObj.
        /// </summary>
        private StringBuilder errorInfoBuilder;//记录错误信息
        private readonly object logErrorInfoBuilderLockObj = new object();

        /// <summary>
        /// Copied into DataHandleHelper.processId and written into every LogAndPrintInfo file line.
        /// </summary>
        private int mProcessId = 0;//进程Id

        /// <summary>
        /// Kept so that CheckLicenceAfterInit can compare its LicenceDate against the system
        /// initialisation date later.
        /// </summary>
        private LicenseInfo currentLicenceInfo;//当前授权码信息

        #region 属性

        /// <summary>
        /// 授权码认证是否通过
        /// </summary>
        public bool IsLicenceVaildPassed
        {
            // Like every property in this region, this value lives in the base class's
            // GetValue/SetValue store instead of a field. This flag decides whether OnOpened,
            // OnClosed and CheckLicenceAfterInit do any work.
            get { return GetValue(() => IsLicenceVaildPassed); }
            set { SetValue(() => IsLicenceVaildPassed, value); }
        }

        /// <summary>
        /// 授权认证不通过信息
        /// </summary>
        public string LicenceVaildUnPassedInfo
        {
            get { return GetValue(() => LicenceVaildUnPassedInfo); }
            set { SetValue(() => LicenceVaildUnPassedInfo, value); }
        }

        /// <summary>
        /// 授权码结束日期
        /// </summary>
        public string LicenceEndDate
        {
            get { return GetValue(() => LicenceEndDate); }
            set { SetValue(() => LicenceEndDate, value); }
        }

        /// <summary>
        /// 授权码保护期报警等级
        /// </summary>
        public LicenceWarnLevel LicenceWarnLevel
        {
            // Computed from the licence end date and the system initialisation date, first in the
            // constructor and again in CheckLicenceAfterInit.
            get { return GetValue(() => LicenceWarnLevel); }
            set { SetValue(() => LicenceWarnLevel, value); }
        }

        /// <summary>
        /// 已经初始化
        /// </summary>
        public bool IsInited
        {
            // Set to true by the connect task once the initial market query has finished, whether
            // that query succeeded or failed.
            get { return GetValue(() => IsInited); }
            set { SetValue(() => IsInited, value); }
        }

        /// <summary>
        /// 连接上行情服务器
        /// </summary>
        public bool IsQuoteServerConnected
        {
            // Mirrors sender.Connected as reported by every session callback: start, error, core
            // and close.
            get { return GetValue(() => IsQuoteServerConnected); }
            set { SetValue(() => IsQuoteServerConnected, value); }
        }

        /// <summary>
        /// 行情服务器IP
        /// </summary>
        public string QuoteServerIp
        {
            // Read from the current market station configuration in QueryQuoteServerConf and
            // passed to SetServerIp at connect time.
            get { return GetValue(() => QuoteServerIp); }
            set { SetValue(() => QuoteServerIp, value); }
        }

        /// <summary>
        /// 行情服务器端口
        /// </summary>
        public string QuoteServerPort
        {
            // Kept as text and converted with ushort.Parse at connect time, so a non-numeric value
            // or one above 65535 throws before any session is created.
            get { return GetValue(() => QuoteServerPort); }
            set { SetValue(() => QuoteServerPort, value); }
        }

        /// <summary>
        /// 请求响应模式是否启动
        /// </summary>
        public bool IsRequestModeStart
        {
            // Set before the background receive loop starts and cleared again if the bind fails or
            // the mode is closed.
            get { return GetValue(() => IsRequestModeStart); }
            set { SetValue(() => IsRequestModeStart, value); }
        }

        /// <summary>
        /// 请求响应模式端口
        /// </summary>
        public string RequestModePort
        {
            // Defaults to "9369" in the constructor, but only when the licence passes; the socket
            // binds on the loopback address at this port.
            get { return GetValue(() => RequestModePort); }
            set { SetValue(() => RequestModePort, value); }
        }

        /// <summary>
        /// 推送响应模式是否启动
        /// </summary>
        public bool IsPublishModeStart
        {
            get { return GetValue(() => IsPublishModeStart); }
            set { SetValue(() => IsPublishModeStart, value); }
        }

        /// <summary>
        /// 推送响应模式端口
        /// </summary>
        public string PublishModePort
        {
            // Defaults to "9371" when the licence passes and is bound on the loopback address when
            // publish mode starts.
            get { return GetValue(() => PublishModePort); }
            set { SetValue(() => PublishModePort, value); }
        }

        /// <summary>
        /// 转发到本地日志
        /// </summary>
        public bool IsLocalLog
        {
            // Checked once for each forwarded snapshot record; when true, the full JSON text of
            // each record is also written to the file log.
            get { return GetValue(() => IsLocalLog); }
            set { SetValue(() => IsLocalLog, value); }
        }

        /// <summary>
        /// 日志集合
        /// </summary>
        public ObservableCollection<QuoteMonitorLogInfo> QuoteMonitorLogInfos
        {
            // Created in the constructor only when the licence passes. DeleteLog swaps in a fresh
            // collection instead of clearing this one.
            get { return GetValue(() => QuoteMonitorLogInfos); }
            set { SetValue(() => QuoteMonitorLogInfos, value); }
        }

        /// <summary>
        /// 报错图标显示
        /// </summary>
        public bool IsError
        {
            // Set by ShowError and cleared when the user double-clicks the error icon.
            get { return GetValue(() => IsError); }
            set { SetValue(() => IsError, value); }
        }

        #endregion 属性

        #region 构造函数

        /// <summary>
        /// Collections and sockets are always created; the remaining defaults, the log collection
        /// and the process id are set only on the licence-passed branch.
        /// </summary>
        public QuoteMonitorByH5ViewModel()
        {
            this.h5DataPath = "Temp\\H5CacheData";
            this.h5LogPath = "Temp\\H5Log";
            this.h5SdkParamPath = "Temp\\H5TempData";

            loginAutoResetEvent = new AutoResetEvent(false);
            requestModeSocket = new ResponseSocket();
            publishModeScoket = new PublisherSocket();
            realTimeHsCommMessages = new BlockingCollection<IHsCommMessage>();
            requestReplyComMessages = new BlockingCollection<IHsCommMessage>();
            subscribedCodes = new Dictionary<string, H5SdkQuoteCode>();
            subscribedMarkets = new HashSet<string>();
            errorInfoBuilder = new StringBuilder();

            //从授权文件中加载授权信息
            currentLicenceInfo = LicenseHelper.CheckLicence(SecuUser);
            // HasError from LicenseHelper.CheckLicence decides every later gate through
            // IsLicenceVaildPassed.
            IsLicenceVaildPassed = !currentLicenceInfo.HasError;
            LicenceVaildUnPassedInfo = currentLicenceInfo.ErrorInfo;

            if (IsLicenceVaildPassed)
            {
                LicenceEndDate = currentLicenceInfo.LicenceDate.ToString("yyyyMMdd");

                // InitDate is turned into text and parsed with the exact pattern yyyyMMdd, so it
                // must render as eight digits; any other form makes ParseExact throw out of the
                // constructor.
                DateTime initDate = DateTime.ParseExact(SecuUser.InitDate.ToString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                this.LicenceWarnLevel = LicenseHelper.GetLicenceWarnLevel(
                    currentLicenceInfo.LicenceDate,
                    initDate);

                IsInited = false;
                IsQuoteServerConnected = false;
                IsRequestModeStart = false;
                RequestModePort = "9369";
                IsPublishModeStart = false;
                PublishModePort = "9371";
                QuoteMonitorLogInfos = new ObservableCollection<QuoteMonitorLogInfo>();
                this.mProcessId = Process.GetCurrentProcess().Id;
                // The helper receives the same id so that its own log lines can carry it.
                DataHandleHelper.processId = this.mProcessId;
            }
            else
            {
                // When the licence fails, only this log entry is written. Ports, flags and the log
                // collection keep their default values.
                LogHelper.LogError(string.Format("授权认证没有通过，原因：\"{0}\"。", currentLicenceInfo.ErrorInfo));
            }
        }

        #endregion 构造函数

        #region 基类方法

        /// <summary>
        /// Order matters here. QueryQuoteServerConf loads the address and credentials. The next two
        /// calls start the real-time and query-reply consumers before any connection can enqueue
        /// messages. The last call starts the optional resource sampler.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            if (IsLicenceVaildPassed)
            {
                this.QueryQuoteServerConf();
                this.PrepareTask();
                this.QueryCallbackMarketInfo();
                this.QueryMonitorInterval();
            }
        }

        /// <summary>
        /// Both sockets are closed even if their mode was never started. The adapter is stopped
        /// only when the connect command has created one.
        /// </summary>
        public override void OnClosed()
        {
            if (IsLicenceVaildPassed)
            {
                this.CloseRequestMode();
                this.ClosePublishMode();
                if (h5SdkAdapter != null)
                    h5SdkAdapter.StopAllSessions();
            }

            base.OnClosed();
        }

        /// <summary>
        /// 注册消息。
        /// </summary>
        protected override void RegisterMessages()
        {
            // PostInitMessage triggers the licence recheck against the system initialisation date.
            SubscribeMessage<PostInitMessage>(PostInitHandle);
        }

        #endregion 基类方法

        #region 命令

        /// <summary>
        /// 连接行情服务器
        /// </summary>
        public DelegateCommand QuoteServerConnectedCommand
        {
            get
            {
                // Each read of this property builds a new DelegateCommand; the same pattern is
                // used by every command in this region.
                return new DelegateCommand(() => QuoteServerConnectHandle());
            }
        }

        /// <summary>
        /// 请求响应模式启停命令
        /// </summary>
        public DelegateCommand RequestModeStartOrStopCommand
        {
            get
            {
                return new DelegateCommand(() => RequestModeStartOrStopHandle());
            }
        }

        /// <summary>
        /// 推送模式启停命令
        /// </summary>
        public DelegateCommand PublishModeStartOrStopCommand
        {
            get
            {
                return new DelegateCommand(() => PublishModeStartOrStopHandle());
            }
        }

        /// <summary>
        /// 清空日志
        /// </summary>
        public DelegateCommand DeleteLogCommand
        {
            get
            {
                return new DelegateCommand(() => DeleteLog());
            }
        }

        /// <summary>
        /// 双击报错输出提示信息
        /// </summary>
        public DelegateCommand ErrorInfosDoubleClickCommand
        {
            get
            {
                return new DelegateCommand(() => ErrorInfosDoubleClick());
            }
        }

        #endregion 命令

        #region 事件

        /// <summary>
        /// 连接行情服务器
        /// </summary>
        private void QuoteServerConnectHandle()
        {
            // Each call builds a new adapter and session and overwrites h5SdkAdapter and
            // h5Session; nothing from an earlier call is stopped here.
            LogAndPrintInfo(("正在创建H5SdkAdapter"));

            // The trailing separator lets the relative cache, log and parameter paths below be
            // appended directly.
            string currentDir = Directory.GetCurrentDirectory() + "\\";
            // Pushed messages are queued and released by the queue readers (ResponseDispose), so the
            // session must not release them when OnReceivedEvent returns.
            h5SdkAdapter = H5SDK.CreateH5SdkAdapter(appKey, appSecret, null, null, false);
            h5SdkAdapter.SetH5DataPath(currentDir + h5DataPath);
            h5SdkAdapter.SetH5LogPath(currentDir + h5LogPath);
            h5SdkAdapter.SetH5SdkParamPath(currentDir + h5SdkParamPath);

            //初始化必要的配置项
            ISessionOptions sessionOptions = h5SdkAdapter.CreateSessionOptions();
            // The session carries no credentials in its options; OnStartEvent later logs in with
            // empty strings as well.
            sessionOptions.HeartbeatTimeout = 3;
            sessionOptions.UserName = string.Empty;
            sessionOptions.Password = string.Empty;
            //设置行情服务器 IP 与端口
            sessionOptions.SetServerIp(QuoteServerIp, 0);
            // A bad port makes ushort.Parse throw here, which happens before CreateSession.
            sessionOptions.SetServerPort(ushort.Parse(QuoteServerPort), 0);

            // All handlers are attached before StartAllSessions is called, so the first start or
            // error callback cannot be missed.
            h5Session = h5SdkAdapter.CreateSession(sessionOptions);
            h5Session.OnStartEvent += H5Session_OnStartEvent;//连接成功
            h5Session.OnCloseEvent += H5Session_OnCloseEvent;
            h5Session.OnErrorEvent += H5Session_OnErrorEvent;//异常
            h5Session.OnCoreEvent += H5Session_OnCoreEvent;//核心
            h5Session.OnReceivedEvent += H5Session_OnReceivedEvent;//收到行情服务器主推消息

            LogAndPrintInfo(("创建H5SdkAdapter成功"));

            // Runs off the calling thread because WaitOne has no timeout: this task blocks until
            // OnStartEvent fires.
            Task.Run(() =>
            {
                h5SdkAdapter.StartAllSessions(false);
                loginAutoResetEvent.WaitOne();

                LogAndPrintInfo(("登陆成功，开始抄底查询市场代码数据"));
                // error_no of -1 is the failure convention used by every QuoteMonitorResponse in
                // this class.
                QuoteMonitorResponse queryMarketInfoResponse = DataHandleHelper.QueryAllMarketInfo(h5Session);
                if (queryMarketInfoResponse.error_no == -1)
                {
                    LogAndPrintInfo(string.Format("抄底查询市场代码数据失败，原因：\"{0}\"。", queryMarketInfoResponse.reply_info));
                }
                else
                {
                    LogAndPrintInfo(("抄底查询市场代码数据成功"));
                }
                // Reached on both the success and the failure branch of the market query.
                IsInited = true;
            });
        }

        /// <summary>
        /// 请求响应模式启停处理
        /// </summary>
        private void RequestModeStartOrStopHandle()
        {
            // Acts as a toggle on IsRequestModeStart. Starting sets the flag first, and
            // RequestModeStartHandle clears it again if the bind fails.
            if (!IsRequestModeStart)
            {
                IsRequestModeStart = true;//设置启动
                LogAndPrintInfo(string.Format("模式启动,端口=\"{0}\"。", RequestModePort));
                // Moved to the thread pool because the receive loop blocks until the socket is
                // closed.
                Task.Run(() => RequestModeStartHandle());
            }
            else
            {
                if (MessageBox.Confirm("确定要关闭模式吗？", "提示") != MessageBoxResult.Yes)
                    return;

                CloseRequestMode();
            }
        }

        /// <summary>
        /// 推送模式启停处理
        /// </summary>
        private void PublishModeStartOrStopHandle()
        {
            // Unlike request mode, the bind happens synchronously on the calling thread, and once
            // it succeeds no loop is needed: RealTimeHsCommMessageHandle sends whenever the flag
            // is true.
            if (!IsPublishModeStart)
            {
                IsPublishModeStart = true;//设置启动
                LogAndPrintInfo(string.Format("模式启动,端口=\"{0}\"。", PublishModePort));
                try
                {
                    // A fresh socket is created because ClosePublishMode disposed the previous
                    // one, and a disposed socket cannot be bound again.
                    publishModeScoket = new PublisherSocket();
                    publishModeScoket.Bind(string.Format("tcp://127.0.0.1:{0}", PublishModePort));
                }
                catch (Exception ex)
                {
                    // AddressAlreadyInUseException is the NetMQ exception for a port that is
                    // already bound; it gets a fixed message, while other exceptions pass on their
                    // own text.
                    string errorMsg = ex is AddressAlreadyInUseException ? "本地端口已经被占用" : ex.Message;

                    LogAndPrintInfo(string.Format("推送模式启动失败,端口=\"{0}\",原因=\"{1}\"。", PublishModePort, errorMsg));
                    // Clearing the flag keeps RealTimeHsCommMessageHandle from sending on a socket
                    // that never bound.
                    IsPublishModeStart = false;
                    return;
                }
            }
            else
            {
                if (MessageBox.Confirm("确定要关闭模式吗？", "提示") != MessageBoxResult.Yes)
                    return;

                ClosePublishMode();
            }
        }

        /// <summary>
        /// 清空日志
        /// </summary>
        private void DeleteLog()
        {
            // Replaces the whole collection instead of clearing it; the property setter is what
            // tells the view about the change.
            QuoteMonitorLogInfos = new ObservableCollection<QuoteMonitorLogInfo>();
        }

        /// <summary>
        /// 报错图标双击处理
        /// </summary>
        private void ErrorInfosDoubleClick()
        {
            // Shows every error line gathered since the last double-click, then hides the icon and
            // empties the buffer under the same lock that ShowError uses.
            MessageBox.Error(errorInfoBuilder.ToString(), "错误")
                ;
            IsError = false;//隐藏报错图标
            lock (logErrorInfoBuilderLockObj) { errorInfoBuilder.Clear(); }
        }

        /// <summary>
        /// 系统初始化完成后处理
        /// </summary>
        /// <param name="message"></param>
        private void PostInitHandle(PostInitMessage message)
        {
            // The recheck runs in the background so the message handler returns at once.
            Task.Run(() => CheckLicenceAfterInit());
        }

        /// <summary>
        /// 根据系统初始化日期复核授权
        /// </summary>
        private void CheckLicenceAfterInit()
        {
            // An initialisation date later than the licence end date fails the check; an equal
            // date passes and only recomputes the warning level.
            if (IsLicenceVaildPassed)
            {
                LogAndPrintInfo("开始校验授权日期");
                try
                {
                    // ParseExact throws on anything that is not eight digits; the catch below then
                    // treats the licence as failed.
                    DateTime initDate = DateTime.ParseExact(SecuUser.InitDate.ToString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    if (initDate > currentLicenceInfo.LicenceDate)
                    {
                        IsLicenceVaildPassed = false;
                        LicenceVaildUnPassedInfo = string.Format("授权已过期，授权结束日期：\"{0}\"，系统初始化日期：\"{1}\"。",
                            currentLicenceInfo.LicenceDate.ToString("yyyyMMdd"), initDate.ToString("yyyyMMdd"));
                        LogHelper.LogInfo(LicenceVaildUnPassedInfo);
                        // The same shutdown path as closing the plugin, reached after the flag and
                        // the reason text have been set.
                        OnClosed();
                    }
                    else
                    {
                        this.LicenceWarnLevel = LicenseHelper.GetLicenceWarnLevel(currentLicenceInfo.LicenceDate, initDate);
                        LogAndPrintInfo("授权日期校验通过");
                    }
                }
                catch (Exception ex)
                {
                    IsLicenceVaildPassed = false;
                    LicenceVaildUnPassedInfo = string.Format("授权日期校验异常，原因：\"{0}\"。", ex.Message);
                    LogHelper.LogInfo(LicenceVaildUnPassedInfo);
                    OnClosed();
                }
                LogAndPrintInfo("校验授权日期结束");
            }
        }
        #endregion 事件

        #region 其他操作

        /// <summary>
        /// 返回行情服务器配置的地址
        /// </summary>
        private void QueryQuoteServerConf()
        {
            // The server address and port come only from the current market station configuration.
            // The app key and secret fall back to the system-wide market interface item when the
            // station has no value.
            ConfigItem configItem = SettingService.ReadCurrentMarketStation();//1.优先查询当前通道下的配置
            this.QuoteServerIp = configItem.GetAttribute(SettingAttribute.QuoteMonitorQuoteServerIp);
            this.QuoteServerPort = configItem.GetAttribute(SettingAttribute.QuoteMonitorQuoteServerPort);

            //1.优先查询当前通道下的配置
            if (string.IsNullOrEmpty(configItem.GetAttribute(SettingAttribute.TradeInfoAppKey)))
            {
                ConfigItem item = ((Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<Bribebex.TradeApi.IGlobal>()).SystemConfig.GetItem(SettingItemName.MarketInterfaceConfigName);//根据通道名称查询

                if (!string.IsNullOrEmpty(item.GetAttribute(SettingAttribute.TradeInfoAppKey)))
                {
                    appKey = Bribebex.License.LicenseHelper.Decrypt(item.GetAttribute(SettingAttribute.TradeInfoAppKey));
                }

            }
            else
                appKey = Bribebex.License.LicenseHelper.Decrypt(configItem.GetAttribute(SettingAttribute.TradeInfoAppKey));

            // The secret follows the same two-level precedence as the key, and each source is read
            // independently of the other.
            if (string.IsNullOrEmpty(configItem.GetAttribute(SettingAttribute.TradeInfoAppSecret)))
            {
                ConfigItem item = ((Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<Bribebex.TradeApi.IGlobal>()).SystemConfig.GetItem(SettingItemName.MarketInterfaceConfigName);

                if (!string.IsNullOrEmpty(item.GetAttribute(SettingAttribute.TradeInfoAppSecret)))
                {
                    appSecret = Bribebex.License.LicenseHelper.Decrypt(
                        item.GetAttribute(SettingAttribute.TradeInfoAppSecret));
                }

            }
            else
                appSecret = Bribebex.License.LicenseHelper.Decrypt(
                    configItem.GetAttribute(SettingAttribute.TradeInfoAppSecret));
        }

        /// <summary>
        /// 记录并输出信息
        /// </summary>
        private void LogAndPrintInfo(string info)
        {
            // Date and time come from two separate DateTime.Now reads, formatted as yyyyMMdd and
            // HHmmss.
            QuoteMonitorLogInfo quoteMonitorLogInfo = new QuoteMonitorLogInfo
            {
                LogDate = DateTime.Now.ToString("yyyyMMdd"),
                LogTime = DateTime.Now.ToString("HHmmss"),
                LogInfo = info,
            };
            // Every message goes both to the on-screen log and to the file log, where it is
            // prefixed with the process id.
            QuoteMonitorLogInfos.Add(quoteMonitorLogInfo);
            LogHelper.LogInfo(string.Format("进程Id=\"{0}\",描述=\"{1}\"", mProcessId, info));
        }

        /// <summary>
        /// 查询行情监控的转发频率
        /// </summary>
        private void QueryMonitorInterval()
        {
            // No configuration item means no sampling. The item's value turns sampling on, and its
            // interval attribute gives the period in milliseconds for Thread.Sleep.
            ConfigItem configItem = Global.SystemConfig.GetItem(SettingItemName.QuoteMonitorConfig);
            if (null == configItem)
                return;

            bool isSend = Convert.ToBoolean(configItem.Value);
            // Parsed before isSend is checked, so a non-numeric interval throws even when sampling
            // is turned off.
            int interval = int.Parse(configItem.GetAttribute(SettingAttribute.QuoteMonitorInterval));
            if (!isSend) return;

            // The loop never exits; it logs one line per interval for the life of the process.
            Task.Run(() =>
            {
                double tpt = 0;
                Process proc = Process.GetCurrentProcess();

                while (true)
                {
                    double loadNum = 0;
                    double cp = proc.TotalProcessorTime.TotalMilliseconds;
                    // The first pass has no earlier CPU reading, so it logs a load of 0.
                    if (tpt > 0)
                    {
                        // CPU milliseconds used since the last sample, divided by the interval and
                        // by the core count. For example, 400 ms of CPU over a 1000 ms interval on
                        // 4 cores gives 400 / 1000 / 4 = 0.1.
                        loadNum = (cp - tpt) / interval / Environment.ProcessorCount;
                    }
                    tpt = cp;
                    // Both memory figures are converted from bytes to KB with integer division by
                    // 1024.
                    long mem = (Process.GetCurrentProcess().PrivateMemorySize64) / 1024;
                    long cmem = (Process.GetCurrentProcess().WorkingSet64) / 1024;
                    LogHelper.LogInfo(String.Format("处理器负载率 : {0},内存 : {1} (KB),物理内存 : {2} (KB)", loadNum, mem, cmem));
                    Thread.Sleep(interval);
                }
            });
        }

        /// <summary>
        /// 展示错误信息
        /// </summary>
        /// <param name="errorInfo"></param>
        private void ShowError(string errorInfo)
        {
            // The flag and the buffer are updated separately; only the buffer append is done under
            // the lock.
            IsError = true;
            lock (logErrorInfoBuilderLockObj)
            {
                errorInfoBuilder.AppendLine(string.Format("{0} {1}", DateTime.Now.ToString(""), errorInfo));
            }
        }

        #region H5SdkAdapter

        /// <summary>
        /// 连接成功了
        /// </summary>
        /// <param name="sender"></param>
        private void H5Session_OnStartEvent(ISession sender)
        {
            // Logs in with empty credentials before signalling, so the connect task's market query
            // runs after the login call.
            sender.LoginByUser(string.Empty, string.Empty);
            LogHelper.LogInfo(string.Format("连接成功,状态=\"{0}\",IP=\"{1}\",端口=\"{2}\",AuthId=\"{3}\",UserToken=\"{4}\"。"
                , sender.Connected, sender.PeerIP, sender.PeerPort, sender.Options.AuthId, sender.Options.UserToken));
            IsQuoteServerConnected = sender.Connected;
            // Releases the connect task waiting in QuoteServerConnectHandle.
            loginAutoResetEvent.Set();
        }

        /// <summary>
        /// 连接报错
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="error"></param>
        private void H5Session_OnErrorEvent(ISession sender, H5SDK.ErrorCode error)
        {
            LogHelper.LogError(string.Format("连接出错,状态=\"{0}\",IP=\"{1}\",端口=\"{2}\",错误码=\"{3}\"。"
               , sender.Connected, sender.PeerIP, sender.PeerPort, error));
            IsQuoteServerConnected = sender.Connected;
            // Every error triggers an asynchronous reconnect; the core and close handlers below
            // follow the same pattern.
            sender.AsyncConnect();//发生错误重新连接
        }

        /// <summary>
        /// 服务器核心发生告警
        /// </summary>
        /// <param name="sender"></param>
        private void H5Session_OnCoreEvent(ISession sender)
        {
            LogHelper.LogError(string.Format("服务器核心发生告警,状态=\"{0}\",IP=\"{1}\",端口=\"{2}\"。"
                , sender.Connected, sender.PeerIP, sender.PeerPort));
            IsQuoteServerConnected = sender.Connected;
            // A core alarm is treated like a connection error: the connection state is refreshed
            // and a reconnect is started.
            sender.AsyncConnect();
        }

        /// <summary>
        /// 关闭连接，可能因为异常退出，可能因为通讯模块检查到重连次数为0退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="error"></param>
        private void H5Session_OnCloseEvent(ISession sender, H5SDK.ErrorCode error)
        {
            LogHelper.LogError(string.Format("关闭连接,状态=\"{0}\",IP=\"{1}\",端口=\"{2}\",错误码=\"{3}\"。"
                  , sender.Connected, sender.PeerIP, sender.PeerPort, error));
            IsQuoteServerConnected = sender.Connected;
            // The reconnect is started even when the close was reported as normal.
            sender.AsyncConnect();//发生错误重新连接
        }

        /// <summary>
        /// 收到行情服务器主推消息,包括主推行情、要求重新订阅消息、接口查询应答等
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="hsCommMessage"></param>
        private void H5Session_OnReceivedEvent(ISession sender, IHsCommMessage hsCommMessage)
        {
            // Only two function ids are kept. Real-time data goes to one queue and query replies
            // to the other; messages with any other id are neither queued nor passed on here.
            if (hsCommMessage.FunctionID == (uint)HsFunctionID.HSFID_ON_RECV_REAL_DATA)
            {
                // The return keeps real-time messages from being tested against the query-reply id
                // below.
                realTimeHsCommMessages.Add(hsCommMessage);//添加到缓存队列
                return;
            }

            if (hsCommMessage.FunctionID == (uint)HsFunctionID.HSFID_QUERY_REPLY)
            {
                LogHelper.LogInfo(string.Format("H5Session_OnReceivedEvent收到查询接口行情回调消息"));
                requestReplyComMessages.Add(hsCommMessage);
            }
        }
        #endregion H5SdkAdapter

        #region 启停独立进程的请求模式

        /// <summary>
        /// 请求响应模式启动处理函数
        /// </summary>
        private void RequestModeStartHandle()
        {
            // The using statement stores the new socket in the field, so CloseRequestMode, called
            // from another thread, closes the same socket that this loop receives on.
            bool quitLoop = false;
            using (ResponseSocket request = requestModeSocket = new ResponseSocket())
            {
                #region 尝试绑定

                try
                {
                    //在本机的 TCP 端口绑定响应套接字
                    requestModeSocket.Bind(string.Format("tcp://127.0.0.1:{0}", RequestModePort));
                }
                catch (Exception ex)
                {
                    string errorMsg = ex is AddressAlreadyInUseException ? "本地端口已经被占用" : ex.Message;
                    LogAndPrintInfo(string.Format("请求响应模式启动失败，本地端口\"{0}\",原因：\"{1}\"。", RequestModePort, errorMsg));
                    IsRequestModeStart = false;
                    return;
                }

                #endregion 尝试绑定

                // A REP socket must alternate strictly between receive and send. RequestModeHandle
                // sends one reply on success, and the catch below sends one reply when handling
                // throws.
                while (!quitLoop)
                {
                    try
                    {
                        // Blocks until a request arrives or the socket is closed from another
                        // thread.
                        string requestMsg = requestModeSocket.ReceiveFrameString();
                        RequestModeHandle(requestMsg);
                    }
                    catch (Exception ex)
                    {
                        // After CloseRequestMode disposes the socket, the blocked receive throws
                        // and IsDisposed is true, which is how the loop ends; any other exception
                        // gets a JSON error reply.
                        if (!requestModeSocket.IsDisposed)
                        {
                            var jsonStringResponse = JsonConvert.SerializeObject(new QuoteMonitorResponse
                            {
                                error_no = -1,
                                reply_info = string.Format("请求解析异常:\"{0}\"。", ex.Message),
                            }
);
                            requestModeSocket.SendFrame(jsonStringResponse);
                            LogAndPrintInfo(string.Format("响应\"{0}\"", jsonStringResponse));
                        }
                        else
                        {
                            quitLoop = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 关闭请求模式
        /// </summary>
        private void CloseRequestMode()
        {
            // The flag is cleared before the socket closes. Closing the socket wakes the blocked
            // receive in RequestModeStartHandle so that its loop can exit.
            IsRequestModeStart = false;
            LogAndPrintInfo(string.Format("模式关闭,端口=\"{0}\"。", RequestModePort));
            requestModeSocket.Close();
            requestModeSocket.Dispose();
        }

        #endregion 启停独立进程的请求模式

        #region 启停独立进程的推送模式

        /// <summary>
        /// 关闭推送模式
        /// </summary>
        private void ClosePublishMode()
        {
            // Clearing the flag first stops RealTimeHsCommMessageHandle from sending on a socket
            // that is about to be disposed.
            IsPublishModeStart = false;
            LogAndPrintInfo(string.Format("模式关闭,端口=\"{0}\"。", PublishModePort));
            publishModeScoket.Close();
            publishModeScoket.Dispose();
        }

        #endregion 启停独立进程的推送模式

        #region 推送模式处理函数

        /// <summary>
        /// 处理查询回调的市场信息
        /// </summary>
        private void QueryCallbackMarketInfo()
        {
            //处理队列里面的消息
            Task.Run(() => HandleMessageFromSubQueue());
        }

        /// <summary>
        /// 处理H5Session_OnReveicedEvent里面收到的回调数据
        /// </summary>
        private void RealTimeHsCommMessageHandle(IHsCommMessage parsedRealTimeHsComMessage)
        {
            // When publish mode is off, nothing is sent; the caller still releases the message in
            // its finally block.
            if (IsPublishModeStart)
            {
                // Every record in the real-time data group is converted on its own and published
                // as a separate message.
                IGroup resultGroup = parsedRealTimeHsComMessage.GetGroup((int)(HsGroupID.HSGID_REALDATA_INFO));//股票快照
                if (null != resultGroup)
                {
                    int resultRecordCount = resultGroup.RecordCount;

                    for (int i = 0; i < resultRecordCount; i++)
                    {
                        IRecord resultRecord = resultGroup.GetRecord(i);
                        if (null != resultRecord)
                        {
                            // DataHandleHelper reshapes the raw SDK record into the H5SdkSnapshot
                            // object that is serialised below.
                            H5SdkSnapshot parsedResultRecord = DataHandleHelper.SnapshotRecordSort(resultRecord);//加工数据

                            string serializeSnapshot =
                                JsonConvert.SerializeObject(
                                new QuoteMonitorPublish
                                {
                                    function_id = "HSFID_SNAPSHOT",
                                    data = parsedResultRecord,
                                });

                            // Sends a two-frame message: a topic frame of "HSFID_SNAPSHOT"
                            // followed by the JSON body, so subscribers filtering on that topic
                            // receive every snapshot.
                            publishModeScoket.SendMoreFrame(
                        "HSFID_SNAPSHOT").SendFrame(serializeSnapshot);

                            if (IsLocalLog)
                            {
                                LogHelper.LogInfo(string.Format("转发\"{0}\"", serializeSnapshot));
                            }

                        }
                    }
                }
            }
        }

        #endregion 推送模式处理函数

        #region 数据处理函数

        /// <summary>
        /// 发布中的任务
        /// </summary>
        private void PrepareTask()
        {
            //处理队列里面的消息
            Task.Run(() => HandleMessageFromRealTimeQueue());
        }

        /// <summary>
        /// 处理队列里面的消息
        /// </summary>
        private void HandleMessageFromSubQueue()
        {
            // GetConsumingEnumerable blocks between items, so this loop keeps waiting for replies
            // for as long as adding to the queue has not been completed.
            foreach (IHsCommMessage parsedRealTimeHsComMessage in requestReplyComMessages.GetConsumingEnumerable())
            {
                try
                {
                    // Exceptions are logged and swallowed so that one bad reply does not end the
                    // consumer loop.
                    PostSupplyHandle(parsedRealTimeHsComMessage);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
                finally
                {
                    // The finally block releases each message once, after handling, whether or not
                    // handling succeeded.
                    H5SdkHelper.ResponseDispose(parsedRealTimeHsComMessage);
                }
            }
        }

        /// <summary>
        /// 数据填充
        /// </summary>
        private void PostSupplyHandle(IHsCommMessage hsCommMessage)
        {
            // Each record in the query-result group names one market. For each one, the market
            // list is refreshed and the codes and markets recorded earlier are subscribed again.
            IGroup resultGroup = hsCommMessage.GetGroup((int)(HsGroupID.HSGID_QUERY_RESULT));
            if (null != resultGroup)
            {
                int resultRecordCount = resultGroup.RecordCount;
                for (int i = 0; i < resultRecordCount; i++)
                {
                    IRecord resultRecord = resultGroup.GetRecord(i);

                    string marketCode = resultRecord.GetItem((int)(HsFieldID.HSFLD_MARKET)).GetString(0);//市场代码
                    LogHelper.LogInfo(string.Format("从抄底代码回调中获取到市场代码解析最终结果\"{0}\"", marketCode));

                    //检测重复
                    HashSet<string> tempMarkets = new HashSet<string>();
                    tempMarkets.Add(marketCode);

                    //2、查询当前市场代码的所有代码数据
                    LogHelper.LogInfo(string.Format("2、发起当前市场代码：\"{0}\"查询所有代码指令", marketCode));

                    //2、查询当前市场代码的标识符
                    List<H5SdkMarketInfo> h5SdkMarketICList = DataHandleHelper.QueryMarketInfo(h5Session, marketCode);
                    // One retry after 3000 ms. The sleep blocks this consumer thread, so later
                    // replies wait in the queue.
                    if (null == h5SdkMarketICList)
                    {
                        LogHelper.LogInfo(string.Format("查询当前市场代码：\"{0}\"所有代码失败,开启等待3s后重试", marketCode));
                        Thread.Sleep(3000);

                        h5SdkMarketICList = DataHandleHelper.QueryMarketInfo(h5Session, marketCode);//再次尝试
                    }

                    if (null != h5SdkMarketICList)
                    {
                        for (int j = 0; j < h5SdkMarketICList.Count; j++)
                        {
                            H5SdkMarketInfo temp = h5SdkMarketICList[j];

                            tempMarkets.Add(temp.MarketCode);

                            H5SdkMarketInfo marketInfo;

                            // An existing entry is updated field by field, so any other holder of
                            // that H5SdkMarketInfo object sees the new values; an unknown code is
                            // added as is.
                            if (DataHandleHelper.marketInfoDictionary.TryGetValue(temp.MarketCode, out marketInfo))
                            {
                                marketInfo.Mic = temp.Mic;
                                marketInfo.MarketDate = temp.MarketDate;
                                marketInfo.Name = temp.Name;
                                marketInfo.MarketCode = temp.MarketCode;
                                marketInfo.BlockCode = temp.BlockCode;
                                marketInfo.PriceScale = temp.PriceScale;
                                marketInfo.PricePrecision = temp.PricePrecision;

                            }
                            else
                                DataHandleHelper.marketInfoDictionary.Add(temp.MarketCode, temp);

                        }

                        LogHelper.LogInfo(string.Format("市场代码：\"{0}\"成功得到市场集合数量\"{1}\"个，但是去除重复后数量为\"{2}\"个", marketCode, h5SdkMarketICList.Count, tempMarkets.Count));

                    }
                    else
                    {
                        // After a second failure nothing is merged, but the resubscription steps
                        // below still run with tempMarkets holding only the reply's market code.
                        LogHelper.LogInfo(string.Format("对查询市场代码：\"{0}\"标识符的结果进行二次筛选失败，开始重置所有标识符", marketCode));
                    }

                    LogHelper.LogInfo(string.Format("3、抄底代码获取到代码数量为\"{0}\"个", subscribedCodes.Count));

                    //6、计算新增订阅代码集合
                    LogHelper.LogInfo(string.Format("4、发起市场代码：\"{0}\"的订阅代码请求", marketCode));
                    List<H5SdkQuoteCode> reqCodeList = new List<H5SdkQuoteCode>();
                    // Iterates over a copy of the keys. Only codes whose quoteType is in this
                    // reply's market set are sent again, with type 1 meaning subscribe.
                    foreach (string qc in subscribedCodes.Keys.ToArray())
                    {
                        if (tempMarkets.Contains(subscribedCodes[qc].quoteType)) reqCodeList.Add(subscribedCodes[qc]);
                    }
                    // When no recorded code belongs to these markets, no request is sent and only
                    // a skip line is logged.
                    if (reqCodeList.Count > 0)
                    {
                        QuoteMonitorResponse resposne = DataHandleHelper.SubCodesHandle(h5Session, reqCodeList, 1);
                        if (resposne.error_no == -1)
                        {
                            ShowError(resposne.reply_info);
                            LogAndPrintInfo(string.Format("订阅市场代码：\"{0}\"失败,原因：\"{1}\"", marketCode, resposne.reply_info));
                        }
                        else
                            LogAndPrintInfo(string.Format("订阅市场代码：\"{0}\"下所有的代码请求已发出，数量为\"{1}\"个", marketCode, reqCodeList.Count));
                    }
                    else
                        LogHelper.LogInfo(string.Format("跳过订阅市场代码：\"{0}\"下所有的代码请求已发出", marketCode));

                    //7、计算新增订阅市场集合
                    LogHelper.LogInfo(string.Format("5、当前已订阅列表里面总数量为\"{0}\"个", subscribedMarkets.Count));
                    LogHelper.LogInfo(string.Format("5、发起市场代码：\"{0}\"的订阅市场代码请求", marketCode));
                    string skippedMarkets = string.Empty;
                    // A recorded market is subscribed again only if it is in this reply's market
                    // set; every other market adds a line to skippedMarkets.
                    foreach (string mc in subscribedMarkets)
                    {
                        if (tempMarkets.Contains(mc))
                        {
                            QuoteMonitorResponse resposne = DataHandleHelper.SubMarketHandle(h5Session, mc, 1);
                            if (resposne.error_no == -1)
                            {
                                ShowError(resposne.reply_info);
                                LogAndPrintInfo(string.Format("订阅市场：\"{0}\"代码失败,原因：\"{1}\"", mc, resposne.reply_info));
                            }
                            else
                                LogAndPrintInfo(string.Format("订阅市场：\"{0}\"代码成功", mc));
                        }
                        else
                            skippedMarkets += string.Format("市场代码：\"{0}\"不包含已订阅市场：\"{1}\"；", marketCode, mc);
                    }
                    // Logged once per reply record, even when the text is empty.
                    LogHelper.LogInfo(skippedMarkets);

                    LogHelper.LogInfo(string.Format("6、发起市场代码：\"{0}\"的订阅市场代码请求结束", marketCode));
                    LogHelper.LogInfo(string.Format("7、市场代码：\"{0}\"的回调处理完成", marketCode));
                }
            }
        }

        /// <summary>
        /// 订阅请求
        /// </summary>
        /// <param name="requestBody"></param>
        /// <param name="subReqType">1订阅，2反订阅</param>
        private QuoteMonitorResponse SubScribeCodeHandle(object requestBody, uint subReqType)
        {
            // requestBody holds whatever the outer deserialisation produced for prams. Its
            // ToString text is parsed again as a JSON array of SubscribeRequest.
            List<SubscribeRequest> reqSubScribeCode =
               JsonConvert.DeserializeObject<List<SubscribeRequest>>(requestBody.ToString());

            //3、批量订阅解析后的代码
            List<H5SdkQuoteCode> reqCodeList = new List<H5SdkQuoteCode>();
            for (int i = 0; i < reqSubScribeCode.Count; i++)
            {
                // Entries missing either the stock code or the market code are skipped without any
                // error.
                if (!string.IsNullOrEmpty(reqSubScribeCode[i].stock_code) && !string.IsNullOrEmpty(reqSubScribeCode[i].market_code))
                {
                    H5SdkQuoteCode h5SdkQuoteCode = new H5SdkQuoteCode(reqSubScribeCode[i].stock_code, reqSubScribeCode[i].market_code);
                    reqCodeList.Add(h5SdkQuoteCode);

                    //5、记录已订阅的代码
                    if (subReqType == 1)
                    {
                        // The bookkeeping is keyed by quoteCode and changes before the SDK call. A
                        // code subscribed twice is recorded once, and unsubscribing removes it
                        // only if it is present.
                        if (!subscribedCodes.ContainsKey(h5SdkQuoteCode.quoteCode))
                            subscribedCodes.Add(h5SdkQuoteCode.quoteCode, h5SdkQuoteCode);
                    }
                    else
                    {
                        if (subscribedCodes.ContainsKey(h5SdkQuoteCode.quoteCode))
                            subscribedCodes.Remove(h5SdkQuoteCode.quoteCode);
                    }
                }
            }

            // subReqType is passed through unchanged: 1 subscribes and 2 unsubscribes. The list
            // may be empty if every entry was skipped.
            return DataHandleHelper.SubCodesHandle(h5Session, reqCodeList, subReqType);
        }

        /// <summary>
        /// 订阅市场代码
        /// </summary>
        /// <param name="requestBody"></param>
        /// <param name="subReqType"></param>
        /// <returns></returns>
        private QuoteMonitorResponse SubScribeMarketHandle(object requestBody, uint subReqType)
        {
            // Same parsing as SubScribeCodeHandle, but only market_code is used; entries with an
            // empty market code are skipped.
            List<SubscribeRequest> reqSubScribeMarket =
                JsonConvert.DeserializeObject<List<SubscribeRequest>>(requestBody.ToString());

            string sucessMarket = string.Empty;

            for (int i = 0; i < reqSubScribeMarket.Count; i++)
            {
                string marketCode = reqSubScribeMarket[i].market_code;
                if (!string.IsNullOrEmpty(marketCode))
                {
                    // Builds a pipe-joined list of the markets handled. For example, markets A
                    // then B give "A|B".
                    sucessMarket += string.IsNullOrEmpty(sucessMarket) ? marketCode : "|" + marketCode;

                    if (subReqType == 1)
                    {
                        // HashSet.Add ignores a duplicate, so subscribing the same market twice
                        // leaves one entry.
                        subscribedMarkets.Add(marketCode);
                    }
                    else
                    {
                        if (subscribedMarkets.Contains(marketCode))
                            subscribedMarkets.Remove(marketCode);
                    }

                    LogAndPrintInfo(string.Format("{1}市场：\"{0}\"", marketCode, subReqType == 1 ? "订阅" : "退订"));

                    // The response from SubMarketHandle is not read here.
                    DataHandleHelper.SubMarketHandle(h5Session, marketCode, subReqType);

                    LogAndPrintInfo(string.Format("发出{1}市场：\"{0}\"请求", marketCode, subReqType == 1 ? "订阅" : "退订"));
                }
            }

            // error_no is 0 whatever SubMarketHandle returned above; reply_info lists the markets
            // that were handled.
            return new QuoteMonitorResponse
            {
                error_no = 0,
                reply_info = string.Format("监控市场：\"{0}\"已全部{1}", sucessMarket, subReqType == 1 ? "订阅" : "退订")
            };
        }

        /// <summary>
        /// 执行请求代码快照数据
        /// </summary>
        /// <param name="requestBody"></param>
        /// <returns></returns>
        private QuoteMonitorResponse QueryCodeSnapshotHandle(object requestBody)
        {
            // Only entries with both a stock code and a market code are kept, and all of them go
            // to the SDK in one batch.
            List<SubscribeRequest> reqQueryCodeSnapshot =
                JsonConvert.DeserializeObject<List<SubscribeRequest>>(requestBody.ToString());

            List<H5SdkQuoteCode> reqCodeList = new List<H5SdkQuoteCode>();

            for (int i = 0; i < reqQueryCodeSnapshot.Count; i++)
            {
                if (!string.IsNullOrEmpty(reqQueryCodeSnapshot[i].stock_code) && !string.IsNullOrEmpty(reqQueryCodeSnapshot[i].market_code))
                {
                    H5SdkQuoteCode h5SdkQuoteCode = new H5SdkQuoteCode(reqQueryCodeSnapshot[i].stock_code, reqQueryCodeSnapshot[i].market_code);
                    reqCodeList.Add(h5SdkQuoteCode);
                }
            }

            // The helper's response is passed back unchanged to RequestModeHandle.
            return DataHandleHelper.QueryCodeSnapshotHandle(h5Session, reqCodeList);
        }

        /// <summary>
        /// 执行代码快照K线请求
        /// </summary>
        /// <param name="requestBody"></param>
        /// <returns></returns>
        private QuoteMonitorResponse QueryCodeByRangeHandle(object requestBody)
        {
            //解析日K线请求的代码列表
            List<KlineRequest> reqKlineRequests =
                JsonConvert.DeserializeObject<List<KlineRequest>>(requestBody.ToString());

            // Results from every requested code are gathered into one list, while failures are
            // gathered as separate lines in logErrorInfo.
            List<H5SdkKlineInfo> parsedResultRecords = new List<H5SdkKlineInfo>();
            StringBuilder logErrorInfo = new StringBuilder();
            for (int i = 0; i < reqKlineRequests.Count; i++)
            {
                // A start or end date of 0 causes the entry to be skipped, just like an empty
                // code.
                if (!string.IsNullOrEmpty(reqKlineRequests[i].stock_code) &&
                    !string.IsNullOrEmpty(reqKlineRequests[i].market_code) &&
                    reqKlineRequests[i].start_date != 0 &&
                    reqKlineRequests[i].end_date != 0
                    )
                {
                    H5SdkQuoteCode h5SdkQuoteCode = new H5SdkQuoteCode(reqKlineRequests[i].stock_code, reqKlineRequests[i].market_code);

                    QueryResultResponse queryResultResponse =
                        DataHandleHelper.QueryKlineByRangeHandle(h5Session, h5SdkQuoteCode, reqKlineRequests[i].start_date, reqKlineRequests[i].end_date);

                    // A failed code adds its reason line and is skipped; the remaining codes are
                    // still queried.
                    if (queryResultResponse.QueryResponse.error_no == -1)
                    {
                        logErrorInfo.AppendLine(queryResultResponse.QueryResponse.reply_info);
                        continue;
                    }

                    // ResultResponse is typed as object, and for K-line queries it is cast to a
                    // list of H5SdkKlineInfo.
                    List<H5SdkKlineInfo> tempParsedResultRecords = (List<H5SdkKlineInfo>)queryResultResponse.ResultResponse;

                    if (tempParsedResultRecords.Count > 0)
                        parsedResultRecords.AddRange(tempParsedResultRecords);
                }
            }

            // A partial failure still returns data. For example, with three codes and one failure,
            // error_no is -1, reply_info has one line, and body holds the records of the other two
            // codes.
            return new QuoteMonitorResponse
            {
                error_no = !string.IsNullOrEmpty(logErrorInfo.ToString()) ? -1 : 0,
                reply_info = logErrorInfo.ToString(),
                body = JsonConvert.SerializeObject(parsedResultRecords),
            };
        }

        /// <summary>
        /// 市场代码日K线请求
        /// </summary>
        /// <param name="requestBody"></param>
        /// <returns></returns>
        private QuoteMonitorResponse QueryMarketByRangeHandle(object requestBody)
        {
            //解析日K线请求的市场列表
            List<KlineRequest> reqKlineRequests =
                JsonConvert.DeserializeObject<List<KlineRequest>>(requestBody.ToString());

            List<H5SdkKlineInfo> parsedResultRecords = new List<H5SdkKlineInfo>();
            StringBuilder logErrorInfo = new StringBuilder();

            // For each market the flow is: list its codes, query each code's K-lines over the same
            // date range, then merge everything into one result.
            for (int i = 0; i < reqKlineRequests.Count; i++)
            {
                LogHelper.LogDebug(string.Format("收到K线请求市场：\"{0}\"", reqKlineRequests[i].market_code));
                if (!string.IsNullOrEmpty(reqKlineRequests[i].market_code) &&
                     reqKlineRequests[i].start_date != 0 &&
                     reqKlineRequests[i].end_date != 0)
                {
                    LogAndPrintInfo(string.Format("开始查询市场：\"{0}\"下代码", reqKlineRequests[i].market_code));
                    //1.查询市场代码下的代码列表
                    OperateReply operateReply = H5SdkHelper.QueryMarketCodes(h5Session, reqKlineRequests[i].market_code);

                    if (operateReply.HasError)
                    {
                        logErrorInfo.AppendLine(operateReply.ErrorInfo);
                        LogHelper.LogError(operateReply.ErrorInfo);
                    }
                    else
                    {
                        // The reply's market field is combined with each record's set-code field
                        // below to form the second argument of H5SdkQuoteCode.
                        string temp = operateReply.HsCommMessage.GetItem((int)HsFieldID.HSFLD_MARKET).GetString(0);

                        IGroup otherResultGroup = operateReply.HsCommMessage.GetGroup((int)(HsGroupID.HSGID_REALDATA_INFO));

                        // A missing real-time data group is reported as an empty result for that
                        // market and adds an error line.
                        if (null == otherResultGroup)
                        {
                            logErrorInfo.AppendLine(string.Format("{0}市场代码查询结果为空", reqKlineRequests[i].market_code));

                            LogHelper.LogError(string.Format("{0}市场代码查询结果为空", reqKlineRequests[i].market_code));
                        }
                        else
                        {
                            //2.逐个查询代码当中的数据
                            for (int k = 0; k < otherResultGroup.RecordCount; k++)
                            {
                                IRecord parsedResultRecord = otherResultGroup.GetRecord(k);
                                string scode = parsedResultRecord.GetItem((int)(HsFieldID.HSFLD_CODE)).GetString(0);

                                // Concatenates the reply's market field and the record's set-code
                                // field, in that order, with no separator.
                                string quoteCode = string.Format("{0}{1}", temp, parsedResultRecord.GetItem((int)(HsFieldID.HSFLD_SETCODE)).GetString(0));//生成唯一代码

                                H5SdkQuoteCode h5SdkQuoteCode = new H5SdkQuoteCode(scode, quoteCode);

                                QueryResultResponse queryResultResponse =
                                    DataHandleHelper.QueryKlineByRangeHandle(h5Session, h5SdkQuoteCode, reqKlineRequests[i].start_date, reqKlineRequests[i].end_date);

                                // Per-code failures add a line and continue, so one bad code does
                                // not stop the rest of the market.
                                if (queryResultResponse.QueryResponse.error_no == -1)
                                {
                                    logErrorInfo.AppendLine(queryResultResponse.QueryResponse.reply_info);
                                    continue;
                                }

                                List<H5SdkKlineInfo> tempParsedResultRecords = (List<H5SdkKlineInfo>)queryResultResponse.ResultResponse;

                                if (tempParsedResultRecords.Count > 0)
                                    parsedResultRecords.AddRange(tempParsedResultRecords);
                            }
                        }
                    }

                    // Reached for every valid market entry, whether or not the code-list query
                    // failed, so the reply message is released in both branches just below.
                    LogHelper.LogDebug(string.Format("查询市场：\"{0}\"下代码完成", reqKlineRequests[i].market_code));

                    LogAndPrintInfo(string.Format("查询市场：\"{0}\"下代码完成", reqKlineRequests[i].market_code));

                    //必须记得资源释放
                    H5SdkHelper.ResponseDispose(operateReply.HsCommMessage);
                }
            }

            // Same merging rule as QueryCodeByRangeHandle: any error line sets error_no to -1,
            // while body still carries every record that was retrieved.
            return new QuoteMonitorResponse
            {
                error_no = !string.IsNullOrEmpty(logErrorInfo.ToString()) ? -1 : 0,
                reply_info = logErrorInfo.ToString(),
                body = JsonConvert.SerializeObject(parsedResultRecords),
            };
        }

        /// <summary>
        /// 市场快照请求
        /// </summary>
        /// <param name="requestBody"></param>
        /// <returns></returns>
        private QuoteMonitorResponse QueryMarketSnapShotHandle(object requestBody)
        {
            // Each non-empty market code is queried in turn, and all of their snapshots are merged
            // into one list.
            List<SubscribeRequest> querySnapShotMarket =
                JsonConvert.DeserializeObject<List<SubscribeRequest>>(requestBody.ToString());

            List<H5SdkSnapshot> parsedResultRecords = new List<H5SdkSnapshot>();

            LogAndPrintInfo(string.Format("开始查询市场行情快照"));

            for (int i = 0; i < querySnapShotMarket.Count; i++)
            {
                string h5SdkMarketInfo = querySnapShotMarket[i].market_code;

                if (!string.IsNullOrEmpty(h5SdkMarketInfo))
                {
                    LogAndPrintInfo(string.Format("开始查询市场：\"{0}\"下所有代码", h5SdkMarketInfo));

                    QueryResultResponse queryResultResponse =
                        DataHandleHelper.QueryMarketSnapshotHandle(h5Session, h5SdkMarketInfo);

                    // A failed market is only logged; the code below still reads its result.
                    if (queryResultResponse.QueryResponse.error_no == -1)
                    {
                        LogAndPrintInfo(string.Format("查询市场：\"{0}\"下失败,原因：\"{1}\"", h5SdkMarketInfo, queryResultResponse.QueryResponse.reply_info));
                    }

                    List<H5SdkSnapshot> tempParsedResultRecords = (List<H5SdkSnapshot>)queryResultResponse.ResultResponse;

                    if (tempParsedResultRecords.Count > 0)
                        parsedResultRecords.AddRange(tempParsedResultRecords);

                    LogAndPrintInfo(string.Format("查询市场：\"{0}\"下所有代码完成,数量为{1}", h5SdkMarketInfo, tempParsedResultRecords.Count));
                }
            }

            // error_no is always 0 here, and reply_info reports how many snapshots were collected
            // across all markets.
            return new QuoteMonitorResponse
            {
                error_no = 0,
                reply_info = string.Format("查询市场请求数量：\"{0}\"完成", parsedResultRecords.Count),
                body = JsonConvert.SerializeObject(parsedResultRecords),
            };
        }

        #endregion 数据处理函数

        #region 进程中队列处理

        /// <summary>
        /// 处理请求响应模式的响应消息
        /// </summary>
        /// <param name="subMsg"></param>
        private void RequestModeHandle(string subMsg)
        {
            // Dispatches on the function_id string. Every path ends in exactly one SendFrame
            // below, which keeps the REP socket's receive-then-send alternation intact.
            LogAndPrintInfo(string.Format("收到业务请求\"{0}\"。", subMsg));

            QuoteMonitorResponse response = new QuoteMonitorResponse();
            // An empty frame gets an error reply without any attempt to parse it.
            if (string.IsNullOrEmpty(subMsg))
            {
                response.error_no = -1;
                response.reply_info = "收到空数据";
            }
            else
            {
                #region 请求解析交付处理

                //反序列化获得请求对象
                QuoteMonitorRequest quoteMonitorRequest =
                    JsonConvert.DeserializeObject<QuoteMonitorRequest>(subMsg);

                string functionId = quoteMonitorRequest.function_id;

                // prams is kept as a raw object, and each handler re-parses its text into the list
                // type it expects.
                object requestBody = quoteMonitorRequest.prams;

                LogAndPrintInfo(string.Format("处理请求,类型{0}", functionId));

                // The code and market handlers take 1 for subscribe and 2 for unsubscribe,
                // matching the function id pairs below.
                if (functionId == "HSFID_SUBSCRIBE")
                {
                    response = SubScribeCodeHandle(requestBody, 1);//订阅
                }
                else if (functionId == "HSFID_UNSUBSCRIBE")
                {
                    response = SubScribeCodeHandle(requestBody, 2);//退订
                }
                else if (functionId == "HSFID_MARKET_SUBSCRIBE")
                {
                    response = SubScribeMarketHandle(requestBody, 1);//订阅市场
                }
                else if (functionId == "HSFID_MARKET_UNSUBSCRIBE")
                {
                    response = SubScribeMarketHandle(requestBody, 2);//退订市场
                }
                else if (functionId == "HSFID_SNAPSHOT_REQUEST")
                {
                    response = QueryCodeSnapshotHandle(requestBody);
                }
                else if (functionId == "HSFID_KLINE_REQUEST")
                {
                    response = QueryCodeByRangeHandle(requestBody);
                }
                else if (functionId == "HSFID_MARKET_KLINE_REQUEST")
                {
                    response = QueryMarketByRangeHandle(requestBody);
                }
                else if (functionId == "HSFID_MARKET_SNAPSHOT_REQUEST")
                {
                    response = QueryMarketSnapShotHandle(requestBody);
                }
                else
                {
                    // Any function id not listed above gets an error reply, but the socket still
                    // answers it.
                    response.error_no = -1;
                    response.reply_info = "未知请求类型";
                }
                #endregion
            }

            #region 发出响应
            var jsonStringResponse = JsonConvert.SerializeObject(response);

            // Sent before logging, so the client is not kept waiting by log writes.
            requestModeSocket.SendFrame(jsonStringResponse);

            if (response.error_no == -1)
            {
                LogAndPrintInfo(string.Format("响应\"{0}\"", response.reply_info));
            }
            else
            {
                LogAndPrintInfo(string.Format("响应请求数据成功"));
            }
            LogHelper.LogInfo(jsonStringResponse);
            #endregion
        }

        /// <summary>
        /// 处理实时队列里面的消息
        /// </summary>
        private void HandleMessageFromRealTimeQueue()
        {
            // Mirrors HandleMessageFromSubQueue. Each real-time message is published when publish
            // mode is on, any exception is logged, and the message is always released in the
            // finally block.
            foreach (IHsCommMessage parsedRealTimeHsComMessage in realTimeHsCommMessages.GetConsumingEnumerable())
            {
                try
                {
                    RealTimeHsCommMessageHandle(parsedRealTimeHsComMessage);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
                finally
                {
                    H5SdkHelper.ResponseDispose(parsedRealTimeHsComMessage);
                }
            }
        }

        #endregion 进程中队列处理

        #endregion 其他操作
    }
}
