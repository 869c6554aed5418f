namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Query panel that shows capital.
    /// </summary>
    public interface IQueryCapitalPlugin : IQueryPlugin
    {
    }
}
