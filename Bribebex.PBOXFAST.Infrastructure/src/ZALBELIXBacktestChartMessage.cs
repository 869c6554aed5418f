/*
 * Carries a backtest chart untyped, so receivers must cast ChartObject themselves.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ZALBELIXBacktestChartMessage : MessageBase
    {
        /// <summary>
        /// 图表对象
        /// </summary>
        public object ChartObject{ get; set; }
    }
}
