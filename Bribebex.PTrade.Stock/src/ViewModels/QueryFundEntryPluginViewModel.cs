using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 资金流水: the fund-flow tab ("流水") that StockEntrustViewModel adds to its query group, the cash
    /// account's movements of funds as the counter lists them (as 033's QueryMarginCapitalFlowViewModel
    /// lists the credit account's).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryFundEntryPluginViewModel", typeof(IPlugin))]
    public class QueryFundEntryPluginViewModel : QueryPlugin
    {
        public ObservableCollection<CapitalFlowQryResponse> CapitalFlowInfos { get => GetValue(() => CapitalFlowInfos); set => SetValue(() => CapitalFlowInfos, value); }

        public override async void OnOpened()
        {
            SubscribeMessage<InitDataMessage>(async a => await OnHandleInit(), null, ThreadOption.BackgroundThread);
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            await QueryDatas();
        }

        protected override async Task HandleInit()
        {
            // The start-up load shows no error box.
            await QueryDatas(false);
        }

        private async Task QueryDatas(bool isPopError = true)
        {
            var result = await SecuUser.Api.QueryCapitalFlow(new CapitalFlowQryRequest(SecuUser));
            if (result.HasError)
            {
                if (isPopError)
                    MessageBox.Error(result.ErrorInfo, "查询失败");
                return;
            }
            Execute.OnUIThread(() => CapitalFlowInfos = new ObservableCollection<CapitalFlowQryResponse>(result.Result));
        }
    }
}
