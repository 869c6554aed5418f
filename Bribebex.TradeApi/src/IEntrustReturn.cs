namespace Bribebex.TradeApi
{
    /// <summary>
    /// Order status report pushed by the trading channel; read-only, with the quantity filled so
    /// far in BusinessAmount.
    /// </summary>
    public interface IEntrustReturn
    {
        //交易分支号
        int BranchNo { get; }

        //资金账号
        string FundAccount { get; }

        //证券代码
        string StockCode { get; }

        //委托价格
        double EntrustPrice { get; }

        //委托数量
        int EntrustAmount { get; }

        //委托买卖方向
        char EntrustBS { get; }
        
        //委托编号
        string EntrustNo { get; }

        //委托类型
        char EntrustType { get; }

        //委托状态
        char EntrustStatus { get; }

        //申报编号
        int ReportNo { get; }

        //申报时间
        int ReportTime { get; }

        /// <summary>
        /// *交易所类型
        /// </summary>
        string ExchangeType { get; }

        /// <summary>
        /// 股东帐户
        /// </summary>
        string StockAccount { get; }

        /// <summary>
        /// 成交数量
        /// </summary>
        int BusinessAmount { get; }

    }
}
