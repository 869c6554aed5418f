namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Query panel that lists positions.
    /// </summary>
    public interface IQueryPositionPlugin : IQueryPlugin
    {
    }
}
