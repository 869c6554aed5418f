/*
 * Sets up the view's data, then cancels and refreshes open orders. InitData registers the
 * securities user, and the credit user when one exists, with the data service before loading
 * parameters, monitor info, subscriptions and monitor data. A single cancel checks that the order
 * can be cancelled, optionally asks for confirmation, withdraws it and reports the reply. A batch
 * cancel gathers the cancellable securities and margin orders, sends each group through its own
 * user's BatchWithdraw, and merges both outcomes into one message. Refresh clears IsIdle while
 * securities orders reload.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ChaseLimitUpTwoViewModel : ToolPlugin
    {
        protected override async Task InitData()
        {
            await DataService.RegisterUser(SecuUser);
            // The credit user is optional, so it is registered only when present.
            if (CreUser != null)
            {
                await DataService.RegisterUser(CreUser);
            }
            InitParameter();
            LoadMonitorInfo();
            InitializeSubscription();
            FocusedElement = FocusedElement.Tool;
            await LoadMonitorDataAsync();
        }
        private async Task CancelEntrustAsync(IEntrustQryResponse entrustInfo)
        {
            LogHelper.LogInfo("开始单个合同撤单", "v_0.0.1");
            // A null or non-cancellable order returns quietly, with no message shown.
            if (entrustInfo == null || !entrustInfo.CanCancel)
            {
                return;
            }
            // The "CancelTip" setting controls whether a confirmation appears; any answer other
            // than Yes stops the cancel.
            if (SettingService.Read<bool>("CancelTip"))
            {
                if (MessageBox.Confirm(string.Format("确认撤销合同 {0} ?", GetEntrustNoView(entrustInfo.EntrustNo))) != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            var tradeApiReply = await Withdraw(entrustInfo);
            // Errors are always shown, while a success message appears only when the "SuccessTip"
            // setting is on.
            if (tradeApiReply.HasError)
            {
                MessageBox.Error(tradeApiReply.ErrorInfo, "单个合同撤单");
            }
            else if (SettingService.Read<bool>("SuccessTip"))
            {
                MessageBox.Success("单个合同撤单成功", "单个合同撤单");
            }
        }
        private async Task BatchCancelAsync()
        {
            LogHelper.LogInfo("开始批量撤单", "v_0.0.1");
            if (SettingService.Read<bool>("CancelTip"))
            {
                // res is true when the user declined.
                bool res = MessageBox.Confirm("确认批量撤单？") != MessageBoxResult.Yes;
                if (res)
                {
                    return;
                }
            }
            var values = DataService.GetSecuEntrustInfos(i => i.CanCancel);
            var values2 = DataService.GetMarginEntrustInfos(i => i.CanCancel);
            // If neither list has a cancellable order, the user is told and no withdraw request is
            // sent.
            if (values.Count == 0 && values2.Count == 0)
            {
                MessageBox.Info("无股票证券可撤单", "委托信息");
                return;
            }
            var successTip = SettingService.Read<bool>("SuccessTip");
            // Collects the results from both account groups; it stays empty when every reply
            // succeeds and SuccessTip is off, and then no dialog is shown.
            var message = string.Empty;
            if (values.Count > 0)
            {
                var withdrawRequests = (from c in values
                                        select CreateWithdrawRequest(c)).ToList();
                var tradeApiReply = await SecuUser.BatchWithdraw(withdrawRequests);
                if (tradeApiReply.HasError)
                {
                    message = string.Format("批量撤单出现异常：{0}", tradeApiReply.ErrorInfo);
                }
                else if (successTip)
                {
                    message = string.Format("批量撤单成功！共{0}笔合同", tradeApiReply.Response.SuccessNum);
                }
            }
            if (values2.Count > 0)
            {
                // The newline is added only after securities text, so a securities error followed
                // by a credit success gives two lines.
                if (!string.IsNullOrEmpty(message))
                {
                    message += Environment.NewLine;
                }
                var marginWithdrawRequests = (from c in values2
                                              select CreateCreWithdrawRequest(c)).ToList();
                var tradeApiReply2 = await CreUser.BatchWithdraw(marginWithdrawRequests);
                if (tradeApiReply2.HasError)
                {
                    message += "信用账户批量撤单：" + string.Format("批量撤单出现异常：{0}", tradeApiReply2.ErrorInfo);
                }
                else if (successTip)
                {
                    message += "信用账户批量撤单：" + string.Format("批量撤单成功！共{0}笔合同", tradeApiReply2.Response.SuccessNum);
                }
            }
            if (!string.IsNullOrEmpty(message))
            {
                MessageBox.Info(message, "委托信息");
            }
        }
        private async Task RefreshEntrustAsync()
        {
            LogHelper.LogInfo("刷新委托信息", "v_0.0.1");
            // IsIdle is false while securities orders reload; margin orders are not refreshed
            // here.
            IsIdle = false;
            await DataService.RefreshSecuEntrustInfos();
            IsIdle = true;
        }
    }
}
