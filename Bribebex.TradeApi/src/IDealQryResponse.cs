namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询成交响应
    /// </summary>
    public interface IDealQryResponse: IResponse
    {
        /// <summary>
        /// 序列号 翻页是返回     
        /// </summary>
        int SerialNo { get; set; }
        /// <summary>
        /// *交易所类型（类型：交易所 0：上证 1：深证）
        /// </summary>
        string ExchangeType { get; set; }
        /// <summary>
        /// 资金账号
        /// </summary>
        string FundAccount { get; set; }
        /// <summary>
        /// 股东帐户
        /// </summary>
        string StockAccount { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        string StockCode { get; set; }
        /// <summary>
        /// 委托买卖方向（类型：委托操作 'B'：买入 'S'：卖出 'C'：撤单）
        /// </summary>
        char EntrustBS { get; set; }
        /// <summary>
        /// 成交价格
        /// </summary>
        double BusinessPrice { get; set; }
        /// <summary>
        /// 成交数量
        /// </summary>
        int BusinessAmount { get; set; }
        /// <summary>
        /// 成交时间 YYYYMMDD HHMMSS
        /// </summary>
        int BusinessTime { get; set; }
        /// <summary>
        /// *实撤标志（“0”：实， “1”：撤）
        /// </summary>
        char RealType { get; set; }
        /// <summary>
        /// * 成传状态 ‘0’-未报  ‘1’ –待报  ‘2’ –已报  ‘3’ –已报待撤  ‘4’ –部撤 ‘5’ –已撤 ‘6’ –部成 ‘7’ –已成 ‘8’ –废单 ‘9’ -待报指令临时状态（一般出现在期货子系统中，如：上期所非盘中时间的是为待报指令临时状态） ‘a’–指令确认 
        /// </summary>
        char RealStatus { get; set; }
        /// <summary>
        /// 成交笔数
        /// </summary>
        int BusinessTimes { get; set; }
        /// <summary>
        /// 委托编号     委托属性
        /// </summary>
        string EntrustNo { get; set; }
        /// <summary>
        /// 成交金额
        /// </summary>
        double BusinessBalance { get; set; }
        /// <summary>
        /// 成交印花税
        /// </summary>
        double BusinessFare { get; set; }
        /// <summary>
        /// 股票名称
        /// </summary>
        string StockName { get; set; }
        /// <summary>
        /// 申报合同序号 委托属性
        /// </summary>
        int ReportNo { get; set; }
        /// <summary>
        /// 委托属性
        /// </summary>
        string EntrustProp { get; set; }
        /// <summary>委托套餐套餐信息</summary>
        string PositionStr { get; set; }
        /// <summary>
        /// 成交编号， 保存交易所返回成交唯一编号   委托属性
        /// </summary>
        int BusinessNo { get; set; }
        /// <summary>
        /// 成交编号，保存交易所返回成交唯一编号 
        /// </summary>
        string BusinessId { get; set; }

    }
}
