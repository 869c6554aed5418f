/*
 * Exports OptionArbitrageViewModel to MEF as a non-shared IPlugin tagged with UserType.Option; all
 * behaviour is inherited from ArbitrageTool.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("OptionArbitrageViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType=UserType.Option)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OptionArbitrageViewModel : ArbitrageTool
    {
        public OptionArbitrageViewModel()
            : base()
        {
        }
    }
}
