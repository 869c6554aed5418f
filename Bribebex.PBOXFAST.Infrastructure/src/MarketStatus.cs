/*
 * Outcome of loading market data: unknown, failed or succeeded.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 行情初始状态
    /// </summary>
    public enum MarketStatus
    {
        Unknown,
        Failed,
        Success
    }
}
