/*
 * Turns a basket's components into batches of entrust requests, tracks each batch by trade number,
 * and runs a timed cycle that alternately cancels open entrusts and re-entrusts what remains.
 * AddBasketTradeInfo stores a snapshot of the basket under a trade number in basketTradeInfoDic,
 * and BatchEntrust later reads that snapshot back by the same number to place orders. Each placed
 * request is recorded in basketEntrustinfoDic under a new request id. The component amounts
 * EntrustAmount and OddLotAmount are read and cleared under lockBasketEntrustQueue. The refresh
 * and update methods recompute totals, prices and amounts and copy the results into the displayed
 * BasketComponentDictionary.
 */
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 添加篮子至缓存集
        /// </summary>
        private void AddBasketTradeInfo(int tradeNo, BasketProcessInfo processInfo)
        {
            // Builds the cached trade record for tradeNo: its date, a copy of the process info,
            // the components that can still be entrusted, and the current trade parameters.
            // BatchEntrust later finds this record by the same trade number.
            BasketTradeInfo tradeInfo = new BasketTradeInfo();
            tradeInfo.BasketProcesDate = SecuUser.InitDate;
            // The process info is deep-copied so that later edits to the caller's object do not
            // change the cached record.
            tradeInfo.BasketProcessInfo = DataHelper.DeepCopy(processInfo);
            foreach (var item in BasketComponentDictionary)
            {
                // Only components that pass CanEntrust at this moment are cached, so components
                // that are unchecked, have a zero amount, are complete, or carry the excluded
                // status never reach BatchEntrust.
                if (this.CanEntrust(item.Value) && !tradeInfo.BasketComponentDictionary.ContainsKey(item.Key))
                {
                    tradeInfo.BasketComponentDictionary.Add(item.Key, item.Value);
                }
            }
            tradeInfo.BasketTradePramInfo.EntrustBsType = this.EntrustBsType;
            tradeInfo.BasketTradePramInfo.BasketName = this.BasketInfo.BasketName;
            tradeInfo.BasketTradePramInfo.BasketKey = this.BasketInfo.BasketKey;
            tradeInfo.BasketTradePramInfo.EntrustPriceType = this.EntrustPriceType;
            tradeInfo.BasketTradePramInfo.OverPriceType = this.OverPriceType;
            // A null over-price value is stored as 0.
            tradeInfo.BasketTradePramInfo.OverPriceValue = this.OverPriceValue ?? 0;
            tradeInfo.BasketTradePramInfo.EntrustType = this.EntrustType;
            tradeInfo.BasketTradePramInfo.EntrustAmount = this.BasketAmount;
            tradeInfo.BasketTradePramInfo.IsPosition = this.IsPosition;
            // Starts with an empty entrust map; WithdrawAll and RefreshBasketProcessInfos read the
            // entrusts that accumulate here.
            tradeInfo.EntrustNoDictionary = new Dictionary<BasketEntrustKey, EntrustQryResponse>();
            // The insert into the shared cache is serialised on lockAddQueue, so a trade number
            // must not be registered twice.
            lock (this.lockAddQueue)
            {
                this.basketTradeInfoDic.Add(tradeNo, tradeInfo);
            }
        }

        /// <summary>
        /// 批量委托
        /// </summary>
        private int BatchEntrust(int tradeNo, bool isCreatedBasket)
        {
            // Created baskets send each component's full EntrustAmount. Stock baskets round each
            // amount to the lot rules and carry any remainder forward. Both return how many
            // requests were placed.
            if (isCreatedBasket)
            {
                return this.EntrustCreatedBasket(tradeNo);
            }
            else
            {
                return this.EntrustStockBasket(tradeNo);
            }
        }

        /// <summary>
        /// 创建型篮子执行委托
        /// </summary>
        private int EntrustCreatedBasket(int tradeNo)
        {
            // Returns the number of requests placed. It returns 0 when tradeNo has no cached
            // record or no component passes CanEntrust.
            int count = 0;
            BasketTradeInfo tradeInfo;
            if (this.basketTradeInfoDic.TryGetValue(tradeNo, out tradeInfo))
            {
                // The keys are copied into an array first, so the loop works on a fixed set even
                // if the component dictionary changes meanwhile.
                ComponentCodeKey[] keys = tradeInfo.BasketComponentDictionary.Keys.ToArray();
                var components = tradeInfo.BasketComponentDictionary;
                for (int index = 0; index < keys.Length; index++)
                {
                    var key = keys[index];
                    BasketComponentInfo component = components[key];
                    int entrustAmount;
                    lock (this.lockBasketEntrustQueue)
                    {
                        entrustAmount = component.EntrustAmount;
                    }
                    // The check is repeated at send time because a component's state can change
                    // after AddBasketTradeInfo cached it.
                    if (this.CanEntrust(component))
                    {
                        EntrustRequest request = new EntrustRequest(base.SecuUser)
                        {
                            ExchangeType = component.ComponentMarket,
                            StockCode = component.ComponentCode,
                            StockName = component.ComponentName,
                            EntrustAmount = component.EntrustAmount,
                            EntrustPrice = this.ExceedPrice(component),
                            EntrustBs = component.BasketEntrustType.EntrustBS,
                            EntrustProp = qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\f\u0005\u0002\u0007\u0013\u0006")
                        };
                        request.PtEntrustSrc = base.TradeMenuId;
                        request.OpEntrustWay = this.MenuEntrustWayInfo;
                        request.OpStation = this.OpStationType;
                        // EntrustAmount is cleared under the lock right after the request copies
                        // it. A second pass then sees 0, fails CanEntrust and does not resend the
                        // same quantity.
                        lock (this.lockBasketEntrustQueue)
                        {
                            component.EntrustAmount = 0;
                        }
                        // For the two markets checked here, the entrust property and the
                        // MaxPriceLevels value come from settings, and the setting used depends on
                        // whether EntrustBS is '1'. The MaxPriceLevels setting must hold an
                        // integer string for int.Parse.
                        if (component.ComponentMarket == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0006\n\n\u000b\u0001") || component.ComponentMarket == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u000b\u0002\u0006\u0007\u0006\f"))
                        {
                            request.EntrustProp = component.BasketEntrustType.EntrustBS == '1' ? SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f:\u000b\f\u0001\f\b\u000b\u0007\n\u0007*\n\u0006\n\u0006\u0006")) : SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f7\f\u0007\n\u0005\r\u0006\t\n\u0007*\n\u0006\n\u0006\u0006"));
                            string pzDate = component.BasketEntrustType.EntrustBS == '1' ? SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f/\f\u0002\u0001\b*\u000b\u0001\t/")) : SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f1\u000b\u0001\u0002\u0000\b\n/"));
                            request.MaxPriceLevels = int.Parse(pzDate);
                        }
                        // The request is stored under a fresh id with its trade number before it
                        // is placed. The component records that id as LastRequestId and clears
                        // LastEntrustNo.
                        int requstId = RequestId.New();
                        this.basketEntrustinfoDic.TryAdd(requstId, new BasketBatchEntrustInfo()
                        {
                            TradeNo = tradeNo,
                            EntrustRequestInfo = request
                        });
                        component.LastRequestId = requstId;
                        component.LastEntrustNo = string.Empty;
                        // EntrustType '0' goes through PlaceEntrust with the menu's entrust way
                        // and station. Any other type switches to the credit way and station and
                        // goes through PlaceMarginEntrust.
                        if (component.BasketEntrustType.EntrustType == '0')
                        {
                            this.PlaceEntrust(request, requstId);
                        }
                        else
                        {
                            request.OpEntrustWay = this.creditEntrustWay;
                            request.OpStation = this.creditOpStation;
                            this.PlaceMarginEntrust(request, component.BasketEntrustType.EntrustType, component.IsCashGroupProp, requstId);
                        }
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 个股型篮子执行委托
        /// </summary>
        private int EntrustStockBasket(int tradeNo)
        {
            // Works like EntrustCreatedBasket, but each component's quantity is cut to the
            // market's lot rules, and any leftover stays in OddLotAmount for the next call.
            int count = 0;
            BasketTradeInfo tradeInfo;
            if (this.basketTradeInfoDic.TryGetValue(tradeNo, out tradeInfo))
            {
                ComponentCodeKey[] keys = tradeInfo.BasketComponentDictionary.Keys.ToArray();
                var components = tradeInfo.BasketComponentDictionary;
                for (int index = 0; index < keys.Length; index++)
                {
                    var key = keys[index];
                    BasketComponentInfo component = components[key];
                    int totalAmount;
                    lock (this.lockBasketEntrustQueue)
                    {
                        // The send total adds the new EntrustAmount to the odd lot left over from
                        // earlier rounds. For example, 1200 plus a leftover of 84 gives 1284.
                        totalAmount = component.EntrustAmount + component.OddLotAmount;
                    }
                    // This is the CanEntrust test, applied to the combined total instead of
                    // EntrustAmount alone, so a component holding only an odd lot still qualifies.
                    if (component.IsChecked && totalAmount > 0 && !component.IsComplete && component.Status != qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0011\u0010\u0010 \u0011\u0017\u0018"))
                    {
                        // Lot rules depend on the account. The credit user's node type is used for
                        // non-'0' entrust types when a credit user exists; otherwise the
                        // securities user's node type is used.
                        var accountType = SecuUser.NodeType;
                        if (component.BasketEntrustType.EntrustType != '0' && CreUser != null)
                        {
                            accountType = CreUser.NodeType;
                        }
                        int amount_min, amount_step;
                        //沪A、深A篮子委托数量为整手
                        if (component.ComponentMarket == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0006\n\n\u000b\u0001") || component.ComponentMarket == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u000b\u0002\u0006\u0007\u0006\f"))
                        {
                            // For the two whole-lot markets, both the minimum and the step equal
                            // the snapshot's SharesPerHand. When there is no snapshot or
                            // SharesPerHand is not positive, 500 is used for both.
                            if (component.Snapshot != null && component.Snapshot.SharesPerHand > 0)
                            {
                                amount_min = component.Snapshot.SharesPerHand;
                                amount_step = component.Snapshot.SharesPerHand;
                            }
                            else
                            {
                                amount_min = 500;
                                amount_step = 500;
                            }
                        }
                        else
                        {
                            // Other markets start from a fixed stock type and use the snapshot's
                            // market code instead when a snapshot exists. TradeHelper then gives
                            // the minimum and step for that stock type, market and account type.
                            string stockType = qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\f\u0005\u0002\u0007\u0013\u0006");
                            if (component.Snapshot != null)
                            {
                                stockType = MarketExchangeTypeHelper.MarketCodeToStockType(component.Snapshot.MarketCode);
                            }
                            amount_min = TradeHelper.GetAmountMin(stockType, component.ComponentMarket, accountType);
                            amount_step = TradeHelper.GetAmountStep(stockType, component.ComponentMarket, accountType);
                        }
                        // When the total is below the minimum, nothing is sent and the whole total
                        // moves into OddLotAmount. For example, a total of 80 with a minimum of
                        // 100 leaves EntrustAmount 0 and OddLotAmount 80.
                        if (totalAmount < amount_min)
                        {
                            lock (this.lockBasketEntrustQueue)
                            {
                                component.EntrustAmount = 0;
                                component.OddLotAmount = totalAmount;
                            }
                        }
                        else
                        {
                            // The total is floored by step, and the difference is kept as the new
                            // odd lot. For example, 1284 with a step of 100 sends 1200 and leaves
                            // OddLotAmount 84.
                            int amount = Utility.Round(totalAmount, amount_step, RoundType.Floor);
                            lock (this.lockBasketEntrustQueue)
                            {
                                component.EntrustAmount = 0;
                                component.OddLotAmount = totalAmount - amount;
                            }
                            EntrustRequest request = new EntrustRequest(base.SecuUser)
                            {
                                ExchangeType = component.ComponentMarket,
                                StockCode = component.ComponentCode,
                                StockName = component.ComponentName,
                                EntrustAmount = amount,
                                EntrustPrice = this.ExceedPrice(component),
                                EntrustBs = component.BasketEntrustType.EntrustBS,
                                EntrustProp = qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\f\u0005\u0002\u0007\u0013\u0006")
                            };
                            request.PtEntrustSrc = base.TradeMenuId;
                            request.OpEntrustWay = this.MenuEntrustWayInfo;
                            request.OpStation = this.OpStationType;
                            EntrustRequest entrustRequest = request;
                            if (component.ComponentMarket == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0006\n\n\u000b\u0001") || component.ComponentMarket == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u000b\u0002\u0006\u0007\u0006\f"))
                            {
                                entrustRequest.EntrustProp = component.BasketEntrustType.EntrustBS == '1' ? SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f:\u000b\f\u0001\f\b\u000b\u0007\n\u0007*\n\u0006\n\u0006\u0006")) : SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f7\f\u0007\n\u0005\r\u0006\t\n\u0007*\n\u0006\n\u0006\u0006"));
                                string pzDate = component.BasketEntrustType.EntrustBS == '1' ? SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f/\f\u0002\u0001\b*\u000b\u0001\t/")) : SettingService.Read<string>(qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0001\u0007\u0000\u0006\u000f1\u000b\u0001\u0002\u0000\b\n/"));
                                entrustRequest.MaxPriceLevels = int.Parse(pzDate);
                            }
                            int requstId = RequestId.New();
                            this.basketEntrustinfoDic.TryAdd(requstId, new BasketBatchEntrustInfo()
                            {
                                TradeNo = tradeNo,
                                EntrustRequestInfo = entrustRequest
                            });
                            component.LastRequestId = requstId;
                            component.LastEntrustNo = string.Empty;
                            // Routing follows the same rule as in EntrustCreatedBasket: '0' places
                            // an ordinary entrust, and other types place a margin entrust with the
                            // credit way and station.
                            if (component.BasketEntrustType.EntrustType == '0')
                            {
                                this.PlaceEntrust(entrustRequest, requstId);
                            }
                            else
                            {
                                entrustRequest.OpEntrustWay = this.creditEntrustWay;
                                entrustRequest.OpStation = this.creditOpStation;
                                this.PlaceMarginEntrust(entrustRequest, component.BasketEntrustType.EntrustType, component.IsCashGroupProp, requstId);
                            }
                            // Only components that actually produced a request are counted;
                            // components that fell below the minimum are not.
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 获取委托买卖方向
        /// </summary>
        private char GetEntrustBs()
        {
            // Maps the EntrustBsType selection to a direction character. Any value that matches
            // none of the three options falls back to '1'.
            char entrustBs = '1';
            if (this.EntrustBsType == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0002\u0001\u0000\u0002G\u000b\f\u0001\t\u0002"))
            {
                entrustBs = '1';
            }
            else if (this.EntrustBsType == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0002\u0001\u0000\u0002G\b\b\u0001\u0005\n"))
            {
                entrustBs = '2';
            }
            else if (this.EntrustBsType == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0002\u0001\u0000\u0002G\u0005\u0007\u0002\u0007\u000e"))
            {
                entrustBs = '0';
            }
            return entrustBs;
        }

        /// <summary>
        /// 监控的篮子中该成份股是否委托
        /// </summary>
        private bool CanEntrust(BasketComponentInfo component)
        {
            // A component can be entrusted only when it is checked, has a positive EntrustAmount,
            // is not complete, and does not carry the excluded status.
            if (component.IsChecked && component.EntrustAmount > 0 && !component.IsComplete && component.Status != qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0011\u0010\u0010 \u0011\u0017\u0018"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 自动撤单倒计时
        /// </summary>
        private void OnAutoWithdrawTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Ticks are counted only while auto-withdraw is active. When the count reaches
            // maxAutowitdrawandAddCount, one withdraw-or-entrust step runs. For example, with a
            // maximum of 5, the step runs on every fifth tick.
            if (this.isAutoWithdrawing)
            {
                this.count++;
                if (this.count == this.maxAutowitdrawandAddCount)
                {
                    // The timer is stopped while the step runs and restarted only if the step did
                    // not switch auto-withdraw off. This prevents a tick from starting a second
                    // step before the first finishes.
                    this.aoutowithdrawAndAddTimer.Stop();
                    this.AutoWithdrawAndEntrust();
                    this.count = 0;
                    if (this.isAutoWithdrawing)
                    {
                        this.aoutowithdrawAndAddTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 监控的篮子中自动撤单
        /// </summary>
        private void AutoWithdrawAndEntrust()
        {
            // Three counts drive the decision: all components, components with a positive
            // EntrustAmount that are not complete, and components that are complete or carry the
            // excluded status.
            int count = this.BasketComponentDictionary.Values.Count();
            int pendingCount = this.BasketComponentDictionary.Values.Count(x => x.EntrustAmount > 0 && !x.IsComplete);
            int countComplete = this.BasketComponentDictionary.Values.Count(x => x.IsComplete || x.Status == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0011\u0010\u0010 \u0011\u0017\u0018"));
            // With nothing pending, the cycle ends. The status is one value when every component
            // is finished and another when some are not; then the timer stops and the
            // auto-withdraw flag clears.
            if (pendingCount == 0)
            {
                this.ProcessStatus = countComplete == count ? qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u000b\u000b\u001b\u0019=\u0013\u001c\u0015\u0019\u001d\u0019") : qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u000b\u000b\u001b\u0019*\u0012\u0018\u001b\u001c\u0014\u0019");
                this.AutoWithdrawAndAddContent = qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0012\u0012\u0012\u0016\u001b\u0013\u001c\u0015\u0019 =\u0019\u0015\u0017\u001b\u001c\u0015");
                this.aoutowithdrawAndAddTimer.Stop();
                this.isAutoWithdrawing = false;
                return;
            }
            // The cycle also ends when every component is complete or excluded, even if some still
            // show a positive EntrustAmount.
            if (count == countComplete)
            {
                this.ProcessStatus = qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u000b\u000b\u001b\u0019=\u0013\u001c\u0015\u0019\u001d\u0019");
                this.AutoWithdrawAndAddContent = qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0012\u0012\u0012\u0016\u001b\u0013\u001c\u0015\u0019 =\u0019\u0015\u0017\u001b\u001c\u0015");
                this.aoutowithdrawAndAddTimer.Stop();
                this.isAutoWithdrawing = false;
                return;
            }
            // Successive steps alternate. One step cancels all open entrusts through WithdrawAll,
            // and the next re-entrusts the stock basket for the current trade number, so a full
            // cycle takes two steps.
            if (this.isFirstSet)
            {
                this.isFirstSet = false;
                this.WithdrawAll();
            }
            else
            {
                this.isFirstSet = true;
                // The sentinel key stands for the trade number -1, as RefreshComponents maps it,
                // and it is never re-entrusted here.
                if (this.TradeNoInfo.TradeNoKey != qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0013\u0014\"")) //-1为自选股
                {
                    this.BatchEntrust(int.Parse(this.TradeNoInfo.TradeNoKey), false);
                }
            }
        }

        /// <summary>
        /// 撤单所有未成委托
        /// </summary>
        private int WithdrawAll()
        {
            // Returns the number of cancel requests sent. It returns 0 for the sentinel key or
            // when the trade number has no cached record.
            int count = 0;
            if (this.TradeNoInfo.TradeNoKey == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0013\u0014\""))
            {
                return count;
            }
            int tradeNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            BasketTradeInfo tradeInfo;
            if (this.basketTradeInfoDic.TryGetValue(tradeNo, out tradeInfo))
            {
                BasketEntrustKey[] keys = tradeInfo.EntrustNoDictionary.Keys.ToArray();
                for (int index = 0; index < keys.Length; index++)
                {
                    EntrustQryResponse entrust = tradeInfo.EntrustNoDictionary[keys[index]];
                    ComponentCodeKey codeKey = new ComponentCodeKey(entrust.StockCode, entrust.ExchangeType);
                    BasketComponentInfo component;
                    // An entrust is cancelled only if its component is still in the displayed
                    // dictionary, is checked there, and the entrust reports CanCancel. Entrusts of
                    // unchecked components stay open.
                    if (this.BasketComponentDictionary.TryGetValue(codeKey, out component) && component.IsChecked && entrust.CanCancel)
                    {
                        int requestId = RequestId.New();
                        // An entrust of type '0' is cancelled as an ordinary withdraw for the
                        // securities user. Other types are cancelled as margin withdraws for the
                        // credit user, using the credit station and entrust way.
                        if (entrust.EntrustType == '0')
                        {
                            WithdrawRequest request = new WithdrawRequest(base.SecuUser)
                            {
                                EntrustNo = entrust.EntrustNo,
                                EntrustProp = qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\f\u0005\u0002\u0007\u0013\u0006"),
                                ExchangeType = entrust.ExchangeType
                            };
                            request.PtEntrustSrc = base.TradeMenuId;
                            request.OpStation = this.OpStationType;
                            request.OpEntrustWay = this.MenuEntrustWayInfo;
                            WithdrawRequest withdrawRequest = request;
                            this.WithdrawAsync(withdrawRequest, requestId);
                        }
                        else
                        {
                            // The margin withdraw reuses the original entrust's property, type,
                            // direction and exchange, and takes its asset property from the credit
                            // user.
                            MarginWithdrawRequest request = new MarginWithdrawRequest(base.CreUser)
                            {
                                EntrustNo = entrust.EntrustNo,
                                EntrustProp = entrust.EntrustProp,
                                AssetProp = base.CreUser.AssetProp,
                                EntrustType = entrust.EntrustType,
                                EntrustBS = entrust.EntrustBS,
                                ExchangeType = entrust.ExchangeType
                            };
                            request.PtEntrustSrc = base.TradeMenuId;
                            request.OpStation = this.creditOpStation;
                            request.OpEntrustWay = this.creditEntrustWay;
                            MarginWithdrawRequest marginWithdrawRequest = request;
                            this.MarginWithdrawAsync(marginWithdrawRequest, requestId);
                        }
                        count++;
                    }
                }
                return count;
            }
            return count;
        }

        /// <summary>
        /// 刷新主表数据源
        /// </summary>
        private void RefreshBasketProcessInfos(bool onlyUnfinished)
        {
            // Rebuilds the table rows from every cached trade. For each trade it totals
            // BusinessBalance from the stored entrusts into buy and sell balances.
            List<BasketProcessInfo> processInfos = new List<BasketProcessInfo>();
            int[] tradeNos = this.basketTradeInfoDic.Keys.ToArray();
            foreach (int tradeNo in tradeNos)
            {
                // Trade numbers of zero or below, such as -1, are left out of the table.
                if (tradeNo <= 0)
                {
                    continue;
                }
                BasketTradeInfo tradeInfo = this.basketTradeInfoDic[tradeNo];
                BasketProcessInfo processInfo = tradeInfo.BasketProcessInfo;
                double buyBalance = 0;
                double sellBalance = 0;
                var entrustNoDictionary = tradeInfo.EntrustNoDictionary;
                // Entrusts with EntrustBS '1' add to the buy balance, and every other direction
                // adds to the sell balance. For example, buys of 1000 and 500 and one sell of 300
                // give 1500 and 300.
                foreach (BasketEntrustKey entrustKey in tradeInfo.EntrustNoDictionary.Keys.ToArray())
                {
                    EntrustQryResponse entrust = entrustNoDictionary[entrustKey];
                    if (entrust.EntrustBS == '1')
                    {
                        buyBalance += entrust.BusinessBalance;
                    }
                    else
                    {
                        sellBalance += entrust.BusinessBalance;
                    }
                }
                processInfo.BuyBalance = buyBalance;
                processInfo.SellBalance = sellBalance;
                // When onlyUnfinished is set, only trades whose CompleteCount differs from
                // EntrustCount are kept. Balances are still written to every trade first.
                if (!onlyUnfinished || processInfo.CompleteCount != processInfo.EntrustCount)
                {
                    processInfos.Add(processInfo);
                }
            }
            // A new collection instance is assigned rather than the old one being edited, so the
            // property setter receives a fresh list each time.
            this.BasketProcessInfos = new ObservableCollection<BasketProcessInfo>(processInfos);
        }

        /// <summary>
        /// 刷新当前监控篮子的成分股
        /// </summary>
        private void RefreshComponents()
        {
            // Returns without doing anything when no basket is selected or the basket key is
            // empty. Otherwise it loads the cached components for the current trade number.
            if (this.BasketInfo == null || string.IsNullOrEmpty(this.BasketInfo.BasketKey))
            {
                return;
            }
            // The sentinel key becomes trade number -1, and any other key must parse as an
            // integer.
            int tradeNo = this.TradeNoInfo.TradeNoKey == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0013\u0014\"") ? -1 : int.Parse(this.TradeNoInfo.TradeNoKey);
            BasketTradeInfo tradeInfo;
            if (this.basketTradeInfoDic.TryGetValue(tradeNo, out tradeInfo))
            {
                this.LoadAndRefreshComponents(tradeInfo.BasketComponentDictionary);
            }
        }

        /// <summary>
        /// 委托价格类型变更后重算委托价格与数量
        /// </summary>
        private void UpdateEntrustPriceType()
        {
            // Picks the component set for the current trade and recomputes each component's price
            // and amount under the current EntrustPriceType. For a numbered trade, it also stores
            // the new price type in the cached trade parameters.
            if (this.TradeNoInfo == null)
            {
                return;
            }
            Dictionary<ComponentCodeKey, BasketComponentInfo> components = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            BasketTradeInfo tradeInfo;
            if (this.TradeNoInfo.TradeNoKey == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0013\u0014\""))
            {
                if (this.basketTradeInfoDic.TryGetValue(-1, out tradeInfo))
                {
                    components = tradeInfo.BasketComponentDictionary;
                }
            }
            else if (!this.mWr57ypn0F)
            {
                if (this.basketTradeInfoDic.TryGetValue(int.Parse(this.TradeNoInfo.TradeNoKey), out tradeInfo))
                {
                    tradeInfo.BasketTradePramInfo.EntrustPriceType = this.EntrustPriceType;
                    components = tradeInfo.BasketComponentDictionary;
                }
            }
            // When the sentinel key has no -1 record, or neither branch applies, the loop runs
            // over an empty dictionary and changes nothing.
            foreach (ComponentCodeKey key in components.Keys.ToArray())
            {
                BasketComponentInfo component = components[key];
                // The price type is written before the status check, so components with the
                // excluded status still record it but keep their old price and amount.
                component.EntrustPriceType = this.EntrustPriceType;
                if (component.Status == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0011\u0010\u0010 \u0011\u0017\u0018"))
                {
                    continue;
                }
                component.EntrustPrice = this.ExceedPrice(component);
                component.EntrustAmount = this.ExceedAmount(component);
                BasketComponentInfo current;
                // The recomputed values are copied onto the matching displayed component; keys
                // that are not displayed are updated only in the cache.
                if (this.BasketComponentDictionary.TryGetValue(key, out current))
                {
                    current.EntrustPriceType = component.EntrustPriceType;
                    current.EntrustPrice = component.EntrustPrice;
                    current.EntrustAmount = component.EntrustAmount;
                }
            }
        }

        /// <summary>
        /// 重算自选股篮子的委托价格与数量
        /// </summary>
        private void UpdateOptionalEntrustPrice()
        {
            // Recomputes price and amount for the trade -1 components, skipping the excluded
            // status, and copies the new values onto the displayed components. It returns early
            // when there is no TradeNoInfo or no -1 record.
            if (this.TradeNoInfo == null)
            {
                return;
            }
            BasketTradeInfo tradeInfo;
            if (!this.basketTradeInfoDic.TryGetValue(-1, out tradeInfo))
            {
                return;
            }
            var components = tradeInfo.BasketComponentDictionary;
            foreach (ComponentCodeKey key in components.Keys.ToArray())
            {
                BasketComponentInfo component = components[key];
                if (component.Status == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0011\u0010\u0010 \u0011\u0017\u0018"))
                {
                    continue;
                }
                component.EntrustPrice = this.ExceedPrice(component);
                component.EntrustAmount = this.ExceedAmount(component);
                BasketComponentInfo current;
                if (this.BasketComponentDictionary.TryGetValue(key, out current))
                {
                    current.EntrustPrice = component.EntrustPrice;
                    current.EntrustAmount = component.EntrustAmount;
                }
            }
        }

        /// <summary>
        /// 按权重与委托总金额重算自选股篮子的委托数量
        /// </summary>
        private void UpdateOptionalEntrustAmount()
        {
            // Recomputes each trade -1 component's quantity from the basket amount, then caps it
            // by the sellable amount, offsets it by holdings, and passes it through
            // ConvertEntrustAmount with the account type chosen as in EntrustStockBasket.
            if (this.TradeNoInfo == null)
            {
                return;
            }
            BasketTradeInfo tradeInfo;
            if (!this.basketTradeInfoDic.TryGetValue(-1, out tradeInfo))
            {
                return;
            }
            var components = tradeInfo.BasketComponentDictionary;
            foreach (ComponentCodeKey key in components.Keys.ToArray())
            {
                BasketComponentInfo component = components[key];
                if (component.Status == qCFpgTgpsKvKJDVEh3P.dcp7Izua8("\u0011\u0010\u0010 \u0011\u0017\u0018"))
                {
                    continue;
                }
                NodeType accountType = SecuUser.NodeType;
                if (component.BasketEntrustType.EntrustType != '0' && CreUser != null)
                {
                    accountType = CreUser.NodeType;
                }
                int amount;
                // For this entrust type, the quantity is AmountWeight times BasketAmount, floored.
                // For example, a weight of 300 and a basket amount of 10 give 3000.
                if (this.EntrustType == xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(12290))
                {
                    amount = (int)Math.Floor(Convert.ToDouble(component.AmountWeight * this.BasketAmount));
                }
                else if (DoubleHelper.DoubleGreaterThan(component.EntrustPrice, 0))
                {
                    // Otherwise the basket amount is split by AbsoluteWeight and divided by price,
                    // then floored. For example, 100000 × 0.05 / 12.5 gives 400. A price that is
                    // not positive gives 0.
                    amount = (int)Math.Floor(Convert.ToDouble(this.BasketAmount * component.AbsoluteWeight / (double)component.EntrustPrice));
                }
                else
                {
                    amount = 0;
                }
                // When the entrust type is in the listed set and EntrustBS is '2', the quantity is
                // capped at EnableAmount. For example, 400 with an EnableAmount of 300 becomes
                // 300.
                if (xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(12434).Contains(component.BasketEntrustType.EntrustType.ToString()) && component.BasketEntrustType.EntrustBS == '2')
                {
                    amount = amount > component.EnableAmount ? component.EnableAmount : amount;
                }
                // With IsPosition set on a '1' direction, current holdings are subtracted. For
                // example, 400 minus a holding of 150 gives 250, and a holding of 500 gives 0.
                if (this.IsPosition && component.BasketEntrustType.EntrustBS == '1')
                {
                    amount = component.HoldAmount > amount ? 0 : amount - component.HoldAmount;
                }
                component.EntrustAmount = this.ConvertEntrustAmount(amount, component, accountType);
                BasketComponentInfo current;
                if (this.BasketComponentDictionary.TryGetValue(key, out current))
                {
                    current.EntrustAmount = component.EntrustAmount;
                }
            }
        }
    }
}
