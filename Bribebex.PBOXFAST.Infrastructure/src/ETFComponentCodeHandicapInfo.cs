namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 成份股盘口信息
    /// </summary>
    public class ETFComponentCodeHandicapInfo
    {
        /// <summary>
        /// 委托价格
        /// </summary>
        public double HandicapPrice { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public long HandicapAmount { get; set; }
    }
}
