/*
 * Turns quick-trade commands for an ETF workflow into asynchronous orders. NewETFTradeKJCommand
 * creates or refreshes an entry in TradeNoInfosDictionary, clears its error state, copies the
 * exclusion codes into it and then picks a handler by trade type. Single-step types go straight to
 * component orders (EntrustWithETF), ETF orders (EntrustETF), an ETF apply (BuyRedemption) or an
 * ETF redeem (SellRedemption). The four multi-step types read the trade's ProcessInfo.Status and
 * run only the step that status selects. Each order gets a new RequestId, and an
 * ETFBatchEntrustInfo holding the trade number and request is stored in BATCH_EntrustDictionary
 * under that id before the async call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using Bribebex.PBOXFAST.Infrastructure.Helper;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        #region 快捷批量下单
        /// <summary>
        /// 成分股下单
        /// </summary>
        void NewETFTradeKJCommand(string tag, string tradeType, bool isShowTips = false)
        {
            // The chosen trade number is used for every dictionary lookup below and becomes
            // SelectProcessTradeNo, so both branches must assign it.
            int currentTradeNo;
            // Tag "-1" or the quick-menu tag starts a new trade. Any other tag is read as the
            // number of an existing trade.
            if (tag == "-1" || tag == TradeMenuTag.TAG_QUICK_MENU)
            {//新建交易
                // A new trade number is one above the largest existing key, or 1 when there are
                // none. For example, keys {1, 2, 5} give 6. The lines after this branch index
                // TradeNoInfosDictionary[currentTradeNo] directly, so the entry must exist once
                // ShowTradeWindow returns.
                currentTradeNo = TradeNoInfosDictionary.Count == 0 ? 1 : TradeNoInfosDictionary.Keys.Max() + 1;
                AddETFProcessInfo(currentTradeNo, tradeType, isShowTips);
            }
            else
            {//本地交易
                // int.Parse throws FormatException for a non-numeric tag. The indexer on the next
                // lines throws KeyNotFoundException if no trade has that number.
                currentTradeNo = int.Parse(tag);
                // An existing trade is refreshed in place. Direction, completed count, entrusted
                // count and status are recomputed for the new trade type, and these refreshed
                // values are what the multi-step handlers read through ProcessInfo.Status.
                TradeNoInfosDictionary[currentTradeNo].ProcessInfo.Direction = GetDirection(tradeType);
                TradeNoInfosDictionary[currentTradeNo].ProcessInfo.CompleteCount = GetProcessCompletedCount(currentTradeNo,tradeType);
                TradeNoInfosDictionary[currentTradeNo].ProcessInfo.EntrustCount = GetHadEntrustCount(currentTradeNo,tradeType);
                // Status must be set before the dispatch below, because ETFEntrustKJCommand,
                // ETFRedeemKJCommand and the two arbitrage handlers choose their step from it.
                TradeNoInfosDictionary[currentTradeNo].ProcessInfo.Status = GetTradeStatus(currentTradeNo,tradeType);
                TradeNoInfosDictionary[currentTradeNo].ProcessInfo.TradeType = tradeType;
            }
            // These resets run for new and existing trades alike, and they run even when the trade
            // type matches no branch of the dispatch below.
            IsNewTrade = false;
            SelectProcessTradeNo = currentTradeNo;
            //重置信息
            ProcessTipInfo = string.Empty;
            // Clearing the error flag and giving the trade a fresh error list means errors from an
            // earlier run of the same trade number do not carry into this one.
            TradeNoInfosDictionary[currentTradeNo].ProcessInfo.HasError = false;
            TradeNoInfosDictionary[currentTradeNo].ProcessInfo.ProcessErrorInfos = new List<string>();

            // The four exclusion codes are copied from the view model into the trade's parameters,
            // so each trade keeps the values in force when its command was issued.
            TradeNoInfosDictionary[currentTradeNo].TradePramInfo.ExceptBuyUpCode = ExceptBuyUpCode;
            TradeNoInfosDictionary[currentTradeNo].TradePramInfo.ExceptBuyDownCode = ExceptBuyDownCode;
            TradeNoInfosDictionary[currentTradeNo].TradePramInfo.ExceptSellUpCode = ExceptSellUpCode;
            TradeNoInfosDictionary[currentTradeNo].TradePramInfo.ExceptSellDownCode = ExceptSellDownCode;

            isTradeDataChanged = true;

            // ETO_BUY and ETFE_BUY map to '1' and the matching SELL types to '2'; the same char is
            // used as EntrustBs in the requests. A trade type that no branch matches sends
            // nothing.
            if (tradeType == TradeTypeConst.ETO_BUY || tradeType == TradeTypeConst.ETO_SELL)
            {
                EntrustWithETF(currentTradeNo, tradeType, tradeType == TradeTypeConst.ETO_SELL ? '2' : '1', isShowTips);
            }
            else if (tradeType == TradeTypeConst.ETFE_BUY || tradeType == TradeTypeConst.ETFE_SELL)
            {
                EntrustETF(currentTradeNo, tradeType, tradeType == TradeTypeConst.ETFE_SELL ? '2' : '1', isShowTips);
            }
            else if (tradeType == TradeTypeConst.BUY_ETF_RDM)
            {
                BuyRedemption(currentTradeNo, tradeType);
            }
            else if (tradeType == TradeTypeConst.SALE_ETF_RDM)
            {
                SellRedemption(currentTradeNo, tradeType);
            }
            else if (tradeType == TradeTypeConst.ETO)
            {
                // The four combined types do not send everything at once. Each call runs the
                // single step that matches the trade's current status, so repeating the command
                // moves the trade forward one step at a time.
                ETFEntrustKJCommand(currentTradeNo,tradeType,isShowTips);
            }
            else if (tradeType == TradeTypeConst.ETR)
            {
                ETFRedeemKJCommand(currentTradeNo, tradeType, isShowTips);
            }
            else if (tradeType == TradeTypeConst.PREMIUM_ARBITRAGE)
            {
                PremiumArbitrageKJCommand(currentTradeNo, tradeType, isShowTips);
            }
            else if (tradeType == TradeTypeConst.DISCOUNT_ARBITRAGE)
            {
                DiscountArbitrageKJCommand(currentTradeNo, tradeType, isShowTips);
            }
        }

        /// <summary>
        /// 买入成分股后申购ETF
        /// </summary>
        void ETFEntrustKJCommand(int currentTradeNo, string tradeType, bool isShowTips)
        {
            // INIT buys the components and BUY_MRE_OVER applies for the ETF. Any other status does
            // nothing.
            var status = TradeNoInfosDictionary[currentTradeNo].ProcessInfo.Status;
            if (status == ETFTradeUIStatus.INIT)
            {
                // tradeType is ETO here, not ETO_BUY, so EntrustWithETF builds its tip text but
                // shows no message box in batch mode.
                EntrustWithETF(currentTradeNo, tradeType, '1', isShowTips);
            }
            else if (status == ETFTradeUIStatus.BUY_MRE_OVER)
            {
                BuyRedemption(currentTradeNo, tradeType);
            }

        }

        /// <summary>
        /// 买入ETF后赎回
        /// </summary>
        void ETFRedeemKJCommand(int currentTradeNo, string tradeType, bool isShowTips)
        {
            // ETF_INIT buys the ETF and SALE_RDM_OVER redeems it. Other statuses do nothing.
            var status = TradeNoInfosDictionary[currentTradeNo].ProcessInfo.Status;
            if (status == ETFTradeUIStatus.ETF_INIT)
            {
                EntrustETF(currentTradeNo, tradeType, '1', isShowTips);
            }
            else if (status == ETFTradeUIStatus.SALE_RDM_OVER)
            {
                SellRedemption(currentTradeNo, tradeType);
            }
        }

        /// <summary>
        /// 买入成分股、申购ETF后卖出ETF
        /// </summary>
        void PremiumArbitrageKJCommand(int currentTradeNo, string tradeType, bool isShowTips)
        {
            // The premium sequence is INIT (buy components with '1'), then BUY_MRE_OVER (apply),
            // then APPLY_OVER (sell the ETF with '2'). Any other status sends nothing.
            var status = TradeNoInfosDictionary[currentTradeNo].ProcessInfo.Status;
            if (status == ETFTradeUIStatus.INIT)
            {
                EntrustWithETF(currentTradeNo, tradeType, '1', isShowTips);
            }
            else if (status == ETFTradeUIStatus.BUY_MRE_OVER)
            {
                BuyRedemption(currentTradeNo, tradeType);
            }
            else if (status == ETFTradeUIStatus.APPLY_OVER)
            {
                EntrustETF(currentTradeNo, tradeType, '2', isShowTips);
            }
        }

        /// <summary>
        /// 买入ETF、赎回后卖出成分股
        /// </summary>
        void DiscountArbitrageKJCommand(int currentTradeNo, string tradeType, bool isShowTips)
        {
            // The discount sequence is ETF_INIT (buy the ETF), then SALE_RDM_OVER (redeem), then
            // RDM_OVER (sell the components with '2'). This mirrors the premium order in reverse.
            var status = TradeNoInfosDictionary[currentTradeNo].ProcessInfo.Status;
            if (status == ETFTradeUIStatus.ETF_INIT)
            {
                EntrustETF(currentTradeNo, tradeType, '1', isShowTips);
            }
            else if (status == ETFTradeUIStatus.SALE_RDM_OVER)
            {
                SellRedemption(currentTradeNo, tradeType);
            }
            else if (status == ETFTradeUIStatus.RDM_OVER)
            {
                EntrustWithETF(currentTradeNo, tradeType, '2', isShowTips);
            }
        }

        #endregion

        #region ETF申赎业务
        /// <summary>
        /// 买入申购
        /// </summary>
        void BuyRedemption(int currentTradeNo,string tradeType)
        {
            // If currentTradeNo is not in the dictionary, the method returns without any message
            // or request.
            ETFTrendTradeInfo tradeInfo;
            if (TradeNoInfosDictionary.TryGetValue(currentTradeNo, out tradeInfo))
            {            
                // RedemptionEntrustIsSuccess works as a once-only guard. The first call sets it
                // before anything is sent, so any later call for the same trade shows the
                // already-committed message and returns.
                if (tradeInfo.ProcessInfo.RedemptionEntrustIsSuccess)
                {
                    MessageBox.Info(SysStrings.ETFTREND_BUY_APPLY_BUY_ETF_ENTRUST_ALREADY_COMMQIT, SysStrings.SYSTEM_TIP);
                    return;
                }
                // The flag is set before the ETF lookup below. If the ETF code and market pair is
                // missing from ETF_OptionDictionary, no request goes out, yet the flag stays set.
                tradeInfo.ProcessInfo.RedemptionEntrustIsSuccess = true;
                var key = new ETFTrendCodeKey(tradeInfo.ProcessInfo.ETFCode, tradeInfo.ProcessInfo.ExchangeType);
                ETFTrendETFCodeInfo currentETFInfo;
                if(ETF_OptionDictionary.TryGetValue(key,out currentETFInfo))
                {
                    ETFApplyRequest request = new ETFApplyRequest(SecuUser);
                    request.OpEntrustWay = menuEntrustWay;
                    request.OpStation = opStationWithEntrustExtra;
                    request.ExchangeType = currentETFInfo.ExchangeType;
                    request.StockCode = currentETFInfo.StockCode;
                    // The apply amount is one report unit times the basket count. For example,
                    // ReportUnit 1,000,000 with BasketUnit 2 gives 2,000,000.
                    request.EntrustAmount = currentETFInfo.ReportUnit * tradeInfo.TradePramInfo.BasketUnit;
                    // The price is fixed at 1 and does not come from a quote.
                    request.EntrustPrice = 1;
                    request.EntrustBs = '1';
                    request.EntrustProp = YJConst.ENTRUST_PROP_XMKJYDL;
                    request.PtEntrustSrc = TradeMenuId;
                    int requestId = RequestId.New();

                    // A plain EntrustRequest mirroring the apply fields is stored in
                    // BATCH_EntrustDictionary, while the ETFApplyRequest itself is what gets sent.
                    EntrustRequest entrustRequest = new EntrustRequest(SecuUser)
                    {
                        OpEntrustWay = request.OpEntrustWay,
                        OpStation = request.OpStation,
                        ExchangeType = request.ExchangeType,
                        StockCode = request.StockCode,
                        EntrustAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustBs = request.EntrustBs,
                        EntrustProp = request.EntrustProp
                    };
                    // The batch entry is added under the same requestId that is passed to
                    // ETFApplyAsync on the next line, which ties the two together by that id.
                    BATCH_EntrustDictionary.TryAdd(requestId, new ETFBatchEntrustInfo() { TradeNo = currentTradeNo, EntrustRequestInfo = entrustRequest });
                     
                    SecuUser.SecuApiService.ETFApplyAsync(request, requestId);
                    // The committed message appears only for a direct BUY_ETF_RDM command. When
                    // ETO or PREMIUM_ARBITRAGE reach this method, it stays silent.
                    if (tradeType == TradeTypeConst.BUY_ETF_RDM)
                    {
                        MessageBox.Info(string.Format(SysStrings.ETFTREND_ENTRUST_COMMITTED_FORMAT, currentETFInfo.StockCode, ETFTradeUIStatus.BUY_MRE_OVER), SysStrings.SYSTEM_TIP);
                    }
                }
            }
        }

        /// <summary>
        /// 卖出赎回
        /// </summary>
        void SellRedemption(int currentTradeNo,string tradeType)
        {
            // Mirrors BuyRedemption with direction '2' and ETFRedeemAsync. It shares the same
            // RedemptionEntrustIsSuccess guard, so once either method has set the flag on a trade,
            // both return early for that trade.
            ETFTrendTradeInfo tradeInfo;
            if (TradeNoInfosDictionary.TryGetValue(currentTradeNo, out tradeInfo))
            {
                if (tradeInfo.ProcessInfo.RedemptionEntrustIsSuccess)
                {
                    MessageBox.Info(SysStrings.ETFTREND_SELL_REDEMPTION_ETF_ENTRUST_ALREADY_COMMQIT, SysStrings.SYSTEM_TIP);
                    return;
                }
                tradeInfo.ProcessInfo.RedemptionEntrustIsSuccess = true;
                var key = new ETFTrendCodeKey(tradeInfo.ProcessInfo.ETFCode, tradeInfo.ProcessInfo.ExchangeType);
                ETFTrendETFCodeInfo currentETFInfo;
                if (ETF_OptionDictionary.TryGetValue(key, out currentETFInfo))
                {
                    ETFRedeemRequest request = new ETFRedeemRequest(SecuUser);
                    request.OpEntrustWay = menuEntrustWay;
                    request.OpStation = opStationWithEntrustExtra;
                    request.ExchangeType = currentETFInfo.ExchangeType;
                    request.StockCode = currentETFInfo.StockCode;
                    // The redeem amount uses the same rule as the apply: ReportUnit × BasketUnit.
                    request.EntrustAmount = currentETFInfo.ReportUnit * tradeInfo.TradePramInfo.BasketUnit;
                    request.EntrustPrice = 1;
                    request.EntrustBs = '2';
                    request.EntrustProp = YJConst.ENTRUST_PROP_XMKJYDL;
                    request.PtEntrustSrc = TradeMenuId;
                    int requestId = RequestId.New();

                    EntrustRequest entrustRequest = new EntrustRequest(SecuUser)
                    {
                        OpEntrustWay = request.OpEntrustWay,
                        OpStation = request.OpStation,
                        ExchangeType = request.ExchangeType,
                        StockCode = request.StockCode,
                        EntrustAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustBs = request.EntrustBs,
                        EntrustProp = request.EntrustProp
                    };
                    BATCH_EntrustDictionary.TryAdd(requestId, new ETFBatchEntrustInfo() { TradeNo = currentTradeNo, EntrustRequestInfo = entrustRequest });

                    SecuUser.SecuApiService.ETFRedeemAsync(request, requestId);
                    // The committed message shows only for a direct SALE_ETF_RDM command, not when
                    // ETR or DISCOUNT_ARBITRAGE call this method.
                    if (tradeType == TradeTypeConst.SALE_ETF_RDM)
                    {
                        MessageBox.Info(string.Format(SysStrings.ETFTREND_ENTRUST_COMMITTED_FORMAT, currentETFInfo.StockCode, ETFTradeUIStatus.SALE_RDM_OVER), SysStrings.SYSTEM_TIP);
                    }
                }
            }
        }
        #endregion

        #region 成分股和ETF买卖功能
        /// <summary>
        /// 委托功能按钮
        /// </summary>
        void EntrustWithETF(int tradeNo, string tradeType, char entrustBs, bool isShowTips)
        {
            // Starts from the default entrust property. It switches to MARKET_NOT_SUPPORT_POINT
            // when the component price type for the order side is the newest-price type.
            string pointPriceEntrustProp = TradeMenuDataHelper.MARKET_SUPPORT_POINT;//默认提价

            //调用前构造好生成参数的请求对象
            if (entrustBs == '1' && BuyComponentPriceType == BaseTradeModel.TYPE_PRICE_NEWEST_PIRCE)
            {
                pointPriceEntrustProp = TradeMenuDataHelper.MARKET_NOT_SUPPORT_POINT;
            }
            else if (entrustBs == '2' && SellComponentPriceType == BaseTradeModel.TYPE_PRICE_NEWEST_PIRCE)
            {
                pointPriceEntrustProp = TradeMenuDataHelper.MARKET_NOT_SUPPORT_POINT;
            }

            StringBuilder sb = new StringBuilder();
            // isShowTips false runs a batch over every checked, incomplete component of the trade.
            // true sends one order built from the form fields for the component matching StockCode
            // and ExchangeType.
            if (!isShowTips)
            {//快捷批量委托

                // Counts how many orders were actually sent; it picks which summary line is
                // appended after the loop.
                int executeCount = 0; //记录成功委托的次数

                //根据ETF交易号获取
                ETFTrendTradeInfo tradeInfo;
                if (TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
                {
                    //枚举成分股字典
                    var componentKeys = tradeInfo.ComponentCodesDictionary.Keys.ToArray();
                    for (int i = 0; i < componentKeys.Length;i++)
                    {
                        var component = tradeInfo.ComponentCodesDictionary[componentKeys[i]];
                        // Components the user left unchecked, or that are already complete, are
                        // skipped without any note in the tip text.
                        if (!component.IsChecked || component.IsComplete) continue;

                        int tempEntrustAmount = component.EntrustAmount;
                        // A component is sent only when its remaining amount is at least
                        // GetEntrustAmountMin. For example, remaining 200 against a minimum of 300
                        // is skipped, and that skip adds nothing to the tip text.
                        int justComponentCash = GetEntrustAmountMin(component);
                        if (tempEntrustAmount >= justComponentCash)//可提交数量大于每篮子现金需求量才有提交的意义
                        {

                            // When the exception check flags a component, its message is added to
                            // the tip text and that component is skipped. Its remaining amount is
                            // left unchanged.
                            var exceptInfo = ExceptComparedTradeEntrustForBasketBuy(entrustBs, component);//筛选委托异常
                            if (exceptInfo.IsNeedExcept)
                            {
                                sb.AppendLine(exceptInfo.ExceptInfo);
                                continue;
                            }
                            // The remaining amount is rounded with RoundType.Ceiling to the
                            // component's AmountInterval. That rounded value is both the order
                            // amount and the amount subtracted from the remaining quantity.
                            int availableAmountTemp = Utility.Round(tempEntrustAmount, component.AmountInterval, RoundType.Ceiling);
                            // Remaining amounts are changed only under the _componentDictionary_LOCKER lock, which
                            // the single-order path and the ETF split loop below also use.
                            lock (_componentDictionary_LOCKER)
                            {

                                // The amount is subtracted before the order is sent, so the
                                // component's remaining quantity already reflects the order even
                                // while the async call is in flight.
                                component.EntrustAmount -= availableAmountTemp; //更新成分股
                            }

                            //构造委托请求，发送异步委托
                            EntrustRequest request = new EntrustRequest(SecuUser);
                            request.OpEntrustWay = menuEntrustWay;
                            request.OpStation = opStationWithEntrustExtra;
                            request.ExchangeType = component.ComponentMarket;
                            request.StockCode = component.ComponentCode;
                            request.StockName = component.ComponentName;

                            request.EntrustAmount = availableAmountTemp;
                            // UpdateTradePrice supplies a price for each component and each side.
                            // The entrust property, by contrast, is the same for every component
                            // in this batch.
                            request.EntrustPrice = UpdateTradePrice(component, entrustBs);
                            request.EntrustBs = entrustBs;
                            request.EntrustProp = pointPriceEntrustProp;

                            request.PtEntrustSrc = TradeMenuId; //委托来自ETF交易菜单

                            var availableEntrustRequest = request;
                            int requestId = RequestId.New();
                            // The trade number is stored with the request under this requestId,
                            // and the same id is passed to EntrustAsync.
                            BATCH_EntrustDictionary.TryAdd(requestId, new ETFBatchEntrustInfo() { TradeNo = tradeNo, EntrustRequestInfo = availableEntrustRequest });

                            SecuUser.Api.EntrustAsync(availableEntrustRequest, requestId); //委托请求异步发送

                            executeCount ++;
                        }
                    }

                    // With no orders sent, the summary line states a count of 0 instead of the
                    // submitting message.
                    if (executeCount > 0)
                    {
                        sb.AppendLine(string.Format("正在【提交{0}份委托】，委托完成后，我们在成分股委托业务进行更新！",executeCount));
                    }
                    else
                    {
                        sb.AppendLine("委托提交数量:0(因申购现金三倍大于委托数量)");
                    }
                    // The tip text is shown only for the direct ETO_BUY and ETO_SELL types. The
                    // ETO and arbitrage flows build the same text but never show it.
                    if (tradeType == TradeTypeConst.ETO_BUY || tradeType == TradeTypeConst.ETO_SELL)
                    {
                        MessageBox.Info(sb.ToString(), SysStrings.SYSTEM_TIP);
                    }
                }

            }
            else
            {//成分股买申赎单独委托
                ETFTrendTradeInfo tradeInfo;
                if (TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
                {
                    // The single-order path finds the component by the form's StockCode and
                    // ExchangeType. If it is not part of this trade, the method does nothing.
                    var key = new ETFTrendCodeKey(StockCode, ExchangeType);
                    ETFTrendComponentCodeInfo currentComponent;
                    if (tradeInfo.ComponentCodesDictionary.TryGetValue(key, out currentComponent))
                    {
                        // This path checks with the form's EntrustBS, not with the entrustBs
                        // parameter. On a flagged exception it shows the message and sends
                        // nothing.
                        var exceptInfo = ExceptComparedTradeEntrustForBasketBuy(EntrustBS, currentComponent);
                        if (exceptInfo.IsNeedExcept)
                        {
                            MessageBox.Info(exceptInfo.ExceptInfo, SysStrings.SYSTEM_TIP);//提示委托异常/tip
                            return;
                        }
                        // A missing form price becomes 0 before the override below is applied.
                        double dPrice = (double)(EntrustPrice == null ? 0 : EntrustPrice);

                        // The price is forced to 1 only when three things hold: the stock is
                        // neither BOND nor REPO, the entrust property is in MARKET_RATE, and it is
                        // not the case that a registration fund on the SZ market uses a MARKET_ETF
                        // property.
                        if (StockType != StockTypeConst.BOND && StockType != StockTypeConst.REPO)
                        {
                            if (!(IsRegistration == true && YJConst.MARKET_ETF.Contains(EntrustProp) && ExchangeType == YJConst.MARKET_SZ))
                            {
                                if (YJConst.MARKET_RATE.Contains(EntrustProp))
                                {//报价方式是收益率，且不是注册式转型基金，价格置1
                                    dPrice = 1;
                                }
                            }
                        }

                        EntrustRequest request = new EntrustRequest(SecuUser)
                        {
                            ExchangeType = ExchangeType,
                            StockCode = StockCode,
                            StockName = StockName,
                            EntrustAmount = (int)EntrustAmount,
                            EntrustPrice = dPrice,
                            EntrustBs = EntrustBS,
                            EntrustProp = EntrustProp,
                            PtEntrustSrc = TradeMenuId,
                        };

                        lock (_componentDictionary_LOCKER)
                        {
                            // The form amount is subtracted as entered, with no rounding, unlike
                            // the batch path.
                            currentComponent.EntrustAmount -= request.EntrustAmount; //剪掉成分股委托数量
                        }

                        int requestId = RequestId.New();
                        BATCH_EntrustDictionary.TryAdd(requestId, new ETFBatchEntrustInfo() { TradeNo = tradeNo, EntrustRequestInfo = request });
                        SecuUser.Api.EntrustAsync(request, requestId);
                        // The message appears after EntrustAsync has been called. It does not wait
                        // for any response.
                        MessageBox.Info(SysStrings.ETFTREND_TRADE_ETF_BATCH_ENTRUST_WITH_COMPONENT_CODES_TO_ADD, SysStrings.SYSTEM_TIP);
                    }
                }

            }
        }

        /// <summary>
        /// ETF买卖委托，按拆单数量分笔提交
        /// </summary>
        void EntrustETF(int tradeNo, string tradeType, char entrustBs, bool isShowTips)
        {
            ETFTrendTradeInfo tradeInfo;
            if (TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
            {
                string exchangeType;
                string stockCode;
                int entrustAmount;
                char direction;
                string stockType;
                double entrustPrice;
                string entrustProp;
                // isShowTips false takes the ETF code, market and amount from the trade's process
                // info and parameters, with the price taken from ETFBuyPrice or ETFSellPrice by
                // side. true takes everything from the form.
                if (!isShowTips)
                {//按交易流程的ETF信息委托
                    exchangeType = tradeInfo.ProcessInfo.ExchangeType;
                    stockCode = tradeInfo.ProcessInfo.ETFCode;
                    entrustAmount = tradeInfo.TradePramInfo.ETFEntrustAmount;
                    direction = entrustBs;
                    stockType = TradeHelperBase.GetStockType(stockCode, exchangeType);
                    entrustPrice = entrustBs == '1' ? ETFBuyPrice : ETFSellPrice;
                    // This follows the same rule as the component path: the default property is
                    // replaced by MARKET_NOT_SUPPORT_POINT when the ETF price type for that side
                    // is newest price.
                    entrustProp = TradeMenuDataHelper.MARKET_SUPPORT_POINT;//默认提价
                    if (entrustBs == '1' && BuyETFPriceType == BaseTradeModel.TYPE_PRICE_NEWEST_PIRCE)
                    {
                        entrustProp = TradeMenuDataHelper.MARKET_NOT_SUPPORT_POINT;
                    }
                    else if (entrustBs == '2' && SellETFPriceType == BaseTradeModel.TYPE_PRICE_NEWEST_PIRCE)
                    {
                        entrustProp = TradeMenuDataHelper.MARKET_NOT_SUPPORT_POINT;
                    }
                }
                else
                {//按界面输入委托
                    exchangeType = ExchangeType;
                    stockCode = StockCode;
                    // EntrustAmount.Value and EntrustPrice.Value throw InvalidOperationException
                    // when the form field is empty.
                    entrustAmount = EntrustAmount.Value;
                    direction = EntrustBS;
                    stockType = StockType;
                    entrustPrice = EntrustPrice.Value;
                    // This is the same rule that forces the price to 1 as in the single component
                    // order path.
                    if (StockType != StockTypeConst.BOND && StockType != StockTypeConst.REPO)
                    {
                        if (!(IsRegistration == true && YJConst.MARKET_ETF.Contains(EntrustProp) && ExchangeType == YJConst.MARKET_SZ))
                        {
                            if (YJConst.MARKET_RATE.Contains(EntrustProp))
                            {//报价方式是收益率，且不是注册式转型基金，价格置1
                                entrustPrice = 1;
                            }
                        }
                    }
                    entrustProp = EntrustProp;
                }

                // An amount below 100 shows a warning and sends nothing. For example, 50 is
                // rejected while 100 goes on to splitting.
                if (entrustAmount < 100)
                {
                    MessageBox.Warn(string.Format(SysStrings.ETFTREND_ETF_ENTRUST_AMOUNT_INSUFFICIENT_FORMAT, stockCode, entrustBs == '2' ? SysStrings.SELL : SysStrings.BUY), SysStrings.SYSTEM_WARN);
                    return;
                }

                // The total amount is broken into a list of order amounts according to SplitType,
                // the stock type, the market and the entrust property.
                List<int> splitAmountList = TradeHelper.GetSplitAmountList(SplitType, SplitModeEnum.SecuSplit, stockType, exchangeType, entrustProp, entrustAmount, true, SecuUser.NodeType);
                int maxSplitCount = SettingService.Read<int>(SettingKeys.ETF_MAX_SPLIT_COUNT);
                // The list is capped at the ETF_MAX_SPLIT_COUNT setting. For example, 7 pieces
                // with a limit of 5 sends the first 5, and the other 2 are never sent or
                // subtracted, so they stay in the remaining ETF amount.
                if (splitAmountList.Count > maxSplitCount)
                {//超过最大拆单笔数，只提交前面的部分
                    splitAmountList = splitAmountList.GetRange(0, maxSplitCount);
                    LogHelper.LogInfo(string.Format(SysStrings.ETFTREND_ETF_SPLIT_COUNT_LIMIT_FORMAT, stockCode, maxSplitCount, maxSplitCount), null);
                }

                for (int i = 0; i < splitAmountList.Count; i++)
                {
                    // Each piece is rounded with RoundType.Ceiling to a step of 100. The rounded
                    // value is both sent and subtracted.
                    int splitAmount = Utility.Round(splitAmountList[i], 100, RoundType.Ceiling);
                    lock (_componentDictionary_LOCKER)
                    {
                        // Both the view model's ETFEntrustAmount and the trade's own
                        // ETFEntrustAmount are reduced under the same lock used for component
                        // amounts. This happens before each piece is sent.
                        ETFEntrustAmount -= splitAmount;//更新ETF总委托数量
                        tradeInfo.TradePramInfo.ETFEntrustAmount -= splitAmount;
                    }

                    //构造委托请求，发送异步委托
                    EntrustRequest request = new EntrustRequest(SecuUser);
                    request.OpEntrustWay = menuEntrustWay;
                    request.OpStation = opStationWithEntrustExtra;
                    request.ExchangeType = exchangeType;
                    request.StockCode = stockCode;
                    request.EntrustAmount = splitAmount;
                    request.EntrustPrice = entrustPrice;
                    request.EntrustBs = direction;
                    request.EntrustProp = entrustProp;

                    request.PtEntrustSrc = TradeMenuId; //委托来自ETF交易菜单

                    int requestId = RequestId.New();
                    // Each piece gets its own requestId and batch entry, all pointing at the same
                    // trade number.
                    BATCH_EntrustDictionary.TryAdd(requestId, new ETFBatchEntrustInfo() { TradeNo = tradeNo, EntrustRequestInfo = request });
                    SecuUser.Api.EntrustAsync(request, requestId); //委托请求异步发送
                }

                // The committed message, with the stock code and side, is shown only for direct
                // ETFE_BUY or ETFE_SELL commands, not for the ETR or arbitrage flows.
                if (tradeType == TradeTypeConst.ETFE_BUY || tradeType == TradeTypeConst.ETFE_SELL)
                {
                    MessageBox.Info(string.Format(SysStrings.ETFTREND_ENTRUST_COMMITTED_FORMAT, stockCode, entrustBs == '2' ? SysStrings.SELL : SysStrings.BUY), SysStrings.SYSTEM_TIP);
                }
            }
        }

        #endregion
    }
}
