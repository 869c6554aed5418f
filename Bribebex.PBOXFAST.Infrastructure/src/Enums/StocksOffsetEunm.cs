/*
 * Two kinds of price offset, a number of price steps or a ratio.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 偏移量类型枚举
    /// </summary>
    [System.Serializable]
    public enum StocksOffsetEunm
    {
        [System.ComponentModel.Description("价位")]
        Price,
        [System.ComponentModel.Description("比例")]
        Ratio
    }
}
