using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    /// <summary>
    /// 上级追加保证金申报查询: the return swap screen's margin tab (ReturnSwapViewModel.InitialPanels, its order
    /// panel's branch), the prepaid balance of each of the swap user's contracts on its trade day as the counter
    /// answers it (SwapOptiPrePayQry, one request a contract).
    /// </summary>
    [NeedUser(UserType = UserType.Swap)]
    [Export("BackFundsFundsPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SwapOptiPrePayQryViewModel : QueryPlugin
    {
        public ObservableCollection<SwapOptiPrePayQryResponse> PrePayInfos
        {
            get { return GetValue(() => PrePayInfos); }
            set { SetValue(() => PrePayInfos, value); }
        }

        public override async void OnOpened()
        {
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var rows = new List<SwapOptiPrePayQryResponse>();
            foreach (var contract in SwapUser.TradeData.GetContractInfos(null))
            {
                var reply = await SwapUser.Api.SwapOptiPrePayQry(new SwapOptiPrePayQryRequest(SwapUser) { ContractId = contract.ContractId, ValueDate = SwapUser.InitDate });
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "查询失败");
                    return;
                }
                rows.AddRange(reply.Result);
            }
            PrePayInfos = new ObservableCollection<SwapOptiPrePayQryResponse>(rows);
        }
    }
}
