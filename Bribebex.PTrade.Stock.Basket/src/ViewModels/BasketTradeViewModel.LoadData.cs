/*
 * Loads the basket-trading view model's startup data. It reads the entrust-way menu and op station
 * for the securities user, and for the credit user when one is set, then queries positions and
 * entrusts for each. It then loads saved baskets from a per-fund-account JSON file into
 * basketComponentInfoSourceCache and BasketInfos. LoadTradeInfo restores the current trading day's
 * saved basket trades into basketTradeInfoDic, recomputes component completion and matches
 * unfinished entrusts on a worker thread. It then fills quotes and publishes trade numbers and
 * process rows on the UI thread, with LoadContent showing progress throughout.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// Being async void, Init cannot be awaited by callers; it returns to them at the first
        /// await, before positions, entrusts and baskets are loaded.
        /// </summary>
        public async void Init()
        {
            // Within this code, IsLoaded goes back to true only in LoadBasketInfo's branch for no
            // saved baskets.
            IsLoaded = false;
            LoadContent = "开始-初始化数据";
            MenuEntrustWayInfo = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser);
            this.OpStationType = this.GetOpStation(this.SecuUser);
            // The credit user is optional; when present it gets the same menu and station lookup
            // as the securities user.
            if (CreUser != null)
            {
                this.MenuEntrustWayInfo_CreUser = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.CreUser);
                this.OpStationType_CreUser = this.GetOpStation(this.CreUser);
            }
            this.ProcessStatus = "-";
            this.EntrustPriceType = SettingService.Read<string>("露出买卖盘报价类型");
            //绑定交易数据
            this.BindTradeData();
            //绑定篮子数据
            this.BindBasketData();
            // The three steps run strictly in sequence: positions, then entrusts, then baskets.
            LoadContent = "开始-查询持仓";
            await this.QueryPositionInfo();
            LoadContent = "开始-查询委托";
            await QueryEntrustInfo();
            LoadContent = "开始-加载篮子";
            await LoadBasketInfo();
        }
        private async System.Threading.Tasks.Task QueryPositionInfo()
        {
            // The securities user is always queried first; the credit user follows only when set.
            await SecuUser.TradeData.QueryPositionInfo();
            if (CreUser != null)
            {
                await CreUser.TradeData.QueryPositionInfo();
            }
        }
        private async System.Threading.Tasks.Task QueryEntrustInfo()
        {
            await SecuUser.TradeData.QueryEntrustInfo();
            if (CreUser != null)
            {
                await CreUser.TradeData.QueryEntrustInfo();
            }
        }
        private async System.Threading.Tasks.Task LoadBasketInfo()
        {
            // Awaiting a one-millisecond delay makes the method yield before the synchronous file
            // load below.
            await System.Threading.Tasks.Task.Delay(1);
            //加载篮子
            Dictionary<BasketInfo, List<BasketComponentInfo>> localBasketDictionary = DataHelper.LoadUserJsonData<Dictionary<BasketInfo, List<BasketComponentInfo>>>(string.Format(@"Config\\{0}\BasketData.txt", this.SecuUser.FundAccount));
            // A missing or empty saved basket file falls through to the else branch, which ends
            // loading with an empty list.
            if (localBasketDictionary != null && localBasketDictionary.Count > 0)
            {
                Dictionary<BasketInfo, List<BasketComponentInfo>> dictionary = new Dictionary<BasketInfo, List<BasketComponentInfo>>(localBasketDictionary);
                BasketInfo[] basketInfos = dictionary.Keys.ToArray();
                // Keys are copied to an array so they can be indexed while the dictionary is read.
                for (int i = 0; i < basketInfos.Length; i++)
                {
                    string basketKey = basketInfos[i].BasketKey;
                    Dictionary<ComponentCodeKey, BasketComponentInfo> componentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
                    foreach (BasketComponentInfo item in dictionary[basketInfos[i]])
                    {
                        // Components are keyed by code plus market, so the first entry for a pair
                        // is kept and later ones are dropped.
                        ComponentCodeKey comCodeKey = new ComponentCodeKey(item.ComponentCode, item.ComponentMarket);
                        if (!componentDictionary.ContainsKey(comCodeKey))
                        {
                            // A component saved without an entrust type gets a default with
                            // EntrustType '0'; EntrustBs '1' gives the buy description, any other
                            // value the sell one.
                            if (item.BasketEntrustType == null)
                            {
                                item.BasketEntrustType = new BasketEntrustType()
                                {
                                    EntrustBS = item.EntrustBs,
                                    EntrustType = '0',
                                    Description = item.EntrustBs == '1' ? "买:部成继撤,市价转限价" : "卖:部成继撤,市价转限价",
                                };
                            }
                            componentDictionary.Add(comCodeKey, item);
                        }
                    }
                    // A basket key already in basketComponentInfoSourceCache keeps its existing
                    // components, and later duplicates are ignored.
                    if (!basketComponentInfoSourceCache.ContainsKey(basketKey))
                    {
                        basketComponentInfoSourceCache.Add(basketKey, componentDictionary);
                    }
                }
                // BasketInfos is rebuilt from new objects carrying only key and name, not the
                // loaded instances.
                this.BasketInfos = dictionary.Keys.Select(e => new BasketInfo() { BasketKey = e.BasketKey, BasketName = e.BasketName }).GoObservableCollection();
            }
            else
            {
                this.BasketInfos = new System.Collections.ObjectModel.ObservableCollection<BasketInfo>();
                this.LoadContent = string.Empty;
                this.IsLoaded = true;
            }
        }
        private async System.Threading.Tasks.Task LoadTradeInfo()
        {
            this.LoadContent = "开始-加载交易";
            // Each call replaces basketTradeInfoDic, discarding any trades held before.
            basketTradeInfoDic = new Dictionary<int, BasketTradeInfo>();
            List<BasketProcessInfo> processInfos = new List<BasketProcessInfo>();
            // Trades are stored per fund account in a file named after the account's InitDate.
            var m_traderDictionary = DataHelper.LoadUserJsonData<Dictionary<int, BasketTradeInfo>>(string.Format(@"Config\{0}\{1}.txt", this.SecuUser.FundAccount, this.SecuUser.InitDate));
            if (m_traderDictionary != null && m_traderDictionary.Count > 0)
            {
                foreach (var tradeNo in m_traderDictionary.Keys.ToArray())
                {
                    // Only positive trade numbers are restored.
                    if (tradeNo > 0)
                    {
                        BasketTradeInfo basketTradeInfo;
                        if (m_traderDictionary.TryGetValue(tradeNo, out basketTradeInfo))
                        {
                            // A trade is kept only if its process date equals the current InitDate
                            // and its number is not already present.
                            if (basketTradeInfo.BasketProcesDate == this.SecuUser.InitDate && !basketTradeInfoDic.ContainsKey(tradeNo))
                            {
                                var entrustPriceType = basketTradeInfo.BasketTradePramInfo.EntrustPriceType;
                                var componentCodeKeys = basketTradeInfo.BasketComponentDictionary.Keys.ToArray();
                                for (int j = 0; j < componentCodeKeys.Length; j++)
                                {
                                    var basketComponentInfo = basketTradeInfo.BasketComponentDictionary[componentCodeKeys[j]];
                                    // A component with no price type inherits the one from the
                                    // basket's trade parameters.
                                    if (string.IsNullOrEmpty(basketComponentInfo.EntrustPriceType))
                                        basketComponentInfo.EntrustPriceType = entrustPriceType;
                                    // Completion is dealt over calculated amount: 300 dealt of
                                    // 1000 gives 0.3, and 1 of 3 rounds to 0.333; a zero divisor
                                    // gives Infinity or NaN under double division instead of
                                    // throwing.
                                    var complete = basketComponentInfo.DealAmount / (double)basketComponentInfo.CalculateEntrustAmount;
                                    basketComponentInfo.Complete = System.Math.Round(complete, 3);
                                    basketComponentInfo.IsComplete = IsComponentTradeComplete(basketComponentInfo);
                                }
                                // Additions to basketTradeInfoDic are made under lockAddQueue.
                                lock (this.lockAddQueue)
                                {
                                    basketTradeInfoDic.Add(tradeNo, basketTradeInfo);
                                }
                                // The process list gets a deep copy, so the rows bound to the grid
                                // do not share objects with the trade kept in basketTradeInfoDic.
                                var processInfo = DataHelper.DeepCopy<BasketProcessInfo>(basketTradeInfo.BasketProcessInfo);
                                processInfos.Add(processInfo);
                            }
                        }
                    }
                }
                
            }
            // Matching runs only when at least one trade was restored.
            if (this.basketTradeInfoDic.Count(e => e.Key > 0) > 0)
            {
                this.LoadContent = "开始-加载数据";
                // MatchUnfinishedEntrusts runs on the thread pool and is awaited, so quotes are
                // filled only after it finishes.
                await System.Threading.Tasks.Task.Run(() => MatchUnfinishedEntrusts());
            }
            this.LoadContent = "开始-加载盘口";
            FillQuoteToBasketComponent();
            // Bound collections are changed on the UI thread; TradeNoInfos is appended to, not
            // cleared, while BasketProcessInfos is replaced.
            Execute.OnUIThread(() =>
            {
                processInfos.ForEach(p =>
                {
                    this.TradeNoInfos.Add(new BasketTradeNoInfo() { TradeNoKey = p.TradeNo.ToString(), TradeNoName = p.TradeNo.ToString() });
                });
                this.BasketProcessInfos = new System.Collections.ObjectModel.ObservableCollection<BasketProcessInfo>(processInfos);
            });
        }
    }
}
