/*
 * Represents one monitor condition on a single security, raising Triggered the first time the last
 * price reaches TriggerPrice during trading time. Start and Stop move the item between Disabled
 * and Running and subscribe or unsubscribe it on a quote center shared by all items.
 * HandleSnapshot checks incoming quotes and, on a match, sets the status to Completed before
 * raising the event. A Completed item ignores Start and Stop, so each item fires at most once.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Linq.Expressions;
using DoubleHelper = Bribebex.Core.DoubleHelper;
using LogHelper = Bribebex.PBOXFAST.Infrastructure.LogHelper;
using UcfContext = TORREBEX.WPF.Core.UcfContext;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 行情监控项
    /// </summary>
    public class MarketMonitorStrategyItem : BindableBase, IQuoteSubcriber
    {
        /// <summary>
        /// 行情中心
        /// </summary>
        private static readonly QuoteCenter QuoteCenter = new QuoteCenter();
        /// <summary>
        /// 交易会话
        /// </summary>
        private SecuUser secuUser;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MarketMonitorStrategyItem()
        {
            var global = (Global)IoC.Get<IGlobal>();
            secuUser = global.SecuUser;
            // Stored as an integer yyyyMMdd so that pruning can compare days with plain integer
            // comparison; deserialized values replace it.
            this.CreateDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            this.MonitorStatus = MarketMonitorStrategyStatus.Disabled;
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public int CreateDate
        {
            get { return GetValue(() => CreateDate); }
            set { SetValue(() => CreateDate, value); }
        }
        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 交易市场（0=上海,1=深圳）
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 证券类型 "0"=股票
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }
        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }
        /// <summary>
        /// 触发价格
        /// </summary>
        public double TriggerPrice
        {
            get { return GetValue(() => TriggerPrice); }
            set { SetValue(() => TriggerPrice, value); }
        }
        /// <summary>
        /// 选中
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        /// 监控状态
        /// </summary>
        public MarketMonitorStrategyStatus MonitorStatus
        {
            get { return GetValue(() => MonitorStatus); }
            set { SetValue(() => MonitorStatus, value); }
        }
        /// <summary>
        /// 触发条件
        /// </summary>
        public string TriggerPram
        {
            get { return GetValue(() => TriggerPram); }
            set { SetValue(() => TriggerPram, value); }
        }
        /// <summary>
        /// 触发动作
        /// </summary>
        public MarketMonitorStrategyTriggerAction TriggerAction
        {
            get { return GetValue(() => TriggerAction); }
            set { SetValue(() => TriggerAction, value); }
        }

        /// <summary>
        /// 启动条件单（被订阅触发监控）
        /// </summary>
        public void Start()
        {
            //备注: 为了条件单同一条件只会触发一次，加入状态控制
            if (this.MonitorStatus == MarketMonitorStrategyStatus.Disabled)
            {
                // The status is set before subscribing, so HandleSnapshot's Running check already
                // passes for the first quote that arrives.
                this.MonitorStatus = MarketMonitorStrategyStatus.Running;
                //订阅行情
                QuoteCenter.Subscribe(MarketCode, StockCode, this);
                UcfContext.LogInfo($"图形化策略交易操作日志：监控项启动，证券代码：{StockCode}，触发条件：{TriggerPram}，触发动作：{TriggerAction}");
            }
        }

        /// <summary>
        /// 停止行情监控项
        /// </summary>
        public void Stop()
        {
            // Only a Running item is unsubscribed; Disabled and Completed items are left as they
            // are.
            if (MonitorStatus == MarketMonitorStrategyStatus.Running)
            {
                //取消订阅行情
                QuoteCenter.UnSubscribe(MarketCode, StockCode, this);
                this.MonitorStatus = MarketMonitorStrategyStatus.Disabled;
                LogHelper.LogInfo($"图形化策略交易操作日志：监控项停止，证券代码：{StockCode}，触发条件：{TriggerPram}，触发动作：{TriggerAction}");
            }
        }
        /// <summary>
        /// 订阅阶段:行情快照处理
        /// </summary>
        /// <param name="snapshot"></param>
        public void HandleSnapshot(QuoteSnapshot snapshot)
        {
            // The market and code are checked again, because the snapshot may belong to a
            // different security.
            if (snapshot.MarketCode == MarketCode && snapshot.ProdCode == StockCode)
            {
                // Quotes during the call auction are skipped, so auction prices never trigger.
                if (QuoteHelper.IsCallAuction(snapshot))
                    return;
                // Verify runs before the status check, and only a Running item can fire, so a
                // Disabled or already Completed item ignores matching prices.
                if (Verify(snapshot) && this.MonitorStatus == MarketMonitorStrategyStatus.Running)
                {
                    //触发条件成功，该监控项订阅取消
                    this.MonitorStatus = MarketMonitorStrategyStatus.Completed;
                    // The status is set to Completed and the item is unsubscribed before Triggered
                    // is raised, so later quotes cannot fire the item again.
                    QuoteCenter.UnSubscribe(MarketCode, StockCode, this);
                    //执行触发后操作
                    Triggered?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 监控项触发事件
        /// </summary>
        [JsonIgnore]
        public EventHandler Triggered
        {
            // Kept as a settable property so it can be skipped in JSON; the owner has to attach
            // its handler again after the item is loaded.
            get;set;
        }

        /// <summary>
        /// Returns the configured amount only for a fixed amount type; for any other type it
        /// returns 0.
        /// </summary>
        public int GetEntrustAmount()
        {
            if (this.TriggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                return this.TriggerAction.EntrustAmount;
            return 0;
        }

        /// <summary>
        /// 当前监控项检查：交易时段校验及价格触发检查
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        private bool Verify(QuoteSnapshot snapshot)
        {
            //1.交易时段规则检查
            if (!TradeHelper.IsTradeTime(StockType, ExchangeType, secuUser.NodeType))
                return false;
            //2.检测价格是否触发
            var isTriggered = false;
            // For example, with TriggerPrice 10.5, a last price of 10.5 or 10.6 triggers, and
            // 10.49 does not.
            if (DoubleHelper.DoubleGreaterThanEquals((double)snapshot.LastPrice, TriggerPrice))
            {
                isTriggered = true;
            }
            return isTriggered;
        }
    }
}
