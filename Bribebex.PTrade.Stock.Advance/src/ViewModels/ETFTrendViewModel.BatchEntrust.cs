/*
 * Places the orders for ETF creation and redemption flows, one step at a time. Four dispatch
 * methods read the current process status and either order the basket components
 * (BatchEntrustWhole), order the ETF itself (BatchEntrustETF), or hand off to ETFSwap /
 * ETFSwapRedemption. Every order built here is stored in ETFBatchEntrustInfoDict under a fresh
 * request id together with its trade number, and then sent with EntrustAsync. BatchEntrustWhole
 * only orders components whose CalculateEntrustAmount, filled in by CalcutateComponentEntrust, is
 * positive. Access to the component list is locked on keySyncAdd and access to order records on
 * keySync. ETFBatchEntrustHelper opens a process record and changes the matching button caption to
 * the stop text.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using TORREBEX.Log;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using RequestId = Bribebex.PBOXFAST.Infrastructure.RequestId;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {

        /// <summary>
        /// 买一篮子申购：按当前状态继续委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuyBasketAndPurchase(int tradeNo, string tradeType, bool isUpdateEntrust)
        {
            // The status comes from the entry keyed by TradeNoInfo.TradeNoKey parsed as an int,
            // not from tradeNo, and int.Parse throws if that key is not numeric. Any status other
            // than the two matched here does nothing.
            var status = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
            if (status == "买篮子")
            {
                BatchEntrustWhole(tradeNo, tradeType, '1', isUpdateEntrust);
            }
            else if (status == "申购")
            {
                ETFSwap(tradeNo, tradeType);
            }
        }

        /// <summary>
        /// 买ETF赎回：按当前状态继续委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuyETFAndRedeem(int tradeNo, string tradeType, bool isUpdateEntrust)
        {
            // As in BuyBasketAndPurchase, the status comes from the TradeNoInfo.TradeNoKey entry,
            // and any unmatched status places no order.
            var status = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
            if (status == "买ETF")
            {
                BatchEntrustETF(tradeNo, tradeType, '1', isUpdateEntrust);
            }
            else if (status == "赎回中")
            {
                ETFSwapRedemption(tradeNo, tradeType);
            }
        }

        /// <summary>
        /// 自动申购：按当前状态继续委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoComposePurchase(int tradeNo, string tradeType, bool isUpdateEntrust)
        {
            // Three statuses are handled here. The third one, "赎回", orders the ETF with digit '2'
            // where the other steps use '1'.
            var status = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
            if (status == "买篮子")
            {
                BatchEntrustWhole(tradeNo, tradeType, '1', isUpdateEntrust);
            }
            else if (status == "申购")
            {
                ETFSwap(tradeNo, tradeType);
            }
            else if (status == "赎回")
            {
                BatchEntrustETF(tradeNo, tradeType, '2', isUpdateEntrust);
            }
        }

        /// <summary>
        /// 自动赎回：按当前状态继续委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoComposeRedemption(int tradeNo, string tradeType, bool isUpdateEntrust)
        {
            // The "卖ETF" branch calls the basket method BatchEntrustWhole with '2', so selling
            // reuses the same per-component path as buying.
            var status = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
            if (status == "买ETF")
            {
                BatchEntrustETF(tradeNo, tradeType, '1', isUpdateEntrust);
            }
            else if (status == "赎回中")
            {
                ETFSwapRedemption(tradeNo, tradeType);
            }
            else if (status == "卖ETF")
            {
                BatchEntrustWhole(tradeNo, tradeType, '2', isUpdateEntrust);
            }
        }

        /// <summary>
        /// 一篮子全部委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BatchEntrustWhole(int tradeNo, string tradeType, char digit, bool isUpdateEntrust)
        {
            // Collects skip reasons for each component plus a final count, and shows them only for
            // manual basket trades.
            StringBuilder builder = new StringBuilder();
            if (!isUpdateEntrust)
            {
                int num = 0;
                lock (keySyncAdd)
                {
                    // Only components with a positive planned amount are ordered. Suspended
                    // components, and positions that are already covered, were set to 0 by
                    // CalcutateComponentEntrust and so drop out here.
                    foreach (var item in ComponentInfos.Where(s => s.CalculateEntrustAmount > 0))
                    {
                        var itemLoop = item;
                        // This query is deferred. It runs inside the keySync locks below, so it
                        // sees the order records as they stand at that moment.
                        var entrustPendings = ETFTrendViewModels[tradeNo].EntrustInfos.Where(s => s.StockCode == itemLoop.ComponentCode);
                        // 撤单之后再重新委托时，检查是否还有待撤委托没有撤
                        if (isAutoWithdrawing)
                        {
                            // While an automatic cancel-and-resend is running, a component is
                            // skipped if its first cancel-type record (EntrustType '5') still has
                            // status '5' or '6'.
                            lock (keySync)
                            {
                                // 如果还有待撤的委托，跳过此次一篮子委托
                                var entrustTmp = entrustPendings.FirstOrDefault(s => s.EntrustType == '5');
                                if (entrustTmp != null && (entrustTmp.EntrustStatus == '5' || entrustTmp.EntrustStatus == '6'))
                                {
                                    continue;
                                }
                            }
                        }

                        // AddBatchEntrustExceptInfo decides per component and per direction
                        // whether to skip it. Its message joins the summary, and the item does not
                        // add to num.
                        ETFBatchEntrustExceptInfo exceptInfo = AddBatchEntrustExceptInfo(digit, item);
                        if (exceptInfo.IsNeedExcept)
                        {
                            builder.AppendLine(exceptInfo.ExceptInfo);
                            continue;
                        }

                        lock (keySync)
                        {
                            // Skips the component when its existing order amounts already add up
                            // to at least the planned amount. For example, a planned 1000 against
                            // pending orders of 600 and 400 places no new order.
                            if (entrustPendings.Sum(s => s.EntrustAmount) >= item.CalculateEntrustAmount)
                            {
                                continue;
                            }
                        }

                        // The amount sent is item.EntrustAmount, not CalculateEntrustAmount. The
                        // price comes from GetOffsetPrice for the given direction. EntrustProp is
                        // "0" when the price type is "限价" and otherwise uses the market default
                        // for the component's exchange.
                        EntrustRequest request = new EntrustRequest(this.SecuUser)
                            {
                                ExchangeType = item.ComponentMarket,
                                StockCode = item.ComponentCode,
                                StockName = item.ComponentName,
                                EntrustAmount = item.EntrustAmount,
                                EntrustPrice = GetOffsetPrice(item, digit),
                                EntrustBs = digit,
                                EntrustProp = this.StockPriceType == "限价" ? "0" : this.ProcessingTypeDefaultByExchangeType(item.ComponentMarket),
                                PtEntrustSrc = TradeMenuId
                            };

                        int requestId = RequestId.New();

                        // The dictionary links the request id back to tradeNo and the request, so
                        // later handling of this id can find its trade.
                        if (!ETFBatchEntrustInfoDict.ContainsKey(requestId))
                        {
                            ETFBatchEntrustInfoDict.Add(requestId, new ETFBatchEntrustInfo()
                                                {
                                                    TradeNo = tradeNo,
                                                    EntrustRequestInfo = request
                                                });
                        }
                        // Keeps the newest request id both on the list item and on the matching
                        // component of the trade's ComponentDictionary.
                        item.LastRequestId = requestId;
                        var componentInfo = ETFTrendViewModels[tradeNo].ComponentDictionary[item.ComponentCode];
                        if (componentInfo != null)
                        {
                            componentInfo.LastRequestId = requestId;
                        }

                        // 发送委托
                        EntrustAsync(request, requestId);
                        // Counts only the orders actually sent, so skipped components do not
                        // appear in the "总共委托" total.
                        num++;
                    }
                }

                builder.AppendLine(string.Format("总共委托{0}笔", num));

                // Automatic flows also come through here, and for them the summary text is built
                // but not shown.
                if (tradeType == ApplicationConst.BuyBasket || tradeType == ApplicationConst.SaleBasket)
                {
                    MessageBox.Info(builder.ToString(), LanguageHelper.Translate("提示"));
                }
            }
            else
            {
                // This branch sends one order built from the panel's own fields instead of looping
                // over the basket. The new instance is replaced by the lookup below, which yields
                // null when no component has the panel's StockCode.
                ETFComponentInfo componentInfo = new ETFComponentInfo();
                lock (keySyncAdd)
                {
                    componentInfo = ComponentInfos.FirstOrDefault(s => s.ComponentCode == StockCode);
                }

                // Here the check uses the panel's EntrustBS instead of the digit argument.
                ETFBatchEntrustExceptInfo exceptInfo = AddBatchEntrustExceptInfo(EntrustBS, componentInfo);
                if (exceptInfo.IsNeedExcept)
                {
                    MessageBox.Info(exceptInfo.ExceptInfo, LanguageHelper.Translate("提示"));
                    return;
                }

                EntrustRequest request = new EntrustRequest(this.SecuUser)
                    {
                        ExchangeType = this.ExchangeType,
                        StockCode = this.StockCode,
                        StockName = this.StockName,
                        EntrustAmount = (int)this.EntrustAmount,
                        EntrustPrice = this.EntrustPrice.Value,
                        EntrustBs = this.EntrustBS,
                        EntrustProp = this.EntrustProp,
                        PtEntrustSrc = TradeMenuId
                    };

                int requestId = RequestId.New();

                // Registered before sending, as in the basket loop.
                if (!ETFBatchEntrustInfoDict.ContainsKey(requestId))
                {
                    ETFBatchEntrustInfoDict.Add(requestId, new ETFBatchEntrustInfo()
                                             {
                                                 TradeNo = tradeNo,
                                                 EntrustRequestInfo = request
                                             });
                }

                // 发送委托
                EntrustAsync(request, requestId);
                MessageBox.Info("委托发送成功", LanguageHelper.Translate("提示"));
            }
        }

        /// <summary>
        /// 委托ETF
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BatchEntrustETF(int tradeNo, string tradeType, char digit, bool isUpdateEntrust)
        {
            EntrustRequest request = new EntrustRequest(this.SecuUser)
                {
                    PtEntrustSrc = TradeMenuId
                };

            // Each field comes from the selected ETF and the computed ETFUnit / ETFPrice on the
            // normal path, or from the panel's fields when an order is being re-entered.
            var exchangeType = !isUpdateEntrust ? currentETFCodeInfo.ExchangeType : this.ExchangeType;
            var etfCode = !isUpdateEntrust ? currentETFCodeInfo.FundCode : this.StockCode;
            var entrustAmount = !isUpdateEntrust ? ETFUnit : (int)this.EntrustAmount;
            // On the re-entry path, an EntrustProp of "1" sends a price of 1 instead of the panel
            // price.
            var entrustPrice = !isUpdateEntrust ? ETFPrice : new string[1] { "1" }.Contains(this.EntrustProp) ? 
                double.Parse("1") : this.EntrustPrice.Value;
            var entrustBs = !isUpdateEntrust ? digit : this.EntrustBS;
            var entrustProp = !isUpdateEntrust ? "0" : this.EntrustProp;

            // Amounts above 1,000,000 are split into orders of at most 1,000,000 each. For
            // 2,500,000, entrustNum is 2 and batches 0, 1 and 2 send 1,000,000, 1,000,000 and
            // 500,000. For exactly 2,000,000, batch 2 works out to 0 and the loop breaks, so two
            // orders are sent. Exactly 1,000,000 takes the single-order branch.
            if (entrustAmount > 1000000)
            {
                int entrustNum = entrustAmount / 1000000;
                for (int batch = 0; batch < entrustNum + 1; batch++)
                {
                    int currentEntrustAmount = entrustAmount - (1000000 * batch) >= 1000000 ? 1000000 :
                        entrustAmount - (1000000 * batch);
                    if (currentEntrustAmount <= 0)
                    {
                        break;
                    }

                    request = new EntrustRequest(this.SecuUser)
                    {
                        ExchangeType = exchangeType,
                        StockCode = etfCode,
                        EntrustAmount = currentEntrustAmount,
                        EntrustPrice = entrustPrice,
                        EntrustBs = entrustBs,
                        EntrustProp = entrustProp,
                        PtEntrustSrc = TradeMenuId
                    };

                    int requestId = RequestId.New();
                    EntrustAsync(request, requestId);

                    // Every chunk gets its own request id and dictionary entry, all pointing to
                    // the same tradeNo.
                    if (!ETFBatchEntrustInfoDict.ContainsKey(requestId))
                    {
                        ETFBatchEntrustInfoDict.Add(requestId, new ETFBatchEntrustInfo()
                                                {
                                                    TradeNo = tradeNo,
                                                    EntrustRequestInfo = request
                                                });
                    }
                }
            }
            else
            {
                request = new EntrustRequest(this.SecuUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = etfCode,
                    EntrustAmount = entrustAmount,
                    EntrustPrice = entrustPrice,
                    EntrustBs = entrustBs,
                    EntrustProp = entrustProp,
                    PtEntrustSrc = TradeMenuId
                };

                int requestId = RequestId.New();
                if (!ETFBatchEntrustInfoDict.ContainsKey(requestId))
                {
                    ETFBatchEntrustInfoDict.Add(requestId, new ETFBatchEntrustInfo()
                                            {
                                                TradeNo = tradeNo,
                                                EntrustRequestInfo = request
                                            });
                }
            
                EntrustAsync(request, requestId);
            }

            // The dialog is shown only for the manual ETF trade types. Automatic flows that reach
            // this method send their orders without a message.
            if (tradeType == ApplicationConst.BuyETF || tradeType == ApplicationConst.SaleETF)
            {
                MessageBox.Info(string.Format("申赎成分股申赎委托已发送，总基金份额{0}份，每份委托{1}份", currentETFCodeInfo.FundCode,
                    (tradeType == ApplicationConst.SaleETF ? "赎回" : "申购")), LanguageHelper.Translate("提示"));
            }
        }

        /// <summary>
        /// Works out each component's planned order amount for the whole basket count and stores it
        /// in CalculateEntrustAmount, which BatchEntrustWhole uses to choose which components to
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalcutateComponentEntrust()
        {
            lock (keySyncAdd)
            {
                foreach (var item in this.ComponentInfos)
                {
                    int calculateEntrustAmount = 0;
                    // Suspended ("停牌") components keep 0.
                    if (item.Status != "停牌")
                    {
                        calculateEntrustAmount = GetEntrustAmount(item);
                        // Multiplies the per-basket amount by BasketUnit and rounds down to a
                        // multiple of 100. For example, 350 per basket times 3 baskets is 1050,
                        // which becomes 1000.
                        calculateEntrustAmount = (int)Math.Floor(Convert.ToDouble(calculateEntrustAmount * BasketUnit) / 100) * 100;

                        if (item.IsPosition)
                        {
                            // An existing position lowers the order to the amount still missing.
                            // With a holding of 400 the 1000 above becomes 600. With a holding of
                            // 1200 it becomes 0, and the component is skipped.
                            calculateEntrustAmount = item.HoldAmount >= calculateEntrustAmount ? 0 : (calculateEntrustAmount - item.HoldAmount);
                        }
                    }

                    item.CalculateEntrustAmount = calculateEntrustAmount;
                }
            }
        }

        /// <summary>
        /// Opens the tracking record for one trade run, then collects monitor data and switches the
        /// button for the flow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ETFBatchEntrustHelper(int tradeNo, string tradeType, bool isUpdateEntrust)
        {
            ETFProcessInfo processInfo = new ETFProcessInfo();
            processInfo.IsChecked = false;
            processInfo.TradeNo = tradeNo;
            // For manual ETF trades that re-enter an order, the record shows the panel's stock
            // code. Otherwise it shows the selected ETF's fund code.
            processInfo.ETFCode = isUpdateEntrust && (tradeType == ApplicationConst.BuyETF ||
                tradeType == ApplicationConst.SaleETF) ? this.StockCode : currentETFCodeInfo.FundCode;
            processInfo.Direction = GetProcessDirection(tradeType);
            processInfo.BasketUnit = BasketUnit;
            // Direction, starting status and expected order count all come from the trade type
            // through the GetProcess helpers.
            processInfo.Status = GetProcessStatus(tradeType);
            processInfo.CompleteCount = 0;
            processInfo.EntrustCount = GetProcessEntrustCount(tradeType);
            processInfo.EstimateBalance = currentETFCodeInfo.CashBalance;
            processInfo.BuyBalance = 0d;
            processInfo.SellBalance = 0d;
            processInfo.BeginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff");
            processInfo.EndTime = "--";
            processInfo.TradeType = tradeType;

            ProcessInfos.Add(processInfo);

            // Only the buy-side flows record a replacement amount. It is the sum of ReplaceBalance
            // over the components marked IsReplace.
            if (tradeType == ApplicationConst.BuyBasket ||
               tradeType == ApplicationConst.BuyWholeByPurchase ||
               tradeType == ApplicationConst.AutoPurchase)
            {
                processInfo.ReplaceBalance = this.ComponentInfos
                    .Where(s => s.IsReplace).Sum(s => s.ReplaceBalance);
            }

            CollectMonitorData(tradeNo);

            UpdateButtonContent(tradeType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateButtonContent(string tradeType)
        {
            // The four automatic or combined flows change their own button caption to "终止". Any
            // other trade type leaves every caption unchanged.
            switch (tradeType)
            {
                case ApplicationConst.AutoPurchase:
                    {
                        AutoPurchaseButtonContent = "终止";
                        break;
                    }
                case ApplicationConst.AutoRedeem:
                    {
                        AutoRedeemButtonContent = "终止";
                        break;
                    }
                case ApplicationConst.BuyWholeByPurchase:
                    {
                        BuyBasketAndPurchaseButtonContent = "终止";
                        break;
                    }
                case ApplicationConst.BuyETFAndRedeem:
                    {
                        BuyETFAndRedeemButtonContent = "终止";
                        break;
                    }
            }
        }
    }
}
