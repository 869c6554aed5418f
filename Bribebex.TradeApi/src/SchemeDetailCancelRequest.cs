/*
 * Carries the values of a cancel request for one scheme: exchange type, scheme code, stock codes
 * and a list of SchemeDetailCancelObj entries, each pairing a sub-batch with a stock, market and
 * drop flag. No logic runs beyond the constructor filling defaults.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 单个算法批量或者单只（有子批次）撤单请求类
    /// </summary>
    public class SchemeDetailCancelRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchemeDetailCancelRequest(IUser user)
            : base(user)
        {
            // Both lists start empty so callers can Add to them at once; a setter can still
            // replace either with null.
            SchemeDetailCancelObjs = new List<SchemeDetailCancelObj>();
            SchemeInsCodes = new List<string>();
        }
        /// <summary>
        /// 交易柜台编号
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 要撤单的策略id
        /// </summary>
        public long SchemeCode { get; set; }
        /// <summary>
        /// 要撤的策略下的股票
        /// </summary>
        public List<string> SchemeInsCodes { get; set; }
        /// <summary>
        /// 撤单明细列表
        /// </summary>
        public List<SchemeDetailCancelObj> SchemeDetailCancelObjs { get; set; }
        /// <summary>
        /// These fields get no default, so numbers start at zero, chars at '\0' and strings at
        /// null.
        /// </summary>
        public int AlgoOrdId { get; set; }
        public string BrokerNo { get; set; }
        public char BsFlag { get; set; }
        public char MarketNo { get; set; }
        public int MarketNoItem { get; set; }
        public string StockAccount { get; set; }
        public int SubmittedNumber { get; set; }
    }
    public class SchemeDetailCancelObj
    {
        /// <summary>
        /// 要撤单的策略子批次
        /// </summary>
        public long SchemeBatchNo { get; set; }
        /// <summary>
        /// 要撤单股票代码
        /// 算法批次撤单请求时必须有 缺省''
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 市场标识强
        /// 算法批次撤单请求时必须有
        /// </summary>
        public char MarketNo { get; set; }
        /// <summary>
        /// 是否撤单后自动丢弃"丢弃批次"标志位
        /// </summary>
        public bool AutoDropFlag { get; set; }
        /// <summary>
        /// Leaves every property at its default, so AutoDropFlag starts false.
        /// </summary>
        public SchemeDetailCancelObj()
        {
        }
    }
}
