/*
 * Lists the user's margin quota adjustment records and lets each one be withdrawn. OnOpened loads
 * the list once, then subscribes to update messages for the same fund account. Each update message
 * calls Refresh, which reloads the list and then re-queries credit asset info. WithdrawCommand
 * optionally asks for confirmation, then sends a withdraw request by serial number, and on success
 * waits a second before calling Refresh.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Windows.Input;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("MarginQuoteAdjustQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginQuoteAdjustQryViewModel : QueryPlugin
    {
        public ObservableCollectionRange<MarginQuoteAdjustQryResponse> AdjustInfos
        {
            get { return GetValue(() => AdjustInfos); }
            set { SetValue(() => AdjustInfos, value); }
        }
        public MarginQuoteAdjustQryViewModel()
        {
            AdjustInfos = new ObservableCollectionRange<MarginQuoteAdjustQryResponse>();
        }
        /// <summary>
        /// A new AsyncCommand is built on every get, and a null parameter makes it do nothing.
        /// </summary>
        public ICommand WithdrawCommand
        {
            get
            {
                return new AsyncCommand<MarginQuoteAdjustQryResponse>(async info =>
                {
                    if (info != null)
                    {
                        // The confirmation dialog only appears when the cancel-confirm setting is
                        // on, and any answer but Yes returns before a request is sent.
                        if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM))
                        {
                            var p = MessageBox.Confirm(string.Format("确认要撤销该额度调整记录吗？\r\n合同号：{0}", info.SerialNo), "额度调整");
                            if (p != MessageBoxResult.Yes) return;
                        }
                        var request = new MarginQuoteAdjustWithdrawRequest(CreUser) { SerialNo = info.SerialNo };
                        var reply = await CreUser.Api.MarginQuoteAdjustWithdraw(request);
                        // HasError means the call itself failed and its ErrorInfo is shown;
                        // otherwise ErrorNo 0 is success and any other value is reported from the
                        // response.
                        if (reply.HasError)
                        {
                            MessageBox.Info(reply.ErrorInfo, "撤销错误");
                        }
                        else if (reply.Response.ErrorNo == 0)
                        {
                            if (SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS))
                            {
                                MessageBox.Success("委托成功！", "提示");
                            }
                            // Refresh runs only after this one-second pause, and the success
                            // message depends on a separate setting.
                            await Task.Delay(1000);
                            await this.Refresh();
                        }
                        else
                        {
                            MessageBox.Error(string.Format("CTP传回错误信息：{0}", reply.Response.ErrorInfo), "提示");
                        }
                    }
                });
            }
        }
        public override async void OnOpened()
        {
            await this.OnRefresh();
            // The first load uses OnRefresh alone, so the credit asset query runs only on later
            // refreshes.
            this.SubscribeChangeRefresh();
        }
        protected override async Task Refresh()
        {
            await this.OnRefresh();
            await this.CreUser.TradeData.QueryCreditAssetInfo();
        }
        private async Task OnRefresh()
        {
            var request = new MarginQuoteAdjustQryRequest(CreUser);
            var reply = await CreUser.Api.QueryMarginQuoteAdjust(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "提示");
            }
            else
            {
                // The collection is replaced, not filled in place, and on error the previous list
                // stays.
                AdjustInfos = new ObservableCollectionRange<MarginQuoteAdjustQryResponse>(reply.Result);
            }
        }
        private void SubscribeChangeRefresh()
        {
            this.SubscribeMessage<MarginQuoteAdjustUpdateMessage>(async m =>
            {
                await Refresh();
            }, t =>
            {
                // Messages for other fund accounts are filtered out, and the handler runs on the
                // UI thread.
                return t.FundAccount == CreUser.FundAccount;
            }, ThreadOption.UIThread);
        }
    }
}
