/*
 * Tracks one cross-futures arbitrage order: legs in two layers (FutureTargetA as the parent layer,
 * FutureTargetB as the child layer), the divisors that turn traded amounts into a spread, and
 * trigger, status and counter fields. Update totals BusinessBalance over every response in both
 * layers and counts the legs that have reached their target. Once that count reaches
 * ArbitrageEntrustNumber, it resets the state and cancels cancelTokenSource. ProcessWithdraw
 * withdraws open type-0 orders on unfinished legs and cancels the same token once none of those
 * legs has a type-0 order. CreateWithdrawInfo registers a leg with the withdraw manager and
 * subscribes listeners to its entrust updates.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>
    /// Properties are stored through Setting's GetValue/SetValue, while the two public fields are
    /// marked JsonIgnore so they are left out of the serialized data.
    /// </summary>
    public class CF_ArbitrageData : Setting
    {
        /// <summary>
        /// 价差单状态
        /// </summary>
        [JsonIgnoreAttribute]
        public  bool isAutoStart;

        /// <summary>
        /// 取消委托任务
        /// </summary>
        [JsonIgnoreAttribute]
        public CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// 系统标识
        /// </summary>
        public int OrderNum
        {
            get { return GetValue(() => OrderNum); }
            set { SetValue(() => OrderNum, value); }
        }

        /// <summary>
        /// 父层国债期货成交目标
        /// </summary>
        public Dictionary<string, CF_DealTargetFutu> FutureTargetA
        {
            // Keyed by string with one CF_DealTargetFutu per leg; the constructor creates it
            // empty, and both Update and ProcessWithdraw enumerate it without a null check.
            get { return GetValue(() => FutureTargetA); }
            set { SetValue(() => FutureTargetA, value); }
        }

        /// <summary>
        /// 子层国债期货成交目标
        /// </summary>
        public Dictionary<string, CF_DealTargetFutu> FutureTargetB
        {
            get { return GetValue(() => FutureTargetB); }
            set { SetValue(() => FutureTargetB, value); }
        }
        /// <summary>
        /// A组合单价（单位：元）
        /// </summary>
        public double PortADivider
        {
            // Update divides the parent-layer traded amount by this value; because the division is
            // in double, zero gives Infinity or NaN rather than an exception.
            get { return GetValue(() => PortADivider); }
            set { SetValue(() => PortADivider, value); }
        }        
        /// <summary>
        /// B组合单价（单位：元）
        /// </summary>
        public double PortBDivider
        {
            // Used as the divisor of the child-layer traded amount in Update, with the same zero
            // behaviour as PortADivider.
            get { return GetValue(() => PortBDivider); }
            set { SetValue(() => PortBDivider, value); }
        }
        /// <summary>
        /// 套利触发时间格式字符串
        /// </summary>
        public string ArbitrageTriggerTimeFormat
        {
            get { return GetValue(() => ArbitrageTriggerTimeFormat); }
            set { SetValue(() => ArbitrageTriggerTimeFormat, value); }
        }
        /// <summary>
        /// 套利方向
        /// </summary>
        public ArbitrageDirections Direction
        {
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }
        /// <summary>
        /// 套利策略编号
        /// </summary>
        public string ArbitrageStrategyID
        {
            get { return GetValue(() => ArbitrageStrategyID); }
            set { SetValue(() => ArbitrageStrategyID, value); }
        }
        /// <summary>
        /// 套利策略的名称
        /// </summary>
        public string ArbitrageStrategyName
        {
            get { return GetValue(() => ArbitrageStrategyName); }
            set { SetValue(() => ArbitrageStrategyName, value); }
        }
        /// <summary>
        /// 套利交易的序列号
        /// </summary>
        public string SeriesNo
        {
            get { return GetValue(() => SeriesNo); }
            set { SetValue(() => SeriesNo, value); }
        }
        /// <summary>
        /// 价差触发时间
        /// </summary>
        public DateTime ArbitrageTriggerTime
        {
            get { return GetValue(() => ArbitrageTriggerTime); }
            set { SetValue(() => ArbitrageTriggerTime, value); }
        }
        /// <summary>
        /// 套利交易的交易编号
        /// </summary>
        public string ArbitrageTransactionID
        {
            get { return GetValue(() => ArbitrageTransactionID); }
            set { SetValue(() => ArbitrageTransactionID, value); }
        }
        /// <summary>
        /// 套利方向 0买，1卖，2融出，3融入
        /// </summary>
        public ArbitrageDirectionEnum ArbitrageDirection
        {
            get { return GetValue(() => ArbitrageDirection); }
            set { SetValue(() => ArbitrageDirection, value); }
        }        
        /// <summary>
        /// 套利实时价差（两腿成交差金额/单价）
        /// </summary>
        public double ArbitrageDealSpread
        {
            get { return GetValue(() => ArbitrageDealSpread); }
            set { SetValue(() => ArbitrageDealSpread, value); }
        }
        /// <summary>
        /// 套利委托之前价差
        /// </summary>
        public double ArbitrageBeforeEntrustSpread
        {
            get { return GetValue(() => ArbitrageBeforeEntrustSpread); }
            set { SetValue(() => ArbitrageBeforeEntrustSpread, value); }
        }        
        /// <summary>
        /// 套利触发价差 
        /// </summary>
        public double ArbitrageTriggerSpread
        {
            get { return GetValue(() => ArbitrageTriggerSpread); }
            set { SetValue(() => ArbitrageTriggerSpread, value); }
        }
        /// <summary>
        /// 套利交易类别
        /// </summary>
        public ArbitrageTradeCategoriesEnum ArbitrageTradeCategories
        {
            get { return GetValue(() => ArbitrageTradeCategories); }
            set { SetValue(() => ArbitrageTradeCategories, value); }
        }
        /// <summary>
        /// 套利交易状态
        /// </summary>
        public ArbitrageStatusEnum ArbitrageState
        {
            get { return GetValue(() => ArbitrageState); }
            set { SetValue(() => ArbitrageState, value); }
        }
        /// <summary>
        /// 套利委托次数 
        /// </summary>
        public int ArbitrageEntrustNumber
        {
            // Update ends the order once the completed-leg count is at least this value, so a
            // value of 0 ends it on the first Update.
            get { return GetValue(() => ArbitrageEntrustNumber); }
            set { SetValue(() => ArbitrageEntrustNumber, value); }
        }
        /// <summary>
        /// 套利交易次数 
        /// </summary>
        public int ArbitrageDealNumber
        {
            get { return GetValue(() => ArbitrageDealNumber); }
            set { SetValue(() => ArbitrageDealNumber, value); }
        }
        /// <summary>
        ///最近一次自动补单时间 
        /// </summary>
        public DateTime LastAutoResubmitTime
        {
            get { return GetValue(() => LastAutoResubmitTime); }
            set { SetValue(() => LastAutoResubmitTime, value); }
        }
        /// <summary>
        /// 自动补单间隔时间 （单位:毫秒）
        /// </summary>
        public int ResubmitTime
        {
            // RunAuto does nothing when this is zero or negative, and CreateWithdrawInfo turns it
            // into the withdraw interval via TimeSpan.FromMilliseconds.
            get { return GetValue(() => ResubmitTime); }
            set { SetValue(() => ResubmitTime, value); }
        }
        /// <summary>
        /// 价差单限涨家数 
        /// </summary>
        public int ArbitrageLimitUpStockNumber
        {
            get { return GetValue(() => ArbitrageLimitUpStockNumber); }
            set { SetValue(() => ArbitrageLimitUpStockNumber, value); }
        }
        /// <summary>
        ///  价差单限跌家数 
        /// </summary>
        public int ArbitrageLimitDownStockNumber
        {
            get { return GetValue(() => ArbitrageLimitDownStockNumber); }
            set { SetValue(() => ArbitrageLimitDownStockNumber, value); }
        }


        /// <summary>
        /// 交叉套利撤单
        /// </summary>
        private void ProcessWithdraw()
        {

            Debug.WriteLine("start time:" + DateTime.Now.ToLongTimeString()+"In progress withdraw" + SeriesNo);


            // The flag starts true and is cleared by any type-0 response on an unfinished leg,
            // whether or not a withdraw is sent for it in this pass.
            bool currlegWithdraw = true; //当前腿撤单完成

            //开仓父层
            foreach (var item in FutureTargetA.Values)
            {

               // A leg whose DealAmount has reached TargetDealAmount is skipped completely: none
               // of its orders are withdrawn, and it does not affect the flag.
               if (item.DealAmount >= item.TargetDealAmount)
                    continue;

                foreach (var res in item.Responses.Values)
                {
                    if (res.OrderType==0)
                        currlegWithdraw = false;

                    // Only type 0 orders not yet withdrawn and with a response are sent; the
                    // status part passes when the order is neither fully filled nor rejected.
                    if (res.OrderType == 0 && !res.IsWithdrawed && res.response!=null && res.response.EntrustStatus != EntrustStatus.全部成交 && res.response.EntrustStatus != EntrustStatus.委托拒绝)
                    {
                        // The flags are set before the request goes out and are restored at the
                        // HasError branch, so a failed withdraw is attempted again on the next
                        // pass.
                        res.IsWithdrawed = true;
                        res.IsNeedReedem = true;
                        res.IsReedemed = false;

                        //创建撤单请求
                        var withdrawrequest = new FutureWithdrawRequset()
                        {
                            EntrustNo = res.response.EntrustNo,
                            OrderRef = res.response.OrderRef,
                            SessionId = res.response.SessionId,
                            FrontId = res.response.FrontId,
                            Account = ((CrossFutureArbitrage)Container).futuAccount.AccountID,
                            ContractCode = res.response.ContractCode

                        };
                         
                        // The request's Account comes from casting Container to
                        // CrossFutureArbitrage, which throws InvalidCastException if the container
                        // is any other type.
                        var  withdrawresponse = SELLAFENContext.EntrustData.FutureWithdraw(withdrawrequest, null);

                        if (withdrawresponse.HasError)
                        {
                            // Rolling back IsWithdrawed lets the status check above pick this
                            // order up again, and IsNeedReedem is cleared so no redeem is expected
                            // for it.
                            res.IsWithdrawed = false;
                            res.IsNeedReedem = false;
                            Debug.WriteLine("{0}{1}撤单异常{2}", SeriesNo, ArbitrageHelper.GetFutureKey(res.response), withdrawresponse.ErrorInfo);
                        }
                    }
                }
   
            }

            //开仓子层
            foreach (var item in FutureTargetB.Values)
            {
                // The child layer follows the same rules as the parent layer, and both layers feed
                // the single currlegWithdraw flag.
                if (item.DealAmount >= item.TargetDealAmount)
                    continue;

                foreach (var res in item.Responses.Values)
                {
                    if (res.OrderType == 0)
                        currlegWithdraw = false;

                    if (res.OrderType == 0 && !res.IsWithdrawed && res.response!=null && res.response.EntrustStatus != EntrustStatus.全部成交 && res.response.EntrustStatus != EntrustStatus.委托拒绝)
                    {
                        res.IsWithdrawed = true;
                        res.IsNeedReedem = true;
                        res.IsReedemed = false;

                        //创建撤单请求
                        var withdrawrequest = new FutureWithdrawRequset()
                        {
                            EntrustNo = res.response.EntrustNo,
                            OrderRef = res.response.OrderRef,
                            SessionId = res.response.SessionId,
                            FrontId = res.response.FrontId,
                            Account = ((CrossFutureArbitrage)Container).futuAccount.AccountID,
                            ContractCode = res.response.ContractCode
                        };

                        var withdrawresponse = SELLAFENContext.EntrustData.FutureWithdraw(withdrawrequest, null);

                        if (withdrawresponse.HasError)
                        {
                            res.IsWithdrawed = false;
                            res.IsNeedReedem = false;
                            Debug.WriteLine("{0}{1}撤单异常{2}", SeriesNo, ArbitrageHelper.GetFutureKey(res.response), withdrawresponse.ErrorInfo);
                        }
                    }
                }

            }

            //当前开仓层都已经撤单
            if (currlegWithdraw)
            {
                // Cancelling a CancellationTokenSource that is already cancelled has no further
                // effect, so repeated passes that reach here are harmless.
                cancelTokenSource.Cancel();
                Debug.WriteLine(string.Format("{0}{1}停止自动撤单完成，交易已经结束", ArbitrageStrategyName, SeriesNo));
            }

            return ;

        }

        /// <summary>
        /// 启动自动补单功能
        /// </summary>
        public  void RunAuto()
        {
            // Every guard returns without any effect. For example, ResubmitTime 0, a 市价 order, a
            // state of 未开始, or an already-started order all leave isAutoStart unchanged.
            if (ResubmitTime <= 0) return;
            if (ArbitrageState == ArbitrageStatusEnum.未开始) return;
            if(ArbitrageTradeCategories==ArbitrageTradeCategoriesEnum.市价) return;
            if (isAutoStart) return;//表示已经开始
            // Auto-resubmit starts only on the calendar day of ArbitrageTriggerTime, compared by
            // date with the time of day ignored.
            if (DateTime.Now.Date != ArbitrageTriggerTime.Date) return;

            Debug.WriteLine(string.Format("开始自动补单功能{0}{1}",ArbitrageStrategyName,SeriesNo));

            

            // Setting the flag is the only effect, and it makes every later call return at the
            // isAutoStart guard.
            isAutoStart = true;

        }

        /// <summary>
        /// 构建撤单工具类
        /// </summary>
        /// <param name="response"></param>
        /// <param name="request"></param>
        /// <param name="item"></param>
        /// <param name="update"></param>
        /// <returns></returns>
        public WithdrawInfo CreateWithdrawInfo(FutureEntrustResponse response, FutureEntrustRequest request, CF_DealTargetFutu item, CF_ArbitrageInfo update)
        {
            // The WithdrawInfo is seeded with the leg's target amount. AutoWithdraw is true only
            // for 限价 orders, withdraws happen at most twice, spaced by ResubmitTime milliseconds,
            // and LastResponse is built from the response paired with its request.
            var info = new WithdrawInfo(item.TargetDealAmount)
            {
                Key = SeriesNo,
                AutoWithdraw = ArbitrageTradeCategories == ArbitrageTradeCategoriesEnum.限价,
                Code = item.FutuContract,
                EntrustBS = request.EntrustBS,
                WithdrawTimespan = TimeSpan.FromMilliseconds(ResubmitTime),
                MaxWithDrawTimes = 2,
                Handicap = ArbitrageHelper.ConvertFutureHandicap(item.Handicap),
                Offset = item.HandicapOffset,
                OffsetType = OffsetType.毫秒,
                Acount = new TriggerInfos(update.Container.GetAccount(OptionGroupAccountType.Cash)),
                Market = item.Market,
                NeedWithdraw = true,       
                UnderlyingType = UnderlyingTypeEnum.IF,
             
                ResponseAction = update.RequestUpdate,

                LastResponse = ArbitrageHelper.ConvertFutureResponse(response, request)
            };
            // The order's key is entered with the value false, and the same key is used below to
            // subscribe to its entrust updates.
            info.EntrustNos.TryAdd(ArbitrageHelper.GetFutureKey(response), false);
            item.WithdrawInfo = info;

            SELLAFENContext.WithdrawManager.AddWithdraw(info);
            // Listeners are notified through this list: the withdraw manager first, then the
            // CF_ArbitrageInfo passed in, then the matching monitor item if one exists.
            var responses = new List<IUpdateResponse>() { SELLAFENContext.WithdrawManager, update };
            // The monitor is matched on StrategyID equal to ArbitrageStrategyID, and
            // FirstOrDefault returns null when no item matches.
            var monitor = ((CrossFutureArbitrage)Container).CFAMonitorRegion.MonitorItems.FirstOrDefault(a => a.MonitorStrategy.StrategyID == ArbitrageStrategyID);
            if (monitor != null)
                responses.Add(monitor);
            SELLAFENContext.EntrustData.AddSubscriber(ArbitrageHelper.GetFutureKey(response), responses, EntrustKeyType.期权委托);
            return info;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CF_ArbitrageData()
        {
            // A new order starts as 进行中 with auto-resubmit off, a fresh token source and empty leg
            // dictionaries.
            isAutoStart = false;
            cancelTokenSource = new CancellationTokenSource();
            ArbitrageState = ArbitrageStatusEnum.进行中;
            FutureTargetA = new Dictionary<string, CF_DealTargetFutu>();
            FutureTargetB = new Dictionary<string, CF_DealTargetFutu>();
        }

        /// <summary>
        /// 更新套利交易数据
        /// </summary>
        public void Update()
        {
            // r counts completed legs across both layers, while balance and balance2 hold the
            // traded amounts of the parent and child layers.
            int r = 0;
            double balance = 0;
            //父层
            foreach (var item in FutureTargetA.Values)
            {
                foreach (var c in item.Responses.Values)
                {
                    // Every response counts toward the amount, even on legs that are already
                    // complete. Entries whose response has not arrived yet are skipped.
                    if (c.response != null)
                        balance += c.response.BusinessBalance;
                }
                // A leg counts as complete when DealAmount is at least TargetDealAmount. For
                // example, with two parent legs, one of them filled, and one filled child leg, r
                // is 2; with ArbitrageEntrustNumber 3, the order keeps running.
                if (item.DealAmount < item.TargetDealAmount)
                    continue;
                r++;
            }

            // The child-layer total feeds the spread at the end: balance 1,000,000 over
            // PortADivider 200,000 gives 5, and balance2 900,000 over PortBDivider 300,000 gives
            // 3, so ArbitrageDealSpread is 2.
            double balance2 = 0;
            //子层
            foreach (var item in FutureTargetB.Values)
            {
                foreach (var c in item.Responses.Values)
                {
                    if (c.response != null)
                        balance2 += c.response.BusinessBalance;
                }
                if (item.DealAmount < item.TargetDealAmount)
                    continue;
                r++;
            }

            ArbitrageDealNumber = r;

            //重置状态
            if (ArbitrageDealNumber >= ArbitrageEntrustNumber)
            {
                // Resetting to 未开始 also makes RunAuto return early. The spread below is still
                // recomputed after the order ends.
                ArbitrageState = ArbitrageStatusEnum.未开始;
                cancelTokenSource.Cancel();
                Debug.WriteLine(string.Format("{0}{1}任务停止完成，交易已经结束", ArbitrageStrategyName, SeriesNo));
            }

            //计算实时价差
            ArbitrageDealSpread = balance / PortADivider - balance2/ PortBDivider;
          


        }

    }
}
