using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 计划修改请求类
    /// </summary>
    public class SchemeUpdateRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchemeUpdateRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 交易柜台编号
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 策略执行参数
        /// </summary>
        public Dictionary<string,string> StrategyParams { get; set; }
        /// <summary>
        /// 策略修改股票组
        /// </summary>
        public List<AlgoSchemeStock> SchemeStocks { get; set; }
        
        /// <summary>
        /// 策略编号
        /// </summary>
        public long SchemeCode { get; set; }
        /// <summary>
        /// 委托原始编号
        /// </summary>
        public long OriginNo { get; set; }
        /// <summary>
        /// 策略Id
        /// </summary>
        public int StrategyId { get; set; }
        public string AlgoOrdid { get; set; }
        public string OperateType { get; set; }
        public string SchemeId { get; set; }
    }
}
