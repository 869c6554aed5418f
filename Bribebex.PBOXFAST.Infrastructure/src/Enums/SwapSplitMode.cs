/*
 * Three split timings, after trading hours, during trading hours, or by lot.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 拆单方式
    /// </summary>
    public enum SwapSplitMode
    {
        [System.ComponentModel.Description("盘后拆单")]
        AfterTradeTime,
        [System.ComponentModel.Description("盘中拆单")]
        InTradeTime,
        [System.ComponentModel.Description("按手拆单")]
        Lot
    }
}
