/*
 * Drives the basket-entrust side of the basket trade view model. It resets order parameters and
 * reloads components when the new-trade entry is selected, and rebuilds a basket's components from
 * quote snapshots and positions into per-component entrust amounts. It also restores a saved
 * batch's parameters and submits entrustable components as a numbered batch. basketTradeInfoDic
 * holds batches under positive trade numbers, and key -1 holds the working component set.
 * BasketComponentSort1 builds the grouped result that UpdateBasket filters into
 * BasketComponentDictionary, which OnEntrustBasket and ProcessExcute then count and submit.
 * MatchUnfinishedEntrusts maps each entrust of an unfinished batch back to its trade number and
 * refreshes component state and errors from the account's entrust records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using TORREBEX.Log;
using TORREBEX.Plus;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PTrade.Algorithm;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子交易 ViewModel。
    /// </summary>
    public partial class BasketTradeViewModel : ToolPlugin
    {
        #region 交易号切换

        /// <summary>
        /// 切换到新建交易时重新加载篮子
        /// </summary>
        private void OnTradeNoInfoCallback1()
        {
            // Reloads only for the new-trade entry (the current-basket key) and only when no trade-number switch
            // is in progress, so reopening a submitted batch keeps its saved components.
            if (!isTradeNoSwitching && TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                // The refresh timer is stopped before the cache is cleared and the dictionary replaced, so
                // it does not run against the old component set while it is discarded.
                bufferTimer.Stop();
                // Quote subscriptions for the outgoing components are cancelled while the old
                // dictionary is still referenced here, because the next line replaces that
                // reference.
                CancelSubscribeSnapshot(BasketComponentDictionary);
                BasketComponentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
                // Parameters return to their stored defaults, and the estimated balances are
                // zeroed because a new trade has no progress yet.
                BasketConfigInit();
                EstimateBuyBalance = 0;
                EstimateSellBalance = 0;
                // Nothing is loaded when no basket is selected. Otherwise the loading flag and
                // text are set first, and LoadBasketCotain runs on the thread pool so the caller
                // is not blocked.
                if (BasketInfo != null)
                {
                    IsLoaded = false;
                    LoadContent = "委托篮子行情加载...";
                    Task.Run(LoadBasketCotain);
                }
            }
        }
        #endregion
        #region 按钮判断

        /// <summary>
        /// Picks the stored amount that matches the entrust type: RightGet uses the BasketAmount
        /// setting and every other type uses InterestAmount. For example, with RightGet selected
        /// and a stored BasketAmount of 5, BasketAmount becomes 5.
        /// </summary>
        private void SetBasketAmount()
        {
            var newBasketAmount = SettingService.Read<double>(LocalConfigKeyConst.BasketAmount);
            var interestAmount = SettingService.Read<double>(LocalConfigKeyConst.InterestAmount);
            var amount = EntrustType == EntrustTypeConst.RightGet ? newBasketAmount : interestAmount;
            // The comparison is taken before the assignment, because afterwards the two values are
            // always equal.
            var isSameAmount = BasketAmount == amount;
            BasketAmount = amount;
            // When the selected amount equals the current one the setter sees no change, so the
            // amount-change handling is started explicitly here.
            if (isSameAmount)
            {
                CalculatePlanBalance();
            }
        }

        private void QryOrderProcessInfo(string tradeNo)
        {
            // The current-basket key is the new-trade entry and has no submitted batch whose progress could be
            // queried.
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                return;
            }
            // Any key other than the current-basket key is parsed as the batch number, so it must
            // be numeric or int.Parse throws.
            UpdateComponents1(int.Parse(TradeNoInfo.TradeNoKey));
        }

        private void OnShortKeyDown(KeyEventArgs e)
        {
            // Keys that ShortcutHelper marks as shielded are ignored entirely.
            if (ShortcutHandleHelper.ShouldShield(e))
            {
                return;
            }
            var shortcut = ShortcutService.FindShortcut(e);
            // Only shortcuts of type "1" are mapped here, and only their previous and next keys,
            // which move keyboard focus and mark the event handled.
            if (shortcut != null && shortcut.Type == "1")
            {
                switch (shortcut.Key)
                {
                    case TradeInputKeyConst.ShortKeyPrevious:
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Previous);
                        e.Handled = true;
                        break;
                    case TradeInputKeyConst.ShortKeyNext:
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Next);
                        e.Handled = true;
                        break;
                }
            }

            //自定义快捷键
            var shortcutKey = ShortcutHelper.GetShortcut(e);
            //自定义快捷键委托下单
            if (!e.Handled && shortcutKey == ShortCode.EntrustBasket)
            {
                MoveFocusHelper.MoveNextFocus(e);
                e.Handled = true;
            }
        }

        #endregion

        #region Loaded 事件处理

        /// <summary>
        /// 初始化下单参数设置
        /// </summary>
        private void BasketConfigInit()
        {
            // Resets the form to a buy with all entrust statuses shown and every component
            // checked.
            AutoWithdrawAndAddContent = "自动撤单补单";
            EntrustBsType = EntrustBsConst.Buy;
            OverPriceType = SettingService.Read<string>(LocalConfigKeyConst.OverPriceType);
            OverPriceValue = SettingService.Read<double>(LocalConfigKeyConst.OverPriceValue);
            EntrustType = SettingService.Read<string>(LocalConfigKeyConst.EntrustType);
            // EntrustType is read first because the amount depends on it, using the same RightGet
            // rule as SetBasketAmount.
            BasketAmount = EntrustType == EntrustTypeConst.RightGet ? SettingService.Read<double>(LocalConfigKeyConst.BasketAmount) : SettingService.Read<double>(LocalConfigKeyConst.InterestAmount);
            IsPosition = false;
            SelectedEntrustStatus = ComboBoxConst.Text_Entrust_All;
            IsComponentCheckedAll = true;
        }

        /// <summary>
        /// 根据菜单配置设置交易参数按钮是否可见
        /// </summary>
        private void InitParamSettingVisibility()
        {
            // The stock module must be present in Global.MenuConfig.Modules. The parameter button
            // is shown only when that module's items include the trade-parameters entry.
            var items = Global.MenuConfig.Modules.Find(m => m.Key == ModuleKeyConst.Stock).Items;
            ParamSettingVisibility = items.Exists(m => m.Key == ToolMenuIdConst.TradeParameters);
        }

        /// <summary>
        /// 篮子备份刷新
        /// </summary>
        /// <param name="key"></param>
        private void UpdateBasket(string key)
        {
            // Rebuilds the cached source components of the given basket and filters them. Only
            // when the key matches the selected basket does the result replace the displayed
            // dictionary and get subscribed; otherwise it is discarded.
            if (basketComponentInfoSourceCache.TryGetValue(key, out var temp))
            {
                var result = BasketComponentSort1(temp);
                var dict = FilterSearch(result.ComponentSortDictionary, result.HaltcomponentKeys, result.RisecomponentKeys, result.DowncomponentKeys);
                if (BasketInfo != null && BasketInfo.BasketKey == key)
                {
                    BasketComponentDictionary = dict;
                    //保存功能
                    if (basketTradeInfoDic.TryGetValue(-1, out var btradeInfo))
                    {
                        // Key -1 holds the working set and receives the unfiltered rebuilt
                        // dictionary, so saving keeps components that the search filter hides. A
                        // new entry is added under lockAddQueue.
                        btradeInfo.BasketComponentDictionary = result.ComponentSortDictionary;
                    }
                    else
                    {
                        btradeInfo = new BasketTradeInfo() { BasketComponentDictionary = result.ComponentSortDictionary };
                        lock (lockAddQueue)
                        {
                            basketTradeInfoDic.Add(-1, btradeInfo);
                        }
                    }
                    SubscribeSnapshot(result.ComponentSortDictionary);
                }
            }
            else
            {
                // A basket with no cached source leaves the view empty.
                BasketComponentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            }
        }

        /// <summary>
        /// 重排序篮子成分股
        /// </summary>
        /// <param name="componentsDict"></param>
        /// <returns></returns>
        private BasketComponentSortResult BasketComponentSort1(Dictionary<ComponentCodeKey, BasketComponentInfo> componentsDict)
        {
            var compDict = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            var tempRestrictQuotes = new List<QuoteCode>();
            var keys = componentsDict.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                // Each component is deep-copied, so the resets below never alter the cached source
                // dictionary.
                var basCI = DataHelper.DeepCopy(componentsDict[keys[i]]);//深拷贝
                if (!compDict.ContainsKey(keys[i]) && basCI != null)
                {
                    compDict.Add(keys[i], basCI);
                }

                var key = basCI.ComponentMarket;
                // A quote is requested only when ExchangeTypeToMarketCode returns a value
                // different from the component's ComponentMarket. The request uses the converted
                // market code.
                var exchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(basCI.ComponentMarket);
                if (exchangeType != key)
                {
                    var quotecode = new QuoteCode() { ProdCode = basCI.ComponentCode, MarketCode = exchangeType };
                    tempRestrictQuotes.Add(quotecode);
                }
            }

            var posDict = InitSecuUserPosition();
            Dictionary<ComponentCodeKey, PositionQryResponse> creditPosDict = null;
            Dictionary<ComponentCodeKey, BasketComponentInfo> compS = null;
            // When at least one component is checked, only the checked ones are rebuilt. When none
            // is checked, all are rebuilt. For example, 3 checked out of 10 yields at most 3
            // results.
            if (compDict.Values.Any(it => it.IsChecked))
            {
                compS = compDict.Values.Where(it => it.IsChecked).ToDictionary(it => it.GetKey(), it => it);
            }
            else
            {
                compS = compDict;
            }
            var snapshotDictionary = new Dictionary<ComponentCodeKey, QuoteSnapshot>();
            // The callback fills snapshotDictionary. Snapshots for market codes 45 and 46 are kept
            // only when IsTradeHK accepts them. Each product and market pair must appear once,
            // because Dictionary.Add throws on a duplicate.
            QuoteHelper.GetSnapshotList(tempRestrictQuotes, (list) =>
            {
                foreach (var snapshot in list)
                {
                    if ((!snapshot.MarketCode.Equals("45") && !snapshot.MarketCode.Equals("46")) || IsTradeHK(snapshot))
                    {
                        snapshotDictionary.Add(new ComponentCodeKey(snapshot.ProdCode, snapshot.MarketCode), snapshot); 
                    }
                }
            }, null);

            var newDict = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            var haltcomponentKeys = new List<ComponentCodeKey>();
            var risecomponentKeys = new List<ComponentCodeKey>();
            var downcomponentKeys = new List<ComponentCodeKey>();

            foreach (var kvp in compS)
            {
                // A component without a matching snapshot is left out of the result entirely.
                if (snapshotDictionary.TryGetValue(kvp.Key, out var snap))
                {
                    if ((kvp.Value.ComponentMarket == "45" || kvp.Value.ComponentMarket == "46") && !IsTradeHK(snap))
                    {
                        continue;
                    }

                    kvp.Value.Snapshot = snap;
                    kvp.Value.TradeStatus = snap.TradeStatus.ToString();
                    kvp.Value.ComponentEntrustNos = new List<BasketEntrustKey>();
                    kvp.Value.ComponentName = snap.Name;
                    // The weights take the stored EntrustAmount and AbsoluteWeight before
                    // EntrustAmount is reset to 0 below, so this order must be kept.
                    kvp.Value.AmountWeight = kvp.Value.EntrustAmount;
                    kvp.Value.BalanceWeight = kvp.Value.AbsoluteWeight;
                    //交易状态判断
                    kvp.Value.Status = MarketStatus(snap);
                    //分组
                    if (kvp.Value.Status == ComponentStatus.Halt)
                    {
                        haltcomponentKeys.Add(kvp.Key);
                    }
                    if (kvp.Value.Status == ComponentStatus.Rise)
                    {
                        risecomponentKeys.Add(kvp.Key);
                    }
                    if (kvp.Value.Status == ComponentStatus.Down)
                    {
                        downcomponentKeys.Add(kvp.Key);
                    }
                    //默认全选
                    kvp.Value.IsChecked = true;
                    kvp.Value.EntrustPriceType = EntrustPriceType;
                    kvp.Value.EntrustPrice = 0;
                    kvp.Value.ChangePct = 0;
                    kvp.Value.Complete = 0;
                    kvp.Value.IsComplete = false;
                    //委托相关置空
                    kvp.Value.EntrustAmount = 0;
                    kvp.Value.HoldAmount = 0;
                    kvp.Value.EnableAmount = 0;

                    // Components whose entrust type is not '0' use the credit user's node type
                    // when a credit user is present. All others use the securities user's node
                    // type.
                    NodeType nodeType = SecuUser.NodeType;
                    if (kvp.Value.BasketEntrustType.EntrustType != '0' && CreUser != null)
                    {
                        nodeType = CreUser.NodeType;
                    }
                    //计算价格步长
                    double priceInterval = TradeHelper.GetPriceStep(snap == null ? string.Empty : MarketExchangeTypeHelper.MarketCodeToStockType(snap.MarketCode), kvp.Value.ComponentMarket, nodeType);
                    if (snap != null && snap.MarketInfo != null)
                    {
                        kvp.Value.PricePrecision = snap.MarketInfo.PricePrecision;
                    }
                    else //手动换算【传入精确的步长价格】
                    {
                        kvp.Value.PricePrecision = Utility.GetPrecision(priceInterval);
                    }

                    kvp.Value.EntrustPriceInterval = priceInterval;
                    // Halted components keep a zero price, change, hold, enable and amount. Only
                    // tradable ones get a price and an amount.
                    if (kvp.Value.Status != ComponentStatus.Halt)
                    {
                        kvp.Value.ChangePct = snap == null ? 0 : (double)snap.ChangePct;
                        kvp.Value.EntrustPrice = ExceedPrice(kvp.Value);
                        //获取持仓和可买
                        var positionInfo = GetPositionInfo(kvp.Value, posDict, creditPosDict);

                        kvp.Value.HoldAmount = positionInfo.HoldAmount;
                        kvp.Value.EnableAmount = positionInfo.EnableAmount;
                        int amount;
                        // For RightGet, amount = floor(AmountWeight × BasketAmount), so a weight
                        // of 100 with a basket amount of 3 gives 300. Otherwise amount =
                        // floor(BasketAmount × AbsoluteWeight ÷ EntrustPrice), so 100000 × 0.05 ÷
                        // 10.2 = 490.19 gives 490. A non-positive price gives 0.
                        if (EntrustType == EntrustTypeConst.RightGet)
                        {
                            amount = (int)Math.Floor(Convert.ToDouble(kvp.Value.AmountWeight * BasketAmount));
                        }
                        else
                        {
                            if (DoubleHelper.DoubleGreaterThan(kvp.Value.EntrustPrice, 0))
                            {
                                amount = (int)(Math.Floor(Convert.ToDouble(BasketAmount * kvp.Value.AbsoluteWeight / kvp.Value.EntrustPrice)));
                            }
                            else
                            {
                                amount = 0;
                            }
                        }
                        //如果选择的是走取卖出，只能按持仓可买卖
                        if (EntrustTypeConst.InterestLeftSell.Contains(kvp.Value.BasketEntrustType.EntrustType.ToString())
                            && kvp.Value.BasketEntrustType.EntrustBS == '2')
                        {
                            // Sell entrusts of the InterestLeftSell types are capped at the
                            // enabled amount. For example, a computed 500 with 300 enabled becomes
                            // 300.
                            amount = amount > kvp.Value.EnableAmount ? kvp.Value.EnableAmount : amount;
                        }

                        // The raw share count is then adjusted by ConvertEntrustAmount for this
                        // component and node type.
                        kvp.Value.EntrustAmount = ConvertEntrustAmount(amount, kvp.Value, nodeType);
                    }
                    //依据选项判断
                    if (kvp.Value.BasketEntrustType.EntrustBS == '1' && IsPosition)
                    {
                        // For buys with IsPosition set, shares already held are subtracted. For
                        // example, a target of 1000 with 400 held gives 600, and 400 held against
                        // a target of 300 gives 0.
                        kvp.Value.EntrustAmount = kvp.Value.EntrustAmount <= kvp.Value.HoldAmount ? 0 : kvp.Value.EntrustAmount - kvp.Value.HoldAmount;
                    }
                    // If a key appears twice, the first occurrence is kept.
                    if (!newDict.ContainsKey(kvp.Key))
                    {
                        newDict.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            return new BasketComponentSortResult() { ComponentSortDictionary = newDict, HaltcomponentKeys = haltcomponentKeys, RisecomponentKeys = risecomponentKeys, DowncomponentKeys = downcomponentKeys };
        }

        /// <summary>
        /// 更新篮子相关设置
        /// </summary>
        /// <param name="tradeNo"></param>
        private void ReadBasketTradeInfo1(int tradeNo)
        {
            //防止多次调用
            isLoadBasketTradeInfo = true;
            if (basketTradeInfoDic.TryGetValue(tradeNo, out var btradeInfo))
            {
                var prcInfo = btradeInfo.BasketProcessInfo;
                //刷新进度按钮
                ButtonContentByIsProcessUnFinished(IsProcessUnFinished);
                // The batch counts as finished only when completed equals entrusted. A batch with
                // 0 of 0 also counts as finished.
                ProcessStatus = prcInfo.CompleteCount == prcInfo.EntrustCount ? BasketProcessStatus.Sucess : BasketProcessStatus.Intrade;
                EstimateBuyBalance = prcInfo.BuyBalance;
                EstimateSellBalance = prcInfo.SellBalance;
                
                var pramInfo = btradeInfo.BasketTradePramInfo;
                EntrustBsType = pramInfo.EntrustBsType;
                
                // The basket is matched by key and becomes null if the saved basket is no longer
                // in BasketInfos.
                BasketInfo = BasketInfos.FirstOrDefault(it => it.BasketKey == pramInfo.BasketKey);
                //下单参数
                EntrustPriceType = pramInfo.EntrustPriceType;
                OverPriceType = pramInfo.OverPriceType;
                OverPriceValue = pramInfo.OverPriceValue;
                EntrustType = pramInfo.EntrustType;
                // The saved amount is assigned after EntrustType, so the restored amount stays
                // paired with its entrust type.
                BasketAmount = pramInfo.EntrustAmount;
                IsPosition = pramInfo.IsPosition;
                
                //加载篮子数据
                LoadBasketTradeInfo1(btradeInfo.BasketComponentDictionary);
                //加载进度
                UpdateComponents1(tradeNo);
                // The guard flag is cleared only at the end of a found batch.
                IsProcessError = prcInfo.HasError;
                isLoadBasketTradeInfo = false;
            }
        }

        #endregion

        #region 提交单

        /// <summary>
        /// 篮子委托下单
        /// </summary>
        private void OnEntrustBasket()
        {
            // Counts the components that CanEntrust accepts and splits them by EntrustBS ('1'
            // counted as buy, '2' as sell). A component with any other EntrustBS counts only
            // toward the total.
            int checkedCount = 0;
            int buyCount = 0;
            int sellCount = 0;
            var keys = BasketComponentDictionary.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                var component = BasketComponentDictionary[keys[i]];
                if (CanEntrust(component))
                {
                    checkedCount++;
                    if (component.BasketEntrustType.EntrustBS == '1')
                    {
                        buyCount++;
                    }
                    else if (component.BasketEntrustType.EntrustBS == '2')
                    {
                        sellCount++;
                    }
                }
            }
            if (checkedCount == 0)
            {
                MessageBox.Error("请选择需要委托的成分股", "错误");
                return;
            }
            // This credit check looks at every checked component with an entrust type other than
            // '0', not only those CanEntrust accepts.
            if (BasketComponentDictionary.Values.Any(it => it.IsChecked && it.BasketEntrustType.EntrustType != '0') && CreUser == null)
            {
                MessageBox.Error("信用账户未登录,无法进行信用委托", "错误");
                return;
            }
            var message = new StringBuilder();
            // With 3 buys and 2 sells the prompt reads "买入3只,卖出2只,共5只成分股".
            message.AppendLine(string.Format("买入{0}只,卖出{1}只,共{2}只成分股", buyCount, sellCount, checkedCount));
            message.AppendLine("是否确认委托?");
            if (MessageBox.Confirm(message.ToString(), "确认") != MessageBoxResult.Yes)
            {
                return;
            }
            // The current trade key decides whether this creates a new batch (the current-basket key) or resends an
            // existing one.
            ProcessExcute(TradeNoInfo.TradeNoKey);
        }

        private void ProcessExcute(string orderType)
        {
            // For the current-basket key a new batch is created. For any other key the key is
            // parsed as an existing trade number and that batch is resent.
            int tradeNo = 0;//本次交易号
            bool isNew = true;
            if (orderType == SettingKeys.CurrentBasketTradeInit)
            {
                //新建
                isNew = true;
                BasketProcessInfo bpsinfo = new BasketProcessInfo();

                var tradeNokeyList = new List<int>();
                // Only positive keys are batches, and key -1 is the working set, so the new number
                // is the highest batch number plus one. Keys -1, 1, 2 and 5 give 6, and no batches
                // give 1.
                foreach (var key in basketTradeInfoDic.Keys.ToArray())
                {
                    if (key > 0)
                    {
                        tradeNokeyList.Add(key);
                    }
                }
                tradeNo = !tradeNokeyList.Any() ? 1 : tradeNokeyList.Max() + 1;
                // Entrust amounts are copied into CalculateEntrustAmount before the batch is
                // recorded.
                InitComponentEntrustParams();
                bpsinfo.IsChecked = false;
                bpsinfo.TradeNo = tradeNo;
                // BasketInfo must be set at this point, because its name and key are read without
                // a check.
                bpsinfo.BasketName = BasketInfo.BasketName;
                bpsinfo.BasketKey = BasketInfo.BasketKey;
                bpsinfo.EntrustBs = GetEntrustBs();
                bpsinfo.EntrustType = EntrustType;
                bpsinfo.EntrustAmount = BasketAmount;
                bpsinfo.CompleteCount = 0;
                //计算委托成分股数量
                var keys = BasketComponentDictionary.Keys.ToArray();
                // EntrustCount uses the same CanEntrust test as the confirmation count, so the
                // progress total matches the number the user confirmed.
                for (int i = 0; i < keys.Length; i++)
                {
                    if (CanEntrust(BasketComponentDictionary[keys[i]]))
                    {
                        bpsinfo.EntrustCount++;
                    }
                }
                bpsinfo.BuyBalance = 0;
                bpsinfo.SellBalance = 0;
                bpsinfo.BeginTime = DateTime.Now.ToString("HH:mm:ss");
                bpsinfo.EndTime = "待统计";
                bpsinfo.HasError = false;
                bpsinfo.ProcessErrorInfos = new List<string>();

                // The batch is shown in the process list and saved under its trade number before
                // InitOrder sends anything.
                this.BasketProcessInfos.Add(bpsinfo);
                //初始信息保存
                AddBasketTradeInfo(tradeNo, bpsinfo);
                Execute.OnUIThread(() => checkCanUseTime());
            }
            else
            {
                //已存在订单重新发中
                isNew = false;
                tradeNo = int.Parse(orderType);
                // For a resend the trade number must exist in basketTradeInfoDic, otherwise the
                // indexer throws. Its previous errors are cleared so only new failures are
                // reported.
                basketTradeInfoDic[tradeNo].BasketProcessInfo.HasError = false;
                basketTradeInfoDic[tradeNo].BasketProcessInfo.ProcessErrorInfos = new List<string>();
            }
            // The error flag is cleared and the entrusting flag is set before orders start.
            this.IsProcessError = false;
            isEntrusting = true;
            //创建订单进度
            int result = InitOrder(tradeNo, isNew);
            // The count returned by InitOrder is shown in the confirmation message.
            MessageBox.Info($"委托已开始,请在查询委托界面查看委托结果,共{result}", "提示");
        }

        /// <summary>
        /// 初始化成分股委托数量及信用委托参数
        /// </summary>
        private void InitComponentEntrustParams()
        {
            // The credit entrust way and op station are fetched once, at the first checked credit
            // component while creditOpStation is empty. Later calls reuse the cached values.
            foreach (var component in BasketComponentDictionary.Values)
            {
                if (component.IsChecked && component.BasketEntrustType.EntrustType != '0' && string.IsNullOrEmpty(creditOpStation))
                {
                    creditEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, CreUser);
                    creditOpStation = GetOpStation(CreUser);
                }
                // Every component, checked or not, gets its current EntrustAmount copied as the
                // calculated amount.
                component.CalculateEntrustAmount = component.EntrustAmount;
            }
        }
        #endregion


        #region 进度

        /// <summary>
        /// 在界面线程刷新进度
        /// </summary>
        private void RefreshProcessOnUIThread()
        {
            // Marshals the refresh to the UI thread, passing the current IsProcessUnFinished
            // value.
            Execute.OnUIThread(() => RefreshBasketProcessInfos(IsProcessUnFinished));
        }

        /// <summary>
        /// 匹配未完成交易的委托，刷新成分股状态和错误信息
        /// </summary>
        private void MatchUnfinishedEntrusts()
        {
            // The map from entrust key to trade number is rebuilt on each call, so entrusts of
            // batches finished since the last call drop out.
            basketbatchEntrustinfoDic = new ConcurrentDictionary<BasketEntrustKey, int>();
            foreach (var tradeNo in basketTradeInfoDic.Keys.ToArray())
            {
                // Only positive trade numbers are checked, which skips the -1 working entry. A
                // batch is unfinished while CompleteCount differs from EntrustCount.
                if (tradeNo > 0 && basketTradeInfoDic.TryGetValue(tradeNo, out var tempinfo)
                    && tempinfo.BasketProcessInfo.CompleteCount != tempinfo.BasketProcessInfo.EntrustCount)
                {
                    foreach (var key in tempinfo.EntrustNoDictionary.Keys.ToArray())
                    {
                        var info = tempinfo.EntrustNoDictionary[key];
                        // When two batches hold the same entrust key, the first batch visited
                        // keeps it.
                        if (!basketbatchEntrustinfoDic.ContainsKey(key))
                        {
                            basketbatchEntrustinfoDic.TryAdd(key, tradeNo);
                        }
                        // Entrusts of type '0' are looked up in the securities user's records.
                        // Market codes 45 and 46 use HKEntrustDictionary and all others use
                        // EntrustDictionary. Entrusts not found in the records are skipped.
                        if (info.EntrustType == '0')
                        {
                            if (info.ExchangeType == "45" || info.ExchangeType == "46")
                            {
                                if (SecuUser.TradeData.HKEntrustDictionary.TryGetValue(info.EntrustNo, out var result))
                                {
                                    MatchEntrustAndRefreshComponentState(tradeNo, result);
                                    MatchError(tradeNo, result);
                                }
                            }
                            else
                            {
                                if (SecuUser.TradeData.EntrustDictionary.TryGetValue(info.EntrustNo, out var result))
                                {
                                    MatchEntrustAndRefreshComponentState(tradeNo, result);
                                    MatchError(tradeNo, result);
                                }
                            }
                        }
                        else
                        {
                            // Other entrust types are found only through a logged-in credit user.
                            // They are converted with ConvertAdd before matching, so the same
                            // matching methods handle both account kinds.
                            if (CreUser != null && CreUser.TradeData.EntrustDictionary.TryGetValue(info.EntrustNo, out var result))
                            {
                                var convertedEntrust = ConvertAdd(result);
                                MatchEntrustAndRefreshComponentState(tradeNo, convertedEntrust);
                                MatchError(tradeNo, convertedEntrust);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
