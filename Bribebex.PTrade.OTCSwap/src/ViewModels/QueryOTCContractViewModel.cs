/*
 * Shows OTC swap contracts and lets the user open a cancel dialog or a detail dialog for a chosen
 * contract. Loading is delegated to the shared OTCSwapService instance, so this screen keeps no
 * contract list of its own.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    [Export("QueryOTCContractViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOTCContractViewModel : OTCSwapPlugin
    {
        public QueryOTCContractViewModel()
        {
            
        }

        public override async void OnOpened()
        {
            await this.Refresh();
        }


        /// <summary>
        /// Reloads the contract data held by the service singleton rather than by this view model.
        /// </summary>
        protected override async Task Refresh()
        {
            await OTCSwapService.Instance.RefreshContractInfos();
        }



        public DelegateCommand<OTCSwapContractQryResponse> StopContractCommand
        {
            get
            {
                // The command parameter is the contract row the user acted on; it is handed to the
                // dialog's view model, and the dialog is shown modally.
                return new DelegateCommand<OTCSwapContractQryResponse>(ps =>
                {
                    // 撤销合约申请
                    StopContractApplyViewModel v = new StopContractApplyViewModel(ps);
                    this.WindowManager.ShowDialog(v);
                });
            }
        }
      
        public DelegateCommand<OTCSwapContractQryResponse> ShowContractDetailInfoCommand
        {
            get
            {
                // Built anew on each property read, like StopContractCommand.
                return new DelegateCommand<OTCSwapContractQryResponse>(ps =>
                {
                    // 详细合约信息
                    QueryDetailContractViewModel v = new QueryDetailContractViewModel(ps);
                    this.WindowManager.ShowDialog(v);
                });
            }
        }
    }
}
