using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 量化实时交易列表类
    /// </summary>
    public class QuantizationTradeListInfo
    {
        /// <summary>
        /// 交易列表
        /// </summary>
        public List<QuantizationTradeInfo> trade_info { get; set; }
    }

    /// <summary>
    /// 量化实时交易具体数据
    /// </summary>
    public class QuantizationTradeInfo
    {
        /// <summary>
        /// 交易ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 策略供应商ID
        /// </summary>
        public int strategy_provider_id { get; set; }

        /// <summary>
        /// 回测ID
        /// </summary>
        public string backtestContentId { get; set; }

        /// <summary>
        /// 交易名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 交易状态（1：启动，2：开始，3：结束，4：暂停，5：运行，6：恢复）
        /// </summary>
        public int? status { get; set; }

        /// <summary>
        /// 交易周期
        /// </summary>
        public string frequency { get; set; }

        /// <summary>
        /// 交易启动时间
        /// </summary>
        public string startTime { get; set; }

        /// <summary>
        /// 策略类型
        /// </summary>
        public string business_type { get; set; }

        /// <summary>
        /// 策略信息
        /// </summary>
        public StrategyInfo strategy { get; set; }
    }

    /// <summary>
    /// 量化实时交易策略信息
    /// </summary>
    public class StrategyInfo
    {
        /// <summary>
        /// 策略ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string business_type { get; set; }

        /// <summary>
        /// 策略内容(base64编码)
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 运行方式
        /// </summary>
        public string business_mode { get; set; }

        /// <summary>
        /// 策略运行参数（code_extend_content/组合代码）
        /// </summary>
        public string code_extend { get; set; }
    }

    /// <summary>
    /// 量化实时交易删除信息
    /// </summary>
    public class QuantizationTradeDeleteInfo
    {
        /// <summary>
        /// 交易ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 是否重建
        /// </summary>
        public string is_rebuild { get; set; }

        /// <summary>
        /// 重建时间
        /// </summary>
        public string rebuild_time { get; set; }

        /// <summary>
        /// 重建时删除的持久化数据
        /// </summary>
        public string rebuild_delete_persist { get; set; }
    }
}
