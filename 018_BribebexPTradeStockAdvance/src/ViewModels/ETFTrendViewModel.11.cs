using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF通道视图模型
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region methods
        /// <summary>
        /// 例外撤单
        /// </summary>
        /// <param name="withdrawCodeInfos">例外ETF成份信息集合</param>
        /// <returns>撤单笔数</returns>
        private int ExceptionWithdraw(List<ETFComponentInfo> withdrawCodeInfos)
        {
            int count = 0;
            // Placeholder items are not numeric and have no process, so nothing is withdrawn and
            // the count is 0.
            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                return count;
            }

            // Held for the whole loop so the entrust list of this trade number is not changed
            // while it is being scanned.
            lock (keySync)
            {
                int innerTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
                if (!ETFTrendViewModels.ContainsKey(innerTradeNo))
                {
                    return count;
                }

                List<EntrustQryResponse> entrustInfos = ETFTrendViewModels[innerTradeNo].EntrustInfos;

                foreach (ETFComponentInfo withdrawCodeInfo in withdrawCodeInfos)
                {
                    // ToList takes a copy of the matching entrusts first, so the list is not
                    // enumerated while requests are sent. Only entrusts that are still CanWithdraw
                    // are sent; a code with no such entrust adds nothing to the count.
                    foreach (EntrustQryResponse entrustInfo in entrustInfos.Where(s => s.StockCode == withdrawCodeInfo.ComponentCode && s.EntrustStatus == ETFEntrustStatus.CanWithdraw).ToList())
                    {
                        WithdrawRequest requestInfo = new WithdrawRequest(SecuUser)
                        {
                            EntrustNo = entrustInfo.EntrustNo,
                            EntrustProp = EntrustJYDelegateTypeV2.Single,
                            ExchangeType = entrustInfo.ExchangeType
                        };
                        int requestId = RequestId.New();
                        SendWithDraw(requestInfo, requestId);
                        // Counts requests sent, not withdrawals confirmed.
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 异常情况
        /// </summary>
        private void NotExistedData(int tradeNo)
        {
            if (ETFTrendViewModels.ContainsKey(tradeNo))
            {
                ETFProcessInfo processInfo = ETFTrendViewModels[tradeNo].ETFProcessInfo;
                // Marks the process as failed so the process list shows the error; an unknown
                // trade number is ignored.
                processInfo.HasError = true;
                processInfo.ProcessErrorInfo = logBuilder.ToString();
            }
        }

        /// <summary>
        /// 添加处理例外内容
        /// </summary>
        /// <param name="entrustBs">委托方向</param>
        /// <param name="componentInfo">成份信息</param>
        /// <returns>每一有例外内容的结果</returns>
        private ETFBatchEntrustExceptInfo AddBatchEntrustExceptInfo(char entrustBs, ETFComponentInfo componentInfo)
        {
            // Returns IsNeedExcept false with no text when no rule matches, so callers can always
            // read the result.
            ETFBatchEntrustExceptInfo batchEntrustExceptInfo = new ETFBatchEntrustExceptInfo();
            // '1' is treated as buy and any other value as sell. Up-limit is checked before
            // down-limit, so at most one reason is set.
            if (entrustBs == '1')
            {
                if ((componentInfo.Status == ETFEntrustStatus.UpLimit) && (ExceptBuyUpCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外买入涨停代码设置为是：{0}", componentInfo.ComponentCode);
                }
                else if ((componentInfo.Status == ETFEntrustStatus.DownLimit) && (ExceptBuyDownCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外买入跌停代码设置为是：{0}", componentInfo.ComponentCode);
                }
            }
            else
            {
                if ((componentInfo.Status == ETFEntrustStatus.UpLimit) && (ExceptSellUpCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外卖出涨停代码设置为是：{0}", componentInfo.ComponentCode);
                }
                else if ((componentInfo.Status == ETFEntrustStatus.DownLimit) && (ExceptSellDownCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外卖出跌停代码设置为是：{0}", componentInfo.ComponentCode);
                }
            }
            return batchEntrustExceptInfo;
        }

        /// <summary>
        /// 自动撤单
        /// </summary>
        private void AutoWithdrawing()
        {
            // The two placeholder items are not numeric trade numbers, so they are rejected before
            // int.Parse and the timer is stopped.
            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
                return;
            }
            // Auto-withdrawing stops as soon as none of the three runs shows the Executing label.
            if (AutoPurchaseButtonContent != ETFActionName.Executing &&
                BuyBasketAndPurchaseButtonContent != ETFActionName.Executing &&
                AutoRedeemButtonContent != ETFActionName.Executing)
            {
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
                return;
            }


            // ETFTrendViewModels is indexed directly here, so the selected trade number must already have
            // an entry, or a KeyNotFoundException is thrown.
            int innerTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
            string tradeType = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.TradeType;
            // Other trade types fall through without stopping the timer or clearing
            // isAutoWithdrawing.
            if ((tradeType == ETFTradeType.Purchase) || (tradeType == ETFTradeType.Redeem) ||
                (tradeType == ETFTradeType.BuyBasketAndPurchase))
            {
                int entrustCount = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.EntrustCount;
                int completeCount = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.CompleteCount;
                string status = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.Status;
                if ((status == ETFStatus.PartialSuccessful) || (status == ETFStatus.WithdrawPartialSucessful))
                {
                    // Withdrawing continues only while some entrusts are still not complete; once
                    // EntrustCount equals CompleteCount, the code below switches auto-withdrawing
                    // off.
                    if (entrustCount != completeCount)
                    {
                        // The timer is stopped during the pass and restarted afterwards, so ticks
                        // that arrive while the query or withdraw requests are being issued do not
                        // start another pass.
                        autoTradeTimer.Stop();
                        // Alternates between two passes on each period: one pass queries the
                        // entrusts for this channel and sets vvH9hEA2MX, the next withdraws using
                        // the component statuses that query refreshed and clears it. Withdrawing
                        // therefore always follows a query.
                        if (vvH9hEA2MX)
                        {
                            //撤掉所有未成交、已报未成交、正报未报、废单和未知的
                            List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
                            lock (keySyncAdd)
                            {
                                componentInfos = ETFTrendViewModels[innerTradeNo].ComponentDictionary.Values
                                .Where(s => s.Status == ETFComponentStatus.NotTraded
                                || s.Status == ETFComponentStatus.RedeemNotTraded
                                || s.Status == ETFComponentStatus.NotReport
                                || s.Status == ETFComponentStatus.Failed
                                || s.Status == ETFComponentStatus.UnKnown).ToList();
                            }
                            ExceptionWithdraw(componentInfos);
                            vvH9hEA2MX = false;
                        }
                        else
                        {
                            QueryEntrustReq(innerTradeNo.ToString(), tradeType, false);
                            vvH9hEA2MX = true;
                        }
                        autoTradeTimer.Start();
                        return;
                    }
                }
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
                return;
            }
        }

        /// <summary>
        /// 自动撤单定时器触发
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">触发事件</param>
        private void autoWithdrawingTimer_Tick(object sender, EventArgs e)
        {
            if (isAutoWithdrawing)
            {
                tjf9MfRkg4++;
                // Runs AutoWithdrawing only on every tRR9tcL8bP-th tick, so the timer interval
                // times tRR9tcL8bP is the real period; with an interval of 1 s and tRR9tcL8bP of
                // 3, a pass happens every 3 s. The counter is reset after the pass, so it never
                // runs past the target.
                if (tjf9MfRkg4 == tRR9tcL8bP)
                {
                    AutoWithdrawing();
                    tjf9MfRkg4 = 0;
                }
            }
        }

        private void etfTradeNoTimer_Tick(object sender, EventArgs e)
        {
            if (rMc9Nn6fjc.IsEnabled)
            {
                BV99U0lx3l++;
                if (BV99U0lx3l == tRR9tcL8bP)
                {
                    // One-shot: the timer disables itself at the target count, so the delayed
                    // entrust query is sent only once per arming.
                    rMc9Nn6fjc.IsEnabled = false;
                    if (TradeNoInfo.TradeNoKey != DistrictValue.ConstItemNull 
                        && TradeNoInfo.TradeNoKey != DistrictValue.ConstSingleArrivalItem)
                    {
                        int innerTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
                        string tradeType = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.TradeType;
                        QueryEntrustReq(TradeNoInfo.TradeNoKey, tradeType, false);
                    }
                }
            }
        }

        /// <summary>
        /// 自动申购
        /// </summary>
        private void PurchaseExecMethod()
        {
            // Amount is capped at one ETF unit; with an ETFUnit of 1000000, an amount of 1000001
            // is rejected.
            if (EntrustAmount > ETFUnit)
            {
                MessageBox.Error("委托数量不能超过ETF份额单位!", "提示");
                return;
            }
            if (EntrustBS == '1')
            {
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                    TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    // With no process selected, all components are marked confirmed before a new
                    // purchase is queried.
                    lock (keySyncAdd)
                    {
                        ComponentInfos.ToList().ForEach(s => s.IsConfirmed = "是");
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Purchase, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).TradeType == ETFTradeTypeValue.Purchase)
                {
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Purchase, true);
                }
                else
                {
                    MessageBox.Error("当前通道正在进行一篮子买入操作!", "提示");
                    return;
                }
            }
            else if (EntrustBS == '2')
            {
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                    TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    MessageBox.Error("处理中查询项不包含赎回!", "提示");
                    return;
                }
                if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).Status == ETFStatus.Complete)
                {
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Redeem, true);
                }
                else
                {
                    MessageBox.Error("处理中查询项不包含赎回!", "提示");
                    return;
                }
            }
        }

        /// <summary>
        /// 自动赎回
        /// </summary>
        private void RedeemExecMethod()
        {
            if (EntrustBS == '1')
            {
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                    TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    lock (keySyncAdd)
                    {
                        // The amount may not exceed the component's remaining amount yet to be
                        // redeemed, checked under the component lock.
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(rQZuYyS9Ro).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.BuyAndRedeem, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).Status == ETFStatus.PartialSuccessful)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(s6JuouD5Ad).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.BuyAndRedeem, true);
                }
                else
                {
                    MessageBox.Error("处理中项不包含批量申购!", "提示");
                    return;
                }
            }
            else if (EntrustBS == '2')
            {
                // The empty placeholder is rejected, but the single-arrival placeholder is allowed
                // and starts a batch redeem.
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull)
                {
                    MessageBox.Error("当前通道不是批量赎回!", "提示");
                    return;
                }
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(T9UuGTHgxB).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Batch_Redeem, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).TradeType == ETFTradeTypeValue.Batch_Redeem)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(YXnuWkjh2y).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Batch_Redeem, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).Status == ETFStatus.Successful)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(XeouV9Z1xh).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Batch_Redeem, true);
                }
                else
                {
                    MessageBox.Error("当前通道不是批量赎回!", "提示");
                    return;
                }
            }
        }

        /// <summary>
        /// ETF过程信息发生变化的处理，计算并显示委托信息
        /// 处理不同通道时进行区分处理
        /// </summary>
        /// <param name="showAllMsg">显示所有委托信息，默认是false 否</param>
        private void TradeNoChanged(bool showAllMsg)
        {
            if (TradeNoInfo == null)
            {
                return;
            }

            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                return;
            }

            List<EntrustQryResponse> tempEntrustInfo = new List<EntrustQryResponse>();
            lock (keySync)
            {
                // Entrust data is only looked up for a known trade number; for an unknown one, the
                // grid is set to an empty list.
                if (ETFTrendViewModels.ContainsKey(int.Parse(TradeNoInfo.TradeNoKey)))
                {
                    if (showAllMsg)
                    {
                        // showAllMsg keeps only EntrustQry records. With it off, the shared list
                        // is passed as it stands, while the lock is still held.
                        tempEntrustInfo = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].EntrustInfos
                            .Where(s => s.BusinessType == ETFBusinessType.EntrustQry).ToList();
                    }
                    else
                    {
                        tempEntrustInfo = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].EntrustInfos;
                    }
                }
                EntrustInfos = ConvertList1(tempEntrustInfo).GoObservableCollection();
             }
        }

        /// <summary>
        /// ETF过程信息发生变化的处理，计算并显示ETF成份信息
        /// 处理不同通道时进行区分处理
        /// </summary>
        /// <param name="showAllMsg">显示所有ETF成份信息，默认是false 否</param>
        private void TradeNoChangeComponentCodes(bool showAllMsg)
        {
            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                return;
            }
            int innerTradeNo=int.Parse(TradeNoInfo.TradeNoKey);

            List<ETFComponentInfo> listETFComponents=new List<ETFComponentInfo>();
            lock (keySyncAdd)
            {
                // showAllMsg shows only confirmed components ("是").
                if (showAllMsg)
                {
                    // Indexed without a key check, unlike TradeNoChanged, so the trade number must
                    // exist.
                    listETFComponents = ETFTrendViewModels[innerTradeNo]
                    .ComponentDictionary.Values.Where(s => s.IsConfirmed == "是")
                    .ToList();
                }
                else
                {
                    listETFComponents = ETFTrendViewModels[innerTradeNo]
                    .ComponentDictionary.Values.ToList();
                }
                ComponentInfos = ConvertList(listETFComponents).GoObservableCollection();
             }
        }

        /// <summary>
        /// 通道过程变化的处理
        /// 不同之处：显示所有还是过程进行中的数据时
        /// </summary>
        /// <param name="showAllMsg"> 显示所有过程信息，默认是false 否</param>
        private void TradeNoInfoChanged(bool showAllMsg)
        {
            // With no processes, ProcessInfos keeps its previous content rather than being
            // cleared.
            if (ETFTrendViewModels.Count == 0)
            {
                return;
            }

            List<ETFProcessInfo> listProcessInfos=new List<ETFProcessInfo>();
            if (showAllMsg)
            {
                // showAllMsg leaves out processes that have no entrusts yet.
                ETFTrendViewModels.Values
                    .Where(s => s.EntrustInfos.Count != 0)
                    .ToList()
                    .ForEach(s => listProcessInfos.Add(s.ETFProcessInfo));
            }
            else
            {
                ETFTrendViewModels.Values
                    .ToList()
                    .ForEach(s => listProcessInfos.Add(s.ETFProcessInfo));
            }
            ProcessInfos = ProcessList(listProcessInfos).GoObservableCollection();
        }
        #endregion
    }
}
