/*
 * Exports GridTradeViewModel as a MEF IPlugin, with one new instance per import, adding nothing to
 * ArbitrageTool.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("GridTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GridTradeViewModel : ArbitrageTool
    {
        public  GridTradeViewModel()
        {
        }
    }
}
