/*
 * A bindable view model for one grid trigger line: it holds the trigger value and type, the order
 * and fill counters, separate buy and sell response managers, and per-key close prices and entrust
 * info. The virtual hooks (UpTrigger, Withdraw, RushEntrust, EndProfitOrder and others) do nothing
 * here and are filled in by subclasses. SetResponse rebuilds the fill tally from a list of
 * responses, and RotationDeal adds rotation profit or loss using the recorded close prices. Cancel
 * and TodayFinished reset state. SetContainer must be called before the ValueStatus setter can
 * queue work or RotationDeal can read contract settings.
 */
using SELLAFEN;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 挂单触发条目
    /// </summary>
    public class GTTriggerItem : TORREBEX.WPF.Core.ViewModelBase, IUpdateResponse
    {
        /// <summary>
        /// Creates empty managers and an empty tally so that GetTally has a value before
        /// SetResponse first runs.
        /// </summary>
        public GTTriggerItem()
        {
            EntrustManager = new ConcurrentDictionary<string, GTEntrustInfo>();
            SellManger = new ResponseManger();
            BuyManger = new ResponseManger();
            SetTally(new TradeAmounts());
        }

        /// <summary>
        /// 触发挂单手数
        /// </summary>
        public int NeedEntrustAmount { get; set; } = 0;

        /// <summary>
        /// 触发值
        /// </summary>
        public double TriggerValue
        {
            get { return GetValue(() => TriggerValue); }
            set { SetValue(() => TriggerValue, value); }
        }

        /// <summary>
        /// 触发的类型
        /// </summary>
        public TriggersType TriggerType
        {
            get { return GetValue(() => TriggerType); }
            set { SetValue(() => TriggerType, value); }
        }

        /// <summary>
        ///  计划下单
        /// </summary>
        public int PlanAmount
        {
            get { return GetValue(() => PlanAmount); }
            set { SetValue(() => PlanAmount, value); }
        }

        /// <summary>
        /// 成交量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 买入成交响应管理
        /// </summary>
        public ResponseManger BuyManger
        {
            get { return GetValue(() => BuyManger); }
            set { SetValue(() => BuyManger, value); }
        }

        /// <summary>
        /// 卖出成交响管理
        /// </summary>
        public ResponseManger SellManger
        {
            get { return GetValue(() => SellManger); }
            set { SetValue(() => SellManger, value); }
        }

        /// <summary>
        /// 反向挂单数量
        /// </summary>
        public int ReverseAmount
        {
            get { return GetValue(() => ReverseAmount); }
            set { SetValue(() => ReverseAmount, value); }
        }

        /// <summary>
        /// 委托的方向
        /// </summary>
        public EntrustBS? BSDirection
        {
            get { return GetValue(() => BSDirection); }
            set { SetValue(() => BSDirection, value); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public OrderStatusMode OrderStatus
        {
            get { return GetValue(() => OrderStatus); }
            set { SetValue(() => OrderStatus, value); }
        }

        /// <summary>
        /// 价格线状态
        /// </summary>
        public ValueStatusMode ValueStatus
        {
            get { return GetValue(() => ValueStatus); }
            set
            {
                // The new status is stored first, so it is already in place when Withdraw or the
                // queued EndProfitOrder runs.
                SetValue(() => ValueStatus, value);
                // Invalid calls Withdraw with its default null argument, which is normal handling.
                // Any other value queues EndProfitOrder, but only when a container is set and its
                // RunStatus is RUN; otherwise nothing further happens.
                if (value == ValueStatusMode.Invalid)
                {
                    //改为无效  撤销下单
                    Withdraw();
                }
                else if (container != null)
                {
                    if (container.RunStatus == RunOpertor.RUN)
                    {
                        // EndProfitOrder is deferred to the container's event queue instead of
                        // running inside the setter; the lambda ignores its argument.
                        container.oEventQueue.AddEvent(0, null, (c) => { EndProfitOrder(); });
                    }
                }
            }
        }

        /// <summary>
        /// 当前分钟收盘价，止盈报单触发比对值
        /// </summary>
        public double EndProfitValue
        {
            get { return GetValue(() => EndProfitValue); }
            set { SetValue(() => EndProfitValue, value); }
        }

        /// <summary>
        /// 手数是否修改，用于标记购买手数是否进行修改
        /// </summary>
        public bool HandicapIsModify
        {
            get { return GetValue(() => HandicapIsModify); }
            set { SetValue(() => HandicapIsModify, value); }
        }

        /// <summary>
        /// 是否有转向单，转向增加的手数
        /// </summary>
        public int RotationNumber
        {
            get { return GetValue(() => RotationNumber); }
            set { SetValue(() => RotationNumber, value); }
        }

        /// <summary>
        /// 转向成交累加的盈亏 用于反向手数计算，非实际盈亏
        /// </summary>
        public double RotationProfitLoss
        {
            get { return GetValue(() => RotationProfitLoss); }
            set { SetValue(() => RotationProfitLoss, value); }
        }

        /// <summary>
        /// 初始网格线的值
        /// </summary>
        public double InitGridValue
        {
            get { return GetValue(() => InitGridValue); }
            set { SetValue(() => InitGridValue, value); }
        }

        /// <summary>
        /// 记录的分钟收盘价
        /// </summary>
        public Dictionary<string, double> ClosePrice { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// 使用缓冲区的成交挂单数据
        /// </summary>
        private TradeAmounts tally;

        /// <summary>
        /// The tally is only read and replaced through these accessors, and SetResponse swaps in a
        /// new instance on every call.
        /// </summary>
        internal TradeAmounts GetTally() => tally;

        internal void SetTally(TradeAmounts value) => tally = value;

        /// <summary>
        /// 挂单管理
        /// </summary>
        [JsonIgnore]
        [CloneIgnore]
        protected GTMonitorItem container { get; set; }

        /// <summary>
        /// 向上检查
        /// </summary>
        public virtual void UpTrigger() { }
        /// <summary>
        /// 只破线检查
        /// </summary>
        public virtual void BreakTrigger() { }
        /// <summary>
        /// 向下检查
        /// </summary>
        public virtual void DownTrigger() { }

        /// <summary>
        /// 响应处理
        /// </summary>
        /// <param name="response"></param>
        public virtual void UpdateResponse(QueryResponse response)
        {
        }

        /// <summary>
        /// 撤单(实现如下，子类可复写)
        /// </summary>
        /// <param name="isNormalDirection">特殊处理操作当前方向单子，不传为正常处理</param>
        public virtual void Withdraw(bool? isNormalDirection = null)
        {
        }

        /// <summary>
        /// 发起追单（正向单追单）
        /// </summary>
        public virtual void RushEntrust()
        {
            //子类继承
        }

        /// <summary>
        /// 发起反向追单
        /// </summary>
        /// <param name="isOpen">是否是开仓(发起追单后判断方向)</param>
        public virtual void ReverseEntrust(bool isOpen)
        {
            //子类继承
        }

        /// <summary>
        /// 发起止盈单追单
        /// </summary>
        public virtual void RushEndProfit()
        {
            //子类继承
        }

        /// <summary>
        /// 成交数据验证处理
        /// </summary>
        /// <param name="responses"></param>
        public virtual void SetResponse(List<QueryResponse> responses)
        {
            // A fresh tally means the totals cover only the list passed in. An empty list leaves
            // all amounts at zero, so BusinessAmount and RotationNumber become 0 for High and Low
            // triggers.
            SetTally(new TradeAmounts());
            foreach (var item in responses)
            {
                if (item.EntrustBS == EntrustBS.Buy)
                {
                    // Buy fills add their quantity to BuyAmount and their BusinessBalance to the
                    // tally's limit-price slot, which serves here as a running total of buy
                    // balance.
                    GetTally().BuyAmount += item.BusinessAmount;
                    TradeAmounts buyTally = GetTally();
                    buyTally.SetLimitPrice(buyTally.GetLimitPrice() + item.BusinessBalance);
                }
                else if (item.EntrustBS == EntrustBS.Sell)
                {
                    // Sell fills go into SellAmount, and their balance is summed into the
                    // stop-price slot, mirroring the buy branch.
                    GetTally().SellAmount += item.BusinessAmount;
                    TradeAmounts sellTally = GetTally();
                    sellTally.SetStopPrice(sellTally.GetStopPrice() + item.BusinessBalance);
                }
            }

            //如果是High(买) 反向增加的Sell手数
            if (TriggerType == TriggersType.High)
            {
                // High counts buys as rotation lots and sells as BusinessAmount. For example, buys
                // of 3 and 2 with a sell of 4 give RotationNumber 5 and BusinessAmount 4. Low
                // swaps the two sides, and any other trigger type leaves both properties
                // unchanged. The casts to int drop any fractional part.
                GetTally().RotationNumber = GetTally().BuyAmount;
                BusinessAmount = (int)GetTally().SellAmount;
                RotationNumber = (int)GetTally().RotationNumber;
            }
            else if (TriggerType == TriggersType.Low)
            {
                GetTally().RotationNumber = GetTally().SellAmount;
                BusinessAmount = (int)GetTally().BuyAmount;
                RotationNumber = (int)GetTally().RotationNumber;
            }
        }

        #region 更新

        /// <summary>
        /// 定时更新
        /// </summary>
        public virtual void Update()
        {
        }


        /// <summary>
        /// 止盈之前下单
        /// </summary>
        public virtual void EndProfitOrder()
        {
            //子类继承（实例类型判断实现的）
        }


        /// <summary>
        /// 撤单完成调用
        /// </summary>
        public virtual void Cancel()
        {
            // Clears the counters and replaces both managers after a withdrawal. EntrustManager
            // and ClosePrice are kept. Setting ValueStatus to Valid goes through the setter, so in
            // RUN state this also queues EndProfitOrder.
            this.BusinessAmount = 0;
            this.BuyManger = new ResponseManger();
            this.SellManger = new ResponseManger();
            RotationNumber = 0;
            ReverseAmount = 0;
            ValueStatus = ValueStatusMode.Valid;
            EndProfitValue = 0;
            RotationProfitLoss = 0;
            HandicapIsModify = true;
        }

        /// <summary>
        /// 每天收盘完毕调用
        /// </summary>
        public virtual void TodayFinished()
        {
            // Only the two managers and EntrustManager are replaced at day end. The counters,
            // ClosePrice and ValueStatus carry over.
            this.BuyManger = new ResponseManger();
            this.SellManger = new ResponseManger();
            EntrustManager = new ConcurrentDictionary<string, GTEntrustInfo>();
        }

        #endregion

        /// <summary>
        /// 挂单或成交时对应的分钟收盘价（key为委托编号或成交编号）
        /// </summary>
        public ConcurrentDictionary<string, GTEntrustInfo> EntrustManager { get; set; }

        /// <summary>
        /// 设置容器
        /// </summary>
        /// <param name="monitorItem"></param>
        public virtual void SetContainer(GTMonitorItem monitorItem)
        {
            // The container is needed by the ValueStatus setter and by RotationDeal.
            container = monitorItem;
        }

        /// <summary>
        /// 重新订阅数据
        /// </summary>
        public virtual void ReSubscribe()
        {
        }

        /// <summary>
        /// 手动刷新触发条目
        /// </summary>
        public virtual void ManualRefresh()
        {
        }

        /// <summary>
        /// 计算反向挂单里面的反向下单成交手数和金额(此方法只在托底使用)
        /// </summary>
        /// <param name="info">最新响应数据(开反向单的时候调用请传入null此时按最新手数进行计算)</param>
        /// <param name="businessamount">转向单成交手数</param>
        /// <param name="before">此响应的上一次响应（用于计算转向附加金额使用）,如果is==null为托底后调用(托底方法特殊处理)</param>
        public void RotationDeal(QueryResponse info, int businessamount, QueryResponse before)
        {
            //结果行为等于买 并且限顺向单，结果行为等于卖 并且限卖 继续处理
            try
            {
                // Only forward fills count, meaning a Buy on a High trigger or a Sell on a Low
                // trigger; all other responses are ignored. A null info throws inside the try and
                // is logged by the catch.
                if ((info.EntrustBS == EntrustBS.Buy && TriggerType == TriggersType.High)
                    || info.EntrustBS == EntrustBS.Sell && TriggerType == TriggersType.Low)
                {
                    string key = info.GetEntrustKey();
                    // If no close price was recorded for this key, the method returns before
                    // RotationNumber changes. The error is logged only for lines that are neither
                    // the first nor the last entry of the container's TriggerList.
                    if (!ClosePrice.ContainsKey(key))
                    {
                        if (this != this.container.TriggerList.First() && this != this.container.TriggerList.Last())
                        {
                            (container.Container as QCControl).LogRegion.AddLog("收盘价记录数据错误!!!!!!!!!" + key);
                        }                      
                        return;
                    }
                    // RotationNumber is incremented before the profit is computed, so an exception
                    // after this point leaves the count raised but no profit added.
                    this.RotationNumber += businessamount;
                    double brof = 0;
                    double closePrice = this.ClosePrice[key];
                    if (info.EntrustBS == EntrustBS.Buy)
                    {
                        //当前分钟 买入 挂单方向 转向单的反向方向（是卖）的盈亏
                        brof = closePrice * businessamount * container.TradePrepareSetting.ContractMultiplier - info.BusinessBalance
                            + ((before == null) ? 0 : before.BusinessBalance);
                    }
                    else
                    {
                        //当前分钟 卖出 挂单方向 （是买）
                        brof = -closePrice * businessamount * container.TradePrepareSetting.ContractMultiplier + info.BusinessBalance
                            - ((before == null) ? 0 : before.BusinessBalance);
                    }

                    SELLAFENUserContext.Logger.LogDebug($"单子盈亏之前:{(before == null ? 0 : before.BusinessPrice)},单子盈亏时:{info.BusinessPrice}，比对价:{ClosePrice[key]}，bofn手数：{info.BusinessAmount}");
                    // This is summed into RotationProfitLoss, which feeds the reverse-lot
                    // calculation rather than actual profit.
                    this.RotationProfitLoss += brof;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and swallowed, so callers never see a failure.
                SELLAFENUserContext.Logger.LogError($"RotationDeal处理异常:{ex}");
            }
        }

        /// <summary>
        /// An empty hook for error responses, overridden by subclasses.
        /// </summary>
        public virtual void UpdateErrorResponse(ErrorResponse error)
        {
        }

    }
}
