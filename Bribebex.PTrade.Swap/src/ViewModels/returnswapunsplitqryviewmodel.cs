/*
 * Loads the user's unsplit swap records with one API call and exposes them as UnSplitInfos for the
 * bound view.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.Core;


namespace Bribebex.PTrade.Swap.ViewModels
{
    [Export("ReturnSwapUnSplitQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReturnSwapUnSplitQryViewModel : QueryPlugin
    {

        public ObservableCollection<SwapUnSplitQryResponse> UnSplitInfos
        {
            get { return GetValue(() => UnSplitInfos); }
            set { SetValue(() => UnSplitInfos, value); }
        }

        public ReturnSwapUnSplitQryViewModel()
        {
            UnSplitInfos = new ObservableCollection<SwapUnSplitQryResponse>();
        }

        public override async void OnOpened()
        {
            await base.OnRefresh();
        }

        protected override async Task Refresh()
        {
            // With no SwapUser the refresh does nothing and the current list stays.
            if (SwapUser != null)
            {
                Reply<SwapUnSplitQryResponse> ret = await SwapUser.Api.QuerySwapUnSplit(new SwapUnSplitQryRequest(SwapUser));

                // On error a message box shows the reply's ErrorInfo, and the earlier list is kept
                // rather than cleared.
                if (ret.HasError)
                {
                    MessageBox.Error(string.Format("持仓查询失败，失败原因：{0}", ret.ErrorInfo), "错误");
                    return;
                }

                // Replaced whole, so the view switches to the new set in one property change.
                UnSplitInfos = new ObservableCollection<SwapUnSplitQryResponse>(ret.Result);
            }
        }


    }
}
