// Left out: pieces of another version of ChaseLimitUpTwoViewModel (named in the README's Left out list).
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    public partial class ChaseLimitUpTwoViewModel
    {
        // From ChaseLimitUpTwoViewModel.Monitoring.cs: another version's withdraw (an `api.Withdraw()` service,
        // `Reply.Error`, a bank-message sync context); this version's withdraw is Withdraw(IEntrustQryResponse)
        // in ChaseLimitUpTwoViewModel.EntrustWithdraw.cs, and nothing calls this one.
        /// <summary>
        /// 撤单委托流水
        /// </summary>
        /// <param name="entrustInfo"></param>
        private async Task<Reply<WithdrawResponse>> OnWithdrawOrder(IEntrustQryResponse entrustInfo)
        {
            // Default reply, returned as-is when there is no user, when the order is null, or when
            // the order is sent to cash repayment.
            Reply<WithdrawResponse> reply = Reply.Error<WithdrawResponse>("Unknown exception", "500");

            if(SecuUser == null)
            {
                return await Task.FromResult(reply);
            }

            try
            {
                if (entrustInfo == null)
                {
                    return await Task.FromResult(reply);
                }

                if (SecuUser != null)
                {
                    // A credit order with exchange type '2' and side '2' is not withdrawn here;
                    // the user is told to close it through cash repayment and the default error
                    // reply is returned.
                    if (((EntrustQryResponse)entrustInfo).ExchangeType == '2' && ((EntrustQryResponse)entrustInfo).EntrustBs == '2')
                    {
                        Models.CashRepayMode cashRepayMode = Models.ConfigUtil.GetCashRepayMode(SecuUser.ClientId);
                        syncContext.SendMessage(new BankMessageItem(string.Format(ConstMessage.MsgEntrustCloseCsahRepay, ((EntrustQryResponse)entrustInfo).StockName), false, cashRepayMode.Num));
                        LogPlugin.AddLog(string.Format(ConstMessage.MsgEntrustCloseCsahRepay, ((EntrustQryResponse)entrustInfo).StockName), TORREBEX.Log.HSLogLevel.Info);
                        return await Task.FromResult(reply);
                    }
                }

                // This holds the same condition as the early return above, so with a logged-in
                // user the margin withdraw branch is not reached.
                var request = ((EntrustQryResponse)entrustInfo).ExchangeType == '2' && ((EntrustQryResponse)entrustInfo).EntrustBs == '2'
                    ? CreateCreWithdrawRequest((EntrustQryResponse)entrustInfo) : CreateWithdrawRequest((EntrustQryResponse)entrustInfo);

                reply = await api.Withdraw().WithdrawAsync(request);

                if (reply.Success == false)
                {
                    MessageBox.Error(reply.Message);
                    return await Task.FromResult(reply);
                }

                return await Task.FromResult(reply);
            }
            catch (Exception ex)
            {
                LogPlugin.AddLog(string.Format(ConstMessage.MsgEntrustWithdrawException, ex.Message), TORREBEX.Log.HSLogLevel.Info);
                MessageBox.Error(ex.Message);

                // Exceptions come back as an error reply with code "105" and are never rethrown,
                // so callers only need to check Success.
                return await Task.FromResult(Reply.Error<WithdrawResponse>(ex.Message, "105"));
            }
        }

        // From ChaseLimitUpTwoViewModel.SnapshotPipe.cs: another version's buy and withdraw for a triggered monitor
        // (a retry loop over a UI dispatcher, an account/connection pair and order fields this version's
        // monitor does not have); this version's are Entrust(ChaseLimitUpTwoMonitorInfo) and
        // Withdraw(ChaseLimitUpTwoMonitorInfo) in ChaseLimitUpTwoViewModel.EntrustWithdraw.cs, which snapshotPipe calls.
        /// <summary>
        ///  触发委买
        /// </summary>
        private async void TriggerBuy(ChaseLimitUpTwoMonitorInfo monitorInfo)
        {
            if (this.IsConnected == false)
            {
                await UIDispatcher.InvokeAsync(() =>
                {
                    this.LogPlugin.AddLog("日志调试：交易通道未连接。。", TORREBEX.Log.HSLogLevel.Error);
                });
                return;
            }

            if (this.Account == null)
            {
                await UIDispatcher.InvokeAsync(() =>
                {
                    this.LogPlugin.AddLog("日志调试：交易账号为空。。", TORREBEX.Log.HSLogLevel.Error);
                });
                return;
            }

            await UIDispatcher.InvokeAsync(() =>
            {
                this.LogPlugin.AddLog(string.Format("日志调试：交易委托失败：{0}。。参数：{1}，{2}，{3}，{4}，{5}", monitorInfo.MarketCode, monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.Amount, "买", "限价委托"), TORREBEX.Log.HSLogLevel.Error);
            });

            // 判端选择交易所类型
            var exchangeType = ExchangeType.Szse;
            // Codes starting with 6 go to SHA. All others, including non-digit starts, default to
            // SZA. A non-digit first character makes int.Parse throw.
            if (int.Parse(monitorInfo.StockCode.Substring(0, 1)) == 6)
                exchangeType = ExchangeType.Sse;
            
            // Retries until the order succeeds or the status changes elsewhere. A failed reply
            // keeps the status at Triggering, so failures repeat without delay or limit.
            while (monitorInfo.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Triggering)
            {
                monitorInfo.RetryNumber++;
                await UIDispatcher.InvokeAsync(() =>
                {
                    this.LogPlugin.AddLog(string.Format("日志调试：交易委托正在调用：{0}，{1}，{2}，{3}，{4}，{5}", monitorInfo.MarketCode, monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.Amount, "买", "限价委托"), TORREBEX.Log.HSLogLevel.Info);
                });
                var reply = await Entrust(monitorInfo.StockCode, exchangeType, monitorInfo.EntrustPrice, monitorInfo.Amount, (char)EntrustDirection.Buy, (char)FundPriceType.LimitPrice);
                await UIDispatcher.InvokeAsync(() =>
                {
                    this.LogPlugin.AddLog(string.Format("日志调试：交易委托完成：{0}，{1}，{2}，{3}，{4}，{5}", monitorInfo.MarketCode, monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.Amount, "买", "限价委托"), TORREBEX.Log.HSLogLevel.Info);
                });

                // The status is re-checked after the await, because a snapshot may have moved the
                // stock out of Triggering while the call was pending. In that case the reply is
                // ignored.
                if (monitorInfo.MonitorStatus != ChaseLimitUpTwoMonitorStatus.Triggering)
                {
                    await UIDispatcher.InvokeAsync(() =>
                    {
                        this.LogPlugin.AddLog("日志调试：交易委托失败(monitorInfo.MonitorStatus != ChaseLimitUpTwoMonitorStatus.Triggering)...", TORREBEX.Log.HSLogLevel.Error);
                    });
                    return;
                }

                if (reply == null || reply.ErrorNo != 0 || reply.Data == null || reply.Data.Entrust == null)
                {
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Triggering, "委买失败" + (reply == null || reply.ErrorInfo.IsNullOrEmpty() ? string.Empty : string.Format("：{0}", reply.ErrorInfo)));

                    await UIDispatcher.InvokeAsync(() =>
                    {
                        this.LogPlugin.AddLog("日志调试：交易委托失败(reply == null || reply.ErrorNo != 0 || reply.Data == null || reply.Data.Entrust == null)...", TORREBEX.Log.HSLogLevel.Error);
                    });
                    continue;
                }

                monitorInfo.EntrustNumber = reply.Data.Entrust.EntrustNumber;
                monitorInfo.EntrustDateTime = reply.Data.Entrust.EntrustDate.ToNullableDateTime("yyyyMMddHHmmss");
                monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Triggered, "委买成功");
                // Re-subscribes so that post-trigger withdraw checks keep receiving snapshots.
                SubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));

                return;
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        private async void CancelAllWithhold(ChaseLimitUpTwoMonitorInfo monitorInfo)
        {
            await UIDispatcher.InvokeAsync(() =>
            {
                this.LogPlugin.AddLog(string.Format("日志调试：撤单调用：{0}，{1}，{2}，{3}，{4}，{5}", monitorInfo.MarketCode, monitorInfo.StockCode, monitorInfo.StockName, monitorInfo.EntrustPrice, monitorInfo.Amount, monitorInfo.EntrustNumber), TORREBEX.Log.HSLogLevel.Info);
            });
        }
    }
}
