/*
 * Plain data classes for a backtest risk-analysis reply, nested three levels deep. The root holds
 * error fields and a list of records. Each record names its user, batch, backtest and timestamp,
 * and holds one risk_result object of fourteen double-valued metrics.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 回测结果风险分析根节点
    ///EC1004	Error: [batch_id] Field is missing or invalid.	批次ID缺失或错误
    ///EC1008	Error: Response JSON is Missing or Invalid.	Json解析错误，参数格式可能错误，与请求方可联调
    ///EC1009	Error: BackTest NOT Ready	回测任务无数据
    /// </summary>
    public class JsonBacktestRiskRoot
    {
        public int error_no { get; set; }
        public string error_info { get; set; }
        public List<JsonBackTestRisk> data { get; set; }
    }

    public class JsonBackTestRisk
    {
        public string user_id { get; set; }

        public string batch_id { get; set; }

        public string backtest_id { get; set; }

        /// <summary>
        /// The timestamp stays a raw string here, unlike the DateTime datetime in
        /// JsonBacktestDetails, so any parsing is left to the caller.
        /// </summary>
        public string datetime { get; set; }

        public JsonRiskResult risk_result { get; set; }
    }

    /// <summary>
    /// 回测风险结果，字段解释参见内部手册接入部分·回测结果数据接口返回结果·风险结果
    /// </summary>
    public class JsonRiskResult
    {
        /// <summary>
        /// Every metric is a double, so a key missing from the reply leaves 0, which cannot be told
        /// apart from a real zero.
        /// </summary>
        public double alpha { get; set; }

        public double beta { get; set; }

        public double sharp { get; set; }

        public double sortino { get; set; }

        public double info_ratio { get; set; }

        public double max_drawdown { get; set; }

        public double annual_return { get; set; }

        public double trade_win_ratio { get; set; }

        public double daily_win_ratio { get; set; }

        public double profit_loss_ratio { get; set; }

        public double algorithm_volatility { get; set; }

        public double benchmark_volatility { get; set; }

        public double benchmark_annual_return { get; set; }

        public double total_return { get; set; }
    }
}
