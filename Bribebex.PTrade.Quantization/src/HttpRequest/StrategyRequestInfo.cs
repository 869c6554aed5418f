using System.Collections.Generic;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 模板接口发送数据
    /// </summary>
    public class TemplateStrategyInfo
    {
        /// <summary>
        /// 回测编号
        /// </summary>
        public string backtest_id { get; set; }

        /// <summary>
        /// 模板文件内容
        /// </summary>
        public string content { get; set; }
    }

    /// <summary>
    /// 模板接口返回数据
    /// </summary>
    public class TemplateBackTestIdInfo
    {
        /// <summary>
        /// 回测编号
        /// </summary>
        public string backtest_id { get; set; }
        /// <summary>
        /// 交易日
        /// </summary>
        public int[] tradeDays { get; set; }
        /// <summary>
        /// 策略路径
        /// </summary>
        public string user_code_path { get; set; }
    }

    /// <summary>
    /// 模板接口返回详细数据
    /// </summary>
    public class TemplateBackTestDetailInfo
    {
        /// <summary>
        /// 详情数据列表
        /// </summary>
        public List<BackTestDetailInfo> factor_info_list { get; set; }
        /// <summary>
        /// 偏移量
        /// </summary>
        public string offset { get; set; }
    }

    /// <summary>
    /// 模板接口返回统计数据
    /// </summary>
    public class TemplateBackTestSummaryInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string user_id { get; set; }
        /// <summary>
        /// 回测编号
        /// </summary>
        public string backtest_id { get; set; }
        /// <summary>
        /// 策略ID
        /// </summary>
        public string strategy_id { get; set; }
        /// <summary>
        /// 算法波动性
        /// </summary>
        public decimal algo_volatility { get; set; }
        /// <summary>
        /// 算法区间收益率
        /// </summary>
        public decimal algorithm_period_return { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string end_date { get; set; }
        /// <summary>
        /// 基准区间收益率
        /// </summary>
        public decimal benchmark_period_return { get; set; }
        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal max_drawdown { get; set; }
        /// <summary>
        /// 年化收益
        /// </summary>
        public decimal annualized_return { get; set; }
    }
}
