/*
 * Exposes an ArbitrageTool subclass to MEF as an IPlugin named "CorrelationAnalysisViewModel",
 * with a fresh instance per import; it adds nothing to the base.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CorrelationAnalysisViewModel", typeof(IPlugin))]
    public class CorrelationAnalysisViewModel : ArbitrageTool
    {
        public  CorrelationAnalysisViewModel()
        {
        }
    }
}
