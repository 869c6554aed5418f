/*
 * Holds the callbacks and helpers of the basket trading view model. It scales the cached per-unit
 * basket composition into order quantities for the live component rows, using positions and the
 * basket multiple, and decides when a component counts as fully traded. It sends orders and
 * cancellations to the regular, Hong Kong Connect or margin APIs. Entrust and quote updates arrive
 * through callbacks into blocking queues, and two consumer loops drain them into handlers. Trade
 * info under positive trade numbers is saved to per-account JSON before init and read back after
 * init. Most change callbacks just refresh the grid that GetGridControl locates; until it is
 * found, refreshes are skipped.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 计算委托数量
        /// </summary>
        private void CalculateEntrustCount()
        {
            // Without a selected basket key there is no cached composition to scale, so no amounts
            // are recalculated.
            if (this.BasketInfo == null || string.IsNullOrEmpty(this.BasketInfo.BasketKey)) return;
            //当前组合成分
            Dictionary<ComponentCodeKey, BasketComponentInfo> dict;
            // The cache holds the basket's source definition, whose EntrustAmount is the per-unit
            // base. BasketComponentDictionary holds the live rows whose amounts are overwritten
            // below.
            if (basketComponentInfoSourceCache.TryGetValue(this.BasketInfo.BasketKey, out dict))
            {
                NodeType nodeType = this.CreUser.NodeType;
                //当前成分证券持有信息
                Dictionary<ComponentCodeKey, PositionQryResponse> px = InitSecuUserPosition();
                // The keys are copied to an array, so the loop walks a snapshot of the
                // composition.
                foreach (ComponentCodeKey key in dict.Keys.ToArray())
                {
                    var basketComponentInfo = dict[key];
                    BasketComponentInfo componentInfo;
                    if (BasketComponentDictionary.TryGetValue(key, out componentInfo))
                    {
                        // Components whose entrust type is '0' keep their current amounts in both
                        // steps below.
                        if (componentInfo.BasketEntrustType.EntrustType != '0')
                        {
                            //持有信息
                            PositionQryResponse heldPosition;
                            // Hold and enable amounts change only when a position exists for the
                            // key; otherwise the previous values remain and feed the caps below.
                            if (px != null && px.TryGetValue(key, out heldPosition))
                            {
                                componentInfo.HoldAmount = heldPosition.CurrentAmount;
                                componentInfo.EnableAmount = heldPosition.EnableAmount;
                            }
                            // The base amount times the basket multiple is floored, for example
                            // 100 × 1.237 = 123.7 gives 123.
                            int count = (int)Math.Floor(Convert.ToDouble(basketComponentInfo.EntrustAmount * this.BasketAmount));
                            // For entrust types listed in ComponentEntrustType with EntrustBS '2',
                            // the count is capped at the enable amount, so a count of 500 with 300
                            // enabled becomes 300.
                            if (Basket.Setting.ComponentEntrustType.Contains(componentInfo.BasketEntrustType.EntrustType.ToString())
                                && componentInfo.BasketEntrustType.EntrustBS == '2')
                            {
                                count = count > componentInfo.EnableAmount ? componentInfo.EnableAmount : count;
                            }
                            // The count goes through ConvertEntrustAmount with the credit user's
                            // node type before it is stored.
                            componentInfo.EntrustAmount = ConvertEntrustAmount(count, componentInfo, nodeType);
                        }
                        // With IsPosition set and EntrustBS '1', the amount just stored is reduced
                        // by the holding and converted again. A target of 1000 with 400 held gives
                        // 600, and with 1200 held it gives 0.
                        if (componentInfo.BasketEntrustType.EntrustType != '0' && componentInfo.BasketEntrustType.EntrustBS == '1' && IsPosition)
                        {
                            int count = componentInfo.EntrustAmount;
                            count = count > componentInfo.HoldAmount ? count - componentInfo.HoldAmount : 0;
                            componentInfo.EntrustAmount = ConvertEntrustAmount(count, componentInfo, nodeType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 是否需要订阅行情
        /// </summary>
        /// <param name="quoteSnapshot"></param>
        /// <returns></returns>
        private bool IsQuoteSubscribe(QuoteSnapshot quoteSnapshot)
        {
            // When this setting is false, every snapshot is subscribed regardless of market.
            if (!SettingService.Read<bool>(Basket.Setting._IsPreExportTipsKey))
            {
                return true;
            }
            bool isSubscribe = false;
            // 上证 或 深证
            if (quoteSnapshot.MarketCode == QuoteMarketCodes.ShangHai || quoteSnapshot.MarketCode == QuoteMarketCodes.ShenZhen)
            {
                isSubscribe = true;
            }
            // 港股
            else if (quoteSnapshot.MarketCode == Basket.Setting.HkMarketCode)
            {
                isSubscribe = true;
            }
            // 现货
            else if (quoteSnapshot.MarketCode == QuoteMarketCodes.SGE)
            {
                isSubscribe = true;
            }
            // 中金所
            else if (quoteSnapshot.MarketCode == QuoteMarketCodes.CFFEXSTR)
            {
                isSubscribe = true;
            }
            // 郑商所 或 大商所
            else if (quoteSnapshot.MarketCode == QuoteMarketCodes.CZCE || quoteSnapshot.MarketCode == QuoteMarketCodes.DCE)
            {
                isSubscribe = true;
            }

            // Any market code not listed above returns false.
            return isSubscribe;
        }

        /// <summary>
        /// 是否所有成分证券都交易完
        /// </summary>
        private bool IsComponentTradeComplete(BasketComponentInfo basketComponentInfo)
        {
            int dealAmount;
            int waitAmount;
            // Both amounts are read under lockBasketEntrustQueue, so the pair comes from a single
            // locked moment.
            lock (lockBasketEntrustQueue)
            {
                dealAmount = basketComponentInfo.DealAmount;
                waitAmount = basketComponentInfo.WaitAmount;
            }

            // A component with no fills never counts as complete, whatever its calculated amount.
            if (dealAmount == 0)
            {
                return false;
            }
            NodeType nodeType = this.SecuUser.NodeType;
            // The securities user's node type is the default; it switches to the credit user's
            // only when the entrust type isn't '0' and a credit user exists.
            if (basketComponentInfo.BasketEntrustType.EntrustType != '0' && this.CreUser != null)
            {
                nodeType = this.CreUser.NodeType;
            }
            int amountMin;
            // For Hong Kong Connect the minimum is the snapshot's shares per hand. It falls back
            // to 500 when there is no snapshot or the value isn't positive.
            if (basketComponentInfo.ComponentMarket == MarketCode.HkConnectShStr
                || basketComponentInfo.ComponentMarket == MarketCode.HkConnectSzStr)
            {
                if (basketComponentInfo.Snapshot != null && basketComponentInfo.Snapshot.SharesPerHand>0)
                {
                    amountMin = basketComponentInfo.Snapshot.SharesPerHand;
                }
                else
                {
                    amountMin = 500;
                }
            }
            else
            {
                // Other markets derive a stock type from the snapshot's market code, or unknown
                // without a snapshot, and TradeHelper supplies the minimum for that type, market
                // and node.
                string stockType = QuoteSecuType.SecuTypeUnknown;
                if (basketComponentInfo.Snapshot != null)
                {
                    stockType = MarketExchangeTypeHelper.MarketCodeToStockType(basketComponentInfo.Snapshot.MarketCode);
                }
                amountMin = TradeHelper.GetAmountMin(stockType, basketComponentInfo.ComponentMarket, nodeType);
            }
            var calculateEntrustAmount = basketComponentInfo.CalculateEntrustAmount;
            //如果委托数量和成交数量差值小于该市场挂买单的最小数量视为成分成交
            if ((calculateEntrustAmount - dealAmount < amountMin) && waitAmount == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the tradeNoKey contains digital, to save the basketTradeInfos  
        /// </summary>
        private void WriteJson(bool isInit = false)
        {
            // Exceptions are only logged, and the finally block resets autoData in every case, so
            // each set flag yields at most one save.
            try
            {
                if (basketTradeInfoDic == null)
                {
                    return;
                }

                // The key combines fund account and init date, so each account and trading day has
                // its own stored entry.
                string key = string.Format("{0}-{1}-Basket", this.SecuUser.FundAccount, this.SecuUser.InitDate);
                // An init save always writes; otherwise a save happens only when autoData was set.
                if (isInit)
                {
                    // The copy and the save both happen while lockAddQueue is held.
                    lock (lockAddQueue)
                    {
                        Dictionary<int, BasketTradeInfo> dict = new Dictionary<int, BasketTradeInfo>();
                        foreach (int tradeNo in basketTradeInfoDic.Keys.ToArray())
                        {
                            // Only positive trade numbers are persisted, and entries under zero or
                            // negative keys are left out.
                            if (tradeNo > 0)
                            {
                                dict.Add(tradeNo, basketTradeInfoDic[tradeNo]);
                            }
                        }
                        DataHelper.SaveUserJsonData(key, dict);
                    }
                }
                else if (autoData)
                {
                    lock (lockAddQueue)
                    {
                        Dictionary<int, BasketTradeInfo> dict = new Dictionary<int, BasketTradeInfo>();
                        foreach (int tradeNo in basketTradeInfoDic.Keys.ToArray())
                        {
                            if (tradeNo > 0)
                            {
                                dict.Add(tradeNo, basketTradeInfoDic[tradeNo]);
                            }
                        }
                        DataHelper.SaveUserJsonData(key, dict);
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
            }
            finally
            {
                autoData = false;
            }
        }

        private int PlaceEntrust(EntrustRequest request, int opThreadId)
        {
            // Hong Kong Connect exchange types go to HKEntrustAsync and all others to
            // EntrustAsync; the returned int goes straight back to the caller.
            if (request.ExchangeType == MarketCode.HkConnectShStr
                || request.ExchangeType == MarketCode.HkConnectSzStr)
            {
                return SecuUser.Api.HKEntrustAsync(request, opThreadId);
            }
            else
            {
                return SecuUser.Api.EntrustAsync(request, opThreadId);
            }
        }

        /// <summary>
        /// 信用交易
        /// </summary>
        private int PlaceMarginEntrust(EntrustRequest request, char entrustType, bool isMarginEntrust, int opThreadId)
        {
            // Fields are copied from the plain request, and EntrustProp is fixed to Normal.
            // RegisteSureFlag becomes '1' or '0' from the setting, and CashGroupProp is '2' when
            // isMarginEntrust and '1' otherwise.
            MarginEntrustRequest marginEntrustRequest = new MarginEntrustRequest(this.CreUser)
            {
                OpEntrustWay = request.OpEntrustWay,
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = request.EntrustPrice,
                EntrustAmount = request.EntrustAmount,
                EntrustBs = request.EntrustBs,
                EntrustType = entrustType,
                EntrustProp = FundType.Normal,
                RegisteSureFlag = SettingService.Read<bool>(Basket.Setting._RegisteSureFlagKey) ? '1' : '0',
                CashGroupProp = isMarginEntrust ? '2' : '1',
                PtEntrustSrc = this.TradeMenuId,
                OpStation = request.OpStation,
            };
            // The margin order is sent through the credit user's API, not the securities user's.
            return this.CreUser.Api.MarginEntrustAsync(marginEntrustRequest, opThreadId);
        }

        /// <summary>
        /// 撤销
        /// </summary>
        private int WithdrawAsync(WithdrawRequest request, int opThreadId)
        {
            // Cancellations split on the same Hong Kong Connect check as PlaceEntrust, but go
            // through SecuApiService.
            if (request.ExchangeType == MarketCode.HkConnectShStr
                || request.ExchangeType == MarketCode.HkConnectSzStr)
            {
                return SecuUser.SecuApiService.HKWithdrawAsync(request, opThreadId);
            }
            else
            {
                return SecuUser.SecuApiService.WithdrawAsync(request, opThreadId);
            }
        }

        /// <summary>
        /// 信用撤单
        /// </summary>
        private int MarginWithdrawAsync(MarginWithdrawRequest request, int opThreadId)
        {
            // Margin cancels go through the company object resolved for the credit user.
            var company = CompanyService.Instance.GetCompany(this.CreUser);
            return company.MarginWithdrawAsync(request, opThreadId);
        }

        private void OnTradeNoInfoChangedCallBack()
        {
            if (this.TradeNoInfo == null)
            {
                return;
            }
            // While the NoTrade placeholder is selected, no grid refresh happens.
            if (this.TradeNoInfo.TradeNoKey == BasketProcessInfo.NoTrade)
            {
                return;
            }
            ComponentGridShow();
        }

        private void OnBasketProcessInfoChangedCallBack()
        {
            this.ComponentGridShow();
        }

        private void OnBasketInfoChangedCallBack()
        {
            this.ComponentGridShow();
        }

        private void OnBasketComponentInfoChangedCallBack()
        {
            this.ComponentGridShow();
        }

        private void OnTradeStateChangedCallBack()
        {
            this.CheckAutoRun();
        }

        private void OnEntrustTypeChangedCallBack()
        {
            this.SetBasketAmount();
        }

        private void OnBasketAmountChangedCallBack()
        {
            this.CalculatePlanBalance();
        }

        private void GetGridControl()
        {
            // Searches the view's visual tree for the first GridControl with the configured name;
            // if none is found the field stays null and grid refreshes do nothing.
            gridComponentBasket = VisualTreeOper.FindFirstVisualChild<GridControl>(this.View, Basket.Setting._GridControlName);
        }

        /// <summary>
        /// Module config changed call back
        /// </summary>
        private void ConfigChangedCallBack(ConfigChangedMessage obj)
        {
            this.MessageBus_OnConfigChanged(obj);
        }

        /// <summary>
        /// PreInit Message,if have config information,need to add Preinit message delegate
        /// </summary>
		private void PreInitCallBack(PreInitMessage obj)
        {
            // Before init, the trade info is saved unconditionally, whatever the autoData flag.
            this.WriteJson(true);
        }

        private void PostInitCallBack(PostInitMessage obj)
        {
            // After init, the saved trade info is read back.
            this.ReadBasketTradeInfosJson();
        }

        private void SecuEntrustUpdateCallBack(SecuEntrustUpdateMessage obj)
        {
            // Updates are only enqueued here, and UpdateEntrustLoop processes them on its own
            // consumer.
            basketEntrustQueue.Add(obj.EntrustInfo);
        }

        private void MarginEntrustUpdateCallBack(MarginEntrustUpdateMessage obj)
        {
            // Margin updates are converted to EntrustQryResponse by ConvertAdd, so both kinds
            // share one queue and one handler.
            EntrustQryResponse entrust = ConvertAdd(obj.EntrustInfo);
            basketEntrustQueue.Add(entrust);
        }

        private void UserLoginCallBack(UserLoginMessage u)
        {
            // Only credit logins are handled; other user types are ignored.
            if (u.UserType == Bribebex.PBOXFAST.Infrastructure.UserType.Credit)
            {
                IsCrdtLogined = true;
                //解决主界面切换账户到预设账户时信用信息还没有拿到变空的时候计算成分可用出错
                if (this.TradeNoInfo.TradeNoKey == BasketProcessInfo.NoTrade)
                {
                    // Estimated balances are zeroed before recounting, and only while no trade
                    // number exists.
                    EstimateBuyBalance = 0;
                    EstimateSellBalance = 0;
                    this.CalculateEntrustCount();
                }
            }
        }

        private void UpdateEntrustLoop()
        {
            // GetConsumingEnumerable blocks until items arrive and ends only once the queue is
            // marked complete. A failing item is logged by message and the loop moves on.
            foreach (EntrustQryResponse entrustQryResponse in basketEntrustQueue.GetConsumingEnumerable())
            {
                try
                {
                    // While YPp52InWlm is true, items are still dequeued but dropped without
                    // handling.
                    if (!YPp52InWlm)
                    {
                        HandleBasketEntrustQryResponse(entrustQryResponse);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("UpdateEntrustLoop message = {0}", ex.Message));
                }
            }
        }

        private void UpdateQuoteLoop()
        {
            // Quotes are consumed the same way; one bad snapshot is logged and doesn't stop later
            // ones.
            foreach (QuoteSnapshot quoteSnapshot in basketQueue.GetConsumingEnumerable())
            {
                try
                {
                    UpdateBasketComponentByQuote(quoteSnapshot);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("UpdateQuoteLoop message = {0}", ex.Message));
                }
            }
        }

        private void _quoteTimer_Tick()
        {
            if (gridComponentBasket != null)
            {
                // The grid is refreshed at most once per tick, and only when some column has an
                // active filter.
                for (int i = 0; i < gridComponentBasket.Columns.Count; i++)
                {
                    if (gridComponentBasket.Columns[i].IsFiltered)
                    {
                        gridComponentBasket.RefreshData();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 是否当前组合的交易号
        /// </summary>
        private bool TradeCompleteLockComponentCodeKeys(BasketTradeNoInfo b)
        {
            // The trade number is compared as text with the string key.
            return b.TradeNoKey == this.BasketProcessInfo.TradeNo.ToString();
        }

        private void OnComponentDataLoadComplete(Task obj)
        {
            // IsCompleted is also true for faulted or cancelled tasks, so the grid update runs in
            // those cases too.
            if (obj.IsCompleted)
            {
                LoadContent = "正在加载相关组合，请稍后";
                this.UpdateGridData();
                LoadContent = "加载完成";
                // Blocks the calling thread for one second, keeping the completion text set before
                // it is cleared.
                Thread.Sleep(1000);
                // The buffer timer is started only if it isn't already running.
                if (!bufferTimer.Enabled)
                {
                    bufferTimer.Start();
                }
                this.LoadContent = string.Empty;
                this.IsLoaded = true;
            }
        }

        private void SetAccountInfo()
        {
            try
            {
                this.LoadServerData(this.BasketInfo.BasketKey);
            }
            catch (Exception e)
            {
                LogHelper.LogError(string.Format("Message={0}", e.Message));
            }
            finally
            {
                this.LoadContent = string.Empty;
                this.IsLoaded = true;
                if (!bufferTimer.Enabled)
                {
                    bufferTimer.Start();
                }
            }
        }

        #region InitView
        private void InitTradeNoInfo()
        {
            // The list is reset to hold only the placeholder entry, which stands for no trade
            // number yet.
            this.TradeNoInfos = new ObservableCollection<BasketTradeNoInfo>()
            {
                new BasketTradeNoInfo(){ TradeNoKey = BasketProcessInfo.NoTrade, TradeNoName = "操作中未产生交易号"}
            };
        }

        private void BasketTradeCompleteGridShow()
        {
            if (gridComponentBasket != null)
            {
                // Refreshes the grid exactly as ComponentGridShow does, and likewise does nothing
                // while the grid is null.
                gridComponentBasket.RefreshData();
            }
        }

        private void ComponentGridShow()
        {
            if (gridComponentBasket != null)
            {
                gridComponentBasket.RefreshData();
            }
        }
        #endregion
    }
}
