/*
 * Runs an implementation-shortfall (IS) algorithmic order over a trading window. Init builds the
 * shared AlgorithmSetting, one monitor item per stock and a queue of slice trigger times, then
 * schedules ProcessSingle on the timer. Each ProcessSingle run withdraws stale orders, sizes a
 * hyperbolic-cosine weighted step per stock, places orders and reschedules itself at the next
 * trigger time. It keeps doing this until the queue is used up. ModifyParam and SuspendToRuning
 * rebuild or shift the same TrigerTimes list and SliceIndex counter, so every method depends on
 * CorrectSliceIndex being called after the queue changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Amib.Threading;

using QUABERIX.Core;

using TORREBEX.Log;
using TORREBEX.WPF.Core;
using SELLAFEN.DataCenter;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// IS算法交易模块的监控对象
    /// </summary>
    public class AlgoISTradeMonitor : AlgoStepTimerTradeMonitor
    {
        /// <summary>
        /// IS算法的交易策略配置
        /// </summary>
        public AlgoISSetting TradeSetting { get; set; }

        #region 构造函数

        #region 算法初始 --  Init(...)

        /// <summary>
        /// Order matters here: settings first, then items, then the trigger queue, then the timer.
        /// InitTriggerTime and CorrectSliceIndex must run before scheduling, because the first
        /// timer action is read from TrigerTimes at SliceIndex.
        /// </summary>
        public override void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
        {
            SELLAFENUserContext.Logger.LogDebug($"算法 正式交易 开始, {System.DateTime.Now}");
            //先初始化订单监控对象池
            this.MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();

            //再初始化交易策略

            //1. 交易策略的持久化配置

            this.TradeSetting = (AlgoISSetting)algoSetting;

            //2.保存足够多的数据
            this.TradeSetings = new AlgorithmSetting();
            // Begin and end are today's date plus the configured hour and minute, so any seconds
            // in StartTime or EndTime are dropped.
            this.TradeSetings.TriggerBeginTime = System.DateTime.Now.Date.AddHours(this.TradeSetting.StartTime.Hour).AddMinutes(this.TradeSetting.StartTime.Minute);
            this.TradeSetings.TriggerEndTime = System.DateTime.Now.Date.AddHours(this.TradeSetting.EndTime.Hour).AddMinutes(this.TradeSetting.EndTime.Minute);
            this.TradeSetings.ContineOrderStep = this.TradeSetting.ContinuousCommissionTime;
            this.TradeSetings.AlgorithmicType = AlgorithmicType.IS;
            // A true TransactionStatus means buy and false means sell; every monitor item copies
            // this direction.
            this.TradeSetings.EntrustBS = this.TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell;
            this.TradeSetings.Handicap = this.TradeSetting.Handicap;
            this.TradeSetings.NeedStop = false;
            this.TradeSetings.Offset = this.TradeSetting.OffsetAmount;
            this.TradeSetings.Step = Utility.GetSliceSetp(this.TradeSetting.TimeStep);
            // This count is provisional: InitTriggerTime replaces it with the real number of
            // generated trigger times.
            this.TradeSetings.SliceCount = Utility.GetSliceCount(this.TradeSetings.TriggerBeginTime, this.TradeSetings.TriggerEndTime, this.TradeSetings.Step);
            this.TradeSetings.WithdrawSpan = this.TradeSetting.WithdrawalTime;
            this.TradeSetings.TradeStatus = AlgoTradeStatus.Entrust; //刚刚启动时，处于暂不可交易的状态

            //3.
            foreach (AlgoSecuritiesDetail item in details)
            {
                // Each item starts with RemainAmount equal to its target, so the first step sizing
                // spreads the full target.
                var monitorItem = new AlgoPortfolioMonitorItem();

                //先赋所有的值
                monitorItem.AlgorithmicType = AlgorithmicType.IS;
                monitorItem.EndTime = this.TradeSetings.TriggerEndTime;
                monitorItem.StarteTime = this.TradeSetings.TriggerBeginTime;
                monitorItem.StockCode = item.StockCode;
                monitorItem.StockMarket = item.MarketCode;
                monitorItem.StockName = item.StockName;
                monitorItem.TargetAmount = item.AimAmount;
                monitorItem.ID = this.ID.ToString();
                monitorItem.RemainAmount = item.AimAmount;
                monitorItem.EntrustBS = TradeSetings.EntrustBS;
                monitorItem.SetCompareObject(TradeSetting.CompRef, AlgorithmicType.IS);

                //更改状态为与刚创建后的初始状态保持一致 --> 等待可以进入监控
                monitorItem.TradeStatus = AlgoTradeStatus.Entrust;

                // Items are keyed by stock code, so a duplicate code in details makes
                // Dictionary.Add throw, and Init stops before the queue is built.
                this.MonitorItems.Add(monitorItem.StockCode, monitorItem);
            }

            //渲染时间队列，录入每个时间片的Index
            this.InitTriggerTime();
            this.CorrectSliceIndex();

            //至此，这样就确保已经把必须的算法参数加载完毕。最后，确保启动定时器就万事大吉
            try
            {
                // If no order can be placed now, nothing is scheduled. Any exception here, such as
                // SliceIndex falling outside TrigerTimes, is logged as the same out-of-hours
                // warning.
                if (CanOrder()) //订单可以提交则启动
                {
                    log.AddLog($"启动IS算法交易, {DateTime.Now}", HSLogLevel.Info);
                    // The key ID + "MonitorSingle" is the same one ProcessSingle and
                    // SuspendToRuning use when they reschedule, so all runs of this monitor share
                    // one timer entry name.
                    SELLAFENContext.Timer.AddAction(this.TrigerTimes[this.TradeSetings.SliceIndex],
                        new Amib.Threading.Action(ProcessSingle), this.ID + "MonitorSingle", null);
                }
                //早盘休市期间启动
                else
                {                    
                    log.AddLog($"监测到算法交易开启时间不在交易时间内, {DateTime.Now}", HSLogLevel.Warn);
                }                
            }
            catch
            {
                log.AddLog($"监测到算法交易开启时间不在交易时间内, {DateTime.Now}", HSLogLevel.Warn);
            }
        }
        #endregion

        #region 交易时间队列的初始分布  -- InitTriggerTime()
        /// <summary>
        /// Builds the slice grid: the first trigger is one Step after the minute-aligned begin
        /// time, and later ones follow every Step up to and including TriggerEndTime. For example,
        /// with begin 09:30, end 10:00 and Step 300, if no trading break falls in between, the
        /// triggers are 09:35, 09:40 … 10:00, giving six slices.
        /// </summary>
        protected override void InitTriggerTime()
        {
            this.TrigerTimes = new List<DateTime>();
            // -1 means no slice has run yet; CorrectSliceIndex later moves it onto the real
            // position.
            this.TradeSetings.SliceIndex = -1;            //时间片刷新计数器初始化            

            //精确到分钟，K线对齐
            DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, this.TradeSetings.TriggerBeginTime.Hour, this.TradeSetings.TriggerBeginTime.Minute, 0);
            int triIndex = 0;

            //下面一节，将保存触发器节点
            startTime = Utility.AddTradeSeconds(startTime, TradeSetings.Step * (triIndex+1));
            Random r = new Random();
            while (startTime <= this.TradeSetings.TriggerEndTime)
            {
                TrigerTimes.Add(startTime);
                startTime = Utility.AddTradeSeconds(startTime, TradeSetings.Step * (triIndex+1));
            }

            // SliceCount always mirrors the list length; GetNextTriggerTime and the step sizing
            // rely on that.
            this.TradeSetings.SliceCount = this.TrigerTimes.Count;
        }
        #endregion

        #endregion

        #region IS算法交易的主实现 -- 下单 
        /// <summary>
        /// 单只股票的交易
        /// </summary>
        public override void ProcessSingle()
        {
            // Any exception is logged and no reschedule happens, so the algorithm stops running
            // for this monitor.
            try
            {
                // The index is corrected against the clock on every tick, so a late or early timer
                // firing still lands on the right slice.
                this.CorrectSliceIndex();  //修正SliceIndex
                SELLAFENUserContext.Logger.LogDebug("触发第" + this.TradeSetings.SliceIndex.ToString() + "次，共" + this.TradeSetings.SliceCount.ToString() + "次...");

                //撤销逻辑
                this.TotalWithdraw();

                //如果所有的订单都不可以Order则返回 
                if (this.CanOrder() == false)
                    return;

                // Marks each item's comparison object at the start of this slice before orders are
                // sized.
                foreach (var value in this.MonitorItems)
                {
                    value.Value.CompareObject.StartOrEndTimeSpan(true);
                }

                //算法对象
                DateTime? so = GetNextTriggerTime();

                //算步长
                this.CalculateStepAmount();

                //处理订单
                AutoOrder(so);

                //计算下一次时间片下发的等待时间
                if (so != null)
                    SELLAFENContext.Timer.AddAction(so.Value, new Amib.Threading.Action(ProcessSingle), this.ID + "MonitorSingle", null);
                else
                {
                    // Once the queue is used up, every item is marked End and no further timer
                    // action is added.
                    foreach (var item in this.MonitorItems)
                    {
                        item.Value.TradeStatus = AlgoTradeStatus.End;
                    }
                }
            }
            catch (Exception e)
            {
                log.AddLog($"监控 [{this.ID}] 在执行时间片 [{this.TradeSetings.SliceIndex}] 时出现了异常！", TORREBEX.Log.HSLogLevel.Error);
                SELLAFENUserContext.Logger.LogError(e.ToString());
            }
        }
        #endregion

        #region 计算该算法的所有监控器中是否有可以提交进程的监控对象 -- CanOrder()
        /// <summary>
        /// 计算该算法的所有监控器中是否有可以提交进程的监控对象
        /// </summary>
        /// <returns></returns>
        protected override bool CanOrder()
        {
            // Adds no condition of its own; the result is exactly the base class check.
            if (!base.CanOrder())
                return false;
            return true;
        }
        #endregion

        #region 计算步长数量 -- CalculateStepAmount
        /// <summary>
        /// For each item, the step is the IS weight for the slices left, then rounded, capped at
        /// the remaining amount and at the per-cycle limit, then rounded again.
        /// </summary>
        protected override void CalculateStepAmount()
        {
            var r = new System.Random();
            r.Next();

            foreach (var item in this.MonitorItems.Values)
            {
                //步长 = 当前节拍需要操作的量 * 衰减系数
                //当前节拍需要操作的量 = 剩余量 / 剩余节拍数
                int remainSlice = 1 + (this.TradeSetings.SliceCount - this.TradeSetings.SliceIndex >= 0 ? this.TradeSetings.SliceCount - this.TradeSetings.SliceIndex : 0);// 剩余节拍数                
                double beta = CalBeta();
                double weight = CosHScale(beta, remainSlice, item.RemainAmount);
                SELLAFENUserContext.Logger.LogDebug($"监控 [{this.ID}] 的 [{item.StockName}] 在时间 [{DateTime.Now}] 的时间片为 [{this.TradeSetings.SliceIndex}/{this.TradeSetings.SliceCount}] weight:[{weight}], RemainAmount[{item.RemainAmount}], 时间系数:[{Math.Round(1.0 / (this.TradeSetings.SliceCount - this.TradeSetings.SliceIndex + 1), 2)}], [{Math.Round(beta)}]");
                // In catch-up mode, when the index has reached or passed the slice count, the
                // weight becomes the whole remaining amount so the position is finished.
                if (this.TradeSetings.SliceIndex >= this.TradeSetings.SliceCount)
                {
                    weight = item.RemainAmount;
                    SELLAFENUserContext.Logger.LogDebug($"监控 [{this.ID}] 的 [{ item.StockName }] 剩余量补齐...走最后的追平模式");
                }
                var round = this.TradeSetting.RoundingMethod;
                // Utility.Round is called with the configured rounding method and 100.
                item.StepAmount = Utility.Round(weight, round, 100);//计算步长数量
                if (item.StepAmount > item.RemainAmount)
                    item.StepAmount = item.RemainAmount;
                // When UnitCycleCommissionAmountLimit is set and smaller than the step, it
                // replaces the step; a null limit means no cap.
                item.StepAmount = TradeSetting.UnitCycleCommissionAmountLimit != null && TradeSetting.UnitCycleCommissionAmountLimit.Value < item.StepAmount ? TradeSetting.UnitCycleCommissionAmountLimit.Value : item.StepAmount;
                // The value is rounded again because the cap may not be a multiple of the rounding
                // unit.
                item.StepAmount = Utility.Round(item.StepAmount, round, 100);
                SELLAFENUserContext.Logger.LogDebug($"监控 [{this.ID}] 的 [{item.StockName}] 在时间 [{DateTime.Now}] 的时间片为 [{this.TradeSetings.SliceIndex}/{this.TradeSetings.SliceCount}] 最终计算步长为:[{item.StepAmount}], 剩余量：[{item.RemainAmount}], remainSlice:[{Math.Round(item.StepAmount + 1.0 / (item.RemainAmount), 2)}]");
            }
        }
        #endregion

        #region 组份股配比及余弦下单计算公式

        /// <summary>
        /// 余弦对称公式
        /// </summary>
        /// <param name="beta"></param>
        /// <param name="slice"></param>
        /// <param name="Max_Value"></param>
        /// <returns></returns>
        private double CosHScale(double beta, int slice, double Max_Value)
        {
            // A zero slice count or zero remaining amount yields 0 instead of dividing by zero.
            if (slice == 0 | Max_Value == 0)
                return 0;
            double result = 0;
            double pi_2n = beta / slice;
            // The weight is 2·sinh(b/2n)·cosh(b(n−½)/n)·Max/sinh(b). With n=1 this is
            // sinh(b)·Max/sinh(b), so the whole remainder goes out. As b tends to 0 it approaches
            // Max/n, an even split, and a larger b puts more of the remainder into the current
            // slice.
            result = 2 * Math.Sinh(pi_2n * 1 / 2) * Math.Cosh(pi_2n * (slice - 0.5)) * Max_Value / Math.Sinh(beta);
            return result;
        }

        /// <summary>
        /// 算法类型，待成交风险厌恶系数。 0～1 从0.375倍的均匀下单 至 30倍 的夸张的朝图 化系数
        /// </summary>
        /// <returns></returns>
        private double CalBeta()
        {
            // The risk-aversion setting is clamped to [0.1, 1], and the clamped value is written
            // back to the setting.
            if (this.TradeSetting.WaitRiskDisgust < 0.1)
                this.TradeSetting.WaitRiskDisgust = 0.1;
            else if (this.TradeSetting.WaitRiskDisgust > 1)
                this.TradeSetting.WaitRiskDisgust = 1;
            // beta = 0.375·81^w. With w=1 this gives 30.375, with w=0.5 it gives 3.375, and with
            // w=0.1 it gives about 0.58.
            return 0.375 * Math.Exp(Math.Log(81) * this.TradeSetting.WaitRiskDisgust);
        }

        #endregion

        #region 计算订单的预报触发器时间 -- GetNextTriggerTime
        protected override DateTime? GetNextTriggerTime()
        {
            // Null tells ProcessSingle that the queue is used up.
            if (this.TradeSetings.SliceIndex >= this.TradeSetings.SliceCount)
            {
                return null;
            }
            else
            {
                SELLAFENUserContext.Logger.LogDebug("下次执行时间为：" + this.TrigerTimes[this.TradeSetings.SliceIndex].ToString());
                return this.TrigerTimes[this.TradeSetings.SliceIndex];
            }
        }
        #endregion

        #region 计算订单的预报价格 -- GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        /// <summary>
        /// 计算订单的预报价格
        /// </summary>
        /// <param name="item"></param>
        /// <param name="limitPrice">限价</param>
        /// <returns></returns>
        protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        {
            // The base price is taken first; if there is none, no limit check is made.
            double? entrustPrice = base.GetEntrustPrice(item, out limitPrice);
            if (entrustPrice == null)
            {
                return null;
            }
            else
            {
                // The limit comes from the current quote snapshot and the relative or fixed limit
                // settings; when no limit is produced, the base price is used unchanged.
                limitPrice = GetLimitPrice(QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket), this.TradeSetting.RelativeLimitPrice,
                    this.TradeSetting.LimitForm, this.TradeSetting.LimitAmount, this.TradeSetting.LimitPrice);
                if (limitPrice == null)
                    return entrustPrice;
                else
                {
                    //如果是买入方向
                    if (this.TradeSetings.EntrustBS == EntrustBS.Buy)
                        entrustPrice = limitPrice >= entrustPrice ? entrustPrice : null;
                    //如果是卖出方向
                    else
                        entrustPrice = limitPrice <= entrustPrice ? entrustPrice : null;
                }
                return entrustPrice;
            }
        }
        #endregion

        #region 处理中断恢复  -- SuspendToRuning()          

        /// <summary>
        /// Restarts a suspended monitor. Continue re-syncs the index against the existing queue,
        /// while Reset shifts the remaining slices later by the time spent suspended. Both paths
        /// then call OrderAfterSuspend and schedule the next slice.
        /// </summary>
        protected override void SuspendToRuning()
        {
            switch (this.TradeSetting.ProcessAfterRestart)
            {
                case ProcessType.Continue: //继续暂停时的那个时间片
                    this.CorrectSliceIndex();
                    break;
                case ProcessType.Reset:    //重置到开始时间重新计算                    
                    int triIndex = 0;
                    int triCount = 0;
                    //如果是时间未到，则就不用往后顺延了
                    if (this.TradeSetings.LastSuspendTime == null || (DateTime.Now < this.TradeSetings.TriggerBeginTime))
                    {
                        triIndex = 0;
                    }
                    //计算顺延
                    else
                    {
                        // A suspension that began before the window opened only counts from the
                        // begin time; the clamped value is stored back.
                        if (this.TradeSetings.LastSuspendTime < this.TradeSetings.TriggerBeginTime)
                            this.TradeSetings.LastSuspendTime = this.TradeSetings.TriggerBeginTime;
                        // triIndex here holds the number of seconds to shift, as returned by
                        // Utility.GetSeconds.
                        triIndex = Utility.GetSeconds((DateTime)this.TradeSetings.LastSuspendTime, DateTime.Now);
                    }

                    this.TradeSetings.TriggerEndTime = Utility.AddTradeSeconds(this.TradeSetings.TriggerEndTime, triIndex);

                    //先把所有的时间片都往后相应地推移
                    for (int i = this.TradeSetings.SliceIndex; i < this.TradeSetings.SliceCount; i++)
                    {
                        // Only slices from the current index onward are moved; earlier,
                        // already-run slices keep their times.
                        this.TrigerTimes[i] = Utility.AddTradeSeconds(this.TrigerTimes[i], triIndex);
                    }
                    //删除那些偏移后落在15：00:00 后的时间片
                    for (int i = this.TradeSetings.SliceCount - 1; i >= 0; i--)
                    {
                        // Shifted slices for which IsTradeTime returns null are dropped. Iterating
                        // backwards keeps the indexes valid while removing items.
                        if (Utility.IsTradeTime(this.TrigerTimes[i]) == null)
                        {
                            this.TrigerTimes.RemoveAt(i);
                        }
                    }
                    //更新监控对象的结束时间
                    this.TradeSetings.TriggerEndTime = this.TrigerTimes.Last();
                    //更新参数队列的大小
                    this.TradeSetings.SliceCount = this.TrigerTimes.Count;
                    this.CorrectSliceIndex();
                    break;
            }
            this.OrderAfterSuspend();
            try
            {
                //至此，这样就确保已经把必须的算法参数加载完毕。最后，确保启动定时器就万事大吉
                if (CanOrder()) //订单可以提交则启动
                {

                    log.AddLog($"监控 [{this.ID}] 要到 [{this.TrigerTimes[this.TradeSetings.SliceIndex]}] 才启动", HSLogLevel.Info);
                    SELLAFENContext.Timer.AddAction(this.TrigerTimes[this.TradeSetings.SliceIndex],
                        new Amib.Threading.Action(ProcessSingle), this.ID + "MonitorSingle", null);
                }
                else
                {
                    //早盘休市期间启动
                    log.AddLog($"监测到算法交易开启时间不在交易时间内, {DateTime.Now}", HSLogLevel.Warn);
                }
            }
            catch
            {
                log.AddLog($"监测到算法交易开启时间不在交易时间内, {DateTime.Now}", HSLogLevel.Warn);
            }
        }
        #endregion

        #region 修改监控 -- ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)              

        /// <summary>
        /// 修改监控中的 配置参数 
        /// </summary>
        /// <param name="algoSetting">配置参数</param>
        /// <param name="stockcode"></param>
        /// <param name="tradeMonitor">要修改的算法交易监控对象</param>
        public override void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
        {

            #region 算法监控 -- 通用
            // The old settings object is captured before this.TradeSetings is replaced, because
            // when tradeMonitor is this, its SliceIndex would otherwise be lost.
            base.ModifyParam(algoSetting, stockcode, tradeMonitor);
            tradeMonitor = tradeMonitor == null ? this : tradeMonitor;
            AlgorithmSetting TradeSettings = tradeMonitor.TradeSetings;
            #endregion

            #region 特化配置

            //1. 交易策略的持久化配置
            this.TradeSetting = (AlgoISSetting)algoSetting;
            // The settings are rebuilt from the new configuration; TriggerBeginTime and SliceCount
            // are set again by AppendTriggerTime.
            this.TradeSetings = new AlgorithmSetting();
            this.TradeSetings.TriggerEndTime = System.DateTime.Now.Date.AddHours(this.TradeSetting.EndTime.Hour).AddMinutes(this.TradeSetting.EndTime.Minute);
            this.TradeSetings.ContineOrderStep = this.TradeSetting.ContinuousCommissionTime;
            this.TradeSetings.AlgorithmicType = AlgorithmicType.IS;
            this.TradeSetings.EntrustBS = this.TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell;
            this.TradeSetings.Handicap = this.TradeSetting.Handicap;
            this.TradeSetings.NeedStop = false;
            this.TradeSetings.Offset = this.TradeSetting.OffsetAmount;
            //步长和队列大小都是可以更改的
            this.TradeSetings.Step = Utility.GetSliceSetp(this.TradeSetting.TimeStep);
            this.TradeSetings.SliceCount = Utility.GetSliceCount(this.TradeSetings.TriggerBeginTime, this.TradeSetings.TriggerEndTime, this.TradeSetings.Step);
            this.TradeSetings.WithdrawSpan = this.TradeSetting.WithdrawalTime;
            // Modify status marks the monitor as being edited; the items below get the same
            // status.
            this.TradeSetings.TradeStatus = AlgoTradeStatus.Modify; //暂停状态            

            //保留已经执行过的时间片
            this.TrigerTimes = ((AlgoStepTimerTradeMonitor)tradeMonitor).TrigerTimes.GetRange(0, TradeSettings.SliceIndex).ToList();

            //修改过程中，有可能改成提前的时间段，那么就会导致现在所在的索引时间片与新分布不匹配的情况出现，所以这里要在生成了新的时间队列后，对索引进行修正
            this.AppendTriggerTime();
            // AppendTriggerTime resets SliceIndex to -1, so it has to be corrected against the new
            // queue before anything uses it.
            this.CorrectSliceIndex();
            //这个时候，改变各个正在活跃（包括暂停）的订单的状态改为 Modify, 将来再用 Suspend作为过渡到 Runing                    
            foreach (AlgoPortfolioMonitorItem item in this.MonitorItems.Values)
            {
                //这里的原理是改变一些属性使得，该订单的预报生成器能马上启用
                item.EndTime = this.TradeSetings.TriggerEndTime;
                item.ID = this.ID.ToString();
                item.CompareObject.RefType = algoSetting.CompRef;
                item.TradeStatus = AlgoTradeStatus.Modify;
                item.StarteTime = this.TradeSetings.TriggerBeginTime;
                item.EndTime = this.TradeSetings.TriggerEndTime;
                foreach (var itemp in item.EntrusDetail)
                {
                    // Pending orders, whether in Entrust or Modify state, are marked Withdrawal,
                    // and every order's stop time is recomputed against the new queue.
                    if (itemp.Status == AlgoTradeStatus.Entrust || itemp.Status == AlgoTradeStatus.Modify)
                    {
                        itemp.Status = AlgoTradeStatus.Withdrawal;
                    }
                    GetEntrustInfoStopTime(itemp);
                }                
            }
            #endregion

            #region 更改器
            // This runs last, after the queue and items have been rebuilt.
            CloneResponse(tradeMonitor);
            #endregion
        }
        #endregion

        #region 在保留的时间片之后续接新的时间队列 -- AppendTriggerTime()
        /// <summary>
        /// Regenerates the slice grid from the current start and end settings, but adds only times
        /// later than the last kept trigger. Retained history therefore stays and new slices
        /// continue after it.
        /// </summary>
        private void AppendTriggerTime()
        {
            TradeSetings.SliceIndex = -1;            //时间片刷新计数器初始化            

            //精确到分钟，K线对齐
            TradeSetings.TriggerBeginTime = System.DateTime.Now.Date.AddHours(this.TradeSetting.StartTime.Hour).AddMinutes(this.TradeSetting.StartTime.Minute);
            TradeSetings.TriggerEndTime = System.DateTime.Now.Date.AddHours(this.TradeSetting.EndTime.Hour).AddMinutes(this.TradeSetting.EndTime.Minute); 

            DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, this.TradeSetings.TriggerBeginTime.Hour, this.TradeSetings.TriggerBeginTime.Minute, 0);
            int triIndex = 0;

            //下面一节，将保存触发器节点
            startTime = Utility.AddTradeSeconds(startTime, TradeSetings.Step * (triIndex+1));
            Random r = new Random();
            while (startTime <= this.TradeSetings.TriggerEndTime)
            {
                // Grid points at or before the last kept time are skipped so executed slices are
                // not duplicated.
                if (TrigerTimes.Count == 0 || startTime > TrigerTimes.Last())
                {
                    TrigerTimes.Add(startTime);
                }
                //已经保留的时间片，继续往后走
                else
                {
                    ++triIndex;
                }
                // After the first point, the grid advances by exactly one Step each time.
                startTime = Utility.AddTradeSeconds(startTime, TradeSetings.Step);
            }
            TradeSetings.SliceCount = TrigerTimes.Count;
        }
        #endregion

        #region 获取订单委托停止时间 -- GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
        /// <summary>
        /// An order's stop time is the trigger of the slice after its own. The last regular slice
        /// runs one Step past the final trigger, and the catch-up slice runs two Steps past it. For
        /// example, with SliceCount 5, index 2 stops at TrigerTimes[3], index 4 at last+Step and
        /// index 5 at last+2·Step.
        /// </summary>
        protected override void GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
        {
            #region 生成委托的停止时间
            if (entrustInfo.SliceIndex + 1 < this.TradeSetings.SliceCount)
            {
                // The stop time is indexed by the order's own SliceIndex, not the monitor's
                // current one.
                entrustInfo.StopTime = this.TrigerTimes[entrustInfo.SliceIndex + 1];
            }
            else if (entrustInfo.SliceIndex + 1 == this.TradeSetings.SliceCount)
            {
                entrustInfo.StopTime = Utility.AddTradeSeconds(this.TrigerTimes.Last(),this.TradeSetings.Step);                
            }
            //为了追平模式下的订单生成的多出来的订单量
            else if (entrustInfo.SliceIndex + 1 == this.TradeSetings.SliceCount + 1)
            {
                entrustInfo.StopTime = Utility.AddTradeSeconds(this.TrigerTimes.Last(), this.TradeSetings.Step*2);
            }
            else
                base.GetEntrustInfoStopTime(entrustInfo);
            #endregion
        }
        #endregion
    }
}
