/*
 * Loads the current OTC swap user's asset records through the trade API and exposes them as a
 * bindable collection. Opening the screen runs a refresh, which either shows the reply's error in
 * a dialog or replaces the collection with the returned rows.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so every opened screen keeps its own asset
    /// list.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCAssetViewModel", typeof(IScreen))]
    public class QueryOTCAssetViewModel : QueryPlugin
    {
        /// <summary>
        /// 场外资产
        /// </summary>
        public ObservableCollection<OTCSwapAssetQryResponse> AssetInfos
        {
            get { return GetValue(() => AssetInfos); }
            set { SetValue(() => AssetInfos, value); }
        }

        public QueryOTCAssetViewModel()
        {
            // Starts non-null so bindings see an empty list before the first reply.
            AssetInfos = new ObservableCollection<OTCSwapAssetQryResponse>();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected override async Task Refresh()
        {
            var reply = await OTCSwapAssetQry();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, FrameworkLang.IconDialogTitle_Error);
            }
            else
            {
                // Swaps in a new collection rather than editing the old one; on error the previous
                // rows stay.
                AssetInfos = new ObservableCollection<OTCSwapAssetQryResponse>(reply.Result);
            }
        }

        /// <summary>
        /// 查询场外资产
        /// </summary>
        private async Task<Reply<OTCSwapAssetQryResponse>> OTCSwapAssetQry()
        {
            var request = new OTCSwapAssetQryRequest(OTCSwapUser);
            return await OTCSwapUser.Api.OTCSwapAssetQry(request);
        }

        /// <summary>
        /// The caller does not wait for the query to finish.
        /// </summary>
        public override async void OnOpened()
        {
            await Refresh();
        }
    }
}
