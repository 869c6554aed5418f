/*
 * Rebuilds the displayed basket component list from centerBasketInfos. It keeps the components of
 * the current trade scene, narrows them by whichever exclusion filters are enabled, and replaces
 * BasketComponentInfos with a new collection. In the total asset ratio scene it then calls
 * RefreshTotalAssetRation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class SmartAlgoEntrustViewModel
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshCenterInfos()
        {
            var temp = new List<SmartAlgoBasketComponentInfo>();
            if (TradeScene == TradeScene.OrdinaryAlgo)
            {
                // Ordinary algo trading also limits the list to the selected basket, while other
                // scenes take every component of the scene.
                temp = centerBasketInfos.Where(p => p.TradeSceneMode == TradeScene && p.BasketID == BasketInfo.BasketKey).ToList();
            }
            else
            {
                temp = centerBasketInfos.Where(p => p.TradeSceneMode == TradeScene).ToList();
            }
            if (IsExceptZeroPosition)
            {
                // Holdings under 100 shares, below one lot, count as zero positions.
                temp = temp.FindAll(r => r.CurrentAmount >= 100);
            }
            if (IsExceptZeroEntrust)
            {
                temp = temp.FindAll(r => r.EntrustAmount >= 100);
            }
            if (IsExceptStopt)
            {
                // Components whose status text marks trading as suspended are dropped.
                temp = temp.FindAll(r => r.Status != "停牌");
            }
            BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>(temp);
            if (TradeScene == TradeScene.TotalAssetRatio)
            {
                RefreshTotalAssetRation();
            }
        }
    }
}
