/*
 * Drives the main window's bottom status bar. It shows the trade, quote and futures connection
 * states with their server addresses, a clock that ticks every second, the terminal-notice marquee
 * and the news-push feed. The constructor sets which parts are visible from the run mode, then
 * starts the timers and wires the connection events. Trade, quote, quote-auth and futures events
 * then update the bound properties and raise notifications. A 120-second timestamp per link limits
 * how often those notifications appear. Notices are queried from the securities API and drive the
 * marquee, the notice dialog and the command that opens notices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TORREBEX.Communication;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Community;
using QUABERIX.Component.Community.Common;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Execute = Bribebex.WPF.Core.Execute;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// Status-bar view model; every bound property goes through the base GetValue/SetValue pair, so
    /// setting it raises change notification for the view.
    /// </summary>
    public class BottomViewModel : Plugin
    {
        private Global _Global;
        private System.Timers.Timer _TimeTimer;
        private QuaberixCommunityNewsPush _Newspush;
        private AnnouncementWnd _AnnouncementWnd;
        /// <summary>
        /// Time of the last shown quote-connected notification, used as a 120-second throttle; it
        /// starts at construction, so no quote notification appears in the first two minutes.
        /// </summary>
        private DateTime _QSatetime = DateTime.Now;
        /// <summary>
        /// Same 120-second throttle for the trade link, reset only when a trade-connected
        /// notification is actually shown.
        /// </summary>
        private DateTime _TSatetime = DateTime.Now;
        private HsMarquee _HsMarquee;
        /// <summary>
        /// Polls once per second for a connected quote server when none was found at startup; it is
        /// started only by InitStatus and stopped by CheckQuoteConnected.
        /// </summary>
        private System.Timers.Timer _ConnectTimer;
        private MarketMonitorStrategyData _MarketMonitorStrategydata;
        private string F3Path;
        /// <summary>
        /// Set once the custom CSV import has run, so later quote-data-initialized events do not
        /// import it again.
        /// </summary>
        private bool _IsLoaded;
        public BottomViewModel()
        {
            _Global = (Global)IoC.Get<TradeApi.IGlobal>();

            // Visibility flags are computed before the Init calls because InitStatus reads
            // IsShowQuoteBar to decide whether to look at the quote link at all.
            IsShowQuoteBar = !_Global.IsQuoteOfflineMode() && !Global.IsSwapMode;
            IsShowNotice = !SecuUser.IsWithoutDataBase && !Global.IsOTCSwapMode && !Global.IsOTCDirectMode && Global.RunMode != RunMode.LongYuan && !Global.IsSwapMode;
            IsShowFutureConnect = !Global.IsQryMode && !Global.IsOTCSwapMode && !Global.IsOTCDirectMode && Global.RunMode != RunMode.LongYuan && !Global.IsSwapMode;
            // The monitor detail shows under the same conditions as the futures link, and
            // additionally not in lite/no-quote run modes or THybrid.
            IsShowMonitorDetail = !Global.IsQryMode && !Global.IsOTCSwapMode && !Global.IsOTCDirectMode && Global.RunMode != RunMode.LongYuan && !Global.IsSwapMode && !Global.RunMode.IsLiteOrNoQuote() && Global.RunMode != RunMode.THybrid;

            // System.Timers.Timer raises Elapsed on a pool thread, so TimeNow is refreshed off the
            // UI thread once a second.
            _TimeTimer = new System.Timers.Timer(1000);
            _TimeTimer.Elapsed += ATimeTimer_Elapsed;
            _TimeTimer.AutoReset = true;
            _TimeTimer.Start();

            // The connect timer must exist before InitStatus, which may start it; AutoReset is
            // left at its default of true, so it repeats until CheckQuoteConnected stops it.
            _ConnectTimer = new System.Timers.Timer(1000);
            _ConnectTimer.Elapsed += ConnectTimer_Elapsed;
            // InitStatus reads the current link states before InitQuote and InitTrade subscribe to
            // later changes.
            this.InitStatus();
            this.InitTradeAddress();
            this.InitQuote();
            this.InitTrade();

            EventAggregator.GetEvent<PubSubEvent<FutureLoginMessage>>().Subscribe(OnFutureLoginMessage);

            this.InitMarketInfo();
            this.LoadMonitorData();
        }
        /// <summary>
        /// News-push wiring happens here instead of the constructor because it looks up a control
        /// inside View's visual tree.
        /// </summary>
        public override void OnOpened()
        {
            this.InitNews();
        }
        public bool IsShowQuoteNewsPush { get => GetValue<bool>(() => IsShowQuoteNewsPush); set => SetValue(() => IsShowQuoteNewsPush, value); }
        public bool IsShowQuoteBar { get => GetValue<bool>(() => IsShowQuoteBar); set => SetValue(() => IsShowQuoteBar, value); }
        public bool IsShowFutureConnect { get => GetValue<bool>(() => IsShowFutureConnect); set => SetValue(() => IsShowFutureConnect, value); }
        public bool IsShowMonitorDetail { get => GetValue<bool>(() => IsShowMonitorDetail); set => SetValue(() => IsShowMonitorDetail, value); }
        public List<List<MarketInfoKey>> MarketInfoList { get => GetValue<List<List<MarketInfoKey>>>(() => MarketInfoList); set => SetValue(() => MarketInfoList, value); }
        public StationStatus TradeConnect { get => GetValue<StationStatus>(() => TradeConnect); set => SetValue(() => TradeConnect, value); }
        public StationStatus QuoteConnect { get => GetValue<StationStatus>(() => QuoteConnect); set => SetValue(() => QuoteConnect, value); }
        public StationStatus FutureConnect { get => GetValue<StationStatus>(() => FutureConnect); set => SetValue(() => FutureConnect, value); }
        public string TimeNow { get => GetValue<string>(() => TimeNow); set => SetValue(() => TimeNow, value); }
        public string TradeAddressInfo { get => GetValue<string>(() => TradeAddressInfo); set => SetValue(() => TradeAddressInfo, value); }
        public string FutuAddressInfo { get => GetValue<string>(() => FutuAddressInfo); set => SetValue(() => FutuAddressInfo, value); }
        public string QuoteAddressInfo { get => GetValue<string>(() => QuoteAddressInfo); set => SetValue(() => QuoteAddressInfo, value); }

        public bool HasNewNotice
        {
            get { return GetValue<bool>(() => HasNewNotice); }
            set { SetValue(() => HasNewNotice, value); }
        }
        public bool IsNoticeInited { get => GetValue<bool>(() => IsNoticeInited); set => SetValue(() => IsNoticeInited, value); }
        public bool IsShowNotice { get => GetValue<bool>(() => IsShowNotice); set => SetValue(() => IsShowNotice, value); }
        /// <summary>
        /// Each read of a command property builds a new command instance around the same handler.
        /// </summary>
        public RelayCommand<ExCommandParameter> MouseDoubleClickCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>((a) =>
                {
                    // The argument is null-checked before anything runs, and OTC swap mode ignores
                    // the double-click entirely.
                    if (a != null && !Global.IsOTCSwapMode)
                    {
                        // Switches to the quote menu only when it is not already current, so a
                        // repeat double-click does not publish a second menu switch.
                        if (Global.UserConfig.GetItem("MenuID").Value != Bribebex.PBOXFAST.Infrastructure.Constant.MENU_QUOTE)
                        {
                            Global.UserConfig.SetItem("MenuID", Bribebex.PBOXFAST.Infrastructure.Constant.MENU_QUOTE);
                            EventAggregator.GetEvent<PubSubEvent<SwitchMenuMessage>>().Publish(new SwitchMenuMessage() { MenuId = Bribebex.PBOXFAST.Infrastructure.Constant.MENU_QUOTE });
                        }
                        // The event args are expected to be a market-index double-click; the
                        // clicked product becomes the code of a minute chart shown as the
                        // specified chart.
                        var arg = a.EventArgs as QuaberixQuoteMarketIndexDoubleClickArgs;
                        EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Publish(new MarketChartMessage() { QuoteCode = arg.Product, EventType = EventType.OnBtnClick, MarketMenuType = MarketMenuType.MINUTE_CHART, IsSpecifyChart = true, LastMarketMenuType = MarketMenuType.Optional });
                    }
                });
            }
        }
        public ICommand NoticeCommand
        {
            get
            {
                // Clicks are ignored until InitTerminalNotice has finished, whether it succeeded
                // or not.
                return new DelegateCommand(() =>
                {
                    if (IsNoticeInited)
                    {
                        OnNotice();
                    }
                });
            }
        }
        public ICommand MouseClickCommand
        {
            get
            {
                return new DelegateCommand<string>(OnMouseClick);
            }
        }
        public ICommand NoticeMouseDoubleClickCommand
        {
            get
            {
                return new DelegateCommand(OnNoticeMouseDoubleClick);
            }
        }
        public ICommand ShowMonitorDetailCommand
        {
            get
            {
                return new DelegateCommand(() => { OnShowMonitorDetail(); });
            }
        }
        /// <summary>
        /// Opens the notice dialog modally; with infos given, the dialog's list is rebuilt from
        /// them, otherwise the dialog keeps whatever list it creates itself.
        /// </summary>
        public void OnNotice(IEnumerable<TerminalNoticeQryResponse> infos = null)
        {
            // Clearing HasNewNotice first means opening the dialog always counts as the notices
            // having been seen.
            HasNewNotice = false;
            TerminalNoticeQueryViewModel tnVM = new TerminalNoticeQueryViewModel();
            if (infos != null)
            {
                tnVM.NoticeList = new ObservableCollection<TerminalNoticeInfo>();
                foreach (TerminalNoticeQryResponse tnmodel in infos)
                {
                    TerminalNoticeInfo tniVM = new TerminalNoticeInfo();
                    tniVM.NoticeQryInfo = tnmodel;
                    // Content type '1' marks a notice whose body is a web address: a browser page
                    // plugin is attached and pointed at the trimmed content.
                    if (tnmodel.NoticeContentType == '1')
                    {
                        tniVM.WebPagePlugin = IoC.Get<IPage>("NoticeBrowserPageViewModel");
                        tniVM.WebPagePlugin.Url = tnmodel.BullContent.Trim();
                    }
                    tnVM.NoticeList.Add(tniVM);
                }
            }
            WindowManager.ShowDialog(tnVM, null, true);
        }

        /// <summary>
        /// A click on a station label opens the network delay monitor for that station; a null
        /// station does nothing.
        /// </summary>
        public void OnMouseClick(string station)
        {
            if (station == null)
            {
                return;
            }
            bool isQuote = false;
            // The station counts as the quote server only when its text equals the current
            // QuoteAddressInfo; any other text, including the trade address, is treated as the
            // trade server.
            if (station.Equals(QuoteAddressInfo))
            {
                isQuote = true;
            }
            NetworkDelayMonitorViewModel nviewModel = new NetworkDelayMonitorViewModel(station, isQuote);
            WindowManager.ShowDialog(nviewModel, null, true);
        }

        /// <summary>
        /// 鼠标双击事件-双击显示终端公告
        /// </summary>
        public async void OnNoticeMouseDoubleClick()
        {
            // Queries both notice publish types through QueryTerminalNotice; an error is logged
            // and nothing opens, and an empty result also opens nothing.
            var result = await QueryTerminalNotice();
            if (result.HasError)
            {
                LogHelper.LogError("查询终端公告抛出异常" + result.ErrorInfo);
                return;
            }

            if (result.Result.Count > 0)
            {
                OnNotice(result.Result);
            }
        }
        /// <summary>
        /// 双击显示精细监控详情
        /// </summary>
        public void OnShowMonitorDetail()
        {
            // The dialog gets the strategy data that LoadMonitorData built in the constructor.
            MarketMonitorDetailViewModel monitordetailViewmodel = new MarketMonitorDetailViewModel(_MarketMonitorStrategydata);
            WindowManager.ShowDialog(monitordetailViewmodel, null, true);
        }

        //调整公告滚动栏宽度
        private void UpdateMarqueeWidth()
        {
            // Visual-tree lookups and width changes must run on the UI thread; this also caches
            // the marquee control that UpdateNoticeMarquee writes to.
            Execute.OnUIThread(() =>
            {
                _HsMarquee = VisualTreeOper.FindFirstVisualChild<HsMarquee>(View, "HsMarquee");
                var panelWidth = VisualTreeOper.FindFirstVisualChild<System.Windows.Controls.Grid>(View, "RootGrid").ActualWidth;
                //此处宽度计算为减去文本控件、左边界、右边界的宽度

                var leftElasticityWidth = 907;
                var rightElasticityWidth = 287;
                var rightboundWidth = 47;
                // For example, a root grid 1500 wide gives 1500 − 907 − 287 − 47 = 259; a grid
                // 1200 wide gives −41, so the fallback width of 35 is used.
                var width = panelWidth - leftElasticityWidth - rightElasticityWidth - rightboundWidth;
                _HsMarquee.Width = width <= 0 ? 35 : width;
            });
        }
        #region 初始化个数
        /// <summary>
        /// 初始化新闻
        /// </summary>
        private void InitNews()
        {
            // The news push is wired only when the saved setting turns it on; otherwise _Newspush
            // stays null and its handlers are never attached.
            IsShowQuoteNewsPush = SettingService.Read<bool>("IsShowQuoteNewsPush");
            if (IsShowQuoteNewsPush)
            {
                _Newspush = VisualTreeOper.FindFirstVisualChild<QuaberixCommunityNewsPush>(View, "_Newspush");
                _Newspush.MouseLeftClick += _Newspush_MouseLeftClick;
                _Newspush.NewsPublished += _Newspush_NewsPublished;
                _Newspush.HistoryNewsLoaded += _Newspush_HistoryNewsLoaded;
            }
        }

        /// <summary>
        /// 初始化网关状态
        /// </summary>
        private void InitStatus()
        {
            // 交易接口连接状态
            var t2 = UcfContext.T2;
            // Takes a one-time snapshot of the trade link; later changes arrive through the
            // OnClose/OnRegister handlers set in InitTrade.
            TradeConnect = t2.Connected ? StationStatus.Success : StationStatus.Failed;

            // 行情接口连接状态
            if (IsShowQuoteBar)
            {
                // The null-conditional count makes a missing server list count as not connected,
                // which falls through to the one-second polling timer.
                var isQuoteConnected = QuaberixContext.QuoteAdapter.ConnectedServers?.Count > 0;
                if (isQuoteConnected)
                {
                    OnQuoteStatusChanged();
                }
                else
                {
                    _ConnectTimer.Start();
                }
            }
            // The futures link always starts as failed; only InitFuture, run after a futures login
            // message, sets it to success.
            FutureConnect = StationStatus.Failed;
        }

        /// <summary>
        /// 初始化交易网关地址
        /// </summary>
        private void InitTradeAddress()
        {
            // The address text has the form "name ip:port", built from the trade station entry
            // matching the current server address.
            var currConfigItem = SettingService.ReadCurrentTradeStation(UcfContext.T2.ServerAddress);
            TradeAddressInfo = $"{currConfigItem.Name} {currConfigItem.GetAttribute("ip")}:{currConfigItem.GetAttribute("port")}";
        }

        /// <summary>
        /// 初始化交易网关
        /// </summary>
        private void InitTrade()
        {
            var t2 = UcfContext.T2;
            // On close, the link is re-read and marked failed only if it really is down; the
            // warning is suppressed while within 120 seconds of the last shown success
            // notification or of construction.
            t2.OnClose += delegate
            {
                var isConnected = t2.Connected;

                if (!isConnected)
                {
                    TradeConnect = StationStatus.Failed;
                    if ((DateTime.Now - _TSatetime).TotalSeconds > 120)
                    {
                        Notification.Warn("交易连接断开");
                    }
                }
            };
            // On register, the status and address are refreshed because the client may have
            // re-registered on a different station.
            t2.OnRegister += delegate
            {
                var isConnected = t2.Connected;

                if (isConnected)
                {
                    TradeConnect = StationStatus.Success;
                    var currConfigItem = SettingService.ReadCurrentTradeStation(t2.ServerAddress);
                    TradeAddressInfo = $"{currConfigItem.Name} {currConfigItem.GetAttribute("ip")}:{currConfigItem.GetAttribute("port")}";

                    // For example, if the link comes back 130 seconds after the timestamp, the
                    // success note shows and the timestamp resets; a drop 65 seconds later then
                    // raises no warning.
                    if ((DateTime.Now - _TSatetime).TotalSeconds > 120)
                    {
                        Notification.Success("交易连接已建立");
                        _TSatetime = DateTime.Now;
                    }

                    // Other modules are told that the trade link has been re-established on every
                    // successful register, even when the notification itself was throttled.
                    EventAggregator.GetEvent<PubSubEvent<ReconnectMessage>>().Publish(new ReconnectMessage());
                }
            };
        }
        /// <summary>
        /// 初始化行情
        /// </summary>
        private void InitQuote()
        {
            //行情连接状态
            QuaberixContext.QuoteAdapter.OnServerStatusChanged += (s, server, status) =>
            {
                // A null server means the event did not name one, so the first connected server at
                // the current quote level is used instead.
                if (server == null)
                {
                    var conntectedSvrs = QuaberixContext.QuoteAdapter.ConnectedServers.Where(c =>
                    c.QuoteLevel == (IsQuoteLevel1() ? QuoteLevel.Level1 : QuoteLevel.Level2));
                    server = conntectedSvrs?.FirstOrDefault();
                }
                if (server != null && server.Status == SessionStatus.FAILED)
                {
                    // A failure changes state and warns only when the link was previously marked
                    // successful, so repeated failure events do not repeat the warning.
                    if (QuoteConnect == StationStatus.Success)
                    {
                        QuoteConnect = StationStatus.Failed;
                        if ((DateTime.Now - _QSatetime).TotalSeconds > 120)
                        {
                            Notification.Warn("行情连接已断开");
                        }
                    }
                    //show icon is quote level
                    PublishQuoteLevel(IsQuoteLevel1() ? QuoteLevel.Level1 : QuoteLevel.Level2);
                }
                else if (server != null && server.Status == SessionStatus.SUCCESS)
                {
                    // Mirrors the failure branch: success is recorded, and possibly announced,
                    // only on a transition from failed.
                    if (QuoteConnect == StationStatus.Failed)
                    {
                        QuoteConnect = StationStatus.Success;
                        if ((DateTime.Now - _QSatetime).TotalSeconds > 120)
                        {
                            Notification.Success("行情连接已建立");
                            _QSatetime = DateTime.Now;
                        }
                    }
                    QuoteAddressInfo = $"{server.PeerIP}:{server.PeerPort}";

                    var key = server.QuoteLevel == QuoteLevel.Level1 ? "QuoteServer_1" : "QuoteServer_2";
                    // The address is saved under the key for the server's own level,
                    // "QuoteServer_1" or "QuoteServer_2"; other handlers read back the level-1
                    // entry.
                    _Global.UserConfig.SetItem(key, $"{server.PeerIP}:{server.PeerPort}");

                    PublishQuoteLevel(IsQuoteLevel1() ? QuoteLevel.Level1 : QuoteLevel.Level2);

                }
            };
            //行情鉴权状态
            QuaberixContext.QuoteAdapter.OnUserAuthChanged += (s, info) =>
            {
                // Auth messages are shown only when the warning setting is on, but the address and
                // level are refreshed either way.
                if (SettingService.Read<bool>("IsShowAuthWarn"))
                {
                    Notification.Warn(info);
                }
                // After an auth change the shown address falls back to the saved level-1 server.
                QuoteAddressInfo = _Global.UserConfig.GetItem("QuoteServer_1").Value;
                PublishQuoteLevel(IsQuoteLevel1() ? QuoteLevel.Level1 : QuoteLevel.Level2);
            };
            //二级行情退出登录
            QuaberixContext.QuoteAdapter.OnL2LoginOut += (s, server, type, ex) =>
            {
                // Server-forced logouts append a fixed forced-logout suffix; otherwise the
                // handler's ex argument is appended to the message.
                Notification.Warn($"您的账户已在其他终端上登录，如非本人操作，请立即修改登录密码并联系营业网点；如哟疑问，请拨打客服电话：400-000-0000。{(type == L2LoginOutType.Server ? "（强制登出）" : ex)}");
                QuoteAddressInfo = _Global.UserConfig.GetItem("QuoteServer_1").Value;
                // After a level-2 logout the bar is told to show level 1 regardless of what
                // IsQuoteLevel1 would report.
                PublishQuoteLevel(QuoteLevel.Level1);
            };

            //EOD静态数据加载完成
            QuaberixContext.QuoteAdapter.OnQuoteDataInitialized += (s, eodCodes) =>
            {
                // The custom CSV import runs at most once per view model, on the first
                // quote-data-initialized event after the setting is enabled.
                if (SettingService.Read<bool>("IsImportCustomData") && !_IsLoaded)
                {
                    ImportCSVData();
                    _IsLoaded = true;
                }
            };
        }
        /// <summary>
        /// 初始化期货行情
        /// </summary>
        private void InitFuture()
        {
            var config = SettingService.ReadCurrentFutureStation();
            FutuAddressInfo = $"{config.Name} {config.GetAttribute("ip")}:{config.GetAttribute("port")}";
            FutureConnect = StationStatus.Success;

            //期货行情连接状态
            if (FutuUser.Api is CTPApi ctp)
            {
                ctp.Connected += delegate
                {
                    FutureConnect = StationStatus.Success;
                    Notification.Success("期货行情连接已建立");
                };
                ctp.Disconnected += delegate
                {
                    FutureConnect = StationStatus.Failed;
                    Notification.Warn("期货行情连接已断开");
                };
            }
            else if (FutuUser.Api is FutuUFTApi uft)
            {
                var t2 = uft.T2;

                t2.OnClose += delegate
                {
                    var isConnected = t2.Connected;

                    if (!isConnected)
                    {
                        FutureConnect = StationStatus.Failed;
                        Notification.Warn("期货行情连接已断开");
                    }
                };
                t2.OnRegister += delegate
                {
                    var isConnected = t2.Connected;

                    if (isConnected)
                    {
                        FutureConnect = StationStatus.Success;
                        Notification.Success("期货行情连接已建立");
                    }
                };
            }
        }
        #endregion
        #region 执行方法
        /// <summary>
        /// Sends the request with publish type '2', then reuses the same request object with type
        /// '0' and appends the second list to the first reply.
        /// </summary>
        private async Task<Reply<TerminalNoticeQryResponse>> QueryTerminalNotice()
        {
            var request = new TerminalNoticeQryRequest(SecuUser);
            request.NoticePublishType = '2';

            var reply = await SecuUser.Api.QueryTerminalNotice(request);
            // If the first query fails, its error reply is returned without a second query; if the
            // second fails, its reply is returned and the first results are dropped.
            if (!reply.HasError)
            {
                request.NoticePublishType = '0';
                var reply2 = await SecuUser.Api.QueryTerminalNotice(request);
                if (!reply2.HasError)
                {
                    reply.Result.AddRange(reply2.Result);
                }
                else
                {
                    return reply2;
                }
            }
            return reply;
        }

        /// <summary>
        /// Loads notices at startup: it updates the marquee width and text, then opens the dialog
        /// for any notice not yet confirmed.
        /// </summary>
        public async Task InitTerminalNotice()
        {
            try
            {
                // These skip conditions match those that hide the notice area in the constructor.
                if (SecuUser.IsWithoutDataBase || Global.IsOTCSwapMode || Global.IsOTCDirectMode || Global.IsSwapMode || Global.RunMode == RunMode.LongYuan)
                {
                    return;
                }
                var result = await QueryTerminalNotice();
                if (result.HasError)
                {
                    UcfContext.LogDebug(result.ErrorInfo, "InitTerminalNote");
                    return;
                }
                UpdateMarqueeWidth();
                UpdateNoticeMarquee(result.Result);
                // A ConfirmStatus other than '1' counts as unconfirmed; for example, statuses '1',
                // '0' and '2' yield two notices for the dialog.
                var unConfirmList = result.Result.Where(i => i.ConfirmStatus != '1');
                if (unConfirmList.Count() > 0)
                {
                    OnNotice(unConfirmList);
                }
            }
            catch (Exception e)
            {
                UcfContext.LogError(e.Message, "InitTerminalNote");
            }
            finally
            {
                // Set in finally so that the notice command becomes usable after a skip, an error
                // reply or an exception alike.
                IsNoticeInited = true;
            }
        }

        /// <summary>
        /// With no list given, the notices are queried again; async void means callers cannot await
        /// it, and query errors are only logged.
        /// </summary>
        public async void UpdateNoticeMarquee(List<TerminalNoticeQryResponse> result = null)
        {
            if (result == null)
            {
                var reply = await QueryTerminalNotice();
                if (reply.HasError)
                {
                    LogHelper.LogError("查询终端公告抛出异常" + reply.ErrorInfo);
                    return;
                }
                result = reply.Result;
            }
            string noticeMarqueeContent = string.Empty;
            for (int i = 0; i < result.Count; i++)
            {
                // Titles are joined with a spacer between them and none before the first, so
                // titles A, B and C become A, spacer, B, spacer, C.
                noticeMarqueeContent = $"{noticeMarqueeContent}{(string.IsNullOrEmpty(noticeMarqueeContent) ? result[i].BullTitle : $" 　  {result[i].BullTitle}")}";
            }
            Execute.OnUIThread(() =>
            {
                // Writes to the marquee cached by UpdateMarqueeWidth, so that method must have run
                // first, as InitTerminalNotice does.
                _HsMarquee.Content = noticeMarqueeContent;
            });
        }

        private void ATimeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Formats the current time as 24-hour HH:mm:ss for the clock.
            TimeNow = $"{DateTime.Now:HH:mm:ss}";
        }

        private void ConnectTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CheckQuoteConnected();
        }

        private void CheckQuoteConnected()
        {
            // Once any quote server is connected, the status is filled in and polling stops; until
            // then each tick does nothing.
            if (QuaberixContext.QuoteAdapter.ConnectedServers?.Count > 0)
            {
                OnQuoteStatusChanged();
                _ConnectTimer.Stop();
            }
        }

        /// <summary>
        /// 初始化行情数据
        /// </summary>
        private void InitMarketInfo()
        {
            // A single row of four blocks, each pairing a display name with a block code and a
            // quote type code for the market index bar.
            MarketInfoList = new List<List<MarketInfoKey>> {
                new List<MarketInfoKey> {
                    new MarketInfoKey { BlockName = "指数", BlockCode = "BLOCK_CODE_F9", HqTypeCode = "ZS" },
                    new MarketInfoKey { BlockName = "行业", BlockCode = "BLOCK_CODE_HYBK", HqTypeCode = "GP" },
                    new MarketInfoKey { BlockName = "概念", BlockCode = "BLOCK_CODE_GNBK", HqTypeCode = "ZS" },
                    new MarketInfoKey { BlockName = "沪深", BlockCode = "BLOCK_CODE_A2", HqTypeCode = "GP" }
                }
            };
        }
        private void LoadMonitorData()
        {
            // Loads the strategies and their trigger records, then starts message handling, in
            // that order, before the detail dialog can be opened.
            _MarketMonitorStrategydata = new MarketMonitorStrategyData();
            _MarketMonitorStrategydata.LoadMonitorData();
            _MarketMonitorStrategydata.LoadTriggerRecords();
            _MarketMonitorStrategydata.MsgHandle();
        }
        /// <summary>
        /// History loads and new publications both append their news list to the same control.
        /// </summary>
        private void _Newspush_HistoryNewsLoaded(object sender, QuaberixCommunityNewsRefreshedEventArgs e)
        {
            _Newspush.AddNewsList(e.NewsList);
        }

        private void _Newspush_NewsPublished(object sender, QuaberixCommunityNewsRefreshedEventArgs e)
        {
            _Newspush.AddNewsList(e.NewsList);
        }

        /// <summary>
        /// Only clicks whose original source is a News item are handled; others are ignored.
        /// </summary>
        private void _Newspush_MouseLeftClick(object sender, RoutedEventArgs e)
        {
            var news = e.OriginalSource as QUABERIX.Component.Community.Common.News;
            if (news == null)
            {
                return;
            }

            var content = news.Content;
            // One announcement window is reused: the first click creates it, and later clicks load
            // new content into it while it is still open.
            if (_AnnouncementWnd == null)
            {
                _AnnouncementWnd = new AnnouncementWnd(content, news.Title);
                _AnnouncementWnd.Owner = GetOwner();
                _AnnouncementWnd.Closed += Wnd_Closed;

                _AnnouncementWnd.Show();
            }
            else
            {
                _AnnouncementWnd.OpenContent(content, news.Title);
                _AnnouncementWnd.Show();
            }
        }

        private Window GetOwner()
        {
            Window _owner = null;
            // Picks the window marked "MainWindow" as owner; if several match the last one wins,
            // and with none the owner is null.
            foreach (Window temp in Application.Current.Windows)
            {
                if (temp is CWindow && (temp as CWindow).WindowSign == "MainWindow")
                {
                    _owner = (temp as CWindow);
                }
            }
            return _owner;

        }

        /// <summary>
        /// Clearing the reference makes the next news click create a fresh window once the old one
        /// has closed.
        /// </summary>
        private void Wnd_Closed(object sender, EventArgs e)
        {
            _AnnouncementWnd = null;
        }
        #endregion

        #region 事件
        private bool IsQuoteLevel1()
        {
            // Asks the adapter for the level of one fixed code; any answer other than Level2
            // counts as level 1.
            var qLevel = QuaberixContext.QuoteAdapter.GetQuoteLevel("000001");
            if (qLevel != (int)QuoteLevel.Level2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Broadcasts the level so other views can show the matching level indicator.
        /// </summary>
        private void PublishQuoteLevel(QuoteLevel level)
        {
            EventAggregator.GetEvent<PubSubEvent<QuoteLevelMessage>>().Publish(new QuoteLevelMessage()
            {
                QuoteLevel = level
            });
        }

        private void OnQuoteStatusChanged()
        {
            try
            {
                // Keeps only servers with at least one exchange at the current quote level, then
                // takes the first of them.
                var conntectedSvrs = QuaberixContext.QuoteAdapter.ConnectedServers.Where(c =>
                    c.Exchanges.Exists(e => e.QuoteLevel == (IsQuoteLevel1() ? QuoteLevel.Level1 : QuoteLevel.Level2)));

                if (conntectedSvrs != null)
                {
                    var server = conntectedSvrs.FirstOrDefault();
                    // No matching server, or one whose status is not SUCCESS, both show as failed.
                    QuoteConnect = server == null ? StationStatus.Failed :
                        (server.Status == SessionStatus.SUCCESS ? StationStatus.Success : StationStatus.Failed);

                    // In quote offline mode the address text is left unchanged; otherwise it is
                    // "ip:port" or empty when no server matched.
                    if (!_Global.IsQuoteOfflineMode())
                    {
                        QuoteAddressInfo = server == null ? string.Empty : $"{server.PeerIP}:{server.PeerPort}";
                    }
                }
                else
                {
                    QuoteConnect = StationStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading servers resets both the status and the address and
                // is logged.
                QuoteConnect = StationStatus.Failed;
                QuoteAddressInfo = string.Empty;
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogException(ex);
            }
        }
        private void OnFutureLoginMessage(FutureLoginMessage message)
        {
            InitFuture();
        }
        #endregion

        /// <summary>
        /// 导入CSV自定义行情数据文件
        /// </summary>
        private void ImportCSVData()
        {
            // The CSV source is the F3Path setting. When no file exists there, the import only
            // logs and returns.
            F3Path = SettingService.Read<string>("F3Path");
            if (!File.Exists(F3Path))
            {
                LogHelper.LogError("文件不存在");
                return;
            }

            Exception ex = null;
            DataTable dtCsv = new DataTable();
            // FileHelper fills the table and reports failure through its out exception, whose
            // message is logged.
            if (!FileHelper.ImportCSVFile(dtCsv, F3Path, out ex))
            {
                LogHelper.LogError($"数据读取失败,原因:{ex.Message}");
                return;
            }

            List<QuoteSnapshot> list = new List<QuoteSnapshot>();
            for (int i = 0; i < dtCsv.Rows.Count; i++)
            {
                try
                {
                    // Columns are read by position: product code, name, market code, market name;
                    // a row with fewer than four columns throws and lands in the catch below.
                    var prodCode = dtCsv.Rows[i][0].ToString();
                    var name = dtCsv.Rows[i][1].ToString();
                    var marketCode = dtCsv.Rows[i][2].ToString();
                    var marketName = dtCsv.Rows[i][3].ToString();

                    var quoteSnapshot = new QuoteSnapshot() { ProdCode = prodCode, Name = name, MarketCode = marketCode, MarketName = marketName };

                    list.Add(quoteSnapshot);
                    // The growing list is passed to the keyboard wizard registration after each
                    // row is added.
                    KeyboardWizardHandler.RegisterCustomQuoteSnapshots(list);
                }
                catch (Exception e)
                {
                    LogHelper.LogError($"数据读取失败,原因:{e.Message}");
                    // A failing row ends the import: rows before it have already been registered,
                    // and the final count is not logged.
                    return;
                }
            }

            // The logged count is the table's row count, which includes every row read from the
            // file.
            LogHelper.LogInfo($"导入{dtCsv.Rows.Count}条数据");
        }
    }
}
