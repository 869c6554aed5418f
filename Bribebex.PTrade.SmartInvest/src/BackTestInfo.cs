namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 回测策略
    /// </summary>
    public class BackTestInfo
    {
        /// <summary>
        /// 回测类型
        /// </summary>
        public string testType { get; set; }
        /// <summary>
        /// 用户ID，注意要和生成此策略的X-Sucf-Auth保持一致
        /// </summary>
        public string user_id { get; set; }
        /// <summary>
        /// 因子ID，使用因子回测时该字段和factor_id_list至少要选择其中一个
        /// </summary>
        public string factor_id { get; set; }
        /// <summary>
        /// 因子ID列表，使用因子回测时该字段和factor_id至少要选择其中一个，因子ID列表备份文件，保存最近一次回测的因子列表，仅自定义回测时使用
        /// </summary>
        public string factor_id_list { get; set; }
        /// <summary>
        /// 回测开始时间，例如：2020-01-01
        /// </summary>
        public string start_date { get; set; }
        /// <summary>
        /// 回测结束时间，例如：2020-01-01
        /// </summary>
        public string end_date { get; set; }
        /// <summary>
        /// 回测频率，day：天，week：周，month：月
        /// </summary>
        public string frequency { get; set; }
        /// <summary>
        /// 初始资金
        /// </summary>
        public string start_balance { get; set; }
        /// <summary>
        /// 回测策略ID
        /// </summary>
        public string strategy_id { get; set; }
    }
}
