/*
 * Exports AlphaTradeViewModel to MEF as a non-shared IPlugin tagged with UserType.Futu; all its
 * behaviour comes from the ArbitrageTool base.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("AlphaTradeViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType=UserType.Futu)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlphaTradeViewModel : ArbitrageTool
    {
        public AlphaTradeViewModel()
            : base()
        {
        }
    }
}
