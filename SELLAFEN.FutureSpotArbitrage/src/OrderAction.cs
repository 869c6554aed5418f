/*
 * Groups one arbitrage action: template and batch identifiers, the stock orders in OrderDic and
 * the single futureOrder. It also holds the stock and future response dictionaries, the direction,
 * the trade category, two remedy-time counters, the trigger time and a finished stock amount. The
 * constructor creates every collection and the futures order, so they start empty rather than
 * null. CheckMethod pushes the action's ArbitrageTradeCategories value down into the OrderType of
 * the futures order and of each stock order. It has to run again whenever the category or the set
 * of orders changes. SetContainer overrides the Region base and does nothing.
 */
using SELLAFEN.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class OrderAction:Region
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _templateId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _templateName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _batchNo;

        /// <summary>
        /// Stock orders are keyed by a string that callers choose. Dictionary.Add throws on a
        /// duplicate key, while the indexer overwrites the existing entry.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, StockOrderInfo> _orderDic;

        /// <summary>
        /// Stock responses are keyed by int and future responses by string. The two maps are kept
        /// apart, and nothing in this class links their entries to the orders.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<int, StockEntrustInfo> _stockResponses;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, FutureEntrustInfo> _futureResponses;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ArbitrageDirectionEnum _direction;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ArbitrageTradeCategoriesEnum _arbitrageTradeCategories;

        /// <summary>
        /// Plain int counters with no bounds. Nothing in this class reads or changes them beyond
        /// the property accessors.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _spotWithdrawRemedyTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _futureWithdrawRemedyTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FutureOrderInfo _futureOrder;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _arbitrageTriggerTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _finishedStockAmount;

        public string TemplateID
        {
            get
            {
                return this._templateId;
            }
            set
            {
                this._templateId = value;
            }
        }

        public string TemplateName
        {
            get
            {
                return this._templateName;
            }
            set
            {
                this._templateName = value;
            }
        }

        public int BatchNo
        {
            get
            {
                return this._batchNo;
            }
            set
            {
                this._batchNo = value;
            }
        }

        /// <summary>
        /// The setter accepts any dictionary, including null. CheckMethod tolerates null here, but
        /// other readers of OrderDic should not assume it is non-null after a set.
        /// </summary>
        public Dictionary<string, StockOrderInfo> OrderDic
        {
            get
            {
                return this._orderDic;
            }
            set
            {
                this._orderDic = value;
            }
        }

        public Dictionary<int, StockEntrustInfo> StockResopnses
        {
            get
            {
                return this._stockResponses;
            }
            set
            {
                this._stockResponses = value;
            }
        }

        public Dictionary<string, FutureEntrustInfo> FutureResopnses
        {
            get
            {
                return this._futureResponses;
            }
            set
            {
                this._futureResponses = value;
            }
        }

        public ArbitrageDirectionEnum Direction
        {
            get
            {
                return this._direction;
            }
            set
            {
                this._direction = value;
            }
        }
        public ArbitrageTradeCategoriesEnum ArbitrageTradeCategories
        {
            get
            {
                return this._arbitrageTradeCategories;
            }
            set
            {
                this._arbitrageTradeCategories = value;
            }
        }

        public int SpotWithdrawRemedyTime
        {
            get
            {
                return this._spotWithdrawRemedyTime;
            }
            set
            {
                this._spotWithdrawRemedyTime = value;
            }
        }

        public int FutureWithdrawRemedyTime
        {
            get
            {
                return this._futureWithdrawRemedyTime;
            }
            set
            {
                this._futureWithdrawRemedyTime = value;
            }
        }

        public FutureOrderInfo futureOrder
        {
            get
            {
                return this._futureOrder;
            }
            set
            {
                this._futureOrder = value;
            }
        }

        public DateTime ArbitrageTriggerTime
        {
            get
            {
                return this._arbitrageTriggerTime;
            }
            set
            {
                this._arbitrageTriggerTime = value;
            }
        }

        public int FinishedStockAmount
        {
            get
            {
                return this._finishedStockAmount;
            }
            set
            {
                this._finishedStockAmount = value;
            }
        }

        /// <summary>
        /// The constructor assigns through the properties, so every collection and the futures
        /// order start non-null. The new FutureOrderInfo also brings its own empty dictionary.
        /// FinishedStockAmount is set to 0 explicitly; direction, category and remedy counters keep
        /// their defaults.
        /// </summary>
        public OrderAction()
        {
            this.OrderDic = new Dictionary<string, StockOrderInfo>();
            this.StockResopnses = new Dictionary<int, StockEntrustInfo>();
            this.FutureResopnses = new Dictionary<string, FutureEntrustInfo>();
            this.futureOrder = new FutureOrderInfo();
            this.FinishedStockAmount = 0;
        }

        /// <summary>
        /// Example: with two stock orders and one futures order, all three end up holding the
        /// action's current category. Orders added later are not updated until this method runs
        /// again.
        /// </summary>
        public void CheckMethod()
        {
            // These null checks cover the case where a setter has replaced the constructor-created
            // objects with null.
            if (this.futureOrder != null)
            {
                this.futureOrder.OrderType = this.ArbitrageTradeCategories;
            }
            if (this.OrderDic != null)
            {
                // Only Values are enumerated. Changing each StockOrderInfo in place is allowed
                // during the loop because the dictionary itself is not modified.
                foreach (StockOrderInfo current in this.OrderDic.Values)
                {
                    current.OrderType = this.ArbitrageTradeCategories;
                }
            }
        }

        /// <summary>
        /// The container argument is ignored.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
        }
    }
}
