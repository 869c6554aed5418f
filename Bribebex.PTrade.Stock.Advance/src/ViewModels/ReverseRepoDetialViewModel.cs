/*
 * Submits the reverse repo entries confirmed in a dialog as one batch of sell entrusts for the
 * current securities user, with funds given by EnableBalance. OnEntrust closes the dialog and then
 * calls CommitEntrust, which builds one request per ReverseRepoInfo and awaits BatchEntrust. On
 * partial failure only the rejected entries are resubmitted. On full failure the whole list is
 * resubmitted after a delay, up to a retry limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class ReverseRepoDetialViewModel : Plugin
    {
        Global mSecuGlobal;
        SecuUser mSecuUser;
        public ReverseRepoDetialViewModel()
        {
            // The user taken from the IoC-resolved global is bound to every request and performs
            // the batch call.
            mSecuGlobal = (Global)IoC.Get<IGlobal>();
            mSecuUser = mSecuGlobal.SecuUser;
        }
        public bool? DialogResult { get => GetValue(() => DialogResult); set => SetValue(() => DialogResult, value); }

        public List<ReverseRepoInfo> ReverseRepoInfos { get => GetValue(() => ReverseRepoInfos); set => SetValue(() => ReverseRepoInfos, value); }
        public double EnableBalance { get => GetValue(() => EnableBalance); set => SetValue(() => EnableBalance, value); }

        public ICommand Entrust => new AsyncCommand(OnEntrust);
        public ICommand Cancel => new DelegateCommand(OnCancel);
        /// <summary>
        /// Counts consecutive whole-batch failures on this instance and is reset to zero only when
        /// the retry limit is reached.
        /// </summary>
        int RetryCount = 0;
        public async Task OnEntrust()
        {
            LogHelper.LogInfo($"委托计算完成,委托资金：{EnableBalance}", GetType().Name);
            // The dialog closes before the await, so submission, retries and delays continue after
            // the window is gone.
            TryClose(null);
            await CommitEntrust(ReverseRepoInfos);
        }
        async Task CommitEntrust(List<ReverseRepoInfo> repoInfos)
        {
            List<EntrustRequest> requests = new List<EntrustRequest>();
            foreach (var info in repoInfos)
            {
                // The amount is the balance divided by 100 and truncated, so 150050 gives 1500.
                // The price is MPercent rounded to two decimals.
                EntrustRequest request = new EntrustRequest(mSecuUser)
                {
                    ExchangeType = info.ExchangeType,
                    EntrustBs = '2',
                    StockCode = info.RepoCode,
                    StockName = info.RepoName,
                    EntrustPrice = Math.Round(info.MPercent, 2),
                    EntrustAmount = (int)(info.RepoBalance / 100),
                    EntrustProp = "X"
                };
                request.PtEntrustSrc = int.Parse(Constant.MENU_TRADE);
                requests.Add(request);
            }
            var reply = await mSecuUser.BatchEntrust(requests);
            if (!reply.HasError)
            {
                LogHelper.LogInfo("委托成功");
                Notification.Success("委托成功");
            }
            else if (reply.Response.FailNum != repoInfos.Count)
            {
                Notification.Info("委托失败");
                LogHelper.LogInfo($"委托失败{reply.Response.FailNum}笔，错误信息：{reply.ErrorInfo}尝试重新委托", GetType().Name);
                var failRepInfo = new List<ReverseRepoInfo>();
                // Response i is matched to repoInfos[i] by position, and an empty EntrustNo marks
                // that entry as rejected.
                for (int i = 0; i < reply.Response.Responses.Count; i++)
                {
                    if (string.IsNullOrEmpty(reply.Response.Responses[i].EntrustNo))
                        failRepInfo.Add(repoInfos[i]);
                }
                // Partial failures are resent at once, with no delay, and do not advance
                // RetryCount.
                await CommitEntrust(failRepInfo);
            }
            else
            {
                LogHelper.LogInfo($"委托失败，错误信息：{reply.ErrorInfo}尝试重新委托{RetryCount}", GetType().Name);
                RetryCount++;
                // Starting from 0, the fourth full failure raises the count to 4 and stops, so
                // three delayed retries follow the first attempt.
                if (RetryCount > 3)
                {
                    Notification.Error("重试委托超过三次，退出委托");
                    LogHelper.LogError($"重试委托超过三次，退出委托", GetType().Name);
                    RetryCount = 0;
                    return;
                }
                await Task.Delay(5000);
                await CommitEntrust(repoInfos);
            }
        }
        public void OnCancel()
        {
            LogHelper.LogInfo($"用户点击取消", GetType().Name);
            TryClose(null);
        }
    }
}
