using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 算法计划提交请求类
    /// </summary>
    public class SchemeOrderRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchemeOrderRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 交易柜台编号
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 策略Id
        /// </summary>
        public int StrategyId { get; set; }
        /// 策略参数串
        public Dictionary<string, string> StrategyParams { get; set; }

        /// <summary>
        /// 集成式算法台策略参数
        /// </summary>
        public string AlgoIntegrationStrategyParams { get; set; }
        /// <summary>
        /// 是否集成式算法台投递
        /// </summary>
        public bool IsAlgoIntegration { get; set; }
        /// <summary>
        /// Stocks to put under the scheme. Unlike the other collections here it is not created in
        /// the constructor, so it stays null until the caller assigns a list.
        /// </summary>
        public List<AlgoSchemeStock> SchemeStocks { get; set; }
    }
}
