/*
 * Works out order quantities and prices for the components of a basket trade, narrows the
 * component list by the enabled exclusions, and builds the basket, entrust and position lists the
 * view binds to. Quantities come from GetComponentEntrustAmount or ExceedAmount. Both pass their
 * raw share count to ConvertEntrustAmount, which rounds down to the market's step and zeroes
 * anything below the minimum. ExceedPrice applies the over-price offset and the limit clamps. The
 * filter methods deep-copy a source dictionary and drop excluded keys. FilterSearchUnfinished and
 * FilterSearchProvenUnDone then reconcile the shared BasketComponentDictionary in place and queue
 * RefreshComponentView on the UI thread, while FilterSearch returns its copies.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.Core;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Linq;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 计算下单数量
        /// </summary>
        private void GetComponentEntrustAmount(bool b)
        {
            // Only the basket-trade entry stored under key -1 is recalculated; without such an
            // entry the method changes nothing.
            if (basketTradeInfoDic.TryGetValue(-1, out BasketTradeInfo basketTradeInfo))
            {
                var componentDictionary = basketTradeInfo.BasketComponentDictionary;
                var keys = componentDictionary.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    var value = componentDictionary[keys[i]];
                    // Only components whose Status is not the string MarketStatus gives for a
                    // missing or stopped quote, and whose EntrustBS is '1', get a new amount;
                    // every other component keeps its EntrustAmount.
                    if (value.Status != "等待报价" && value.BasketEntrustType.EntrustBS == '1')
                    {
                        int temp;
                        if (b)
                        {
                            // With b true, the component's current EntrustAmount is reduced by
                            // HoldAmount and floored at zero; e.g. 1000 with 300 held gives 700,
                            // and 1000 with 1200 held gives 0.
                            temp = value.EntrustAmount <= value.HoldAmount ? 0 : value.EntrustAmount - value.HoldAmount;
                        }
                        else if (EntrustType == "权重")
                        {
                            // In weight mode the share count is AmountWeight times BasketAmount,
                            // floored; e.g. weight 0.05 and BasketAmount 20000 give 1000 before
                            // lot rounding.
                            temp = (int)Math.Floor(Convert.ToDouble(value.AmountWeight * BasketAmount));
                        }
                        else
                        {
                            // Otherwise BasketAmount times AbsoluteWeight is divided by the price
                            // and floored, e.g. 100000 × 0.1 ÷ 12.5 = 800; a price that is not
                            // above zero yields 0, so there is no division by zero.
                            temp = DoubleHelper.DoubleGreaterThan(value.EntrustPrice, 0)
                                    ? (int)Math.Floor(Convert.ToDouble(BasketAmount * value.AbsoluteWeight / value.EntrustPrice))
                                    : 0;
                        }

                        // Lot rules use SecuUser's node type unless EntrustType is not '0' and
                        // CreUser exists. ExceedAmount and GetPositionInfo choose the node type
                        // the same way.
                        var nodeType = SecuUser.NodeType;
                        if (value.BasketEntrustType.EntrustType != '0' && CreUser != null)
                            nodeType = CreUser.NodeType;
                        // The rounded amount is written to the basket-trade component and, if the
                        // same key is present, to BasketComponentDictionary. The filter methods
                        // store deep copies there, so these are separate objects and the second
                        // write keeps the displayed entry in step.
                        value.EntrustAmount = ConvertEntrustAmount(temp, value, nodeType);
                        if (BasketComponentDictionary.TryGetValue(keys[i], out BasketComponentInfo component))
                        {
                            component.EntrustAmount = value.EntrustAmount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 核对持仓筛选未成交成分股
        /// </summary>
        private void FilterSearchUnfinished(Dictionary<ComponentCodeKey, BasketComponentInfo> originalDictionary, List<ComponentCodeKey> unfinishedList, List<ComponentCodeKey> haltList, List<ComponentCodeKey> riseList, List<ComponentCodeKey> downList)
        {
            // The flag is set only when some enabled exclusion has a non-empty list. Without it
            // the method returns without touching BasketComponentDictionary or queuing a refresh.
            bool flag = false;
            if (IsComponentUnFinished && unfinishedList.Count > 0)
            {
                flag = true;
            }

            if (IsExceptHalt && haltList.Count > 0)
            {
                flag = true;
            }
            if (IsExceptRise && riseList.Count > 0)
            {
                flag = true;
            }
            if (IsExceptDown && downList.Count > 0)
            {
                flag = true;
            }
            if (flag)
            {
                Dictionary<ComponentCodeKey, BasketComponentInfo> selectDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
                var originalKeys = originalDictionary.Keys.ToArray();
                foreach (var key in originalKeys)
                {
                    // Each value is deep-copied, so later removals and edits of the selection
                    // leave originalDictionary's objects alone; an entry whose DeepCopy returns
                    // null is left out.
                    var basketInfo = originalDictionary[key].DeepCopy();
                    if (!selectDictionary.ContainsKey(key) && basketInfo != null)
                        selectDictionary.Add(key, basketInfo);
                }

                // Each enabled exclusion removes the keys in its list. A key listed in several
                // lists is removed once, and keys missing from the selection are ignored.
                if (IsComponentUnFinished)
                {
                    foreach (ComponentCodeKey key in unfinishedList)
                    {
                        if (selectDictionary.ContainsKey(key))
                            selectDictionary.Remove(key);
                    }
                }

                if (IsExceptHalt)
                {
                    foreach (ComponentCodeKey key in haltList)
                    {
                        if (selectDictionary.ContainsKey(key))
                            selectDictionary.Remove(key);
                    }
                }

                if (IsExceptRise)
                {
                    foreach (ComponentCodeKey key in riseList)
                    {
                        if (selectDictionary.ContainsKey(key))
                            selectDictionary.Remove(key);
                    }
                }

                if (IsExceptDown)
                {
                    foreach (ComponentCodeKey key in downList)
                    {
                        if (selectDictionary.ContainsKey(key))
                            selectDictionary.Remove(key);
                    }
                }

                //添加相对不同的Key值
                var selectKeys = selectDictionary.Keys.ToArray();
                // Selected keys missing from BasketComponentDictionary are added with their
                // copies. Keys already present keep their existing object, so state set on it
                // earlier, such as an EntrustAmount, is kept.
                for (int i = 0; i < selectKeys.Length; i++)
                {
                    if (!BasketComponentDictionary.ContainsKey(selectKeys[i]))
                    {
                        BasketComponentDictionary.Add(selectKeys[i], selectDictionary[selectKeys[i]]);
                    }
                }
                //移除相对不同的Key值
                var componentKeys = BasketComponentDictionary.Keys.ToArray();
                // Keys not in the selection are then removed, leaving BasketComponentDictionary
                // with exactly the selected keys while remaining the same dictionary instance.
                for (int i = 0; i < componentKeys.Length; i++)
                {
                    if (!selectDictionary.ContainsKey(componentKeys[i]))
                    {
                        BasketComponentDictionary.Remove(componentKeys[i]);
                    }
                }
                // The refresh is queued asynchronously, so the view is rebuilt after this method
                // returns and after the dictionary already holds its final keys.
                Execute.OnUIThreadAsync(RefreshComponentView);
            }
        }

        /// <summary>
        /// 核对持仓筛选剔除停牌成分股
        /// </summary>
        private Dictionary<ComponentCodeKey, BasketComponentInfo> FilterSearch(Dictionary<ComponentCodeKey, BasketComponentInfo> originalDictionary, List<ComponentCodeKey> haltList, List<ComponentCodeKey> riseList, List<ComponentCodeKey> downList)
        {
            // Unlike FilterSearchUnfinished there is no unfinished list here, and
            // BasketComponentDictionary is not touched; the filtered copies are returned to the
            // caller.
            bool flag = false;
            if (IsExceptHalt && haltList.Count > 0)
            {
                flag = true;
            }
            if (IsExceptRise && riseList.Count > 0)
            {
                flag = true;
            }
            if (IsExceptDown && downList.Count > 0)
            {
                flag = true;
            }

            // The copy is made before the flag is checked, so even when no exclusion applies the
            // caller gets new objects, not the originals.
            Dictionary<ComponentCodeKey, BasketComponentInfo> selectDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            var originalKeys = originalDictionary.Keys.ToArray();
            foreach (var key in originalKeys)
            {
                var basketInfo = originalDictionary[key].DeepCopy();
                if (!selectDictionary.ContainsKey(key) && basketInfo != null)
                    selectDictionary.Add(key, basketInfo);
            }
            if (!flag)
            {
                return selectDictionary;
            }

            // Removals mirror FilterSearchUnfinished: each enabled exclusion drops its listed
            // keys, and absent keys are skipped.
            if (IsExceptHalt)
            {
                foreach (ComponentCodeKey key in haltList)
                {
                    if (selectDictionary.ContainsKey(key))
                        selectDictionary.Remove(key);
                }
            }

            if (IsExceptRise)
            {
                foreach (ComponentCodeKey key in riseList)
                {
                    if (selectDictionary.ContainsKey(key))
                        selectDictionary.Remove(key);
                }
            }
            if (IsExceptDown)
            {
                foreach (ComponentCodeKey key in downList)
                {
                    if (selectDictionary.ContainsKey(key))
                        selectDictionary.Remove(key);
                }
            }
            return selectDictionary;
        }
        /// <summary>
        /// 仅核对成交完核对
        /// </summary>
        private void FilterSearchProvenUnDone(Dictionary<ComponentCodeKey, BasketComponentInfo> originalDictionary)
        {
            // Instead of caller-supplied lists, exclusions here come from each component's own
            // IsComplete and Status values.
            Dictionary<ComponentCodeKey, BasketComponentInfo> selectDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            var originalKeys = originalDictionary.Keys.ToArray();
            foreach (var key in originalKeys)
            {
                var basketInfo = originalDictionary[key].DeepCopy();
                if (!selectDictionary.ContainsKey(key) && basketInfo != null)
                    selectDictionary.Add(key, basketInfo);
            }

            // Conditions are read from originalDictionary's objects, not the copies. The four
            // checks are independent, so any one enabled match removes the key.
            for (int i = 0; i < originalKeys.Length; i++)
            {
                ComponentCodeKey currKey = originalKeys[i];
                BasketComponentInfo currValue = originalDictionary[currKey];
                //剔除已完成数据
                if (IsComponentUnFinished && currValue.IsComplete)
                {
                    if (selectDictionary.ContainsKey(currKey))
                        selectDictionary.Remove(currKey);
                }

                //剔除停牌的股票
                if (IsExceptHalt && currValue.Status == "等待报价")
                {
                    // This Status string is the one MarketStatus returns for a null or stopped
                    // snapshot, so a component with no quote yet is excluded along with halted
                    // ones.
                    if (selectDictionary.ContainsKey(currKey))
                        selectDictionary.Remove(currKey);
                }

                //剔除涨停的股票
                if (IsExceptRise && currValue.Status == "未涨停")
                {
                    // This Status string is the one MarketStatus returns when the snapshot reports
                    // IsLimitUp.
                    if (selectDictionary.ContainsKey(currKey))
                        selectDictionary.Remove(currKey);
                }

                //剔除跌停的股票
                if (IsExceptDown && currValue.Status == "未跌停")
                {
                    // This Status string is the one MarketStatus returns when the snapshot reports
                    // IsLimitDown and not IsLimitUp.
                    if (selectDictionary.ContainsKey(currKey))
                        selectDictionary.Remove(currKey);
                }
            }

            //添加相对不同的Key值
            var selectKeys = selectDictionary.Keys.ToArray();
            // Same in-place reconciliation as FilterSearchUnfinished: missing keys are added with
            // copies, existing entries keep their objects, and extra keys are removed.
            for (int i = 0; i < selectKeys.Length; i++)
            {
                if (!BasketComponentDictionary.ContainsKey(selectKeys[i]))
                {
                    BasketComponentDictionary.Add(selectKeys[i], selectDictionary[selectKeys[i]]);
                }
            }
            //移除相对不同的Key值
            var componentKeys = BasketComponentDictionary.Keys.ToArray();
            for (int i = 0; i < componentKeys.Length; i++)
            {
                if (!selectDictionary.ContainsKey(componentKeys[i]))
                {
                    BasketComponentDictionary.Remove(componentKeys[i]);
                }
            }
            // Unlike FilterSearchUnfinished, the refresh is queued on every call, even when no
            // component was excluded.
            Execute.OnUIThreadAsync(RefreshComponentView);
        }

        /// <summary>
        /// 金额转数量,科创板,创业板,深证A股不能交易零股
        /// </summary>
        private int ConvertEntrustAmount(int amount, BasketComponentInfo value, NodeType nodeType)
        {
            int AmountMin;
            int AmountStep;
            // For ComponentMarket "HA" or "SZ-SME", the snapshot's SharesPerHand is both the
            // minimum and the step. With no snapshot, or a lot size that is not positive, 500 is
            // used for both.
            if (value.ComponentMarket == "HA" || value.ComponentMarket == "SZ-SME")
            {
                if (value.Snapshot != null && value.Snapshot.SharesPerHand > 0)
                {
                    AmountMin = value.Snapshot.SharesPerHand;
                    AmountStep = value.Snapshot.SharesPerHand;
                }

                else
                {
                    AmountMin = 500;
                    AmountStep = 500;
                }
            }
            else
            {
                // In the other markets the stock type stays "SH-A" unless a snapshot exists, in
                // which case it comes from the snapshot's MarketCode. That type is then passed to
                // TradeHelper with the market and node type.
                var stockType = "SH-A";
                if (value.Snapshot != null)
                {
                    stockType = MarketExchangeTypeHelper.MarketCodeToStockType(value.Snapshot.MarketCode);
                }

                AmountMin = TradeHelper.GetAmountMin(stockType, value.ComponentMarket, nodeType);
                // The step and the minimum both use the nodeType passed in, which may be the
                // credit account's.
                AmountStep = TradeHelper.GetAmountStep(stockType, value.ComponentMarket, nodeType);
            }

            //按交易单位向下取整
            int result = Utility.Round(amount, AmountStep, RoundType.Down);
            //不足最低交易数量时，设为0，将会显示报单数量不正确
            result = result < AmountMin ? 0 : result;

            // With step 100 and minimum 100, an input of 1250 becomes 1200 and 80 becomes 0. With
            // step 1 and minimum 200, an input of 150 stays 150 after rounding but is then set to
            // 0.
            return result;
        }

        /// <summary>
        /// 超价
        /// </summary>
        private double ExceedPrice(BasketComponentInfo value)
        {
            // The book key depends on both the price type and EntrustBS; it is only read when a
            // snapshot exists and the price type is not custom.
            var quoteKey = QuoteHelper.GetHandicapKey(value.EntrustPriceType, value.BasketEntrustType.EntrustBS);
            double handicapPrice;
            // For the custom price type, or with no snapshot, the component's own EntrustPrice is
            // used instead of a book price, and for it no offset or limit clamp is applied
            // later.
            if (value.EntrustPriceType == BasketEntrustPriceEnum.CustomizePrice.ToString() || value.Snapshot == null)
                handicapPrice = value.EntrustPrice;
            else
                handicapPrice = value.Snapshot.GetHandicapPrice(quoteKey);

            // A zero price, for example from an empty book level or a zero custom price, falls
            // back to the snapshot's PreClose when a snapshot exists; without a snapshot it stays
            // 0.
            if (DoubleHelper.DoubleEquals(handicapPrice, 0) && value.Snapshot != null)
                handicapPrice = Convert.ToDouble(value.Snapshot.PreClose);

            if (value.EntrustPriceType != BasketEntrustPriceEnum.CustomizePrice.ToString())
            {
                // For EntrustBS '1' the offset is added. In "价格" mode it is OverPriceValue ticks
                // of EntrustPriceInterval, e.g. 10.00 + 2 × 0.01 = 10.02; otherwise it is a
                // percentage, e.g. 1 gives 10.10. A null OverPriceValue counts as 0, and the
                // result is capped at UpPrice when UpPrice is positive.
                if (value.BasketEntrustType.EntrustBS == '1')
                {
                    if (OverPriceType == "价格")
                        handicapPrice += (OverPriceValue ?? 0) * value.EntrustPriceInterval;
                    else
                        handicapPrice += handicapPrice * (OverPriceValue ?? 0) / 100;
                    if (value.EntrustPriceType != BasketEntrustPriceEnum.CustomizePrice.ToString() && value.Snapshot != null && value.Snapshot.UpPrice > 0)
                        handicapPrice = DoubleHelper.DoubleGreaterThan(handicapPrice, (double)value.Snapshot.UpPrice)
                                                ? (double)value.Snapshot.UpPrice
                                                : handicapPrice;
                }
                else
                {
                    // For other EntrustBS values a positive OverPriceValue is subtracted, e.g.
                    // 10.00 − 2 × 0.01 = 9.98. A zero or negative value is added, which leaves
                    // zero unchanged and also lowers the price for a negative one. The result is
                    // then floored at DownPrice when DownPrice is positive.
                    if (DoubleHelper.DoubleGreaterThan(OverPriceValue ?? 0, 0))
                    {
                        if (OverPriceType == "价格")
                            handicapPrice -= (OverPriceValue ?? 0) * value.EntrustPriceInterval;
                        else
                            handicapPrice -= handicapPrice * (OverPriceValue ?? 0) / 100;
                    }
                    else
                    {
                        if (OverPriceType == "价格")
                            handicapPrice += (OverPriceValue ?? 0) * value.EntrustPriceInterval;
                        else
                            handicapPrice += handicapPrice * (OverPriceValue ?? 0) / 100;
                    }

                    if (value.EntrustPriceType != BasketEntrustPriceEnum.CustomizePrice.ToString() && value.Snapshot != null && value.Snapshot.DownPrice > 0)
                        handicapPrice = DoubleHelper.DoubleLessThan(handicapPrice, (double)value.Snapshot.DownPrice)
                                                ? (double)value.Snapshot.DownPrice
                                                : handicapPrice;
                }
            }

            // A negative result becomes 0. Any other result is rounded to PricePrecision decimals
            // through decimal, whose default Round is banker's rounding, so 10.125 at two places
            // gives 10.12 and 10.135 gives 10.14.
            handicapPrice = DoubleHelper.DoubleLessThan(handicapPrice, 0) ? 0 : Convert.ToDouble(Decimal.Round((decimal)handicapPrice, value.PricePrecision));
            return handicapPrice;
        }

        /// <summary>
        /// 获取状态
        /// </summary>
        /// <param name="snapshot">行情对象</param>
        /// <returns></returns>
        private string MarketStatus(QuoteSnapshot snapshot)
        {
            // The order of checks matters. A stopped snapshot gets the same status as a missing
            // one even when it is at a limit, and limit up is tested before limit down. The
            // returned strings are compared verbatim by GetComponentEntrustAmount and
            // FilterSearchProvenUnDone, so changing them changes those checks.
            if (snapshot == null)
            {
                return "等待报价";
            }
            else if (snapshot.IsStopt())
            {
                return "等待报价";
            }
            else if (snapshot.IsLimitUp())
            {
                return "未涨停";
            }
            else if (snapshot.IsLimitDown())
            {
                return "未跌停";
            }
            else
            {
                return "报价";
            }
        }

        /// <summary>
        /// 计算股票下单数量
        /// </summary>
        /// <param name="value">成分股对象</param>
        /// <returns></returns>
        private int ExceedAmount(BasketComponentInfo value)
        {
            var entrustAmount = value.EntrustAmount;
            // Amounts are only recalculated for the basket not yet submitted; for a submitted
            // batch the stored EntrustAmount is returned unchanged.
            if (this.TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                // The base share count uses the same weight or price formula as
                // GetComponentEntrustAmount, recomputed from BasketAmount rather than from the
                // stored amount.
                if (EntrustType == "权重")
                {
                    entrustAmount = (int)Math.Floor(Convert.ToDouble(value.AmountWeight * BasketAmount));
                }
                else
                {
                    entrustAmount = DoubleHelper.DoubleGreaterThan(value.EntrustPrice, 0)
                                    ? (int)Math.Floor(Convert.ToDouble(BasketAmount * value.AbsoluteWeight / value.EntrustPrice))
                                    : 0;
                }
                // With IsPosition set and EntrustBS '1', held shares are taken off and the result
                // is floored at zero; e.g. 800 computed with 300 held gives 500.
                if (IsPosition && value.BasketEntrustType.EntrustBS == '1')
                {
                    entrustAmount = value.HoldAmount >= entrustAmount ? 0 : entrustAmount - value.HoldAmount;
                }
                var nodeType = SecuUser.NodeType;
                if (value.BasketEntrustType.EntrustType != '0' && CreUser != null)
                    nodeType = CreUser.NodeType;
                // For EntrustType '3', '4', '5' or '6' with EntrustBS '2', the amount is capped at
                // EnableAmount before lot rounding. For example, 800 with 550 enable and step 100
                // becomes 550, then 500.
                if ("3456".Contains(value.BasketEntrustType.EntrustType.ToString()) && value.BasketEntrustType.EntrustBS == '2')
                {
                    entrustAmount = entrustAmount > value.EnableAmount ? value.EnableAmount : entrustAmount;
                }
                entrustAmount = this.ConvertEntrustAmount(entrustAmount, value, nodeType);
            }
            return entrustAmount;
        }

        /// <summary>
        /// 增强转换类
        /// </summary>
        /// <param name="qryRequest"></param>
        /// <returns></returns>
        private EntrustQryResponse ConvertAdd(MarginEntrustQryResponse qryRequest)
        {
            // Each listed property is copied one to one. Properties of MarginEntrustQryResponse
            // not named here are not carried over, so a new field must be added here to reach the
            // entrust list.
            var entrustQry = new EntrustQryResponse()
            {
                RequestId = qryRequest.RequestId,
                ExchangeType = qryRequest.ExchangeType,
                FundAccount = qryRequest.FundAccount,
                StockAccount = qryRequest.StockAccount,
                StockCode = qryRequest.StockCode,
                EntrustBS = qryRequest.EntrustBS,
                BusinessPrice = qryRequest.BusinessPrice,
                BusinessAmount = qryRequest.BusinessAmount,
                EntrustNo = qryRequest.EntrustNo,
                StockName = qryRequest.StockName,
                ReportNo = qryRequest.ReportNo,
                EntrustProp = qryRequest.EntrustProp,
                OrderId = qryRequest.OrderId,
                OrigOrderId = qryRequest.OrigOrderId,
                BatchNo = qryRequest.BatchNo,
                CancelInfo = qryRequest.CancelInfo,
                EntrustAmount = qryRequest.EntrustAmount,
                EntrustDate = qryRequest.EntrustDate,
                EntrustPrice = qryRequest.EntrustPrice,
                EntrustStatus = qryRequest.EntrustStatus,
                EntrustTime = qryRequest.EntrustTime,
                EntrustType = qryRequest.EntrustType,
                InitDate = qryRequest.InitDate,
                ReportTime = qryRequest.ReportTime,
                WithdrawAmount = qryRequest.WithdrawAmount,
                BusinessBalance = qryRequest.BusinessBalance,
                StockType = qryRequest.StockType,
                ClientName = qryRequest.ClientName,
                CancelFlag = qryRequest.CancelFlag,
                AccountCode = qryRequest.AccountCode,
                AssetNo = qryRequest.AssetNo,
            };
            return entrustQry;
        }

        /// <summary>
        /// 篮子交易单委托查
        /// </summary>
        private void EntrustQueryByTradeNo(int batchNo)
        {
            // An unknown batchNo leaves EntrustNoInfos as it was. Otherwise a new collection
            // replaces the old one rather than being edited in place.
            if (basketTradeInfoDic.TryGetValue(batchNo, out BasketTradeInfo basketTradeInfo))
            {
                var shownEntrusts = new List<EntrustQryResponse>();
                var entrustNoKeys = basketTradeInfo.EntrustNoDictionary.Keys.ToArray();
                for (int i = 0; i < entrustNoKeys.Length; i++)
                {
                    var response = basketTradeInfo.EntrustNoDictionary[entrustNoKeys[i]];
                    // The selected filter decides which EntrustStatus codes pass: "全部" takes every
                    // entrust, each other case tests membership in its code string, and an
                    // unrecognized selection produces an empty list.
                    switch (SelectedEntrustStatus)
                    {
                        case "全部":
                            shownEntrusts.Add(response);
                            break;
                        case "未成交":
                            {
                                if ("abcgj".Contains(response.EntrustStatus))
                                {
                                    shownEntrusts.Add(response);
                                }
                                break;
                            }
                        case "成交":
                            {
                                if ("fpm".Contains(response.EntrustStatus))
                                {
                                    shownEntrusts.Add(response);
                                }
                                break;
                            }
                        case "部撤":
                            {
                                if ("q".Contains(response.EntrustStatus))
                                {
                                    shownEntrusts.Add(response);
                                }
                                break;
                            }

                        default:
                            break;
                    }


                }
                //根据不同过滤条件查询出委托信息
                EntrustNoInfos = new ObservableCollection<EntrustQryResponse>(shownEntrusts);
            }

        }

        /// <summary>
        /// 获取篮子对象
        /// </summary>
        private void GetBasketKey()
        {
            // For the current basket, one entry is built per basketComponentInfoSourceCache key,
            // with the key used as both key and name. A null or empty cache clears both the
            // selection and the list.
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                if (basketComponentInfoSourceCache == null || basketComponentInfoSourceCache.Count() == 0)
                {
                    BasketInfo = null;
                    this.BasketInfos = new ObservableCollection<BasketInfo>();
                    return;
                }
                var basketInfos = basketComponentInfoSourceCache.Keys.Select(key => new BasketInfo()
                {
                    BasketKey = key,
                    BasketName = key
                }).ToList();

                // The first entry in the cache's key enumeration becomes the selected basket.
                BasketInfo = basketInfos[0];
                this.BasketInfos = new ObservableCollection<BasketInfo>(basketInfos);
            }
            else
            {
                // Every key other than the current basket's is parsed as a batch number, so a key that is not a
                // number throws here. An unknown batch leaves the current selection unchanged.
                var batchNo = int.Parse(TradeNoInfo.TradeNoKey);
                if (basketTradeInfoDic.TryGetValue(batchNo, out BasketTradeInfo basketTradeInfo))
                {
                    // For a submitted batch, the list holds just the one basket recorded in that
                    // batch's parameters, and it is selected.
                    var basketTradePramInfo = basketTradeInfo.BasketTradePramInfo;
                    var basketInfos = new List<BasketInfo>()
                    {
                        new BasketInfo() { BasketKey=basketTradePramInfo.BasketKey,BasketName= basketTradePramInfo.BasketName}
                    };
                    this.BasketInfos = new ObservableCollection<BasketInfo>(basketInfos);
                    BasketInfo = basketInfos[0];
                }
            }
        }

        /// <summary>
        /// 订阅行情
        /// </summary>
        /// <param name="QuoteIndexs"></param>
        private void SubscribeSnapshot(Dictionary<ComponentCodeKey, BasketComponentInfo> QuoteIndexs)
        {
            // One QuoteCode is built per component from its market and code, with no removal of
            // duplicates; an empty dictionary skips the subscription call entirely.
            List<QuoteCode> quoteSnapshots = QuoteIndexs.Values.Select(item => new QuoteCode() { MarketCode = item.ComponentMarket, StockCode = item.ComponentCode }).ToList();
            if (quoteSnapshots.Count > 0)
                QuoteHelper.SubscribeSnapshot(quoteSnapshots, this);
        }
        /// <summary>
        /// 退订
        /// </summary>
        /// <param name="QuoteIndexs"></param>
        private void CancelSubscribeSnapshot(Dictionary<ComponentCodeKey, BasketComponentInfo> QuoteIndexs)
        {
            // Codes are built the same way as in SubscribeSnapshot, so passing the same components
            // releases the same subscriptions.
            List<QuoteCode> quoteSnapshots = QuoteIndexs.Values.Select(item => new QuoteCode() { MarketCode = item.ComponentMarket, StockCode = item.ComponentCode }).ToList();
            if (quoteSnapshots.Count > 0)
                QuoteHelper.CancelSubscribeSnapshot(quoteSnapshots, this);
        }
        /// <summary>
        /// 过滤持仓信息
        /// </summary>
        /// <returns></returns>
        private Dictionary<ComponentCodeKey, PositionQryResponse> InitSecuUserPosition()
        {
            // Positions are keyed by StockCode and ExchangeType, and on a repeated key the first
            // entry is kept. Unlike the credit variant, SecuUser.TradeData.PositionInfos must be
            // non-null here.
            Dictionary<ComponentCodeKey, PositionQryResponse> positionDictionary = new Dictionary<ComponentCodeKey, PositionQryResponse>();
            for (int i = 0; i < SecuUser.TradeData.PositionInfos.Count; i++)
            {
                var item = SecuUser.TradeData.PositionInfos[i];
                var key = new ComponentCodeKey(item.StockCode, item.ExchangeType);
                if (!positionDictionary.ContainsKey(key))
                {
                    positionDictionary.Add(key, item);
                }
            }
            return positionDictionary;
        }

        /// <summary>
        /// 过滤信用持仓信息
        /// </summary>
        /// <returns></returns>
        private Dictionary<ComponentCodeKey, PositionQryResponse> InitCreUserPosition()
        {
            // Returns an empty dictionary, not null, when CreUser, its TradeData or its position
            // list is missing; a repeated key keeps the first entry.
            Dictionary<ComponentCodeKey, PositionQryResponse> positionDictionary = new Dictionary<ComponentCodeKey, PositionQryResponse>();
            if (CreUser != null && CreUser.TradeData != null && CreUser.TradeData.PositionInfos != null)
            {
                for (int i = 0; i < CreUser.TradeData.PositionInfos.Count; i++)
                {
                    var item = CreUser.TradeData.PositionInfos[i];
                    var key = new ComponentCodeKey(item.StockCode, item.ExchangeType);
                    if (!positionDictionary.ContainsKey(key))
                    {
                        positionDictionary.Add(key, item);
                    }
                }
            }
            return positionDictionary;
        }


        /// <summary>
        /// 获取持仓信息
        /// </summary>
        /// <param name="component"></param>
        /// <param name="normalPositionDictionary"></param>
        /// <param name="creatorPositionDictionary"></param>
        /// <returns></returns>
        private ComponentPositionAmountInfo GetPositionInfo(BasketComponentInfo component, Dictionary<ComponentCodeKey, PositionQryResponse> normalPositionDictionary, Dictionary<ComponentCodeKey, PositionQryResponse> creatorPositionDictionary)
        {
            // The key uses ComponentMarket, whereas the position dictionaries are keyed by
            // ExchangeType, so a match needs both to use the same codes. A missing key leaves
            // HoldAmount and EnableAmount at their defaults.
            var key = new ComponentCodeKey(component.ComponentCode, component.ComponentMarket);
            ComponentPositionAmountInfo componentPositionAmountInfo = new ComponentPositionAmountInfo();
            componentPositionAmountInfo.NodeType = SecuUser.NodeType;
            // EntrustType '0' reads the normal positions with SecuUser's node type. Any other type
            // uses the credit positions and CreUser's node type when CreUser exists; without
            // CreUser the result keeps SecuUser's node type and default amounts.
            if (component.BasketEntrustType.EntrustType == '0')
            {
                if (normalPositionDictionary.TryGetValue(key, out PositionQryResponse positionQryResponse))
                {
                    componentPositionAmountInfo.HoldAmount = positionQryResponse.CurrentAmount;
                    componentPositionAmountInfo.EnableAmount = positionQryResponse.EnableAmount;
                }
            }
            else if (CreUser != null)
            {
                componentPositionAmountInfo.NodeType = CreUser.NodeType;
                // A null credit dictionary is built on demand into a local, so every call that
                // passes null rebuilds it from CreUser's positions.
                if (creatorPositionDictionary == null)
                    creatorPositionDictionary = InitCreUserPosition();
                if (creatorPositionDictionary != null && creatorPositionDictionary.TryGetValue(key, out PositionQryResponse positionQryResponse))
                {
                    componentPositionAmountInfo.HoldAmount = positionQryResponse.CurrentAmount;
                    componentPositionAmountInfo.EnableAmount = positionQryResponse.EnableAmount;
                }
            }
            return componentPositionAmountInfo;
        }
    }
}
