/*
 * Places automatic buy orders for a limit-up grab tool. Each quote snapshot goes to OfferFirstCB,
 * which checks that the monitor entry is still active, that the account was initialized today,
 * that price and amount are set, that the time is inside the window and that the stock has not
 * fired yet. It then tests whether the quote is at limit up and whether the bid-one size or value
 * reaches the threshold. On a trigger it records the stock in _triggeredInfoDict, has EntrustAsync
 * split the amount and send one batch through the credit or ordinary account, logs the returned
 * entrust numbers and completes monitoring.
 */
using TORREBEX.Log;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Algorithm;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢封板
    /// </summary>
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        #region 初始化
        /// <summary>
        /// Marks the service as not ready and shows a starting tip before the core initialization
        /// runs on a thread-pool thread, so the caller is not blocked while it runs.
        /// </summary>
        private async void InitPara()
        {
            TipInfo = "抢封板服务启动中";
            IsReady = false;
            await Task.Run(() => InitParaCoreAsync());
        }
        #endregion

        #region 行情回调
        /// <summary>
        /// 优先买入信息
        /// </summary>
        private async void OfferFirstCB(GrabLimitUpMonitorInfo info, QuoteSnapshot snapshot)
        {
            #region 委托前过滤检查

            // The log calls here and below read snapshot.ProdCode, so snapshot itself must not be
            // null.
            if (info == null)
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-抢封板信息为空");
                return;
            }

            // The switch and the monitor status are read again on every quote, so a change to
            // either stops ordering at the next snapshot.
            if (!info.IsAutoEntrust)
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-自动委托开关{info.IsAutoEntrust}已更改");
                return;
            }

            if (info.MonitorStatus != GrabLimitUpMonitorStatus.Monitoring)
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-监控状态{info.MonitorStatus}已更改");
                return;
            }

            // Only snapshots in the TradedConstituent status can lead to an order.
            if (snapshot.TradeStatus != TradeStatus.TradedConstituent)
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-交易状态{snapshot.TradeStatus}非交易中");
                return;
            }

            // The account's InitDate is compared as an eight-digit yyyyMMdd integer with today's
            // date, so an account initialized on an earlier day places no order.
            if (SecuUser.InitDate != int.Parse(DateTime.Now.ToString("yyyyMMdd")))
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-账号初始化日期{SecuUser.InitDate}!={DateTime.Now.ToString("yyyyMMdd")}");
                return;
            }

            // A zero price is detected with a tolerance-based comparison rather than exact
            // equality.
            if (DoubleHelper.DoubleEquals(info.EntrustPrice, 0) ||
                info.EntrustAmount == 0)
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-委托价格{info.EntrustPrice}或委托数量{info.EntrustAmount}为0");
                return;
            }

            // The time is read as an HHmmss integer, for example 9:30:05 becomes 93005, so
            // BeginTime and EndTime must use the same form; both bounds are inclusive.
            int curTime = int.Parse(DateTime.Now.ToString("HHmmss"));
            if (curTime < info.BeginTime || curTime > info.EndTime)
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-当前时间{curTime}不在检查时间范围内"
                    + $"【{info.BeginTime}--{info.EndTime}】");
                return;
            }

            // Each stock code triggers at most one batch, whatever the result of that batch.
            if (_triggeredInfoDict.ContainsKey(snapshot.ProdCode))
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-已经触发过一次，忽略本次行情");
                return;
            }

            #endregion

            #region 触发模式检查
            // Only a limit-up quote is tested further, and a trigger type other than the two
            // handled here leaves isSucTrigger false.
            bool isSucTrigger = false;
            if (QuoteHelper.IsLimitUp(snapshot, false))
            {
                if (info.AutoEntrustTriggerType == GrabLimitUpAutoEntrustTriggerType.BidOneBalance)
                {
                    // Bid-one amount is in hands, so value = hands × shares per hand × price; e.g.
                    // 500 hands × 100 shares × 10.00 = 500,000 yuan, which must reach a positive
                    // BidOneBalance.
                    double balance = (double)(snapshot.BidInfos[0].Amount * snapshot.SharesPerHand * snapshot.BidInfos[0].Price);
                    if (info.BidOneBalance > 0 && DoubleHelper.DoubleGreaterThanEquals(balance, info.BidOneBalance))
                    {
                        isSucTrigger = true;
                        string curTriggerAmout = $"优先买入-股票{snapshot.ProdCode}-买一金额触发本次触发成功";
                        LogPlugin.AddLog(curTriggerAmout);
                        LogInfo($"{curTriggerAmout}" +
                            $"，最新价{snapshot.LastPrice}，涨停价{snapshot.UpPrice}，卖一价{snapshot.OfferInfos[0].Price}" +
                            $"，买一股数{snapshot.BidInfos[0].Amount}（手），买一价格{snapshot.BidInfos[0].Price}，每手股数{snapshot.SharesPerHand}，计算买一金额{balance}元" +
                            $"，设置参数{info.BidOneBalance}元");
                    }
                    else
                    {
                        LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-买一股数{snapshot.BidInfos[0].Amount}（手），买一价格{snapshot.BidInfos[0].Price}，每手股数{snapshot.SharesPerHand}" +
                            $"，计算买一金额{balance}元，未达到设置参数{info.BidOneBalance}元");
                    }
                }
                else if (info.AutoEntrustTriggerType == GrabLimitUpAutoEntrustTriggerType.BidOneAmount)
                {
                    // Here the threshold is compared directly in hands, with no price involved.
                    if (info.BidOneAmount > 0
                        && snapshot.BidInfos[0].Amount >= info.BidOneAmount)
                    {
                        isSucTrigger = true;
                        string curTriggerAmout = $"优先买入-股票{snapshot.ProdCode}-买一股数触发本次触发成功";
                        LogPlugin.AddLog(curTriggerAmout);
                        LogInfo($"{curTriggerAmout}" +
                            $"，最新价{snapshot.LastPrice}，涨停价{snapshot.UpPrice}，卖一价{snapshot.OfferInfos[0].Price}" +
                            $"，买一股数{snapshot.BidInfos[0].Amount}（手），设置参数{info.BidOneAmount}（手）");
                    }
                    else
                    {
                        LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-买一股数{snapshot.BidInfos[0].Amount}（手）" +
                            $"，未达到设置参数{info.BidOneAmount}（手）");
                    }
                }
            }
            else
            {
                LogDebugInfo($"优先买入-股票{snapshot.ProdCode}-最新价{snapshot.LastPrice}，涨停价{snapshot.UpPrice}，卖一价{snapshot.OfferInfos[0].Price}" +
                    $"，未满足涨停");
            }

            if (!isSucTrigger)// 未满足条件，直接返回
                return;
            #endregion

            #region 开始批量委托
            ShowingBuying(info);

            // The same list object is held by triggeredInfo, so numbers added after the await also
            // appear in the stored record.
            List<string> entrustNos = new List<string>();
            var triggeredInfo = new GrabLimitUpTriggeredInfo()
            {
                StockCode = info.StockCode,
                ExchangeType = info.ExchangeType,
                EntrustType = GetCreditEntrustType(info),
                TriggerTime = DateTime.Now.ToString("HHmmss"),
                EntrustNos = entrustNos,
            };
            // The stock is recorded before the batch is sent, whether it then succeeds or fails, so
            // a quote callback for it that comes while the batch is awaited places no second batch.
            // The entrust numbers are added to the record's list once the batch returns.
            if (!_triggeredInfoDict.TryAdd(info.StockCode, triggeredInfo))
                return;
            // Other quote callbacks may run during this await, which is why the stock was recorded
            // before it.
            var res = await EntrustAsync(info);

            string entrustNoView = string.Empty;
            // Responses with an empty EntrustNo are skipped; the others are kept and joined with
            // commas for display, e.g. two numbers give "a,b".
            if (res.Response.SuccessNum > 0)
            {
                for (int i = 0; i < res.Response.Responses.Count; i++)
                {
                    if (!string.IsNullOrEmpty(res.Response.Responses[i].EntrustNo))
                    {
                        entrustNos.Add(res.Response.Responses[i].EntrustNo);
                        string noView = GetEntrustNoView(res.Response.Responses[i].EntrustNo);
                        entrustNoView += string.IsNullOrEmpty(entrustNoView) ? noView : $",{noView}";
                    }
                }
            }
            // An error reply can still carry successful orders, so the message lists any entrust
            // numbers gathered above.
            if (res.HasError)
            {
                string errInfo = string.IsNullOrEmpty(entrustNoView) ? $"股票{info.StockCode}批量委托异常，{res.ErrorInfo}" :
                    $"股票{info.StockCode}批量委托异常，{res.ErrorInfo}，部分委托成功：{entrustNoView}";
                LogPlugin.AddLog(errInfo);
            }
            else
            {
                // The total shown is SuccessNum + FailNum, not the number of split pieces
                // requested.
                LogPlugin.AddLog($"股票{info.StockCode}批量委托成功，"
                    + $"总共【{res.Response.SuccessNum + res.Response.FailNum}】笔，成功【{res.Response.SuccessNum}】笔，失败【{res.Response.FailNum}】笔。" +
                    $"{entrustNoView}");
            }
            // Monitoring is completed after a success and after an error alike.
            CompleteMonitor(info);
            #endregion
        }
        #endregion

        #region 批量委托
        /// <summary>
        /// 批量委托
        /// </summary>
        /// <param name="info">抢板信息</param>
        private async Task<Reply<BatchEntrustResponse>> EntrustAsync(GrabLimitUpMonitorInfo info)
        {
            // The parameters are copied into locals once, so every request in the batch uses the
            // same values.
            string stockCode = info.StockCode;
            string exchangeType = info.ExchangeType;
            double entrustPrice = info.EntrustPrice;
            int entrustAmount = info.EntrustAmount;
            // The entrust type is resolved the same way as for the stored trigger record; the
            // amount is then split into per-order quantities according to the split type, the
            // stock type, the exchange and the node type of the account in use.
            char entrustType = GetCreditEntrustType(info); // 委托类型，0买入，1卖出
            //将总数拆分成N份
            List<int> amountList = TradeHelper.GetSplitAmountList(info.SplitType, SplitModeEnum.SecuSplit, MarketExchangeTypeHelper.MarketCodeToStockType(info.MarketCode), exchangeType,
                "0", entrustAmount, true, UseCredit ? CreUser.NodeType : SecuUser.NodeType);
            // '0' is labelled as a limit buy and any other value as a limit sell; the label is
            // used only in the log.
            string entrustType2 = entrustType == '0' ? "限价买入" : "限价卖出";
            string logInfo = $"股票{stockCode}-抢板拆分份数：{amountList.Count}（{entrustType2}）";
            LogPlugin.AddLog(logInfo);
            LogInfo(logInfo);
            //一次最多委托笔数限制
            int SingleEntrustMaxNum = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);
            // The split is capped by the SPLIT_TOP_LIMIT setting; e.g. 12 pieces with a limit of
            // 10 keep the first 10, and the amount in the dropped pieces is not sent.
            if (amountList.Count > SingleEntrustMaxNum)
            {
                amountList = amountList.GetRange(0, SingleEntrustMaxNum);
                logInfo = $"股票{stockCode}-抢板拆分份数达到{SingleEntrustMaxNum}份，一次最多委托笔数{SingleEntrustMaxNum}笔，进行截取";
                LogPlugin.AddLog(logInfo);
                LogInfo(logInfo);
            }
            // The default reply is replaced by the result of one of the branches below.
            Reply<BatchEntrustResponse> res = new Reply<BatchEntrustResponse>();
            // UseCredit chooses the credit account with margin requests; otherwise the ordinary
            // securities account is used.
            if (UseCredit)
            {
                var reqs = amountList.Select(i =>
                {
                    // Every request has EntrustBs '1' and EntrustProp "0", and the
                    // confirm-and-report setting is read again for each request when its flag is
                    // set.
                    var tmpReq = new MarginEntrustRequest(CreUser)
                    {
                        ExchangeType = exchangeType,
                        StockCode = stockCode,
                        EntrustAmount = i,
                        EntrustPrice = entrustPrice,
                        EntrustBs = '1',
                        EntrustProp = "0",
                        EntrustType = entrustType,
                        AssetProp = CreUser.AssetProp,
                        RegisteSureFlag = SettingService.Read<bool>(Constant.CONFIRM_AND_REPORT) ? '1' : '0',
                    };
                    // PtEntrustSrc tags each order with this tool's menu id, in both branches.
                    tmpReq.PtEntrustSrc = TradeMenuId;
                    return tmpReq;
                }).ToList();
                res = await CreUser.BatchEntrust(reqs);
            }
            else
            {
                var reqs = amountList.Select(i =>
                {
                    // Ordinary requests also carry the operator's entrust way and station; the
                    // credit requests above set neither.
                    var tmpReq = new EntrustRequest(SecuUser);
                    tmpReq.OpEntrustWay = OpEntrustWay;
                    tmpReq.OpStation = OpStation;
                    tmpReq.ExchangeType = exchangeType;
                    tmpReq.EntrustBs = '1';
                    tmpReq.StockCode = stockCode;
                    tmpReq.EntrustPrice = entrustPrice;
                    tmpReq.EntrustAmount = i;
                    tmpReq.PtEntrustSrc = TradeMenuId;
                    return tmpReq;
                }).ToList();
                res = await SecuUser.BatchEntrust(reqs);
            }
            // The reply is returned without checks, and OfferFirstCB inspects SuccessNum,
            // Responses and HasError itself.
            return res;
        }
        #endregion
    }
}
