
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// ETF篮子委托成份股替代数据
    /// </summary>
    public class ETFComponentCodeReplaceInfo
    {
        /// <summary>
        /// 已委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 替代成功金额
        /// </summary>
        public double ReplaceBalance { get; set; }

        /// <summary>
        /// 差异估算金额
        /// </summary>
        public double DifEstimateBalance { get; set; }

    }
}
