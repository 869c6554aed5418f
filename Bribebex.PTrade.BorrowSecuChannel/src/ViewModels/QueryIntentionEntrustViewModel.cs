/*
 * Backs a query screen listing intention securities-lending entrust orders, loaded through the
 * shared IntentionSecuChannelService instance. Refresh reloads the list and shows any service
 * error in a message box. Both row commands receive the selected IntentionEntrustQryResponse and
 * check a flag on it first: withdraw needs CanCancel, cancels through the service, then reloads;
 * re-entrust needs CanReentrust, opens the IntentionEntrustViewModel plugin prefilled from the
 * row, then reloads.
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
    /// <summary>
    /// NonShared makes the MEF container build a new instance for every resolution of this export
    /// rather than reusing one.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryIntentionEntrustViewModel", typeof(IPlugin))]
    public class QueryIntentionEntrustViewModel : QueryPlugin
    {
        #region Constructor
        public QueryIntentionEntrustViewModel()
        {
            Title = "意向券源委托查询";
            // Both view models in this folder assign the same Instance, so they share one service
            // object.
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
            // Only the error path is handled here; on success nothing is read from the reply.
            var reply = await Service.RefreshIntentionEntrustInfos();
            if (reply.HasError)
                MessageBox.Error(reply.ErrorInfo);
        }

        #endregion
        #region Commands
        public ICommand WithdrawCommand
        {
            get
            {
                return new AsyncCommand<IntentionEntrustQryResponse>(
                    async info =>
                    {
                        // The row flag is checked before any service call, so a non-cancellable
                        // order never reaches Withdraw.
                        if(!info.CanCancel)
                        {
                            MessageBox.Error("该委托单不可撤销");
                            return;
                        }
                        // The order is identified by stock account together with order id.
                        var reply = await Service.Withdraw(info.StockAccount, info.OrderId);
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo);
                            return;
                        }                    
                        // The success message shows the order id returned in the reply, not the
                        // one from the row.
                        MessageBox.Success(string.Format("意向撤消成功,委托编号[{0}]", reply.Response.OrderId), "撤销成功");

                        // Reloads after a successful withdraw; the reply of this refresh is not
                        // checked.
                        await Service.RefreshIntentionEntrustInfos();
                    });
            }
        }

        public ICommand ReentrustCommand
        {
            get
            {
                return new DelegateCommand<IntentionEntrustQryResponse>(
                    async info =>
                    {
                        if (!info.CanReentrust)
                        {
                            MessageBox.Error("该委托单不可重新委托");
                            return;
                        }
                        // Only code, rate and term are copied here; exchange type and amount are
                        // left for the dialog.
                        var param = new IntentionEntrustInfo()
                        {
                            StockCode = info.StockCode,
                            EntrustRate = info.EntrustRate,
                            EntrustTerm = info.EntrustTerm
                        };
                        // The dialog plugin is resolved by its export name and given the prefilled
                        // values before it is shown.
                        var plugin = IoC.Get<IPlugin>("IntentionEntrustViewModel");
                        plugin.UpdateParam(param);
                        WindowManager.ShowDialog(plugin); 

                        // Runs once ShowDialog returns, and its reply is not checked.
                        await Service.RefreshIntentionEntrustInfos();
                    });
            }
        }
        #endregion
    }
}
