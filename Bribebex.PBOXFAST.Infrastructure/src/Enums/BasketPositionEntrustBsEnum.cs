namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 持仓导入下单时下单方向类型
    /// </summary>
    public enum BasketPositionEntrustBsEnum
    {
        /// <summary>
        /// 买入
        /// </summary>
        [System.ComponentModel.Description("买入")]
        Buy,
        /// <summary>
        /// 卖出
        /// </summary>
        [System.ComponentModel.Description("卖出")]
        Sell,
    }
}
