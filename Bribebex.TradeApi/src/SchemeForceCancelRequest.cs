using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 计划强撤请求类
    /// </summary>
    public class SchemeForceCancelRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchemeForceCancelRequest(IUser user)
            : base(user)
        {
            // Both flags start at '0', so by default cancelled orders are kept and the scheme
            // stays alive and can still be paused or resumed.
            AutoDropFlag = '0';
            // Setting this to '1' ends the scheme for good; after that it can no longer be paused
            // or resumed.
            SchemeStopFlag = '0';
        }
        /// <summary>
        /// 交易柜台编号
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 要强撤的计划编号
        /// </summary>
        public List<long> SchemeCodes { get; set; }
        /// <summary>
        /// 撤单后是否丢弃 '0'：不丢弃，'1'：丢弃  缺省'0'
        /// </summary>
        public char AutoDropFlag { get; set; }
        /// <summary>
        /// 强撤后是否终止计划（0'：不终止，1'：终止 缺省值'0'）
        ///（该标志为'1'时，用户甚至无法再次暂停或者恢复被强撤的计划）
        /// </summary>
        public char SchemeStopFlag { get; set; }
        /// <summary>
        /// 要撤单的策略子批次
        /// </summary>
        public long  SchemeBatchNo { get; set; }
        /// <summary>
        /// 算法批次类型
        /// '类型1'：批次类型1
        /// '类型2'：批次类型2
        /// 缺省值为'类型1'
        /// </summary>
        public string AlgoType { get; set; }
    }
}
