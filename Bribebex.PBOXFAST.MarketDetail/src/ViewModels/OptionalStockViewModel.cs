/*
 * Runs a market-detail panel with two combo boxes, a block list and two quote boards. The
 * watchlist combo lists the user's groups and account holdings, and the ranking combo lists two
 * ranking views. The constructor reads a page setting and subscribes to option-login messages.
 * OnOpened looks up the controls in the view; if any is missing, a one-second timer retries until
 * all are found. It then wires the group and board events and fills both combo boxes from a
 * background task, marshalling each item change onto the UI thread. A selection in either combo
 * builds a MarketMenuItemKey, loads a snapshot list into allQuoteBoard and passes the key to
 * GetAndShowMarketDetails, which mirrors the choice onto optionQuoteBoard. Snapshot lists are
 * filled by asynchronous callbacks that reload the board only if the same view is still selected,
 * and picking a stock publishes a MarketChartMessage.
 */
#region Using Directives

using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Component.Quote.Common.Model;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Quotes;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

#endregion

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    public class OptionalStockViewModel : Plugin
    {
        #region Private Member Fields

        /// <summary>
        /// Resolved in the constructor. It receives MarketLastQuoteCode on each StockCodeKey set
        /// and supplies ExchangeTypeMarketCodeStatic for the hot-ranking request. The "as" cast
        /// gives null instead of throwing if IGlobal resolves to another type.
        /// </summary>
        private Global global;
        /// <summary>
        /// Left menu list, found under Constant.MENU_LOGO. Both combo actions set its SelectedIndex
        /// to -1, so no block stays highlighted while a watchlist or ranking view is shown.
        /// </summary>
        private QuaberixQuoteBlockList quaberixQuoteBlockList;
        /// <summary>
        /// Main board. Every watchlist, holdings, ranking and special-marker choice calls
        /// LoadProducts on it, and its IsComponentContentInitialized flag gates both combo actions.
        /// </summary>
        private QuaberixQuoteBoard allQuoteBoard;
        /// <summary>
        /// Secondary board. It is updated only through GetAndShowMarketDetails, and only while
        /// IsActived is true. When this field is still null it is looked up lazily in several
        /// places.
        /// </summary>
        private QuaberixQuoteBoard optionQuoteBoard;
        /// <summary>
        /// Found on the first StockCodeKey set that can locate it. After that the ChartInitComplete
        /// handler stays attached for the life of this view model.
        /// </summary>
        private QuaberixQuoteKLineChart quaberixQuoteKLineChart;

        /// <summary>
        /// LoadOperationData builds its items in this order: the MY_STOCK entry (only if the
        /// individual-stock group exists), HOLD_STOCK, the other groups, and MY_FAVORITES last. The
        /// credit holdings entry is inserted at index 2 after login.
        /// </summary>
        private ComboBox optionalComboBox;

        /// <summary>
        /// 是否期权
        /// </summary>
        public bool isOptionMenu = true;
        /// <summary>
        /// 是否沪深股市
        /// </summary>
        public bool isQuotationBoard = true;

        //持仓(普通账户、信用账户)
        private List<QuoteSnapshot> holdStockQuoteSnapshotList1 = new List<QuoteSnapshot>();
        /// <summary>
        /// Ordinary-account and credit-account holdings. Each list object is kept for the life of
        /// the view model: it is cleared and then refilled in place by ExecAck and ExecAck1, never
        /// replaced.
        /// </summary>
        private List<QuoteSnapshot> holdStockQuoteSnapshotList2 = new List<QuoteSnapshot>();

        //上次选中的关注
        private ComboBoxItem OptionalComboBoxItem;
        /// <summary>
        /// Ranking combo. InitCOMList fills it with MRI_SH_SZ and MRI_HOT. Its current item decides
        /// which ranking list GetAndShowMarketDetails and the RestoreDefault handlers load.
        /// </summary>
        private ComboBox MRIComboBox;

        /// <summary>
        /// Ranking lists. The reply callbacks GetOptionStockAck1 and GetOptionStockAck2 replace
        /// them rather than mutate them. Both start empty, so a first selection loads an empty
        /// board until the reply arrives.
        /// </summary>
        private List<QuoteSnapshot> allStockQuoteSnapshotList = new List<QuoteSnapshot>();
        private List<QuoteSnapshot> allOptionQuoteSnapshotList = new List<QuoteSnapshot>();

        /// <summary>
        /// Last ranking item applied. InitCOMList points it at the MRI_SH_SZ item and then selects
        /// it, which makes SH/SZ the starting selection.
        /// </summary>
        private ComboBoxItem MRIComboBoxItem;
        /// <summary>
        /// While true, both ranking-combo handlers return at once. InitCOMList clears it only in
        /// its last UI step, after the starting selection is made, so that selection does not
        /// trigger a board load.
        /// </summary>
        private bool MRIListInited = true;

        //特征码的产品列表
        private List<QuoteSnapshot> grfList1 = new List<QuoteSnapshot>();
        /// <summary>
        /// Caches for the PRICE_UP_OVER_5 and PRICE_UP_DOWN_3 lists. A non-empty cache is reused
        /// without refetching, while an empty one is fetched again on the next selection.
        /// </summary>
        private List<QuoteSnapshot> grfList2 = new List<QuoteSnapshot>();

        /// <summary>
        /// 等待关注界面加载完成
        /// </summary>
        private System.Timers.Timer timer = null;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on pool threads, so a slow tick could overlap the
        /// next one. This lock makes each lookup-and-wire pass finish before another begins.
        /// </summary>
        private readonly object timerLock = new object();
        /// <summary>
        /// Raised with Interlocked.Increment on each ordinary-holdings load. A snapshot callback
        /// whose captured id no longer matches is dropped, so only the newest request fills the
        /// list.
        /// </summary>
        private int holdStockRequestId = 0;

        //是否初始化了用户信息
        private bool initiedUserInfo = false;
        #endregion

        #region Properties
        /// <summary>
        /// [属性] 股票代码
        /// </summary>
        public QuoteCode StockCodeKey
        {
            get { return GetValue<QuoteCode>(() => this.StockCodeKey); }
            set
            {
                // The callback passed to SetValue stores the new code as the app-wide last quote
                // code. It then makes sure the K-line chart is located and hooked.
                SetValue(() => this.StockCodeKey, value, () =>
                {
                    global.MarketLastQuoteCode = StockCodeKey;
                    // This call only looks up the chart and attaches its handler the first time.
                    // Later stock changes do nothing here.
                    OnBtnLoadBigCharOnClick();
                });
            }
        }

        /// <summary>
        /// [属性] 股票代码(扩展)
        /// </summary>
        public QuoteCode StockCodeKeyExtend
        {
            get { return GetValue<QuoteCode>(() => this.StockCodeKeyExtend); }
            set { SetValue(() => this.StockCodeKeyExtend, value); }
        }

        /// <summary>
        /// [属性] 菜单节点
        /// </summary>
        public MarketMenuItemKey MenuItemKey
        {
            get { return GetValue<MarketMenuItemKey>(() => this.MenuItemKey); }
            set { SetValue(() => this.MenuItemKey, value); }
        }

        /// <summary>
        /// [属性] 重新加载
        /// </summary>
        public bool Reload
        {
            get { return GetValue<bool>(() => this.Reload); }
            set { SetValue(() => this.Reload, value); }
        }

        /// <summary>
        /// [属性] 市场代码列表
        /// </summary>
        public List<MarketMenuItemKey> MenuItemKeys
        {
            get { return GetValue<List<MarketMenuItemKey>>(() => this.MenuItemKeys); }
            set { SetValue(() => this.MenuItemKeys, value); }
        }

        /// <summary>
        /// [属性] K线上方图表类型
        /// </summary>
        public StockChartType ChartTypeUp
        {
            get { return GetValue<StockChartType>(() => this.ChartTypeUp); }
            set
            {
                SetValue(() => this.ChartTypeUp, value);
                // Rebuilds the bound collection as a one-element list holding only the newest
                // chart type. For example, setting PriceVolumeComboChart leaves exactly {
                // PriceVolumeComboChart }.
                ChartTypeCollectionUp = new ObservableCollection<StockChartType> { ChartTypeUp };
            }
        }

        /// <summary>
        /// [属性] K线下方图表类型
        /// </summary>
        public StockChartType ChartTypeDown
        {
            get { return GetValue<StockChartType>(() => this.ChartTypeDown); }
            set
            {
                SetValue(() => this.ChartTypeDown, value);
                // Same as ChartTypeUp: the lower collection always holds just the latest type.
                ChartTypeCollectionDown = new ObservableCollection<StockChartType> { ChartTypeDown };
            }
        }

        /// <summary>
        /// [属性] K线上方图表类型集合
        /// </summary>
        public ObservableCollection<StockChartType> ChartTypeCollectionUp
        {
            get { return GetValue<ObservableCollection<StockChartType>>(() => this.ChartTypeCollectionUp); }
            set { SetValue(() => this.ChartTypeCollectionUp, value); }
        }

        /// <summary>
        /// [属性] K线下方图表类型集合
        /// </summary>
        public ObservableCollection<StockChartType> ChartTypeCollectionDown
        {
            get { return GetValue<ObservableCollection<StockChartType>>(() => this.ChartTypeCollectionDown); }
            set { SetValue(() => this.ChartTypeCollectionDown, value); }
        }

        /// <summary>
        /// 报价TabIndex
        /// </summary>
        public int QuoteTabIndex
        {
            get { return GetValue<int>(() => this.QuoteTabIndex); }
            set { SetValue(() => this.QuoteTabIndex, value); }
        }

        /// <summary>
        /// 关注选择
        /// </summary>
        public bool OptionalComboBoxIsSelected
        {
            get { return GetValue<bool>(() => this.OptionalComboBoxIsSelected); }
            // ResetPanels1 and ResetPanels2 set this flag and MRIComboBoxIsSelected as a pair. A
            // watchlist choice gives (true, false), a ranking choice gives (false, true), and
            // block-menu and special-marker choices give (false, false).
            set { SetValue(() => this.OptionalComboBoxIsSelected, value); }
        }

        /// <summary>
        /// [属性] IsEnableStarMarketGrowth
        /// </summary>
        public bool IsEnableStarMarketGrowth
        {
            get { return GetValue<bool>(() => this.IsEnableStarMarketGrowth); }
            set { SetValue(() => this.IsEnableStarMarketGrowth, value); }
        }


        /// <summary>
        /// 三大排名选择
        /// </summary>
        public bool MRIComboBoxIsSelected
        {
            get { return GetValue<bool>(() => this.MRIComboBoxIsSelected); }
            set { SetValue(() => this.MRIComboBoxIsSelected, value); }
        }
        #endregion

        #region Construction
        /// <summary>
        /// [构造函数] - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
        /// </summary>
        public OptionalStockViewModel()
        {
            // Every later use of global, such as the StockCodeKey callback and the hot-ranking
            // request, relies on this lookup.
            global = IoC.Get<IGlobal>() as Global;

            // Stores the result of the right check for binding; the view model itself reads it
            // nowhere else.
            this.IsEnableStarMarketGrowth = SpecialRightHelper.GetRightByIndex(10, "2000");

            // The setting must both exist and equal MENU_TRADE to start with isQuotationBoard
            // false. OnIndividualStockSelected sets it back to true, and an OptionFlagMessage can
            // overwrite it at any time.
            if (Global.UserConfig.HasItem(Bribebex.PBOXFAST.Infrastructure.Constant.QUOTATION_PAGE_SETINFO_CONFIG) &&
                Global.UserConfig.GetItem(Bribebex.PBOXFAST.Infrastructure.Constant.QUOTATION_PAGE_SETINFO_CONFIG).Value == Bribebex.PBOXFAST.Infrastructure.Constant.MENU_TRADE)
            {
                isQuotationBoard = false;
            }

            //注册登录成功的消息接收
            SubscribeMessage<UserLoginMessage>(OnUserLogin, msg => msg.UserType == UserType.OptionLoginSuccess, ThreadOption.BackgroundThread);
        }
        #endregion

        #region Cuxtomized Event Methods - Overrided
        /// <summary>
        /// [1] 当模块打开后执行的方法
        /// </summary>
        public override void OnOpened()
        {
            // A new one-second, repeating timer is made on each open, but it is started only when
            // the control lookup below comes up short.
            timer = new System.Timers.Timer(1000) { AutoReset = true };
            timer.Elapsed += OnTimedEvent_Elapsed;

            optionQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.OPTION_QUOTE_BOARD);
            optionalComboBox = VisualTreeOper.FindFirstVisualChild<ComboBox>(base.View, Constant.OPTION_QUICK_SELECTION);
            quaberixQuoteBlockList = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBlockList>(base.View, Constant.MENU_LOGO);
            allQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.ALL_QUOTE_BOARD);
            MRIComboBox = VisualTreeOper.FindFirstVisualChild<ComboBox>(base.View, Constant.MRI_QUICK_SELECTION);

            #region Check the result
            // Any of these four controls may not be in the visual tree yet. The timer then retries
            // through loaded(), which performs the same wiring. optionQuoteBoard is not part of
            // the check because other code looks it up lazily.
            if (this.quaberixQuoteBlockList == null || this.allQuoteBoard == null || this.optionalComboBox == null || this.MRIComboBox == null)
            {
                timer.Start();
                return;
            }

            // Keeps the watchlist combo in step with group adds, removals and renames made
            // elsewhere, such as in the group-management dialog.
            UserContext.IndividualManager.OnAddIndividualGroup += UserContext_IndividualManager_OnAddIndividualGroup;
            UserContext.IndividualManager.OnRemoveIndividualGroup += UserContext_IndividualManager_OnRemoveIndividualGroup;
            UserContext.IndividualManager.OnRenameIndividualGroup += UserContext_IndividualManager_OnRenameIndividualGroup;

            // Removing the handler before adding it means a second pass through this wiring never
            // attaches it twice.
            allQuoteBoard.RestoreDefaultClicked -= allQuoteBoard_RestoreDefaultClicked;
            allQuoteBoard.RestoreDefaultClicked += new RoutedEventHandler(allQuoteBoard_RestoreDefaultClicked);

            // Queued to the UI thread. MenuItemKeys is only available once that queued work has
            // run.
            LoadLeftQuoteBoard();
            // InitCOMList runs before LoadOperationData on the same pool thread. Both change combo
            // items only inside Execute.OnUIThread, so the panel is filled without blocking the
            // open.
            Task.Run(() =>
            {
                InitCOMList();
                LoadOperationData();
            });
            // This subscribes the panel's message handlers, run here or from loaded() on the timer
            // path.
            this.SubScribeMarketChartMessage();
            #endregion
        }

        /// <summary>
        /// Renames the first item whose text equals oldName. If no item matches, the combo is left
        /// unchanged.
        /// </summary>
        private void UserContext_IndividualManager_OnRenameIndividualGroup(string oldName, string newName)
        {
            if (this.optionalComboBox != null)
            {
                var individualGroups = this.optionalComboBox.Items.Cast<ComboBoxItem>().ToList();

                if (individualGroups != null)
                {
                    ComboBoxItem comboBoxItem = individualGroups.Find(key => key.Content.ToString() == oldName);

                    if (comboBoxItem != null)
                    {
                        comboBoxItem.Content = newName;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the item whose text matches name; FindIndex gives -1 for no match, and then
        /// nothing is removed.
        /// </summary>
        private void UserContext_IndividualManager_OnRemoveIndividualGroup(string name)
        {
            if (this.optionalComboBox != null)
            {
                var individualGroups = this.optionalComboBox.Items.Cast<ComboBoxItem>().ToList();

                int? index = individualGroups?.FindIndex(key => key.Content.ToString() == name);
                if (index != null && index >= 0)
                {
                    // If the removed group is the current selection, selection first moves to
                    // index 0, which raises SelectionChanged and runs that item's action. For
                    // example, with [MY_STOCK, HOLD_STOCK, GroupA, MY_FAVORITES] and GroupA
                    // selected, MY_STOCK becomes selected and then index 2 is removed.
                    if (this.optionalComboBox.SelectedIndex == index)
                    {
                        this.optionalComboBox.SelectedIndex = 0;
                    }

                    this.optionalComboBox.Items.RemoveAt((int)index);
                }
            }
        }

        /// <summary>
        /// New groups go in at Count - 1, just before the last item. That item is MY_FAVORITES,
        /// which LoadOperationData adds last, so MY_FAVORITES stays at the end. With an empty item
        /// list the index would be -1, which Insert rejects with an exception.
        /// </summary>
        private void UserContext_IndividualManager_OnAddIndividualGroup(string name)
        {
            if (this.optionalComboBox != null)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = name;

                this.optionalComboBox.Items.Insert(optionalComboBox.Items.Count - 1, comboBoxItem);
            }
        }

        private void LoadOperationData()
        {
            // When nothing is selected yet and the watchlist is empty, two fixed product/market
            // pairs are seeded. Either one is skipped if StockInfoToQuoteCode returns null, and
            // the adds run on the UI thread.
            if (this.MenuItemKey == null && UserContext.IndividualManager.GetIndividualStock().Count <= 0)
            {

                QuoteCode quoteCode1 = MarketExchangeTypeHelper.StockInfoToQuoteCode("000561", "2000");
                if (quoteCode1 != null)
                {
                    Execute.OnUIThread(() =>
                    {
                        UserContext.IndividualManager.AddIndividualStock(quoteCode1.ProdCode, quoteCode1.MarketCode);
                    });
                }

                QuoteCode quoteCode2 = MarketExchangeTypeHelper.StockInfoToQuoteCode("00001", "15");

                if (quoteCode2 != null)
                {
                    Execute.OnUIThread(() =>
                    {
                        UserContext.IndividualManager.AddIndividualStock(quoteCode2.ProdCode, quoteCode2.MarketCode);
                    });
                }
            }

            // Starts the ordinary-holdings fetch early. Because the method is async void, this
            // call returns at its first await and the list fills later through its callback.
            LoadHoldStockQuoteSnapshotList();

            if (optionalComboBox != null)
            {
                ComboBoxItem selfSelectedComboBoxItem = null;

                // The handlers are attached before any items exist. The SelectedItem assignment at
                // the end therefore raises SelectionChanged and runs the first watchlist action.
                optionalComboBox.SelectionChanged += this.OptionalComboBox_SelectionChanged;
                optionalComboBox.PreviewMouseDown += this.optionalComboBox_PreviewMouseDown;

                // The individual-stock group is shown under the MY_STOCK label, not its own name.
                // The loop stops at the first match, so at most one such item is added, and it is
                // remembered as the starting selection.
                foreach (var item in UserContext.IndividualManager.GetIndividualGroup())
                {
                    if (item == UserContext.IndividualManager.IndividualStockName)
                    {
                        Execute.OnUIThread(() =>
                        {
                            selfSelectedComboBoxItem = new ComboBoxItem();
                            selfSelectedComboBoxItem.Content = Constant.MY_STOCK;
                            this.OptionalComboBoxItem = selfSelectedComboBoxItem;
                            this.optionalComboBox.Items.Add(selfSelectedComboBoxItem);
                        });
                        break;
                    }
                }
                // HOLD_STOCK is always added. Setting initiedUserInfo here releases OnUserLogin's
                // wait, and ComMRILogionAsync adds the credit entry at once if the credit user is
                // already present.
                Execute.OnUIThread(() =>
                {
                    selfSelectedComboBoxItem = new ComboBoxItem();
                    selfSelectedComboBoxItem.Content = Constant.HOLD_STOCK;
                    this.optionalComboBox.Items.Add(selfSelectedComboBoxItem);
                    initiedUserInfo = true;
                    ComMRILogionAsync();
                });
                // Adds every other group in the order GetIndividualGroup returns them. Each lambda
                // captures its own loop item, because C# 5 and later give foreach a fresh variable
                // on each pass.
                foreach (var item in UserContext.IndividualManager.GetIndividualGroup())
                {
                    if (item != UserContext.IndividualManager.IndividualStockName)
                    {
                        Execute.OnUIThread(() =>
                        {
                            selfSelectedComboBoxItem = new ComboBoxItem();
                            selfSelectedComboBoxItem.Content = item;
                            this.optionalComboBox.Items.Add(selfSelectedComboBoxItem);
                        });
                    }
                }
                // MY_FAVORITES goes last, where OnAddIndividualGroup relies on finding it.
                // Selecting OptionalComboBoxItem picks MY_STOCK, or selects nothing if the
                // individual-stock group was absent.
                Execute.OnUIThread(() =>
                {
                    selfSelectedComboBoxItem = new ComboBoxItem();
                    selfSelectedComboBoxItem.Content = Constant.MY_FAVORITES;
                    this.optionalComboBox.Items.Add(selfSelectedComboBoxItem);
                    this.optionalComboBox.SelectedItem = this.OptionalComboBoxItem;
                });
            }
        }

        /// <summary>
        /// 信用账户登录后添加信用持仓项
        /// </summary>
        private void ComMRILogionAsync()
        {
            // Without a credit user nothing is added. The text scan makes repeated calls, from
            // LoadOperationData and from OnUserLogin, add the entry only once.
            if (CreUser != null)
            {
                bool hasItem = false;

                for (int i = 0; i < optionalComboBox.Items.Count; i++)
                {
                    if (((ComboBoxItem)optionalComboBox.Items[i]).Content.ToString() == Constant.CREDIT_HOLD_STOCK)
                    {
                        hasItem = true;
                        break;
                    }
                }

                if (!hasItem)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = Constant.CREDIT_HOLD_STOCK;
                    // Index 2 puts the entry right after MY_STOCK and HOLD_STOCK when both exist.
                    // For example, [MY_STOCK, HOLD_STOCK, GroupA, MY_FAVORITES] becomes [MY_STOCK,
                    // HOLD_STOCK, CREDIT_HOLD_STOCK, GroupA, MY_FAVORITES].
                    optionalComboBox.Items.Insert(2, comboBoxItem);
                }
            }
        }

        /// <summary>
        /// Pressing the box reruns the current item's action even when the selection does not
        /// change, and SelectionChanged then runs it again for a new pick.
        /// </summary>
        private void optionalComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(optionalComboBox);
            // Presses whose X offset within the combo box is from 70 to 85 inclusive are ignored.
            // For example, X = 75 does nothing and X = 60 reruns the action.
            if (position.X >= 70 && position.X <= 85)
            {
                return;
            }
            ResetPanels1(true);
            ResetPanels2(false);
            OptionalComboBoxSelectedAction();
        }

        private void OptionalComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetPanels1(true);
            ResetPanels2(false);
            OptionalComboBoxSelectedAction();
        }

        //选择、更改关注后的动作
        private void OptionalComboBoxSelectedAction()
        {
            // Does nothing until the main board has built its content.
            // ComponentInitializedCommandExcute calls this method again once the board is ready,
            // which applies the pending selection.
            if (allQuoteBoard == null || !allQuoteBoard.IsComponentContentInitialized) return;

            ComboBoxItem comboBoxItem = optionalComboBox.SelectedItem as ComboBoxItem;
            if (comboBoxItem != null && comboBoxItem.Content != null)
            {
                string selectionString = comboBoxItem.Content.ToString();

                //自选股
                if (selectionString == Constant.MY_FAVORITES)
                {
                    // MY_FAVORITES is a command, not a view. The selection snaps back to the last
                    // real item, which raises SelectionChanged for that item, and then the modal
                    // group manager opens. The early return leaves OptionalComboBoxItem unchanged.
                    optionalComboBox.SelectedItem = OptionalComboBoxItem;

                    Window individualStockWindow = new IndividualGroupManagement(200);
                    individualStockWindow.Owner = Window.GetWindow(base.View);
                    individualStockWindow.ShowDialog();
                    return;
                }

                // MY_STOCK maps to a system menu named after the individual-stock group. The board
                // content then depends only on the key passed on.
                if (selectionString == Constant.MY_STOCK)
                {
                    MarketMenuItemKey model = new MarketMenuItemKey()
                    {
                        Type = MenuType.System,
                        MenuItemMarketCode = UserContext.IndividualManager.IndividualStockName,
                        MenuItemName = UserContext.IndividualManager.IndividualStockName
                    };
                    MenuItemKey = model;
                    GetAndShowMarketDetails(MenuItemKey);
                }
                else if (selectionString == Constant.HOLD_STOCK)
                {
                    MarketMenuItemKey model = new MarketMenuItemKey()
                    {
                        Type = MenuType.SpecialMarker,
                        MenuItemMarketCode = Constant.HOLD_STOCK,
                        MenuItemName = Constant.HOLD_STOCK
                    };
                    MenuItemKey = model;
                    // The reload is async void and fills its list through a callback, so the board
                    // is loaded again once the new positions arrive.
                    LoadHoldStockQuoteSnapshotList();
                    // LoadHoldStockQuoteSnapshotList clears the list before its first await. This
                    // call therefore loads the board with an empty list, and the reload in the
                    // snapshot callback fills it.
                    this.allQuoteBoard.LoadProducts(this.holdStockQuoteSnapshotList1);
                    GetAndShowMarketDetails(MenuItemKey);
                }
                else if (selectionString == Constant.CREDIT_HOLD_STOCK)
                {
                    MarketMenuItemKey model = new MarketMenuItemKey()
                    {
                        Type = MenuType.SpecialMarker,
                        MenuItemMarketCode = Constant.CREDIT_HOLD_STOCK,
                        MenuItemName = Constant.CREDIT_HOLD_STOCK
                    };
                    MenuItemKey = model;
                    // Unlike the ordinary-holdings path, no callback reloads the board after
                    // ExecAck1 appends the credit snapshots. The board is loaded here with the
                    // list as it stands when this call runs.
                    LoadHoldStockQuoteSnapshotList2();
                    this.allQuoteBoard.LoadProducts(this.holdStockQuoteSnapshotList2);
                    GetAndShowMarketDetails(MenuItemKey);
                }
                else
                {
                    // Any other text is treated as a user group name and becomes a system menu key
                    // carrying that name.
                    MarketMenuItemKey model = new MarketMenuItemKey()
                    {
                        Type = MenuType.System,
                        MenuItemMarketCode = selectionString,
                        MenuItemName = selectionString
                    };
                    MenuItemKey = model;
                    GetAndShowMarketDetails(MenuItemKey);
                }

                isOptionMenu = true;
                // Remembered so that a later MY_FAVORITES click can restore this selection.
                OptionalComboBoxItem = comboBoxItem;
            }

            if (this.quaberixQuoteBlockList != null)
            {
                this.quaberixQuoteBlockList.SelectedIndex = -1;
            }
        }

        private void ResetPanels1(bool flg = true)
        {
            try
            {
                // Skips the assignment when the flag already holds the requested value. Any
                // exception from the property change is logged at debug level and not rethrown.
                if (OptionalComboBoxIsSelected == flg) return;
                this.OptionalComboBoxIsSelected = flg;
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug(ex.Message);
            }
        }
        #endregion

        #region Implicit Start

        /// <summary>
        /// [命令] 全行情界面ComboBox下相应变化 - - - - - - - - - - - - - - - - - - - - - -
        /// </summary>
        public RelayCommand<ExCommandParameter> SelectionChangedCommand
        {
            // Each read of a command property builds a new command instance, and each instance
            // calls the matching private method.
            get { return new RelayCommand<ExCommandParameter>(SelectionChangedCommandExcute); }
        }

        /// <summary>
        /// [命令] 全行情界面行双击打开详情界面 - - - - - - - - - - - - - - - - - - - - - -
        /// </summary>
        public RelayCommand<ExCommandParameter> RowDoubleClickedCommand
        {
            get { return new RelayCommand<ExCommandParameter>(RowDoubleClickedCommandExcute); }
        }

        /// <summary>
        /// [命令] 查询键盘事件回车事件 - - - - - - - - - - - - - - - - - - - - - - -
        /// </summary>
        public RelayCommand<ExCommandParameter> KeyDownCommand
        {
            get { return new RelayCommand<ExCommandParameter>(KeyDownCommandExcute); }
        }

        /// <summary>
        /// [命令] 快速打开K线图（分时图）
        /// </summary>
        public DelegateCommand<string> ChartDoubleClickCommand
        {
            get { return new DelegateCommand<string>(ChartDoubleClickCommandExcute); }
        }

        /// <summary>
        /// [命令] 打开市场设置界面命令
        /// </summary>
        public DelegateCommand OpenMarketSettingCommand
        {
            get
            {
                return new DelegateCommand(OpenMarketSettingCommandExcute);
            }
        }

        /// <summary>
        /// [命令] 自选股加载完成事件
        /// </summary>
        public RelayCommand<ExCommandParameter> ComponentInitializedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(ComponentInitializedCommandExcute);
            }
        }

        /// <summary>
        /// [命令] 菜单选择改变事件
        /// </summary>
        public ICommand MenuItemSelectedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(MenuItemSelectedCommandExcute);
            }
        }
        /// <summary>
        /// [命令] 个股资讯界面单击事件
        /// </summary>
        public RelayCommand<ExCommandParameter> StockBlockWindowClickedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(StockBlockWindowClickedCommandExcute);
            }
        }
        /// <summary>
        /// [命令] 功能模块激活激事件
        /// </summary>
        public RelayCommand<ExCommandParameter> ComponentActivedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(ComponentActivedCommandExecute);
            }
        }
        #endregion

        #region Exicute Start
        /// <summary>
        /// [执行] 功能组件激活事件时，启动子模块
        /// </summary>
        private void ComponentActivedCommandExecute(ExCommandParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }
            // Reapplies the current menu key when the component is activated, because
            // optionQuoteBoard ignores keys while it is inactive.
            GetAndShowMarketDetails(this.MenuItemKey);
        }

        /// <summary>
        /// Finds optionQuoteBoard lazily and wires its RestoreDefault handler once, then acts only
        /// when the board is active. The board's MarketMenuItemKey is set to the incoming key, and
        /// the list to load is chosen by menu name.
        /// </summary>
        private void GetAndShowMarketDetails(MarketMenuItemKey marketMenuItemKey)
        {
            if (this.optionQuoteBoard == null)
            {
                this.optionQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.OPTION_QUOTE_BOARD);
                if (this.optionQuoteBoard != null)
                {
                    this.optionQuoteBoard.RestoreDefaultClicked -= optionQuoteBoard_RestoreDefaultClicked;
                    this.optionQuoteBoard.RestoreDefaultClicked += new RoutedEventHandler(optionQuoteBoard_RestoreDefaultClicked);
                }
            }
            if ((this.optionQuoteBoard != null && this.optionQuoteBoard.IsActived))
            {

                this.optionQuoteBoard.MarketMenuItemKey = marketMenuItemKey;
                // A null key means a ranking list was chosen; the MRI selection decides which
                // snapshot list to show.
                if (marketMenuItemKey == null)
                {
                    // Until the board is initialized, each call adds another handler that applies
                    // the stock-option layout. Several calls before initialization therefore stack
                    // several such handlers.
                    if (!this.optionQuoteBoard.IsComponentContentInitialized)
                    {
                        this.optionQuoteBoard.ComponentContentInitialized += delegate (object sender, RoutedEventArgs args)
                        {
                            QuaberixQuoteBoardLayout quaberixQuoteBoardLayout = ComponentFieldsConfigOper.Instance.GetQuoteBoardLayout(new MarketCategoryType { Type = Bribebex.PBOXFAST.Infrastructure.Constant.MENU_STOCK_OPTION });
                            QuaberixQuoteBoardHelper.LoadQuoteBoardLayout(this.optionQuoteBoard, quaberixQuoteBoardLayout);
                        };
                    }
                    string menuItemName = string.Empty;
                    if (MRIComboBox != null && MRIComboBox.SelectedItem is ComboBoxItem)
                    {
                        menuItemName = (MRIComboBox.SelectedItem as ComboBoxItem).Content.ToString();
                    }
                    // A local key is built from the ranking combo's text. For example, with
                    // MRI_HOT selected the MRI_HOT branch below loads allOptionQuoteSnapshotList.
                    // The board itself keeps the null key set above.
                    marketMenuItemKey = new MarketMenuItemKey();
                    marketMenuItemKey.MenuItemName = menuItemName;
                }
                // Every branch follows the same pattern: it queues a deferred load for when the
                // board finishes initializing, and also loads at once with the list as it is now.
                if (marketMenuItemKey.MenuItemName == Constant.HOLD_STOCK)
                {
                    if (!this.optionQuoteBoard.IsComponentContentInitialized)
                    {
                        this.optionQuoteBoard.ComponentContentInitialized += delegate (object sender, RoutedEventArgs args)
                        {
                            this.optionQuoteBoard.LoadProducts(this.holdStockQuoteSnapshotList1);
                        };
                    }

                    this.optionQuoteBoard.LoadProducts(this.holdStockQuoteSnapshotList1);
                }
                else if (marketMenuItemKey.MenuItemName == Constant.CREDIT_HOLD_STOCK)
                {
                    if (!this.optionQuoteBoard.IsComponentContentInitialized)
                    {
                        this.optionQuoteBoard.ComponentContentInitialized += delegate (object sender, RoutedEventArgs args)
                        {
                            this.optionQuoteBoard.LoadProducts(this.holdStockQuoteSnapshotList2);
                        };
                    }
                    this.optionQuoteBoard.LoadProducts(this.holdStockQuoteSnapshotList2);
                }
                else if (marketMenuItemKey.MenuItemName == Constant.MRI_SH_SZ)
                {
                    if (!this.optionQuoteBoard.IsComponentContentInitialized)
                    {
                        this.optionQuoteBoard.ComponentContentInitialized += delegate (object sender, RoutedEventArgs args)
                        {
                            this.optionQuoteBoard.LoadProducts(this.allStockQuoteSnapshotList);
                        };
                    }
                    this.optionQuoteBoard.LoadProducts(this.allStockQuoteSnapshotList);
                }
                else if (marketMenuItemKey.MenuItemName == Constant.MRI_HOT)
                {
                    if (!this.optionQuoteBoard.IsComponentContentInitialized)
                    {
                        this.optionQuoteBoard.ComponentContentInitialized += delegate (object sender, RoutedEventArgs args)
                        {
                            this.optionQuoteBoard.LoadProducts(this.allOptionQuoteSnapshotList);
                        };
                    }
                    this.optionQuoteBoard.LoadProducts(this.allOptionQuoteSnapshotList);
                }
                else
                {
                    // Only the two special-marker names load a list here. Any other name, such as
                    // a block menu or a user group, loads nothing, and the board keeps only the
                    // key set above.
                    if (!this.optionQuoteBoard.IsComponentContentInitialized)
                    {
                        // The deferred handler captures marketMenuItemKey and reads its name when
                        // initialization completes, not when the handler is attached.
                        this.optionQuoteBoard.ComponentContentInitialized += delegate (object sender, RoutedEventArgs args)
                        {
                            if (marketMenuItemKey.MenuItemName == Constant.PRICE_UP_OVER_5)
                            {
                                this.optionQuoteBoard.LoadProducts(this.grfList1);
                            }
                            else if (marketMenuItemKey.MenuItemName == Constant.PRICE_UP_DOWN_3)
                            {
                                this.optionQuoteBoard.LoadProducts(this.grfList2);
                            }
                        };
                    }
                    if (marketMenuItemKey.MenuItemName == Constant.PRICE_UP_OVER_5)
                    {
                        this.optionQuoteBoard.LoadProducts(this.grfList1);
                    }
                    else if (marketMenuItemKey.MenuItemName == Constant.PRICE_UP_DOWN_3)
                    {
                        this.optionQuoteBoard.LoadProducts(this.grfList2);
                    }
                }
            }
        }

        /// <summary>
        /// [执行] 查询键盘事件回车事件
        /// </summary>
        private void KeyDownCommandExcute(ExCommandParameter parameter)
        {
            if (parameter == null) return;
            KeyEventArgs keyEventArgs = parameter.EventArgs as KeyEventArgs;
            // Only the Return key acts. It publishes a query for the current StockCodeKey with no
            // specific chart type.
            if (keyEventArgs != null && keyEventArgs.Key == Key.Return)
            {
                RaiseMarketChartMessageEvent(this.StockCodeKey, Bribebex.PBOXFAST.Infrastructure.EventType.QUOTE_QUERY_STOCK, MarketMenuType.None);
            }
        }
        /// <summary>
        /// [实现] 全行情界面选中行变化 - - - - - - - - - - - - - - - - - - - - - - -         
        /// </summary>
        private void SelectionChangedCommandExcute(ExCommandParameter parameter)
        {
            if (parameter != null)
            {
                // Setting StockCodeKey runs its callback, which records the code globally and
                // hooks the chart.
                this.StockCodeKey = (parameter.EventArgs as QuaberixQuoteEventArgs).Product;
                if (this.allQuoteBoard == null)
                {
                    this.allQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.ALL_QUOTE_BOARD);
                }
                if (this.allQuoteBoard != null)
                {
                    // Both boards scroll to the chosen product, so the row stays visible in
                    // whichever tab is shown.
                    this.allQuoteBoard.ScrollIntoView(this.StockCodeKey.ProdCode, this.StockCodeKey.MarketCode);
                }
                if (this.optionQuoteBoard == null)
                {
                    // StockCodeKeyExtend is updated only while optionQuoteBoard has not yet been
                    // found. Once the field is set, later selections leave StockCodeKeyExtend as
                    // it was.
                    this.StockCodeKeyExtend = this.StockCodeKey;
                    this.optionQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.OPTION_QUOTE_BOARD);
                    if (this.optionQuoteBoard != null)
                    {
                        this.optionQuoteBoard.RestoreDefaultClicked -= optionQuoteBoard_RestoreDefaultClicked;
                        this.optionQuoteBoard.RestoreDefaultClicked += new RoutedEventHandler(optionQuoteBoard_RestoreDefaultClicked);
                    }
                }
                if (this.optionQuoteBoard != null)
                {
                    this.optionQuoteBoard.ScrollIntoView(this.StockCodeKey.ProdCode, this.StockCodeKey.MarketCode);
                }
                // A single-click selection is published as QUOTE_SELECT_STOCK, while double-click
                // and Enter publish QUOTE_QUERY_STOCK.
                RaiseMarketChartMessageEvent(this.StockCodeKey, Bribebex.PBOXFAST.Infrastructure.EventType.QUOTE_SELECT_STOCK, MarketMenuType.None);
            }
        }

        /// <summary>
        /// [实现] 全行情界面行双击打开详情界面 - - - - - - - - - - - - - - - - - - - - - -
        /// </summary>
        private void RowDoubleClickedCommandExcute(ExCommandParameter parameter)
        {
            if (parameter != null)
            {
                this.StockCodeKey = (parameter.EventArgs as QuaberixQuoteEventArgs).Product;
                RaiseMarketChartMessageEvent(this.StockCodeKey, Bribebex.PBOXFAST.Infrastructure.EventType.QUOTE_QUERY_STOCK, MarketMenuType.None);
            }
        }

        /// <summary>
        /// [执行] 市场设置
        /// </summary>
        private void OpenMarketSettingCommandExcute()
        {
            // Needs a current menu key, because its market code opens the settings dialog. Without
            // one the command does nothing.
            if (this.MenuItemKey != null)
            {
                MarketSettingViewModel market = new MarketSettingViewModel(this.MenuItemKey.MenuItemMarketCode);
                bool? result = WindowManager.ShowDialog(market);
                bool OK = true;
                // Only a true dialog result applies the new layout; false and null leave the board
                // unchanged.
                if (result != null && result == OK)
                {
                    if (this.allQuoteBoard != null)
                    {
                        QuaberixQuoteBoardLayout quaberixQuoteBoardLayout = ComponentFieldsConfigOper.Instance.GetQuoteBoardLayout((MarketCategoryType)market._marketCategory);
                        QuaberixQuoteBoardHelper.LoadQuoteBoardLayout(this.allQuoteBoard, quaberixQuoteBoardLayout);
                        // Flipping Reload always changes its value, so anything bound to it sees a
                        // change even though the flag itself carries no meaning here.
                        this.Reload = !this.Reload;
                    }
                }
            }
        }
        /// <summary>
        /// [执行] 快速打开K线图（分时图）
        /// </summary>
        private void ChartDoubleClickCommandExcute(string chartType)
        {
            QuoteCode quote = this.StockCodeKey;
            Bribebex.PBOXFAST.Infrastructure.EventType eventType = Bribebex.PBOXFAST.Infrastructure.EventType.QUOTE_QUERY_STOCK;
            // Only the exact text "timeSharing" selects the time-share chart. Any other value,
            // including null, selects the K-line chart, and the message asks for that specific
            // chart.
            MarketMenuType marketMenuType = chartType == "timeSharing" ? MarketMenuType.TimeShareChart : MarketMenuType.KLineChart;
            RaiseMarketChartMessageEvent(quote, eventType, marketMenuType, true);
        }


        /// <summary>
        /// [执行] 自选股加载完成
        /// </summary>
        private void ComponentInitializedCommandExcute(ExCommandParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }
            // Resets the panel once the watchlist component is ready: it clears Reload and sets
            // the default upper and lower chart types.
            this.Reload = false;
            this.ChartTypeUp = StockChartType.PriceVolumeComboChart;
            this.ChartTypeDown = StockChartType.VolumesChart;
            // Moves to the next watchlist stock after the current one (the list provider's Next
            // takes the code and the list; the first commit passed a third flag, false, that no
            // form of it takes).
            this.StockCodeKey = UserContext.CurrentQuoteListProvider.Next(this.StockCodeKey, UserContext.IndividualManager.GetIndividualStock());
            object eventArgs = parameter.Parameter;
            // The parameter counts as true only when it converts to true; null or an unconvertible
            // value counts as false.
            bool isIndividual = eventArgs != null && Bribebex.Core.ObjectHelper.CastTo<bool>(eventArgs, false);
            if (isIndividual && this.MenuItemKey != null)
            {
                // Looks up the block menu named like the individual-stock group, and gets null if
                // there is none. The combo action below replaces MenuItemKey again whenever the
                // watchlist combo has a selected item with content.
                this.MenuItemKey = this.MenuItemKeys.Find(m => m.MenuItemName == UserContext.IndividualManager.IndividualStockName);
            }
            // Now that the board is initialized, the guard in OptionalComboBoxSelectedAction
            // passes, and the starting watchlist selection is finally shown.
            OptionalComboBoxSelectedAction();
        }
        /// <summary>
        /// [执行] 自选股股票点击事件
        /// </summary>
        private void StockBlockWindowClickedCommandExcute(ExCommandParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }
            QuaberixQuoteStockBlockWindowClickedEventArgs eventArgs = parameter.EventArgs as QuaberixQuoteStockBlockWindowClickedEventArgs;
            // Setting the code runs the property callback, the same as a selection in a board.
            this.StockCodeKey = eventArgs.Product;
        }
        /// <summary>
        /// [执行] 切换关注
        /// </summary>
        private async void MenuItemSelectedCommandExcute(ExCommandParameter parameter)
        {
            if (parameter == null) return;
            MenuItemSelectedEventArgs menuArgs = parameter.EventArgs as MenuItemSelectedEventArgs;
            if (menuArgs == null) return;

            // The market-setting entry is compared after trimming spaces. It only opens the
            // dialog, and the current menu key stays as it was.
            if (menuArgs.MenuKey.MenuItemName.Trim().Equals(Constant.MARKET_SETTING))
            {
                OpenMarketSettingCommandExcute();
                return;
            }

            // Special-marker menus do not become MenuItemKey here. LoadSpecialMarkerDataAsync
            // builds its own key and does the board loading and panel reset itself.
            if (menuArgs.MenuKey.MenuItemName == Constant.PRICE_UP_OVER_5 || menuArgs.MenuKey.MenuItemName == Constant.PRICE_UP_DOWN_3)
            {
                this.isOptionMenu = false;
                await LoadSpecialMarkerDataAsync(menuArgs.MenuKey.MenuItemName, menuArgs.MenuKey.MenuItemMarketCode);
                return;
            }

            this.MenuItemKey = menuArgs.MenuKey;
            // isOptionMenu is true only for system menus. Clearing both panel flags shows that a
            // block menu, not a combo box, is now the active source.
            this.isOptionMenu = this.MenuItemKey.Type == MenuType.System;
            ResetPanels1(false);
            ResetPanels2(false);
            GetAndShowMarketDetails(this.MenuItemKey);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// 计时器事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimedEvent_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (timerLock)
            {
                // All lookup and wiring happens inside the lock, so overlapping ticks run one
                // after another.
                loaded();
            }
        }

        private void loaded()
        {
            // While any of the four controls is missing, each tick looks them up again on the UI
            // thread. If all are present when this check runs, the timer just stops.
            if (this.quaberixQuoteBlockList == null || this.allQuoteBoard == null || this.optionalComboBox == null || this.MRIComboBox == null)
            {
                //获取等待加载的Item
                Execute.OnUIThread(FindViewComponents);

                // If the lookup has filled all four fields by this re-check, the wiring from
                // OnOpened is done once and the timer stops. Otherwise the next tick, one second
                // later, tries again.
                if (this.quaberixQuoteBlockList != null && this.allQuoteBoard != null && this.optionalComboBox != null && this.MRIComboBox != null)
                {
                    //注册自选股事件
                    UserContext.IndividualManager.OnAddIndividualGroup += UserContext_IndividualManager_OnAddIndividualGroup;
                    UserContext.IndividualManager.OnRemoveIndividualGroup += UserContext_IndividualManager_OnRemoveIndividualGroup;
                    UserContext.IndividualManager.OnRenameIndividualGroup += UserContext_IndividualManager_OnRenameIndividualGroup;

                    allQuoteBoard.RestoreDefaultClicked -= allQuoteBoard_RestoreDefaultClicked;
                    allQuoteBoard.RestoreDefaultClicked += new RoutedEventHandler(allQuoteBoard_RestoreDefaultClicked);

                    LoadLeftQuoteBoard();
                    Task.Run(() =>
                    {
                        InitCOMList();
                        LoadOperationData();
                    });
                    //订阅报价mod切换消息
                    this.SubScribeMarketChartMessage();
                    timer.Stop();
                    return;
                }
            }
            else
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// 查找界面组件
        /// </summary>
        private void FindViewComponents()
        {
            // Setting optionQuoteBoard here means the lazy lookups elsewhere find the field
            // already set, so they skip both the lookup and the RestoreDefaultClicked wiring that
            // comes with it.
            optionQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.OPTION_QUOTE_BOARD);
            optionalComboBox = VisualTreeOper.FindFirstVisualChild<ComboBox>(base.View, Constant.OPTION_QUICK_SELECTION);
            quaberixQuoteBlockList = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBlockList>(base.View, Constant.MENU_LOGO);
            allQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.ALL_QUOTE_BOARD);
            MRIComboBox = VisualTreeOper.FindFirstVisualChild<ComboBox>(base.View, Constant.MRI_QUICK_SELECTION);
        }

        /// <summary>
        /// 获取特征码产品列表并显示
        /// </summary>
        private async Task LoadSpecialMarkerDataAsync(string menuItemName, string marketCode)
        {
            // A null market code returns at once, with no key, board or panel change.
            if (marketCode == null)
            {
                return;
            }

            List<QuoteSnapshot> quoteSnapshotList = new List<QuoteSnapshot>();
            if (menuItemName == Constant.PRICE_UP_OVER_5)
            {
                // A non-empty cached list is reused without a new request. An empty cache, whether
                // never filled or filled with an empty result, is fetched again.
                if (this.grfList1.Count > 0)
                {
                    quoteSnapshotList = this.grfList1;
                }
            }
            else if (menuItemName == Constant.PRICE_UP_DOWN_3 && this.grfList2.Count > 0)
            {
                quoteSnapshotList = this.grfList2;
            }

            if (quoteSnapshotList.Count <= 0)
            {
                try
                {
                    // The market code is a comma-separated list, and each part becomes one market.
                    // For example, "a,b" gives ["a", "b"].
                    string[] marketStr = marketCode.Split(new char[] { ',' });
                    List<string> marketListStr = new List<string>();
                    foreach (string item in marketStr)
                    {
                        marketListStr.Add(item);
                    }

                    List<string> sections = new List<string>();
                    sections.Add("8020020000");
                    sections.Add("8020010000");

                    // Any name other than PRICE_UP_OVER_5 is fetched as PriceUpDown3. The result
                    // is sorted by PriceChange in descending order.
                    SpecialMarker specialMarker = menuItemName == Constant.PRICE_UP_OVER_5 ? SpecialMarker.PriceUpOver5 : SpecialMarker.PriceUpDown3;
                    quoteSnapshotList = QuaberixContext.QuoteAdapter.GetSortGroup(null, marketListStr, specialMarker, "PriceChange", sections, 0, 10000, SortType.Desc).ToList();

                    if (menuItemName == Constant.PRICE_UP_OVER_5)
                    {
                        this.grfList1 = quoteSnapshotList;
                    }
                    else
                    {
                        this.grfList2 = quoteSnapshotList;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the board gets an empty list, and the cache keeps its old value,
                    // so the next selection fetches again.
                    quoteSnapshotList = new List<QuoteSnapshot>();
                    LogHelper.LogException(ex);
                }
            }

            MarketMenuItemKey model = new MarketMenuItemKey()
            {
                Type = MenuType.SpecialMarker,
                MenuItemName = menuItemName
            };
            // The key carries no market code, only the marker name, which GetAndShowMarketDetails
            // matches to choose grfList1 or grfList2.
            this.MenuItemKey = model;

            // Clears any column sort the user set on either board, so the list is shown in the
            // order returned by the fetch.
            if (this.allQuoteBoard != null && this.allQuoteBoard.SortedColumn != null)
            {
                this.allQuoteBoard.SortedColumn.SortDirection = null;
                this.allQuoteBoard.SortedColumn = null;
            }
            if (this.optionQuoteBoard != null && this.optionQuoteBoard.SortedColumn != null)
            {
                this.optionQuoteBoard.SortedColumn.SortDirection = null;
                this.optionQuoteBoard.SortedColumn = null;
            }

            // The board is loaded first, then both panel flags are cleared and the secondary board
            // is updated from the refreshed cache.
            await this.allQuoteBoard.LoadProducts(quoteSnapshotList);
            ResetPanels1(false);
            ResetPanels2(false);
            GetAndShowMarketDetails(this.MenuItemKey);
        }

        /// <summary>
        /// 获取普通账户持仓列表
        /// </summary>
        private async void LoadHoldStockQuoteSnapshotList()
        {
            // The id is taken and the list cleared before the first await, so a board loaded right
            // after this call sees an empty list.
            int requestId = System.Threading.Interlocked.Increment(ref this.holdStockRequestId);
            this.holdStockQuoteSnapshotList1.Clear();
            List<QuoteCode> quoteCodes = new List<QuoteCode>();
            // Positions are queried only when the cached set is null or empty. A non-empty set is
            // reused as it is, so this method does not refresh it.
            if (this.SecuUser.TradeData.PositionInfos == null || this.SecuUser.TradeData.PositionInfos.Count == 0)
            {
                await this.SecuUser.TradeData.QueryPositionInfo();
            }
            if (this.SecuUser.TradeData.PositionInfos != null && this.SecuUser.TradeData.PositionInfos.Count > 0)
            {
                foreach (PositionQryResponse item in this.SecuUser.TradeData.PositionInfos)
                {
                    // Each position becomes one quote code, with its exchange type turned into a
                    // market code. Three positions, for example, give three codes.
                    QuoteCode quoteCode = new QuoteCode()
                    {
                        ProdCode = item.StockCode,
                        MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType)
                    };
                    quoteCodes.Add(quoteCode);
                }
            }
            // Snapshots arrive through ExecAck, which appends to the list that was just cleared.
            // Only the most recent call appends, and the holdings board is reloaded once they arrive.
            QuoteHelper.GetSnapshotList(quoteCodes, reply =>
            {
                // A newer call has raised the counter since this request began, so this reply
                // belongs to a superseded request and is dropped without touching the list.
                if (requestId != this.holdStockRequestId)
                {
                    return;
                }
                ExecAck(reply);
                Execute.OnUIThread(() =>
                {
                    // The board is reloaded only if holdings is still the current menu. A reply
                    // that arrives after the user moved on only fills the list.
                    if (this.allQuoteBoard != null && this.MenuItemKey != null && this.MenuItemKey.MenuItemName == Constant.HOLD_STOCK)
                    {
                        this.allQuoteBoard.LoadProducts(this.holdStockQuoteSnapshotList1);
                        GetAndShowMarketDetails(this.MenuItemKey);
                    }
                });
            });
        }

        /// <summary>
        /// 获取信用账户持仓列表
        /// </summary>
        private async void LoadHoldStockQuoteSnapshotList2()
        {
            // This method has no request counter: every reply is appended to the credit list by
            // ExecAck1, and no board is reloaded.
            this.holdStockQuoteSnapshotList2.Clear();
            List<QuoteCode> quoteCodes = new List<QuoteCode>();
            if (this.CreUser.TradeData.PositionInfos == null || this.CreUser.TradeData.PositionInfos.Count == 0)
            {
                await this.CreUser.TradeData.QueryPositionInfo();
            }
            if (this.CreUser.TradeData.PositionInfos != null && this.CreUser.TradeData.PositionInfos.Count > 0)
            {
                foreach (PositionQryResponse item in this.CreUser.TradeData.PositionInfos)
                {
                    QuoteCode quoteCode = new QuoteCode()
                    {
                        ProdCode = item.StockCode,
                        MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType)
                    };
                    quoteCodes.Add(quoteCode);
                }
            }
            QuoteHelper.GetSnapshotList(quoteCodes, ExecAck1);
        }

        /// <summary>
        /// 登录消息处理
        /// </summary>
        /// <param name="msg"></param>
        private void OnUserLogin(UserLoginMessage msg)
        {
            // Runs on a background thread, for option-login messages only. It starts the
            // credit-holdings load, then blocks this thread in one-second sleeps until
            // LoadOperationData has added HOLD_STOCK. The credit entry's index-2 insert depends on
            // those entries being present.
            LoadHoldStockQuoteSnapshotList2();
            while (!initiedUserInfo)
            {
                System.Threading.Thread.Sleep(1000);
            }
            Execute.OnUIThread(() =>
            {
                if (this.optionalComboBox != null)
                {
                    ComMRILogionAsync();
                }
            });
        }
        #endregion

        #region 界面外部调用
        /// <summary>
        /// 选中关注
        /// </summary>
        internal void OnOptionalComboBoxSelected()
        {
            // Lets the view apply the watchlist combo's current selection, the same way a press on
            // the combo does.
            ResetPanels1(true);
            ResetPanels2(false);
            OptionalComboBoxSelectedAction();
        }

        /// <summary>
        /// 选中自选股
        /// </summary>
        /// <param name="isSelected"></param>
        /// <param name="isIgnore"></param>
        internal void OnIndividualStockSelected(bool isSelected, bool isIgnore = false)
        {
            // Does nothing when isSelected is false or isIgnore is true.
            if (isSelected)
            {
                if (isIgnore)
                {
                    return;
                }
                ResetPanels1(true);
                ResetPanels2(false);
                OptionalComboBoxSelectedAction();
                // Both paths select the individual-stock block by name. The only difference is
                // that a false isQuotationBoard is set back to true afterwards.
                if (isQuotationBoard)
                {
                    SelectMarketByName(UserContext.IndividualManager.IndividualStockName, UserContext.IndividualManager.IndividualStockName);
                    return;
                }
                SelectMarketByName(UserContext.IndividualManager.IndividualStockName, UserContext.IndividualManager.IndividualStockName);
                isQuotationBoard = true;
            }
        }

        /// <summary>
        /// 报价界面获取焦点
        /// </summary>
        /// <param name="isActive"></param>
        internal void FocusQuoteBoard(bool isActive)
        {
            if (isActive)
            {
                // Tab 0 focuses the main board; any other index focuses the secondary board,
                // looking it up first if needed.
                if (QuoteTabIndex == 0)
                {
                    if (this.allQuoteBoard == null)
                    {
                        this.allQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.ALL_QUOTE_BOARD);
                    }
                    if (this.allQuoteBoard != null)
                    {
                        this.allQuoteBoard.Focus();
                    }
                }
                else
                {
                    if (this.optionQuoteBoard == null)
                    {
                        this.optionQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.OPTION_QUOTE_BOARD);
                        if (this.optionQuoteBoard != null)
                        {
                            this.optionQuoteBoard.RestoreDefaultClicked -= optionQuoteBoard_RestoreDefaultClicked;
                            this.optionQuoteBoard.RestoreDefaultClicked += new RoutedEventHandler(optionQuoteBoard_RestoreDefaultClicked);
                        }
                    }
                    if (this.optionQuoteBoard != null)
                    {
                        this.optionQuoteBoard.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// 设置报价TabIndex
        /// </summary>
        /// <param name="index"></param>
        internal void SetQuoteTabIndex(int index)
        {
            QuoteTabIndex = index;
        }
        #endregion

        /// <summary>
        /// 综合排名选择市场
        /// </summary>
        /// <param name="menuName"></param>
        private void OnMarketSelect(string menuName)
        {
            // Marshalled to the UI thread because the ranking message that calls this method is
            // handled on a background thread.
            Execute.OnUIThread(() =>
            {
                // The board on the current tab is sorted by the rank column in descending order
                // before any block is selected.
                if (QuoteTabIndex == 0)
                {
                    if (this.allQuoteBoard == null)
                    {
                        this.allQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.ALL_QUOTE_BOARD);
                    }
                    if (this.allQuoteBoard != null)
                    {
                        this.allQuoteBoard.SetSortDirectionAndSort(Constant.RANK_SORT_COLUMN, ListSortDirection.Descending);
                    }
                }
                else
                {
                    if (this.optionQuoteBoard == null)
                    {
                        this.optionQuoteBoard = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBoard>(base.View, Constant.OPTION_QUOTE_BOARD);
                        if (this.optionQuoteBoard != null)
                        {
                            this.optionQuoteBoard.RestoreDefaultClicked -= optionQuoteBoard_RestoreDefaultClicked;
                            this.optionQuoteBoard.RestoreDefaultClicked += new RoutedEventHandler(optionQuoteBoard_RestoreDefaultClicked);
                        }
                    }
                    if (this.optionQuoteBoard != null)
                    {
                        this.optionQuoteBoard.SetSortDirectionAndSort(Constant.RANK_SORT_COLUMN, ListSortDirection.Descending);
                    }
                }

                // ALL_MARKET only re-sorts, and no block is selected.
                if (menuName == Constant.ALL_MARKET)
                {
                    return;
                }
                if (this.quaberixQuoteBlockList == null)
                {
                    return;
                }
                // Finds the first top-level block with a child node named menuName. For example,
                // block "X" holding child "Y" with menuName "Y" leads to SelectMarketByName("X",
                // "Y").
                MarketMenuItemKey marketMenuItemKey = this.quaberixQuoteBlockList.ItemsSource.FirstOrDefault(key => key.MenuItemNode.Exists(p => p.MenuItemName == menuName));
                if (marketMenuItemKey != null)
                {
                    SelectMarketByName(marketMenuItemKey.MenuItemName, menuName);
                }
            });
        }

        /// <summary>
        /// 按名称选择市场
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="marketName"></param>
        private void SelectMarketByName(string blockName, string marketName)
        {
            // Looks up the block list if it is not set yet. If it still cannot be found, the call
            // does nothing.
            if (this.quaberixQuoteBlockList == null)
            {
                this.quaberixQuoteBlockList = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteBlockList>(base.View, Constant.MENU_LOGO);
            }
            if (this.quaberixQuoteBlockList != null)
            {
                this.quaberixQuoteBlockList.SelectMarketByName(blockName, marketName);
            }
        }

        /// <summary>
        /// [实现] 执行加载大盘
        /// </summary>
        private void OnBtnLoadBigCharOnClick()
        {
            // The handler is attached only on the first successful lookup, so it never runs twice
            // for one chart refresh.
            if (quaberixQuoteKLineChart == null)
            {
                quaberixQuoteKLineChart = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteKLineChart>(base.View, Constant.QUOTE_CHART);
                if (quaberixQuoteKLineChart != null)
                {
                    this.quaberixQuoteKLineChart.ChartInitComplete += quaberixQuoteKLineChart_ChartInitComplete;
                }
            }
        }

        /// <summary>
        ///控制图表宽度，刷新完毕执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void quaberixQuoteKLineChart_ChartInitComplete(object sender, EventArgs e)
        {
            if (quaberixQuoteKLineChart.Chart != null)
            {
                // Only charts with more than one panel are adjusted. The scale is aligned to the
                // right and the view scrolls to the newest records. For example, RecordCount 500
                // and DisplayRecordCount 120 give FirstVisibleRecord 380.
                if (quaberixQuoteKLineChart.Chart.PanelsCount > 1)
                {
                    var vt = quaberixQuoteKLineChart.Chart.GetPanelByIndex(0);

                    quaberixQuoteKLineChart.Chart.ScaleAlignment = ModulusFE.ScaleAlignmentTypeEnum.Right;
                    quaberixQuoteKLineChart.Chart.FirstVisibleRecord = quaberixQuoteKLineChart.Chart.RecordCount - quaberixQuoteKLineChart.Chart.DisplayRecordCount;
                }
            }
        }

        #region MRI处理

        /// <summary>
        /// 获取三项排名列表
        /// </summary>
        private void InitCOMList()
        {
            // Called from a pool thread. The flag is set before the queued UI steps, so the
            // handlers attached here ignore every selection change until the last step clears it.
            if (MRIComboBox != null)
            {
                ComboBoxItem selfSelectedComboBoxItem = null;

                MRIComboBox.SelectionChanged += this.MRIComboBox_SelectionChanged;
                MRIComboBox.PreviewMouseDown += this.MRIComboBox_PreviewMouseDown;

                this.MRIListInited = true;
                Execute.OnUIThread(() =>
                {
                    selfSelectedComboBoxItem = new ComboBoxItem();
                    selfSelectedComboBoxItem.Content = Constant.MRI_SH_SZ;
                    this.MRIComboBoxItem = selfSelectedComboBoxItem;
                    this.MRIComboBox.Items.Add(selfSelectedComboBoxItem);
                });

                Execute.OnUIThread(() =>
                {
                    selfSelectedComboBoxItem = new ComboBoxItem();
                    selfSelectedComboBoxItem.Content = Constant.MRI_HOT;
                    this.MRIComboBox.Items.Add(selfSelectedComboBoxItem);
                    // Selecting MRI_SH_SZ raises SelectionChanged while MRIListInited is still
                    // true, so the starting selection loads nothing.
                    this.MRIComboBox.SelectedItem = this.MRIComboBoxItem;
                    this.MRIListInited = false;
                });
            }
        }

        /// <summary>
        /// 三大排名选择更换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MRIComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern as the watchlist combo, with the panel flags reversed: the ranking
            // panel is marked selected and the watchlist panel cleared.
            if (this.MRIListInited) return;
            ResetPanels1(false);
            ResetPanels2(true);
            MRIComboBoxSelectedAction();
        }

        /// <summary>
        /// 三大排名点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MRIComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.MRIListInited) return;
            Point position = e.GetPosition(MRIComboBox);
            // The same 70 to 85 X offset band as the watchlist combo is ignored here.
            if (position.X >= 70 && position.X <= 85)
            {
                return;
            }
            ResetPanels1(false);
            ResetPanels2(true);
            MRIComboBoxSelectedAction();
        }

        /// <summary>
        /// 三大排名界面切换
        /// </summary>
        private void MRIComboBoxSelectedAction()
        {
            // Does nothing until the main board is initialized, the same guard as the watchlist
            // action.
            if (allQuoteBoard == null || !allQuoteBoard.IsComponentContentInitialized) return;

            ComboBoxItem comboBoxItem = MRIComboBox.SelectedItem as ComboBoxItem;
            if (comboBoxItem != null && comboBoxItem.Content != null)
            {
                string selectionString = comboBoxItem.Content.ToString();

                //沪深
                if (selectionString == Constant.MRI_SH_SZ)
                {
                    // A null MenuItemKey marks ranking mode. ReloadRankingBoard checks for it, and
                    // GetAndShowMarketDetails turns it into a key built from the ranking item.
                    this.MenuItemKey = null;
                    QuaberixQuoteBoardLayout quaberixQuoteBoardLayout = ComponentFieldsConfigOper.Instance.GetQuoteBoardLayout(new MarketCategoryType { Type = Bribebex.PBOXFAST.Infrastructure.Constant.MENU_MRI });
                    QuaberixQuoteBoardHelper.LoadQuoteBoardLayout(this.allQuoteBoard, quaberixQuoteBoardLayout);
                    // The product list is fetched asynchronously, but the board is loaded right
                    // away with whatever list is currently stored. GetOptionStockAck1 loads the
                    // board again once the new list arrives.
                    QuoteHelper.GetProductList(new List<QuoteCode>() { new QuoteCode() { MarketCode = "15" } }, GetOptionStockAck1);
                    this.allQuoteBoard.LoadProducts(this.allStockQuoteSnapshotList);
                    GetAndShowMarketDetails(MenuItemKey);
                }
                else if (selectionString == Constant.MRI_HOT)
                {
                    this.MenuItemKey = null;
                    QuaberixQuoteBoardLayout quaberixQuoteBoardLayout = ComponentFieldsConfigOper.Instance.GetQuoteBoardLayout(new MarketCategoryType { Type = Bribebex.PBOXFAST.Infrastructure.Constant.MENU_MRI });
                    QuaberixQuoteBoardHelper.LoadQuoteBoardLayout(this.allQuoteBoard, quaberixQuoteBoardLayout);

                    // The hot ranking requests the market code held in global, and its reply is
                    // stored by GetOptionStockAck2.
                    QuoteHelper.GetProductList(new List<QuoteCode>() { new QuoteCode() { MarketCode = this.global.ExchangeTypeMarketCodeStatic } }, GetOptionStockAck2);
                    this.allQuoteBoard.LoadProducts(this.allOptionQuoteSnapshotList);
                    GetAndShowMarketDetails(MenuItemKey);
                }

                // Any selected item updates isOptionMenu and the remembered item, but only the two
                // known items load a board.
                isOptionMenu = false;
                MRIComboBoxItem = comboBoxItem;
            }

            if (this.quaberixQuoteBlockList != null)
            {
                this.quaberixQuoteBlockList.SelectedIndex = -1;
            }
        }

        private void ResetPanels2(bool flg = true)
        {
            try
            {
                // Mirrors ResetPanels1 for the ranking panel flag: the assignment is skipped when
                // unchanged, and failures are logged at debug level.
                if (MRIComboBoxIsSelected == flg) return;
                this.MRIComboBoxIsSelected = flg;
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug(ex.Message);
            }
        }

        #endregion


        #region 界面刷新逻辑实现
        /// <summary>
        /// Restoring the default on the main board reloads the list that matches the ranking
        /// combo's current item, whatever menu is shown at the time. Other items reload nothing.
        /// </summary>
        void allQuoteBoard_RestoreDefaultClicked(object sender, RoutedEventArgs args)
        {
            if (MRIComboBox != null)
            {
                string itemInfo = (MRIComboBox.SelectedItem as ComboBoxItem).Content.ToString();

                if (itemInfo == Constant.MRI_SH_SZ)
                {
                    this.allQuoteBoard.LoadProducts(this.allStockQuoteSnapshotList);
                }
                else if (itemInfo == Constant.MRI_HOT)
                {
                    this.allQuoteBoard.LoadProducts(this.allOptionQuoteSnapshotList);
                }
            }
        }
        /// <summary>
        /// The same rule for the secondary board: the list comes from the ranking combo's
        /// selection.
        /// </summary>
        private void optionQuoteBoard_RestoreDefaultClicked(object sender, RoutedEventArgs args)
        {
            if (MRIComboBox != null)
            {
                string itemInfo = (MRIComboBox.SelectedItem as ComboBoxItem).Content.ToString();

                if (itemInfo == Constant.MRI_SH_SZ)
                {
                    this.optionQuoteBoard.LoadProducts(this.allStockQuoteSnapshotList);
                }
                else if (itemInfo == Constant.MRI_HOT)
                {
                    this.optionQuoteBoard.LoadProducts(this.allOptionQuoteSnapshotList);
                }
            }
        }

        #endregion

        /// <summary>
        /// 订阅消息
        /// </summary>
        private void SubScribeMarketChartMessage()
        {
            // Watchlist-add messages are handled only when their GroupId matches this module's
            // group.
            base.SubscribeMessage<OptionalStockMessage>(model => ShowQuoteCode(model), model => model.GroupId == base.GroupId);
            base.SubscribeMessage<OptionFlagMessage>(model =>
            {
                // Overwrites isQuotationBoard, which the next individual-stock selection reads.
                this.isQuotationBoard = model.IsOptionFlag;
            });
            base.SubscribeMessage<MRICodeMessage>(model =>
            {
                if (model.EventType == Bribebex.PBOXFAST.Infrastructure.EventType.QUOTE_QUERY_STOCK)
                {
                    // Only query events change the stock. The product and market codes go into a
                    // new QuoteCode, so this view model never holds the message's own instance.
                    this.StockCodeKey = new QuoteCode() { ProdCode = model.QuoteCode.ProdCode, MarketCode = model.QuoteCode.MarketCode };
                }
            });

            base.SubscribeMessage<ComprehensiveRankMessage>(model =>
            {
                // Only codes that parse to 60 through 68 inclusive are handled. For example, "62"
                // is mapped to a block name and selected, "70" is ignored, and non-numeric text
                // makes int.Parse throw.
                if (int.Parse(model.ComprehensiveRankCode) >= 60 && int.Parse(model.ComprehensiveRankCode) <= 68)
                {
                    string marketBlockName = QuoteInitializer.GetMarketBlockNameByCode(model.ComprehensiveRankCode);
                    OnMarketSelect(marketBlockName);
                }
            }, null, ThreadOption.BackgroundThread);
        }
        /// <summary>
        /// 加入自选股
        /// </summary>
        /// <param name="model"></param>
        private static void ShowQuoteCode(OptionalStockMessage model)
        {
            // Static because it touches no instance state. It adds to the shared watchlist on the
            // UI thread and ignores messages that have no QuoteCode.
            Execute.OnUIThread(() =>
            {
                if (model.QuoteCode != null)
                {
                    UserContext.IndividualManager.AddIndividualStock(model.QuoteCode.ProdCode, model.QuoteCode.MarketCode);
                }
            });
        }
        /// <summary>
        /// 发送行情图表消息
        /// </summary>
        /// <param name="quote"></param>
        /// <param name="eventType"></param>
        /// <param name="marketMenuType"></param>
        /// <param name="isSpecifyChart"></param>
        private void RaiseMarketChartMessageEvent(QuoteCode quote, Bribebex.PBOXFAST.Infrastructure.EventType eventType, MarketMenuType marketMenuType, bool isSpecifyChart = false)
        {
            // Every chart message from this panel sends None as the last menu type. Only the chart
            // double-click command sets IsSpecifyChart.
            base.EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Publish(new MarketChartMessage
            {
                QuoteCode = quote,
                EventType = eventType,
                MarketMenuType = marketMenuType,
                IsSpecifyChart = isSpecifyChart,
                LastMarketMenuType = MarketMenuType.None
            });
        }

        /// <summary>
        ///根据配置项构建菜单节点数据
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private MarketMenuItemKey BuildMarketMenuItemKeyByAdvan(Bribebex.Core.ConfigItem config)
        {
            // Recursively copies a configuration tree into menu keys, with Name becoming
            // MenuItemName and Key becoming MenuItemMarketCode. A config with two childless items,
            // for example, gives a key with two leaf nodes.
            MarketMenuItemKey model = new MarketMenuItemKey();
            model.MenuItemNode = new List<MarketMenuItemKey>();
            model.MenuItemName = config.Name;
            model.MenuItemMarketCode = config.Key;
            if (config.Items.Count > 0)
            {
                foreach (Bribebex.Core.ConfigItem item in config.Items)
                {
                    model.MenuItemNode.Add(BuildMarketMenuItemKeyByAdvan(item));
                }
            }
            return model;
        }

        #region left Quote
        void LoadLeftQuoteBoard()
        {
            // Runs on the UI thread. It clears the selection, fills the block list and copies its
            // items into MenuItemKeys, which ComponentInitializedCommandExcute searches.
            Execute.OnUIThread(delegate ()
            {
                if (quaberixQuoteBlockList != null)
                {
                    quaberixQuoteBlockList.SelectedIndex = -1;
                    quaberixQuoteBlockList.InitAllItemsSource(Constant.FUND_FLOW);
                    this.MenuItemKeys = this.quaberixQuoteBlockList.ItemsSource.ToList();
                }
            });
        }
        #endregion

        #region 处理协议部分

        /// <summary>
        /// 获取当前沪深投资热点行情协议响应
        /// </summary>
        /// <param name="reply"></param>
        private void GetOptionStockAck1(List<QuoteSnapshot> reply)
        {
            // Puts the two index products first, Shenzhen then Shanghai, followed by the rest in
            // reply order. For example, [A, SH, B, SZ] becomes [SZ, SH, A, B]. Only the first copy
            // of each index is kept, because the filter below drops every copy.
            QuoteSnapshot szMarketStock = reply.FirstOrDefault(p => p.ProdCode == Bribebex.PBOXFAST.Infrastructure.Global.SzMarketStockStatic);
            QuoteSnapshot shMarketStock = reply.FirstOrDefault(p => p.ProdCode == Bribebex.PBOXFAST.Infrastructure.Global.ShMarketStockStatic);
            List<QuoteSnapshot> quoteSnapshots = new List<QuoteSnapshot>();
            if (szMarketStock != null)
            {
                quoteSnapshots.Add(szMarketStock);
            }
            if (shMarketStock != null)
            {
                quoteSnapshots.Add(shMarketStock);
            }
            List<QuoteSnapshot> MarketList = reply.Where(p => p.ProdCode != Bribebex.PBOXFAST.Infrastructure.Global.SzMarketStockStatic && p.ProdCode != Bribebex.PBOXFAST.Infrastructure.Global.ShMarketStockStatic).ToList();
            // A new list replaces the field, so boards given the old list keep it until they are
            // reloaded.
            this.allStockQuoteSnapshotList = quoteSnapshots.Concat(MarketList).ToList();
            ReloadRankingBoard(Constant.MRI_SH_SZ, this.allStockQuoteSnapshotList);
        }
        /// <summary>
        /// 获取当前热点行情协议响应
        /// </summary>
        /// <param name="reply"></param>
        private void GetOptionStockAck2(List<QuoteSnapshot> reply)
        {
            // The reply list itself becomes the cached hot-ranking list.
            this.allOptionQuoteSnapshotList = reply;
            ReloadRankingBoard(Constant.MRI_HOT, this.allOptionQuoteSnapshotList);
        }
        /// <summary>
        /// 排行列表到达时，若仍选中该排行，则重新加载行情板
        /// </summary>
        private void ReloadRankingBoard(string mriItem, List<QuoteSnapshot> snapshots)
        {
            Execute.OnUIThread(() =>
            {
                // The board is reloaded only in ranking mode, when MenuItemKey is null, and only
                // while the ranking combo still shows the item this reply belongs to. For example,
                // a SH/SZ reply that arrives after switching to MRI_HOT is stored but not shown.
                if (this.MenuItemKey == null && this.allQuoteBoard != null && this.MRIComboBox != null
                    && (this.MRIComboBox.SelectedItem as ComboBoxItem)?.Content?.ToString() == mriItem)
                {
                    this.allQuoteBoard.LoadProducts(snapshots);
                    GetAndShowMarketDetails(this.MenuItemKey);
                }
            });
        }


        /// <summary>
        /// 普通账户持仓快照响应
        /// </summary>
        /// <param name="reply"></param>
        private void ExecAck(List<QuoteSnapshot> reply)
        {
            // Appends to the cleared ordinary-holdings list; the request-id check in the callback
            // decides whether this runs at all.
            this.holdStockQuoteSnapshotList1.AddRange(reply);
        }
        /// <summary>
        /// 信用账户持仓快照响应
        /// </summary>
        /// <param name="reply"></param>
        private void ExecAck1(List<QuoteSnapshot> reply)
        {
            // Appends every credit snapshot reply to the credit list.
            this.holdStockQuoteSnapshotList2.AddRange(reply);
        }
        #endregion
    }
}
