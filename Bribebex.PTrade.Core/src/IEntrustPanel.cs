using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Entrust (order input) panel of a trade screen.
    /// </summary>
    public interface IEntrustPanel : IPlugin
    {
    }
}
