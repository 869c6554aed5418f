/*
 * Runs the multi-account view of current entrusts: a PluginDataService built from the plugin
 * parameter supplies the rows, an optional filter narrows them to cancellable ones, and each row's
 * IsChecked marks it for withdrawal. Both bulk and single withdrawal may first ask for
 * confirmation, depending on the WithdrawConfirm setting. Requests are grouped under the SecuUser
 * whose FundAccount matches the row, and BatchWithdraw is awaited once per account.
 * ShowWithDrawResult then turns the replies, keyed by fund account, into one summary box and a
 * sound. DataService is replaced on every UpdateParam, so the filter is reapplied to each new
 * instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多账户预留查询  当前委托VM
    /// </summary>
    [Export("MulAccountQueryEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountQueryEntrustViewModel : MulAccountQueryBase, IQueryEntrustPlugin
    {
        /// <summary>
        /// Locked only while OnWithdrawChecked gathers and unchecks the selected rows, so the
        /// selection is read and cleared in one step under this monitor.
        /// </summary>
        private readonly Object _refreshLock = new object();
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // Changing the flag sets DataService's filter to CanCancelFilter or to none, then
            // awaits a refresh so the shown rows match the new setting.
            set { SetValue(() => OnlyShowCanCancel, value, async () =>
            {
                if (OnlyShowCanCancel)
                {
                    DataService.Filter = CanCancelFilter;
                }
                else
                {
                    DataService.Filter = null;
                }

                await OnRefresh();
            }); }
        }

        public override void UpdateParam(object param)
        {
            base.UpdateParam(param);
            var codes = param.ToString();
            // Each parameter change builds a new data service from the parameter's string form.
            // The current filter is carried over to it.
            this.DataService = PluginDataService.Create(codes);
            if (OnlyShowCanCancel)
                this.DataService.Filter = CanCancelFilter;
        }

        public PluginDataService DataService
        {
            get { return GetValue(() => DataService); }
            set { SetValue(() => DataService, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // Only cancellable rows follow the select-all toggle. Other rows keep their
                // IsChecked as it is, so select-all can never mark a non-cancellable entrust for
                // withdrawal.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var entrustQryResponse in DataService.SecuEntrustInfos)
                    {
                        if (entrustQryResponse.CanCancel)
                        {
                            entrustQryResponse.IsChecked = value;
                        }
                    }
                });
            }
        }

        protected override async Task Refresh()
        {
            // DataService stays null until UpdateParam or an assignment supplies one, so a refresh
            // before that does nothing.
            if (DataService != null)
                await DataService.RefreshSecuEntrustInfos();
        }
        protected async Task OnWithdrawChecked()
        {
            if (SettingService.Read<bool>("WithdrawConfirm"))
            {
                var msgbox = MessageBox.Confirm("是否确认撤销选中委托?", "确认");
                if (msgbox != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            var entrustInfosDic = new Dictionary<SecuUser, List<EntrustQryResponse>>();
            // For each account, the rows that are cancellable, checked and carry that account's
            // FundAccount are collected. Their checks are then cleared and the list is stored
            // under the account's SecuUser. An account with nothing selected still gets an empty
            // list.
            lock (_refreshLock)
            {
                foreach (var item in AccountInfos)
                {
                    var entrustInfos = DataService.SecuEntrustInfos.Where(e => e.CanCancel && e.IsChecked && e.FundAccount == item.SecuUser.FundAccount).ToList();
                    entrustInfos.ForEach(x => { x.IsChecked = false; });
                    entrustInfosDic.Add(item.SecuUser, entrustInfos);
                }
            }
            var dic = new Dictionary<string, Reply<BatchWithdrawResponse>>();
            // Accounts are handled one after another, each awaiting its own BatchWithdraw. An
            // account with an empty list is still called, and it still adds a line to the summary
            // under its FundAccount.
            foreach (var kv in entrustInfosDic)
            {
                var withdrawList = kv.Value.Select(i => new WithdrawRequest(kv.Key)
                {
                    EntrustNo = i.EntrustNo,
                    EntrustProp = i.EntrustProp,
                    ExchangeType = i.ExchangeType,
                    EntrustNoPrefix = i.EntrustNoPrefix,
                    AccountCode = i.AccountCode
                }).ToList();
                var ret = await kv.Key.BatchWithdraw(withdrawList);
                dic.Add(kv.Key.FundAccount, ret);
            }
            ShowWithDrawResult(dic);


        }


        /// <summary>
        /// 单个撤单
        /// </summary>
        /// <param name="entrustInfo"></param> 
        /// <returns></returns>
        private async Task Withdraw(EntrustQryResponse entrustInfo)
        {
            if (entrustInfo == null || !entrustInfo.CanCancel)
                return;

            if (SettingService.Read<bool>("WithdrawConfirm"))
            {
                var msgbox = MessageBox.Confirm("是否确认撤销选中委托?", "确认");
                if (msgbox != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            // The row is unchecked before sending, so a later bulk withdrawal will not pick it up
            // again.
            entrustInfo.IsChecked = false;
            var entrustInfos = new List<EntrustQryResponse>();
            entrustInfos.Add(entrustInfo);

            // The account that owns the entrust is the first entry in AccountInfos whose
            // FundAccount matches the row's.
            var user = AccountInfos.Where(e =>
            e.SecuUser.FundAccount == entrustInfo.FundAccount).ToList().FirstOrDefault().SecuUser;
            if (entrustInfos.Count <= 0)
            {
                MessageBox.Info("无符合条件的委托记录");
                return;
            }
            var withdrawList = entrustInfos.Select(i => new WithdrawRequest(user)
            {
                EntrustNo = i.EntrustNo,
                EntrustProp = i.EntrustProp,
                ExchangeType = i.ExchangeType,
                EntrustNoPrefix = i.EntrustNoPrefix,
                AccountCode = i.AccountCode
            }).ToList();

            var ret = await user.BatchWithdraw(withdrawList);
            var dic = new Dictionary<string, Reply<BatchWithdrawResponse>>();
            dic.Add(user.FundAccount, ret);
            ShowWithDrawResult(dic);

        }
        private bool CanCancelFilter(object a)
        {
            // A row is kept when its CanCancel equals the flag. The filter is only installed while
            // the flag is true, so in effect it passes cancellable rows.
            return (a as EntrustQryResponse).CanCancel == OnlyShowCanCancel;
        }
        /// <summary>
        /// 撤销选中
        /// </summary>
        public AsyncCommand WithdrawCheckedCommand
        {
            get
            {
                // Each read of the property builds a fresh command that wraps OnWithdrawChecked.
                return new AsyncCommand(async () =>
                {
                    await OnWithdrawChecked();
                });
            }
        }
        /// <summary>
        /// 撤单
        /// </summary>
        public AsyncCommand<EntrustQryResponse> WithdrawEntrustCommand
        {
            get
            {
                // The row bound to the command is handed to Withdraw, which returns early for null
                // or non-cancellable rows.
                return new AsyncCommand<EntrustQryResponse>(async x =>
                {
                    await Withdraw(x);
                });
            }
        }
        /// <summary>
        /// 显示批量撤单的结果
        /// </summary>
        /// <param name="dic"></param>
        private void ShowWithDrawResult(Dictionary<string, Reply<BatchWithdrawResponse>> dic)
        {
            var failNum = 0;
            var text = new StringBuilder();
            // For example, suppose one account's reply has an error and another succeeds with
            // SuccessNum 3. The text then holds one failure line with the ErrorInfo and one
            // success line reporting 3, and failNum ends at 1.
            foreach (var kv in dic)
            {
                var reply = kv.Value;
                if (reply.HasError)
                {
                    failNum++;
                    text.AppendLine($"{kv.Key}撤销委托失败, 原因:{reply.ErrorInfo}");
                }
                else
                {
                    text.AppendLine($"{kv.Key}成功撤销委托{reply.Response.SuccessNum}条");
                }

            }
            // One failed account is enough to turn the whole summary into the error box and
            // failure sound, even if the other accounts succeeded.
            if (failNum > 0)
            {
                SettingService.LoadEntrustFailSound();
                MessageBox.Error(text.ToString(), "操作失败");
            }
            else
            {
                SettingService.LoadEntrustSuccessSound();
                MessageBox.Success(text.ToString(), "操作成功");
            }
        }
    }
}
