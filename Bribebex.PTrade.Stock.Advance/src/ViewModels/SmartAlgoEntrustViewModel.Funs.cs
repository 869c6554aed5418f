/*
 * Builds and refreshes the rows of the basket algo grid and their quote data. Position and basket
 * rows get quote snapshots that are fetched through callbacks, cached in quoteSnapshotDict and
 * subscribed at the same time, so HandleSnapshot later receives live quotes for them. All rows are
 * kept in centerBasketInfos, tagged by scene and, for ordinary algo, by basket.
 * BasketComponentInfos is rebuilt from that store as a new collection holding the same row
 * objects. Most steps that change quantities, sides or selection end in
 * RefreshEstimateBuyAndSellBalance, which recomputes the buy and sell totals under holdLocker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class SmartAlgoEntrustViewModel
    {
        /// <summary>
        /// 刷新算法主页面显示的基础信息列表
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshCenterBasketInfo()
        {
            // With no basket chosen the grid is empty.
            if (BasketInfo == null || string.IsNullOrEmpty(BasketInfo.BasketKey))
            {
                // A new collection is assigned instead of clearing the old one, so any code still
                // holding the previous collection keeps its rows.
                BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>();
            }
            else
            {
                // Only ordinary algo rows whose BasketID equals the selected BasketKey are kept,
                // so rows of other baskets and of other scenes stay hidden.
                var temp = centerBasketInfos.Where(p => p.BasketID == BasketInfo.BasketKey && p.TradeSceneMode == TradeScene.OrdinaryAlgo).ToList();
                // New rows follow the select-all box.
                temp.ForEach(p => p.IsChecked = IsSelectedAll);
                BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>(temp);
                // The grid collection shares its row objects with centerBasketInfos, so later
                // edits to grid rows also change the stored rows.
                RefreshCenterInfos();
            }
        }

        /// <summary>
        /// 刷新持仓相关信息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshUserPositionInfoList()
        {
            // Only positions whose stock type is in THOST_FTDC_StockType_Zero are kept.
            userPositionlist = SecuUser.TradeData.GetPositionInfos(s => THOST_FTDC_StockType_Zero.Contains(s.StockType)).ToList();
            // Each kept position yields one quote code, with its exchange type converted to the
            // market code that the quote service expects.
            var quoteCodes = new List<QuoteCode>();
            userPositionlist.ForEach(e => quoteCodes.Add(new QuoteCode()
            {
                ProdCode = e.StockCode,
                MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(e.ExchangeType)
            }));
            // Snapshots arrive in a callback; rows built later read quoteSnapshotDict by key and
            // throw if a snapshot has not arrived.
            QuoteHelper.GetSnapshotList(quoteCodes, (snapshotList) =>
            {
                foreach (QuoteSnapshot quoteSnapshot in snapshotList)
                {
                    // The market code is converted back to an exchange type so the key matches
                    // keys built from positions and basket rows.
                    SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(quoteSnapshot.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteSnapshot.MarketCode));
                    // A code that is already cached is skipped, so it is not subscribed twice and
                    // its cached snapshot is not replaced here.
                    if (!quoteSnapshotDict.ContainsKey(codeKey))
                    {
                        quoteSnapshotDict.Add(codeKey, quoteSnapshot);
                        QuoteClient.Subscribe(quoteSnapshot.MarketCode, quoteSnapshot.ProdCode, this);
                    }
                }
            });
        }

        /// <summary>
        /// 根据交易场景初始化右侧数据
        /// </summary>
        /// <param name="a"></param>
        private void InitCenterInfosByTradeScene(TradeScene a)
        {
            // The grid holds the same row objects as the store, and every row takes the current
            // select-all state.
            var tempCenterbasketInfo = centerBasketInfos.Where(p => p.TradeSceneMode == a).ToList();
            tempCenterbasketInfo.ForEach(p => p.IsChecked = IsSelectedAll);
            BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>(tempCenterbasketInfo);
        }

        /// <summary>
        /// 持仓证券对象转换为SmartAlgoBasketComponentInfo对象
        /// </summary>
        /// <param name="positionQryResponseList"></param>
        /// <param name="tradeScene"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<SmartAlgoBasketComponentInfo> ConvertPositionQryResponseToBasketComponentInfo(List<PositionQryResponse> positionQryResponseList, TradeScene tradeScene)
        {
            // Each position becomes one row for the given scene. Rows start unchecked by this
            // method and take their check state when the scene fills the grid.
            List<SmartAlgoBasketComponentInfo> resultList = new List<SmartAlgoBasketComponentInfo>();
            foreach (var item in positionQryResponseList)
            {
                SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(item.StockCode, item.ExchangeType);
                // The side starts as the buy entry ('1') from EntrustBSInfos. Snapshot and status
                // come from the cache filled by RefreshUserPositionInfoList.
                var component = new SmartAlgoBasketComponentInfo
                {
                    ComponentCode = item.StockCode,
                    ComponentName = item.StockName,
                    ComponentMarket = item.ExchangeType,
                    CurrentAmount = item.CurrentAmount,
                    BasketEntrustBsInfo = EntrustBSInfos.FirstOrDefault(j => j.EntrustBS == '1'),
                    Status = GetStatus(quoteSnapshotDict[codeKey]),
                    Snapshot = quoteSnapshotDict[codeKey],
                    TradeSceneMode = tradeScene
                };
                // Hooking ComponentCheckChanged makes each check toggle re-estimate, and in the
                // Balance scene also resize.
                component.ComponentCheckChanged += new Action(basketComponentInfo_ItemCheckedChanged);
                resultList.Add(component);
            }
            return resultList;
        }

        /// <summary>
        /// Loads saved baskets, attaches positions and sides to their rows, fetches quotes for
        /// uncached codes, and stores rows only after their snapshots arrive.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetBasketInfo()
        {
            // Same per fund account key that BasketSettingCommand saves under.
            var data = DataHelper.LoadUserToolJsonData<Dictionary<AlgoBasketInfo, ObservableCollection<SmartAlgoBasketComponentInfo>>>(string.Format("{0}_算法交易_组合", SecuUser.FundAccount), false);
            if (data != null)
            {
                Dictionary<AlgoBasketInfo, ObservableCollection<SmartAlgoBasketComponentInfo>> basketDictionary = new Dictionary<AlgoBasketInfo, ObservableCollection<SmartAlgoBasketComponentInfo>>(data);
                List<SmartAlgoBasketComponentInfo> allComponentInfoList = new List<SmartAlgoBasketComponentInfo>();
                List<QuoteCode> notSubscribeQuoteCodeList = new List<QuoteCode>();
                var keys = basketDictionary.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    var exportBasketname = keys[i].BasketKey;
                    foreach (var item in basketDictionary[keys[i]])
                    {
                        SmartAlgoComponentCodeKey componentCodeKey = new SmartAlgoComponentCodeKey(item.ComponentCode, item.ComponentMarket);
                        if (!quoteSnapshotDict.ContainsKey(componentCodeKey))
                        {
                            QuoteCode code = new QuoteCode()
                            {
                                ProdCode = item.ComponentCode,
                                MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ComponentMarket)
                            };
                            notSubscribeQuoteCodeList.Add(code);
                        }
                        // The held quantity is copied only when a position matches on both code
                        // and exchange type. Otherwise the saved quantity stays.
                        var temp = userPositionlist.FirstOrDefault(a => a.StockCode.Equals(item.ComponentCode) && a.ExchangeType.Equals(item.ComponentMarket));
                        if (temp != null)
                        { item.CurrentAmount = temp.CurrentAmount; }
                        // The side is re-pointed to the shared EntrustBSInfos instance. A row
                        // saved without a side ends up with null.
                        item.BasketEntrustBsInfo = EntrustBSInfos.FirstOrDefault(a => a.EntrustBS == item.BasketEntrustBsInfo?.EntrustBS);
                        item.TradeSceneMode = TradeScene.OrdinaryAlgo;
                        item.BasketID = exportBasketname;
                        item.ComponentCheckChanged += new Action(basketComponentInfo_ItemCheckedChanged);
                        allComponentInfoList.Add(item);
                    }
                }
                // Only codes that are not yet cached are requested. Rows whose code still has no
                // snapshot in the callback are skipped and never stored.
                QuoteHelper.GetSnapshotList(notSubscribeQuoteCodeList, (snapshotList) =>
                {
                    foreach (QuoteSnapshot quoteSnapshot in snapshotList)
                    {
                        SmartAlgoComponentCodeKey componentCodeKey = new SmartAlgoComponentCodeKey(quoteSnapshot.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteSnapshot.MarketCode));
                        if (!quoteSnapshotDict.ContainsKey(componentCodeKey))
                        {
                            QuoteClient.Subscribe(quoteSnapshot.MarketCode, quoteSnapshot.ProdCode, this);
                            quoteSnapshotDict.Add(componentCodeKey, quoteSnapshot);
                        }
                    }
                    foreach (var item in allComponentInfoList)
                    {
                        SmartAlgoComponentCodeKey componentCodeKey = new SmartAlgoComponentCodeKey(item.ComponentCode, item.ComponentMarket);
                        QuoteSnapshot snapshot;
                        if (!quoteSnapshotDict.TryGetValue(componentCodeKey, out snapshot)) { continue; }
                        item.Snapshot = snapshot;
                        item.Status = GetStatus(item.Snapshot);
                        if (IsIndex(item.Snapshot))
                        {
                            // Only rows whose snapshot market passes IsIndex go into
                            // centerBasketInfos.
                            centerBasketInfos.Add(item);
                        }
                    }
                });
                // The basket list is rebuilt from fresh copies of the saved keys, and the first
                // basket becomes the selection.
                BasketInfos = QUABERIX.Core.Ex.GoObservableCollection<AlgoBasketInfo>(basketDictionary.Keys.Select(e => new AlgoBasketInfo()
                {
                    BasketKey = e.BasketKey,
                    BasketName = e.BasketName
                }));
                BasketInfo = BasketInfos.FirstOrDefault();    //查询的时候使用BasketID和DisplayMemberPath组合的数据与BasketInfo比较
                // Runs before the snapshot callback adds rows, so the grid may be empty until
                // refreshed again.
                RefreshCenterBasketInfo(); //保存后刷新
            }
        }

        /// <summary>
        /// 报价回报判断股票状态
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetStatus(QuoteSnapshot a)
        {
            // The checks run in a fixed order: suspended, then limit up, then limit down. A
            // suspended stock at its limit price is therefore reported as "停牌".
            string status = string.Empty;
            // A missing quote counts as suspended.
            if (a == null)
            {
                status = "停牌";
            }
            else if (QuoteHelper.IsStopt(a))
            {
                status = "停牌";
            }
            else if (QuoteHelper.IsLimitUp(a))
            {
                status = "涨停";
            }
            else if (QuoteHelper.IsLimitDown(a))
            {
                status = "跌停";
            }
            else
            {
                status = "正常";
            }
            return status;
        }

        /// <summary>
        /// 实时报价类
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HandleSnapshot(QuoteSnapshot snapshot)
        {
            // A probe row carries the quote's code, its market converted to an exchange type, and
            // the current scene. It is compared with grid rows through Equals.
            var a = new SmartAlgoBasketComponentInfo
            {
                ComponentCode = snapshot.ProdCode,
                ComponentMarket = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode),
                TradeSceneMode = TradeScene
            };
            // Only rows currently in the grid are visited. Rows of other scenes keep their older
            // snapshot until they are shown again.
            foreach (var item in BasketComponentInfos)
            {
                if (item.Equals(a))
                {
                    // Rows marked suspended are updated from quotes once trading resumes.
                    if (item.Status == "停牌" && item.Snapshot != null && QuoteHelper.IsStopt(snapshot))
                        continue;
                    // The new snapshot feeds later sizing and estimates. Totals are not recomputed
                    // here; they wait for the next estimate refresh.
                    item.Snapshot = snapshot;
                    item.Status = GetStatus(snapshot);
                }
            }
        }

        /// <summary>
        /// 刷新最终预估的买额和卖额
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshEstimateBuyAndSellBalance()
        {
            // The same lock guards calls from UI commands and from the timer's tick thread.
            lock (holdLocker)
            {
                // Side '1' is buy and '2' is sell; a row with a null side throws here.
                var buyInfos = BasketComponentInfos.Where(p => p.IsChecked).Where(i => i.BasketEntrustBsInfo.EntrustBS == '1');
                // Estimate = quantity × price rounded to 2 decimals, summed over checked rows.
                EstimateBuyBalance = buyInfos.Sum(i => i.EntrustAmount * ConvertSnapshotLastPriceTodouble(i));
                // Sells are summed the same way as buys, over checked rows whose side is '2'.
                var sellInfos = BasketComponentInfos.Where(p => p.IsChecked).Where(i => i.BasketEntrustBsInfo.EntrustBS == '2');
                EstimateSellBalance = sellInfos.Sum(i => i.EntrustAmount * ConvertSnapshotLastPriceTodouble(i));
            }
        }
    }
}
