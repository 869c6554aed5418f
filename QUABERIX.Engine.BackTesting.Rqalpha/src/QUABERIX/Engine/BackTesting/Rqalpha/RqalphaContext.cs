/*
 * Holds the state one strategy run shares with its Python script: a fresh GUID engine ID, plus
 * quote, message and trade wrappers built in the constructor. Start must come after construction.
 * It records the strategy and hands the context to RqalphaRunner, whose Run executes the script
 * before Start returns. Stop and OnDebugEnabled only raise events, and the runner subscribes to
 * StopRuning only while the script executes.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Engine.BackTesting.Rqalpha;
using System;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    public class RqalphaContext
    {
        public string EngineID { get; set; }
        public event EventHandler<bool> StopRuning;
        public event EventHandler DebugEnabled;
        public RqalphaContext(IQuoteBase quoteAdapter)
        {
            this.EngineID = Guid.NewGuid().ToString();
            this.QuoteAdapter = new QuoteWrapper(quoteAdapter);
            this.MessageWrapper = new MessageWrapper(this);
            this.TradeWrapper = new TradeWrapper();
        }

        public QuoteWrapper QuoteAdapter { get; set; }

        /// <summary>
        /// 交易消息包装器，用于处理策略交易(买卖建议/开平委托/成交等)改变
        /// </summary>
        public TradeWrapper TradeWrapper { get; set; }

        /// <summary>
        /// 消息包装器，负责处理策略后台与客户端界面交互提示信息
        /// </summary>
        public MessageWrapper MessageWrapper { get; set; }

        public StrategyWrapper StrategyWrapper { get; set; }

        public void Start(StrategyWrapper strategy)
        {
            this.StrategyWrapper = strategy;
            if (strategy.RunType == StrategyWrapper.Type_BackTesting)
            {
                // Only back-testing runs route trades to the strategy's own handler. Other run
                // types leave the trade wrapper as it was constructed.
                this.TradeWrapper.SetTradeHandler(strategy.TradeHandler);
            }
            RqalphaRunner controller = new RqalphaRunner();
            controller.Run(strategy, this);
        }

        /// <summary>
        /// 发送停止命令
        /// 通过事件的方式
        /// 收到该事件后程序将处理退出
        /// </summary>
        public void Stop(bool isRunning)
        {
            this.StopRuning?.Invoke(this, false);
        }
        public void OnDebugEnabled()
        {
            this.DebugEnabled?.Invoke(this, EventArgs.Empty);
        }
    }
}
