using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported under a name with a non-shared policy, so every lookup by that name yields a fresh
    /// instance with no own members beyond the base. It is the new strategy mall's query panel
    /// ("queryPanel"): each of the mall's tabs asks for one and gives it its title and flag.
    /// </summary>
    [Export("NewStrategyShowViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("queryPanel", typeof(IPlugin))]
    public class NewStrategyShowViewModel : QueryPlugin
    {
        public NewStrategyShowViewModel()
            : base()
        {
        }
    }
}
