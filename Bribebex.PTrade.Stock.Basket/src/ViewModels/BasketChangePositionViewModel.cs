/*
 * Builds a rebalancing order list for a dialog that moves the account's current stock positions
 * toward the components of a chosen basket. On open, positions are queried and copied, and the
 * basket list is built from the supplied settings dictionary. The first basket's components are
 * then sized against quote snapshots on a background task. Every change of basket, entrust mode,
 * basket size or a row's amount ends in RefreshChangePositionInfos, which nets holdings against
 * targets into buy and sell orders and recomputes the totals. Save stores that netted dictionary
 * in ChangePositionDictionary and closes with DialogResult true.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// Current holdings are in CurrentPositionInfos and basket targets in TargetPositionInfos;
    /// ChangePositionInfos and the Total properties are derived from both, and IsLoaded is false
    /// while a background load runs.
    /// </summary>
    [Export("BasketChangePositionViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BasketChangePositionViewModel : Plugin
    {
        #region Property

        /// <summary>
        /// Set to true by OnSave and to false by OnCancel just before TryClose; null until one of
        /// them runs.
        /// </summary>
        public Boolean? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 界面加载完成
        /// </summary>
        public bool IsLoaded
        {
            get { return GetValue(() => IsLoaded); }
            set { SetValue(() => IsLoaded, value); }
        }

        /// <summary>
        /// 加载提示语
        /// </summary>
        public string LoadContent
        {
            get { return GetValue(() => LoadContent); }
            set { SetValue(() => LoadContent, value); }
        }

        /// <summary>
        /// 持仓信息
        /// </summary>
        public ObservableCollection<BasketChangePositionInfo> CurrentPositionInfos
        {
            get { return GetValue(() => CurrentPositionInfos); }
            set { SetValue(() => CurrentPositionInfos, value); }
        }

        /// <summary>
        /// 目标篮子成分股
        /// </summary>
        public ObservableCollection<BasketChangePositionInfo> TargetPositionInfos
        {
            get { return GetValue(() => TargetPositionInfos); }
            set { SetValue(() => TargetPositionInfos, value); }
        }

        /// <summary>
        /// 篮子列表
        /// </summary>
        public ObservableCollection<BasketInfo> BasketInfos
        {
            get { return GetValue(() => BasketInfos); }
            set { SetValue(() => BasketInfos, value); }
        }

        /// <summary>
        /// 选择篮子
        /// </summary>
        public BasketInfo BasketInfo
        {
            get { return GetValue(() => BasketInfo); }
            set { SetValue(() => BasketInfo, value); }
        }

        /// <summary>
        /// "Amount" sizes each component as AmountWeight times BasketAmount; any other value sizes
        /// it as BasketAmount times BalanceWeight divided by LastPrice.
        /// </summary>
        public string EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// 篮子数量
        /// </summary>
        public double BasketAmount
        {
            get { return GetValue(() => BasketAmount); }
            // A changed value runs BasketAmountChanged, which resizes every target row; assigning
            // the value it already holds does not, which OnEntrustTypeSelectionChanged works
            // around.
            set { SetValue(() => BasketAmount, value, BasketAmountChanged); }
        }

        /// <summary>
        /// Netted orders, replaced by a new collection on each RefreshChangePositionInfos; entries
        /// with EntrustBS '1' are buys and all others are sells.
        /// </summary>
        public ObservableCollection<BasketComponentInfo> ChangePositionInfos
        {
            get { return GetValue(() => ChangePositionInfos); }
            set { SetValue(() => ChangePositionInfos, value); }
        }

        /// <summary>
        /// Buy totals are the number of buy entries, their summed shares, and the sum of shares
        /// times EntrustPrice; the sell totals below mirror these for the remaining entries.
        /// </summary>
        public long TotalBuyCount
        {
            get { return GetValue(() => TotalBuyCount); }
            set { SetValue(() => TotalBuyCount, value); }
        }

        public long TotalBuyAmount
        {
            get { return GetValue(() => TotalBuyAmount); }
            set { SetValue(() => TotalBuyAmount, value); }
        }

        public double TotalBuyBalance
        {
            get { return GetValue(() => TotalBuyBalance); }
            set { SetValue(() => TotalBuyBalance, value); }
        }

        public long TotalSellCount
        {
            get { return GetValue(() => TotalSellCount); }
            set { SetValue(() => TotalSellCount, value); }
        }

        public long TotalSellAmount
        {
            get { return GetValue(() => TotalSellAmount); }
            set { SetValue(() => TotalSellAmount, value); }
        }

        public double TotalSellBalance
        {
            get { return GetValue(() => TotalSellBalance); }
            set { SetValue(() => TotalSellBalance, value); }
        }
        #endregion

        #region  Command

        /// <summary>
        /// Each command getter returns a new DelegateCommand wrapping the matching handler.
        /// </summary>
        public DelegateCommand BasketSelectionChanged
        {
            get
            {
                return new DelegateCommand(OnBasketSelectionChanged);
            }
        }

        public DelegateCommand EntrustTypeSelectionChanged
        {
            get
            {
                return new DelegateCommand(OnEntrustTypeSelectionChanged);
            }
        }

        public DelegateCommand<BasketChangePositionInfo> ComponentEntrustAmountValueChanged
        {
            get
            {
                return new DelegateCommand<BasketChangePositionInfo>(OnComponentEntrustAmountValueChanged);
            }
        }

        public DelegateCommand SaveCommand
        {
            get
            {
                return new DelegateCommand(OnSave);
            }
        }

        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(OnCancel);
            }
        }
        #endregion

        /// <summary>
        /// Result of the last save, keyed by code and exchange type; it is only assigned in OnSave,
        /// so it stays null if the dialog is cancelled.
        /// </summary>
        public Dictionary<ComponentCodeKey, BasketComponentInfo> ChangePositionDictionary;

        /// <summary>
        /// Basket settings keyed by basket key, each mapping component keys to their configured
        /// component; components are deep-copied before being turned into target rows.
        /// </summary>
        private Dictionary<String, Dictionary<ComponentCodeKey, BasketComponentInfo>> basketSettingDataSource;

        /// <summary>
        /// True only while BasketAmountChanged rewrites row amounts, so
        /// OnComponentEntrustAmountValueChanged ignores those writes and the totals are refreshed
        /// once at the end.
        /// </summary>
        private bool isBasketAmountChange;

        public BasketChangePositionViewModel(Dictionary<string, Dictionary<ComponentCodeKey, BasketComponentInfo>> basketSettingDataSource)
        {
            this.basketSettingDataSource = basketSettingDataSource;

            // The collections start empty so bindings have a list before OnOpened loads data.
            this.CurrentPositionInfos = new ObservableCollection<BasketChangePositionInfo>();
            this.TargetPositionInfos = new ObservableCollection<BasketChangePositionInfo>();
            this.BasketInfos = new ObservableCollection<BasketInfo>();
        }

        public override void OnOpened()
        {
            InitData();
        }

        #region 方法

        /// <summary>
        /// 篮子变更
        /// </summary>
        private void OnBasketSelectionChanged()
        {
            // Clearing the targets first means the InitParmaer reset below, which may run
            // BasketAmountChanged, iterates no rows; the old basket's rows are never resized to
            // the new defaults.
            this.TargetPositionInfos = new ObservableCollection<BasketChangePositionInfo>();

            InitParmaer();

            if (this.BasketInfo != null)
            {
                this.IsLoaded = false;
                this.LoadContent = "数据加载中，请等待...";

                // Loading runs on a pool thread; the finally block clears the message and sets
                // IsLoaded whether the load succeeded or its exception was logged.
                Task.Run(() =>
                {
                    try
                    {
                        // GetTragetPositionInfos assigns TargetPositionInfos only if BasketInfo
                        // still has this key when it finishes, so a result for a basket that was
                        // replaced in the meantime is dropped.
                        GetTragetPositionInfos(this.BasketInfo.BasketKey);
                        RefreshChangePositionInfos();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("OnBasketSelectionChanged->GetTragetPositionInfos：{0}", ex.Message));
                    }
                    finally
                    {
                        this.LoadContent = string.Empty;
                        this.IsLoaded = true;
                    }
                });
            }
        }

        /// <summary>
        /// 改变当前委托方式
        /// </summary>
        private void OnEntrustTypeSelectionChanged()
        {
            // Both defaults are read on every change; the Amount-mode default or the other mode's
            // default becomes the new BasketAmount.
            double amount = SettingService.Read<double>("SystemSetting/BasketDefaultEntrustAmount");
            double balance = SettingService.Read<double>("SystemSetting/BasketDefaultEntrustBalance");

            double newBasketAmount = EntrustType == "Amount" ? amount : balance;
            bool isSameAmount = this.BasketAmount == newBasketAmount;
            this.BasketAmount = newBasketAmount;

            // When the new default equals the current size the BasketAmount setter sees no change
            // and would not fire BasketAmountChanged, so it is called directly to recompute sizes
            // for the new mode.
            if (isSameAmount)
                BasketAmountChanged();
        }

        /// <summary>
        /// 成分股委托数量变更
        /// </summary>
        private void OnComponentEntrustAmountValueChanged(BasketChangePositionInfo positionInfo)
        {
            if (positionInfo == null)
                return;

            // Without target rows there is nothing to recompute.
            if (this.TargetPositionInfos == null || this.TargetPositionInfos.Count == 0)
                return;

            if (isBasketAmountChange == false)
            {
                // The row found may be the passed object itself; its BuyBalance is recomputed from
                // the edited EntrustAmount, e.g. 300 shares at 12.5 gives 3750, before the totals
                // are rebuilt.
                if (this.TargetPositionInfos.Any(p => p.StockCode == positionInfo.StockCode && p.ExchangeType == positionInfo.ExchangeType))
                {
                    var tarPositionInfo = this.TargetPositionInfos.First(p => p.StockCode == positionInfo.StockCode && p.ExchangeType == positionInfo.ExchangeType);
                    tarPositionInfo.BuyBalance = tarPositionInfo.EntrustAmount * tarPositionInfo.LastPrice;
                }
                RefreshChangePositionInfos();
            }
        }

        public void OnSave()
        {
            // Rebuilding here rather than reusing ChangePositionInfos makes the saved orders
            // reflect the row amounts at the moment of saving.
            this.ChangePositionDictionary = GetChangePositionDictionary();

            DialogResult = true;
            this.TryClose();
        }

        public void OnCancel()
        {
            DialogResult = false;
            this.TryClose();
        }

        /// <summary>
        /// 篮子数量 变更
        /// </summary>
        private void BasketAmountChanged()
        {
            // With no basket selected, sizes are left untouched and the totals are not refreshed.
            if (this.BasketInfo == null)
                return;

            isBasketAmountChange = true;

            foreach (var positionInfo in this.TargetPositionInfos)
            {
                int entrustAmount = 0;
                // Amount mode: AmountWeight 350 with BasketAmount 2 gives 700. Other mode:
                // BasketAmount 100000, BalanceWeight 0.1 and LastPrice 12.5 give floor(800) = 800,
                // and a price of zero or less gives 0.
                if (EntrustType == "Amount")
                    entrustAmount = (int)Math.Floor(Convert.ToDouble(positionInfo.AmountWeight * this.BasketAmount));
                else
                {
                    entrustAmount = positionInfo.LastPrice.DoubleGreaterThan(0) ? (int)Math.Floor(Convert.ToDouble(this.BasketAmount * positionInfo.BalanceWeight / positionInfo.LastPrice)) : 0;
                }

                // GetComponentEntrustAmount snaps the raw amount to the lot rules, and BuyBalance
                // then follows the snapped amount.
                positionInfo.EntrustAmount = GetComponentEntrustAmount(entrustAmount, positionInfo);

                positionInfo.BuyBalance = positionInfo.EntrustAmount * positionInfo.LastPrice;
            }

            RefreshChangePositionInfos();

            isBasketAmountChange = false;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // Order matters: parameters are reset first, and holdings are loaded synchronously.
            // The basket list then selects its first entry, and only after that is that basket's
            // target loaded in the background.
            this.IsLoaded = false;
            this.LoadContent = "初始化中，请等待...";

            InitParmaer();
            InitCurrentPositionInfos();
            InitBasketInfos();

            Task.Run(() =>
            {
                try
                {
                    if (this.BasketInfo != null)
                    {
                        GetTragetPositionInfos(this.BasketInfo.BasketKey);
                    }
                    // The refresh runs even with no basket, so the holdings alone appear as sell
                    // orders.
                    RefreshChangePositionInfos();
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("InitData->GetTragetPositionInfos：{0}", ex.Message));
                }
                finally
                {
                    this.LoadContent = string.Empty;
                    this.IsLoaded = true;
                }
            });
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitParmaer()
        {
            // Resets to Amount mode with a basket size of 1; if BasketAmount was not already 1,
            // this runs BasketAmountChanged.
            this.EntrustType = "Amount";
            this.BasketAmount = 1;
        }

        /// <summary>
        /// 绑定篮子下拉框数据
        /// </summary>
        private void InitBasketInfos()
        {
            List<BasketInfo> basketInfoList = new List<BasketInfo>();

            foreach (var basketKey in basketSettingDataSource.Keys)
            {
                // The two baskets held by BasketService are excluded from the choices, and the key
                // doubles as the displayed name.
                if (basketKey == BasketService.SecuPositionBasketInfo.BasketKey || basketKey == BasketService.ChangePositionBasketInfo.BasketKey)
                    continue;
                var item = new BasketInfo()
                {
                    BasketKey = basketKey,
                    BasketName = basketKey,
                };
                basketInfoList.Add(item);
            }

            // If no other basket exists, BasketInfo is not assigned and BasketInfos keeps its
            // previous collection.
            if (basketInfoList.Count > 0)
            {
                this.BasketInfo = basketInfoList[0];
                this.BasketInfos = new ObservableCollection<BasketInfo>(basketInfoList);
            }
        }

        /// <summary>
        /// 初始化当前交易持仓数据
        /// </summary>
        private void InitCurrentPositionInfos()
        {
            // The query is awaited on a pool thread while this thread blocks on the event. The
            // finally block signals even on failure, so the wait ends and whatever PositionInfos
            // then holds is used.
            AutoResetEvent positionQryblockThread = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                try
                {
                    await this.SecuUser.TradeData.QueryPositionInfo();
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("InitCurrentPositionInfos->QueryPositionInfo：{0}", ex.Message));
                }
                finally
                {
                    positionQryblockThread.Set();
                }
            });
            positionQryblockThread.WaitOne();

            List<BasketChangePositionInfo> currentPositionInfos = new List<BasketChangePositionInfo>();

            HashSet<ComponentCodeKey> addKeys = new HashSet<ComponentCodeKey>();
            foreach (var positionInfo in this.SecuUser.TradeData.PositionInfos)
            {
                ComponentCodeKey key = new ComponentCodeKey(positionInfo.StockCode, positionInfo.ExchangeType);
                // HashSet.Add returns false for a repeated code and exchange pair, so only the
                // first position per key is kept.
                if (addKeys.Add(key))
                {
                    // SellBalance uses the sellable EnableAmount, while order netting later uses
                    // CurrentAmount.
                    var item = new BasketChangePositionInfo
                    {
                        StockCode = positionInfo.StockCode,
                        ExchangeType = positionInfo.ExchangeType,
                        StockName = positionInfo.StockName,
                        CurrentAmount = positionInfo.CurrentAmount,
                        EnableAmount = positionInfo.EnableAmount,
                        LastPrice = positionInfo.LastPrice,
                        SellBalance = positionInfo.EnableAmount * positionInfo.LastPrice,
                        MarketValue = positionInfo.MarketValue
                    };
                    currentPositionInfos.Add(item);
                }
            }
            this.CurrentPositionInfos = new ObservableCollection<BasketChangePositionInfo>(currentPositionInfos);
        }

        /// <summary>
        /// 目标持仓
        /// </summary>
        private void GetTragetPositionInfos(string basketKey)
        {
            Dictionary<ComponentCodeKey, BasketComponentInfo> componentDictionary;
            if (basketSettingDataSource.TryGetValue(basketKey, out componentDictionary))
            {
                List<BasketComponentInfo> basketComponentInfos = new List<BasketComponentInfo>();
                List<QuoteCode> quoteCodes = new List<QuoteCode>();
                foreach (var key in componentDictionary.Keys.ToArray())
                {
                    // Deep copies keep later edits out of basketSettingDataSource; the keys are
                    // copied with ToArray before iterating.
                    var item = DataHelper.DeepCopy<BasketComponentInfo>(componentDictionary[key]);
                    basketComponentInfos.Add(item);

                    //行情请求代码
                    string marketCode = item.ComponentMarket;
                    // A quote is requested only when the market code converted from
                    // ComponentMarket differs from ComponentMarket itself; components without a
                    // request get no snapshot below.
                    string requestExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ComponentMarket);
                    if (requestExchangeType != marketCode)
                    {
                        QuoteCode quoteCode = new QuoteCode
                        {
                            ProdCode = item.ComponentCode,
                            MarketCode = requestExchangeType
                        };
                        quoteCodes.Add(quoteCode);
                    }
                }

                Dictionary<ComponentCodeKey, QuoteSnapshot> snapshotDictionary = GetsnapshotDictionary(quoteCodes);

                List<BasketChangePositionInfo> targetPositionInfos = new List<BasketChangePositionInfo>();
                foreach (var basketComponentInfo in basketComponentInfos)
                {
                    var positionInfo = new BasketChangePositionInfo();
                    positionInfo.StockCode = basketComponentInfo.ComponentCode;
                    positionInfo.StockName = basketComponentInfo.ComponentName;
                    positionInfo.ExchangeType = basketComponentInfo.ComponentMarket;
                    positionInfo.AmountWeight = basketComponentInfo.EntrustAmount;
                    positionInfo.BalanceWeight = basketComponentInfo.AbsoluteWeight;

                    ComponentCodeKey key = new ComponentCodeKey(basketComponentInfo.ComponentCode, basketComponentInfo.ComponentMarket);
                    QuoteSnapshot quoteSnapshot;
                    // Rows without a snapshot keep LastPrice 0, EntrustAmount 0 and no MarketCode,
                    // but are still added to the target list.
                    if (snapshotDictionary.TryGetValue(key, out quoteSnapshot))
                    {
                        positionInfo.MarketCode = quoteSnapshot.MarketCode;
                        positionInfo.SharesPerHand = quoteSnapshot.SharesPerHand;
                        // SharesPerHand and MarketCode feed the lot rules in
                        // GetComponentEntrustAmount.
                        positionInfo.LastPrice = (double)quoteSnapshot.LastPrice;

                        //下单份数/数量
                        int entrustAmount = 0;
                        // Same sizing as BasketAmountChanged, using the EntrustType and
                        // BasketAmount current when the load reaches this row.
                        if (EntrustType == "Amount")
                            entrustAmount = (int)Math.Floor(Convert.ToDouble(positionInfo.AmountWeight * this.BasketAmount));
                        else
                        {
                            entrustAmount = positionInfo.LastPrice.DoubleGreaterThan(0) ? (int)Math.Floor(Convert.ToDouble(this.BasketAmount * positionInfo.BalanceWeight / positionInfo.LastPrice)) : 0;
                        }

                        positionInfo.EntrustAmount = GetComponentEntrustAmount(entrustAmount, positionInfo);

                        positionInfo.BuyBalance = positionInfo.LastPrice * positionInfo.EntrustAmount;
                    }
                    targetPositionInfos.Add(positionInfo);
                }

                if (this.BasketInfo != null && this.BasketInfo.BasketKey == basketKey)
                {
                    this.TargetPositionInfos = new ObservableCollection<BasketChangePositionInfo>(targetPositionInfos);
                }
            }
            else
            {
                // An unknown basket key clears the targets without checking the current selection.
                this.TargetPositionInfos = new ObservableCollection<BasketChangePositionInfo>();
            }
        }

        private int GetComponentEntrustAmount(int entrustAmount, BasketChangePositionInfo positionInfo)
        {
            int amountMin, amountStep;
            // For exchange types G and S, step and minimum both equal the quote's SharesPerHand,
            // or 500 when no positive value is known. Other exchanges take both from TradeHelper,
            // using the stock type derived from MarketCode ("0" when there is none) and the user's
            // NodeType.
            if (positionInfo.ExchangeType == "G" || positionInfo.ExchangeType == "S")
            {
                if (positionInfo.SharesPerHand > 0)
                {
                    amountMin = positionInfo.SharesPerHand;
                    amountStep = positionInfo.SharesPerHand;
                }
                else
                {
                    amountMin = 500;
                    amountStep = 500;
                }
            }
            else
            {
                string stockType = "0";
                if (!string.IsNullOrEmpty(positionInfo.MarketCode))
                {
                    stockType = MarketExchangeTypeHelper.MarketCodeToStockType(positionInfo.MarketCode);
                }
                amountMin = TradeHelper.GetAmountMin(stockType, positionInfo.ExchangeType, this.SecuUser.NodeType);
                amountStep = TradeHelper.GetAmountStep(stockType, positionInfo.ExchangeType, this.SecuUser.NodeType);
            }
            // Rounds down to a multiple of amountStep, then zeroes anything below amountMin; e.g.
            // with step 100 and minimum 200, 150 becomes 100 and then 0, while 1250 becomes 1200.
            entrustAmount = Utility.Round(entrustAmount, amountStep, RoundType.Floor);
            entrustAmount = entrustAmount < amountMin ? 0 : entrustAmount;
            return entrustAmount;
        }

        /// <summary>
        /// 获取快照数据
        /// </summary>
        private Dictionary<ComponentCodeKey, QuoteSnapshot> GetsnapshotDictionary(List<QuoteCode> quoteCodes)
        {
            Dictionary<ComponentCodeKey, QuoteSnapshot> snapshotDictionary = new Dictionary<ComponentCodeKey, QuoteSnapshot>();
            // Entries are added in the callback given to QuoteHelper.GetSnapshotList, and the
            // method returns whatever that callback has added once the call returns.
            QuoteHelper.GetSnapshotList(quoteCodes, snapshotList =>
            {
                foreach (var quoteSnapshot in snapshotList)
                {
                    // The snapshot's market code is converted back to an exchange type so the key
                    // matches keys built from ComponentMarket; a repeated key keeps the first
                    // snapshot.
                    var key = new ComponentCodeKey(quoteSnapshot.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteSnapshot.MarketCode));
                    if (!snapshotDictionary.ContainsKey(key))
                    {
                        snapshotDictionary.Add(key, quoteSnapshot);
                    }
                }
            });
            return snapshotDictionary;
        }

        /// <summary>
        /// Every holding starts as a sell of its CurrentAmount at LastPrice, and a repeated holding
        /// key keeps the first. Target rows not held become buys of their EntrustAmount, including
        /// rows sized to 0.
        /// </summary>
        private Dictionary<ComponentCodeKey, BasketComponentInfo> GetChangePositionDictionary()
        {
            Dictionary<ComponentCodeKey, BasketComponentInfo> changePositionDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();

            foreach (BasketChangePositionInfo positionInfo in this.CurrentPositionInfos)
            {
                ComponentCodeKey key = new ComponentCodeKey(positionInfo.StockCode, positionInfo.ExchangeType);
                if (!changePositionDictionary.ContainsKey(key))
                {
                    BasketComponentInfo info = new BasketComponentInfo();
                    info.ComponentCode = positionInfo.StockCode;
                    info.ComponentMarket = positionInfo.ExchangeType;
                    info.ComponentName = positionInfo.StockName;
                    info.EntrustAmount = positionInfo.CurrentAmount;
                    info.RelativeWeight = 0;
                    info.AbsoluteWeight = 0;
                    info.BasketEntrustType = new BasketEntrustType() {
                        EntrustBS = '2', EntrustType = '0', Description = "卖出" };
                    info.EntrustPrice = positionInfo.LastPrice;
                    changePositionDictionary.Add(key, info);
                }
            }

            foreach (BasketChangePositionInfo positionInfo in this.TargetPositionInfos)
            {
                ComponentCodeKey key = new ComponentCodeKey(positionInfo.StockCode, positionInfo.ExchangeType);
                if (!changePositionDictionary.ContainsKey(key))
                {
                    BasketComponentInfo info = new BasketComponentInfo();
                    info.ComponentCode = positionInfo.StockCode;
                    info.ComponentMarket = positionInfo.ExchangeType;
                    info.ComponentName = positionInfo.StockName;
                    info.EntrustAmount = positionInfo.EntrustAmount;
                    info.RelativeWeight = 0;
                    info.AbsoluteWeight = 0;
                    info.BasketEntrustType = new BasketEntrustType()
                    {
                        EntrustBS = '1',
                        EntrustType = '0',
                        Description = "买入"
                    };
                    info.EntrustPrice = positionInfo.LastPrice;
                    changePositionDictionary.Add(key, info);
                }
                else
                {
                    // For a stock both held and targeted, the two amounts are netted. Holding 1000
                    // with target 300 leaves a sell of 700, target 1500 turns the entry into a buy
                    // of 500, and equal amounts drop the stock; EntrustPrice stays the holding's
                    // LastPrice.
                    int currentAmount = changePositionDictionary[key].EntrustAmount;
                    int targetAmount = positionInfo.EntrustAmount;
                    if (currentAmount == targetAmount)
                    {
                        changePositionDictionary.Remove(key);
                        continue;
                    }
                    else if (currentAmount > targetAmount)
                    {
                        changePositionDictionary[key].EntrustAmount = currentAmount - targetAmount;
                    }
                    else if (currentAmount < targetAmount)
                    {
                        changePositionDictionary[key].EntrustAmount = targetAmount - currentAmount;
                        changePositionDictionary[key].BasketEntrustType = new BasketEntrustType()
                        {
                            EntrustBS = '1',
                            EntrustType = '0',
                            Description = "买入"
                        };
                    }
                }
            }

            return changePositionDictionary;
        }

        /// <summary>
        /// 更新交易数据
        /// </summary>
        private void RefreshChangePositionInfos()
        {
            //刷新统计
            this.TotalBuyCount = 0;
            // Totals are zeroed and rebuilt from a freshly netted dictionary on each call, so they
            // do not accumulate across refreshes.
            this.TotalBuyAmount = 0;
            this.TotalBuyBalance = 0;
            this.TotalSellCount = 0;
            this.TotalSellAmount = 0;
            this.TotalSellBalance = 0;

            var changePositionDictionary = GetChangePositionDictionary();
            foreach (var key in changePositionDictionary.Keys.ToArray())
            {
                var item = changePositionDictionary[key];
                // EntrustBS '1' counts as a buy, and any other value, here '2', as a sell;
                // balances use EntrustPrice, the last price copied in GetChangePositionDictionary.
                if (item.BasketEntrustType.EntrustBS == '1') //买
                {
                    this.TotalBuyCount++;
                    this.TotalBuyAmount += item.EntrustAmount;
                    this.TotalBuyBalance += item.EntrustAmount * item.EntrustPrice;
                }
                else //卖
                {
                    this.TotalSellCount++;
                    this.TotalSellAmount += item.EntrustAmount;
                    this.TotalSellBalance += item.EntrustAmount * item.EntrustPrice;
                }
            }

            // A new collection replaces the old one rather than being edited in place.
            this.ChangePositionInfos = new ObservableCollection<BasketComponentInfo>(changePositionDictionary.Values.ToList());
        }
        #endregion

    }
}
