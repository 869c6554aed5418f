namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 篮子下单时委托类型
    /// </summary>
    public enum BasketEntrutTypeEnum
    {
        /// <summary>
        /// 按绝对数量
        /// </summary>
        [System.ComponentModel.Description("按绝对数量")]
        Amount,
        /// <summary>
        /// 按资金权重
        /// </summary>
        [System.ComponentModel.Description("按资金权重")]
        Balance
    }
}
