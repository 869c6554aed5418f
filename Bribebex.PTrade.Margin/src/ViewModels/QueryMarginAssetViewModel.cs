/*
 * Loads the current user's credit asset records into a bindable list for a margin query view. On
 * opening, it listens for init-data messages and runs a first refresh. Both the init path and the
 * refresh path fetch the same query and swap in a new collection. Only the refresh path reports a
 * failed query to the user.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using ThreadOption = Bribebex.WPF.Core.ThreadOption;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own view model, so each opened view holds its own list.
    /// </summary>
    [Export("QueryMarginAssetViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginAssetViewModel : QueryPlugin
    {
        public ObservableCollection<CreditAssetQryResponse> AssetInfos
        {
            get { return GetValue(() => AssetInfos); }
            set { SetValue(() => AssetInfos, value); }
        }

        public QueryMarginAssetViewModel()
        {
            AssetInfos = new ObservableCollection<CreditAssetQryResponse>();
        }

        public override async void OnOpened()
        {
            // The subscription is made before the first refresh, so each later init message reruns
            // the load.
            SubscribeMessage<InitDataMessage>(DemonstrationOnMessage, null, ThreadOption.BackgroundThread);
            await OnRefresh();
        }

        protected override async Task HandleInit()
        {
            var res = await CompanyService.Instance.GetCompany(CreUser)
                .GetCreditAssetInfos("");
            if (res.HasError)
            {
                // On error the list is emptied without a message box, unlike Refresh.
                AssetInfos = new ObservableCollection<CreditAssetQryResponse>();
                return;
            }
            AssetInfos = new ObservableCollection<CreditAssetQryResponse>(res.Result);
        }

        protected override async Task Refresh()
        {
            var res = await CompanyService.Instance.GetCompany(CreUser)
                .GetCreditAssetInfos("");
            if (res.HasError)
            {
                AssetInfos = new ObservableCollection<CreditAssetQryResponse>();
                MessageBox.Error(res.ErrorInfo, "");
                return;
            }
            // A new collection is assigned rather than items added, so binding sees one property
            // change.
            AssetInfos = new ObservableCollection<CreditAssetQryResponse>(res.Result);
        }

        /// <summary>
        /// Invoked on a background thread, per the subscription option.
        /// </summary>
        private async void DemonstrationOnMessage(InitDataMessage msg)
        {
            await OnHandleInit();
        }
    }
}
