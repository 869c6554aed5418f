/*
 * Commands and private helpers for an algorithmic order-entry view model. They rebuild the
 * editable stock list when a basket is chosen, set order amounts in bulk, add and delete stocks,
 * load a provider's strategies, and reload the basket list after the basket dialog closes. The
 * members share StockInfos, BasketDictionary, _stocklist, IsDayTradeStrategy and IsAdd. Basket()
 * rebuilds BasketDictionary, and BasketSelectionChanged later reads it to fill StockInfos.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    #region 算法委托界面ViewModel
    /// <summary>
    /// 算法委托界面ViewModel
    /// </summary>
    public partial class AlgoEntrustViewModel : Bribebex.PTrade.Core.Plugin
    {
        #region 命令
        /// <summary>
        /// basket选择改变命令
        /// </summary>
        public ICommand BasketSelectionChanged
        {
            // Each read of the property builds a new DelegateCommand. The lambda reads the view
            // model's state when it runs, not when it is created.
            get
            {
                return new DelegateCommand(() =>
                {

                    // StockInfosIsIdle is false while the list is rebuilt and is set back to true
                    // on both return paths.
                    StockInfosIsIdle = false;
                    if (BasketInfo == null)
                    {
                        // With no basket chosen, day-trade strategies show a new copy of
                        // _stocklist with grade and last prices filled in. Other strategies empty
                        // the existing collection in place rather than replacing it.
                        if (IsDayTradeStrategy)
                        {
                            StockInfos = new ObservableCollection<AlgoStockInfo>(_stocklist);
                            UpdateStockGrade(StockInfos);
                            UpdateLastPrices(StockInfos);
                        }
                        else
                        {
                            StockInfos.Clear();
                        }
                        BindStockInfosCustomEvents(StockInfos);
                        StockInfosIsIdle = true;
                        return;
                    }
                    List<AlgoStockInfo> basketStockInfo;
                    // If the basket key is missing from BasketDictionary, StockInfos keeps its
                    // current contents, but events are still rebound below.
                    if (BasketDictionary.TryGetValue(BasketInfo.BasketKey, out basketStockInfo))
                    {
                        if (IsDayTradeStrategy)
                        {
                            // The merge runs unless an existing entry is being edited (IsAdd
                            // false) and the self-selected basket is chosen. In that case the
                            // basket's own list is shown unchanged.
                            if (!(!IsAdd && BasketInfo.BasketKey == Languages.T(34078)))
                            {
                                // The key is code plus exchange, so ToDictionary throws if
                                // _stocklist holds the same pair twice.
                                var customStockDic = _stocklist
                                .ToDictionary(w => Tuple.Create(w.StockCode, w.ExchangeType), w => w);

                                Dictionary<string, AlgoStockInfo> diffStockInfoCollection = new Dictionary<string, AlgoStockInfo>();

                                // Basket stocks that are also in _stocklist are cloned, checked
                                // and given the basket's amount. Basket stocks absent from
                                // _stocklist are dropped. The result is keyed by StockCode alone,
                                // so Add throws on a repeated code.
                                foreach (var stockInfo in basketStockInfo)
                                {
                                    AlgoStockInfo originalStock;
                                    if (customStockDic.TryGetValue(Tuple.Create<string, string>(stockInfo.StockCode, stockInfo.ExchangeType), out originalStock))
                                    {
                                        var clonedStockInfo = originalStock.Clone(originalStock);
                                        clonedStockInfo.IsChecked = true;
                                        clonedStockInfo.EntrustAmount = stockInfo.EntrustAmount;
                                        diffStockInfoCollection.Add(clonedStockInfo.StockCode, clonedStockInfo);
                                    }
                                }

                                // The remaining _stocklist stocks are added as unchanged clones.
                                // Example: _stocklist A, B, C and basket B(500), D give B
                                // (checked, 500), A and C; D is left out.
                                foreach (var stockInfo in this._stocklist)
                                {
                                    if (!diffStockInfoCollection.ContainsKey(stockInfo.StockCode))
                                    {
                                        var clonedStockInfo = stockInfo.Clone(stockInfo);
                                        diffStockInfoCollection.Add(clonedStockInfo.StockCode, clonedStockInfo);
                                    }
                                }
                                StockInfos = new ObservableCollection<AlgoStockInfo>(diffStockInfoCollection.Values);

                                UpdateStockGrade(StockInfos);
                            }
                            else
                            {
                                StockInfos = new ObservableCollection<AlgoStockInfo>(basketStockInfo);
                            }
                            // Both day-trade paths refresh last prices, but only the merged list
                            // gets grades recomputed.
                            UpdateLastPrices(StockInfos);
                        }
                        else
                        {
                            StockInfos = new ObservableCollection<AlgoStockInfo>(basketStockInfo);
                        }
                    }
                    BindStockInfosCustomEvents(StockInfos);
                    StockInfosIsIdle = true;
                });
            }
        }

        /// <summary>
        /// 设置授权金额从投资经理建议值中选择
        /// </summary>
        public ICommand SetAuthorBalnceCommand
        {
            get
            {
                // role is parsed as a double multiplier. For example, "0.5" with AuthorMarketValue
                // 200000 writes "100000". Nothing happens if no parameter has the name
                // Languages.T(33606).
                return new DelegateCommand<string>(role =>
                {
                    var runtimeParam = StrategyParameters.FirstOrDefault(w => w.ParamName == Languages.T(33606));
                    if (runtimeParam != null)
                    {
                        var percent = Double.Parse(role);
                        runtimeParam.Value = (AuthorMarketValue * percent).ToString();
                    }
                });
            }
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 选择策略算法提供商改变
        /// </summary>
        private void OnSelectedStrategyProviderChanged()
        {
            // A null provider leaves strategies and the selection untouched.
            if (SelectedStrategyProvider != null)
            {
                IsIdle = false;
                LoadStrategyInfos(SelectedStrategyProvider);
                IsIdle = true;

                if (StrategyInfos.Count > 0)
                {
                    // A new entry selects the first strategy. When editing, it selects the one
                    // matching selectschemeresponse.StrategyId, or null if none matches. An empty
                    // list leaves SelectedStrategyInfo as it was.
                    if (IsAdd)
                    {
                        SelectedStrategyInfo = StrategyInfos[0];
                    }
                    else
                    {
                        SelectedStrategyInfo = StrategyInfos.FirstOrDefault(w => w.StrategyId == selectschemeresponse.StrategyId);
                    }
                }
            }
        }

        /// <summary>
        /// 新增股票
        /// </summary>
        private void NewStock()
        {
            #region 验证
            if (QuoteCode == null)
            {
                return;
            }
            // Duplicates are detected by code only, regardless of exchange.
            if (StockInfos.Any(w => w.StockCode == QuoteCode.ProdCode))
            {
                MessageBox.Warn(Languages.T(33934), Languages.T(33972));
                return;
            }

            var stockName = MarketExchangeTypeHelper.GetStockName(QuoteCode);
            var exChange = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            AlgoStockInfo stockInfo = new AlgoStockInfo()
            {
                ExchangeType = exChange,
                StockName = stockName,
                StockCode = QuoteCode.ProdCode,
                EntrustBS = EntrustBS,
                EntrustAmount = 0,
                IsChecked = true
            };

            // The stock's position on its exchange gives its enable amount.
            var position = SecuUser.TradeData.GetPositionInfos(w => w.ExchangeType == stockInfo.ExchangeType && w.StockCode == stockInfo.StockCode);
            // If positions match, the first one supplies EnableAmount; otherwise the default is
            // kept.
            if (position.Count > 0)
            {
                stockInfo.EnableAmount = position[0].EnableAmount;
            }
            // Prices are fetched before the new-share check, so a rejected stock is still looked
            // up.
            UpdateLastPrices(new List<AlgoStockInfo> { stockInfo });//外部股票修复日内信息
            // A rejected new share is dropped silently, without a message.
            if (IsNewShareForbidden && IsDayTradeStrategy && stockInfo.StockName.Contains(Languages.T(34070)))
            {
                return;
            }
            StockInfos.Add(stockInfo);
            #endregion
        }

        /// <summary>
        /// 删除所选股票
        /// </summary>
        private void StockDelete()
        {
            // An empty list skips the confirmation prompt entirely.
            if (StockInfos.Count != 0)
            {
                var result = MessageBox.Confirm(Languages.T(33980), Languages.T(31310));
                if (result == MessageBoxResult.Yes)
                {
                    // ToList takes a snapshot, so removing items does not change the sequence
                    // being enumerated.
                    var delete = StockInfos.Where(w => w.IsChecked).ToList();
                    if (delete.Count() == 0)
                    {
                        MessageBox.Warn(Languages.T(34008), Languages.T(33972));
                    }
                    else
                    {
                        foreach (var item in delete)
                        {
                            StockInfos.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel()
        {
            DialogResult = false;
        }

        /// <summary>
        /// 批量设置委托数量
        /// </summary>
        private void BatchSetEntrustAmount()
        {
            var selectInfos = StockInfos.Where(w => w.IsChecked).ToList();
            if (selectInfos.Count == 0)
            {
                MessageBox.Info(Languages.T(31228), Languages.T(31256));
                return;
            }
            if (MessageBox.Confirm(Languages.T(31264), Languages.T(31310)) == MessageBoxResult.Yes)
            {
                foreach (var item in selectInfos)
                {
                    // Day-trade strategies use either the fixed amount (IsCustomAmount) or a
                    // percentage of SchemeEnableAmount. Other strategies treat AmountType 0 as a
                    // fixed amount; any other value makes BatchEntrustAmount a percentage of
                    // EnableAmount.
                    if (IsDayTradeStrategy)
                    {
                        if (IsCustomAmount)
                        {
                            item.EntrustAmount = Math.Max(BatchEntrustAmount / 100 * 100, 0);
                        }
                        else
                        {
                            // Percent results are floored to whole lots of 100. Example: 30% of
                            // 1250 is 375, and 375 / 100 * 100 gives 300. Math.Max keeps the
                            // result at or above 0.
                            item.EntrustAmount = Math.Max((int)(BatchEntrustPercent / 100d * item.SchemeEnableAmount) / 100 * 100, 0);
                        }
                    }
                    else if (AmountType == 0)
                    {
                        item.EntrustAmount = Math.Max(BatchEntrustAmount / 100 * 100, 0);
                    }
                    else
                    {
                        item.EntrustAmount = Math.Max((int)(BatchEntrustAmount / 100.0 * item.EnableAmount) / 100 * 100, 0);
                    }
                }
            }
        }

        /// <summary>
        /// 组合篮子
        /// </summary>
        private void Basket()
        {
            // The basket dialog is modal, and the baskets are rebuilt only when it closes with
            // DialogResult true.
            AlgoBasketSettingViewModel algoBasketSettingViewModel = new AlgoBasketSettingViewModel();
            algoBasketSettingViewModel.UpdateGroup(GroupId);
            WindowManager.ShowDialog(algoBasketSettingViewModel, null, true, false);

            if (algoBasketSettingViewModel.DialogResult == true)
            {
                ObservableCollection<AlgoBasketInfo> basketInfoDatas = new ObservableCollection<AlgoBasketInfo>();

                // When editing, the self-selected stocks are placed first as their own basket,
                // built from _selfSelectedStockDic.
                BasketDictionary.Clear();
                if (!IsAdd)
                {
                    BasketDictionary.Add(Languages.T(34078), _selfSelectedStockDic.Values.ToList());

                    AlgoBasketInfo selfSelectedbasketInfo = new AlgoBasketInfo
                    {
                        BasketKey = Languages.T(34078),
                        BasketName = Languages.T(34078),
                    };

                    basketInfoDatas.Add(selfSelectedbasketInfo);
                }

                //添加组合篮子
                foreach (KeyValuePair<AlgoBasketInfo, List<AlgoStockInfo>> item in algoBasketSettingViewModel.BasketDictionary)
                {
                    // Each basket's stocks become new AlgoStockInfo objects. EnableAmount comes
                    // from stockpositions, or 0 when there is no position, and the side comes from
                    // BasketEntrustBsInfo.
                    string key = item.Key.BasketKey;
                    basketInfoDatas.Add(item.Key);
                    var stocks = new List<AlgoStockInfo>();
                    // This dictionary is rebuilt for each basket. Duplicate StockCode values in
                    // stockpositions would make ToDictionary throw.
                    var dictionaryPositionQryResponse = this.stockpositions.ToDictionary(w => w.StockCode, w => w);
                    foreach (var stockInfo in item.Value)
                    {
                        var stockInfoEnableAmount = 0;
                        if (dictionaryPositionQryResponse.TryGetValue(stockInfo.StockCode, out PositionQryResponse positionQryResponse))
                        {
                            stockInfoEnableAmount = positionQryResponse.EnableAmount;
                        }
                        AlgoStockInfo tStock = new AlgoStockInfo
                        {
                            StockCode = stockInfo.StockCode,
                            StockName = stockInfo.StockName,
                            ExchangeType = stockInfo.ExchangeType,
                            EntrustBS = stockInfo.BasketEntrustBsInfo.EntrustBS,
                            EntrustAmount = stockInfo.EntrustAmount,
                            EnableAmount = stockInfoEnableAmount
                        };

                        stocks.Add(tStock);
                    }

                    BindStockInfosCustomEvents(stocks);
                    // If a key repeats, the first basket's stocks win, yet both entries still go
                    // into basketInfoDatas.
                    if (!BasketDictionary.ContainsKey(key))
                    {
                        BasketDictionary.Add(key, stocks);
                    }

                }
                string path = "";
                // Only group ids 201 and 202 get a save path, formatted with the fund account.
                if (this.GroupId == 201)
                {
                    path = string.Format(Languages.T(33094), SecuUser.FundAccount);
                }
                else if (this.GroupId == 202)
                {
                    path = string.Format(Languages.T(33178), SecuUser.FundAccount);
                }

                // The dialog's own dictionary is saved, not the rebuilt copies held in
                // BasketDictionary.
                Bribebex.PTrade.Core.DataHelper.SaveUserToolJsonData(path, algoBasketSettingViewModel.BasketDictionary, TypeNameHandling.None, 0);
                BasketInfos = QUABERIX.Core.Ex.GoObservableCollection(basketInfoDatas.Select(w => w));

                // Selects the first basket, which when editing is the self-selected one.
                BasketInfo = BasketInfos.FirstOrDefault();

            }
        }

        /// <summary>
        /// 初始化算法配置信息
        /// </summary>
        private void InitAlgoConfig()
        {
            // Reads the algorithm switch from system config, falling back to false if the value
            // cannot be cast.
            _isAlgoSwitchOn = ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem(Languages.T(31322)).Value, false);
            foreach (var item in Service.AlgoConfigInfo.DayTradeStrategyDic)
            {
                // Day-trade strategies whose trimmed AlogType equals Languages.T(31420) are
                // recorded as pilot strategy ids. Empty types are skipped.
                if (!string.IsNullOrEmpty(item.Value.AlogType) && item.Value.AlogType.Trim().Equals(Languages.T(31420)))
                {
                    _pilotStrategyIds.Add(item.Key);
                }
            }
            TipInfo = string.Format(Languages.T(31434), Service.AlgoConfigInfo.AdviceStockEntrustAmount);
            SuggestAuthBalanceDescription = string.Format(Languages.T(34090), Service.AlgoConfigInfo.AuthBalancePercent.ToString(Languages.T(34192)));
        }

        /// <summary>
        /// 加载策略算法提供商的策略
        /// </summary>
        private void LoadStrategyInfos(AlgoStrategyProvider strategyProvider)
        {
            // If the provider id has no entry, StrategyInfos stays as the cleared collection.
            // Otherwise it is replaced with a new collection holding a copy of that provider's
            // list.
            StrategyInfos.Clear();

            if (_cbcAlgoStrategyInfoList.ContainsKey(strategyProvider.StrategyProviderId))
                StrategyInfos = new ObservableCollection<AlgoStrategyInfo>(_cbcAlgoStrategyInfoList[strategyProvider.StrategyProviderId]);
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAllStockInfos()
        {
            foreach (var item in StockInfos)
            {
                // Every stock's check state is set to match the select-all flag.
                item.IsChecked = IsSelectedAll;
            }
        }

        /// <summary>
        /// 后台刷新
        /// </summary>
        private void RunBackgroundRefresh()
        {
            // LoadStockInfos runs on the thread pool. The returned task is not awaited, so this
            // method returns before loading finishes.
            Task.Run(new Func<Task>(LoadStockInfos));
        }
        #endregion
    }
    #endregion
}
