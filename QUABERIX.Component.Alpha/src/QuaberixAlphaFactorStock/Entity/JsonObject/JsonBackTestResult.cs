using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 回测结果全部结果
    /// {
    ///EC1004	Error: [batch_id] Field is missing or invalid.	批次ID缺失或错误
    ///EC1008	Error: Response JSON is Missing or Invalid.	Json解析错误，参数格式可能错误，与请求方可联调
    ///EC1009	Error: BackTest NOT Ready	回测任务无数据
    /// </summary>
    public class JsonBackTestResult
    {
        /// <summary>
        /// A string here, unlike the int error_no in the other replies, because codes such as
        /// EC1009 are not numeric.
        /// </summary>
        public string error_no { get; set; }
        public string error_info { get; set; }
        public JsonBackTestResultData data { get; set; }
    }

    public class JsonBackTestResultData
    {
        public string user_id { get; set; }
        public string batch_id { get; set; }
        /// <summary>
        /// 因子结果信息，包含所有因子的配置及计算结果。参数中stock_ids由股票代码数组成的字符串拼接而成，股票代码之间以英文逗号分隔。 计算结果中各数值间均以英文逗号分隔。若历史数据为空，则name, close, change字段用0替代。因子计算结果中nan均替换为0
        /// </summary>
        public Dictionary<string, string> backtest_info { get; set; }
    }
}
