/*
 * Abstract base for the trading-trigger strategies. It holds exchange, stock and node routing
 * fields plus the action types a strategy permits, and routes ProvideValue, inherited from Index,
 * to the subclass's Verify with the current Snapshot and NodeType. Subclasses set defaults in
 * Initialize and implement Verify and Clone.
 */
using System;
using System.Xml.Serialization;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Strategy
{
    public abstract class Strategy : Index, IStrategy, ICloneable
    {
        protected const string Paddings = "    ";

        // 允许使用的操作类型（买入、卖出、融资买入、融资卖出、融券卖出）（用位枚举表示）
        private ActionType allowActionType;

        /// <summary>
        /// Not written to XML; a deserialized subclass gets it back from Initialize, which its
        /// parameterless constructor runs.
        /// </summary>
        [XmlIgnore]
        public ActionType AllowActionType
        {
            get { return allowActionType; }
            protected set { allowActionType = value; }
        }

        // 交易类型
        private string exchangeType;

        public string ExchangeType
        { get { return exchangeType; } set { exchangeType = value; } }


        // 股票类型
        private string stockType;

        public string StockType
        { get { return stockType; } set { stockType = value; } }


        // 节点类型
        private NodeType nodeType;

        public NodeType NodeType
        { get { return nodeType; } set { nodeType = value; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Strategy()
        {
            // Initialize is virtual and runs inside this base constructor, before any subclass
            // constructor body, which would overwrite values set there; object initializers in
            // Clone run after it and override its defaults.
            Initialize();
        }

        /// <summary>
        /// 初始化(尽量在该函数里初始化变量,而不是构造函数)
        /// </summary>
        protected virtual void Initialize()
        { }

        /// <summary>
        /// 运行策略
        /// </summary>
        /// <returns>true：触发策略；false：不触发策略</returns>
        public override object ProvideValue()
        {
            return Verify(Snapshot, NodeType);
        }

        /// <summary>
        /// 数据校验
        /// </summary>
        /// <param name="snapshot">股票行情：系统实时传递</param>
        /// <returns>true：触发策略；false：不触发策略</returns>
        public abstract bool Verify(QuoteSnapshot snapshot, NodeType nodeType);

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns>深度复制的副本</returns>
        public abstract object Clone();
    }
}
