/*
 * Passes order and portfolio calls from the backtest through to a trade handler and relays order
 * updates as an event. SetTradeHandler must run before SubmitOrder, GetOpenOrders or GetPortfolio,
 * because they all call through the stored handler. Order JSON is deserialized here before it is
 * passed on.
 */
using Newtonsoft.Json;
using QUABERIX.Engine.BackTesting.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    public class TradeWrapper
    {
        public event EventHandler<OrderInfo> OrderUpdated;
        private BaseTradeHandler _tradeHandler;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnOrderUpdated(OrderInfo order)
        {
            OrderUpdated?.Invoke(this, order);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTradeHandler(BaseTradeHandler handler)
        {
            _tradeHandler = handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SubmitOrder(string order)
        {
            var obj = JsonConvert.DeserializeObject<Order>(order);
            _tradeHandler.SubmitOrder(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Order> GetOpenOrders()
        {
            return _tradeHandler.GetOpenOrders();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelOrder(string order)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Portfolio GetPortfolio()
        {
            var portfolio = _tradeHandler.GetPortfolio();
            if (portfolio == null)
            {
                portfolio = new Portfolio();
                // When the handler returns no portfolio, a default is built with a single account:
                // 1,000,000 total cash, no positions, and zero frozen cash and transaction cost.
                portfolio.Accounts.Add(new Account()
                {
                    Positions = new List<StockPosition>().Cast<Position>().ToList(), AccountName = StringTable.GetString(24), FrozenCash = 0, TotalCash = 1000000, TransactionCost = 0
                });
            }

            return portfolio;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateOrder(OrderInfo order)
        {
            // Raises OrderUpdated synchronously on the caller's thread.
            OnOrderUpdated(order);
        }
    }
}
