/*
 * Drives a market detail view for one selected security, held in StockCodeKey, with tabbed chart,
 * trend and bid/offer panels. A code can come from the mouse wheel, page keys, the search window,
 * a row double-click, an H5QuoteCodeMessage or a quote level change. Each assignment runs
 * StockCodeKey_PropertyChanged, which refreshes the registration snapshot, the BSE old-code flag,
 * the related board list, the watchlist flag, MRI mode and the Level1/Level2 layout. OnOpened
 * subscribes to the event aggregator and the quote adapter; several handlers run on background
 * threads and marshal back to the UI thread. View controls are found in the visual tree on first
 * use and cached in fields.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Component.Quote.Common.Model;
using QUABERIX.Component.Quote.Controls;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    /// <summary>
    /// The NonShared policy makes MEF build a new instance for each import of this contract, so
    /// cached controls, the click timer and the MRI flags belong to a single view.
    /// </summary>
    [Export("MarketChartViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarketChartViewModel : Plugin
    {
        #region 依赖注入
        /// <summary>
        /// Set from the visual tree on first use by IsShowTrend, SetTabControlSelectedIndex and
        /// GetTabControlSelectedIndex. While the view has no tab control with that name, the field
        /// stays null and the next call searches again.
        /// </summary>
        private QuaberixQuoteTabControl tabControl;
        private Global _Global;
        #endregion

        #region 公共属性
        public QuoteCode StockCodeKey
        {
            get { return GetValue(() => StockCodeKey); }
            set
            {
                // StockCodeKey_PropertyChanged runs after SetValue on every assignment, even when
                // the value is unchanged, because it is called directly rather than passed as a
                // SetValue callback.
                SetValue(() => StockCodeKey, value);
                StockCodeKey_PropertyChanged(value);
            }
        }
        public MarketMenuItemKey MenuItemKey
        {
            get => GetValue(() => MenuItemKey);
            set => SetValue(() => MenuItemKey, value);
        }
        public bool IsOptional
        {
            get { return GetValue(() => IsOptional); }
            set { SetValue(() => IsOptional, value); }
        }
        public int TabControlSelectedIndex
        {
            get => GetValue(() => TabControlSelectedIndex);

            set
            {
                // TabChgValueChanged is passed as the SetValue callback.
                // SetTabControlSelectedIndex and IsShowTrend set the index through this property
                // so that the callback runs.
                SetValue(() => TabControlSelectedIndex, value, () =>
                {
                    TabChgValueChanged(value);
                });
            }
        }

        /// <summary>
        /// The getter is true only when the tab control's selected index equals the Index of the
        /// item whose header text is "趋势". Setting true selects that item; setting false selects
        /// the item headed "财务". With no tab control or no items, the getter returns false and the
        /// setter does nothing.
        /// </summary>
        public bool IsShowTrend                                                              //判定右侧是否显示趋势表
        {
            get
            {
                if (tabControl == null)
                {
                    tabControl = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteTabControl>(View, "QuaberixQuoteTabControl");
                }

                // string.Concat turns the header object into text, and a null header becomes an
                // empty string, so the match compares plain strings.
                if (tabControl != null && tabControl.Items != null && tabControl.Items.Count > 0 && tabControl.SelectedIndex ==
                    tabControl.Items.OfType<QuaberixQuoteTabItem>().FirstOrDefault(b => string.Concat(b.Header) == "趋势").Index)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (tabControl == null)
                {
                    tabControl = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteTabControl>(View, "QuaberixQuoteTabControl");
                }

                if (tabControl != null && tabControl.Items != null && tabControl.Items.Count > 0)
                {
                    if (value)
                    {
                        this.TabControlSelectedIndex = tabControl.Items.OfType<QuaberixQuoteTabItem>().FirstOrDefault(b => string.Concat(b.Header) == "趋势").Index;
                    }
                    else
                    {
                        TabControlSelectedIndex = tabControl.Items.OfType<QuaberixQuoteTabItem>().FirstOrDefault(b => string.Concat(b.Header) == "财务").Index;
                    }
                    // Focus goes back to the tab control after a switch, so the F1/F2/F5 keys
                    // handled in OnPreviewKeyDown keep reaching this view.
                    tabControl.Focus();
                }
            }
        }

        public ObservableCollection<StockChartType> ChartTypes                                       //图表类型
        {
            get => GetValue(() => ChartTypes);
            set => SetValue(() => ChartTypes, value);
        }

        public StockChartType ChartType
        {
            get => GetValue(() => ChartType);
            set => SetValue(() => ChartType, value);
        }

        /// <summary>
        /// The constructor sets this to "---".
        /// </summary>
        public string NullDisplayString                                                              //暂无数据时显示(---)
        {
            get => GetValue(() => NullDisplayString);
            set => SetValue(() => NullDisplayString, value);
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> PreviewMouseWheelCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand; the command holds no state
                // of its own.
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(PreviewMouseWheelCommandExecute);
            }
        }

        public bool IsFocused
        {
            get => GetValue(() => IsFocused);
            set => SetValue(() => IsFocused, value);
        }

        public bool IsShowLevel2Control
        {
            get => GetValue(() => IsShowLevel2Control);
            set => SetValue(() => IsShowLevel2Control, value);
        }

        public bool IsMRICode
        {
            get => GetValue(() => IsMRICode);
            set => SetValue(() => IsMRICode, value);
        }

        public bool IsExpanded
        {
            get => GetValue(() => IsExpanded);
            set => SetValue(() => IsExpanded, value, () =>
            {
                OnIsExpandedChanged();
            });
        }

        public bool IsShowFundAnalyse
        {
            get => GetValue(() => IsShowFundAnalyse);
            set => SetValue(() => IsShowFundAnalyse, value);
        }

        public bool IsShowInfomation
        {
            get => GetValue(() => IsShowInfomation);
            set => SetValue(() => IsShowInfomation, value);
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> StockBlockWindowClickedCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(StockBlockWindowClickedCommandExecute);
            }
        }

        public QuaberixQuoteBidOfferType L1DefaultBidOfferType
        {
            get => GetValue(() => L1DefaultBidOfferType);
            set => SetValue(() => L1DefaultBidOfferType, value);
        }

        public bool IsRegistration
        {
            get => GetValue(() => IsRegistration);
            set => SetValue(() => IsRegistration, value);
        }

        public StaticSnapshot RegistrationSnapshot
        {
            get => GetValue(() => RegistrationSnapshot);
            set => SetValue(() => RegistrationSnapshot, value);
        }

        public bool IsBSEOldCode { get => GetValue(() => IsBSEOldCode); set => SetValue(() => IsBSEOldCode, value); }

        public bool IsEnableStarMarketGrowth { get => GetValue(() => IsEnableStarMarketGrowth); set => SetValue(() => IsEnableStarMarketGrowth, value); }

        #region 提示窗事件
        public DelegateCommand AddRemoveOptionalCommand
        {
            get
            {
                return new DelegateCommand(AddRemoveOptionalCommandExecute);
            }
        }
        #endregion

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> ClickPriceCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(ClickPriceCommandExecute);
            }
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> ClickAmountCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(ClickAmountCommandExecute);
            }
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> BidOfferDoubleClickCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(BidOfferDoubleClickCommandExecute);
            }
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> RowDoubleClickedCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(RowDoubleClickedCommandExecute);
            }
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> ComponentContentInitializedCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(ComponentContentInitializedCommandExecute);
            }
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> BidOfferRightButtonClickedCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(BidOfferRightButtonClickedCommandExecute);
            }
        }

        public TORREBEX.WPF.Core.RelayCommand<ExCommandParameter> PriceSelectedCompleteCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<ExCommandParameter>(PriceSelectedCompleteCommandExecute);
            }
        }
        #endregion

        #region 委托

        /// <summary>
        /// The wheel and search-window handlers invoke this after switching codes. The string is
        /// empty on success and holds the exception message when the switch throws.
        /// </summary>
        public Action<QuoteCode, string> StockCodeKeyChanged;

        #endregion

        public QuaberixQuoteChartPanel quaberixQuoteChartPanel;
        private QuaberixQuoteBoard quaberixQuoteBoard;
        /// <summary>
        /// TabChgValueChanged records this only for tab indexes 0 and 1, so it keeps the last of
        /// those two.
        /// </summary>
        public int PreQuoteTabIndex;
        /// <summary>
        /// CheckMRICode copies the previous IsMRICode here when a non-MRI code replaces it. An MRI
        /// code followed by a normal code leaves this true.
        /// </summary>
        public bool IsLastMRICode;
        public QuoteCode LastMRICode;
        /// <summary>
        /// Time of the last price or amount click, read and reset by IsDoubleClick. It starts at
        /// construction time, so a first click within 250 ms of construction also counts as a
        /// double click.
        /// </summary>
        private DateTime beginTime = DateTime.Now;
        private List<string> MoreView = new List<string>();
        private QuaberixQuoteEntrustQueue iqeq;
        /// <summary>
        /// A comma-separated list of market codes. A market code in this list turns on
        /// IsShowInfomation (on row double-click) and IsShowFundAnalyse (on Level2 codes) when the
        /// matching setting is enabled.
        /// </summary>
        private string sloganMarketList = "UFE,CMX,COMEX";

        public MarketChartViewModel()
        {
            // The trade API global is cast to the concrete Global so that MarketLastQuoteCode can
            // be read in OnOpened.
            _Global = (Global)IoC.Get<TradeApi.IGlobal>();
            // Both flags read the same authorization constant at different indexes: index 4 gates
            // registration snapshots and index 10 gates StarMarketGrowth.
            IsRegistration = SpecialRightHelper.GetRightByIndex(4, Constant.AUTHORIZATION_1_RIGHT_QUOTE_REGISTER);
            IsEnableStarMarketGrowth = SpecialRightHelper.GetRightByIndex(10, Constant.AUTHORIZATION_1_RIGHT_QUOTE_REGISTER);
            // The chart type list must exist before anything reads ChartType, and
            // InitializeComponent fills it and picks the first entry.
            InitializeComponent();
            L1DefaultBidOfferType = GetL1DefaultBidOfferType();
            NullDisplayString = "---";
            IsFocused = true;
            // When the user's default menu is the trade menu, the view tells subscribers that the
            // option flag is off as soon as it is built.
            if (Global.UserConfig.HasItem(Constant.SETTING_DEFAULT_MENU) &&
                Global.UserConfig.GetItem(Constant.SETTING_DEFAULT_MENU).Value == Constant.MENU_TRADE)
            {
                this.EventAggregator.GetEvent<PubSubEvent<OptionFlagMessage>>().Publish(
                    new OptionFlagMessage { IsOptionFlag = false });
            }
        }

        /// <summary>
        /// Sets up state when the plugin opens and registers the message and adapter handlers.
        /// Those handlers are attached only here, so messages sent before OnOpened are not seen.
        /// </summary>
        public override void OnOpened()
        {
            IsMRICode = false;
            // If the tab control is not in the visual tree yet, this assignment does nothing,
            // because the IsShowTrend setter needs a found control that has items.
            IsShowTrend = true;
            StockChartProperties.UseQFormulaEngine = true;
            // Reuses the last code kept globally when it has both product and market codes.
            // Otherwise it asks the current quote list for the entry after the present
            // StockCodeKey, which may still be unset here.
            StockCodeKey = !IsValidCode(_Global.MarketLastQuoteCode) ?
                           UserContext.CurrentQuoteListProvider.Next(StockCodeKey, UserContext.IndividualManager.GetIndividualStock("")) : _Global.MarketLastQuoteCode;
            // Groups 145, 100 and 163 open collapsed; any other GroupId opens expanded. Expanding
            // later triggers OnIsExpandedChanged.
            IsExpanded = GroupId == 145
                         || GroupId == 100
                         || GroupId == 163 ? false : true;

            UserContext.IndividualManager.OnAddIndividualStock += (block, products) =>
            {

            };

            UserContext.IndividualManager.OnRemoveIndividualStock += (block, products) =>
            {

            };
            // The order of registration inside WhenCompositeObservables has no effect on
            // behaviour; each call only attaches a handler.
            WhenCompositeObservables();
        }

        private void WhenCompositeObservables()
        {
            WhenH5QuoteCode();
            WhenQuoteLevel();
            WhenEntrustQueue();
            WhenSecuEntrustUpdate();
            WhenMarketInitialized();
        }

        private void WhenH5QuoteCode()
        {
            // Switches to the pushed code only when it is valid and differs from the current one.
            // It clears IsFocused and clears the option flag for other subscribers.
            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(m =>
                {
                    if (IsValidCode(m.QuoteCode) && StockCodeKey != m.QuoteCode)
                    {
                        this.IsFocused = false;
                        StockCodeKey = m.QuoteCode;
                        this.EventAggregator.GetEvent<PubSubEvent<OptionFlagMessage>>().Publish(
                        new OptionFlagMessage { IsOptionFlag = false });
                    }
                }, s =>
                {
                    // The filter runs before the handler. Messages from group 134 are always
                    // dropped. A view in group 145 or 163 accepts only its own group. A view in
                    // group 100 accepts any group except 145, 163 and 168. For example, a message
                    // from group 120 reaches a group 100 view but not a group 145 view. All other
                    // views ignore the message.
                    if (s.GroupId == 134)
                    {
                        return false;
                    }

                    if (GroupId == 145 && s.GroupId == 145)
                    {
                        return true;
                    }

                    if (GroupId == 163 && s.GroupId == 163)
                    {
                        return true;
                    }

                    if (GroupId == 100 && s.GroupId != 145 && s.GroupId != 163 && s.GroupId != 168)
                    {
                        return true;
                    }

                    return false;
                });
        }

        private void WhenQuoteLevel()
        {
            // On a quote level change, the current code is reassigned so that
            // StockCodeKey_PropertyChanged recomputes the Level1/Level2 layout and the entrust
            // statistics.
            this.EventAggregator.GetEvent<PubSubEvent<QuoteLevelMessage>>().Subscribe(m =>
            {
                if (IsValidCode(StockCodeKey))
                {
                    // The JSON round trip produces a separate QuoteCode with the same field
                    // values. Assigning null first makes the next assignment a change from the
                    // stored value. The null pass itself stops early in
                    // StockCodeKey_PropertyChanged because IsValidCode rejects null.
                    QuoteCode tempCode = JsonConvert.DeserializeObject<QuoteCode>(JsonConvert.SerializeObject(StockCodeKey));
                    StockCodeKey = null;                                                                        //NeedRefresh
                    StockCodeKey = tempCode;
                }

                // Set after the reassignment, so the message's level wins over whatever
                // StockCodeKey_PropertyChanged derived for the code's own MIC.
                IsShowLevel2Control = m.QuoteLevel == QuoteLevel.Level2 ? true : false;
            });
        }

        private void WhenEntrustQueue()
        {
            // This handler runs on a background thread. OnEntrustQueueMessage moves the work to
            // the UI thread before touching the view.
            this.EventAggregator.GetEvent<PubSubEvent<EntrustQueueMessage>>().Subscribe(b =>
            {
                OnEntrustQueueMessage(b);
            }, null, ThreadOption.BackgroundThread);
        }

        private void WhenSecuEntrustUpdate()
        {
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(m =>
            {
                // The statistics are recalculated only when the updated order's stock code matches
                // the shown product and the HGHQ MIC is at Level2. Updates for other codes are
                // dropped.
                if (!IsValidCode(StockCodeKey)) return;
                if (m.EntrustInfo.StockCode != StockCodeKey.ProdCode) return;
                if (QuoteHelper.GetQuoteLevel(Constant.MIC_SEGO_HGHQ) != (int)QuoteLevel.Level2) return;
                B2C_GetQuoteData(StockCodeKey);
            }, null, ThreadOption.BackgroundThread);
        }

        private void WhenMarketInitialized()
        {
            // When a market finishes initializing on the quote adapter, the registration snapshot
            // is read again, but only if registration is allowed and the shown code belongs to
            // that market's MIC.
            QuaberixContext.QuoteAdapter.OnMarketInitialized += (sender, arg1, arg2) =>
            {
                if (IsRegistration)
                {
                    if (IsValidCode(StockCodeKey) && StockCodeKey.Mic == arg2.Mic)
                    {
                        RegistrationSnapshot = QuoteHelper.GetStaticSnapshot(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                    }
                }
            };
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only keys that ShortcutHelper maps to a shortcut string are handled at all. Other
            // keys, including plain F1, reach the F-key branch only if they map to a shortcut.
            if (!string.IsNullOrEmpty(ShortcutHelper.GetShortcut(e)))
            {
                IShortcut shortcut = ShortcutService.FindShortcut(e);
                // The Alt+1 and Alt+2 flash trade shortcuts work only when the default menu is not
                // the quote menu. Codes whose market code ends in "M8", the MRI codes, are
                // excluded. Alt+1 opens direction '1' and Alt+2 opens direction '2', both at the
                // snapshot's last price.
                if (shortcut != null
                    && Global.UserConfig.GetItem(Constant.SETTING_DEFAULT_MENU).Value != Constant.MENU_QUOTE)
                {
                    if (shortcut.Key == Shortcut.Keys.ALT_NUM1 && IsValidCode(StockCodeKey) && !StockCodeKey.MarketCode.EndsWith("M8"))
                    {
                        var product = QuoteHelper.GetSnapshot(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                        FlashTradeHelper.OpenFlashTrade(product, '1', (double)product.LastPrice);
                        e.Handled = true;
                    }

                    if (shortcut.Key == Shortcut.Keys.ALT_NUM2 && IsValidCode(StockCodeKey) && !StockCodeKey.MarketCode.EndsWith("M8"))
                    {
                        var product = QuoteHelper.GetSnapshot(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                        FlashTradeHelper.OpenFlashTrade(product, '2', (double)product.LastPrice);
                        e.Handled = true;
                    }
                }

                // Once a flash trade shortcut has handled the key, tab switching is skipped.
                if (e.Handled) return;

                // The F-key tab shortcuts work only outside the quote menus; inside them,
                // IsQuoteMenu returns true and the method exits.
                if (IsQuoteMenu()) return;

                // F1 selects the tab headed "五档买卖" and F2 selects "图表". F5 or Return toggles
                // between the "趋势" tab and the "财务" tab through IsShowTrend.
                if (e.Key == Key.F1)
                {
                    SetTabControlSelectedIndex("五档买卖");
                    Keyboard.Focus(tabControl);
                }
                else if (e.Key == Key.F2)
                {
                    SetTabControlSelectedIndex("图表");
                    Keyboard.Focus(tabControl);
                }
                else if (e.Key == Key.F5 || e.Key == Key.Return)
                {
                    IsShowTrend = !IsShowTrend;
                    Keyboard.Focus(tabControl);
                }
            }
        }


        #region 公共函数
        /// <summary>
        /// 鼠标滚轮切换品种
        /// </summary>
        /// <param name="param"></param>
        private void PreviewMouseWheelCommandExecute(ExCommandParameter param)
        {
            // Wheel switching is the opposite of the keyboard tab shortcuts: it works only inside
            // the quote menus.
            if (!IsQuoteMenu())
            {
                return;
            }

            if (param == null)
                return;

            MouseWheelEventArgs args = param.EventArgs as MouseWheelEventArgs;
            if (args == null)
                return;

            QuoteCode quoteCode = null;
            try
            {
                // A positive Delta (wheel away from the user) moves to the previous code in the
                // current quote list, and any other Delta moves to the next. The empty-named
                // individual stock list is passed to the provider.
                if (args.Delta > 0)
                {
                    quoteCode = UserContext.CurrentQuoteListProvider.Previous(StockCodeKey, UserContext.IndividualManager.GetIndividualStock(""));
                }
                else
                {
                    quoteCode = UserContext.CurrentQuoteListProvider.Next(StockCodeKey, UserContext.IndividualManager.GetIndividualStock(""));
                }
            }
            catch
            {
            }

            // If the provider throws, quoteCode stays null and the shown code does not change.
            if (IsValidCode(quoteCode))
            {
                try
                {
                    StockCodeKey = quoteCode;
                    StockCodeKeyChanged?.Invoke(StockCodeKey, string.Empty);
                }
                catch (Exception ex)
                {
                    StockCodeKeyChanged?.Invoke(StockCodeKey, ex.Message);
                }
            }

            // The wheel event is always marked handled once it is a MouseWheelEventArgs, so the
            // underlying controls do not also scroll.
            args.Handled = true;
        }

        /// <summary>
        /// 搜索控件中点击，切换品种
        /// </summary>
        /// <param name="param"></param>
        private void StockBlockWindowClickedCommandExecute(ExCommandParameter param)
        {
            if (param == null)
                return;

            // A failed cast or a missing product surfaces as an exception, which is caught and
            // passed to StockCodeKeyChanged as its message.
            QuaberixQuoteStockBlockWindowClickedEventArgs e = param.EventArgs as QuaberixQuoteStockBlockWindowClickedEventArgs;
            try
            {
                StockCodeKey = e.Product;
                StockCodeKeyChanged?.Invoke(StockCodeKey, string.Empty);
            }
            catch (Exception ex)
            {
                StockCodeKeyChanged?.Invoke(StockCodeKey, ex.Message);
            }
        }

        /// <summary>
        /// 加入或移出自选
        /// </summary>
        private void AddRemoveOptionalCommandExecute()
        {
            if (!IsValidCode(StockCodeKey))
                return;

            // Acts as a toggle on the empty-named watchlist: a code already in it is removed,
            // otherwise it is added. OnAddIndividualStock and OnRemoveIndividualStock are raised
            // by the manager.
            if (UserContext.IndividualManager.ExistIndividualStock(StockCodeKey.ProdCode, StockCodeKey.MarketCode, ""))
            {
                UserContext.IndividualManager.RemoveIndividualStock(StockCodeKey.ProdCode, StockCodeKey.MarketCode, "");
                return;
            }

            UserContext.IndividualManager.AddIndividualStock(StockCodeKey.ProdCode, StockCodeKey.MarketCode, "");
        }

        private void ClickPriceCommandExecute(ExCommandParameter param)
        {
            // IsDoubleClick is called first, so every price click resets the timer even when param
            // is null.
            if (IsDoubleClick() && param != null)
            {
                OpenFlashTradeFromBidOffer(param);
            }
        }

        private void ClickAmountCommandExecute(ExCommandParameter param)
        {
            // Unlike the price click, the amount click also needs a login node type other than
            // Quote.
            if (IsDoubleClick() && SecuUser.NodeType != NodeType.Quote && param != null)
            {
                OpenFlashTradeFromBidOffer(param);
            }
        }

        private void BidOfferDoubleClickCommandExecute(ExCommandParameter param)
        {
            // A double-click and a right-click on the order book both open flash trade at the
            // clicked price for non-Quote nodes, without the timing check.
            if (param != null && SecuUser.NodeType != NodeType.Quote)
            {
                OpenFlashTradeFromBidOffer(param);
            }
        }

        private void BidOfferRightButtonClickedCommandExecute(ExCommandParameter param)
        {
            if (param != null && SecuUser.NodeType != NodeType.Quote)
            {
                OpenFlashTradeFromBidOffer(param);
            }
        }

        /// <summary>
        /// 按买卖盘价格打开闪电下单
        /// </summary>
        /// <param name="param"></param>
        private void OpenFlashTradeFromBidOffer(ExCommandParameter param)
        {
            try
            {
                QuaberixQuoteBidOfferEventArgs args = param.EventArgs as QuaberixQuoteBidOfferEventArgs;
                // A click on the bid side maps to direction '2' and any other side to '1'. The
                // price text is parsed with double.Parse. A parse failure or a missing argument is
                // logged and shown as an error box.
                char entrustBS = args.PricePostionMode == PricePostionMode.Bid ? '2' : '1';
                FlashTradeHelper.OpenFlashTrade(args.Product, entrustBS, double.Parse(args.Price));
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message);
                Bribebex.WPF.Core.MessageBox.Error("打开闪电下单失败", "提示");
            }
        }

        private void RowDoubleClickedCommandExecute(ExCommandParameter param)
        {
            if (param == null)
                return;

            // The double-clicked row becomes the shown code, so StockCodeKey_PropertyChanged runs
            // before the information flag is worked out.
            StockCodeKey = (param.EventArgs as QuaberixQuoteEventArgs).Product;
            if (IsValidCode(StockCodeKey))
            {
                IsShowInfomation = false;
                // The information panel is hidden first, then shown only when the
                // "IsShowInfomation" setting is true and the market is in sloganMarketList. For
                // example, with the setting on, a code in market "CMX" shows it.
                if (SettingService.Read<bool>("IsShowInfomation") && sloganMarketList.Split(',').Contains(StockCodeKey.MarketCode))
                {
                    IsShowInfomation = true;
                }

                // Other views learn about the double-click through an MRICodeMessage that carries
                // MarketMenuType.None.
                SendMRICodeMsg(StockCodeKey, EventType.DoubleClick, MarketMenuType.None, false);
            }
        }

        private void PriceSelectedCompleteCommandExecute(ExCommandParameter param)
        {
            if (param == null)
                return;

            try
            {
                PriceSelectedEventArgs args = param.EventArgs as PriceSelectedEventArgs;
                // Opens a modal monitor confirmation for the current code, using the chosen price
                // as the trigger price. Errors, including a null StockCodeKey or a failed cast,
                // are only logged.
                MarketMonitorComfirmViewModel viewModel = new MarketMonitorComfirmViewModel();
                viewModel.QuoteCode = StockCodeKey;
                viewModel.StockCode = StockCodeKey.ProdCode;
                viewModel.TriggerPrice = (double)args.Price;
                WindowManager.ShowDialog(viewModel, null, true, false);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message);
            }
        }

        private void ComponentContentInitializedCommandExecute(ExCommandParameter param)
        {
            if (quaberixQuoteBoard == null)
            {
                // The quote board must be in the visual tree once the component content is
                // initialized. CreateDataGridColumns is then called on it directly.
                quaberixQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(View, "QuoteBoard");
            }

            // Columns come from the layout stored under "QuoteBoard". After they are built,
            // B2C_GetMRI loads the board's products.
            QuaberixQuoteBoardLayout layout = ComponentFieldsConfigOper.Instance.GetQuoteBoardLayout((MarketCategoryType)"QuoteBoard");
            quaberixQuoteBoard.CreateDataGridColumns(layout);
            B2C_GetMRI();
        }

        /// <summary>
        /// Fills the quote board with the products related to the current code when the code's
        /// market category is listed in the "QuoteBoardCategory" plugin setting. It is called from
        /// the StockCodeKey setter and from content initialization, and errors are only logged.
        /// </summary>
        private async void B2C_GetMRI()
        {
            try
            {
                // When called off the UI thread, the method calls itself again through the
                // dispatcher and returns, because the board lookup and loading touch WPF elements.
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(new Action(B2C_GetMRI));
                    return;
                }

                if (quaberixQuoteBoard == null)
                {
                    quaberixQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(View, "QuoteBoard");
                }

                if (quaberixQuoteBoard == null || !IsValidCode(StockCodeKey))
                {
                    return;
                }

                MarketCategoryType category = await ComponentFieldsConfigOper.Instance.GetMarketCategory(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                string categoryConfig = QuaberixContext.ConfigurationManager.GetConfigurationProvider<PluginConfigurationType>().GetConfig<string>("QuoteBoardCategory");
                bool isShowBoard = false;
                // The setting is a comma-separated list of category types. For example, "A,B" with
                // a category type of "B" shows the board; a null category or a missing setting
                // never does.
                if (category != null && categoryConfig != null && categoryConfig.Split(',').ToList().Contains(category.Type))
                {
                    isShowBoard = true;
                }

                if (isShowBoard)
                {
                    if (string.IsNullOrEmpty(StockCodeKey.Mic))
                    {
                        return;
                    }

                    // Only the HGHQ MIC constant and the MICs "MIC_B" and "MIC_C" load board
                    // products; other MICs and an empty MIC leave the board as it was.
                    if (StockCodeKey.Mic.Equals(Constant.MIC_SEGO_HGHQ) || StockCodeKey.Mic.Equals("MIC_B") || StockCodeKey.Mic.Equals("MIC_C"))
                    {
                        LoadBoardProducts();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("B2C_GetMRI error: {0}", ex.Message));
            }
        }

        private async void LoadBoardProducts()
        {
            try
            {
                // The product list is fetched on the thread pool; the await resumes on the UI
                // thread before the board is updated.
                List<QuoteSnapshot> products = await Task.Run(() => GetProductList());
                // An empty list collapses the board, and the empty list is still loaded and sorted
                // afterwards.
                if (products.Count == 0)
                {
                    quaberixQuoteBoard.Visibility = Visibility.Collapsed;
                }

                await quaberixQuoteBoard.LoadProducts(products);
                if (quaberixQuoteBoard.SortedColumn != null)
                {
                    // The sorted column's direction is set to ascending before Sort so that the
                    // "SortField" order shows as ascending.
                    quaberixQuoteBoard.SortedColumn.SortDirection = ListSortDirection.Ascending;
                }

                quaberixQuoteBoard.Sort("SortField");
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("LoadBoardProducts error: {0}", ex.Message));
            }
        }

        private List<QuoteSnapshot> GetProductList()
        {
            // Reads StockCodeKey at the moment the thread pool runs this, not when
            // LoadBoardProducts started.
            return QuaberixContext.QuoteAdapter.GetProductList(StockCodeKey).ToList();
        }

        private void AttachChartPanelVisibleChanged()
        {
            if (quaberixQuoteChartPanel == null)
            {
                quaberixQuoteChartPanel = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteChartPanel>(View, "QuoteChartPanel");
            }

            if (quaberixQuoteChartPanel != null)
            {
                // Removing the handler before adding it keeps exactly one subscription, even
                // though TabChgValueChanged calls this on every tab change.
                quaberixQuoteChartPanel.IsVisibleChanged -= ChartPanel_IsVisibleChanged;
                quaberixQuoteChartPanel.IsVisibleChanged += ChartPanel_IsVisibleChanged;
            }
        }

        private void ChartPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The chart reloads each time its panel becomes visible again, for example when its
            // tab is selected once more.
            if (quaberixQuoteChartPanel.IsVisible)
            {
                quaberixQuoteChartPanel.Reload();
            }
        }

        public void SetTabControlSelectedIndex(string header)
        {
            if (tabControl == null)
            {
                tabControl = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteTabControl>(View, "QuaberixQuoteTabControl");
            }

            if (tabControl != null && tabControl.Items != null && tabControl.Items.Count > 0)
            {
                // Selects the item whose header text equals header. Going through
                // TabControlSelectedIndex runs TabChgValueChanged, and focus then moves to the tab
                // control.
                this.TabControlSelectedIndex = tabControl.Items.OfType<QuaberixQuoteTabItem>().FirstOrDefault(b => string.Concat(b.Header) == header).Index;
                tabControl.Focus();
            }
        }

        public int GetTabControlSelectedIndex()
        {
            if (tabControl == null)
            {
                tabControl = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteTabControl>(View, "QuaberixQuoteTabControl");
            }

            if (tabControl != null && tabControl.Items != null && tabControl.Items.Count > 0)
            {
                return tabControl.SelectedIndex;
            }

            // -1 means that no tab control, or no tab item, was found.
            return -1;
        }

        public void PageUp()
        {
            if (!IsQuoteMenu())
            {
                return;
            }

            // Page keys walk the current quote list without an individual stock list, unlike the
            // wheel handler. An invalid result leaves the shown code unchanged.
            QuoteCode _quoteCode = UserContext.CurrentQuoteListProvider.Previous(StockCodeKey, null);
            if (!IsValidCode(_quoteCode)) return;
            StockCodeKey = _quoteCode;
        }

        public void PageDown()
        {
            if (!IsQuoteMenu())
            {
                return;
            }

            QuoteCode _quoteCode = UserContext.CurrentQuoteListProvider.Next(this.StockCodeKey, null);
            if (!IsValidCode(_quoteCode)) return;
            StockCodeKey = _quoteCode;
        }

        public bool IsQuoteMenu()
        {
            // Without a default menu setting, the view behaves as the quote menu.
            if (!Global.UserConfig.HasItem(Constant.SETTING_DEFAULT_MENU))
            {
                return true;
            }

            string value = Global.UserConfig.GetItem(Constant.SETTING_DEFAULT_MENU).Value;
            // Only the quote, strategy mall and quantization menus count as quote menus; any other
            // stored value returns false.
            if (value != Constant.MENU_QUOTE
                && value != Constant.MENU_SRTATEGY_MALL
                && value != Constant.MENU_QUANTIZATION)
            {
                return false;
            }

            return true;
        }

        public bool IsValidCode(QuoteCode quoteCode)
        {
            if (quoteCode == null) return false;
            // A code is valid only with non-empty product and market codes. The MIC is not checked
            // here, so callers that use the MIC test it themselves.
            if (string.IsNullOrEmpty(quoteCode.ProdCode) ||
                string.IsNullOrEmpty(quoteCode.MarketCode)) return false;
            return true;
        }

        private void OnIsExpandedChanged()
        {
            if (IsExpanded)
            {
                // Expanding recounts the entrust statistics only while the HGHQ MIC is at Level2.
                // Collapsing does nothing here.
                if (QuoteHelper.GetQuoteLevel(Constant.MIC_SEGO_HGHQ) != (int)QuoteLevel.Level2)
                {
                    return;
                }

                B2C_GetQuoteData(StockCodeKey);
            }
        }

        /// <summary>
        /// 判断两次点击是否在双击间隔内
        /// </summary>
        private bool IsDoubleClick()
        {
            // The gap since the previous click decides the result, and every call restarts the
            // timer. For example, clicks at 0 ms and 200 ms give 200 ≤ 250, which returns true. A
            // third click at 600 ms gives 400, which returns false.
            double interval = (DateTime.Now - beginTime).TotalMilliseconds;
            beginTime = DateTime.Now;
            if (interval <= 250d)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 发送MRI代码消息
        /// </summary>
        /// <param name="quoteCode"></param>
        /// <param name="eventType"></param>
        /// <param name="marketMenuType"></param>
        /// <param name="isSpecifyChart">是否为指定的图表</param>
        private void SendMRICodeMsg(QuoteCode quoteCode, EventType eventType, MarketMenuType marketMenuType, bool isSpecifyChart = false)
        {
            // Published to any subscriber of MRICodeMessage. The message carries the code, the
            // kind of event, the menu type and whether a specific chart was asked for.
            EventAggregator.GetEvent<
                PubSubEvent<MRICodeMessage>>().Publish(
                new MRICodeMessage()
                {
                    QuoteCode = quoteCode,
                    EventType = eventType,
                    MarketMenuType = marketMenuType,
                    IsSpecifyChart = isSpecifyChart
                });
        }

        /// <summary>
        /// 统计买一、卖一价位上的本方委托
        /// </summary>
        /// <param name="quoteCode"></param>
        private void B2C_GetQuoteData(QuoteCode quoteCode)
        {
            // Runs on the thread pool. IsExpanded is checked inside the task, so collapsing before
            // the task starts cancels the count.
            Task.Run(() =>
            {
                if (!IsValidCode(quoteCode)) return;
                if (!IsExpanded) return;

                List<uint> bidItems = new List<uint>();
                List<uint> offerItems = new List<uint>();
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                if (snapshot == null) return;

                double bidPrice1 = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1);
                double offerPrice1 = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice1);
                // Own orders count only when they are for the same stock on the matching side,
                // priced exactly at level one, and have an entrust status among '0' to '3'. Bid
                // orders use direction '1' at the best bid and offer orders use '2' at the best
                // offer.
                var bidEntrusts = SecuUser.TradeData.EntrustDictionary.Values.Where(e =>
                    e.StockCode == quoteCode.ProdCode && e.EntrustBS == '1' && e.EntrustPrice == bidPrice1 && "0123".Contains(e.EntrustStatus));
                var offerEntrusts = SecuUser.TradeData.EntrustDictionary.Values.Where(e =>
                    e.StockCode == quoteCode.ProdCode && e.EntrustBS == '2' && e.EntrustPrice == offerPrice1 && "0123".Contains(e.EntrustStatus));
                // Each order contributes its unfilled amount divided by 100, with integer
                // division. For example, an entrust amount of 1000 with 300 filled gives 700 / 100
                // = 7, and 650 unfilled gives 6.
                bidEntrusts.ToList().ForEach(b => bidItems.Add((uint)(b.EntrustAmount - b.BusinessAmount) / 100u));
                offerEntrusts.ToList().ForEach(o => offerItems.Add((uint)(o.EntrustAmount - o.BusinessAmount) / 100u));

                EntrustQueueMessage message = new EntrustQueueMessage()
                {
                    BidPrice1 = (decimal)bidPrice1,
                    BidItems = bidItems,
                    OfferPrice1 = (decimal)offerPrice1,
                    OfferItems = offerItems,
                    StockCode = quoteCode.ProdCode,
                    EffectType = '0'
                };
                // The built message goes to the same handler that the EntrustQueueMessage
                // subscription uses, which switches to the UI thread.
                OnEntrustQueueMessage(message);
            });
        }

        private void OnEntrustQueueMessage(EntrustQueueMessage message)
        {
            // Execute.OnUIThread runs FindEntrustQueue on the UI thread, because this is reached
            // from background tasks and background subscriptions.
            Execute.OnUIThread(FindEntrustQueue);
        }

        private void FindEntrustQueue()
        {
            // A lookup that finds nothing keeps the previously cached queue in iqeq.
            QuaberixQuoteEntrustQueue entrustQueue = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteEntrustQueue>(View, "EntrustQueue");
            if (entrustQueue != null)
            {
                iqeq = entrustQueue;
            }
        }

        private bool CheckMRICode(QuoteCode quoteCode)
        {
            // A market code ending in "M8" puts the view in MRI mode: the Level2 panel is hidden,
            // MenuItemKey is set to the code's product and market, and the code is remembered. The
            // return value stops StockCodeKey_PropertyChanged before the Level1/Level2 handling.
            if (IsValidCode(quoteCode) && quoteCode.MarketCode.EndsWith("M8"))
            {
                IsShowLevel2Control = false;
                IsMRICode = true;
                MenuItemKey = new MarketMenuItemKey()
                {
                    MenuItemBlockCode = quoteCode.ProdCode,
                    MenuItemMarketCode = quoteCode.MarketCode
                };
                // Called from the StockCodeKey setter after SetValue, so StockCodeKey already
                // equals quoteCode here.
                LastMRICode = StockCodeKey;
            }
            else
            {
                // Leaving MRI mode keeps the previous flag in IsLastMRICode before IsMRICode is
                // cleared.
                IsLastMRICode = IsMRICode;
                IsMRICode = false;
            }

            return IsMRICode;
        }

        private QuaberixQuoteBidOfferType GetL1DefaultBidOfferType()
        {
            QuaberixQuoteBidOfferType bidOfferType = QuaberixQuoteBidOfferType.None;
            // The setting is matched case-insensitively against ONE, FIVE and TEN. For example,
            // "five" gives Five; an empty, missing or other value gives None.
            string setting = SettingService.Read<string>("L1DefaultBidOfferType");
            if (!string.IsNullOrEmpty(setting))
            {
                if (setting.ToUpper() == "ONE")
                {
                    bidOfferType = QuaberixQuoteBidOfferType.One;
                }
                else if (setting.ToUpper() == "FIVE")
                {
                    bidOfferType = QuaberixQuoteBidOfferType.Five;
                }
                else if (setting.ToUpper() == "TEN")
                {
                    bidOfferType = QuaberixQuoteBidOfferType.Ten;
                }
            }

            return bidOfferType;
        }

        private void GetBseOldMarket(QuoteCode quoteCode)
        {
            // The flag is cleared at once and, for market "BJSE", set later by the snapshot
            // callback when its SpecialMarker is "OLD". Codes from other markets stay false.
            IsBSEOldCode = false;
            if (quoteCode.MarketCode == "BJSE")
            {
                QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, snapshot =>
                {
                    IsBSEOldCode = snapshot.SpecialMarker == "OLD";
                });
            }
        }
        #endregion

        #region 初始化

        /// <summary>
        /// Fills the chart type choices in display order and selects the first one, HOURLINE, as
        /// the default. The constructor calls this before any binding reads ChartType.
        /// </summary>
        private void InitializeComponent()
        {
            this.ChartTypes = new ObservableCollection<StockChartType>()
            {
                StockChartType.HOURLINE,
                StockChartType.FiveMinute,
                StockChartType.MINUTE,
                StockChartType.DAY_K,
                StockChartType.WEEK_K,
                StockChartType.TIME_SHARING_WEEK_K,
                StockChartType.TIME_SHARING_MONTH_K,
                StockChartType.TIME_SHARING_QUARTER_K,
                StockChartType.TIME_SHARING_YEAR_K
            };
            this.ChartType = ChartTypes[0];
        }
        #endregion

        #region  事件
        private void StockCodeKey_PropertyChanged(QuoteCode value)
        {
            // Null or incomplete codes, including the null assigned by WhenQuoteLevel, leave every
            // derived flag as it was.
            if (!IsValidCode(value)) return;
            if (IsRegistration)
            {
                RegistrationSnapshot = QuoteHelper.GetStaticSnapshot(value.ProdCode, value.MarketCode);
            }

            // For BJSE codes the old-code flag may change after this method returns, when the
            // snapshot callback runs.
            GetBseOldMarket(value);

            // The board refresh and the watchlist flag run for every valid code, MRI codes
            // included, because they come before CheckMRICode.
            B2C_GetMRI();
            IsOptional = UserContext.IndividualManager.ExistIndividualStock(value.ProdCode, value.MarketCode, "");
            if (CheckMRICode(value))
            {
                return;
            }

            // The layout follows the quote level of the code's own MIC. Level1 hides the Level2
            // controls; Level2 shows them and may show the fund analysis; any other level leaves
            // both flags unchanged.
            int quoteLevel = QuoteHelper.GetQuoteLevel(value.Mic);
            if (quoteLevel == (int)QuoteLevel.Level1)                                                                           //获取一级数据，左侧二级买卖信息隐藏，更换为买卖盘+最新
            {
                IsShowLevel2Control = false;
            }
            else if (quoteLevel == (int)QuoteLevel.Level2)                                                                      //获取二级数据，左侧二级信息显示
            {
                IsShowLevel2Control = true;

                //是否开启账户资金流向(竞价分析)
                IsShowFundAnalyse = false;
                // Fund analysis is shown only when the account fund flow setting is on and the
                // market code is in sloganMarketList. It is reset to false first, so switching to
                // a market outside the list hides it.
                if (SettingService.Read<bool>(Constant.RECORD_IS_OPEN_ACCOUNT_FUND_REFLECT) && sloganMarketList.Split(',').Contains(value.MarketCode))
                {
                    IsShowFundAnalyse = true;
                }

                // Own-order counts at level one are recomputed only for Level2 codes, and
                // B2C_GetQuoteData skips the count while the view is collapsed.
                B2C_GetQuoteData(StockCodeKey);
            }
        }

        //切换图表或者趋势触发
        private void TabChgValueChanged(int index)
        {
            // Only tab indexes 0 and 1 update PreQuoteTabIndex. For example, moving to index 2
            // keeps whichever of 0 or 1 was last selected.
            if (index == 0)
            {
                PreQuoteTabIndex = index;
            }
            else if (index == 1)
            {
                PreQuoteTabIndex = index;
            }
            // The chart panel's visibility handler is attached on each tab change, because the
            // panel may only exist in the visual tree once its tab has been shown.
            AttachChartPanelVisibleChanged();
        }
        #endregion
    }
}
