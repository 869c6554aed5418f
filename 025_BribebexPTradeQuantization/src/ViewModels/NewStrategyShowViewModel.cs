using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported under a name with a non-shared policy, so every lookup by that name yields a fresh
    /// instance with no own members beyond the base.
    /// </summary>
    [Export("NewStrategyShowViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewStrategyShowViewModel : QueryPlugin
    {
        public NewStrategyShowViewModel()
            : base()
        {
        }
    }
}
