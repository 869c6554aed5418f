/*
 * Drives a MEF-exported, non-shared plugin screen that sizes and sends basket algorithm orders for
 * one securities account. On open it loads positions, builds one set of rows per trade scene,
 * loads saved baskets and starts a one-second timer. The user picks a scene; that scene's input
 * properties (asset ratio, base value, fixed quantity, contract count or position percent) trigger
 * the sizing methods, which write EntrustAmount into grid rows. Commands add, delete and reload
 * rows, save baskets, and send the checked rows as one strategy scheme request. Quote snapshots
 * are cached per code and market, subscribed once each, and unsubscribed in OnClosed.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SmartAlgoEntrustViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    public partial class SmartAlgoEntrustViewModel : Plugin, IQuoteSubcriber
    {
        /// <summary>
        /// Rows shown in the grid for the current trade scene; rebuilt as a new collection by the
        /// refresh methods, so never cache a reference to it.
        /// </summary>
        public ObservableCollection<SmartAlgoBasketComponentInfo> BasketComponentInfos
        {
            get { return GetValue(() => BasketComponentInfos); }
            set { SetValue(() => BasketComponentInfos, value); }
        }
        /// <summary>
        /// Baskets offered for selection. The list is replaced after loading and after saving, and
        /// its first entry becomes BasketInfo.
        /// </summary>
        public ObservableCollection<AlgoBasketInfo> BasketInfos
        {
            get { return GetValue(() => BasketInfos); }
            set { SetValue(() => BasketInfos, value); }
        }
        /// <summary>
        /// Selected basket. Its BasketKey picks which ordinary algo rows the grid shows, and
        /// ordinary algo rows added by hand are tagged with it.
        /// </summary>
        public AlgoBasketInfo BasketInfo
        {
            get { return GetValue(() => BasketInfo); }
            set { SetValue(() => BasketInfo, value); }
        }
        /// <summary>
        /// Switching scene zeroes both estimates and swaps the grid to the rows kept for that scene
        /// in centerBasketInfos; the two flags IsOrdinaryAlgo and IsTotalAssetRatio are kept
        /// mutually exclusive here.
        /// </summary>
        public TradeScene TradeScene
        {
            get { return GetValue(() => TradeScene); }
            set
            {
                SetValue(() => TradeScene, value,
                     () =>
                     {
                         // Both estimates restart at zero. The last branch recomputes them through
                         // RefreshEntrustBSInfos.
                         EstimateBuyBalance = 0;
                         EstimateSellBalance = 0;
                         if (TradeScene == TradeScene.OrdinaryAlgo)
                         {
                             IsOrdinaryAlgo = true;
                             IsTotalAssetRatio = false;
                             RefreshCenterBasketInfo();
                         }
                         else if (TradeScene == TradeScene.TotalAssetRatio)
                         {
                             IsOrdinaryAlgo = false;
                             IsTotalAssetRatio = true;
                             // Total asset ratio needs the grid filled first, then the per-stock
                             // proportions computed from it, then the filters applied.
                             InitCenterInfosByTradeScene(TradeScene);
                             RefreshTotalAssetRation();
                             RefreshCenterInfos();
                         }
                         else if (TradeScene != TradeScene.OrdinaryAlgo && TradeScene != TradeScene.TotalAssetRatio)
                         {
                             IsOrdinaryAlgo = false;
                             IsTotalAssetRatio = false;
                             InitCenterInfosByTradeScene(TradeScene);
                             // Every other scene takes the side chosen in SelectedEntrustBS for
                             // all rows before filtering.
                             RefreshEntrustBSInfos();
                             RefreshCenterInfos();
                         }
                     }
                );
            }
        }
        /// <summary>
        /// Sum of quantity × rounded last price over checked buy rows, written only inside
        /// RefreshEstimateBuyAndSellBalance or reset to zero.
        /// </summary>
        public double EstimateBuyBalance
        {
            get { return GetValue(() => EstimateBuyBalance); }
            set { SetValue(() => EstimateBuyBalance, value); }
        }
        public double EstimateSellBalance
        {
            get { return GetValue(() => EstimateSellBalance); }
            set { SetValue(() => EstimateSellBalance, value); }
        }
        /// <summary>
        /// The two side entries built in OnOpened. Rows point to these instances, which the side
        /// lookups depend on.
        /// </summary>
        public ObservableCollection<SmartAlgoEntrustBs> EntrustBSInfos
        {
            get { return GetValue(() => EntrustBSInfos); }
            set { SetValue(() => EntrustBSInfos, value); }
        }
        /// <summary>
        /// Side applied to every row by RefreshEntrustBSInfos. OnOpened sets it to the buy entry.
        /// </summary>
        public SmartAlgoEntrustBs SelectedEntrustBS
        {
            get { return GetValue(() => SelectedEntrustBS); }
            set { SetValue(() => SelectedEntrustBS, value); }
        }
        /// <summary>
        /// Key is the Chinese label shown, value is the code sent in StrategyParam; a new list is
        /// built on every read.
        /// </summary>
        public List<object> PriceLimitHandleMethods
        {
            get
            {
                return new List<object>()
                {
                    (new { key = "不撤单", value = "Do_Nothing"}),
                    (new { key = "追价重下单", value = "Cancel_ReSend"})
                };
            }
        }
        /// <summary>
        /// Selected code string. It is sent as PriceLimit_Operation in StrategyParam, and OnOpened
        /// sets it to "Do_Nothing".
        /// </summary>
        public string PriceLimitHandleMethod
        {
            get { return GetValue(() => PriceLimitHandleMethod); }
            set { SetValue(() => PriceLimitHandleMethod, value); }
        }
        /// <summary>
        /// Same shape as PriceLimitHandleMethods: a Chinese label as key and a code sent in
        /// StrategyParam as value. A new list is built on every read.
        /// </summary>
        public List<object> AfterOrderOperations
        {
            get
            {
                return new List<object>()
                {
                    (new { key = "不处理", value = "Do_Nothing"}),
                    (new { key = "合约转对冲", value = "Hedge_Contract"})
                };
            }
        }
        /// <summary>
        /// Selected code string. It is sent as After_Order_Operation in StrategyParam.
        /// </summary>
        public string AfterOrderOperation
        {
            get { return GetValue(() => AfterOrderOperation); }
            set { SetValue(() => AfterOrderOperation, value); }
        }
        /// <summary>
        /// Only the time of day is sent, as HH:mm:ss. BeginExecuteCommand rejects a start later
        /// than the end.
        /// </summary>
        public DateTime StartTime
        {
            get { return GetValue(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }
        public DateTime EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }
        /// <summary>
        /// Percent target of total assets; each change recomputes quantities against
        /// BeginTotalAssetRatio.
        /// </summary>
        public double TotalAssetRatio
        {
            get { return GetValue(() => TotalAssetRatio); }
            set { SetValue(() => TotalAssetRatio, value, RefreshBasketComponentInfosEntrustAmounts); }
        }
        /// <summary>
        /// Percent of each row's held quantity to trade. Each change reruns
        /// RefreshBasketComponentInfosEntrustAmounts2.
        /// </summary>
        public double PositionMarketValueRatio
        {
            get { return GetValue(() => PositionMarketValueRatio); }
            set { SetValue(() => PositionMarketValueRatio, value, RefreshBasketComponentInfosEntrustAmounts2); }
        }
        public double BasePrice
        {
            get { return GetValue(() => BasePrice); }
            // Despite the name this is the base market value that Amounts1 splits across checked
            // rows by holding share.
            set { SetValue(() => BasePrice, value, RefreshBasketComponentInfosEntrustAmounts1); }
        }
        /// <summary>
        /// Fixed quantity for every grid row. Each change reruns
        /// RefreshBasketComponentInfosEntrustAmounts3, which rounds it down to whole lots.
        /// </summary>
        public int TradeAmount
        {
            get { return GetValue(() => TradeAmount); }
            set { SetValue(() => TradeAmount, value, RefreshBasketComponentInfosEntrustAmounts3); }
        }
        public int ContractAmount
        {
            get { return GetValue(() => ContractAmount); }
            // Number of contracts; quantity per stock becomes contract market value divided by the
            // stock price.
            set { SetValue(() => ContractAmount, value, RefreshBasketComponentInfosEntrustAmounts4); }
        }
        /// <summary>
        /// Quote code of the chosen contract. Its ProdCode must equal StockCode before
        /// contract-based sizing runs.
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }
        /// <summary>
        /// Typed code. IsStockCodeStandard compares it with QuoteCode.ProdCode, and
        /// StockCodeChangedCommand clears sizing when they differ.
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// Contract market value, set by contract-based sizing and reset to 0 when the typed code
        /// stops matching.
        /// </summary>
        public double MarketValue
        {
            get { return GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }
        /// <summary>
        /// Pushes the check state to every row, then re-estimates; the estimate runs even when the
        /// value did not change.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                SetValue(() => IsSelectedAll, value,
                    () =>
                    {
                        foreach (var item in this.BasketComponentInfos)
                        {
                            item.SetChecked = value;
                        }
                    });
                RefreshEstimateBuyAndSellBalance();
            }
        }
        /// <summary>
        /// Shared service instance. Its StrategyInfo supplies the strategy number and name used in
        /// the request.
        /// </summary>
        public SmartAlgoService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }
        /// <summary>
        /// True only in the total asset ratio scene. AddStockCodeCommand uses it to lock the side
        /// editor and to rebuild proportions.
        /// </summary>
        public bool IsTotalAssetRatio
        {
            get { return GetValue(() => IsTotalAssetRatio); }
            set { SetValue(() => IsTotalAssetRatio, value); }
        }
        public bool IsOrdinaryAlgo
        {
            get { return GetValue(() => IsOrdinaryAlgo); }
            set { SetValue(() => IsOrdinaryAlgo, value); }
        }
        /// <summary>
        /// Current percent of total assets held in the grid rows, set by RefreshTotalAssetRation.
        /// Setting it does not resize anything.
        /// </summary>
        public double BeginTotalAssetRatio
        {
            get { return GetValue(() => BeginTotalAssetRatio); }
            set { SetValue(() => BeginTotalAssetRatio, value); }
        }
        /// <summary>
        /// Keys of config items in the "outside" group, plus the fixed entry for stock index
        /// contracts.
        /// </summary>
        public List<string> OutsideFutures
        {
            get { return GetValue(() => OutsideFutures); }
            set { SetValue(() => OutsideFutures, value); }
        }
        /// <summary>
        /// Each of the three filter flags reruns RefreshCenterInfos when changed.
        /// </summary>
        public bool IsExceptZeroPosition
        {
            get { return GetValue(() => IsExceptZeroPosition); }
            set { SetValue(() => IsExceptZeroPosition, value, () => RefreshCenterInfos()); }
        }
        public bool IsExceptZeroEntrust
        {
            get { return GetValue(() => IsExceptZeroEntrust); }
            set { SetValue(() => IsExceptZeroEntrust, value, () => RefreshCenterInfos()); }
        }
        public bool IsExceptStopt
        {
            get { return GetValue(() => IsExceptStopt); }
            set { SetValue(() => IsExceptStopt, value, () => RefreshCenterInfos()); }
        }

        /// <summary>
        /// Static, so one quote client is shared by every instance. Each instance subscribes and
        /// unsubscribes as itself.
        /// </summary>
        private static readonly QuoteCenter QuoteClient = new QuoteCenter();
        /// <summary>
        /// Master store of rows for all scenes; each row is tagged with TradeSceneMode and, for
        /// ordinary algo, with BasketID, and the grid is a filtered view of it.
        /// </summary>
        private List<SmartAlgoBasketComponentInfo> centerBasketInfos;
        /// <summary>
        /// One snapshot per code and market; a key is added only together with a quote
        /// subscription, and OnClosed unsubscribes every key.
        /// </summary>
        private Dictionary<SmartAlgoComponentCodeKey, QuoteSnapshot> quoteSnapshotDict;
        /// <summary>
        /// Per-stock share of total assets, rebuilt by RefreshTotalAssetRation and read by the
        /// total asset ratio sizing.
        /// </summary>
        private Dictionary<SmartAlgoComponentCodeKey, double> basketComponentAssetProportionDict;
        /// <summary>
        /// Latest positions, filtered by stock type. They are used to copy held quantities and to
        /// require holdings in some scenes.
        /// </summary>
        private List<PositionQryResponse> userPositionlist;
        /// <summary>
        /// Serialises the estimate refresh, which also runs from the timer thread.
        /// </summary>
        private readonly object holdLocker;
        /// <summary>
        /// Created in OnOpened only if the screen is still open. It stays null if the screen closes
        /// first.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Set in OnClosed. It is checked after OnOpened's awaits, so a closed screen does not
        /// start the timer.
        /// </summary>
        private bool isClosed;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SmartAlgoEntrustViewModel()
        {
            // Stores are created here because OnOpened and the scene setter read them before any
            // other method fills them.
            centerBasketInfos = new List<SmartAlgoBasketComponentInfo>();
            quoteSnapshotDict = new Dictionary<SmartAlgoComponentCodeKey, QuoteSnapshot>();
            basketComponentAssetProportionDict = new Dictionary<SmartAlgoComponentCodeKey, double>();
            userPositionlist = new List<PositionQryResponse>();
            holdLocker = new object();
            Service = SmartAlgoService.Instance;

            // Grid and basket list start as empty collections, so the view has something to bind
            // to before the screen opens.
            BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>();
            BasketInfos = new ObservableCollection<AlgoBasketInfo>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async override void OnOpened()
        {
            // Reset on every open. IsIdle false makes the guarded commands return until loading
            // finishes.
            isClosed = false;
            IsIdle = false;
            base.OnOpened();

            // Default execution window is the closing auction; time-only strings parse to today's
            // date.
            StartTime = Convert.ToDateTime("14:57:00");
            EndTime = Convert.ToDateTime("15:00:30");
            PriceLimitHandleMethod = "Do_Nothing";
            AfterOrderOperation = "Do_Nothing";
            EntrustBSInfos = new ObservableCollection<SmartAlgoEntrustBs>()
            {
                new SmartAlgoEntrustBs()
                {
                    EntrustBS='1',
                    Description="买入"
                },
                new SmartAlgoEntrustBs()
                {
                    EntrustBS='2',
                    Description="卖出"
                }
            };
            // Buy is the default shared side.
            SelectedEntrustBS = EntrustBSInfos[0];

            // Positions must be loaded before the position rows below are built from them.
            if (!SecuUser.TradeData.TradeDataInitialized)
            {
                await SecuUser.TradeData.QueryPositionInfo();
            }
            // Snapshots for positions are requested here. The rows built below read them from the
            // cache.
            RefreshUserPositionInfoList();
            // Setting the scene runs its callback now, which refreshes the ordinary algo grid
            // before baskets are loaded.
            TradeScene = TradeScene.OrdinaryAlgo;  //默认普通算法
            IsOrdinaryAlgo = true;


            // GetBasketInfo loads saved baskets for this fund account and selects the first one.
            GetBasketInfo();
            // One independent copy of the position rows is built per scene, so edits in one scene
            // do not change another.
            centerBasketInfos.AddRange(ConvertPositionQryResponseToBasketComponentInfo(userPositionlist, TradeScene.TotalAssetRatio)); //总资产占比
            centerBasketInfos.AddRange(ConvertPositionQryResponseToBasketComponentInfo(userPositionlist, TradeScene.Balance)); //资金余额
            centerBasketInfos.AddRange(ConvertPositionQryResponseToBasketComponentInfo(userPositionlist, TradeScene.Amount)); //指定数量
            centerBasketInfos.AddRange(ConvertPositionQryResponseToBasketComponentInfo(userPositionlist, TradeScene.PositionMarketValueRatio)); //持仓市值占比 
            // Position rows for the stock index market value scene, sized later from
            // ContractAmount or QuoteCodeSelectedCommand.
            centerBasketInfos.AddRange(ConvertPositionQryResponseToBasketComponentInfo(userPositionlist, TradeScene.StockIndexToMarketValue));

            // Loading is done, so the guarded commands work again.
            IsIdle = true;

            // Runs after IsIdle is set, so the screen is usable before the futures list is ready.
            GetFutureBreedListAboutOutside();

            // One second tick; the handler only acts inside the pre-open and midday windows.
            if (isClosed) { return; }
            timer = new Timer(1000);
            // The handler is attached and started inside the task only if the timer still exists.
            await TaskHelper.Run(() =>
            {
                if (timer != null)
                {
                    timer.Elapsed += new ElapsedEventHandler(theout);
                    timer.Start();
                }
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            // Set first, so a pending OnOpened sees the close before creating its timer.
            isClosed = true;
            // Every snapshot key was subscribed when added, so this releases all subscriptions.
            foreach (var item in quoteSnapshotDict.Values)
            {
                // Each cached snapshot's market and code are unsubscribed, covering codes from
                // positions, baskets and added stocks.
                QuoteClient.UnSubscribe(item.MarketCode, item.ProdCode, this);
            }

            // The timer is null if the screen closed before OnOpened reached its creation.
            if (timer != null)
            {
                timer.Stop();
                // The handler is detached before disposing, so no further tick reaches this
                // instance.
                timer.Elapsed -= new ElapsedEventHandler(theout);
                timer.Dispose();
            }
            base.OnClosed();
        }

        public DelegateCommand BasketSettingCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // The basket editor runs as a modal dialog; rows are replaced only when it
                    // returns true.
                    var viewModel = new SmartAlgoBasketSettingViewModel();
                    WindowManager.ShowDialog(viewModel, null, true, false);
                    if (viewModel.DialogResult == true)
                    {
                        // Collects the saved basket keys in dictionary order to rebuild the basket
                        // list afterwards.
                        ObservableCollection<AlgoBasketInfo> exportNames = new ObservableCollection<AlgoBasketInfo>();
                        // Saved baskets replace all ordinary algo rows; other scenes keep theirs.
                        centerBasketInfos.RemoveAll(p => p.TradeSceneMode == TradeScene.OrdinaryAlgo);
                        List<SmartAlgoBasketComponentInfo> exportInfoList = new List<SmartAlgoBasketComponentInfo>();
                        List<QuoteCode> notSubscribeQuoteCodeList = new List<QuoteCode>();
                        foreach (KeyValuePair<AlgoBasketInfo, List<SmartAlgoBasketComponentInfo>> keyPair in viewModel.BasketDictionary)
                        {
                            string exportBasketname = keyPair.Key.BasketKey;
                            exportNames.Add(keyPair.Key);
                            foreach (var item in keyPair.Value)
                            {
                                SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(item.ComponentCode, item.ComponentMarket);
                                if (!quoteSnapshotDict.ContainsKey(codeKey))
                                {
                                    QuoteCode code = new QuoteCode()
                                    {
                                        ProdCode = item.ComponentCode,
                                        MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ComponentMarket)
                                    };
                                    notSubscribeQuoteCodeList.Add(code);
                                }
                                // Held quantity is copied only for positions matching both code
                                // and exchange type.
                                var temp = userPositionlist.FirstOrDefault(p => p.StockCode.Equals(item.ComponentCode) && p.ExchangeType.Equals(item.ComponentMarket));
                                if (temp != null)
                                { item.CurrentAmount = temp.CurrentAmount; }
                                // Re-points the side to the shared instance in EntrustBSInfos so
                                // selection binding matches by reference; a missing side becomes
                                // null.
                                item.BasketEntrustBsInfo = EntrustBSInfos.FirstOrDefault(p => p.EntrustBS == item.BasketEntrustBsInfo?.EntrustBS);
                                // Each saved row is tagged as ordinary algo with its basket key,
                                // which RefreshCenterBasketInfo filters on.
                                item.TradeSceneMode = TradeScene.OrdinaryAlgo;
                                item.BasketID = exportBasketname;
                                item.ComponentCheckChanged += new Action(basketComponentInfo_ItemCheckedChanged);
                                exportInfoList.Add(item);
                            }
                        }
                        // Only codes without a cached snapshot are fetched; the rows are filled
                        // when the callback runs, which may be after this command returns.
                        QuoteHelper.GetSnapshotList(notSubscribeQuoteCodeList, (snapshotList) =>
                        {
                            foreach (QuoteSnapshot quoteSnapshot in snapshotList)
                            {
                                SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(quoteSnapshot.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteSnapshot.MarketCode));
                                if (!quoteSnapshotDict.ContainsKey(codeKey))
                                {
                                    QuoteClient.Subscribe(quoteSnapshot.MarketCode, quoteSnapshot.ProdCode, this);
                                    quoteSnapshotDict.Add(codeKey, quoteSnapshot);
                                }
                            }
                            // Rows whose code still has no snapshot are skipped and so are not
                            // added to the store.
                            foreach (var item in exportInfoList)
                            {
                                SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(item.ComponentCode, item.ComponentMarket);
                                QuoteSnapshot snapshot;
                                if (!quoteSnapshotDict.TryGetValue(codeKey, out snapshot)) { continue; }
                                item.Snapshot = snapshot;
                                item.Status = GetStatus(item.Snapshot);
                                // Only rows whose market passes IsIndex join the master store.
                                if (IsIndex(item.Snapshot))
                                {
                                    centerBasketInfos.Add(item);
                                }
                            }
                        });
                        // Persisted per fund account under the same key GetBasketInfo reads.
                        DataHelper.SaveUserToolJsonData<Dictionary<AlgoBasketInfo, List<SmartAlgoBasketComponentInfo>>>
                            (string.Format("{0}_算法交易_组合", SecuUser.FundAccount)
                            , viewModel.BasketDictionary);
                        // The list is rebuilt and the first basket selected. Setting BasketInfo
                        // does not itself rebuild the grid; BasketSelectionChanged or a scene
                        // change does.
                        BasketInfos = QUABERIX.Core.Ex.GoObservableCollection<AlgoBasketInfo>(exportNames.Select(e => new AlgoBasketInfo()
                        {
                            BasketKey = e.BasketKey,
                            BasketName = e.BasketName
                        }));
                        BasketInfo = BasketInfos.FirstOrDefault();    //查询的时候使用BasketID和DisplayMemberPath组合的数据与BasketInfo比较
                    }
                });
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void basketComponentInfo_ItemCheckedChanged()
        {
            // The estimate always refreshes. In the Balance scene the base value is then split
            // again over the new set of checked rows.
            RefreshEstimateBuyAndSellBalance();
            if (TradeScene == TradeScene.Balance)
            {
                RefreshBasketComponentInfosEntrustAmounts1();
            }
        }

        public ICommand BeginExecuteCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new AsyncCommand(async () =>
                {
                    // IsIdle is checked here and set to false just before the send, so it blocks
                    // while the send or another operation is running.
                    if (!IsIdle) { return; }
                    // Compared as full DateTime values. Both come from time-only input, so they
                    // share today's date.
                    if (DateTime.Compare(StartTime, EndTime) > 0)
                    {
                        MessageBox.Info("开始时间不能大于结束时间!", "提示");
                        return;
                    }
                    // 15:00:30 matches the default end time set on open.
                    if (DateTime.Compare(EndTime, Convert.ToDateTime("15:00:30")) > 0)
                    {
                        MessageBox.Info("结束时间不能大于15:00:30!", "提示");
                        return;
                    }
                    // Only checked grid rows are sent, in grid order.
                    var basketComponentInfo = BasketComponentInfos.Where(p => p.IsChecked).ToList();
                    if (basketComponentInfo.Count == 0)
                    {
                        MessageBox.Info("请至少选中一支证券!", "提示");
                        return;
                    }
                    // Any checked row with quantity 0 blocks the whole send.
                    if (basketComponentInfo.Exists(p => p.EntrustAmount == 0))
                    {
                        MessageBox.Info("委托数量不能为零!", "提示");
                        return;
                    }
                    // Quantities must be whole lots of 100; the sizing methods round down to such
                    // lots.
                    if (basketComponentInfo.Exists(p => p.EntrustAmount % 100 != 0))
                    {
                        MessageBox.Info("委托数量必须为100的倍数!", "提示");
                        return;
                    }
                    var TradeSchemeInfoList = new List<DayTradeStrategySchemeCodeInfo>();

                    // One scheme entry per checked row, carrying code, exchange type, quantity and
                    // the row's side code.
                    foreach (var item in basketComponentInfo)
                    {
                        var tempInfo = new DayTradeStrategySchemeCodeInfo()
                        {
                            SchemeCode = item.ComponentCode,
                            ExchangeType = item.ComponentMarket,
                            ReportAmount = item.EntrustAmount,
                            EntrustBS = item.BasketEntrustBsInfo.EntrustBS
                        };
                        TradeSchemeInfoList.Add(tempInfo);
                    }

                    // Example StrategyParam:
                    // "Order_StartTime=14:57:00,Order_EndTime=15:00:30,PriceLimit_Operation=Do_Nothing,After_Order_Operation=Do_Nothing".
                    var request = new StrategySchemeEntrustRequest(SecuUser)
                    {
                        StrategyNo = Service.StrategyInfo.StrategyNo,
                        SchemeName = Service.StrategyInfo.StrategyName,
                        SchemeCodeInfos = TradeSchemeInfoList,
                        StrategyParam = string.Format("Order_StartTime={0},Order_EndTime={1},PriceLimit_Operation={2},After_Order_Operation={3}",
                        StartTime.ToString("HH:mm:ss"), EndTime.ToString("HH:mm:ss"), PriceLimitHandleMethod, AfterOrderOperation)
                    };
                    IsIdle = false;
                    var reply = await SendStrategySchemeEntrust(request);

                    // An error reply is shown as an error box. Otherwise the scheme number from
                    // the reply is shown through GetEntrustNoView.
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo, "错误");
                    }
                    else
                    {
                        MessageBox.Success(string.Format("算法交易交易方案号为{0}！", GetEntrustNoView(reply.Response.SchemeNo)), "提示");
                    }
                    // IsIdle is restored on both the error and success paths.
                    IsIdle = true;
                });
            }
        }

        public DelegateCommand AddStockCodeCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Ordinary algo rows need a BasketID, so a saved basket must exist first.
                    if (TradeScene == TradeScene.OrdinaryAlgo && BasketInfo == null)
                    {
                        MessageBox.Error("请先保存组合！", "错误");
                        return;
                    }
                    // Side editing is turned off in the total asset ratio scene, where rows are
                    // sized only by asset share.
                    var viewModel = new SmartAlgoStockEditViewModel { IsEnableEntrustBS = !IsTotalAssetRatio };
                    WindowManager.ShowDialog(viewModel, null, true, false);
                    if (viewModel.DialogResult == true)
                    {
                        var componentInfo = viewModel.smartAlgoBasketComponentInfo;
                        // The scene is set before the duplicate check, so Equals compares the row
                        // with rows of the current scene.
                        componentInfo.TradeSceneMode = TradeScene;
                        // Duplicate check relies on the component's Equals, which HandleSnapshot
                        // also uses to match code, market and scene.
                        if (BasketComponentInfos.ToList().Exists(a => a.Equals(componentInfo)))
                        {
                            MessageBox.Error("不可添加重复的标的！", "错误");
                            return;
                        }

                        // These scenes size from held quantity, so the stock must be held.
                        if (TradeScene == TradeScene.TotalAssetRatio ||
                            TradeScene == TradeScene.PositionMarketValueRatio ||
                            TradeScene == TradeScene.Balance)
                        {
                            if (!userPositionlist.Exists(a => a.StockCode == componentInfo.ComponentCode && a.ExchangeType == componentInfo.ComponentMarket))
                            {
                                MessageBox.Error("标的证券必须在persion_position查询结果中！", "错误");
                                return;
                            }
                        }

                        // Re-points the chosen side to the shared EntrustBSInfos instance.
                        componentInfo.BasketEntrustBsInfo = EntrustBSInfos.FirstOrDefault(i => i.EntrustBS == componentInfo.BasketEntrustBsInfo.EntrustBS);
                        var temp = userPositionlist.FirstOrDefault(a => a.StockCode == componentInfo.ComponentCode && a.ExchangeType == componentInfo.ComponentMarket);
                        if (temp != null)
                        { componentInfo.CurrentAmount = temp.CurrentAmount; }

                        // A fresh snapshot is fetched directly rather than read from the cache.
                        QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(componentInfo.ComponentCode,
                            MarketExchangeTypeHelper.ExchangeTypeToMarketCode(componentInfo.ComponentMarket));
                        componentInfo.Snapshot = snapshot;
                        componentInfo.Status = GetStatus(snapshot);
                        if (TradeScene == TradeScene.OrdinaryAlgo && BasketInfo != null)
                        {
                            componentInfo.BasketID = BasketInfo.BasketKey;
                        }
                        componentInfo.ComponentCheckChanged += new Action(basketComponentInfo_ItemCheckedChanged);
                        // The row goes into both the grid and the master store, so it survives
                        // scene switches.
                        BasketComponentInfos.Add(componentInfo);
                        centerBasketInfos.Add(componentInfo);
                        SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(componentInfo.ComponentCode, componentInfo.ComponentMarket);
                        // Subscribe once per code and market; an existing snapshot is kept.
                        if (!quoteSnapshotDict.ContainsKey(codeKey))
                        {
                            // The new snapshot is cached and subscribed only when the code is not
                            // already in the cache.
                            quoteSnapshotDict.Add(codeKey, snapshot);
                            QuoteClient.Subscribe(snapshot.MarketCode, snapshot.ProdCode, this);
                        }
                        // Proportions and the starting ratio are rebuilt to include the new row.
                        if (IsTotalAssetRatio)
                        {
                            RefreshTotalAssetRation();
                        }
                    }
                });
            }
        }

        public DelegateCommand DeleteStockCodeCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Iterates a copy because the collection is changed inside the loop.
                    foreach (var item in BasketComponentInfos.ToList().Where(i => i.IsChecked))
                    {
                        // Each checked row is removed from the grid.
                        BasketComponentInfos.Remove(item);
                    }
                    if (TradeScene == TradeScene.OrdinaryAlgo)
                    {
                        // Only checked rows of the current basket are removed from the master
                        // store.
                        centerBasketInfos.RemoveAll(p => p.IsChecked && p.TradeSceneMode == TradeScene.OrdinaryAlgo && p.BasketID == BasketInfo.BasketKey);
                    }
                    else
                    {
                        // Checked rows of the current scene are removed from the store. The same
                        // objects were just removed from the grid.
                        centerBasketInfos.RemoveAll(p => p.IsChecked && p.TradeSceneMode == TradeScene);
                    }
                    RefreshEstimateBuyAndSellBalance();
                    // The select-all setter unchecks every remaining row and re-estimates.
                    IsSelectedAll = false;

                    if (IsTotalAssetRatio)
                    {
                        // Proportions and the starting ratio are rebuilt without the deleted rows.
                        RefreshTotalAssetRation();
                    }
                });
            }
        }

        public DelegateCommand ReSetStockCodeCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(async () =>
                {
                    // IsIdle guards the reload against running twice or during another operation.
                    if (!IsIdle) { return; }
                    IsIdle = false;
                    var reply = await SecuUser.TradeData.QueryPositionInfo();
                    if (!reply.HasError)
                    {
                        // The position list is refreshed first, so the rows rebuilt below use the
                        // new holdings.
                        RefreshUserPositionInfoList();
                        // Rebuilds only the current scene's rows from the fresh position query.
                        centerBasketInfos.RemoveAll(p => p.TradeSceneMode == TradeScene);
                        centerBasketInfos.AddRange(ConvertPositionQryResponseToBasketComponentInfo(userPositionlist, TradeScene));
                        // The grid is refilled with the current scene's newly built rows.
                        InitCenterInfosByTradeScene(TradeScene);
                        if (TradeScene == TradeScene.TotalAssetRatio)
                        {
                            RefreshTotalAssetRation();
                        }
                        // Filters are applied last, after rows and proportions exist.
                        RefreshCenterInfos();
                    }
                    else
                    {
                        MessageBox.Error("查询持仓失败：" + reply.ErrorInfo, "错误");
                    }
                    IsIdle = true;
                });
            }
        }

        public DelegateCommand QuoteCodeSelectedCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Runs only with a non-zero contract count and at least one grid row.
                    if (ContractAmount != 0 && BasketComponentInfos.Count > 0)
                    {
                        QuoteSnapshot o = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
                        // Contract market value = price × contracts × contract unit; e.g. 4000 × 2
                        // × 300 = 2,400,000, and a stock at 12.5 gets 192000 shares.
                        MarketValue = (double)o.LastPrice * ContractAmount * o.ContractUnit;
                        // Each grid row gets contract value ÷ its last price, rounded down to a
                        // multiple of 100.
                        BasketComponentInfos.ToList().ForEach(item => item.EntrustAmount = Math.Max((int)(MarketValue / (double)item.Snapshot.LastPrice) / 100 * 100, 0));
                        RefreshEstimateBuyAndSellBalance();
                    }
                });
            }
        }
        public DelegateCommand StockCodeChangedCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Triggered by edits to the typed code. Sizing is cleared only when the code
                    // differs from the chosen contract or no contract is chosen.
                    if (!IsStockCodeStandard())
                    {
                        // When the typed code no longer matches the chosen quote code, all
                        // contract based sizing is cleared.
                        EstimateBuyBalance = 0;
                        EstimateSellBalance = 0;
                        ContractAmount = 0;
                        MarketValue = 0;
                        BasketComponentInfos.ToList().ForEach(p => p.EntrustAmount=0);
                    }
                });
            }
        }

        public DelegateCommand BasketSelectionChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Rebuilds the grid for the newly selected basket.
                    RefreshCenterBasketInfo();
                });
            }
        }

        public DelegateCommand EntrustBSSelectionChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Applies the newly selected side to all grid rows.
                    RefreshEntrustBSInfos();
                });
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshEntrustBSInfos()
        {
            // Only grid rows are changed. Rows of the same scene that the filters hide keep their
            // side.
            foreach (var item in this.BasketComponentInfos)
            {
                // Every row takes the side of the shared selection.
                item.BasketEntrustBsInfo = EntrustBSInfos.FirstOrDefault(i => i.EntrustBS == SelectedEntrustBS.EntrustBS);
            }
            RefreshEstimateBuyAndSellBalance();
        }

        public DelegateCommand CodeEntrustBSChangedCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Re-estimates after a single row's side changes.
                    RefreshEstimateBuyAndSellBalance();
                });
            }
        }

        public DelegateCommand CodeEntrustAmountChangedCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Re-estimates after a single row's quantity is edited.
                    RefreshEstimateBuyAndSellBalance();
                });
            }
        }

        /// <summary>
        /// 总资产占比场景，刷新标的份额占总资产比例、建仓基准价格
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshTotalAssetRation()
        {
            double tempTotalAssetRatio = 0;
            // The dictionary is cleared and rebuilt from the grid rows, so removed rows drop out.
            basketComponentAssetProportionDict.Clear();
            foreach (var item in BasketComponentInfos)
            {
                // Share = held quantity × last price ÷ total assets, 0 when assets are 0; e.g.
                // 1000 × 10 ÷ 100000 = 0.1.
                double rate = base.SecuUser.TradeData.CapitalInfo.AssetBalance == 0 ? 0 : item.CurrentAmount * (double)item.Snapshot.LastPrice / base.SecuUser.TradeData.CapitalInfo.AssetBalance;
                SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(item.ComponentCode, item.ComponentMarket);
                // Negative shares are stored as 0, and the same clamped value is added to the
                // total.
                basketComponentAssetProportionDict.Add(codeKey, Math.Max(rate, 0));
                tempTotalAssetRatio += Math.Max(rate, 0);
            }
            // Stored as a percent, so 0.1 plus 0.05 gives 15.
            BeginTotalAssetRatio = tempTotalAssetRatio * 100;
        }

        /// <summary>
        /// Returns the row's last price rounded to 2 decimals. If the row has no snapshot, a fresh
        /// quote is fetched; with neither, the price is 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private double ConvertSnapshotLastPriceTodouble(SmartAlgoBasketComponentInfo componentInfo)
        {
            double lastPrice = 0;
            if (componentInfo.Snapshot == null)
            {
                // A missing row snapshot is replaced here by a direct quote lookup, but the row
                // itself is not updated.
                string code = componentInfo.ComponentCode;
                string market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(componentInfo.ComponentMarket);
                var codesnapshot = QuoteHelper.GetSnapshot(code, market);
                if (codesnapshot != null)
                {
                    // Price is rounded to 2 decimals before use in the estimate; with no snapshot
                    // and no quote it is 0.
                    lastPrice = (double)decimal.Round(codesnapshot.LastPrice, 2);
                }
            }
            else
            {
                lastPrice = (double)decimal.Round(componentInfo.Snapshot.LastPrice, 2);
            }
            return lastPrice;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetFutureBreedListAboutOutside()
        {
            // Rebuilt as a new list on each call.
            OutsideFutures = new List<string>();
            // Reads the configured items from the global system config through the IoC container.
            var breedList = ((Global)(IoC.Get<Bribebex.TradeApi.IGlobal>(null))).SystemConfig[EC.SIGNALFlOAT].Items;
            foreach (Bribebex.Core.ConfigItem item in breedList)
            {
                // Only items whose group attribute equals "outside" are kept, in config order.
                if (item.GetAttribute(AK.GROUP).ToString().Equals("outside"))
                {
                    OutsideFutures.Add(item.Key);
                }
            }
            // Added once after the config items.
            OutsideFutures.Add("股指合约");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsStockCodeStandard()
        {
            // False when no contract is chosen. Contract-based sizing runs only when the typed
            // code equals the chosen contract's code.
            return QuoteCode != null && StockCode == QuoteCode.ProdCode;
        }

        /// <summary>
        /// 是否为指数
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsIndex(QuoteSnapshot o)
        {
            // True for four listed market codes and false for any other. It decides which basket
            // rows enter the store.
            bool result = false;
            if (o.MarketCode == "XINE" ||
                o.MarketCode == "XDCE")
            {
                result = true;
            }
            else if (o.MarketCode == "XSHG")
            {
                result = true;
            }
            else if (o.MarketCode == "XSHE")
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Runs on a timer thread every second. Time-only strings parse to today's date, so the
        /// windows repeat daily.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void theout(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Re-estimates only from 09:15 to 09:30 and 11:30 to 13:02; the timer is stopped
            // meanwhile so ticks do not overlap.
            if (((DateTime.Compare(DateTime.Now, Convert.ToDateTime("09:15:00")) >= 0)
            && (DateTime.Compare(DateTime.Now, Convert.ToDateTime("09:30:00")) <= 0)) ||
            ((DateTime.Compare(DateTime.Now, Convert.ToDateTime("11:30:00")) >= 0)
            && (DateTime.Compare(DateTime.Now, Convert.ToDateTime("13:02:00")) <= 0)))
            {
                // Stopping first keeps a long refresh from overlapping the next tick. The timer
                // restarts afterwards.
                timer.Stop();
                RefreshEstimateBuyAndSellBalance();
                timer.Start();
            }
        }
    }
}
