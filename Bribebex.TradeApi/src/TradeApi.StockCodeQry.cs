using System.Xml.Serialization;

namespace Bribebex.TradeApi
{   
    /// <summary>
    /// Result of a security code lookup. It carries trading units, price limits, settlement
    /// turnaround flags and status for one security.
    /// </summary>
    public class StockCodeQryResponse : Response
    {       
        /// <summary>
        /// 交易所类型
        /// </summary>
		public string ExchangeType{get;set;}
        /// <summary>
        /// 证券代码
        /// </summary>
		public string StockCode{get;set;}
        /// <summary>
        /// 证券名称
        /// </summary>
		public string StockName{get;set;}
        /// <summary>
        /// 买入单位
        /// </summary>
		public int BuyUnit{get;set;}
        /// <summary>
        /// 买入步长
        /// </summary>
		public int PriceStep{get;set;}
        /// <summary>
        /// 卖出单位
        /// </summary>
		public int StoreUnit{get;set;}
        /// <summary>
        /// 证券类别
        /// </summary>
		public char StockType{get;set;}
        /// <summary>
        /// 证券子类别
        /// </summary>
		public char SubStockType{get;set;}
        /// <summary>
        /// 涨停价格
        /// </summary>
		public int HighAmount{get;set;}
        /// <summary>
        /// 跌停价格
        /// </summary>
		public int LowAmount{get;set;}
        /// <summary>
        /// 证券回转
        /// </summary>
		public char StockRealBack{get;set;}
        /// <summary>
        /// 资金回转
        /// </summary>
		public char FundRealBack{get;set;}
        /// <summary>
        /// 面值
        /// </summary>
		public double ParValue{get;set;}
        /// <summary>
        /// 状态标志
        /// </summary>
		public char StkcodeStatus{get;set;}
        /// <summary>
        /// 其它标志
        /// </summary>
		public string StkcodeCtrlstr{get;set;}
    }
}
