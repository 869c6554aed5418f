namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Query panel that lists deals.
    /// </summary>
    public interface IQueryDealPlugin : IQueryPlugin
    {
    }
}
