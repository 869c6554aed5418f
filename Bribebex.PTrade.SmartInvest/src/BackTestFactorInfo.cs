namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 回测因子信息
    /// </summary>
    public class BackTestFactorInfo
    {
        /// <summary>
        /// 因子id列表
        /// </summary>
        public string factor_id_list { get; set; }
        /// <summary>
        /// 回测类型
        /// </summary>
        public string backtest_type { get; set; }
        /// <summary>
        /// 自定义日期区间，开始和结束日期，例如[20200101,20200201] 为20200101开始，到20200201结束
        /// </summary>
        public string[] date { get; set; }
    }
}
