using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// Wrapper for the trade list response; trade_info is null when the key is absent.
    /// </summary>
    public class QuantizationTradeListInfo
    {
        /// <summary>
        /// trade_info
        /// </summary>
        public List<QuantizationTradeInfo> trade_info { get; set; }
    }

    /// <summary>
    /// Live trading job. Field names mix camelCase and snake_case because each must match its JSON
    /// key exactly.
    /// </summary>
    public class QuantizationTradeInfo
    {
        /// <summary>
        /// 交易id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 回测内容的详情id
        /// </summary>
        public string backtestContentId { get; set; }

        /// <summary>
        /// 交易名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 是否编译
        /// </summary>
        public int? status { get; set; }

        /// <summary>
        /// 频率
        /// </summary>
        public string frequency { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string startTime { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string business_type { get; set; }

        /// <summary>
        /// 策略
        /// </summary>
        public StrategyInfo strategy { get; set; }
    }

    /// <summary>
    /// Strategy attached to a trading job, including its code in content. It carries its own
    /// business_type besides the job's, and nothing here keeps the two equal.
    /// </summary>
    public class StrategyInfo
    {
        /// <summary>
        /// 策略id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 策略名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string business_type { get; set; }

        /// <summary>
        /// 策略代码
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 非期货时，业务模式
        /// </summary>
        public string business_mode { get; set; }

        /// <summary>
        /// 交易标的
        /// </summary>
        public string code_extend { get; set; }
    }
}
