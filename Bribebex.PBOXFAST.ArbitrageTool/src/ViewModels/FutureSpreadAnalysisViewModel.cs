/*
 * Registers FutureSpreadAnalysisViewModel with MEF as a non-shared IPlugin under its own name;
 * every behaviour comes from ArbitrageTool.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("FutureSpreadAnalysisViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FutureSpreadAnalysisViewModel : ArbitrageTool
    {
        public  FutureSpreadAnalysisViewModel()
        {
        }
    }
}
