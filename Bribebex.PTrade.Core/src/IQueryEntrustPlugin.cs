namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Query panel that lists entrusts (orders).
    /// </summary>
    public interface IQueryEntrustPlugin : IQueryPlugin
    {
    }
}
