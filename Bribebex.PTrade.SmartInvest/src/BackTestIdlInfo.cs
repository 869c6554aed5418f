namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 自定义回测
    /// </summary>
    public class BackTestIdlInfo
    {
        /// <summary>
        /// 用户ID，注意要和生成此策略的X-Sucf-Auth保持一致
        /// </summary>
        public string user_id { get; set; }
        /// <summary>
        /// 回测ID，回测策略接口返回的唯一值
        /// </summary>
        public string backtest_id { get; set; }
        /// <summary>
        /// 自定义日期区间，开始和结束日期，例如[20200101,20200201] 为20200101开始，到20200201结束
        /// </summary>
        public string[] date { get; set; }
    }
}
