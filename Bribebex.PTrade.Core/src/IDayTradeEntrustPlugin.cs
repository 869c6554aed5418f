namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Day trade panel that enters orders.
    /// </summary>
    public interface IDayTradeEntrustPlugin : IDayTradePlugin
    {
    }
}
