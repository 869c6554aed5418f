/*
 * A query plugin lists intention deals through a shared service and lets the user agree to or
 * dispute each one. Refresh asks the service to reload the deals and shows an error box if the
 * reply fails. Both commands first reject deals whose CanConfirm is false, then ask the user to
 * confirm. They then send one request through ConfirmOfferAsync, with flag '1' to agree or '0' to
 * dispute, and reload the deals only when the reply succeeds.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own view model, but every instance gets the same
    /// IntentionSecuChannelService.Instance in its constructor.
    /// </summary>
    [Export("QueryIntentionDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryIntentionDealViewModel : QueryPlugin
    {
        public QueryIntentionDealViewModel()
        {
            this.Title = "意向成交确认";
            this.Service = IntentionSecuChannelService.Instance;
        }

        public IntentionSecuChannelService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// Only failures are reported here; a successful refresh shows no message.
        /// </summary>
        protected override async Task Refresh()
        {
            var reply = await this.Service.RefreshIntentionDealInfos();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "失败");
            }
        }

        private async Task RefuseAsync(IntentionDealQryResponse info)
        {
            // A deal that cannot be confirmed is stopped before any prompt or request is sent.
            if (!info.CanConfirm)
            {
                MessageBox.Error("该单已经回复确认。", "失败");
                return;
            }

            // The question starts on its own line after the order id and deal number.
            if (MessageBox.Confirm(string.Format(@"订单号：{0}，成交编号：{1}。{2}Do you want to continue?", info.OrderId, info.BusinessId, Environment.NewLine), "Confirmation") != MessageBoxResult.Yes) return;
            // '0' marks disagreement; AgreeAsync sends the same request with '1'.
            var reply = await ConfirmOfferAsync(info, '0');
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "失败");
            }
            else
            {
                MessageBox.Success("异议成功。", "成功");
                // Reloading after success lets the list pick up the deal's new state; a failed
                // reply skips the reload.
                await this.Service.RefreshIntentionDealInfos();
            }
        }

        private async Task AgreeAsync(IntentionDealQryResponse info)
        {
            if (!info.CanConfirm)
            {
                MessageBox.Error("该单已经回复确认。", "失败");
                return;
            }

            if (MessageBox.Confirm(string.Format(@"订单号：{0}，成交编号：{1}。{2}是否同意确认？", info.OrderId, info.BusinessId, Environment.NewLine), "Confirmation") != MessageBoxResult.Yes) return;
            var reply = await ConfirmOfferAsync(info, '1');
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "失败");
            }
            else
            {
                MessageBox.Success("确认成功。", "成功");
                await this.Service.RefreshIntentionDealInfos();
            }
        }

        /// <summary>
        /// Each read builds a new AsyncCommand, and the bound command parameter is the deal row
        /// passed to RefuseAsync.
        /// </summary>
        public ICommand RefruseCommand
        {
            get { return new AsyncCommand<IntentionDealQryResponse>(RefuseAsync); }
        }

        public ICommand AgreeCommand
        {
            get { return new AsyncCommand<IntentionDealQryResponse>(AgreeAsync); }
        }

        /// <summary>
        /// The request takes CreUser in its constructor and copies account, order id and business
        /// id from the deal; the reply is returned unchanged so each caller picks its own messages.
        /// </summary>
        private async Task<Reply<IntentionOfferConfirmResponse>> ConfirmOfferAsync(IntentionDealQryResponse info, char agreeFlag)
        {
            var reply = await Service.Api.IntentionOfferConfirmAsync(new IntentionOfferConfirmRequest(CreUser)
            {
                StockAccount = info.StockAccount,
                OrderId = info.OrderId,
                BusinessId = info.BusinessId,
                AgreeFlag = agreeFlag
            });
            return reply;
        }
    }
}
