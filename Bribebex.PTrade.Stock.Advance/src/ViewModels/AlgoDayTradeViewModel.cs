/*
 * Provides a non-shared screen exported as "AlgoDayTradeViewModel" that keeps all of
 * AlgoBarViewModel's behaviour. Its only change is to report group id 201 through the groupId
 * override.
 */
using System.ComponentModel.Composition;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using DevExpress.Xpf.Charts;
using Bribebex.PTrade.Stock.Advance.Controls;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using System.Windows;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("AlgoDayTradeViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoDayTradeViewModel : AlgoBarViewModel
    {
        protected override int groupId
        {
            get
            {
                return 201;
            }
        } 
    }
    
}
