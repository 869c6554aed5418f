/*
 * Asks the trade service for the swap user's contract info when the panel opens or is refreshed,
 * then shows every contract from the trade data. Refresh awaits the query, shows an error box if
 * it fails, and otherwise rebuilds ContractInfos from the loaded data.
 */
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
    /// NonShared gives each MEF import its own instance, under either export name.
    /// </summary>
    [Export("QuerySwapContractViewModel", typeof(IPlugin))]
    // The return swap screen's all-contracts tab (ReturnSwapViewModel.InitialPanels): every contract, as this lists them.
    [Export("AllSwapQueryPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuerySwapContractViewModel : QueryPlugin
    {
        #region 属性

        public ObservableCollection<SwapContractQryResponse> ContractInfos
        {
            get
            {
                return GetValue(() => ContractInfos);
            }
            set
            {
                SetValue(() => ContractInfos, value);
            }
        }
        #endregion

        public QuerySwapContractViewModel()
        {
            this.ContractInfos = new ObservableCollection<SwapContractQryResponse>();
        }

        #region Methods
        public override async void OnOpened()
        {
            await OnRefresh();
        }
        protected override async Task Refresh()
        {
            // With no SwapUser, nothing is queried and the list keeps its current contents.
            if (this.SwapUser != null)
            {
                Reply reply = await SwapUser.TradeData.QueryContractInfo();
                // On failure LoadData is skipped, so the previously shown contracts stay.
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "查询合约失败");
                }
                else
                {
                    LoadData();
                }
            }
        }
        private void LoadData()
        {
            //无参数获取所有合约
            var contractInfos = SwapUser.TradeData.GetContractInfos(null);
            // A new collection is built on each load, so the empty one from the constructor only
            // serves until the first successful query.
            this.ContractInfos = new ObservableCollection<SwapContractQryResponse>(contractInfos);
        }
        #endregion
    }
}
