using System.Collections.Generic;

namespace QUABERIX.Engine.BackTesting.Common
{
    /// <summary>
    /// 回测时接收策略委托的交易处理；由运行策略的一方经 StrategyWrapper.TradeHandler 交给引擎。
    /// </summary>
    public abstract class BaseTradeHandler
    {
        public abstract void SubmitOrder(Order order);
        public abstract List<Order> GetOpenOrders();
        public abstract Portfolio GetPortfolio();
    }

    /// <summary>策略发来的一笔委托（引擎以 JSON 传来）。</summary>
    public class Order
    {
    }

    /// <summary>投资组合：各账户。</summary>
    public class Portfolio
    {
        public Portfolio()
        {
            Accounts = new List<Account>();
        }

        public List<Account> Accounts { get; set; }
    }

    /// <summary>一个账户：资金与持仓。</summary>
    public class Account
    {
        public string AccountName { get; set; }
        public decimal TotalCash { get; set; }
        public decimal FrozenCash { get; set; }
        public decimal TransactionCost { get; set; }
        public List<Position> Positions { get; set; }
    }

    public class Position
    {
    }

    public class StockPosition : Position
    {
    }
}
