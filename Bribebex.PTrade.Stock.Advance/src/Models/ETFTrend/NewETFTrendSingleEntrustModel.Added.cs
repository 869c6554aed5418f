using System.Linq;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// 字符串是否为所列值之一（NewETFTrendSingleEntrustModel 比较委托状态时调用）
    /// </summary>
    internal static class NewETFTrendStringExtensions
    {
        internal static bool In(this string value, params string[] values)
        {
            return values.Contains(value);
        }
    }
}
