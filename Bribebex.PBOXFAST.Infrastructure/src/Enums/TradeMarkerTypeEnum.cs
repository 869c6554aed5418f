/*
 * Which chart a trade marker belongs to: the intraday trend or the K-line chart.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 交易标记者类型
    /// </summary>
    public enum TradeMarkerTypeEnum
    {
        [System.ComponentModel.Description("分时")]
        Trend,
        [System.ComponentModel.Description("K线")]
        KLine
    }
}
