namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Day trade panel that queries.
    /// </summary>
    public interface IDayTradeQueryPlugin : IDayTradePlugin
    {
    }
}
