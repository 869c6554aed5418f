/*
 * Hosts an intraday trend chart and a K-line chart in a tab control, and draws entrust trade
 * markers on whichever of the two is selected. The constructor wires the tab and chart-init
 * events, then subscribes to event-aggregator messages for quote codes, menu changes, entrust
 * updates and config changes. All marker drawing goes through LoadTradeMarkerData, which clears
 * and redraws one chart. It is gated by the isShowEntrustUpdateMarker setting and by
 * ShowTradeMarker, which reads the shared _menuId. Entrust updates arrive on a background thread,
 * are de-duplicated by a composite key, and are then moved to the UI thread before any chart is
 * touched.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Information;
using QUABERIX.Component.Quote;
using QUABERIX.Component.Quote.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PBOXFAST.Infrastructure.Quotes;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PBOXFAST.MarketDetail.Views
{
    public partial class MarketChartView : UserControl
    {
        /// <summary>
        /// Taken from the global object in the constructor; OnChartInitComplete reads its node type
        /// and position data to place the cost price line.
        /// </summary>
        private SecuUser secuUser;

        /// <summary>
        /// 消息订阅管理器
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// 交易标记服务
        /// </summary>
        private TradeMarkerService _tradeMarkerService = new TradeMarkerService();

        /// <summary>
        /// 交易标记显示开关
        /// </summary>
        bool isShowEntrustUpdateMarker;

        /// <summary>
        /// 当前所处页面的模块ID
        /// </summary>
        private int _currentGroupId;

        /// <summary>
        /// 当前菜单Id
        /// </summary>
        private string _menuId = string.Empty;

        /// <summary>
        /// 收到的委托更新消息集合，用于控制同一委托仅刷新一次交易标记
        /// Key格式：标的代码（Code） + 交易所类型（ExchangeType） + 买卖方向（EntrustBS） + 委托价格（EntrustPrice） + 委托状态（EntrustStatus） + 委托时间（EntrustTime）
        /// </summary>
        private ConcurrentDictionary<string, SecuEntrustUpdateMessage> SecuEntrustUpdateList = new ConcurrentDictionary<string, SecuEntrustUpdateMessage>();

        /// <summary>
        /// QuoteInitializer.Initialize runs before InitializeComponent, so it completes before the
        /// XAML chart controls are created.
        /// </summary>
        public MarketChartView()
        {
            QuoteInitializer.Initialize();
            InitializeComponent();
            secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;
            _eventAggregator = IoC.Get<IEventAggregator>();
            // Initial value of the marker switch; SubscribedConfigChanged keeps it current
            // afterwards.
            isShowEntrustUpdateMarker = SettingService.Read<bool>(Constant.SETTING_DEFAULT_MENU_TRADCATION);
            this.QuaberixQuoteTabControl.SelectionChanged += MenuControl_SelectionChanged;
            this.quaberixQuoteTrendChart.ChartInitComplete += OnChartInitComplete;            // 分时图初始化完成
            this.quaberixQuoteKLineChart.ChartInitComplete += OnChartInitComplete;            // K线图初始化完成
            // The news tabs show the view model's code, as the quote components do; bound here because
            // the news list registers its property under a hidden name, which a XAML binding cannot find.
            this.infoNews.SetBinding(QuaberixInfoNews.StockCodeKeyProperty, new Binding("StockCodeKey"));
            this.infoAnnouncement.SetBinding(QuaberixInfoAnnouncement.StockCodeKeyProperty, new Binding("StockCodeKey"));
            this.infoReport.SetBinding(QuaberixInfoReport.StockCodeKeyProperty, new Binding("StockCodeKey"));
            // ConfigInit reads the K-line chart control, so it must follow InitializeComponent;
            // Init then registers the message subscriptions.
            this.ConfigInit();
            this.Init();
        }

        /// <summary>
        /// 模块初始化
        /// </summary>
        private void Init()
        {
            this.SubscribeQuoteCode();
            this.SubscribedOrder();
            this.SubscribedConfigChanged();
            this.Switch();
        }

        /// <summary>
        /// 订阅行情代码消息
        /// </summary>
        private void SubscribeQuoteCode()
        {
            // Records the group id carried by each quote code message.
            _eventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(h5QuoteCode =>
            {
                _currentGroupId = h5QuoteCode.GroupId;
            });
        }

        /// <summary>
        /// 订阅菜单切换消息
        /// </summary>
        private void Switch()
        {
            // The var-pattern guards compare msg.MenuId with the Constant values at run time
            // instead of using them as case constants.
            _eventAggregator.GetEvent<PubSubEvent<MenuChangedMessage>>().Subscribe(msg =>
            {
                switch (msg.MenuId)
                {
                    case var _ when msg.MenuId == Constant.PC_SECU_TRADE://pc证券交易界面
                        {
                            // _menuId must be stored before redrawing, because ShowTradeMarker
                            // only allows markers under the trade menu when _menuId is
                            // PC_SECU_TRADE.
                            _menuId = msg.MenuId;
                            // Only the selected tab is redrawn, and only once its chart exists;
                            // index 0 is the trend chart and index 1 the K-line chart.
                            if (QuaberixQuoteTabControl.SelectedIndex == 0 && this.quaberixQuoteTrendChart != null && this.quaberixQuoteTrendChart.Chart != null)
                            {
                                LoadTradeMarkerData(QuaberixQuoteTabControl.SelectedIndex);
                            }
                            if (QuaberixQuoteTabControl.SelectedIndex == 1 && this.quaberixQuoteKLineChart != null && this.quaberixQuoteKLineChart.Chart != null)
                            {
                                LoadTradeMarkerData(QuaberixQuoteTabControl.SelectedIndex);
                            }
                            break;
                        }
                    case var _ when msg.MenuId == Constant.PC_FUTU_TRADE:
                    case var _ when msg.MenuId == Constant.PC_OPTION_TRADE:
                    case var _ when msg.MenuId == Constant.PC_MARGIN_TRADE:
                        {
                            // For futures, option and margin trading, markers are removed from
                            // both charts. Storing this menu id also makes ShowTradeMarker return
                            // false under the trade menu, so later updates draw nothing.
                            _menuId = msg.MenuId;
                            if (this.quaberixQuoteTrendChart != null && this.quaberixQuoteTrendChart.Chart != null)
                            {
                                QuoteChartTradeMarker.ClearTradeMarker(this.quaberixQuoteTrendChart);
                                this.quaberixQuoteTrendChart.Chart.Update();
                            }
                            if (this.quaberixQuoteKLineChart != null && this.quaberixQuoteKLineChart.Chart != null)
                            {
                                QuoteChartTradeMarker.ClearTradeMarker(this.quaberixQuoteKLineChart);
                                this.quaberixQuoteKLineChart.Chart.Update();
                            }
                            break;
                        }
                    // Any other menu id leaves _menuId and the charts unchanged.
                    default: break;
                }
            });
        }

        /// <summary>
        /// 委托状态修改推送
        /// </summary>
        private void SubscribedOrder()
        {
            // Handled on a background thread; the menu check runs first so that unwanted updates
            // are neither recorded nor redrawn.
            _eventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(msg =>
            {
                if (!ShowTradeMarker())
                {
                    return;
                }
                // The six fields are joined with hyphens. For example, code 600000, exchange type
                // 1, direction 1, price 10.5, status 2 and formatted time T give
                // "600000-1-1-10.5-2-T". A later message with the same six values maps to the same
                // key.
                string key = string.Format("{0}-{1}-{2}-{3}-{4}-{5}", msg.EntrustInfo.StockCode, msg.EntrustInfo.ExchangeType, msg.EntrustInfo.EntrustBS, msg.EntrustInfo.EntrustPrice, msg.EntrustInfo.EntrustStatus, _tradeMarkerService.GetTime(msg.EntrustInfo.EntrustTime));
                // Keys are never removed in this class, so a repeated key never causes a second
                // redraw for as long as the view exists.
                if (!SecuEntrustUpdateList.ContainsKey(key))
                {
                    SecuEntrustUpdateList.TryAdd(key, msg);
                    // The chart controls are WPF elements, so the redraw is marshalled from the
                    // background thread to the UI thread.
                    Execute.OnUIThread(() =>
                    {
                        // Only the trend tab is refreshed here. Passing the entrust's code makes
                        // LoadTradeMarkerData skip the redraw when the chart shows a different
                        // code.
                        if (QuaberixQuoteTabControl.SelectedIndex == 0)
                        {
                            LoadTradeMarkerData(QuaberixQuoteTabControl.SelectedIndex, msg.EntrustInfo.StockCode);
                        }
                    });
                }
            }, threadOption: ThreadOption.BackgroundThread);
        }


        /// <summary>
        /// 监听配置修改事件（控制是否显示交易标记）
        /// </summary>
        private void SubscribedConfigChanged()
        {
            _eventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(msg =>
            {
                // Only the trade-marker display setting is handled; other config names are
                // ignored.
                if (msg.ConfigName == Constant.SETTING_DEFAULT_MENU_TRADCATION)
                {
                    isShowEntrustUpdateMarker = Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.SETTING_DEFAULT_MENU_TRADCATION);
                    // When the setting is off, both charts are cleared here directly, because
                    // LoadTradeMarkerData returns at its first check without clearing anything.
                    if (!isShowEntrustUpdateMarker)
                    {
                        if (this.quaberixQuoteTrendChart != null && this.quaberixQuoteTrendChart.Chart != null)
                        {
                            QuoteChartTradeMarker.ClearTradeMarker(this.quaberixQuoteTrendChart);
                            this.quaberixQuoteTrendChart.Chart.Update();
                        }

                        if (this.quaberixQuoteKLineChart != null && this.quaberixQuoteKLineChart.Chart != null)
                        {
                            QuoteChartTradeMarker.ClearTradeMarker(this.quaberixQuoteKLineChart);
                            this.quaberixQuoteKLineChart.Chart.Update();
                        }
                    }
                    else
                    {
                        // When the setting is on, only the currently selected tab is redrawn.
                        LoadTradeMarkerData(QuaberixQuoteTabControl.SelectedIndex);
                    }
                }
            });
        }

        private void MenuControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only tab indices 0 and 1 hold charts; selecting any other tab leaves the markers as
            // they are.
            if (QuaberixQuoteTabControl.SelectedIndex == 0 || QuaberixQuoteTabControl.SelectedIndex == 1)
            {
                LoadTradeMarkerData(QuaberixQuoteTabControl.SelectedIndex);
            }
        }

        /// <summary>
        /// 图表初始化完成回调：设置成本价线并重置交易标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnChartInitComplete(object sender, EventArgs e)
        {
            // The cost price line is drawn only for INTL or QUAN nodes, and always on the trend
            // chart, whichever chart raised the event.
            if (this.quaberixQuoteTrendChart != null && (this.secuUser.NodeType == NodeType.INTL || this.secuUser.NodeType == NodeType.QUAN))
            {
                var stockCode = this.quaberixQuoteTrendChart.StockCodeKey.ProdCode;
                var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(this.quaberixQuoteTrendChart.StockCodeKey.MarketCode);
                // An empty position cache is filled first; the rest of the method resumes after
                // the query completes.
                if (this.secuUser.TradeData.PositionInfos.Count == 0)
                {
                    await this.secuUser.TradeData.QueryPositionInfo();
                }
                // Positions are matched on both stock code and exchange type, and the first match
                // supplies the cost price.
                if (this.secuUser.TradeData.PositionInfos.ToList().Where(p => p.StockCode == stockCode && p.ExchangeType == exchangeType).Any())
                {
                    var positionInfo = this.secuUser.TradeData.PositionInfos.ToList().Where(p => p.StockCode == stockCode && p.ExchangeType == exchangeType).First();
                    var costPrice = positionInfo.CostPrice;
                    // A zero or negative cost price draws no line.
                    if (costPrice > 0)
                    {
                        this.quaberixQuoteTrendChart.SetCostPriceLine(costPrice, stockCode);
                    }
                }
            }
            // Runs for every node type, after any cost line has been set.
            LoadTradeMarkerData(QuaberixQuoteTabControl.SelectedIndex);
        }

        /// <summary>
        /// K线图表类型切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartTypeSelector_ChartTypeChanged(object sender, RoutedEventArgs e)
        {
            // StockCodeKey is checked before its ProdCode and MarketCode are read.
            if (this.quaberixQuoteKLineChart != null && this.quaberixQuoteKLineChart.StockCodeKey != null)
            {
                var chartTypeCollection = chartTypeSelector.ChartTypeCollection;
                // Only a chart type contained in the selector's collection is applied to the
                // K-line chart.
                if (chartTypeCollection.Contains(chartTypeSelector.ChartType))
                {
                    this.quaberixQuoteKLineChart.SetChart(quaberixQuoteKLineChart.StockCodeKey.ProdCode, string.Empty, quaberixQuoteKLineChart.StockCodeKey.MarketCode, chartTypeSelector.ChartType, false);
                }
            }
        }

        /// <summary>
        /// K线公式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnZbgs_Click(object sender, RoutedEventArgs e)
        {
            // Passes the window that contains this view to the formula tool.
            StockChartHelper.ShowFormulaTool(Window.GetWindow(this));
        }

        /// <summary>
        /// 加载交易标记数据
        /// </summary>
        /// <param name="tabIndex"></param>
        /// <param name="EntrustUpdateCode"></param>
        public void LoadTradeMarkerData(int tabIndex, string EntrustUpdateCode = "")
        {
            // This is the master switch. When it is off, nothing is cleared, which is why the
            // config handler clears the charts itself.
            if (!isShowEntrustUpdateMarker)
            {
                return;
            }
            // 分时图
            if (tabIndex == 0 && this.quaberixQuoteTrendChart != null && this.quaberixQuoteTrendChart.Chart != null && this.quaberixQuoteTrendChart.StockCodeKey != null)
            {
                // An entrust update for a different code than the one the trend chart shows is
                // ignored.
                if (!string.IsNullOrEmpty(EntrustUpdateCode) && quaberixQuoteTrendChart.StockCodeKey.ProdCode != EntrustUpdateCode)
                {
                    return;
                }
                // Markers are cleared before the menu check, so a failed check leaves the chart
                // with no markers.
                QuoteChartTradeMarker.ClearTradeMarker(this.quaberixQuoteTrendChart);

                if (!ShowTradeMarker())
                {
                    return;
                }

                // The trend chart always asks for TrendChart markers.
                var tradeMarkers = _tradeMarkerService.GetTradeMarkerInfos(TradeMarkerTypeEnum.Trend, this.quaberixQuoteTrendChart.StockCodeKey, StockChartType.TrendChart);
                foreach (TradeMarker marker in tradeMarkers)
                {
                    QuoteChartTradeMarker.AddTradeMarker(this.quaberixQuoteTrendChart, marker);
                }
                // The chart is redrawn once, after all markers have been added.
                this.quaberixQuoteTrendChart.Chart.Update();
            }

            // 日K
            if (tabIndex == 1 && this.quaberixQuoteKLineChart != null && this.quaberixQuoteKLineChart.Chart != null && this.quaberixQuoteKLineChart.StockCodeKey != null)
            {
                QuoteChartTradeMarker.ClearTradeMarker(this.quaberixQuoteKLineChart);

                if (!ShowTradeMarker())
                {
                    return;
                }

                // Markers are requested for the chart type currently chosen in the selector, so
                // they match the K-line period on screen.
                var tradeMarkers = _tradeMarkerService.GetTradeMarkerInfos(TradeMarkerTypeEnum.KLine, this.quaberixQuoteKLineChart.StockCodeKey, chartTypeSelector.ChartType);
                foreach (TradeMarker marker in tradeMarkers)
                {
                    QuoteChartTradeMarker.AddTradeMarker(this.quaberixQuoteKLineChart, marker);
                }
                this.quaberixQuoteKLineChart.Chart.Update();
            }
        }

        /// <summary>
        /// 交易标记信息是否需要显示
        /// </summary>
        private bool ShowTradeMarker()
        {
            // MENU_QUOTE, MENU_SRTATEGY_MALL and MENU_QUANTIZATION give true. MENU_TRADE gives
            // true only when _menuId is PC_SECU_TRADE. Any other default menu gives false.
            bool res = false;
            string tradingMenu = ((Global)IoC.Get<IGlobal>()).UserConfig.GetItem(Constant.SETTING_DEFAULT_MENU).Value;
            if (tradingMenu == Constant.MENU_QUOTE)
            {
                res = true;
            }
            else if (tradingMenu == Constant.MENU_TRADE)
            {
                if (_menuId == Constant.PC_SECU_TRADE)
                {
                    res = true;
                }
            }

            if (tradingMenu == Constant.MENU_SRTATEGY_MALL || tradingMenu == Constant.MENU_QUANTIZATION)
            {
                res = true;
            }

            return res;
        }

        /// <summary>
        /// 复权模式设置
        /// </summary>
        private void ConfigInit()
        {
            try
            {
                // If the K-line chart's menu group already holds a parseable recovery mode, that
                // choice is kept and nothing else is set.
                object entity = UserContext.MenuManager.GetMenuItemValue(StockChartProperties.GetMenuGroupName(this.quaberixQuoteKLineChart), QUABERIX.Common.Models.MenuItemType.RightRecovery);
                QUABERIX.Common.Models.RightRecoveryMode model;
                if (entity != null && Enum.TryParse(entity.ToString(), out model))
                {
                    return;
                }
                //用户没有配置默认复权，则根据全局配置来设置
                var res = SettingService.Read<string>(Constant.QUOTESETTING_DEFAULT_RECOVERY_MODE);
                // Only "1", "2" and "3" are accepted. Any other value, including null, becomes
                // "2"; for example, a stored "5" ends up as mode 2.
                var validRights = new[] { "3", "2", "1" };
                if (!validRights.Contains(res))
                {
                    res = "2";
                }
                // int.Parse cannot fail here, because res is always one of the three accepted
                // strings.
                StockChartProperties.SetRightRecoveryMode(this.quaberixQuoteKLineChart, (QUABERIX.Common.Models.RightRecoveryMode)int.Parse(res));
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the chart keeps the recovery mode it already had.
                LogHelper.LogException(ex, "配置复权失败");
            }
        }
    }
}
