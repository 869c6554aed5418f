using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Quote panel of a trade screen.
    /// </summary>
    public interface IQuotationPanel : IPlugin
    {
    }
}
