/*
 * Algo bar exported under its own contract name. It differs from its base only in the fixed group
 * id it returns.
 */
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoBarNorthEastViewModel", typeof(IScreen))]
    public class AlgoBarNorthEastViewModel : AlgoBarViewModel
    {
        protected override int groupId
        {
            get { return 175; }
        }
    }
}
