/*
 * Groups one arbitrage batch: a futures order plus stock orders keyed by string, with entrust
 * responses collected by stock entrust number and by futures key. CheckMethod copies the action's
 * ArbitrageTradeCategories onto the futures order and onto every stock order in OrderDic, so it
 * has to be called again after the category changes or orders are added. The constructor creates
 * all three dictionaries and an empty futures order, so callers can add to them without creating
 * them first.
 */
using SELLAFEN.Common;

using SELLAFEN.DataCenter;

using TORREBEX.Log;

using System;
using System.Collections.Generic;

namespace SELLAFEN.AlphaTrade
{
    public class OrderAction : Region
    {
        public string TemplateID { get; set; }
        public string TemplateName { get; set; }
        public int BatchNo { get; set; }
        public Dictionary<string, StockOrderInfo> OrderDic { get; set; }
        public Dictionary<int, StockEntrustInfo> StockResopnses { get; set; }
        public Dictionary<string, FutureEntrustInfo> FutureResopnses { get; set; }
        public ArbitrageDirectionEnum Direction { get; set; }
        public ArbitrageTradeCategoriesEnum ArbitrageTradeCategories { get; set; }

        public int SpotWithdrawRemedyTime { get; set; }

        public int FutureWithdrawRemedyTime { get; set; }

        public FutureOrderInfo futureOrder { get; set; }

        /// <summary>
        /// 方向选择后机会触发时间
        /// </summary>
        public DateTime ArbitrageTriggerTime { get; set; }

        public int FinishedStockAmount { get; set; }

        public OrderAction()
        {
            OrderDic = new Dictionary<string, StockOrderInfo>();
            StockResopnses = new Dictionary<int, StockEntrustInfo>();
            FutureResopnses = new Dictionary<string, FutureEntrustInfo>();
            futureOrder = new FutureOrderInfo();
            FinishedStockAmount = 0;
        }


        public void CheckMethod()
        {
            if (futureOrder != null)
            {
                futureOrder.OrderType = this.ArbitrageTradeCategories;
            }
            // Each collection is checked for null because the public setters allow either one to
            // be replaced with null.
            if (OrderDic != null)
            {
                foreach (var order in OrderDic.Values)
                {
                    order.OrderType = this.ArbitrageTradeCategories;
                }
            }
        }

        /// <summary>
        /// Does nothing; any container passed in is ignored.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
        }
    }
}
