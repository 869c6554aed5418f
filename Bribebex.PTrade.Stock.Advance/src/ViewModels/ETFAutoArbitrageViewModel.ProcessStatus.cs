/*
 * Drives the per-basket lifecycle of automatic ETF arbitrage. It sends primary-market subscription
 * and redemption orders, places secondary-market ETF orders and decides when component orders must
 * be re-sent. It also rebuilds process snapshots from their stored status and totals filled
 * amounts with fee rates. Every order path first registers its request id in
 * entrustNoProcessDictionary against the owning process number, then submits asynchronously. The
 * snapshot helpers read the status held in processInfoDictionary, so a process must already be
 * stored there before any non-zero process number is passed in. A timer callback counts ticks
 * while auto-withdrawing and periodically triggers the withdraw routine.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Timers;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {
        #region <相应申购委托>

        /// <summary>
        /// Submits one subscription order for the fund, sized at the fund's ReportUnit with fixed
        /// price 1 and property "P". It does nothing unless the process number and the fund code
        /// are both already known, so unknown input is silently ignored rather than raising an
        /// error.
        /// </summary>
        private void applyAtFixedPrice(long processNo, string fundCode)
        {
            if (processInfoDictionary.ContainsKey(processNo) && etfCodeDictionary.ContainsKey(fundCode))
            {
                // The fund's code-query row supplies the exchange, code and basket size used for
                // both the API request and the tracked copy below.
                ETFCodeQryResponse etfCodeInfo = etfCodeDictionary[fundCode];

                ETFApplyRequest etfApplyRequest = new ETFApplyRequest(SecuUser)
                {
                    ExchangeType = etfCodeInfo.ExchangeType,
                    StockCode = etfCodeInfo.StockCode,
                    EntrustAmount = etfCodeInfo.ReportUnit,
                    EntrustPrice = 1,
                    EntrustBs = '1',
                    EntrustProp = "P",
                };
                // The order-source tag is set outside the initializer but before submission, so
                // the request is complete when it is sent.
                etfApplyRequest.PtEntrustSrc = TradeMenuId;

                // A fresh id links the asynchronous reply back to this process through
                // entrustNoProcessDictionary.
                int requestId = RequestId.New();

                // A plain EntrustRequest mirror of the subscription is kept because the tracking
                // entry stores that type, not the ETF-specific request.
                EntrustRequest entrustRequest = new EntrustRequest(SecuUser)
                {
                    ExchangeType = etfApplyRequest.ExchangeType,
                    StockCode = etfApplyRequest.StockCode,
                    EntrustAmount = etfApplyRequest.EntrustAmount,
                    EntrustPrice = etfApplyRequest.EntrustPrice,
                    EntrustBs = etfApplyRequest.EntrustBs,
                    EntrustProp = etfApplyRequest.EntrustProp
                };
                // The mapping is registered before the asynchronous call is issued, so the id is
                // already tied to the process when the request goes out; TryAdd leaves an existing
                // entry unchanged if the id were ever reused.
                entrustNoProcessDictionary.TryAdd(requestId, new ETFAutoArbitrageEntrustInfo
                {
                    ProcessNo = processNo,
                    EntrustRequest = entrustRequest
                });

                string message = string.Format("正在申购一篮子，每篮子数量为【{0}】", etfApplyRequest.EntrustAmount);
                // The log entry is written before sending, so it records the attempt even if the
                // send later fails.
                addAutoArbitrageLog(processNo, false, etfApplyRequest.StockCode, message);
                SecuUser.SecuApiService.ETFApplyAsync(etfApplyRequest, requestId);
            }
        }

        #endregion

        #region <赎回委托>

        /// <summary>
        /// Mirrors applyAtFixedPrice for redemption: same guard, same ReportUnit amount, price 1
        /// and property "P", but with side '2' and the redeem API call.
        /// </summary>
        private void redeem(long processNo, string fundCode)
        {
            if (processInfoDictionary.ContainsKey(processNo) && etfCodeDictionary.ContainsKey(fundCode))
            {
                ETFCodeQryResponse etfCodeInfo = etfCodeDictionary[fundCode];

                ETFRedeemRequest etfRedeemRequest = new ETFRedeemRequest(SecuUser)
                {
                    ExchangeType = etfCodeInfo.ExchangeType,
                    StockCode = etfCodeInfo.StockCode,
                    EntrustAmount = etfCodeInfo.ReportUnit,
                    EntrustPrice = 1,
                    EntrustBs = '2',
                    EntrustProp = "P",
                };
                etfRedeemRequest.PtEntrustSrc = TradeMenuId;

                int requestId = RequestId.New();

                // Unlike the subscription path, this mirror also copies OpEntrustWay and OpStation
                // from the redeem request.
                EntrustRequest entrustRequest = new EntrustRequest(SecuUser)
                {
                    OpEntrustWay = etfRedeemRequest.OpEntrustWay,
                    OpStation = etfRedeemRequest.OpStation,
                    ExchangeType = etfRedeemRequest.ExchangeType,
                    StockCode = etfRedeemRequest.StockCode,
                    EntrustAmount = etfRedeemRequest.EntrustAmount,
                    EntrustPrice = etfRedeemRequest.EntrustPrice,
                    EntrustBs = etfRedeemRequest.EntrustBs,
                    EntrustProp = etfRedeemRequest.EntrustProp
                };
                // Registered before the asynchronous send, for the same reason as in the
                // subscription path.
                entrustNoProcessDictionary.TryAdd(requestId, new ETFAutoArbitrageEntrustInfo
                {
                    ProcessNo = processNo,
                    EntrustRequest = entrustRequest
                });

                string message = string.Format("正在赎回一篮子，每篮子数量为【{0}】", etfRedeemRequest.EntrustAmount);
                addAutoArbitrageLog(processNo, false, etfRedeemRequest.StockCode, message);
                SecuUser.SecuApiService.ETFRedeemAsync(etfRedeemRequest, requestId);
            } 
        }

        #endregion
        
        #region <生成当次一篮子申购/赎回的进程信息>

        /// <summary>
        /// Builds a process snapshot. A processNo of 0 means "create a new process" with a
        /// generated number; any other value refreshes the stored process instead. A new process
        /// requires fundCode to be a key of etfCodeDictionary, because the indexer is used without
        /// a check.
        /// </summary>
        private ETFProcessInfo createAndGetETFProcessInfo(string fundCode, string direction, long processNo = 0)
        {
            ETFProcessInfo etfProcessInfo = new ETFProcessInfo();

            // New-process branch: every field is initialized here, and the starting status depends
            // on direction.
            if (processNo == 0)
            {
                ETFCodeQryResponse etfCodeInfo = etfCodeDictionary[fundCode];

                // The new number is today's yyyyMMdd digits followed by an index one above the
                // highest index already used today, starting from 1.
                int processNoIndex = 1;
                // Only keys whose first eight digits equal today's date take part; keys from
                // earlier days never raise the index.
                foreach (long processKey in processInfoDictionary.Keys.Where(t => t.ToString().Substring(0, 8) == DateTime.Now.ToString("yyyyMMdd")))
                {
                    // The index is whatever follows the eight date digits, so indexes past 9
                    // simply make the number longer. For example, if today's keys end in 1 and 3,
                    // processNoIndex becomes 4 and the new number is the date digits followed by
                    // 4.
                    string tmpProcessNoIndex = processKey.ToString().Substring(8, processKey.ToString().Length - 8);
                    int tmpProcessNoIndex2 = int.Parse(tmpProcessNoIndex);
                    if (tmpProcessNoIndex2 >= processNoIndex)
                    {
                        processNoIndex = (tmpProcessNoIndex2 + 1);
                    }
                }
                long tmpProcessNo = long.Parse(string.Format("{0}{1}", DateTime.Now.ToString("yyyyMMdd"), processNoIndex));

                etfProcessInfo.TradeNo = tmpProcessNo;
                etfProcessInfo.ETFCode = etfCodeInfo.FundCode;
                etfProcessInfo.IsStart = true;
                etfProcessInfo.Direction = direction;
                etfProcessInfo.BasketUnit = basketUnit;
                // A buy process starts at ApplyProcessStep4 and any other direction starts at
                // RedeemProcessStep2.
                etfProcessInfo.Status = direction == ETFAutoArbitrageStatus.BUY ? ETFAutoArbitrageStatus.ApplyProcessStep4 : ETFAutoArbitrageStatus.RedeemProcessStep2;

                etfProcessInfo.CompleteCount = 0;
                // The estimated balance starts from the fund's cash balance, while the trade
                // balances start at zero and are filled in later.
                etfProcessInfo.EstimateBalance = etfCodeInfo.CashBalance;
                etfProcessInfo.BuyBalance = 0;
                etfProcessInfo.SellBalance = 0;
                etfProcessInfo.IncomeBalance = 0;
                etfProcessInfo.BeginTime = DateTime.Now.ToString("HH:mm:ss");
                etfProcessInfo.EndTime = string.Empty;
                etfProcessInfo.TradeType = direction == ETFAutoArbitrageStatus.BUY ? "申购" : "赎回";

                // An empty list is created so later code can append ETF order numbers without a
                // null check.
                etfProcessInfo.ETFCodeEntrustNos = new List<string>();
                etfProcessInfo.IsBatchEntrustComplete = false;
            }
            else
            {
                // Refresh branch: processNo must be present in processInfoDictionary, because the
                // indexer throws otherwise.
                etfProcessInfo = processInfoDictionary[processNo].ETFProcessInfo;

                // Both counts are computed before Status is reassigned, so they are derived from
                // the stored status rather than the normalized one.
                etfProcessInfo.CompleteCount = getCompleteCount(direction, processNo);
                etfProcessInfo.EntrustCount = getEntrustCount(direction, processNo);
                etfProcessInfo.Status = getStatus(direction, processNo);
            }

            return etfProcessInfo;
        }

        #endregion

        #region <成分股是否需要重新委托>

        /// <summary>
        /// Decides whether a component still needs another order. It sums the filled amounts of the
        /// component's known orders and compares the total with CalculateEntrustAmount. Order
        /// numbers not yet present in the trade data add nothing to the total.
        /// </summary>
        private bool needReEntrustComponent(long processNo, ETFComponentInfo componentInfo)
        {
            int businessAmount = 0;
            EntrustQryResponse lastEntrustInfo = null;

            foreach (string entrustNo in componentInfo.ComponentEntrustNos)
            {
                EntrustQryResponse tmpEntrustInfo;
                if (SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out tmpEntrustInfo))
                {
                    businessAmount += tmpEntrustInfo.BusinessAmount;
                    // The order whose RequestId equals LastRequestId is taken as the latest one
                    // and is kept for the auto-withdraw check.
                    if (tmpEntrustInfo.RequestId == componentInfo.LastRequestId)
                    {
                        lastEntrustInfo = tmpEntrustInfo;
                    }
                }
            }

            // Once fills cover the target, no re-order is placed. For example, a target of 1000
            // with fills of 600 and 400 gives 1000 and returns false, while fills of 600 alone
            // continue to the next check.
            if (businessAmount >= componentInfo.CalculateEntrustAmount)
            {
                return false;
            }

            // Outside auto-withdraw mode, any shortfall is enough to re-order.
            if (isAutoWithdrawing)
            {
                // 自动撤单时，最后一笔委托须已撤单
                if (lastEntrustInfo == null || (lastEntrustInfo.EntrustStatus != '5' && lastEntrustInfo.EntrustStatus != '6'))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region <ETF二级市场委托>

        /// <summary>
        /// Places the secondary-market ETF order for a process. The side is opposite to the process
        /// direction: a BUY process sends side '2' priced from etfSellHandicapType, and any other
        /// direction sends side '1' priced from etfBuyHandicapType.
        /// </summary>
        private void entrustETFCode(long processNo, string direction, ETFCodeQryResponse etfCodeInfo, int entrustAmount, QuoteSnapshot snapshot)
        {
            string operateType = direction == ETFAutoArbitrageStatus.BUY ? etfSellHandicapType : etfBuyHandicapType;

            EntrustRequest entrustRequest = new EntrustRequest(SecuUser)
            {
                ExchangeType = etfCodeInfo.ExchangeType,
                StockCode = etfCodeInfo.FundCode,
                EntrustAmount = entrustAmount,
                EntrustPrice = etfArbitageService.GetHandicapInfo(snapshot, operateType, 0).HandicapPrice
            };
            entrustRequest.EntrustBs = direction == ETFAutoArbitrageStatus.BUY ? '2' : '1';
            entrustRequest.EntrustProp = "P";
            entrustRequest.PtEntrustSrc = TradeMenuId;

            int requestId = RequestId.New();
            // The id is registered against the process before submission, as in the primary-market
            // paths.
            entrustNoProcessDictionary.TryAdd(requestId, new ETFAutoArbitrageEntrustInfo
            {
                ProcessNo = processNo,
                EntrustRequest = entrustRequest
            });

            string message = string.Format("正在委托【{0}】ETF，数量为【{1}】", direction, entrustRequest.EntrustAmount);
            addAutoArbitrageLog(processNo, false, entrustRequest.StockCode, message);
            // This goes through SubmitEntrust rather than the ETF apply or redeem API, because it
            // is an ordinary order for the fund code.
            SubmitEntrust(entrustRequest, requestId);
        }

        #endregion

        #region <成分股申购/赎回完成系数计算>

        /// <summary>
        /// Dispatches by direction. A direction that is neither BUY nor SELL yields 0.
        /// </summary>
        private int getCompleteCount(string direction, long processNo)
        {
            if (direction == ETFAutoArbitrageStatus.BUY)
            {
                return getApplyCompleteCount(processNo);
            }
            else if (direction == ETFAutoArbitrageStatus.SELL)
            {
                return getRedeemCompleteCount(processNo);
            }

            return 0;
        }

        /// <summary>
        /// Only ApplyProcessStep4 keeps the stored CompleteCount; every other status, matched or
        /// not, resets it to 0.
        /// </summary>
        private int getApplyCompleteCount(long processNo)
        {
            int completeCount = 0;

            string status = processInfoDictionary[processNo].ETFProcessInfo.Status;

            // The status-by-status branches are spelled out, but apart from Step4 each one
            // produces the same result as the final else.
            if (status == ETFAutoArbitrageStatus.ApplyProcessStep4)
            {
                // 第4步申购状态等步骤
                completeCount = processInfoDictionary[processNo].ETFProcessInfo.CompleteCount;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep3_1)
            {
                // 第3步成功等状态
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep3_2)
            {
                // 第3步撤单等状态
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep1_1)
            {
                // 第1步成功等状态
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep1_2)
            {
                // 第1步撤单等状态
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.ForcedCompletion)
            {
                // 强制完成
                completeCount = 0;
            }
            else
            {
                completeCount = 0;
            }

            return completeCount;
        }

        /// <summary>
        /// Only RedeemProcessStep2_1 keeps the stored CompleteCount; all other redeem statuses give
        /// 0.
        /// </summary>
        private int getRedeemCompleteCount(long processNo)
        {
            int completeCount = 0;

            string status = processInfoDictionary[processNo].ETFProcessInfo.Status;

            if (status == ETFAutoArbitrageStatus.RedeemProcessStep2)
            {
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep1_1)
            {
                // 第1步成功等状态
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep1_2)
            {
                // 第1步撤单等状态
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep2_1)
            {
                // 第2步成功等状态
                completeCount = processInfoDictionary[processNo].ETFProcessInfo.CompleteCount;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep2_2)
            {
                // 第2步撤单等状态
                completeCount = 0;
            }
            else if (status == ETFAutoArbitrageStatus.ForcedCompletion)
            {
                // 强制完成
                completeCount = 0;
            }
            else
            {
                completeCount = 0;
            }

            return completeCount;
        }

        #endregion

        #region <成分股申购/赎回委托状态计算>

        /// <summary>
        /// Unlike the count dispatchers, an unknown direction falls back to the apply mapping
        /// instead of a neutral value.
        /// </summary>
        private string getStatus(string direction, long processNo)
        {
            if (direction == ETFAutoArbitrageStatus.BUY)
            {
                return getApplyStatus(processNo);
            }
            else if (direction == ETFAutoArbitrageStatus.SELL)
            {
                return getRedeemStatus(processNo);
            }

            return getApplyStatus(processNo);
        }

        /// <summary>
        /// Normalizes an apply status: each _2 step maps to its _1 counterpart, Step4 and the _1
        /// steps map to themselves, and any other status, including ForcedCompletion, becomes an
        /// empty string.
        /// </summary>
        private string getApplyStatus(long processNo)
        {
            string status = processInfoDictionary[processNo].ETFProcessInfo.Status;

            string result = string.Empty;
            if (status == ETFAutoArbitrageStatus.ApplyProcessStep4)
            {
                result = ETFAutoArbitrageStatus.ApplyProcessStep4;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep3_1)
            {
                result = ETFAutoArbitrageStatus.ApplyProcessStep3_1;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep3_2)
            {
                // Step3_2 is reported as Step3_1.
                result = ETFAutoArbitrageStatus.ApplyProcessStep3_1;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep1_1)
            {
                result = ETFAutoArbitrageStatus.ApplyProcessStep1_1;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep1_2)
            {
                // Step1_2 is reported as Step1_1.
                result = ETFAutoArbitrageStatus.ApplyProcessStep1_1;
            }

            return result;
        }

        /// <summary>
        /// Same normalization for redeem: Step1_2 and Step2_2 collapse to their _1 steps, and
        /// unmatched statuses become empty.
        /// </summary>
        private string getRedeemStatus(long processNo)
        {
            string status = processInfoDictionary[processNo].ETFProcessInfo.Status;

            string result = string.Empty;

            if (status == ETFAutoArbitrageStatus.RedeemProcessStep2)
            {
                result = ETFAutoArbitrageStatus.RedeemProcessStep2;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep1_1)
            {
                result = ETFAutoArbitrageStatus.RedeemProcessStep1_1;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep1_2)
            {
                result = ETFAutoArbitrageStatus.RedeemProcessStep1_1;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep2_1)
            {
                result = ETFAutoArbitrageStatus.RedeemProcessStep2_1;
            }
            else if (status == ETFAutoArbitrageStatus.RedeemProcessStep2_2)
            {
                result = ETFAutoArbitrageStatus.RedeemProcessStep2_1;
            }

            return result;
        }

        #endregion

        #region <成分股申购/赎回委托数量计算>

        /// <summary>
        /// An unknown direction yields 0 orders here, unlike the apply and redeem helpers, which
        /// default to 1.
        /// </summary>
        private int getEntrustCount(string direction, long processNo)
        {
            if (direction == ETFAutoArbitrageStatus.BUY)
            {
                return getApplyEntrustCount(processNo);
            }
            else if (direction == ETFAutoArbitrageStatus.SELL)
            {
                return getRedeemEntrustCount(processNo);
            }

            return 0;
        }

        /// <summary>
        /// Defaults to 1 order; only ApplyProcessStep4 keeps the stored EntrustCount. The process
        /// must exist, since the indexer is used directly.
        /// </summary>
        private int getApplyEntrustCount(long processNo)
        {
            string status = processInfoDictionary[processNo].ETFProcessInfo.Status;

            int result = 1;
            if (status == ETFAutoArbitrageStatus.ApplyProcessStep4)
            {
                result = processInfoDictionary[processNo].ETFProcessInfo.EntrustCount;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep3_1)
            {
                result = 1;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep3_2)
            {
                result = 1;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep1_1)
            {
                result = 1;
            }
            else if (status == ETFAutoArbitrageStatus.ApplyProcessStep1_2)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Unlike the apply version, a missing process is tolerated and reports 1 order instead of
        /// throwing.
        /// </summary>
        private int getRedeemEntrustCount(long processNo)
        {
            ETFAutoArbitrageProcessInfo etfProcessInfo;
            if (processInfoDictionary.TryGetValue(processNo, out etfProcessInfo))
            {
                string status = etfProcessInfo.ETFProcessInfo.Status;

                int result = 1;
                if (status == ETFAutoArbitrageStatus.RedeemProcessStep2)
                {
                    result = 1;
                }
                else if (status == ETFAutoArbitrageStatus.RedeemProcessStep1_1)
                {
                    result = 1;
                }
                else if (status == ETFAutoArbitrageStatus.RedeemProcessStep1_2)
                {
                    result = 1;
                }
                else if (status == ETFAutoArbitrageStatus.RedeemProcessStep2_1)
                {
                    // In the second redeem step, the count is the number of components with a
                    // positive calculated amount. For example, three components with amounts 100,
                    // 0 and 200 give 2.
                    result = etfProcessInfo.ComponentInfoDictionary.Values.Count(t => t.CalculateEntrustAmount > 0);
                }
                else if (status == ETFAutoArbitrageStatus.RedeemProcessStep2_2)
                {
                    result = etfProcessInfo.ComponentInfoDictionary.Values.Count(t => t.CalculateEntrustAmount > 0);
                }

                return result;
            }
            else
            {
                return 1;
            }
        }

        #endregion

        #region <开始创建一篮子相关申购监控信息>
        
        /// <summary>
        /// Projects each monitor entry's ETFMonitorInfo into a new list, so callers receive a list
        /// separate from monitorInfoDictionary itself.
        /// </summary>
        private List<ETFMonitorInfo> createAndGetETFAutoArbitrageMonitorInfos()
        {
            var tmpMonitorInfos = monitorInfoDictionary.Select(t => t.Value.ETFMonitorInfo).ToList();
            return tmpMonitorInfos;
        }

        #endregion

        #region <上一套T+2申赎的委托是否为已终止状态>

        /// <summary>
        /// Returns true only when every monitor row has Status "0"; an empty MonitorInfos also
        /// returns true, because Any finds nothing.
        /// </summary>
        private bool createAndGetIsYesterdayApplyRedeemFailure()
        {
            if (MonitorInfos.Any(t => t.Status != "0"))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region <处理上一套T+2申赎的成功失败的结果>

        /// <summary>
        /// Totals filled value for the given orders and returns a pair: index 0 is the buy-side
        /// cost with fees added, and index 1 is the sell-side proceeds with fees deducted. Only the
        /// dictionary's keys are used; each order is looked up in the current trade data, and keys
        /// missing there are skipped.
        /// </summary>
        private double[] createAndGetETFComponentMonitorBalances2(Dictionary<string, EntrustQryResponse> EntrustInfos)
        {
            double tmpBuyGroupBalance = 0;
            double tmpSellGroupBalance = 0;
            double tmpBuyETFCodeBalance = 0;
            double tmpSellETFCodeBalance = 0;

            foreach (string index in EntrustInfos.Keys.ToArray())
            {
                EntrustQryResponse tmpEntrustInfo;
                if (SecuUser.TradeData.EntrustDictionary.TryGetValue(index, out tmpEntrustInfo))
                {
                    // Only orders with property "P" are counted.
                    if (tmpEntrustInfo.EntrustProp != "P")
                    {
                        continue;
                    }

                    // Orders for a code in etfCodeDictionary go to the ETF totals; every other
                    // code goes to the component group totals.
                    if (etfCodeDictionary.ContainsKey(tmpEntrustInfo.StockCode))
                    {
                        if (tmpEntrustInfo.EntrustBS == '1')
                        {
                            WriteLog(string.Format("成分股【{0}】申购买入数量【{1}】价格【{2}】金额【{3}】", tmpEntrustInfo.StockCode, tmpEntrustInfo.BusinessAmount, tmpEntrustInfo.BusinessPrice, (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice)));

                            tmpBuyETFCodeBalance = tmpBuyETFCodeBalance + (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice);
                        }
                        else
                        {
                            WriteLog(string.Format("成分股【{0}】申购卖出数量【{1}】价格【{2}】金额【{3}】", tmpEntrustInfo.StockCode, tmpEntrustInfo.BusinessAmount, tmpEntrustInfo.BusinessPrice, (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice)));

                            tmpSellETFCodeBalance = tmpSellETFCodeBalance + (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice);
                        }
                    }
                    else
                    {
                        if (tmpEntrustInfo.EntrustBS == '1')
                        {
                            WriteLog(string.Format("成分股【{0}】买入数量【{1}】价格【{2}】金额【{3}】", tmpEntrustInfo.StockCode, tmpEntrustInfo.BusinessAmount, tmpEntrustInfo.BusinessPrice, (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice)));

                            tmpBuyGroupBalance = tmpBuyGroupBalance + (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice);
                        }
                        else
                        {
                            WriteLog(string.Format("成分股【{0}】卖出数量【{1}】价格【{2}】金额【{3}】", tmpEntrustInfo.StockCode, tmpEntrustInfo.BusinessAmount, tmpEntrustInfo.BusinessPrice, (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice)));

                            tmpSellGroupBalance = tmpSellGroupBalance + (tmpEntrustInfo.BusinessAmount * tmpEntrustInfo.BusinessPrice);
                        }
                    }
                }
            }

            WriteLog(string.Format("买入价格【{0}】加上买回合比例【{1}】产生的金额【{2}】", tmpBuyGroupBalance, buyStockFeeRate, (tmpBuyGroupBalance * (1 + buyStockFeeRate))));
            WriteLog(string.Format("卖出价格【{0}】加上买回合比例【{1}】产生的金额【{2}】", tmpBuyETFCodeBalance, buyETFFeeRate, (tmpBuyETFCodeBalance * (1 + buyETFFeeRate))));
            WriteLog(string.Format("买出价格【{0}】加上买回合比例【{1}】产生的金额【{2}】", tmpSellGroupBalance, sellStockFeeRate, (tmpSellGroupBalance * (1 - sellStockFeeRate))));
            WriteLog(string.Format("卖入价格【{0}】加上买回合比例【{1}】产生的金额【{2}】", tmpSellETFCodeBalance, sellETFFeeRate, (tmpSellETFCodeBalance * (1 - sellETFFeeRate))));

            // Buy cost uses (1 + rate). For example, a group buy of 10000 at rate 0.001 plus an
            // ETF buy of 5000 at rate 0.0005 gives 10010 + 5002.5 = 15012.5.
            var tmpMonitorBalance = (tmpBuyGroupBalance * (1 + buyStockFeeRate)) + (tmpBuyETFCodeBalance * (1 + buyETFFeeRate));
            // Sell proceeds use (1 - rate). For example, a group sale of 10000 at rate 0.001 gives
            // 9990 before the ETF sale is added.
            var tmpMonitorCommission = (tmpSellGroupBalance * (1 - sellStockFeeRate)) + (tmpSellETFCodeBalance * (1 - sellETFFeeRate));

            return new double[] { tmpMonitorBalance, tmpMonitorCommission };
        }

        /// <summary>
        /// Timer tick handler that counts ticks only while auto-withdraw is on, and runs
        /// OnWithdrawTimer each time the count reaches autoWithdrawSpan. System.Timers raises
        /// Elapsed on a thread-pool thread rather than the UI thread.
        /// </summary>
        private void _AutoWithdrawTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.isAutoWithdrawing == false)
            {
                return;
            }

            this.timerTickCount++;
            // The check is for equality, not at-or-above, so the withdraw runs only when the count
            // lands exactly on the span. For example, with a span of 3 it runs on the third tick
            // and then the count restarts.
            if (this.timerTickCount == this.autoWithdrawSpan)
            {
                this.OnWithdrawTimer();
                // The counter is reset after the withdraw call, so ticks counted while
                // OnWithdrawTimer is running are not lost.
                this.timerTickCount = 0;
            }
        }

        #endregion
    }
}
