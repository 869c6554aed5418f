namespace Bribebex.TradeApi
{
    /// <summary>
    /// Fill report pushed by the trading channel; read-only, so consumers cannot change it.
    /// </summary>
    public interface IDealReturn
    {
        //交易分支号
        int BranchNo { get; }
        
        //客户号
        string ClientId { get; }
        
        //资金账号
        string FundAccount { get; }
        
        //实撤标志
        char RealType { get; }
        
        //成交状态
        char RealStatus { get; }

        //交易所类型
        string ExchangeType { get; }

        //股东帐户
        string StockAccount { get; }

        //股票编码
        string StockCode { get; }

        //股票类别
        string StockType { get; }

        //买卖标志
        char EntrustBS { get; }

        //委托状态
        char EntrustStatus { get; }

        //委托编号
        string EntrustNo { get; }

        //成交编号
        string BusinessId { get; }

        //成交数量
        int BusinessAmount { get; }

        //成交价格
        double BusinessPrice { get; }

        //成交时间
        int BusinessTime { get; }

        //N位约定代码
        string ExternCode { get; }

        //申报编号
        int ReportNo { get; }

        //申报时间
        int ReportTime { get; }

        //购入金额/委托数量
        int EntrustAmount { get; }

        //委托价格
        double EntrustPrice { get; }

        //交易类型
        char EntrustType { get; }

        //全局唯一订单ID
        string OrderId { get; }

        //原订单ID
        string OrigOrderId { get; }
    }
}
