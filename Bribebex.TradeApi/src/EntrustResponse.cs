namespace Bribebex.TradeApi
{
    /// <summary>
    /// Details returned after placing an order. Time and date fields are plain integers, not
    /// DateTime, so callers must interpret their format themselves. EntrustNo is a string and can
    /// sit alongside EntrustNoPrefix, QuoteNo and OrderRef as separate identifiers for the same
    /// order. Both FundAccount and the AccountCode/AssetNo pair identify the account, as in the
    /// margin-rate response. EntrustPrice is a double, so exact price comparisons may need a
    /// tolerance.
    /// </summary>
    public class EntrustResponse : Response
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public int BatchNo { get; set; }

        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 证劵代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get; set; }

        /// <summary>
        /// 委托买卖
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }


        /// <summary>
        /// 委托方式
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 委托开平
        /// </summary>
        public char EntrustOC { get; set; }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 报单号
        /// </summary>
        public string QuoteNo { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public int CreateTime { get; set; }

        /// <summary>
        /// 现金组属性
        /// </summary>
        public char CashGroupProp { get; set; }

        /// <summary>
        /// 客户代码
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 资产账号
        /// </summary>
        public string AssetNo { get; set; }

        /// <summary>
        /// 投机套保标志
        /// </summary>
        public char HedgeType { get; set; }

        /// <summary>
        /// 备兑标志
        /// </summary>
        public char CoveredFlag { get; set; }

        /// <summary>
        /// 报盘可报笔数
        /// </summary>
        public int MaxPriceLevels { get; set; }

        /// <summary>
        /// 报盘引用
        /// </summary>
        public string OrderRef { get; set; }

        /// <summary>
        /// 委托编号前缀
        /// </summary>
        public string EntrustNoPrefix { get; set; }


        public int BranchNo { get; set; }
        public int EntrustDate { get; set; }
        public char EntrustStatus { get; set; }
        public string HashValue { get; set; }
    }
}
