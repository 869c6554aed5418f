using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// The basket order screen's own state and steps that its pieces use and no piece declares.
    /// </summary>
    public partial class BasketTradeViewModel
    {
        private char MenuEntrustWayInfo;
        private string OpStationType;
        private char MenuEntrustWayInfo_CreUser;
        private string OpStationType_CreUser;
        private char creditEntrustWay;
        private string creditOpStation;
        private bool isTradeNoSwitching;
        private bool isEntrusting;
        private bool isLoadBasketTradeInfo;
        private bool YPp52InWlm;
        private bool mWr57ypn0F;

        public bool IsEnabledOver
        {
            get { return GetValue(() => IsEnabledOver); }
            set { SetValue(() => IsEnabledOver, value); }
        }

        /// <summary>Whether a component of the basket is in its trading time.</summary>
        public bool CanUseTime
        {
            get { return GetValue(() => CanUseTime); }
            set { SetValue(() => CanUseTime, value); }
        }

        private void OutputLog(string message)
        {
            LogHelper.LogInfo(message);
        }

        /// <summary>
        /// An order refused by the counter: the reply's request id is the key its batch entry was
        /// registered under before sending.
        /// </summary>
        private void UfxCallback_OnErrorResponse(int errorNo, string errorInfo, int functionNo, int requestId)
        {
            HandleComponentEntrustResponse(requestId, errorInfo, 0, requestId);
        }

        #region Opening

        /// <summary>The trade-number list starts with the current basket, which is shown first; the saved runs join it once read.</summary>
        private void ShowLastTradeInfo()
        {
            InitTradeNoInfo();
            TradeNoInfo = TradeNoInfos[0];
        }

        /// <summary>Waits on a worker thread until the account is logged in, then loads its runs and baskets.</summary>
        private void CheckConnectted()
        {
            IsLoaded = false;
            Task.Run(() =>
            {
                while (!isClosed && (SecuUser == null || SecuUser.TradeData == null))
                {
                    Thread.Sleep(500);
                }
                if (isClosed)
                {
                    return;
                }
                BindTradeData();
                InitTask();
                Execute.OnUIThread(() => OnInitComplated(null));
            });
        }

        private void InitShowControl()
        {
            ButtonContentByIsProcessUnFinished(IsProcessUnFinished);
            Execute.OnUIThread(() => checkCanUseTime());
        }

        /// <summary>Starts the two consumers: order updates and quote snapshots.</summary>
        private void InitBasketComponentObject()
        {
            Task.Factory.StartNew(UpdateEntrustLoop, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(UpdateQuoteLoop, TaskCreationOptions.LongRunning);
        }

        /// <summary>The entrust way and station that the orders of each account carry.</summary>
        private void BindTradeData()
        {
            MenuEntrustWayInfo = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
            OpStationType = GetOpStation(SecuUser);
            if (CreUser != null)
            {
                MenuEntrustWayInfo_CreUser = TradeHelper.GetMenuEntrustWay(ToolMenuId, CreUser);
                OpStationType_CreUser = GetOpStation(CreUser);
            }
        }

        private void BindBasketData()
        {
            basketComponentInfoSourceCache = new Dictionary<string, Dictionary<ComponentCodeKey, BasketComponentInfo>>();
        }

        /// <summary>Reads today's runs and the saved baskets of the account (the basket setting dialog saves them).</summary>
        private void InitTask()
        {
            ReadBasketTradeInfosJson();
            LoadEntrustTaskInfos();
        }

        private void LoadEntrustTaskInfos()
        {
            var baskets = DataHelper.LoadUserJsonData<Dictionary<BasketInfo, List<BasketComponentInfo>>>(string.Format(@"BasketComponents_{0}", SecuUser.FundAccount));
            if (baskets == null)
            {
                return;
            }
            foreach (var basket in baskets)
            {
                var components = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
                foreach (var component in basket.Value)
                {
                    if (!components.ContainsKey(component.GetKey()))
                    {
                        components.Add(component.GetKey(), component);
                    }
                }
                basketComponentInfoSourceCache[basket.Key.BasketKey] = components;
            }
            Execute.OnUIThread(() =>
            {
                BasketInfos = new ObservableCollection<BasketInfo>(baskets.Keys.Select(b => new BasketInfo(b.BasketName, b.BasketKey, b.ReMark)));
                if (BasketInfo == null && BasketInfos.Count > 0)
                {
                    BasketInfo = BasketInfos[0];
                }
            });
        }

        /// <summary>Today's runs of the account, as WriteJson saved them.</summary>
        private void ReadBasketTradeInfosJson()
        {
            string key = string.Format("{0}-{1}-Basket", SecuUser.FundAccount, SecuUser.InitDate);
            var saved = DataHelper.LoadUserJsonData<Dictionary<int, BasketTradeInfo>>(key);
            if (saved == null)
            {
                return;
            }
            lock (lockAddQueue)
            {
                foreach (var pair in saved)
                {
                    if (pair.Key > 0 && !basketTradeInfoDic.ContainsKey(pair.Key))
                    {
                        basketTradeInfoDic.Add(pair.Key, pair.Value);
                    }
                }
            }
            MatchUnfinishedEntrusts();
            Execute.OnUIThread(() =>
            {
                foreach (var tradeNo in saved.Keys.Where(k => k > 0 && !TradeNoInfos.Any(t => t.TradeNo == k)))
                {
                    TradeNoInfos.Add(new BasketTradeNoInfo { TradeNoKey = tradeNo.ToString(), TradeNoName = tradeNo.ToString() });
                }
                RefreshBasketProcessInfos(IsProcessUnFinished);
            });
        }

        private void OnInitComplated(object obj)
        {
            OnBasketSelectChanged();
            LoadContent = string.Empty;
            IsLoaded = true;
        }

        #endregion

        #region Basket and its components

        /// <summary>The current basket's components are taken from its saved list, sized and priced afresh.</summary>
        private void OnBasketSelectChanged()
        {
            if (TradeNoInfo == null || TradeNoInfo.TradeNoKey != SettingKeys.CurrentBasketTradeInit || BasketInfo == null)
            {
                return;
            }
            UpdateBasket(BasketInfo.BasketKey);
            CalculatePlanBalance();
        }

        private void OnBasketSelectionChanged()
        {
            if (!isLoadBasketTradeInfo)
            {
                OnBasketSelectChanged();
            }
        }

        private void InitFromBasket()
        {
            BasketConfigInit();
            EntrustPriceType = SettingService.Read<string>(SettingKeys.DefaultEntrustPriceType);
        }

        /// <summary>Loads the quotes of the selected basket's components and shows them.</summary>
        private void LoadServerData(string basketKey)
        {
            try
            {
                UpdateBasket(basketKey);
                FillQuoteToBasketComponent();
            }
            finally
            {
                OnComponentDataLoadComplete(Task.CompletedTask);
            }
        }

        private void LoadBasketCotain()
        {
            if (BasketInfo != null)
            {
                LoadServerData(BasketInfo.BasketKey);
            }
        }

        /// <summary>The selected run's shown components are written back before another run is shown.</summary>
        private void SaveTradeNo(Dictionary<ComponentCodeKey, BasketComponentInfo> components)
        {
            CancelSubscribeSnapshot(components);
            autoData = true;
            WriteJson();
        }

        private void ListComponentInfo(Dictionary<ComponentCodeKey, BasketComponentInfo> components)
        {
            SubscribeSnapshot(components);
            RefreshComponentViewAsync();
        }

        private void LoadBasketTradeInfo1(Dictionary<ComponentCodeKey, BasketComponentInfo> components)
        {
            BasketComponentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>(components);
        }

        private void LoadAndRefreshComponents(Dictionary<ComponentCodeKey, BasketComponentInfo> components)
        {
            LoadBasketTradeInfo1(components);
            RefreshComponentViewAsync();
        }

        /// <summary>The shown components of a run follow what its orders did.</summary>
        private void UpdateComponents1(int tradeNo)
        {
            BasketTradeInfo tradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeNo, out tradeInfo))
            {
                foreach (var pair in tradeInfo.BasketComponentDictionary)
                {
                    BasketComponentInfo shown;
                    if (BasketComponentDictionary.TryGetValue(pair.Key, out shown) && !ReferenceEquals(shown, pair.Value))
                    {
                        shown.EntrustAmount = pair.Value.EntrustAmount;
                        shown.DealAmount = pair.Value.DealAmount;
                        shown.WaitAmount = pair.Value.WaitAmount;
                        shown.Complete = pair.Value.Complete;
                        shown.IsComplete = pair.Value.IsComplete;
                    }
                }
                EntrustQueryByTradeNo(tradeNo);
            }
        }

        /// <summary>Each shown component takes its latest snapshot (the prices and the halt and limit statuses follow it).</summary>
        private void FillQuoteToBasketComponent()
        {
            var codes = BasketComponentDictionary.Values.Select(c => new QuoteCode { ProdCode = c.ComponentCode, MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(c.ComponentMarket) }).ToList();
            if (codes.Count == 0)
            {
                return;
            }
            QuoteHelper.GetSnapshotList(codes, list =>
            {
                foreach (var snapshot in list)
                {
                    basketQueue.Add(snapshot);
                }
            }, null);
        }

        /// <summary>Whether HK Connect trades the snapshot's security now (its market's trade time, as checkCanUseTime reads it).</summary>
        private bool IsTradeHK(QuoteSnapshot snapshot)
        {
            return SecuUser != null && TradeHelper.IsTradeTime(MarketExchangeTypeHelper.MarketCodeToStockType(snapshot.MarketCode), snapshot.MarketCode.MarketCodeToExchangeType(), SecuUser.NodeType);
        }

        #endregion

        #region Views

        /// <summary>The filters of the component list are applied again after one is switched.</summary>
        private void ResetExceptQueue()
        {
            if (TradeNoInfo == null)
            {
                return;
            }
            BasketTradeInfo tradeInfo;
            if (!basketTradeInfoDic.TryGetValue(TradeNoInfo.TradeNo, out tradeInfo))
            {
                return;
            }
            var components = tradeInfo.BasketComponentDictionary;
            var complete = components.Where(c => c.Value.IsComplete).Select(c => c.Key).ToList();
            var halt = components.Where(c => c.Value.Status == ComponentStatus.Halt).Select(c => c.Key).ToList();
            var rise = components.Where(c => c.Value.Status == ComponentStatus.Rise).Select(c => c.Key).ToList();
            var down = components.Where(c => c.Value.Status == ComponentStatus.Down).Select(c => c.Key).ToList();
            if (IsComponentUnFinished || IsExceptHalt || IsExceptRise || IsExceptDown)
            {
                FilterSearchUnfinished(components, complete, halt, rise, down);
            }
            else
            {
                BasketComponentDictionary = FilterSearch(components, halt, rise, down);
                RefreshComponentViewAsync();
            }
        }

        private void RefreshComponentView()
        {
            BasketComponentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>(BasketComponentDictionary);
            ComponentGridShow();
        }

        private void UpdateGridData()
        {
            _quoteTimer_Tick();
            ComponentGridShow();
        }

        private void RefreshProcess()
        {
            RefreshBasketProcessInfos(IsProcessUnFinished);
            if (TradeNoInfo != null && TradeNoInfo.TradeNoKey != SettingKeys.CurrentBasketTradeInit)
            {
                UpdateProcessInfo(TradeNoInfo.TradeNo);
            }
        }

        /// <summary>The run's status line follows its completed count.</summary>
        private void UpdateProcessInfo(int tradeNo)
        {
            BasketTradeInfo tradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeNo, out tradeInfo))
            {
                var process = tradeInfo.BasketProcessInfo;
                process.CompleteCount = tradeInfo.BasketComponentDictionary.Values.Count(c => c.IsComplete);
                if (!isAutoWithdrawing)
                {
                    ProcessStatus = process.CompleteCount == process.EntrustCount ? BasketProcessStatus.Sucess : BasketProcessStatus.Intrade;
                }
            }
        }

        /// <summary>The runs and components that may be operated follow the unfinished-only switch.</summary>
        private void ButtonContentByIsProcessUnFinished(bool isProcessUnFinished)
        {
            foreach (var item in BasketProcessInfos)
            {
                item.IsOperable = isProcessUnFinished && item.Status != "执行完毕";
            }
        }

        /// <summary>The error light stays on while the shown run holds a refused order.</summary>
        private void SetRemindSignal(bool isRemind)
        {
            BasketTradeInfo tradeInfo;
            IsProcessError = isRemind || (TradeNoInfo != null && basketTradeInfoDic.TryGetValue(TradeNoInfo.TradeNo, out tradeInfo) && tradeInfo.BasketProcessInfo.HasError);
        }

        private void OnEntrustStatusChanged(string status)
        {
            SelectedEntrustStatus = status;
            if (TradeNoInfo != null && TradeNoInfo.TradeNoKey != SettingKeys.CurrentBasketTradeInit)
            {
                EntrustQueryByTradeNo(TradeNoInfo.TradeNo);
            }
        }

        #endregion

        #region Order parameters

        private void OnEntrustBsTypeSelectionChanged()
        {
            UpdateRatio();
            CalculatePlanBalance();
        }

        private void CalculateShowPrice()
        {
            UpdateOptionalEntrustPrice();
            CalculatePlanBalance();
        }

        /// <summary>The components of the current basket are sized for the basket amount, and the planned buy and sell balances summed.</summary>
        private void CalculatePlanBalance()
        {
            if (TradeNoInfo == null || TradeNoInfo.TradeNoKey != SettingKeys.CurrentBasketTradeInit)
            {
                return;
            }
            UpdateOptionalEntrustAmount();
            double buyBalance = 0;
            double sellBalance = 0;
            foreach (var component in BasketComponentDictionary.Values.Where(CanEntrust))
            {
                if (component.BasketEntrustType.EntrustBS == '1')
                {
                    buyBalance += component.EntrustAmount * component.EntrustPrice;
                }
                else
                {
                    sellBalance += component.EntrustAmount * component.EntrustPrice;
                }
            }
            EstimateBuyBalance = buyBalance;
            EstimateSellBalance = sellBalance;
        }

        private void CalculateMaxBasketAmount()
        {
            CalculatePlanBalance();
        }

        /// <summary>Whether the price type is listed in the system dictionary of that name.</summary>
        private bool IsExistOtherBaseDic(string dictionaryName, string value)
        {
            var dictionary = Global.SystemConfig.GetItem(dictionaryName);
            return dictionary != null && dictionary.Items.Any(i => i.Key == value);
        }

        private void checkCanUseTime()
        {
            CanUseTime = SecuUser != null && BasketComponentDictionary.Values.Any(c => TradeHelper.IsTradeTime(c.Snapshot == null ? string.Empty : MarketExchangeTypeHelper.MarketCodeToStockType(c.Snapshot.MarketCode), c.ComponentMarket, SecuUser.NodeType));
        }

        /// <summary>Sends the selected components of a run: a new run sends the basket as sized, a later one what is left of it.</summary>
        private int InitOrder(int tradeNo, bool isNew)
        {
            int count = BatchEntrust(tradeNo, isNew);
            isEntrusting = false;
            if (isNew)
            {
                Execute.OnUIThread(() => TradeNoInfos.Add(new BasketTradeNoInfo { TradeNoKey = tradeNo.ToString(), TradeNoName = tradeNo.ToString() }));
            }
            autoData = true;
            RefreshProcessOnUIThread();
            return count;
        }

        /// <summary>Sends the selected components: the current basket as a new run, a run what is left of it.</summary>
        private void BatchAddEntrust()
        {
            if (TradeNoInfo != null && BasketInfo != null)
            {
                OnEntrustBasket();
            }
        }

        private void WritePageParamValue(bool isSave)
        {
            autoData = isSave;
            WriteJson();
        }

        #endregion

        #region Order updates

        /// <summary>An order of a saved run found in the trade data updates the run's component.</summary>
        private void MatchEntrustAndRefreshComponentState(int tradeNo, EntrustQryResponse entrust)
        {
            UpdateEntrustInfoToMatrix(tradeNo, entrust);
            UpdateBasketHoldInfo(tradeNo, entrust);
        }

        /// <summary>A refused order of a saved run is listed among the run's errors.</summary>
        private void MatchError(int tradeNo, EntrustQryResponse entrust)
        {
            BasketTradeInfo tradeInfo;
            if (entrust.EntrustStatus == '9' && basketTradeInfoDic.TryGetValue(tradeNo, out tradeInfo))
            {
                lock (lockBasketQueue)
                {
                    var process = tradeInfo.BasketProcessInfo;
                    process.HasError = true;
                    process.ProcessErrorInfos = process.ProcessErrorInfos ?? new List<string>();
                    process.ProcessErrorInfos.Add(string.Format("委托失败：{0}，委托数量：{1}，原因：{2}", entrust.StockCode, entrust.EntrustAmount, entrust.CancelInfo));
                }
            }
        }

        #endregion
    }
}
