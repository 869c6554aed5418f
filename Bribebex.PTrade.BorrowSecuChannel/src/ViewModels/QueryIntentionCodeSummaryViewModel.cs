/*
 * Lists intention code summary rows for the securities-borrowing channel and lets the user start a
 * new intention entrust from a chosen row. Refresh asks the shared IntentionSecuChannelService to
 * reload the summary and only checks the reply for an error, so the rows themselves are held by
 * the service. EntrustCommand copies code, rate and term from the row into the submit dialog, then
 * reloads the entrust list.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    [Export("QueryIntentionCodeSummaryViewModel", typeof(IPlugin))]
    // Outside IPTS mode the borrowing channel asks for the same summary under this name (BorrowSecuChannelViewModel.InitQryPlugins).
    [Export("BorrowSecuChannelSummaryExView", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class QueryIntentionCodeSummaryViewModel : Bribebex.PTrade.Core.QueryPlugin
	{
        public QueryIntentionCodeSummaryViewModel()
		{
			Title = Language.Menu_PSecurities_IntentionCodeSummary;

			Service = IntentionSecuChannelService.Instance;
		}

        public IntentionSecuChannelService Service { get { return GetValue(() => Service); } set { SetValue(() => Service, value); } }

		protected override async Task Refresh()
		{
			var response = await Service.RefreshIntentionCodeSummaryInfos();
			if (response.HasError)
			{
				MessageBox.Error(response.ErrorInfo, Language.Failure);
			}
		}

        public System.Windows.Input.ICommand EntrustCommand
        {
            get
            {
                // A new command is built on each get. The modal dialog blocks inside the handler,
                // so the entrust refresh starts only after the dialog closes.
                return new DelegateCommand<Bribebex.TradeApi.IntentionTargetSummaryQryResponse>(async (info) =>
                {
                    // Rows whose TradeType is anything but '1' are refused with an error and open
                    // no dialog.
                    if (info.TradeType != '1')
                    {
                        MessageBox.Error(Language.IntentionSecuChannelService_IsNotTargetSummaryQry, Language.Failure);
                        return;
                    }
                    var infoToSubmit = new IntentionEntrustInfo() //表单输入
                    {
                        StockCode = info.StockCode,           //新建意向申报填证券代码
                        EntrustRate = info.EntrustRate,         //新建意向申报－利率
                        EntrustTerm = info.EntrustTerm,        //新建意向申报-期限
                    };
                    // The dialog is resolved by the export name held in this resource string, so
                    // the string must match the submit view model's export name.
                    var dic = IoC.Get<IPlugin>(Language.IntentionSubmitEntrustViewModel);
                    dic.UpdateParam(infoToSubmit);
                    this.WindowManager.ShowDialog(dic);

                    // The entrust list is reloaded however the dialog was closed, including a
                    // cancel.
                    await Service.RefreshIntentionEntrustInfos();
                });
            }
        }

	}
}
