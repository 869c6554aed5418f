/*
 * A view-backed plugin that carries a settable IPage.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public interface IQuantizationPlugin : IPlugin, IViewAware {
        IPage Page { get; set; }
    }
}
