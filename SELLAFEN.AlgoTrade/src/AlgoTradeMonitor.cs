/*
 * Runs a sliced algorithmic order over a basket of stocks, tracking what was sent and what traded
 * for each stock and each slice. AutoOrder sends the current slice for every eligible item, either
 * as one async order or as one basket call, and records an AlgoEntrustInfo per stock. It then
 * schedules StockOrder on the shared timer to send whatever part of the slice plan is still open.
 * Each accepted order is wrapped in a WithdrawInfo whose callbacks point back here, and query
 * responses come in through UpdateResponse and UpdateStockEntrust, which deduplicate them under a
 * lock before updating amounts, average price and MPE. OnStart, OnStop and OnCancel move the
 * algorithm, its items and their slices between Running, Suspend, Stop and Finished; SetPara has
 * to supply the log, account and settings first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELLAFEN.DataCenter;
using Newtonsoft.Json;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using SELLAFEN;
using SELLAFEN.Common;
using System.Threading;
using TORREBEX.Log;
using System.Windows;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// 算法交易基类
    /// </summary>
    public class AlgoTradeMonitor : ViewModelBase, IUpdateResponse
    {
        /// <summary>
        ///是否初始化结束 
        /// </summary>
        public bool IsInitFinished
        {
            // Set to false by the constructor; nothing in this class sets it to true.
            get;
            set;
        }
        #region 序列化相关属性

        /// <summary>
        /// 交易参数
        /// </summary>
        public AlgorithmSetting TradeSetings
        {
            // Holds the slice index, algorithm status, timing, side and price parameters. Almost
            // every method reads it without a null check, so it must be assigned before any
            // ordering, timer or response path runs.
            get;
            set;
        }

        /// <summary>
        /// 策略ID
        /// </summary>
        public string ID
        {
            // Used as StrategyID in every TriggerInfos built here, in log text, and as the key
            // handed to Timer.StopActions when the algorithm is suspended or cancelled.
            get;
            set;
        }

        /// <summary>
        /// 主键KEY
        /// </summary>
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// 定时器是否触发
        /// </summary>
        public bool? IsTriggered
        {
            get;
            set;
        }

        /// <summary>
        /// 监控事件
        /// </summary>
        public event RunningExceptionHandle RuningException;


        /// <summary>
        /// 订单字典，key=代码
        /// </summary>
        public Dictionary<string, AlgoPortfolioMonitorItem> MonitorItems
        {
            // Keyed by stock code. An indexer lookup throws KeyNotFoundException for a code that
            // is not present, which is why the response and withdraw callbacks check ContainsKey
            // before indexing.
            get;
            set;
        }

        /// <summary>
        /// 委托细节
        /// </summary>
        [JsonIgnore]
        public AlgoOtherSetting ComonSetting
        {
            // Not serialized; supplied by SetPara. Provides LimitHandleMode for the CanEntrust
            // checks and the MinOrderAmount and MaxOrderAmount bounds applied by GetEntrustAmount.
            get;
            set;
        }
        #endregion

        #region 反序列化相关属性
        /// <summary>
        /// 日志信息
        /// </summary>
        [JsonIgnore]
        public Log log
        {
            // Not serialized, so it is null after deserialization until SetPara runs; the failure
            // and exception paths write to it without a check.
            get;
            set;
        }


        /// <summary>
        /// 账户信息
        /// </summary>
        [JsonIgnore]
        public Account account
        {
            // Passed to every TriggerInfos built by GetTriggerInfo and CreateWithdrawInfo, so
            // orders and withdraws go out under this account.
            get;
            set;
        }

        #endregion

        #region 附加属性
        /// <summary>
        /// 策略创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 临时储存响应的字典
        /// </summary>
        [JsonIgnore]
        public ConcurrentDictionary<string, StockEntrustQueryResponse> responseDic = new ConcurrentDictionary<string, StockEntrustQueryResponse>();
        /// <summary>
        /// Guards UpdateStockEntrust so that the compare-and-replace on responseDic and the amount
        /// updates that follow it run for one response at a time. responseDic is keyed by stock
        /// code plus entrust number and is also the list StopWithdraw works from.
        /// </summary>
        object lockobject = new object();
        #endregion

        /// <summary>
        /// responseDic is built again here on top of its field initializer, and the monitor starts
        /// as not initialized.
        /// </summary>
        public AlgoTradeMonitor()
        {
            responseDic = new ConcurrentDictionary<string, StockEntrustQueryResponse>();
            Random random = new Random();
            IsInitFinished = false;
        }

        #region 公用函数
        /// <summary>
        /// 自动下单开始
        /// </summary>
        /// <param name="nextTriggerTime"></param>
        protected virtual void AutoOrder(DateTime? nextTriggerTime = null)
        {
            // Runs one pass over MonitorItems for the current slice. Items that are Finished, Stop
            // or Suspend, or whose snapshot fails CanEntrust, or that have no price, get nothing
            // for this slice. Any exception logs, raises RuningException and calls OnStop, which
            // suspends the algorithm rather than cancelling it.
            try
            {
                int sliceIndex = TradeSetings.SliceIndex;
                List<StockEntrustRequest> list = new List<StockEntrustRequest>();
                Dictionary<string, AlgoEntrustInfo> algoEntrusDic = new Dictionary<string, AlgoEntrustInfo>();
                // One batch number is shared by every request built in this pass. The basket
                // branch asks for a separate batch number for the combined call.
                int batchNo = SELLAFENContext.EntrustData.GetBatchNo(83, 9);

                foreach (var temp in MonitorItems.Values)
                {
                    if (temp.TradeStatus == AlgoTradeStatus.Finished || temp.TradeStatus == AlgoTradeStatus.Stop
                        || temp.TradeStatus == AlgoTradeStatus.Suspend)
                    {
                        continue;
                    }

                    //判断是不是可以进行委托，例如通过参与率
                    if (!ArbitrageHelper.CanEntrust(ComonSetting.LimitHandleMode, TradeSetings.EntrustBS, QuoteHelper.GetSnapshot(temp.StockCode, temp.StockMarket)))
                    {
                        //不满足条件就继续进行下一条委托。
                        continue;
                    }
                    StockEntrustRequest request = new StockEntrustRequest();

                    double? limit;
                    // In the base implementation a null price means no quote snapshot exists. The
                    // stock is then skipped before any slice record is created. The limit is
                    // stored as LimitPrice through GetValueOrDefault, so a null limit becomes 0.
                    var entrustprice = GetEntrustPrice(temp, out limit);

                    if (entrustprice == null)
                    {
                        continue;
                    }
                    request.EntrustPrice = entrustprice.Value;
                    request.LimitPrice = limit.GetValueOrDefault();

                    request.BatchNo = batchNo;
                    request.EntrustBS = temp.EntrustBS;
                    request.ExchangeType = temp.StockMarket;
                    request.StockCode = temp.StockCode;
                    // StepAmount is clamped by GetEntrustAmount. With MaxOrderAmount 2000 and
                    // MinOrderAmount 100, a StepAmount of 5000 sends 2000, and a StepAmount of 50
                    // becomes 0.
                    int orderAmount = GetEntrustAmount(temp.StepAmount, temp);
                    request.EntrustAmount = orderAmount;
                    request.ModelID = AlgoAdapter.AdapterID;
                    // Items with a StepAmount of zero or less get no slice record and no order.
                    if (temp.StepAmount > 0)
                    {
                        // The slice record counts the clamped amount as already entrusted and
                        // takes the full StepAmount as its PlanAmount. It also registers the
                        // slice's own stop-time timer.
                        AlgoEntrustInfo algoEntrustInfo = this.CreateAlgoEntrusInfo(temp, request);
                        // This runs when clamping cut the amount, for example 5000 planned and
                        // 2000 sent. A follow-up StockOrder for the remaining 3000 is then
                        // scheduled ContineOrderStep trading seconds later under TriggerKey. A
                        // slice zeroed for being under the minimum also gets this follow-up,
                        // because 50 − 0 > 0.
                        if ((temp.StepAmount - request.EntrustAmount) > 0)
                        {
                            SELLAFENContext.Timer.AddAction(Utility.AddTradeSeconds(DateTime.Now, TradeSetings.ContineOrderStep),
                   delegate
                   {
                       StockOrder(algoEntrustInfo);
                   }, TradeSetings.TriggerKey);
                        }
                        // Each code appears once in MonitorItems, so Add never meets a duplicate
                        // within one pass.
                        algoEntrusDic.Add(temp.StockCode, algoEntrustInfo);
                        //这里要保证在公用线程中运行的
                        Application.Current.Dispatcher.Invoke(() => { temp.EntrusDetail.Add(algoEntrustInfo); });
                        // Adds the request amount to the item's entrusted total and recomputes
                        // RemainAmount. This happens even when the amount is 0.
                        UpdateMonitorItem(temp, request);
                        // A zero-amount slice stays recorded and may still get its follow-up, but
                        // it is not part of this send.
                        if (orderAmount == 0)
                        {
                            continue;
                        }
                        list.Add(request);
                    }
                    else
                    {
                        continue;
                    }
                }

                if (list.Count == 0) return;
                // A single request goes through the async entrust call with a callback. Two or
                // more go through one blocking ComStockEntrust basket call.
                if (list.Count == 1)
                {
                    var info = algoEntrusDic[list[0].StockCode];

                    // On success the order gets a WithdrawInfo and is stored in responseDic. On
                    // failure the stock is set to Stop and the item's entrusted total is reduced
                    // by the amount reported in the response. The slice's own counter is left as
                    // it is.
                    SELLAFENContext.EntrustData.StockEntrustAsyc(list[0], GetTriggerInfo(info), true, delegate(StockEntrustResponse e)
                    {
                        if (!e.HasError)
                        {
                            CreateWithdrawInfo(list[0], e, true, info);
                            // The key is the stock code followed by the entrust number. TryAdd
                            // keeps the existing entry if that key is already present.
                            responseDic.TryAdd(e.StockCode + e.EntrustNo, ArbitrageHelper.ConvertStockResponse(e));
                        }
                        else
                        {
                            log.AddLog(string.Format("算法【{0}】:篮子委托股票[{1}]失败:{2}", ID, info.StockCode, e.ErrorInfo), HSLogLevel.WARN);

                            MonitorItems[info.StockCode].TradeStatus = AlgoTradeStatus.Stop;

                            MonitorItems[info.StockCode].OrderManger.AddEntrsut(-e.EntrustAmount);

                        }
                    });

                }
                else
                {
                    SELLAFENUserContext.Logger.LogDebug(string.Format("{0}开始发起篮子委托，第{1}个", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                        TradeSetings.SliceIndex));
                    // The whole basket carries the trigger key and slice index of the first
                    // request's slice. This is harmless, since all slices of one pass share the
                    // current SliceIndex.
                    var response = SELLAFENContext.EntrustData.ComStockEntrust(list, SELLAFENContext.EntrustData.GetBatchNo(83, 9),
                        GetTriggerInfo(algoEntrusDic[list[0].StockCode]), true);
                    SELLAFENUserContext.Logger.LogDebug(string.Format("{0}结束发起篮子委托，第{1}个", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                        TradeSetings.SliceIndex));
                    // HasError here covers the basket call as a whole. Results for each stock are
                    // read from stockEntrustResponses below.
                    if (!response.HasError)
                    {
                        log.AddLog(string.Format("算法【{0}】:篮子委托成功,{1}个成功{2}个失败", ID, response.SuccessNum, list.Count), HSLogLevel.INFO);

                        foreach (StockEntrustResponse item in response.stockEntrustResponses)
                        {
                            if (!item.HasError)
                            {
                                // list.First matches the request by stock code. This is exact
                                // because each code appears at most once in list.
                                CreateWithdrawInfo(list.First(r => r.StockCode == item.StockCode), item, true, algoEntrusDic[item.StockCode]);
                                responseDic.TryAdd(item.StockCode + item.EntrustNo, ArbitrageHelper.ConvertStockResponse(item));
                            }
                            else
                            {
                                // A failed entry with no stock code cannot be matched to an item,
                                // so it is only skipped.
                                if (item?.StockCode == null)
                                {
                                    continue;
                                }
                                log.AddLog(string.Format("算法【{0}】:篮子委托股票[{1}]失败:{2}", ID, item.StockCode, item.ErrorInfo), HSLogLevel.WARN);
                                MonitorItems[item.StockCode].TradeStatus = AlgoTradeStatus.Stop;
                                MonitorItems[item.StockCode].OrderManger.AddEntrsut(-item.EntrustAmount);
                            }
                        }
                    }
                    else
                    {
                        // If the whole basket is rejected, the algorithm is cancelled. OnCancel
                        // stops every item and withdraws live orders on a background task.
                        log.AddLog("算法:" + ID + "篮子委托失败,原因" + response.ErrorInfo, HSLogLevel.ERROR);

                        RuningException?.Invoke("算法:" + ID + "篮子委托失败,原因" + response.ErrorInfo, this);
                        OnCancel();
                    }
                }
            }
            catch (Exception ex)
            {

                SELLAFENUserContext.Logger.LogError(ex.ToString());
                log.AddLog("算法:" + ID + "发生未捕获异常,将停止算法", HSLogLevel.ERROR);
                RuningException?.Invoke("算法:" + ID + "发生未捕获异常,将停止算法", this);
                OnStop();
            }
        }

        /// <summary>
        /// 下单具体代码
        /// </summary>
        protected virtual void StockOrder(AlgoEntrustInfo info)
        {
            // Sends the open part of one slice and reschedules itself until PlanAmount is covered
            // by entrusted plus traded amounts. An exception is only logged, and no further
            // follow-up is scheduled from this call.
            try
            {
                // CanOrder can also finish the whole algorithm and start the final withdraw sweep
                // once TriggerEndTime has passed.
                if (!CanOrder()) return;

                // Follow-ups for an earlier slice are dropped. For example, a slice 2 callback
                // that arrives after SliceIndex has moved to 3 does nothing.
                if (info.SliceIndex < TradeSetings.SliceIndex) return;

                if (info.Status != AlgoTradeStatus.Pend && info.Status != AlgoTradeStatus.Running)
                {
                    return;
                }

                // When CanEntrust rejects the snapshot, no order is sent, but the reschedule at
                // the end of the try still runs if the plan is open.
                if (ArbitrageHelper.CanEntrust(ComonSetting.LimitHandleMode, TradeSetings.EntrustBS, QuoteHelper.GetSnapshot(info.StockCode, MonitorItems[info.StockCode].StockMarket)))
                {
                    //需要委托的数量
                    int orderAmount = GetEntrustAmount(info.PlanAmount - info.OrderManger.EntrustAmount - info.OrderManger.BusinessAmount, MonitorItems[info.StockCode]);

                    //委托为0则继续下一次
                    if (orderAmount <= 0)
                    {
                        // A non-positive clamped amount with a positive open amount means the open
                        // part is under MinOrderAmount. The retry is scheduled without a key
                        // argument, and the method returns.
                        if (info.PlanAmount > info.OrderManger.EntrustAmount + info.OrderManger.BusinessAmount)
                        {
                            SELLAFENUserContext.Logger.LogInfo(string.Format("报单修改数量 数量:{0}，剩余数量:{1},批次:{2},标的:{3},算法号:{4}", orderAmount, info.OrderManger.EntrustAmount, info.SliceIndex, info.StockCode, this.ID));
                            SELLAFENContext.Timer.AddAction(Utility.AddTradeSeconds(DateTime.Now, TradeSetings.ContineOrderStep),
                                delegate (object o)
                                {
                                    StockOrder(info);
                                });
                        }
                        return;
                    }
                    // The amount is counted on the slice before the send. The async callback takes
                    // it back if the order is rejected.
                    info.OrderManger.AddEntrsut(orderAmount);
                    SELLAFENUserContext.Logger.LogInfo(string.Format("报单修改数量 数量:{0}，剩余数量:{1},批次:{2},标的:{3},算法号:{4}", orderAmount, info.OrderManger.EntrustAmount, info.SliceIndex, info.StockCode, this.ID));

                    //股票监控子项
                    AlgoPortfolioMonitorItem algoItem = MonitorItems[info.StockCode];


                    double? limit;
                    var entrustprice = GetEntrustPrice(algoItem, out limit);
                    // Without a price the method returns before the reschedule at the end, so this
                    // call schedules no further follow-up for the slice.
                    if (entrustprice == null)
                    {
                        return;
                    }
                    StockEntrustRequest request = new StockEntrustRequest
                    {
                        EntrustPrice = entrustprice.Value,
                        BatchNo = SELLAFENContext.EntrustData.GetBatchNo(83, 9),
                        EntrustBS = algoItem.EntrustBS,
                        ExchangeType = algoItem.StockMarket,
                        StockCode = algoItem.StockCode,
                        EntrustAmount = orderAmount,
                        LimitPrice = limit.GetValueOrDefault()
                    };

                    // On rejection the callback reverses the amount on both the slice and the item
                    // and recomputes RemainAmount as target − entrusted − traded.
                    SELLAFENContext.EntrustData.StockEntrustAsyc(request, GetTriggerInfo(info), true, delegate(StockEntrustResponse e)
                    {
                        //发送委托
                        if (!e.HasError)
                        {
                            CreateWithdrawInfo(request, e, true, info);
                            responseDic.TryAdd(e.StockCode + e.EntrustNo, ArbitrageHelper.ConvertStockResponse(e));
                        }
                        else
                        {
                            log.AddLog(string.Format("算法【{0}】:委托股票[{1}]失败:{2}", ID, info.StockCode, e.ErrorInfo), HSLogLevel.WARN);
                            info.OrderManger.AddEntrsut(-orderAmount);
                            algoItem.OrderManger.AddEntrsut(-orderAmount);
                            algoItem.RemainAmount = algoItem.TargetAmount - algoItem.OrderManger.EntrustAmount - algoItem.OrderManger.BusinessAmount;
                        }
                    });

                    // The item's entrusted count and the slice's OrderPrice are set right after
                    // the send call returns, not inside the callback.
                    info.OrderPrice = entrustprice.Value;
                    algoItem.OrderManger.AddEntrsut(orderAmount);
                    algoItem.RemainAmount = algoItem.TargetAmount - algoItem.OrderManger.EntrustAmount - algoItem.OrderManger.BusinessAmount;
                }
                // For example, plan 5000 with 2000 entrusted and 0 traded schedules another
                // StockOrder ContineOrderStep trading seconds later.
                if (info.PlanAmount > info.OrderManger.EntrustAmount + info.OrderManger.BusinessAmount) SELLAFENContext.Timer.AddAction(Utility.AddTradeSeconds(DateTime.Now, TradeSetings.ContineOrderStep), delegate (object o) { StockOrder(info); });
            }
            catch (Exception ex)
            {

                SELLAFENUserContext.Logger.LogError(ex.ToString());
                log.AddLog("算法:" + ID + "发生未捕获异常,将停止算法", HSLogLevel.ERROR);
            }
        }

        protected SELLAFEN.DataCenter.TriggerInfos GetTriggerInfo(AlgoEntrustInfo info)
        {
            // info may be null, as when StopWithdraw calls this. TriggerId and TriggerInfo then
            // come out null through the ?. operator.
            return new SELLAFEN.DataCenter.TriggerInfos(account)
            {
                ModelId = AlgoAdapter.AdapterID,
                StrategyID = ID,
                TriggerId = info?.TriggerKey,
                TriggerInfo = info?.SliceIndex.ToString()
            };
        }

        public bool isIsTradeCompleted()
        {
            // Returns false unconditionally in this class.
            return false;
        }

        public virtual void ProcessSingle()
        {
        }

        /// <summary>
        /// 初始化触发信息
        /// </summary>
        protected virtual void InitTriggerTime()
        {

        }

        /// <summary>
        /// 修正当前的批次
        /// </summary>
        protected virtual void CorrectSliceIndex()
        {
            // Throws unless a derived class overrides it, so any caller relies on the override.
            throw new Exception("父类中未重载该方法");
        }

        /// <summary>
        /// 获取下一次交易促发时间
        /// </summary>
        /// <returns></returns>
        protected virtual DateTime? GetNextTriggerTime()
        {
            // The slot is today at TriggerBeginTime's hour and minute, advanced by Step ×
            // (SliceIndex + 1) trading seconds. For example, Step 60 and SliceIndex 2 give a slot
            // 180 trading seconds after the begin time.
            var time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            time = Utility.AddTradeSeconds(time, TradeSetings.Step * (TradeSetings.SliceIndex + 1));
            // Once the begin time has passed, the computed slot is returned. Before it, the method
            // falls through to the current time.
            if (DateTime.Now > TradeSetings.TriggerBeginTime)
            {
                return time;
            }
            if (DateTime.Now > TradeSetings.TriggerBeginTime)
            {
                return TradeSetings.TriggerBeginTime;
            }

            return DateTime.Now;
        }

        /// <summary>
        /// 计算每次切新数量
        /// </summary>
        protected virtual void CalculateStepAmount()
        {

        }

        protected virtual void CorrectStepAmount()
        {

        }

        /// <summary>
        /// 判断算法能否下单
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanOrder()
        {
            // The check needs both the algorithm and at least one item in Running. Being past the
            // end time overrides both.
            bool anyRunning = false;

            //判断时间，结束时不进行委托
            foreach (var item in MonitorItems.Values)
            {
                if (item.TradeStatus == AlgoTradeStatus.Running)
                {
                    anyRunning = true;
                    break;
                }
            }

            // Applies from one full second after TriggerEndTime. Unless the algorithm was stopped,
            // it and every item become Finished. Each such call also starts a TotalWithdraw task,
            // including calls made by late follow-ups.
            if ((DateTime.Now - TradeSetings.TriggerEndTime).TotalSeconds >= 1)
            {
                if (TradeSetings.TradeStatus != AlgoTradeStatus.Stop)
                {
                    TradeSetings.TradeStatus = AlgoTradeStatus.Finished;
                    foreach (var item in MonitorItems.Values)
                    {
                        if (item.TradeStatus != AlgoTradeStatus.Finished)
                        {
                            item.TradeStatus = AlgoTradeStatus.Finished;
                        }
                    }
                }
                Task.Factory.StartNew(TotalWithdrawTask);
                return false;
            }
            // For example, an algorithm marked Running whose items are all Stop cannot order.
            if ((!anyRunning) || (TradeSetings.TradeStatus != AlgoTradeStatus.Running))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        ///主动开始
        /// </summary>
        public virtual void OnStart(int? PortfolioID = null)
        {
            // Resumes only a suspended algorithm; in any other state the call does nothing.
            // Exceptions are logged and swallowed.
            try
            {
                if (TradeSetings.TradeStatus == AlgoTradeStatus.Suspend)
                {
                    // The algorithm is put in Stop while the item states are rewritten.
                    TradeSetings.TradeStatus = AlgoTradeStatus.Stop;
                    // When IsTradeTime returns no value, suspended and running items and their
                    // slices are stopped, so the resume below does not restart them.
                    if (!Utility.IsTradeTime().HasValue)
                    {
                        foreach (var item in MonitorItems.Values)
                        {
                            if (item.TradeStatus == AlgoTradeStatus.Suspend || item.TradeStatus == AlgoTradeStatus.Running)
                            {
                                item.TradeStatus = AlgoTradeStatus.Stop;
                                foreach (AlgoEntrustInfo entrustInfo in item.EntrusDetail)
                                {
                                    if (entrustInfo.Status == AlgoTradeStatus.Suspend || entrustInfo.Status == AlgoTradeStatus.Running)
                                    {
                                        entrustInfo.Status = AlgoTradeStatus.Stop;
                                    }
                                }
                            }
                        }
                    }

                    // Only items still in Suspend go back to Running, together with their
                    // suspended slices. The algorithm itself is set Running even if every item
                    // ended up stopped.
                    TradeSetings.TradeStatus = AlgoTradeStatus.Running;

                    foreach (var item in MonitorItems.Values)
                    {
                        if (item.TradeStatus == AlgoTradeStatus.Suspend)
                        {
                            item.TradeStatus = AlgoTradeStatus.Running;

                            foreach (AlgoEntrustInfo entrustInfo in item.EntrusDetail)
                            {
                                if (entrustInfo.Status == AlgoTradeStatus.Suspend)
                                {
                                    entrustInfo.Status = AlgoTradeStatus.Running;
                                }
                            }
                        }


                    }

                    // This hook lets derived classes recompute their schedule after the pause.
                    SuspendToRuning();
                    foreach (var item in MonitorItems.Values)
                    {
                        // Items get the current TriggerEndTime, and LastSuspendTime is cleared to
                        // show the algorithm is no longer paused.
                        item.EndTime = TradeSetings.TriggerEndTime;
                    }
                    TradeSetings.LastSuspendTime = null;

                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());

            }
        }
        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="PortfolioID"></param>
        public virtual void OnStop(int? PortfolioID = null)
        {
            // Only Pend and Running algorithms change state. Suspend, Finished and Stop make the
            // call a no-op.
            switch (TradeSetings.TradeStatus)
            {
                case AlgoTradeStatus.Pend:
                case AlgoTradeStatus.Running:
                    // LastSuspendTime records when the pause began and is cleared again by
                    // OnStart.
                    TradeSetings.TradeStatus = AlgoTradeStatus.Suspend;
                    TradeSetings.LastSuspendTime = DateTime.Now;

                    foreach (var item in MonitorItems.Values)
                    {
                        // Items already Finished, Suspend or Stop keep their status. Within the
                        // other items, only Running slices become Suspend.
                        if (item.TradeStatus != AlgoTradeStatus.Finished
                            && item.TradeStatus != AlgoTradeStatus.Suspend
                            && item.TradeStatus != AlgoTradeStatus.Stop)
                        {
                            item.TradeStatus = AlgoTradeStatus.Suspend;

                            foreach (AlgoEntrustInfo entrustInfo in item.EntrusDetail)
                            {
                                if (entrustInfo.Status == AlgoTradeStatus.Running)
                                {
                                    entrustInfo.Status = AlgoTradeStatus.Suspend;
                                }
                            }
                        }
                    }
                    // Timer actions registered under this algorithm's ID are stopped, which halts
                    // scheduled follow-ups tied to that key.
                    SELLAFENContext.Timer.StopActions(ID);
                    break;
                case AlgoTradeStatus.Suspend:
                    break;
                case AlgoTradeStatus.Finished:
                    break;
                case AlgoTradeStatus.Stop:
                    break;
            }
        }

        /// <summary>
        /// 当暂停转继续的时候需要重新进计算。
        /// </summary>
        protected virtual void SuspendToRuning()
        {

        }

        /// <summary>
        /// 强制取消
        /// </summary>
        /// <param name="templateID"></param>
        public virtual void OnCancel(int? templateID = null)
        {
            // Cancellation is final for the algorithm, which is set to Stop.
            TradeSetings.TradeStatus = AlgoTradeStatus.Stop;
            foreach (var item in MonitorItems.Values)
            {
                // An item is kept unchanged only when it is Finished and its traded amount has
                // reached the target. A Finished item with 100 traded against a target of 200 is
                // set to Stop.
                if (item.TradeStatus != AlgoTradeStatus.Finished || item.OrderManger.BusinessAmount < item.TargetAmount)
                    item.TradeStatus = AlgoTradeStatus.Stop;
                foreach (var entrusinfo in item.EntrusDetail)
                {
                    if (!entrusinfo.isFinished)
                    {
                        // Automatic withdraw is switched off for every unfinished response of
                        // every unfinished slice. StopWithdraw, started below, withdraws live
                        // orders directly.
                        foreach (var kv in entrusinfo.Responses)
                        {
                            if (!kv.Value.IsFinish)
                                kv.Value.AutoWithdraw = false;
                        }
                    }
                }
            }

            // Runs on a background task so the caller is not blocked by the timer stops and
            // withdraw requests.
            Task.Factory.StartNew(StopWithdraw);
        }

        /// <summary>
        /// 修改参数
        /// </summary>
        /// <param name="stockcode"></param>
        public virtual void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
        {
        }

        /// <summary>
        /// Hands every unfinished WithdrawInfo of items that are neither Stop nor Finished back to
        /// the withdraw manager.
        /// </summary>
        protected void OrderAfterSuspend()
        {
            foreach (AlgoPortfolioMonitorItem monitorItem in MonitorItems.Values)
            {
                for (int i = 0; i < monitorItem.EntrusDetail.Count; i++)
                {
                    if (monitorItem.TradeStatus != AlgoTradeStatus.Stop && monitorItem.TradeStatus != AlgoTradeStatus.Finished)
                    {
                        foreach (WithdrawInfo withdrawInfo in monitorItem.EntrusDetail[i].Responses.Values)
                        {
                            if (!withdrawInfo.IsFinish)
                            {
                                SELLAFENContext.WithdrawManager.AddWithdraw(withdrawInfo);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A sweep over every slice whose StopTime is unset or already passed. Each unfinished
        /// response that needs a withdraw, needs a redeem, or has a nonzero amount is withdrawn by
        /// hand. Slices that are still before their StopTime are left alone.
        /// </summary>
        protected void TotalWithdraw()
        {
            int withdrawCount = 0;
            DateTime startTime = DateTime.Now;
            SELLAFENUserContext.Logger.LogDebug("第一次统一撤单执行时间" + startTime.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            foreach (var m in MonitorItems)
            {
                if (m.Value.EntrusDetail != null)
                {
                    foreach (var item in m.Value.EntrusDetail)
                    {
                        //去掉没到时间的委托重撤
                        int sendWithdrawNum = 0;
                        if (!item.StopTime.HasValue || item.StopTime <= DateTime.Now)
                        {
                            foreach (var temp in item.Responses)
                            {
                                //不需要撤单的忽略。存在最后一次订单中包含了需要赎回的，所以判断是不是需要赎回
                                if (!temp.Value.NeedWithdraw && !temp.Value.NeedRedeem && temp.Value.EntrustAmount == 0)
                                { }
                                else if (!temp.Value.IsFinish)
                                {
                                    SELLAFENContext.WithdrawManager.ManualWithdraw(temp.Value);
                                    withdrawCount++;
                                    sendWithdrawNum++;
                                }
                            }


                            // A slice for which nothing was sent in this sweep is marked finished,
                            // so later sweeps and manual actions skip it.
                            if (sendWithdrawNum == 0)
                            {
                                item.isFinished = true;
                            }

                            // A slice whose traded amount is below its plan is set to Stop.
                            // Example: plan 2000 with 1500 traded.
                            if (item.OrderManger.BusinessAmount < item.PlanAmount)
                            {
                                item.Status = AlgoTradeStatus.Stop;
                            }
                        }
                    }
                }
                else
                {
                    SELLAFENUserContext.Logger.LogDebug("算法" + ID + " 委托明细列表为null，不存在委托！");
                }
            }
            // Logs how many withdraws were issued and how long the sweep took in milliseconds.
            SELLAFENUserContext.Logger.LogDebug(string.Format("统一撤单发出总数{0}，执行时间{1}ms", withdrawCount, (DateTime.Now - startTime).TotalMilliseconds));
        }

        protected void CloneResponse(AlgoTradeMonitor tradeMonitor = null)
        {
            // Copies into this monitor's responseDic the entries of another monitor that belong to
            // this monitor's stock.
            if (tradeMonitor == null)
            {
                return;
            }
            // Only the first item's code is matched, so entries for other codes in this monitor
            // are not copied.
            var stockCode = MonitorItems.FirstOrDefault().Value.StockCode;
            foreach (var item in tradeMonitor.responseDic)
            {
                if (item.Value.StockCode == stockCode)
                {
                    responseDic.TryAdd(item.Key, item.Value);
                }
            }
        }

        #endregion

        #region 获取委托价格和委托数量
        /// <summary>The order price of the item, its limit price left aside.</summary>
        protected virtual double? GetEntrustPrice(AlgoPortfolioMonitorItem item)
        {
            double? limitPrice;
            return GetEntrustPrice(item, out limitPrice);
        }

        /// <summary>
        /// 获取委托价格
        /// </summary>
        /// <param name="item"></param>
        /// <param name="limitPrice"></param>
        /// <returns></returns>
        protected virtual double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        {
            // The base implementation always leaves the limit at 0. Derived classes can supply a
            // real limit, for example from GetLimitPrice.
            limitPrice = 0;
            var quote = QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket);
            if (quote == null)
            {
                return null;
            }
            // ArbitrageHelper derives the price from the snapshot, the side, the Handicap level
            // and the Offset. The result is then clamped to the day's DownPrice–UpPrice band.
            // Example: 10.50 computed with UpPrice 10.45 gives 10.45.
            var price = ArbitrageHelper.GetEntrustPrice(quote, item.EntrustBS, TradeSetings.Handicap, TradeSetings.Offset);
            if (price > (double)quote.UpPrice)
            {
                price = (double)quote.UpPrice;
            }
            else if (price < (double)quote.DownPrice)
            {
                price = (double)quote.DownPrice;
            }
            return price;
        }

        /// <summary>
        /// 获取委托数量
        /// </summary>
        /// <returns></returns>
        protected virtual int GetEntrustAmount(int amount, AlgoPortfolioMonitorItem monitorItem = null)
        {
            // The maximum is applied first and the minimum second. With Max 1000 and Min 200, an
            // amount of 3000 becomes 1000, 150 becomes 0 and 500 is unchanged. If Max is below
            // Min, every amount becomes 0.
            if (amount > ComonSetting.MaxOrderAmount)
            {
                amount = ComonSetting.MaxOrderAmount;
            }
            if (amount < ComonSetting.MinOrderAmount)
            {
                amount = 0;
            }
            return amount;
        }

        /// <summary>
        /// 获取Entrust的停止时间
        /// </summary>
        /// <param name="entrustInfo"></param>
        protected virtual void GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
        {
            // A StopTime for which Utility.IsTradeTime returns no value is moved to 14:59 of
            // today. A null StopTime is left untouched.
            if (entrustInfo.StopTime != null)
            {
                if (!Utility.IsTradeTime(entrustInfo.StopTime.Value).HasValue)
                {
                    entrustInfo.StopTime = DateTime.Now.Date.AddHours(14).AddMinutes(59);
                }
            }
        }


        #endregion

        /// <summary>
        /// 公用函数
        /// </summary>
        /// <returns></returns>
        private AlgoEntrustInfo CreateAlgoEntrusInfo(AlgoPortfolioMonitorItem item,StockEntrustRequest request)
        {
            // Builds the record for one stock in the current slice, counts the request amount as
            // entrusted, and takes StepAmount as its plan. Any exception makes the method return
            // null.
            try
            {
                AlgoEntrustInfo algoEntrustInfo = new AlgoEntrustInfo();
                algoEntrustInfo.SliceIndex = TradeSetings.SliceIndex;
                algoEntrustInfo.StockCode = item.StockCode;
                algoEntrustInfo.AlgorithmicType = TradeSetings.AlgorithmicType;
                algoEntrustInfo.OrderManger.BusinessAmount = 0;
                algoEntrustInfo.EntrustBS = item.EntrustBS;

                algoEntrustInfo.EntrustTime = DateTime.Now;

                GetEntrustInfoStopTime(algoEntrustInfo);

                // The slice starts with the request amount entrusted and nothing traded.
                algoEntrustInfo.OrderManger.AddEntrsut(request.EntrustAmount);

                SELLAFENUserContext.Logger.LogDebug(string.Format("订单修改数量 数量:{0}，剩余数量:{1},批次:{2},标的:{3},批次:{4},算法号:{5}," +
                    "委托批次：{6},停止时间：{7}",
                    request.EntrustAmount, algoEntrustInfo.OrderManger.EntrustAmount, algoEntrustInfo.SliceIndex,
                    algoEntrustInfo.StockCode,TradeSetings.SliceCount, algoEntrustInfo.EntrustTime, algoEntrustInfo.StopTime, ID));
                algoEntrustInfo.PlanAmount = item.StepAmount;
                algoEntrustInfo.StockName = item.StockName;
                algoEntrustInfo.OrderPrice = request.EntrustPrice;


                //委托单处理状态信息
                algoEntrustInfo.isFinished = false;

                //当创建委托时状态为Running
                algoEntrustInfo.Status = AlgoTradeStatus.Running;
                //响应列表
                algoEntrustInfo.Responses = new ConcurrentDictionary<int, WithdrawInfo>();

                //将此次批次委托加入超时撤单中
                SELLAFENContext.Timer.AddAction(algoEntrustInfo.StopTime.Value, (obj) => { AfterStopTimeDeal(algoEntrustInfo); }, (Guid.NewGuid().ToString()));


                // The slice starts Running with an empty response map keyed by batch number. A
                // one-off timer action under a new GUID calls AfterStopTimeDeal at StopTime.
                return algoEntrustInfo;
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        ///  时间到停止下单操作
        /// </summary>
        /// <param name="a"></param>
        private void AfterStopTimeDeal(AlgoEntrustInfo a)
        {
            // Runs when a slice's stop-time timer fires. Suspended slices are left alone, and
            // nothing happens unless StopTime has actually been reached.
            if (a.Status == AlgoTradeStatus.Suspend) return;
            if (a.StopTime != null && a.StopTime <= DateTime.Now)
            {
                // For the current slice, status is settled only when nothing is still outstanding.
                // If everything traded, for example plan 1000 and traded 1000, the slice is
                // Finished; otherwise it is Stop.
                if (a.SliceIndex == TradeSetings.SliceIndex)
                {
                    if (a.OrderManger.ActualEntrustAmount == 0)
                    {
                        if (a.PlanAmount == a.OrderManger.BusinessAmount)
                            a.Status = AlgoTradeStatus.Finished;
                        else
                            a.Status = AlgoTradeStatus.Stop;
                    }
                }

                else
                {
                    // An older slice is stopped unless already Finished. If it still has orders
                    // outstanding, each of its responses is withdrawn by hand.
                    if (a.Status != AlgoTradeStatus.Finished)
                        a.Status = AlgoTradeStatus.Stop;
                    if (a.OrderManger.ActualEntrustAmount > 0)
                    {
                        // The responses are copied to a list so the loop works on a snapshot while
                        // withdraws run.
                        List<WithdrawInfo> rlist = a.Responses.Values.ToList();
                        foreach (var withdrawinfo in rlist)
                        {
                            SELLAFENContext.WithdrawManager.ManualWithdraw(withdrawinfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取限价
        /// </summary>
        /// <returns></returns>
        protected double? GetLimitPrice(QuoteSnapshot shot, RelativeLimitPriceType RelativeLimitPrice, LimitFormType LimitForm, double LimitAmount, double limitPrice)
        {
            // Builds a limit price from a reference price plus an offset. It returns null without
            // a snapshot or for the And type, and throws for an unknown reference type.
            double prewPrice = 0;
            if (shot == null)
                return null;
            else
            {
                switch (RelativeLimitPrice)
                {
                    case RelativeLimitPriceType.And:
                        return null;
                    
                    case RelativeLimitPriceType.VWAP:
                        prewPrice = (double)shot.AvgPrice;
                        break;
                    case RelativeLimitPriceType.Open:
                        prewPrice = (double)shot.OpenPrice;
                        break;
                    case RelativeLimitPriceType.PreClose:
                        prewPrice = (double)shot.PreClose;
                        break;
                    case RelativeLimitPriceType.Client:
                        prewPrice = limitPrice;
                        break;
                    default:
                        throw new Exception("参数解析失败");
                }

                // A Client price is used as given and is only rounded and clamped below. The other
                // reference prices get the offset.
                if (RelativeLimitPrice != RelativeLimitPriceType.And && RelativeLimitPrice != RelativeLimitPriceType.Client)
                {
                    // Count gives LimitAmount ticks of the snapshot's minimum price step. Percent
                    // gives LimitAmount percent of the reference. Any other LimitForm leaves the
                    // offset at 0.
                    double offset = 0;
                    switch (LimitForm)
                    {
                        case LimitFormType.Count:
                            offset = LimitAmount * ArbitrageHelper.GetMinOffset(shot);
                            break;
                        case LimitFormType.Percent:
                            offset = prewPrice * LimitAmount / 100;
                            break;

                    }

                    // Buys add the offset and sells subtract it. A result at or near zero, or
                    // outside the daily limit, is replaced by that limit. Example: PreClose 10.00
                    // with Percent 2 gives 10.20 for a buy and 9.80 for a sell.
                    if (TradeSetings.EntrustBS == EntrustBS.Buy)
                    {
                        prewPrice = prewPrice + offset;
                        prewPrice = (prewPrice <= 0.00000001 || prewPrice > (double)shot.UpPrice) ? (double)shot.UpPrice : prewPrice;
                    }
                    else
                    {
                        prewPrice = prewPrice - offset;
                        prewPrice = (prewPrice <= 0.00000001 || prewPrice < (double)shot.DownPrice) ? (double)shot.DownPrice : prewPrice;
                    }

                }
                // Rounds to a 0.01 step and clamps once more to the UpPrice–DownPrice band.
                prewPrice = Utility.RoundPrice(prewPrice, 0.01);
                if (prewPrice > (double)shot.UpPrice) prewPrice = (double)shot.UpPrice;
                else if (prewPrice < (double)shot.DownPrice) prewPrice = (double)shot.DownPrice;

                return prewPrice;

            }
        }
        /// <summary>
        /// 判断算法是不是处于关闭状态
        /// </summary>
        /// <returns></returns>
        public virtual bool Disposed()
        {
            // Returns true unconditionally in this class.
            return true;
        }

        /// <summary>
        /// 初始话算法交易
        /// </summary>
        public virtual void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
        {

        }

        /// <summary>
        /// 初始化监控时需要进行的参数设置
        /// </summary>
        ///<param name="log">日志对象</param> 
        ///<param name="account">账户接口</param> 
        ///<param name="algoOther">算法中其他参数设置</param> 
        public void SetPara(Account account, AlgoOtherSetting algoOther, Log log)
        {
            // These three members are excluded from serialization, so SetPara has to run again
            // after the monitor is deserialized and before it orders, logs or handles responses.
            this.account = account;
            this.log = log;
            this.ComonSetting = algoOther;

        }

        /// <summary>
        /// 更新查询响应
        /// </summary>
        /// <param name="response">The response.</param>
        public virtual void UpdateStockEntrust(StockEntrustQueryResponse response)
        {
            // All processing happens under lockobject. Exceptions are logged and swallowed so they
            // do not propagate back to the caller of UpdateStockEntrust.
            try
            {
                lock (lockobject)
                {
                    StockEntrustQueryResponse BeforeResponse = null;
                    bool flag = false;
                    // A cloned copy is what gets stored and processed further.
                    var response1 = ArbitrageHelper.Clone(response);
                    // For a key already stored, ArbitrageHelper.CanResponseReplace decides whether
                    // the new response supersedes the old one. If it does not, the response is
                    // dropped as stale or duplicate. An unknown key is processed with no previous
                    // response and is not stored.
                    if (responseDic.ContainsKey(response.GetEntrustKey()))
                    {
                        if (ArbitrageHelper.CanResponseReplace(responseDic[response1.GetEntrustKey()], response1))
                        {
                            // The previously stored response is kept as the before value for
                            // UpdateEntrustResponse, which uses it to skip repeats.
                            BeforeResponse = flag ? null : responseDic[response1.GetEntrustKey()];
                            responseDic[response1.GetEntrustKey()] = response1;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // Here the response has either replaced the stored one or belongs to a key
                    // responseDic does not track.
                    UpdateEntrustResponse(BeforeResponse, response1);
                }
            }
            catch (Exception ex)
            {

                SELLAFENUserContext.Logger.LogError("算法交易：回调全局响应失败:" + ex.ToString());
            }


        }

        /// <summary>
        /// 更新错误响应
        /// </summary>
        /// <param name="error"></param>
        public virtual void UpdateError(StockErrorResponse error, AlgoEntrustInfo info)
        {
            try
            {
                SELLAFENUserContext.Logger.LogInfo(string.Format("收到批量委托股票错误，RequestID:{0}，ErrorNo:{1}，ErrorInfo:{2}，error.RequestType{3}",
                    error.RequestId, error.ErrorNo, error.ErrorInfo, error.RequestType));
                // The failing stock is suspended and the item is published through the event
                // aggregator. If the code is not in MonitorItems, the lookup throws and the
                // exception is only logged.
                MonitorItems[info.StockCode].TradeStatus = AlgoTradeStatus.Suspend;
                UcfContext.EventAggregator.Publish(MonitorItems[info.StockCode]);
                log.AddLog(string.Format("{0}股票委托错误，错误信息{1},算法ID:{2},批次{3}", info.StockCode, error.ErrorInfo, ID, info.EntrustSliceIndex), HSLogLevel.WARN);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogInfo(ex.ToString());
            }
        }


        /// <summary>
        /// 更新快照
        /// </summary>
        /// <param name="snapshot"></param>
        public virtual void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            // Ignores snapshots that arrive before MonitorItems is set and snapshots for codes
            // that are not monitored.
            if (MonitorItems == null) return;
            if (MonitorItems.ContainsKey(snapshot.ProdCode))
            {
                MonitorItems[snapshot.ProdCode].UpdateSnapshot(snapshot);
            }
        }

        protected virtual void UpdateMonitorItem(AlgoPortfolioMonitorItem item, StockEntrustRequest request)
        {
            // Example: target 10000, entrusted 3000 and traded 2000 give RemainAmount 5000.
            item.OrderManger.AddEntrsut(request.EntrustAmount);
            item.RemainAmount = item.TargetAmount - item.OrderManger.EntrustAmount - item.OrderManger.BusinessAmount;
        }

        protected virtual long GetRemainAmount(AlgoPortfolioMonitorItem item)
        {
            // The base implementation always returns 0.
            return 0;
        }

        /// <summary>
        /// 公共的处理响应的函数
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        protected virtual void UpdateEntrustResponse(StockEntrustQueryResponse before, StockEntrustQueryResponse after)
        {
            // For a response that ArbitrageHelper.IsStockOnTrading says is no longer trading, a
            // status equal to the previous response's status is treated as a repeat and ignored.
            if (!ArbitrageHelper.IsStockOnTrading(after))
            {
                if (before != null && before.EntrustStatus == after.EntrustStatus) return;
            }

            if (!MonitorItems.ContainsKey(after.StockCode)) return;

            //找到所有此投资组合包含次响应的子项
            var monitor = MonitorItems[after.StockCode];

            // The item's OrderManger absorbs the response before the totals below are read from
            // it.
            monitor.OrderManger.UpdateResponse(after);

            // A failed order sets NeedStop on the algorithm, takes its amount back off the item's
            // entrusted total and adds it back to RemainAmount.
            if (after.EntrustStatus == EntrustStatus.EntrustFail)
            {
                TradeSetings.NeedStop = true;
                monitor.OrderManger.AddEntrsut(-after.EntrustAmount);
                monitor.RemainAmount += after.EntrustAmount;
            }
            else
            {
                // The average traded price is BusinessBalance divided by BusinessAmount, or 0 when
                // nothing has traded.
                monitor.RemainAmount = monitor.TargetAmount - monitor.OrderManger.EntrustAmount - monitor.OrderManger.BusinessAmount;


                SELLAFENUserContext.Logger.LogDebug(string.Format("订单编码{0}:剩余待委托数量,股票代码:{1},目标数量:{2},委托数量:{3},成交数量{4},剩余数量{5}", after.GetEntrustKey(), monitor.StockCode, monitor.TargetAmount, monitor.OrderManger.EntrustAmount,
                           monitor.OrderManger.BusinessAmount, monitor.RemainAmount));
                //平均成交价
                monitor.AvgBusinessPrice = monitor.OrderManger.BusinessAmount == 0 ? 0 : monitor.OrderManger.BusinessBalance / monitor.OrderManger.BusinessAmount;
                // MPE is the gap to ComparePrice in basis points, positive when the fill beat the
                // compare price. Example: compare 10.00 with average 9.98 gives +20 for a buy;
                // average 10.02 gives +20 for a sell.
                if (monitor.CompareObject.ComparePrice != null && monitor.AvgBusinessPrice != 0)
                {
                    //计算当前标的的MPE:
                    if (monitor.EntrustBS == EntrustBS.Buy)
                    {
                        monitor.MPE = (monitor.CompareObject.ComparePrice.Value - monitor.AvgBusinessPrice) / monitor.CompareObject.ComparePrice.Value * 10000.0;
                    }
                    else
                    {
                        monitor.MPE = (-monitor.CompareObject.ComparePrice.Value + monitor.AvgBusinessPrice) / monitor.CompareObject.ComparePrice.Value * 10000.0;
                    }
                }
                else
                {
                    monitor.MPE = 0;
                }
                // This is a fraction, not a percent: 2000 traded of 10000 gives 0.2. The division
                // is floating point, so a target of 0 yields an infinite or NaN value rather than
                // an exception.
                monitor.FinishedPercent = (double)monitor.OrderManger.BusinessAmount / monitor.TargetAmount;
                if (monitor.TargetAmount <= monitor.OrderManger.BusinessAmount)
                {
                    monitor.TradeStatus = AlgoTradeStatus.Finished;
                }



                //找到当前订单属于哪个批次,更新批次信息
                AlgoEntrustInfo info = monitor.EntrusDetail.FirstOrDefault(v => v.Responses.Values.FirstOrDefault(a => a.EntrustNos.ContainsKey(after.GetEntrustKey())) != null);

                // The owning slice is the one with a WithdrawInfo whose EntrustNos contains this
                // order's key. CreateWithdrawInfo seeds that key, and AfterStockOrder updates the
                // same slice.
                if (info != null)
                {
                    info.OrderManger.UpdateResponse(after);

                    // A slice is Finished once nothing is outstanding and its traded amount has
                    // reached its plan.
                    if (info.OrderManger.EntrustAmount == 0 && info.PlanAmount <= info.OrderManger.BusinessAmount)
                    {
                        info.Status = AlgoTradeStatus.Finished;
                    }
                    // A response that is no longer trading stops the slice when the slice has no
                    // StopTime, or when StopTime has passed and the slice is not Finished.
                    if (!ArbitrageHelper.IsStockOnTrading(after) && (info.StopTime == null || (DateTime.Now >= info.StopTime && info.Status != AlgoTradeStatus.Finished)))
                    {
                        info.Status = AlgoTradeStatus.Stop;
                    }
                }
                else
                {
                    // If no slice holds the order, only the item-level totals above have been
                    // updated.
                    SELLAFENUserContext.Logger.LogDebug("全局错误信息：找不到对应批次,订单Key" + after.EntrustNo + ",委托批次：" + after.BatchNo);
                    return;
                }
            }
        }

        /// <summary>
        ///  创建撤单对象，以方便控制
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        protected void CreateWithdrawInfo(StockEntrustRequest request, StockEntrustResponse response, bool needWithdraw, AlgoEntrustInfo algoEntrust)
        {
            // Wraps an accepted order so the withdraw manager can track it, withdraw it and report
            // back through this monitor's callbacks.
            var queryResponse=ArbitrageHelper.ConvertStockResponse(response);
            // WithdrawSpan is in seconds (5 gives a 5-second TimeSpan). EndTime falls back to
            // DateTime.MaxValue when the slice has no StopTime. MaxWithDrawTimes is fixed at 2.
            var withDrawInfo = new WithdrawInfo(request.EntrustAmount)
            {
                AutoWithdraw = needWithdraw,
                ModelID = AlgoAdapter.AdapterID,
                UpdateObject = this,
                EntrustBS = request.EntrustBS,
                Handicap = ArbitrageHelper.GetHandicpByEntrustBs(TradeSetings.Handicap, request.EntrustBS),
                WithdrawTimespan = new TimeSpan(0, 0, 0, 0, TradeSetings.WithdrawSpan*1000),
                RequestAction = (arg1, arg2) => AfterStockOrder(arg1, arg2),
                ResponseAction = (arg1, arg2) => AfterStockWithdraw(arg1, arg2),
                Code=queryResponse.StockCode,
                Market=request.ExchangeType,
                UnderlyingType=UnderlyingTypeEnum.SZ_SH_A,
                EndTime = algoEntrust.StopTime ?? DateTime.MaxValue,
                Acount = new SELLAFEN.DataCenter.TriggerInfos(account)
                {
                    ModelId = AlgoAdapter.AdapterID,
                    StrategyID = ID.ToString(),
                    TriggerId = algoEntrust.SliceIndex.ToString(),
                    TriggerInfo = algoEntrust.SliceIndex.ToString(),
                },
                LastResponse = ArbitrageHelper.ConvertStockResponse(response),
                Offset = TradeSetings.Offset,
                FinishEvent = new Action<WithdrawInfo>(FinishLogic),
                Key= request.BatchNo.ToString(),
                NeedWithdraw = needWithdraw,
                CanWithdraw = new Func<WithdrawInfo, bool>(CanWithdraw) ,
                MaxWithDrawTimes=2,
                LimitPrice = request.LimitPrice
            };
            
            // Seeding EntrustNos with this order's key is what lets UpdateEntrustResponse and
            // AfterStockOrder find the owning slice later.
            withDrawInfo.EntrustNos.TryAdd(queryResponse.GetEntrustKey(), false);
            //撤单信息_批次，在这过程中可能会出现数据同步的问题
            if (algoEntrust.Responses.TryAdd(response.BatchNo, withDrawInfo))
            {

            }

            //撤单管理加入撤单
            SELLAFENContext.WithdrawManager.AddWithdraw(withDrawInfo);

            // The withdraw manager is subscribed to query updates for this order's key.
            SELLAFENContext.EntrustData.AddSubscriber(queryResponse.GetEntrustKey(), new List<IUpdateResponse> { SELLAFENContext.WithdrawManager});
             
        }

        /// <summary>
        /// 重新对撤单信息中无法序列化的对象进行处理
        /// </summary>
        public void ReDealWithdrawInfo()
        {

            // Delegates are lost when the monitor is deserialized, so every stored WithdrawInfo
            // gets its four callbacks back and is registered with the withdraw manager again.
            var all = new List<QueryResponse>();
            foreach (AlgoPortfolioMonitorItem item in MonitorItems.Values)
            {
                foreach (var entru in item.EntrusDetail)
                {
                    foreach (var withdraw in entru.Responses.Values)
                    {
                        withdraw.RequestAction = (arg1, arg2) => AfterStockOrder(arg1, arg2);
                        withdraw.ResponseAction = (arg1, arg2) => AfterStockWithdraw(arg1, arg2);
                        withdraw.FinishEvent = new Action<WithdrawInfo>(FinishLogic);
                        withdraw.CanWithdraw = new Func<WithdrawInfo, bool>(CanWithdraw);
                        SELLAFENContext.WithdrawManager.AddWithdraw(withdraw);
                        if (withdraw.LastResponse != null) all.Add(withdraw.LastResponse);
                    }
                }
            }

            // This monitor itself, rather than the withdraw manager, is subscribed to the key of
            // each restored WithdrawInfo's last response.
            foreach (var item in all)
            {
                SELLAFENContext.EntrustData.AddSubscriber(item.GetEntrustKey(), this);
            }            
        }

        /// <summary>
        /// 交易状态结束时
        /// </summary>
        /// <param name="obj"></param>
        private void FinishLogic(WithdrawInfo obj)
        {
            var itemValue=MonitorItems[obj.Code];
            var detail = itemValue.EntrusDetail.FirstOrDefault(a => a.Responses.Values.Contains(obj));
        }

        /// <summary>
        /// 交易状态修改过程
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void AfterStockOrder(WithdrawInfo arg1, Request arg2)
        {
            // Runs as a WithdrawInfo's RequestAction. arg2 is cast to StockEntrustRequest, so any
            // other request type throws InvalidCastException.
            var request = (StockEntrustRequest)arg2;

            if (!MonitorItems.ContainsKey(request.StockCode)) return;
            var monitor = MonitorItems[request.StockCode];

            // The new amount is added to the item and to the slice that owns arg1, then
            // RemainAmount is recomputed.
            monitor.OrderManger.AddEntrsut(request.EntrustAmount);

            var detail = monitor.EntrusDetail.FirstOrDefault(a => a.Responses.Values.Contains(arg1));

            if (detail != null)
            {
                detail.OrderManger.AddEntrsut(request.EntrustAmount);
               
            }
            monitor.RemainAmount = monitor.TargetAmount - monitor.OrderManger.EntrustAmount - monitor.OrderManger.BusinessAmount;
        }

        /// <summary>
        /// 交易状态修改过程
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void AfterStockWithdraw(WithdrawInfo arg1, QueryResponse arg2)
        {
                // Responses with an error are ignored. Others go through UpdateStockEntrust, so
                // they get the same lock, dedupe and accounting as query pushes.
                if (!arg2.HasError)
                {
                UpdateStockEntrust((StockEntrustQueryResponse)arg2);
                }
        }

        /// <summary>
        /// 获得撤单的条件
        /// </summary>
        /// <param name="arg1"></param>
        /// <returns></returns>
        private bool CanWithdraw(WithdrawInfo arg1)
        {
            // Withdrawal is refused for unknown codes and suspended items.
            if (!MonitorItems.ContainsKey(arg1.Code))
            {
                return false;
            }
            var monitor = MonitorItems[arg1.Code];
            if (monitor.TradeStatus == AlgoTradeStatus.Suspend) return false;
            // The snapshot check uses the side opposite to the algorithm's EntrustBS, with
            // LimitHandleMode.NoAction. A buy algorithm is checked as if selling.
            EntrustBS bs = (TradeSetings.EntrustBS == EntrustBS.Buy) ? EntrustBS.Sell : EntrustBS.Buy;
            if (!ArbitrageHelper.CanEntrust(LimitHandleMode.NoAction, bs, QuoteHelper.GetSnapshot(arg1.Code, monitor.StockMarket)))
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// 手动撤单
        /// </summary>
        public virtual void ManualWithdraw(List<AlgoPortfolioMonitorItem> item = null)
        {
            //暂停状态下
            if (TradeSetings.TradeStatus == AlgoTradeStatus.Suspend)
            {
                // Acts only while the algorithm is suspended and only on items the user has
                // checked.
                foreach (var entrust in MonitorItems)
                {
                    if (!entrust.Value.IsChecked)
                    {
                        continue;
                    }

                    foreach (var entru in entrust.Value.EntrusDetail)
                    {
                        if (!entru.isFinished)
                        {
                            // Every response of each unfinished slice is sent to ManualWithdraw.
                            // IsFinish is not checked at this level.
                            foreach (var temp2 in entru.Responses) SELLAFENContext.WithdrawManager.ManualWithdraw(temp2.Value);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 手动补单
        /// </summary>
        /// <param name="item"></param>
        public virtual void ManualReplenish(List<AlgoPortfolioMonitorItem> item = null)
        {
            // Same selection as ManualWithdraw: suspended algorithm, checked items, unfinished
            // slices. Each response goes to ManualRedeem instead.
            if (TradeSetings.TradeStatus == AlgoTradeStatus.Suspend)
            {
                foreach (var entrust in MonitorItems)
                {
                    if (!entrust.Value.IsChecked)
                    {
                        continue;
                    }

                    foreach (var entru in entrust.Value.EntrusDetail)
                    {
                        if (!entru.isFinished)
                        {
                            foreach (var temp2 in entru.Responses) SELLAFENContext.WithdrawManager.ManualRedeem(temp2.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 手动撤单赎回单个
        /// </summary>
        /// <param name="item"></param>
        public virtual void ManualWithdrawAndReplenish(List<AlgoPortfolioMonitorItem> item = null)
        {
            // Same selection again, with each response passed to ManualWithdrawRedeem.
            if (TradeSetings.TradeStatus == AlgoTradeStatus.Suspend)
            {
                foreach (var entrust in MonitorItems)
                {
                    if (!entrust.Value.IsChecked)
                    {
                        continue;
                    }

                    foreach (var entru in entrust.Value.EntrusDetail)
                    {
                        if (!entru.isFinished)
                        {
                            foreach (var temp2 in entru.Responses) SELLAFENContext.WithdrawManager.ManualWithdrawRedeem(temp2.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新响应消息信息
        /// </summary>
        /// <param name="response"></param>
        public virtual void UpdateResponse(QueryResponse response)
        {
            // This is the IUpdateResponse entry point. The cast happens before
            // UpdateStockEntrust's try block, so a response of another type throws back to the
            // caller.
            UpdateStockEntrust((StockEntrustQueryResponse)response);
        }

        private void TotalWithdrawTask()
        {
            // Wraps TotalWithdraw so that an exception on the background task is logged rather
            // than lost with the task.
            try
            {
                TotalWithdraw();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }

        private void StopWithdraw()
        {
            try
            {
                // StopActions is called three times with the same key. The counts it returns are
                // added together.
                int stoppedCount = SELLAFENContext.Timer.StopActions(ID);
                stoppedCount += SELLAFENContext.Timer.StopActions(ID);
                stoppedCount += SELLAFENContext.Timer.StopActions(ID);

                // Only responses stored in responseDic are covered. Each one that IsStockOnTrading
                // reports as still live gets a withdraw request with no slice trigger data and no
                // callback.
                foreach (var item in responseDic.Values)
                {
                    if (ArbitrageHelper.IsStockOnTrading(item))
                    {
                        SELLAFENContext.EntrustData.StockWithdrawAsyc(new StockWithdrawEntrustRequest
                        {
                            EntrustNo = item.EntrustNo,
                            Code = item.StockCode
                        }, GetTriggerInfo(null), null);
                        SELLAFENUserContext.Logger.LogDebug(String.Format("策略{0},证券代码{1}，取消订单号{2}", ID, item.StockCode, item.EntrustNo));
                    }
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }
    }
}
