namespace Bribebex.TradeApi
{
    /// <summary>
    /// Row of an order query; InitDate and CurrDate show which trading day the row belongs to.
    /// </summary>
    public interface IEntrustQryResponse : IResponse
    {
        /// <summary>
        /// 初始日期
        /// </summary>
        int InitDate { get; set; }
        /// <summary>
        /// 资金账号
        /// </summary>
        string FundAccount { get; set; }
        /// <summary>
        /// 资产属性
        /// </summary>
        char AssetProp { get; set; }

        /// <summary>
        /// 合同序号
        /// </summary>
        string EntrustNo { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        string ExchangeType { get; set; }

        /// <summary>
        /// 股东代码
        /// </summary>
        string StockAccount { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        string StockCode { get; set; }

        /// <summary>
        /// 委托方向
        /// </summary>
        char EntrustBS { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        double EntrustPrice { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        int EntrustAmount { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        int BusinessAmount { get; set; }

        /// <summary>
        /// 成交价格
        /// </summary>
        double BusinessPrice { get; set; }


        /// <summary>
        /// 申报序号
        /// </summary>
        int ReportNo { get; set; }

        /// <summary>
        /// 申报时间,HH:mm:ss
        /// </summary>
        int ReportTime { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        char EntrustType { get; set; }

        /// <summary>
        /// 交易状态
        /// </summary>
        char EntrustStatus { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        int EntrustTime { get; set; }

        /// <summary>
        /// 委托日期
        /// </summary>
        int EntrustDate { get; set; }

        /// <summary>
        /// *委托属性
        /// </summary>
        string EntrustProp { get; set; }

        /// <summary>
        /// 证券名称
        /// </summary>
        string StockName { get; set; }

        /// <summary>
        /// 撤单信息
        /// </summary>
        string CancelInfo { get; set; }


        /// <summary>
        /// 撤单数量
        /// </summary>
        int WithdrawAmount { get; set; }

        /// <summary>委托套餐套餐信息</summary>
        string PositionStr { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        double BusinessBalance { get; set; }

        /// <summary>
        /// 服务器系统日期
        /// </summary>
        int CurrDate { get; set; }

        /// <summary>
        /// Read-only and derived from the row, so setting the status is how its value changes.
        /// </summary>
        bool CanCancel { get; }
        
        /// <summary>委托请求ID</summary>
        int RequestId { get; }
    }
}
