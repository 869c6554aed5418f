/*
 * Fetches the stock codes attached to the selected strategy, keeps a copy in
 * _defaultStrategyStockCodes and sets IsExistWhiteList to whether any came back; the refresh
 * method just reruns the load.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class AlgoEntrustViewModel : Bribebex.PTrade.Core.Plugin
    {
        #region
        public async Task LoadWhiteListAsync()
        {
            // With no strategy selected nothing is queried, and the stored list and flag are left
            // unchanged.
            if (SelectedStrategyInfo == null)
            {
                return;
            }
            else
            {
                var result = await Service.QueryStrategyStockCode(SelectedStrategyInfo.StrategyProviderId, SelectedStrategyInfo.StrategyId);
                if (result.HasError)
                {
                    MessageBox.Error(result.ErrorInfo, "提示");
                    // After a failed query the previous list is kept, but the flag reports no
                    // whitelist.
                    IsExistWhiteList = false;
                }
                else
                {
                    _defaultStrategyStockCodes = new List<QueryStrategyStockCodeResponse>(result.Result);
                    IsExistWhiteList = result.Result.Count > 0;
                }
            }
        }

        public async Task RefreshWhiteListAsync()
        {
            await LoadWhiteListAsync();
        }

        #endregion
    }
}
