using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// 撤销合约申请: asks the counter to stop a swap contract for the amount given.
    /// </summary>
    public class StopContractApplyViewModel : OTCSwapPlugin
    {
        public string SwapcompactNo { get { return GetValue(() => SwapcompactNo); } set { SetValue(() => SwapcompactNo, value); } }
        public string ConfirmArchiveNo { get { return GetValue(() => ConfirmArchiveNo); } set { SetValue(() => ConfirmArchiveNo, value); } }
        public double ApplyAmount { get { return GetValue(() => ApplyAmount); } set { SetValue(() => ApplyAmount, value); } }
        public bool? DialogResult { get { return GetValue(() => DialogResult); } set { SetValue(() => DialogResult, value); } }

        public StopContractApplyViewModel(OTCSwapContractQryResponse contractInfo)
        {
            SwapcompactNo = contractInfo.SwapcompactNo;
            ConfirmArchiveNo = contractInfo.ConfirmArchiveNo;
            ApplyAmount = contractInfo.CompavailAmount;
        }

        public DelegateCommand CancelCommand { get { return new DelegateCommand(() => DialogResult = false); } }

        public DelegateCommand OKCommand { get { return new DelegateCommand(Apply); } }

        private async void Apply()
        {
            var reply = await OTCSwapContractStopApply(new OTCSwapContractStopApplyRequest(OTCSwapUser)
            { SwapcompactNo = SwapcompactNo, ConfirmArchiveNo = ConfirmArchiveNo, ApplyAmount = ApplyAmount });
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "撤销合约申请失败");
                return;
            }
            MessageBox.Success(string.Format("撤销合约申请成功，流水号：{0}", reply.Response.AllotNo), "撤销合约申请");
            await OTCSwapService.Instance.RefreshContractInfos();
            DialogResult = true;
        }

        private async Task<Reply<OTCSwapContractStopApplyResponse>> OTCSwapContractStopApply(OTCSwapContractStopApplyRequest request)
        {
            return await OTCSwapUser.Api.OTCSwapContractStopApply(request);
        }
    }
}
