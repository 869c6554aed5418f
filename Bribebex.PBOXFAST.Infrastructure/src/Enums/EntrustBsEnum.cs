namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// UserDefined is value 0, so an unset direction means user-defined rather than Buy.
    /// </summary>
    public enum EntrustBsEnum
    {
        /// <summary>
        /// 自定义
        /// </summary>
        [System.ComponentModel.Description("自定义")]
        UserDefined,
        /// <summary>
        /// 买入
        /// </summary>
        [System.ComponentModel.Description("买入")]
        Buy,
        /// <summary>
        /// 卖出
        /// </summary>
        [System.ComponentModel.Description("卖出")]
        Sell
    }
}
