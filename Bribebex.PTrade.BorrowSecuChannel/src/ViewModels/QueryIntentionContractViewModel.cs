/*
 * Lists intention contracts and drives their confirmation and extension. Refresh and every action
 * go through the shared IntentionSecuChannelService. ConfirmCommand calls the trade API through
 * Service.Api and reloads contracts only when the confirm succeeds. The two extend commands differ
 * only in the business type char they hand to SubmitExtend. SubmitExtend fills an extension form
 * from the row, opens it as a modal dialog and reloads lists only when the dialog returns true.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryIntentionContractViewModel", typeof(IPlugin))]
	public class QueryIntentionContractViewModel : Bribebex.PTrade.Core.QueryPlugin
	{
		public QueryIntentionContractViewModel()
		{
			Title = Language.Menu_PSecurities_IntentionContract;
			Service = IntentionSecuChannelService.Instance;
		}

        public IntentionSecuChannelService Service { get { return GetValue(() => Service); } set { SetValue(() => Service, value); } }	

		protected override async Task Refresh()
		{
			var response = await Service.RefreshIntentionContractInfos();
			if (response.HasError)
			{
				MessageBox.Error(response.ErrorInfo, Language.Failure);
			}
		}

        public System.Windows.Input.ICommand ConfirmCommand
        {
            get
            {
                return new AsyncCommand<IntentionContractQryResponse>(async (info) =>
                {
                    // On an error reply the handler returns before the success message, so the
                    // list is not reloaded after a failed confirm.
                    var response = await ConfirmContract(info);
                    if (response.HasError)
                    {
                        MessageBox.Error(response.ErrorInfo, Language.Failure);
                        return;
                    }
                    else MessageBox.Success(Language.ConfirmSuccess, Language.Hint);

                    await Service.RefreshIntentionContractInfos();
                });
            }
        }

        public System.Windows.Input.ICommand Extend0Command
        {
            get
            {
                // '0' is copied into BusinessType unchanged; Extend1Command is identical except
                // that it passes '1'.
                return new DelegateCommand<IntentionContractQryResponse>((i) => SubmitExtend(i, '0'));
            }
        }

        public System.Windows.Input.ICommand Extend1Command
        {
            get
            {
                return new DelegateCommand<IntentionContractQryResponse>((i) => SubmitExtend(i, '1'));
            }
        }

        /// <summary>
        /// Being async void, it runs synchronously up to and through the modal dialog, and the
        /// command that calls it cannot await the later reloads.
        /// </summary>
        private async void SubmitExtend(IntentionContractQryResponse info, char businessType)
        {
            // In IPTS mode the rate comes from RefoccupedRate and the amount from
            // AvailableExtensionAmount; otherwise the contract's own rate and amount are used. For
            // example, a contract of amount 100 with 60 extendable submits 60 under IPTS and 100
            // outside it.
            var infoToSubmit = new IntentionExtendEntrustInfo() //表单输入
            {
                StockCode = info.StockCode,           //新建意向申报填证券代码
                ExchangeType = info.ExchangeType,
                ContractNoS = info.ContractNoS,           //原合约
                StockAccount = info.StockAccount,          //合约查询返回
                EntrustTerm = info.ContractTerm,        //新建意向申报-期限 （新逻辑）；合约查询的期限
                EntrustRate = Service.IsIPTS ? info.RefoccupedRate : info.ContractRate,         //新建意向申报－利率 （新逻辑）；合约利率
                EntrustAmount = Service.IsIPTS ? info.AvailableExtensionAmount : info.ContractAmount,       //合约查询返回．可展期金额字段 （IPTS）；合约金额
                OrderSide = info.OrderSide,
                BusinessType = businessType,    //0-展期购回，1-展期再融资,必填
                CompactEndDate = info.ValidDate  //展期查询返回                 
            };

            var dic = IoC.Get<IPlugin>(Language.Menu_PSecurities_Intention_P);
            dic.UpdateParam(infoToSubmit);
            var windowResult = this.WindowManager.ShowDialog(dic);
            // Any result other than true, such as a cancel, skips both reloads.
            if (windowResult == true)
            {
                await Service.RefreshIntentionContractInfos();

                // The entrust list is reloaded as well, but only in IPTS mode.
                if (Service.IsIPTS)
                {
                    await Service.RefreshIntentionEntrustInfos();
                }
            }
        }

        private async Task<Reply<IntentionContractConfirmResponse>> ConfirmContract(IntentionContractQryResponse info)
        {
            // The request carries both contract numbers from the row, plus the CreUser passed to
            // the constructor.
            var request = new IntentionContractConfirmRequest(CreUser)
            {
                ContractNoS = info.ContractNoS,
                ContractNo = info.ContractNo
            };

            // The API reply is returned unchanged; ConfirmCommand decides how to show it.
            return await Service.Api.IntentionContractConfirmAsync(request);
        }
	}
}
