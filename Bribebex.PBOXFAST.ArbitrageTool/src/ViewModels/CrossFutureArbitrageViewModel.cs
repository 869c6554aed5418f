/*
 * Exports CrossFutureArbitrageViewModel to MEF as a non-shared IPlugin tagged with UserType.Futu;
 * ArbitrageTool supplies all of its behaviour.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("CrossFutureArbitrageViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType=UserType.Futu)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CrossFutureArbitrageViewModel : ArbitrageTool
    {
        public CrossFutureArbitrageViewModel()
            : base()
        {
        }
    }
}
