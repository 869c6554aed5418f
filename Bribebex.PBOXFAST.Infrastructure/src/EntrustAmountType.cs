namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 委托数量类型
    /// </summary>
    public enum EntrustAmountType
    {
        /// <summary>
        /// 固定数量
        /// </summary>
        [System.ComponentModel.Description("固定数量")]
        FixedAmount,
        /// <summary>
        /// 固定金额
        /// </summary>
        [System.ComponentModel.Description("固定金额")]
        FixedBalance = 0x1,
        /// <summary>
        /// 资金比例
        /// </summary>
        [System.ComponentModel.Description("资金比例")]
        CapitalRatio = 0x2,
        /// <summary>
        /// 持仓比例
        /// </summary>
        [System.ComponentModel.Description("持仓比例")]
        PositionRatio = 0x3
    }
}
