/*
 * Backs a query screen listing intention lending-code sources from the shared
 * IntentionSecuChannelService instance. Refresh reloads that list and reports any service error in
 * a message box. EntrustCommand takes a selected row, builds an IntentionEntrustInfo from it,
 * opens the IntentionEntrustViewModel plugin with those values, and reloads the service's entrust
 * data afterwards.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    [Export("QueryIntentionLendCodeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryIntentionLendCodeViewModel : QueryPlugin
    {
        #region Constructor
        public QueryIntentionLendCodeViewModel()
        {
            Title = "意向券源查询";
            // Uses the same service Instance as the entrust query view model.
            Service = IntentionSecuChannelService.Instance;
        }
        #endregion

        #region Properties

        public IntentionSecuChannelService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        #endregion
        #region Overrids

        protected override async Task Refresh()
        {
            // Calls the lend-code refresh, unlike the entrust query screen; only a failed reply is
            // acted on.
            var reply = await Service.RefreshIntentionLendCodeInfos();
            if (reply.HasError)
                MessageBox.Error(reply.ErrorInfo);
        }

        #endregion

        #region Commands
        public ICommand EntrustCommand
        {
            get
            {
                return new DelegateCommand<IntentionLendCodeQryResponse>(
                    async info =>
                    {
                        // EntrustAmount comes from UnMatchAmount, so the dialog starts with the
                        // row's unmatched quantity; exchange type is carried over too.
                        var param = new IntentionEntrustInfo()
                        {
                            StockCode = info.StockCode,
                            ExchangeType = info.ExchangeType,
                            EntrustRate = info.EntrustRate,
                            EntrustTerm = info.EntrustTerm,
                            EntrustAmount = info.UnMatchAmount
                        };
                        // The plugin is resolved by export name and receives the values through
                        // UpdateParam before the dialog opens.
                        var plugin = IoC.Get<IPlugin>("IntentionEntrustViewModel");
                        plugin.UpdateParam(param);
                        WindowManager.ShowDialog(plugin);

                        // Runs after ShowDialog returns and reloads entrust-order data, not lend
                        // codes; the reply is not checked.
                        await Service.RefreshIntentionEntrustInfos();
                    });
            }
        }
        #endregion
    }
}
