using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交委托委托验证返回
    /// </summary>
    public class EntrustReturn : IEntrustReturn
    {
        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 委托号
        /// </summary>
        public int PTEntrustNo { get; set; }
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }
        /// <summary>
        /// 委托批号
        /// </summary>
        public int BatchNo { get; set; }
        /// <summary>
        /// 席位代码
        /// </summary>
        public int BranchNo { get; set; }
        /// <summary>
        /// 资金帐号
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get; set; }
        /// <summary>
        /// 证券类型:(0-A股，1-B股)
        /// </summary>
        public string StockType { get; set; }
        /// <summary>
        /// 买卖标志
        /// </summary>
        public char EntrustBS { get; set; }
        /// <summary>
        /// 申报数量
        /// </summary>
        public int EntrustAmount { get; set; }
        /// <summary>
        /// 申报价格
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// 委托类别:委托状态
        /// </summary>
        public char EntrustType { get; set; }
        /// <summary>
        /// 委托属性:买卖类型
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus { get; set; }
        /// <summary>
        /// 申报时间
        /// </summary>
        public int EntrustTime { get; set; }

        /// <summary>
        /// 申报序号
        /// </summary>
        public int ReportNo { get; set; }
        /// <summary>
        /// 合同序号
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 原合同编号
        /// </summary>
        public string OrigOrderId { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance { get; set; }
        /// <summary>
        /// 成交均价
        /// </summary>
        public double BusinessPrice { get; set; }
        /// <summary>
        /// 撤单标志
        /// </summary>
        public string CancelInfo { get; set; }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount { get; set; }
        /// <summary>
        /// 申报时间
        /// </summary>
        public int ReportTime { get; set; }
        /// <summary>
        /// 股东帐户(账号)
        /// </summary>
        public string StockAccount { get; set; }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount { get; set; }
        /// <summary>
        /// 请求标识
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 账户代码
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 组合编号
        /// </summary>
        public string CombiNo { get; set; }

        /// <summary>
        /// 资产属性
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 委托参考
        /// </summary>
        public string EntrustReference { get; set; }
        /// <summary>
        /// 应答包数字签名
        /// </summary>
        public string HashValue { get; set; }
    }
}
