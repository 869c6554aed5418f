/*
 * Exports a non-shared IPlugin named FutureSpotArbitrageViewModel, tagged with UserType.Futu. Its
 * constructor adds nothing, so login, account registration and entrust forwarding all come from
 * ArbitrageTool.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PTrade.Core;
using SELLAFEN;
using SELLAFEN.DataCenter;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("FutureSpotArbitrageViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType=UserType.Futu)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FutureSpotArbitrageViewModel : ArbitrageTool
    {
        public FutureSpotArbitrageViewModel()
            : base()
        {
        }
    }
}
