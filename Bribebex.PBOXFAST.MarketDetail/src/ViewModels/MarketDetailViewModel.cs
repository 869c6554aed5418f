/*
 * Runs the market detail page as a plugin that switches between a stock list, a chart in trend or
 * technical mode, an option T-board, a ranking view, an F10 info page and trade or alert dialogs.
 * The constructor builds the child view models, the menu list and the hot key command. OnOpened
 * then selects the Optional menu, subscribes the message handlers and loads the adapter settings.
 * OnLoaded captures the view control and registers the keys. Menu clicks, hot keys, keyboard
 * wizard picks and bus messages all end in MenuSelectionChanged or in the chart and stock
 * children's state, while a few flags record where the user came from so GotoPreviousPage can step
 * back.
 */
namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    using TORREBEX.WPF.Controls;
    using TORREBEX.WPF.Core;
    using QUABERIX.Adapter.Communication.http;
    using QUABERIX.Adapter.Information;
    using QUABERIX.Common.IntentionManager;
    using QUABERIX.Common.Keys;
    using QUABERIX.Common.Models;
    using QUABERIX.Component.Information;
    using QUABERIX.Component.Quote;
    using QUABERIX.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PBOXFAST.Infrastructure.Quotes;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Bribebex.Core;
    using Bribebex.WPF.Core;
    using MessageBox = Bribebex.WPF.Core.MessageBox;

    /// <summary>
    /// 市场详情
    /// </summary>
    [Export("MarketDetailViewModel", typeof(Infrastructure.IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarketDetailViewModel : Plugin
    {
        #region 变量定义

        /// <summary>
        /// The view's UserControl, captured in OnLoaded; HotKeyCallBack reads its Visibility and
        /// calls Focus on it, so it holds null until the view has loaded.
        /// </summary>
        private UserControl curContextUc;
        /// <summary>
        /// Fetched once in the constructor and cast to the concrete Global; it supplies the user
        /// config read by GetCurrentMenuId, the main menu list used by H5QuoteCodeMessageFilter and
        /// OptionTLastQuoteCode used by OpenTrade on the T-board.
        /// </summary>
        private Infrastructure.Global tradeApiGlobal;
        /// <summary>
        /// Set true whenever F10 opens, from the menu or the hot key; the default branch of
        /// GotoPreviousPage keeps MarketChart.IsMRICode only while this is true, then resets it to
        /// false.
        /// </summary>
        private bool IsOpenOption;

        /// <summary>
        /// Set by OpenTrade and by the TBoard branch; the next back step that reaches this check
        /// goes to the Optional menu and clears it, so it takes effect once.
        /// </summary>
        private bool IsOpenConvertBond;

        /// <summary>
        /// Set by the buy or sell shortcut when its last key is an enter key; HotKeyCallBack clears
        /// it on its next call and skips that call, so exactly one hot key callback is dropped per
        /// set.
        /// </summary>
        private bool IsOpenFlashFromHeldOptionQuote;

        /// <summary>
        /// OnMarketChartMessage splits this on commas and turns the info panel on only when the
        /// chart's market code is one of the parts; with the constructor value the split gives a
        /// single part, "Exdata.Loading", so a match needs that exact market code.
        /// </summary>
        private string closeInfoExData;
        /// <summary>
        /// Copied from LastMarketMenuType of each handled chart message; when it is
        /// ComprehensiveRank, GotoPreviousPage returns to the ranking view once and sets it back to
        /// Optional.
        /// </summary>
        private MarketMenuType preMenuType;

        /// <summary>
        /// 系统配置
        /// </summary>
        private ConfigItem sysW6Item;

        // 用于线程安全的锁对象
        private readonly object menuLock = new object();

        /// <summary>
        /// 快捷键命令
        /// </summary>
        private readonly RegisterKeyCommand registerKeyCommand;
        #endregion

        #region 构造函数
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static MarketDetailViewModel()
        {
            // Runs once for the type, before the first instance is built, so QuaberixContext holds
            // the Models.MessageBox implementation before any instance of this view model exists.
            QuaberixContext.SetMessageBox(new Models.MessageBox());
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MarketDetailViewModel()
        {
            // No subscriptions happen here: bus handlers wait for OnOpened and key bindings for
            // OnLoaded, so only the children, the menu list and the key command exist after
            // construction.
            closeInfoExData = "Exdata.Loading";

            // 获取全局变量
            tradeApiGlobal = (Infrastructure.Global)IoC.Get<IGlobal>();

            // 实例化子ViewModel
            InitChildViewModel();

            // 初始化菜单
            InitMenu();

            // 快捷键注册
            registerKeyCommand = new RegisterKeyCommand(HotKeyCallBack);
        }
        #endregion

        #region 属性
        /// <summary>
        /// Child holding the current stock code in StockCodeKey and the quotation board state; most
        /// menu switches read its code or clear isQuotationBoard through
        /// OnIndividualStockSelected(false).
        /// </summary>
        public OptionalStockViewModel OptionalStock
        {
            get { return GetValue(() => OptionalStock); }
            set { SetValue(() => OptionalStock, value); }
        }

        /// <summary>
        /// Chart child; its IsValidCode guards every code copy in this class and its IsShowTrend
        /// decides whether the Trend or the Tech menu is selected.
        /// </summary>
        public MarketChartViewModel MarketChart
        {
            get { return GetValue(() => MarketChart); }
            set { SetValue(() => MarketChart, value); }
        }

        /// <summary>
        /// Not built in the constructor; the TBoard branch of MenuSelectionChanged creates it on
        /// first use and reuses it afterwards, so it stays null until then.
        /// </summary>
        public TBoardViewModel OptionTBoard
        {
            get { return GetValue(() => OptionTBoard); }
            set { SetValue(() => OptionTBoard, value); }
        }

        /// <summary>
        /// Built once in InitChildViewModel; the ranking view is fed by ComprehensiveRankMessage
        /// publications from the keyboard wizard handler rather than by direct calls here.
        /// </summary>
        public ComprehensiveRankViewModel ComprehensiveRank
        {
            get { return GetValue(() => ComprehensiveRank); }
            set { SetValue(() => ComprehensiveRank, value); }
        }

        /// <summary>
        /// Replaced by a fresh IPage from IoC each time OpenF10 runs, with its Redirect and Url set
        /// there.
        /// </summary>
        public IPage F10Plugin
        {
            get { return GetValue(() => F10Plugin); }
            set { SetValue(() => F10Plugin, value); }
        }

        /// <summary>
        /// Filled by InitMenu; every lookup uses FirstOrDefault on MenuType, so a lookup for TBoard
        /// returns null when the option trading setting left that entry out.
        /// </summary>
        public List<MarketMenu> MarketMenus
        {
            get { return GetValue(() => MarketMenus); }
            set { SetValue(() => MarketMenus, value); }
        }

        /// <summary>
        /// Many branches read SelectedMenu.MenuType directly, so it needs a value before the first
        /// hot key or menu switch; OnOpened gives it the Optional entry.
        /// </summary>
        public MarketMenu SelectedMenu
        {
            get { return GetValue(() => SelectedMenu); }
            set { SetValue(() => SelectedMenu, value); }
        }

        /// <summary>
        /// Each read builds a new RelayCommand around OnLoaded, so bindings that read the property
        /// twice get two distinct command objects.
        /// </summary>
        public ICommand OnLoadedCommand
        {
            get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnLoaded); }
        }

        /// <summary>
        /// Like OnLoadedCommand, returns a new RelayCommand around OnMenuSelectionChanged on every
        /// read.
        /// </summary>
        public ICommand MenuSelectionChangedCommand
        {
            get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnMenuSelectionChanged); }
        }
        #endregion

        #region 重载事件函数
        /// <summary>
        /// The order matters: the Optional menu is chosen and pushed as history first, the handlers
        /// subscribe next, and the system config item is loaded before the two Init calls that read
        /// its attributes.
        /// </summary>
        public override void OnOpened()
        {
            // InitMenu always adds an Optional entry, so this lookup finds an item and the history
            // push below gets a non-null symbol.
            SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Optional);

            //添加最近浏览历史记录
            IntentionManagerContext.Push(new Intention()
            {
                Symbol = SelectedMenu,
            });

            // Subscribes the three bus handlers each time OnOpened runs.
            OpenPage();

            // InitInformation, through InitSysVirtual, and InitImageCrude both read the IT and HV
            // attributes of this item, so they must stay after this line.
            sysW6Item = Global.SystemConfig.GetItem("$虚拟服务器");
            InitInformation();
            InitImageCrude();
        }

        /// <summary>
        /// 快捷键被触发时
        /// </summary>
        /// <param name="shortcut"></param>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // The result is true only for the three keys handled below, 锁盘, 买入 and 卖出; any other
            // shortcut returns false.
            bool result = false;
            if (shortcut.Key == "锁盘")
            {
                // Publishes a LockTradeMessage with IsLocked true for whichever modules subscribe
                // to it; nothing else changes here.
                EventAggregator.GetEvent<PubSubEvent<LockTradeMessage>>().Publish(new LockTradeMessage()
                {
                    IsLocked = true
                });
                result = true;
            }

            if (shortcut.Key == "买入")
            {
                // The value is split on '+' and the last piece is checked; for example
                // "Shift+Return" gives "Return", which is found in the literal list. The test is a
                // case-sensitive substring search in that one string, so "Return", "enter" and
                // "numenter" match while "Enter" does not. Split returns at least one element, so
                // LastOrDefault yields a string here.
                string[] sArray = shortcut.Value.Split('+');
                if ("enter,Return,numenter".Contains(sArray.LastOrDefault().Trim()))
                {
                    IsOpenFlashFromHeldOptionQuote = true;
                }
                // A synthetic Buy menu goes through MenuSelectionChanged, which calls OpenTrade
                // with its default side '1'; no history entry is pushed on this path.
                MenuSelectionChanged(new MarketMenu() { MenuType = MarketMenuType.Buy });
                result = true;
            }

            if (shortcut.Key == "卖出")
            {
                // 检查是否是回车触发
                string key = shortcut.Value.Split('+').LastOrDefault().Trim();
                // Same substring test as the buy shortcut: "Ctrl+numenter" sets the flag, "Ctrl+S"
                // does not.
                if ("enter,Return,numenter".Contains(key))
                {
                    IsOpenFlashFromHeldOptionQuote = true;
                }

                // The Sell menu reaches OpenTrade('2'), the only difference from the buy path.
                MenuSelectionChanged(new MarketMenu() { MenuType = MarketMenuType.Sell });
                result = true;
            }

            // Gives the async method one awaited step; the result computed above is returned
            // unchanged.
            await Task.Delay(1);
            return result;
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 订阅消息
        /// </summary>
        private void OpenPage()
        {
            // Two of the three handlers listen on the same H5QuoteCodeMessage event; their filters
            // require group 134 and group 168, so one message never passes both.
            SubscribeMarketChartMessage();
            SubscribeH5QuoteCodeMessage();
            SubscribeGroupH5QuoteCodeMessage();
        }

        private void SubscribeMarketChartMessage()
        {
            // Chart messages from any publisher, including this class's own hot key and wizard
            // handlers, reach OnMarketChartMessage only when MarketChartMessageFilter accepts
            // them.
            EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Subscribe(OnMarketChartMessage, MarketChartMessageFilter);
        }

        private void SubscribeH5QuoteCodeMessage()
        {
            // Accepted messages are turned into chart messages by OnH5QuoteCodeMessage, so they
            // pass the chart filter a second time.
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(OnH5QuoteCodeMessage, H5QuoteCodeMessageFilter);
        }

        private void SubscribeGroupH5QuoteCodeMessage()
        {
            // Same event as the previous subscription but with the group 168 filter, and the
            // handler copies the group id onto the republished chart message.
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(OnGroupH5QuoteCodeMessage, F123456FilterHandleMessage);
        }

        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitMenu()
        {
            // List order is display order, with Back first; the Optional entry's name "自选股" is
            // what MenuSelectionChanged tests to decide how the stock list resets.
            MarketMenus = new List<MarketMenu>
            {
                new MarketMenu() { MenuName = "退出", MenuType=MarketMenuType.Back,Icon=IconFont.Back },
                new MarketMenu() { MenuName = "自选股", MenuType=MarketMenuType.Optional,Icon=IconFont.Optional },
                new MarketMenu() { MenuName = "行情", MenuType=MarketMenuType.Trend,Icon=IconFont.Trend },
                new MarketMenu() { MenuName = "技术", MenuType=MarketMenuType.Tech,Icon=IconFont.Tech },
                new MarketMenu() { MenuName = "F10", MenuType=MarketMenuType.F10,Icon=IconFont.F10 },
                new MarketMenu() { MenuName = "买入", MenuType=MarketMenuType.Buy,Icon=IconFont.Buy },
                new MarketMenu() { MenuName = "卖出", MenuType=MarketMenuType.Sell,Icon=IconFont.Sell }
            };

            // The T-board entry exists only when the IsOptionTrading setting is true; without it
            // TBoard lookups return null and the last three entries sit one place earlier.
            var showTBoardMenu = Infrastructure.SettingService.Read<bool>("IsOptionTrading");
            if (showTBoardMenu)
            {
                MarketMenus.Add(new MarketMenu() { MenuName = "T型台", MenuType = MarketMenuType.TBoard, Icon = IconFont.TBoard });
            }

            // These three entries are appended on every build, after the optional T-board entry.
            MarketMenus.Add(new MarketMenu() { MenuName = "综合排名", MenuType = MarketMenuType.ComprehensiveRank, Icon = IconFont.Rank });

            MarketMenus.Add(new MarketMenu() { MenuName = "关注交易所商品", MenuType = MarketMenuType.ConcernMarketAdd, Icon = IconFont.TradeMarketAdd });

            MarketMenus.Add(new MarketMenu() { MenuName = "管理关注交易所商品", MenuType = MarketMenuType.ConcernMarketManage, Icon = IconFont.TradeMarketManage });

        }

        /// <summary>
        /// 初始化子ViewModel
        /// </summary>
        private void InitChildViewModel()
        {
            // MarketChart's StockCodeKeyChanged is wired right after creation so that chart-side
            // code changes flow back into OptionalStock through MarketChartStockCodeKeyChanged.
            OptionalStock = new OptionalStockViewModel();
            MarketChart = new MarketChartViewModel();
            MarketChart.StockCodeKeyChanged += MarketChartStockCodeKeyChanged;
            ComprehensiveRank = new ComprehensiveRankViewModel();

            // Hooks the block window's double click, which later writes a block code into the
            // chart.
            InitBkComponent();
        }

        private void InitInformation()
        {
            // Does nothing unless F10_VIRTUAL is true; otherwise loads the adapter XML from
            // customize\Adapter under the current directory, writes the IT and HV values into it,
            // and only then hands it to QuaberixContext so the adapter starts with them.
            if (!Infrastructure.SettingService.Read<bool>("F10_VIRTUAL")) return;
            var info = InfoAdapterConfig.Load(string.Format(@"{0}\customize\Adapter\{1}", Environment.CurrentDirectory, "QUABERIX.Adapter.Information.xml"));
            InitSysVirtual(info);
            QuaberixContext.InitInformationAdapter(info);
        }

        private void InitSysVirtual(InfoAdapterConfig quaberixAdapterConfig)
        {
            // A null config or a null InformationAdapter leaves everything as loaded.
            if (quaberixAdapterConfig == null || quaberixAdapterConfig.InformationAdapter == null)
                return;
            // Both values come from sysW6Item, which OnOpened fills before this runs.
            string IT = sysW6Item.GetAttribute(@"IT");
            string HV = sysW6Item.GetAttribute(@"HV");
            // Upsert for key "IT": the first entry with that key gets the new value, otherwise a
            // new entry is appended; any later entries with the same key stay as they were.
            var group = quaberixAdapterConfig.InformationAdapter.CustomData.Where(k => k.Key == @"IT").FirstOrDefault();
            if (group != null)
                group.Value = IT;
            else
                quaberixAdapterConfig.InformationAdapter.CustomData.Add(new InformationAdapterConfig() { Key = @"IT", Value = IT });
            // The same upsert for key "HV".
            var price = quaberixAdapterConfig.InformationAdapter.CustomData.Where(k => k.Key == @"HV").FirstOrDefault();
            if (price != null)
                price.Value = HV;
            else
                quaberixAdapterConfig.InformationAdapter.CustomData.Add(new InformationAdapterConfig() { Key = @"HV", Value = HV });
        }

        private void InitImageCrude()
        {
            // Does nothing unless USE_REMOTE is true; the OpenApi config is loaded into
            // QuaberixContext.OpenApiConfigInfo and then patched in place.
            if (!Infrastructure.SettingService.Read<bool>("USE_REMOTE"))
                return;
            string IT = sysW6Item.GetAttribute(@"IT");
            string HV = sysW6Item.GetAttribute(@"HV");
            QuaberixContext.OpenApiConfigInfo = OpenApiConfig.Load("Customize/OpenApi/QUABERIX.Adapter.Communication.OpenApi.xml");
            // The url is matched by id in lower case, so "XinHV" and "xinhv" both match; if two
            // entries match, SingleOrDefault throws InvalidOperationException.
            if (QuaberixContext.OpenApiConfigInfo.Urls.Exists(k => k.id.ToLower() == "xinhv"))
            {
                OpenApiConfig.Url url = QuaberixContext.OpenApiConfigInfo.Urls.Where(k => k.id.ToLower() == "xinhv").SingleOrDefault();
                if (url != null)
                {
                    // IT becomes the url's appKey and HV its appSecret, the same pair
                    // InitSysVirtual writes into the information adapter.
                    url.appKey = IT;
                    url.appSecret = HV;
                }
            }


        }

        #endregion

        #region 加载数据
        /// <summary>
        /// 行情图表股票代码改变
        /// </summary>
        /// <param name="code"></param>
        /// <param name="exdata"></param>
        private void MarketChartStockCodeKeyChanged(QuoteCode code, string exdata)
        {
            // Only a code the chart accepts is copied into OptionalStock; a non-blank exdata then
            // goes to CloseInfoExData, which reacts only to the invalid-symbol texts.
            if (MarketChart.IsValidCode(code))
            {
                OptionalStock.StockCodeKey = code;
                if (!string.IsNullOrWhiteSpace(exdata))
                {
                    CloseInfoExData(exdata);
                }
            }
        }
        #endregion

        #region 快捷键
        /// <summary>
        /// 快捷键回调
        /// </summary>
        /// <param name="cpt"></param>
        /// <returns></returns>
        private bool HotKeyCallBack(KeyCommandParameter cpt)
        {
            // 是否是合适的菜单
            if (!MarketChart.IsQuoteMenu())
            {
                // Every path through this callback returns true; here the chart is not on a quote
                // menu, so no key action runs.
                return true;
            }

            // 回车触发的买卖快捷键，忽略本次
            if (IsOpenFlashFromHeldOptionQuote)
            {
                // The flag is cleared before returning, so only this one callback is skipped and
                // the next key press is handled normally.
                IsOpenFlashFromHeldOptionQuote = false;
                return true;
            }

            // 如果控件不可见，则直接返回
            if (curContextUc.Visibility != System.Windows.Visibility.Visible)
            {
                // 返回 true，以界面优先
                return true;
            }

            // The case labels match the first argument of the RegisterHotKey calls in OnLoaded;
            // the Insert and Delete topics have no case and fall to default.
            string topic = cpt.Topic;
            switch (topic)
            {
                case "F1":
                    // F1 and F2 leave a Tech or Trend menu as it is and otherwise switch to Trend,
                    // then pick chart tab "0" for F1 or "1" for F2, leave the quotation board and
                    // refocus the control.
                    if ((SelectedMenu.MenuType != MarketMenuType.Tech) && (SelectedMenu.MenuType != MarketMenuType.Trend))
                    {
                        SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Trend);
                    }
                    MarketChart.SetTabControlSelectedIndex("0");
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    curContextUc.Focus();
                    break;

                case "F2":
                    if ((SelectedMenu.MenuType != MarketMenuType.Tech) && (SelectedMenu.MenuType != MarketMenuType.Trend))
                    {
                        SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Trend);
                    }
                    MarketChart.SetTabControlSelectedIndex("1");
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    curContextUc.Focus();
                    break;

                case "F3":
                    // F3 picks tab 0 only when trend isn't shown, then publishes a chart message
                    // for the fixed code built from hqt_idx_codes.HSI and
                    // hq_types_codes.abnormal_hk; OnMarketChartMessage applies it if the chart
                    // filter lets it through.
                    if (!MarketChart.IsShowTrend)
                    {
                        MarketChart.SetTabControlSelectedIndex("0");
                    }
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Publish(new MarketChartMessage()
                    {
                        QuoteCode = new QuoteCode(hqt_idx_codes.HSI, hq_types_codes.abnormal_hk),
                        EventType = EventType.VisibilityChange,
                        MarketMenuType = MarketMenuType.Optional,
                        IsSpecifyChart = false,
                        LastMarketMenuType = MarketMenuType.Optional,
                    });

                    curContextUc.Focus();
                    break;

                case "F4":
                    // F4 follows F3 with a fixed code built from hq_types_codes.LIMITORDER_HK and
                    // "5001".
                    if (!MarketChart.IsShowTrend)
                    {
                        MarketChart.SetTabControlSelectedIndex("0");
                    }
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Publish(new MarketChartMessage()
                    {
                        QuoteCode = new QuoteCode(hq_types_codes.LIMITORDER_HK, "5001"),
                        EventType = EventType.VisibilityChange,
                        MarketMenuType = MarketMenuType.Optional,
                        IsSpecifyChart = false,
                        LastMarketMenuType = MarketMenuType.Optional,
                    });
                    curContextUc.Focus();
                    break;

                case "F5":
                    // F5 chooses the mode from the chart tab index: any tab other than 0 selects
                    // Trend and shows the trend, tab 0 selects Tech. For example, tab 1 gives
                    // Trend with IsShowTrend true.
                    if (MarketChart.GetTabControlSelectedIndex() != 0)
                    {
                        SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Trend);
                        MarketChart.IsShowTrend = true;
                    }
                    else
                    {
                        SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Tech);
                        MarketChart.IsShowTrend = false;
                    }
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    curContextUc.Focus();
                    break;

                case "F6":
                    // F6 is the only key that turns the quotation board on; it selects Optional
                    // directly and does not go through MenuSelectionChanged.
                    SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Optional);
                    curContextUc.Focus();
                    OptionalStock.isQuotationBoard = true;
                    OptionalStock.OnIndividualStockSelected(true);
                    break;

                case "F10":
                    // Same steps as the F10 branch of MenuSelectionChanged, including setting
                    // IsOpenOption for the next back step.
                    OpenF10();
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    IsOpenOption = true;
                    break;

                case "PageUp前翻一页":
                    // Paging acts only while a Tech or Trend menu is selected; on any other menu
                    // the key is passed over untouched.
                    if ((SelectedMenu.MenuType != MarketMenuType.Tech) && (SelectedMenu.MenuType != MarketMenuType.Trend))
                    {
                        return true;
                    }
                    MarketChart.PageUp();
                    break;

                case "PageDown后翻一页":
                    if ((SelectedMenu.MenuType != MarketMenuType.Tech) && (SelectedMenu.MenuType != MarketMenuType.Trend))
                    {
                        return true;
                    }
                    MarketChart.PageDown();
                    break;

                case "Return查看成交量":
                    // Return does nothing on the ranking view; otherwise it runs the same
                    // tab-based Trend or Tech toggle as F5.
                    if (SelectedMenu.MenuType == MarketMenuType.ComprehensiveRank)
                    {
                        return true;
                    }

                    if (MarketChart.GetTabControlSelectedIndex() != 0)
                    {
                        SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Trend);
                        MarketChart.IsShowTrend = true;
                    }
                    else
                    {
                        SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Tech);
                        MarketChart.IsShowTrend = false;
                    }
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    curContextUc.Focus();
                    break;

                default:
                    break;
            }

            return true;//传递消息继续为其他模块处理
        }
        #endregion

        #region 事件

        /// <summary>
        /// 视图加载完成
        /// </summary>
        /// <param name="o"></param>
        private void OnLoaded(object o)
        {
            // The command parameter's Sender must be the view's UserControl; a null parameter or a
            // non-UserControl sender ends the method before any key is bound.
            if (o == null) return;

            var uc = (o as ExCommandParameter).Sender as UserControl;
            if (uc == null) return;

            // The window is needed for the Esc registration below, which routes Escape to
            // GotoPreviousPage.
            System.Windows.Window win = System.Windows.Window.GetWindow(uc);

            // Stored for HotKeyCallBack, which checks its visibility and moves focus back to it.
            curContextUc = uc;

            // All keys bind to the same view and the same registerKeyCommand, so each one ends in
            // HotKeyCallBack with its first argument as the topic.
            var view = (System.Windows.UIElement)View;
            HotKeyManager.RegisterHotKey("F1", "0", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.F1));
            HotKeyManager.RegisterHotKey("F2", "1", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.F2));
            HotKeyManager.RegisterHotKey("F3", "F3开始异动", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.F3));
            HotKeyManager.RegisterHotKey("F4", "F4开始扫单", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.F4));
            HotKeyManager.RegisterHotKey("F5", "F5查看盘前盘后", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.F5));
            HotKeyManager.RegisterHotKey("F6", "自选股", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.F6));
            HotKeyManager.RegisterHotKey("F10", "F10", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.F10));
            HotKeyManager.RegisterHotKey("Insert", "Insert开始买入", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.Insert));
            HotKeyManager.RegisterHotKey("Delete", "Delete开始卖出", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.Delete));
            HotKeyManager.RegisterHotKey("PageUp前翻一页", "PageUp前翻一页", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.PageUp));
            HotKeyManager.RegisterHotKey("PageDown后翻一页", "PageDown后翻一页", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.PageDown));
            // Return uses topic "Return查看成交量", which selects its own case in HotKeyCallBack, while
            // its second argument repeats the one given for F5.
            HotKeyManager.RegisterHotKey("Return查看成交量", "F5查看盘前盘后", view, registerKeyCommand, new KeyGesture(System.Windows.Input.Key.Return));

            // 绑定 Esc 按键
            IntentionManagerContext.Register(win, System.Windows.Input.Key.Escape, GotoPreviousPage);

            // Keyboard wizard picks are routed to
            // EquoteKeyboard_OnQuaberixQuoteKeyboardWizardSelected, and shortcut support is
            // switched on for the wizard.
            KeyboardWizardHandler.QuaberixQuoteKeyboardWizardSelected += new QuaberixQuoteEventHandler(EquoteKeyboard_OnQuaberixQuoteKeyboardWizardSelected);
            KeyboardWizardHandler.SupportShortCuts = true;
        }

        /// <summary>
        /// 菜单选中状态已更改。
        /// </summary>
        /// <param name="o"></param>
        private void OnMenuSelectionChanged(object o)
        {
            // Only a MarketMenu parameter is handled; anything else is ignored without a menu
            // switch or history entry.
            if (o == null)
                return;

            var type = o as MarketMenu;
            if (type == null)
                return;

            // While the quotation board shows tab 0 and its option menu is active, clicking Back
            // or Optional only refocuses the board: no switch happens and no history is pushed.
            if ((OptionalStock.isQuotationBoard) && (OptionalStock.QuoteTabIndex == 0) && OptionalStock.isOptionMenu)
            {
                if ((type.MenuType == MarketMenuType.Back) || (type.MenuType == MarketMenuType.Optional))
                {
                    OptionalStock.FocusQuoteBoard(true);
                    return;
                }
            }

            //切换菜单
            MenuSelectionChanged(type);

            //退出菜单不推送浏览记录
            if (type.MenuType == MarketMenuType.Back) return;

            //添加最近浏览历史记录
            IntentionManagerContext.Push(new Intention()
            {
                Symbol = o,
            });
        }

        /// <summary>
        /// 键盘精灵选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EquoteKeyboard_OnQuaberixQuoteKeyboardWizardSelected(object sender, QuaberixQuoteEventArgs e)
        {
            // The market type name is looked up before the branch; a market pick with a known name
            // publishes a ComprehensiveRankMessage and then switches menus.
            string marketTypeName = QuoteInitializer.GetMarketTypeNameByCode(e.Product.ProdCode);
            if (e.Type == QuoteEventType.Market && !string.IsNullOrEmpty(marketTypeName))
            {
                // ProdCode must parse as an integer here, since int.Parse throws otherwise. A code
                // such as "12" switches to the Optional menu and "100" to the ranking view; both
                // publish the same message first.
                if (int.Parse(e.Product.ProdCode) <= 68)
                {
                    EventAggregator.GetEvent<PubSubEvent<ComprehensiveRankMessage>>().Publish(new ComprehensiveRankMessage()
                    {
                        ComprehensiveRankCode = e.Product.ProdCode,
                        ComprehensiveRankMarketTypeName = marketTypeName
                    });
                    MenuSelectionChanged(new MarketMenu() { MenuType = MarketMenuType.Optional });
                    return;
                }

                EventAggregator.GetEvent<PubSubEvent<ComprehensiveRankMessage>>().Publish(new ComprehensiveRankMessage()
                {
                    ComprehensiveRankCode = e.Product.ProdCode,
                    ComprehensiveRankMarketTypeName = marketTypeName
                });
                MenuSelectionChanged(new MarketMenu() { MenuType = MarketMenuType.ComprehensiveRank });
                return;
            }

            // Other picks set a valid code into OptionalStock and publish a chart message, which
            // OnMarketChartMessage later applies to the chart; an invalid pick changes nothing.
            if (MarketChart.IsValidCode(e.Product))
            {
                OptionalStock.StockCodeKey = e.Product;
                EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Publish(new MarketChartMessage()
                {
                    QuoteCode = e.Product,
                    EventType = EventType.VisibilityChange,
                    MarketMenuType = MarketMenuType.Optional,
                    IsSpecifyChart = false,
                    LastMarketMenuType = MarketMenuType.Optional,
                });
            }
        }

        /// <summary>
        /// 板块窗口双击
        /// </summary>
        private void OnStockBlockDoubleClicked(object sender, BlockInfo blockInfo, QuoteCode quoteCode)
        {
            // The chart code is built from UserContext.BlockInfo's BlockCode and HqTypeCode rather
            // than from the event's arguments, and the block window is closed afterwards.
            MarketChart.StockCodeKey = new QuoteCode()
            {
                ProdCode = UserContext.BlockInfo.BlockCode,
                MarketCode = UserContext.BlockInfo.HqTypeCode
            };
            StockBlockWindow.Close();
        }

        #endregion

        #region 消息处理
        /// <summary>
        /// 行情图表消息
        /// </summary>
        /// <param name="msg"></param>
        private void OnMarketChartMessage(MarketChartMessage msg)
        {
            // Only VisibilityChange messages are handled; when IsSpecifyChart is set, the
            // message's menu type picks trend (Trend) or technical (anything else), otherwise the
            // chart keeps its current mode.
            if (msg.EventType != EventType.VisibilityChange)
                return;

            if (msg.IsSpecifyChart)
            {
                MarketChart.IsShowTrend = msg.MarketMenuType == MarketMenuType.Trend;
            }

            if (MarketChart.IsValidCode(msg.QuoteCode))
            {
                try
                {
                    // Each child gets its own new QuoteCode with just ProdCode and MarketCode
                    // copied, not the message's instance. The info panel is off unless F10_VIRTUAL
                    // is on and the chart's market code is one of the comma-separated parts of
                    // closeInfoExData.
                    MarketChart.StockCodeKey = new QuoteCode() { ProdCode = msg.QuoteCode.ProdCode, MarketCode = msg.QuoteCode.MarketCode };
                    OptionalStock.StockCodeKey = new QuoteCode() { ProdCode = msg.QuoteCode.ProdCode, MarketCode = msg.QuoteCode.MarketCode };
                    MarketChart.IsShowInfomation = false;
                    if (Infrastructure.SettingService.Read<bool>("F10_VIRTUAL") && closeInfoExData.Split(',').Contains(MarketChart.StockCodeKey.MarketCode))
                    {
                        MarketChart.IsShowInfomation = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception text goes to CloseInfoExData, which acts only on the two
                    // invalid-symbol messages and ignores everything else.
                    CloseInfoExData(ex.Message);
                }
            }
            else
            {
                // An invalid code clears only the chart; OptionalStock keeps the code it had.
                MarketChart.StockCodeKey = null;
            }

            MarketChart.IsFocused = true;
            OptionalStock.isQuotationBoard = false;
            OptionalStock.OnIndividualStockSelected(false);
            // The selected menu follows the chart mode, Trend when the trend is shown and Tech
            // otherwise, and the message's last menu type is kept for GotoPreviousPage.
            var menuType = MarketChart.IsShowTrend ? MarketMenuType.Trend : MarketMenuType.Tech;
            SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == menuType);
            preMenuType = msg.LastMarketMenuType;
        }

        /// <summary>
        /// 行情图表消息筛选
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool MarketChartMessageFilter(MarketChartMessage msg)
        {
            // For a given menu id, exactly one of a group 168 instance and any other instance
            // accepts: on the strategy mall or quantization menu only group 168 does, on every
            // other menu only the non-168 ones do. For example, on the quote menu a group 168
            // instance rejects the message.
            string menuId = GetCurrentMenuId();
            if (menuId == Constant.MENU_SRTATEGY_MALL || menuId == Constant.MENU_QUANTIZATION)
            {
                return GroupId == 168;
            }
            return GroupId != 168;
        }

        /// <summary>
        /// H5行情代码消息
        /// </summary>
        /// <param name="msg"></param>
        private void OnH5QuoteCodeMessage(H5QuoteCodeMessage msg)
        {
            // Republished on the UI thread as an Optional chart message, so it passes
            // MarketChartMessageFilter before OnMarketChartMessage runs.
            Execute.OnUIThread(() =>
            {
                EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Publish(new MarketChartMessage()
                {
                    QuoteCode = msg.QuoteCode,
                    EventType = EventType.VisibilityChange,
                    MarketMenuType = MarketMenuType.Optional,
                    IsSpecifyChart = false,
                    LastMarketMenuType = MarketMenuType.Optional,
                });
            });
        }

        /// <summary>
        /// H5行情代码消息筛选
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool H5QuoteCodeMessageFilter(H5QuoteCodeMessage msg)
        {
            // Only group 134 messages pass; when the main menu has no quote entry they always
            // pass, otherwise only while the current menu id is the quote menu.
            if (msg.GroupId != 134)
                return false;

            if (!tradeApiGlobal.MainMenuItemsSource.Any(m => m.MenuID == Constant.MENU_QUOTE))
                return true;

            return GetCurrentMenuId() == Constant.MENU_QUOTE;
        }

        /// <summary>
        /// 分组H5行情代码消息
        /// </summary>
        /// <param name="msg"></param>
        private void OnGroupH5QuoteCodeMessage(H5QuoteCodeMessage msg)
        {
            // Same republishing as OnH5QuoteCodeMessage, except that the source group id is copied
            // onto the chart message before it is published.
            Execute.OnUIThread(() =>
            {
                var chartEvent = EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>();
                var message = new MarketChartMessage()
                {
                    QuoteCode = msg.QuoteCode,
                    EventType = EventType.VisibilityChange,
                    MarketMenuType = MarketMenuType.Optional,
                    IsSpecifyChart = false,
                    LastMarketMenuType = MarketMenuType.Optional,
                };
                message.GroupId = msg.GroupId;
                chartEvent.Publish(message);
            });
        }

        /// <summary>
        /// 当前菜单编号
        /// </summary>
        /// <returns></returns>
        private string GetCurrentMenuId()
        {
            // Returns an empty string when the user config has no CurrentMenuId item, which
            // matches none of the menu constants the filters compare against.
            string menuId = string.Empty;
            if (tradeApiGlobal.UserConfig.HasItem("CurrentMenuId"))
            {
                menuId = tradeApiGlobal.UserConfig.GetItem("CurrentMenuId").Value;
            }
            return menuId;
        }
        #endregion

        #region 菜单切换
        /// <summary>
        /// 菜单选中状态已更改。
        /// </summary>
        /// <param name="type">菜单类型。</param>
        private void MenuSelectionChanged(MarketMenu type)
        {
            // The quote board loses focus on every call, even for a null menu, because this runs
            // before the null check; the Optional branch gives it back.
            OptionalStock.FocusQuoteBoard(false);
            if (type == null) return;
            switch (type.MenuType)
            {
                // Back delegates to GotoPreviousPage, whose argument is not read, so null is
                // passed.
                case MarketMenuType.Back:
                    //推送浏览记录
                    GotoPreviousPage(null);
                    break;

                // Buy uses OpenTrade's default side '1'; Sell passes '2'.
                case MarketMenuType.Buy:
                    OpenTrade();
                    break;

                case MarketMenuType.Sell:
                    OpenTrade('2');
                    break;

                case MarketMenuType.F10:
                    OpenF10();
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    IsOpenOption = true;
                    break;

                case MarketMenuType.Trend:
                    // Trend and Tech differ only in the menu chosen and the IsShowTrend value;
                    // both copy OptionalStock's code into the chart as a new QuoteCode, or clear
                    // the chart code when it isn't valid.
                    SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Trend);
                    MarketChart.IsShowTrend = true;
                    if (MarketChart.IsValidCode(OptionalStock.StockCodeKey))
                    {
                        try
                        {
                            MarketChart.StockCodeKey = new QuoteCode() { ProdCode = OptionalStock.StockCodeKey.ProdCode, MarketCode = OptionalStock.StockCodeKey.MarketCode };
                        }
                        catch (Exception ex)
                        {
                            CloseInfoExData(ex.Message);
                        }

                    }
                    else
                    {
                        MarketChart.StockCodeKey = null;
                    }
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    break;

                case MarketMenuType.Optional:

                    // Already on Optional with the option menu active means nothing to do, so the
                    // board is neither reset nor refocused.
                    if ((SelectedMenu.MenuType == MarketMenuType.Optional) && OptionalStock.isOptionMenu)
                    {
                        return;
                    }

                    SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Optional);
                    // The second argument of OnIndividualStockSelected is false for the real "自选股"
                    // entry and for unnamed synthetic menus from hot keys or the wizard, and true
                    // for any other name, such as "返回" from GotoPreviousPage.
                    if (type.MenuName == "自选股")
                    {
                        //只有在点自选的时候，才重置为初始指定值
                        OptionalStock.OnIndividualStockSelected(true, false);
                    }
                    else
                    {
                        OptionalStock.OnIndividualStockSelected(true, !string.IsNullOrEmpty(type.MenuName));
                    }
                    OptionalStock.isQuotationBoard = true;
                    OptionalStock.FocusQuoteBoard(true);
                    break;

                case MarketMenuType.TBoard:
                    // The first test only reads OptionTBoard when TBoard is already selected,
                    // which happens only after this branch has created it.
                    if ((SelectedMenu.MenuType == MarketMenuType.TBoard) && OptionTBoard.isOptionMenu)
                    {
                        return;
                    }
                    if (OptionTBoard == null)
                    {
                        OptionTBoard = new TBoardViewModel();
                    }
                    SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.TBoard);
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    // PostLoaded runs on every switch to the T-board, and IsOpenConvertBond makes
                    // the next back step return to Optional.
                    OptionTBoard.PostLoaded();
                    IsOpenConvertBond = true;
                    break;

                case MarketMenuType.ComprehensiveRank:
                    // Reselecting the ranking view is a no-op; otherwise the list leaves the
                    // quotation board.
                    if (SelectedMenu.MenuType == MarketMenuType.ComprehensiveRank)
                    {
                        return;
                    }
                    SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.ComprehensiveRank);
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    break;

                case MarketMenuType.Tech:
                    SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.Tech);
                    MarketChart.IsShowTrend = false;
                    if (MarketChart.IsValidCode(OptionalStock.StockCodeKey))
                    {
                        try
                        {
                            MarketChart.StockCodeKey = new QuoteCode() { ProdCode = OptionalStock.StockCodeKey.ProdCode, MarketCode = OptionalStock.StockCodeKey.MarketCode };
                        }
                        catch (Exception ex)
                        {
                            CloseInfoExData(ex.Message);
                        }

                    }
                    else
                    {
                        MarketChart.StockCodeKey = null;
                    }
                    OptionalStock.isQuotationBoard = false;
                    OptionalStock.OnIndividualStockSelected(false);
                    break;

                case MarketMenuType.ConcernMarketManage:
                    //管理交易所关注
                    Infrastructure.IPlugin concernMarketPlugin = IoC.Get<Infrastructure.IPlugin>("关注交易所管理");
                    this.WindowManager.ShowDialog(concernMarketPlugin, null, true, false);
                    break;
                case MarketMenuType.ConcernMarketAdd:
                    // menuLock is held for the whole OpenMarketWarnSetting call, modal dialog
                    // included, so a caller on another thread waits until it returns.
                    lock (menuLock) // 确保菜单处理过程中的线程安全
                    {
                        // 关注商品 - 调用设置界面
                        OpenMarketWarnSetting();
                    }
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region 页面跳转
        /// <summary>
        /// 返回上一个页面
        /// </summary>
        /// <param name="b">传递的信息</param>
        private void GotoPreviousPage(Intention b)
        {
            // Back steps are tried in a fixed order and the first match returns: the quotation
            // board (tab 1 goes to tab 0, otherwise to Optional), the last recently viewed code, a
            // pending trade or T-board return, chart tabs 2 and 3, a ranking origin, and finally
            // the default return to Optional.
            if (OptionalStock.isQuotationBoard)
            {
                if (OptionalStock.QuoteTabIndex == 1)
                {
                    OptionalStock.SetQuoteTabIndex(0);
                    return;
                }

                MenuSelectionChanged(new MarketMenu { MenuType = MarketMenuType.Optional });
                return;
            }

            //最近浏览的商品
            if (MarketChart.IsLastMRICode && MarketChart.IsValidCode(MarketChart.LastMRICode))
            {
                // Both children are set to the last recently viewed code, and its flag is cleared
                // so the next back step moves further.
                MarketChart.StockCodeKey = MarketChart.LastMRICode;
                OptionalStock.StockCodeKey = MarketChart.LastMRICode;
                MarketChart.IsLastMRICode = false;
                return;
            }

            //判断交易打开，退回需要返回行情页面
            if (IsOpenConvertBond)
            {
                // The current tab index is applied again before switching to Optional, and the
                // flag is cleared so this step runs once.
                OptionalStock.SetQuoteTabIndex(OptionalStock.QuoteTabIndex);
                this.MenuSelectionChanged(new MarketMenu { MenuType = MarketMenuType.Optional });
                IsOpenConvertBond = false;
                return;
            }

            if (MarketChart.TabControlSelectedIndex == 2 || MarketChart.TabControlSelectedIndex == 3)
            {
                // Tabs 2 and 3 go back to tab "0" when the previous quote tab was 0 and to "1" for
                // any other value; for example, a previous index of 2 gives "1".
                string value = (MarketChart.PreQuoteTabIndex == 0) ? "0" : "1";
                MarketChart.SetTabControlSelectedIndex(value);
                return;
            }

            //从综合排名跳转过来的，退回综合排名界面
            if (preMenuType == MarketMenuType.ComprehensiveRank)
            {
                // preMenuType is reset before the switch, so a second back press doesn't return to
                // the ranking view again.
                preMenuType = MarketMenuType.Optional;
                this.MenuSelectionChanged(new MarketMenu { MenuType = MarketMenuType.ComprehensiveRank });
                return;
            }

            // MarketChart.IsMRICode is cleared unless the user is returning from F10; the named
            // "返回" menu then resets the list through the non-"自选股" path.
            if (!IsOpenOption)
                MarketChart.IsMRICode = false;

            //其他情况退回都需要返回行情界面
            IsOpenOption = false;
            OptionalStock.SetQuoteTabIndex(OptionalStock.QuoteTabIndex);
            this.MenuSelectionChanged(new MarketMenu { MenuType = MarketMenuType.Optional, MenuName = "返回" });
        }

        /// <summary>
        /// 前往交易界面
        /// </summary>
        /// <param name="t">操作类型</param>
        private void OpenTrade(char t = '1')
        {
            // The flag is set before any check, so the next back step returns to Optional even
            // when no trade window opens.
            IsOpenConvertBond = true;
            if (SelectedMenu.MenuType == MarketMenuType.TBoard)
            {
                // On the T-board a call and put snapshot are taken from the last selected option
                // pair and handed to the option flash trade with side t; without a selection only
                // a warning is shown.
                if (tradeApiGlobal.OptionTLastQuoteCode == null)
                {
                    MessageBox.Warn("请先选中一个具体的期权标的！", "提示!");
                    return;
                }

                try
                {
                    var cOption = QuoteHelper.GetSnapshot(tradeApiGlobal.OptionTLastQuoteCode.COptionCode.OptionIndexSnapshot.ProdCode,
    tradeApiGlobal.OptionTLastQuoteCode.COptionCode.OptionIndexSnapshot.MarketCode);
                    var pOption = QuoteHelper.GetSnapshot(tradeApiGlobal.OptionTLastQuoteCode.POptionCode.OptionIndexSnapshot.ProdCode,
                        tradeApiGlobal.OptionTLastQuoteCode.POptionCode.OptionIndexSnapshot.MarketCode);

                    FlashTradeHelper.OpenOptionFlashTrade(cOption, pOption, t);
                }
                catch (Exception ex)
                {
                    // Any failure is logged and the user sees the error box; nothing else changes.
                    LogHelper.LogError(ex.Message);
                    MessageBox.Error("目前只支持从报价页面发起交易，请检查！", "提示");
                }
            }
            else
            {
                try
                {
                    // Outside the T-board a trade opens only for a valid code whose MarketCode
                    // doesn't end in "02" and whose snapshot is non-null, using the snapshot's
                    // LastPrice as a double; every other case opens nothing and shows nothing.
                    if (MarketChart.IsValidCode(OptionalStock.StockCodeKey) && !OptionalStock.StockCodeKey.MarketCode.EndsWith("02"))
                    {
                        var sna = QuoteHelper.GetSnapshot(OptionalStock.StockCodeKey.ProdCode, OptionalStock.StockCodeKey.MarketCode);
                        if (sna != null)
                        {
                            FlashTradeHelper.OpenFlashTrade(OptionalStock.StockCodeKey, t, (double)sna.LastPrice);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex.Message);
                    MessageBox.Error("目前只支持从报价页面发起交易，请检查！", "提示");
                }
            }
        }



        /// <summary>
        /// 前往F10界面
        /// </summary>
        private void OpenF10()
        {
            // The skin is read once here and captured by the Redirect lambda, which appends it
            // only to URLs ending in "mod_top=info".
            var skin = GetSkinCode();
            // 重定向资讯 URL
            F10Plugin = IoC.Get<IPage>();
            F10Plugin.Redirect = url =>
            {
                if (url.EndsWith("mod_top=info"))
                {
                    url = url + $"&mod_skin={skin}";
                }
                return url;
            };

            // Without a valid code the page falls back to the HSI index code with resource "001".
            string quoteCode = hqt_idx_codes.HSI;
            string resource = "001";
            if (MarketChart.IsValidCode(OptionalStock.StockCodeKey))
            {
                quoteCode = OptionalStock.StockCodeKey.ProdCode;
                resource = ResourceType(OptionalStock.StockCodeKey.Mic, OptionalStock.StockCodeKey.MarketCode);
            }
            // Placeholder {0} is the code, {1} the resource and {2} the skin; {0} and {1} each
            // appear several times in the format.
            F10Plugin.Url = string.Format(@"http://hq.sinajs.cn/etc/y/{0}.xml?app=web.template.web_sinajs_finance&symbol=$" + "{0}&resource=" + @"{1}&hq_types_code=" + "{0}&mod_top=info&Market_Center=" + @"{1}&mod_skin={2}", quoteCode, resource, skin);
            SelectedMenu = MarketMenus.FirstOrDefault(m => m.MenuType == MarketMenuType.F10);
        }

        /// <summary>
        /// 设置关注商品的预警
        /// </summary>
        private void OpenMarketWarnSetting()
        {
            // Without a valid code only a warning is shown and no dialog opens.
            if (!MarketChart.IsValidCode(OptionalStock.StockCodeKey))
            {
                MessageBox.Warn("请先选择有效的商品！", "提示!");
                return;
            }

            string stockCode = OptionalStock.StockCodeKey.ProdCode;
            string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(OptionalStock.StockCodeKey.MarketCode);
            // Entries are keyed by code and exchange type joined with "_", so code "A1" with
            // exchange type "X" gives "A1_X".
            string key = string.Format("{0}_{1}", stockCode, exchangeType);
            var warnDictionary = SecuUser.TradeData.MarketWarnDictionary;

            MarketWarnInfo warnInfo = new MarketWarnInfo();
            // A new entry is filled from the current code for the dialog; an existing one is
            // passed as the same object held in the dictionary.
            if (!warnDictionary.ContainsKey(key))
            {
                warnInfo.QuoteCode = OptionalStock.StockCodeKey;
                warnInfo.StockCode = stockCode;
                warnInfo.ExchangeType = exchangeType;
                warnInfo.StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType);
            }
            else
            {
                warnInfo = warnDictionary[key];
            }

            var settingViewModel = new MarketWarnSettingViewModel(false, warnInfo);
            WindowManager.ShowDialog(settingViewModel, null, true, false);
            // A false or null DialogResult leaves the dictionary as it was and publishes nothing.
            if (settingViewModel.DialogResult != true)
                return;

            var setting = settingViewModel.MarketWarnSettingInfo;
            // A new key stores the dialog's setting object itself; an existing key keeps its
            // object and gets the enabled, triggered and value fields of all seven warning kinds
            // copied, 21 fields in all.
            if (!warnDictionary.ContainsKey(key))
            {
                warnDictionary.Add(key, setting);
            }
            else
            {
                var existing = warnDictionary[key];
                existing.IsEnableLastPriceWarnValue = setting.IsEnableLastPriceWarnValue;
                existing.IsLastPriceWarnValueTriggered = setting.IsLastPriceWarnValueTriggered;
                existing.LastPriceWarnValue = setting.LastPriceWarnValue;
                existing.IsEnableLastPriceLessWarnValue = setting.IsEnableLastPriceLessWarnValue;
                existing.IsLastPriceLessWarnValueTriggered = setting.IsLastPriceLessWarnValueTriggered;
                existing.LastPriceLessWarnValue = setting.LastPriceLessWarnValue;
                existing.IsEnableWAvgPriceWarnValue = setting.IsEnableWAvgPriceWarnValue;
                existing.IsWAvgPriceWarnValueTriggered = setting.IsWAvgPriceWarnValueTriggered;
                existing.WAvgPriceWarnValue = setting.WAvgPriceWarnValue;
                existing.IsEnableChangePctWarnValue = setting.IsEnableChangePctWarnValue;
                existing.IsChangePctWarnValueTriggered = setting.IsChangePctWarnValueTriggered;
                existing.ChangePctWarnValue = setting.ChangePctWarnValue;
                existing.IsEnableTotalAmountWarnValue = setting.IsEnableTotalAmountWarnValue;
                existing.IsTotalAmountWarnValueTriggered = setting.IsTotalAmountWarnValueTriggered;
                existing.TotalAmountWarnValue = setting.TotalAmountWarnValue;
                existing.IsEnableTotalBalanceWarnValue = setting.IsEnableTotalBalanceWarnValue;
                existing.IsTotalBalanceWarnValueTriggered = setting.IsTotalBalanceWarnValueTriggered;
                existing.TotalBalanceWarnValue = setting.TotalBalanceWarnValue;
                existing.IsEnableTurnoverRatioWarnValue = setting.IsEnableTurnoverRatioWarnValue;
                existing.IsTurnoverRatioWarnValueTriggered = setting.IsTurnoverRatioWarnValueTriggered;
                existing.TurnoverRatioWarnValue = setting.TurnoverRatioWarnValue;
            }

            // Subscribers receive a new list holding every warning in the dictionary, not just the
            // one edited here.
            var marketWarnInfos = new List<MarketWarnInfo>(warnDictionary.Values);
            EventAggregator.GetEvent<PubSubEvent<MarketWarnUpdateMessage>>().Publish(new MarketWarnUpdateMessage()
            {
                MarketWarnInfos = marketWarnInfos
            });
        }
        #endregion

        #region 其它方法
        /// <summary>
        /// 获取皮肤代码
        /// </summary>
        /// <returns></returns>
        private string GetSkinCode()
        {
            string code = "b";  //默认色
            // "bk" only when BackGroundColor is exactly "Black"; a missing item gives null through
            // ?. and keeps the default "b".
            if (base.Global.UserConfig.GetItem("BackGroundColor")?.Value == "Black")
            {
                code = "bk";  //黑色
            }
            return code;
        }


        /// <summary>
        /// 资源类型
        /// </summary>
        /// <param name="mic"></param>
        /// <param name="marketCode"></param>
        /// <returns></returns>
        private string ResourceType(string mic, string marketCode)
        {
            // The result depends on mic first, then on market code. XUSA gives "hkosestock" for
            // OTC or PINK codes and "001" otherwise; XHKG gives "hkstock" when the code ends in
            // "05", else "hkosestock" for OTC or PINK, else "hkstock"; XNYS and XNAS give
            // "usstock"; any other mic keeps "001". For example, XHKG with "OTC05" gives "hkstock"
            // because the suffix test comes first.
            string resource = "001";

            if (mic == exchance_mic_codes.XUSA)
            {
                if (marketCode.Contains("OTC") || marketCode.Contains("PINK"))
                    resource = "hkosestock";
                else
                    resource = "001";
            }
            else if (mic == exchance_mic_codes.XHKG)
            {
                if (marketCode.EndsWith("05"))
                    resource = "hkstock";
                else if (marketCode.Contains("OTC") || marketCode.Contains("PINK"))
                    resource = "hkosestock";
                else
                    resource = "hkstock";
            }
            else if (mic == exchance_mic_codes.XNYS || mic == exchance_mic_codes.XNAS)
            {
                resource = "usstock";
            }

            return resource;
        }

        /// <summary>
        /// 处理无效代码的提示
        /// </summary>
        /// <param name="exdata">数据</param>
        private void CloseInfoExData(string exdata)
        {
            // exdata must be non-null; the English text is compared case-insensitively after
            // trimming and the Chinese text after trimming only, and any other text is ignored.
            string ex = exdata.ToLower().Trim();
            if ((ex == "invalid symbol") || (exdata.Trim() == @"无效证券代码"))
            {
                // A match shows the error box and clears the chart code; OptionalStock keeps its
                // code.
                MessageBox.Show("无块数据！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                MarketChart.StockCodeKey = null;
            }
        }

        /// <summary>
        /// 注册板块窗口双击事件
        /// </summary>
        private void InitBkComponent()
        {
            // Subscribes OnStockBlockDoubleClicked to the block window's double click once, from
            // InitChildViewModel.
            StockBlockWindow.DoubleClicked += OnStockBlockDoubleClicked;
        }

        /// <summary>
        /// 分组行情消息筛选函数
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool F123456FilterHandleMessage(H5QuoteCodeMessage msg)
        {
            // Both this instance and the message must be group 168; since H5QuoteCodeMessageFilter
            // requires group 134, the two H5 handlers never both accept the same message.
            return (GroupId == 168) && (msg.GroupId == 168);
        }
        #endregion
    }
}
