/*
 * Manages the list of additional trading accounts that the logged-in user can sign into alongside
 * the main session, and drives their login, logout and storage. On open, LoadMultiAccountAsync
 * fills Accounts from several sources and decrypts stored passwords: user-group accounts from the
 * server, a per-user JSON file, config entries and the current main accounts. On close,
 * SaveAccountData stamps each entry with an MD5 check value, encrypts its password in place and
 * writes the file back. Logins go through LoginAccount, either one at a time from the commands or
 * on parallel threads from MulAccountLogin. Pending supplementary agreements gathered from login
 * replies are signed in one batch after a confirmation dialog. Sessions live in
 * MultiAccountService, which the status helpers query by account type and fund account.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.Concurrent;
using Bribebex.License;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// 多账户管理ViewModel
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MultiAccountManageViewModel", typeof(IPlugin))]
    public class MultiAccountManageViewModel : Plugin
    {
        #region 构造函数
        /// <summary>
        /// Reads the user-group switch from settings, and the relogin switch and retry count from
        /// the MulAccountManage config section, defaulting to false and 1. Accounts starts empty
        /// and is filled only when the plugin is opened or MulAccountLogin runs.
        /// </summary>
        public MultiAccountManageViewModel()
        {
            this.IsCheckUserGroup = SettingService.Read<bool>("IsCheckUserGroup");
            this.IsRelogin = ConfigHelper.Read("MulAccountManage", "IsRelogin", false, true);
            this.ReloginTimes = ConfigHelper.Read("MulAccountManage", "ReloginTimes", 1, true);
            this.Accounts = new ObservableCollection<MultiAccountInfo>();
        }
        #endregion

        #region 公共属性

        /// <summary>
        /// 多账户收集器
        /// </summary>
        public ObservableCollection<MultiAccountInfo> Accounts
        {
            // SortAccounts and the failed-verification path assign a whole new collection rather
            // than editing this one, so code holding the old instance does not see later inserts.
            get { return GetValue<ObservableCollection<MultiAccountInfo>>(() => Accounts); }
            set { SetValue(() => Accounts, value); }
        }

        /// <summary>
        /// 检查用户组购买
        /// </summary>
        public bool IsCheckUserGroup
        {
            // When true, the server's user-group query decides which accounts appear, and the
            // local file only supplies names, remarks and passwords for them.
            get { return GetValue<bool>(() => IsCheckUserGroup); }
            set { SetValue(() => IsCheckUserGroup, value); }
        }

        /// <summary>
        /// 多账户重登控制
        /// </summary>
        public bool IsRelogin
        {
            // Selects the retry policy in LoginWithRetry: when true, up to ReloginTimes extra
            // attempts; when false, exactly one extra attempt after a failure.
            get { return GetValue<bool>(() => IsRelogin); }
            set { SetValue(() => IsRelogin, value); }
        }

        public int ReloginTimes
        {
            // Number of extra attempts after a failed first login when IsRelogin is set; zero or
            // less means no retry. Both this and IsRelogin are written back to config in OnClosed.
            get { return GetValue<int>(() => ReloginTimes); }
            set { SetValue(() => ReloginTimes, value); }
        }

        #endregion

        /// <summary>
        /// 多账户添加
        /// </summary>
        public ICommand AddAccountCommand
        {
            // Each getter call builds a fresh command object wrapping the handler, and the
            // handlers check account status themselves.
            get { return new DelegateCommand(OnAddAccountCommandExecuted); }
        }

        /// <summary>
        /// 多账户删除
        /// </summary>
        public ICommand DeleteAccountCommand
        {
            // The command parameter is the account row; the handler ignores a null parameter.
            get { return new DelegateCommand<MultiAccountInfo>(OnDeleteAccountCommandExecuted); }
        }

        /// <summary>
        /// 一键登录
        /// </summary>
        public ICommand FastLoginCommand
        {
            // Logs in every stored account that has a password and is neither logged in nor
            // logging in, one after another.
            get { return new DelegateCommand(OnFastLoginCommandExecuted); }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public ICommand LoginCommand
        {
            get { return new DelegateCommand<MultiAccountInfo>(OnLoginCommandExecuted); }
        }

        /// <summary>
        /// 注销
        /// </summary>
        public ICommand LogoutCommand
        {
            get { return new DelegateCommand<MultiAccountInfo>(OnLogoutCommandExecuted); }
        }

        /// <summary>
        /// 批量查询
        /// </summary>
        public ICommand StockQueryCommand
        {
            get { return new DelegateCommand(OnStockQueryCommandExecuted); }
        }

        #region 窗口事件处理

        //只有当Plugin显示后才进行加载
        public override async void OnOpened()
        {
            // Loading waits until the plugin is shown; because the override is async void, the
            // caller does not wait for loading to finish.
            await LoadMultiAccountAsync();
        }

        /// <summary>
        /// 窗口关闭时保存配置
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            // Order matters: the service is notified, relogin settings are saved, then
            // SaveAccountData resets every row's status and encrypts passwords in the live
            // objects, so after this call the in-memory rows no longer reflect login state.
            MultiAccountService.Instance.MulAccountChange();
            ConfigHelper.Save("MulAccountManage", "IsRelogin", this.IsRelogin, true);
            ConfigHelper.Save("MulAccountManage", "ReloginTimes", this.ReloginTimes, true);
            SaveAccountData();
        }

        #endregion

        #region 按钮事件处理

        /// <summary>
        /// 多账户添加
        /// </summary>
        private void OnAddAccountCommandExecuted()
        {
            // Only a true dialog result proceeds. A new entry is rejected when one with the same
            // fund account and account type exists, e.g. adding fund account 100 as Credit is
            // allowed even if 100 already exists as Secu.
            MultiAccountAddViewModel vm = new MultiAccountAddViewModel();
            bool? ret = this.WindowManager.ShowDialog(vm, null, true);
            if (ret == true)
            {
                string fundAccount = vm.FundAccount;
                UserType userType = vm.UserType;
                string password = vm.Password;
                var account = this.Accounts.FirstOrDefault(s => s.FundAccount == fundAccount && s.UserType == userType);
                if (account != null)
                {
                    MessageBox.Error("账户已经存在!", "提示");
                    return;
                }

                // New accounts start UnLogined; SortAccounts places the row in type-then-account
                // order on the UI thread.
                account = new MultiAccountInfo()
                {
                    FundAccount = fundAccount,
                    Password = password,
                    UserType = userType,
                    AccountStatus = AccountStatus.UnLogined,
                    AccountName = vm.FundAccountName
                };
                this.SortAccounts(account);
            }
        }

        /// <summary>
        /// 删除按钮事件
        /// </summary>
        /// <param name="a"></param>
        private void OnDeleteAccountCommandExecuted(MultiAccountInfo a)
        {
            // Guards run in order: rows mid-login cannot be removed, the main account is never
            // removed, and a logged-in row goes through the normal logout path first so its
            // session is dropped from MultiAccountService before the row disappears.
            if (a == null)
                return;

            if (a.AccountStatus == AccountStatus.Logining)
            {
                MessageBox.Error("账户正在登录,不能进行删除操作!", "提示");
                return;
            }

            if (a.IsMainAccount)
            {
                MessageBox.Error("主账户不能被删除!", "提示");
                return;
            }

            if (a.AccountStatus == AccountStatus.Logined)
            {
                OnLogoutCommandExecuted(a);
            }
            this.Accounts.Remove(a);
        }

        /// <summary>
        /// 一键登录
        /// </summary>
        private async void OnFastLoginCommandExecuted()
        {
            // accountDict keeps each successfully logged-in account with its own pending
            // agreements. dict holds the same agreements deduplicated by FileNum across all
            // accounts, so a file shared by two accounts appears once in the check dialog.
            var accountDict = new Dictionary<MultiAccountInfo, List<AgreementInfoQryResponse>>();
            var dict = new Dictionary<string, AgreementInfoQryResponse>();
            foreach (var a in Accounts)
            {
                // Skipped rows get no status or remark change.
                if (a == null || a.AccountStatus == AccountStatus.Logined || a.AccountStatus == AccountStatus.Logining
                   || string.IsNullOrEmpty(a.Password))
                    continue;

                a.Remark = string.Empty;
                a.AccountStatus = AccountStatus.Logining;
                // Logins run one after another with no retry, passing false as the agreement flag;
                // the agreement list from each successful reply is handled below in one batch.
                var reply = await LoginAccount(a, false);
                if (reply.HasError)
                {
                    // Newlines are removed so the error fits a single-line remark.
                    var error = reply.ErrorInfo.Replace(Environment.NewLine, string.Empty);
                    a.Remark = error;
                    a.AccountStatus = AccountStatus.Failed;
                    LogHelper.LogInfo($"账户 {a.FundAccount} 登录不成功:{error}", "MultiAccountManageVM");
                    continue;
                }

                // A successful reply is cast to the LoginResponse reply type to read its agreement
                // list. An account with an empty list is still recorded, so it is finalized below.
                var newList = ((TradeApi.Reply<LoginResponse>)reply).Response.AgreementInfos;
                foreach (var item in newList)
                {
                    if (!dict.ContainsKey(item.FileNum))
                    {
                        dict.Add(item.FileNum, item);
                    }
                }
                accountDict.Add(a, newList);
            }

            //无账户协议待签署
            if (dict.Count == 0)
            {
                // With no pending agreements, every successful login is finalized directly: status
                // Logined, main-account flag, node type, name and e-channel right.
                foreach (var item in accountDict.Keys)
                {
                    item.AccountStatus = AccountStatus.Logined;
                    SetIsMainAccount(item);
                    GetClientName(item);
                }
                return;
            }
            // With agreements pending, the user first confirms and then reviews the merged list in
            // the AgreementCheckViewModel dialog; signing happens only after Yes followed by a
            // true dialog result.
            if (MessageBox.Confirm("该一键登录需要用来响应补充协议，请核对协议集合，\r\n是否确认该批次协议被调用来响应补充协议？", "提示") == MessageBoxResult.Yes)
            {
                IPlugin plugin = IoC.Get<IPlugin>("AgreementCheckViewModel");
                plugin.UpdateParam(dict.Values.ToList());
                bool? ret = this.WindowManager.ShowDialog(plugin, null, true);
                if (ret == true)
                {
                    // Each account signs only its own agreements through its own session from
                    // MultiAccountService. A signing failure marks that account Failed and drops
                    // its session, while accounts with an empty list are finalized without
                    // signing.
                    foreach (var item in accountDict)
                    {
                        var account = item.Key;
                        if (item.Value.Count > 0)
                        {
                            var user = MultiAccountService.GetUser(account.UserType, account.FundAccount);
                            var signReply = await SecuUser.Api.SignAgreementInfo(new AgreementInfoSignRequest(user)
                            {
                                TerminalVersion = AppEnvironment.AppVersion,
                                AgreementInfos = item.Value
                            });
                            if (signReply.HasError)
                            {
                                var error = signReply.ErrorInfo.Replace(Environment.NewLine, string.Empty);
                                account.Remark = error;
                                account.AccountStatus = AccountStatus.Failed;
                                MultiAccountService.DeleteUser(account.UserType, account.FundAccount);
                                LogHelper.LogInfo($"账户 {account.FundAccount} 登录不成功:{error}", "MultiAccountManageVM");
                                continue;
                            }
                        }
                        account.AccountStatus = AccountStatus.Logined;
                        SetIsMainAccount(account);
                        GetClientName(account);
                    }
                    return;
                }
            }

            // Reached when the user declines or the check dialog is not confirmed. Accounts
            // without pending agreements are still finalized, and each account with pending
            // agreements is marked Failed and its already opened session removed.
            foreach (var item in accountDict.Keys)
            {
                if (accountDict[item].Count == 0)
                {
                    item.AccountStatus = AccountStatus.Logined;
                    SetIsMainAccount(item);
                    GetClientName(item);
                    continue;
                }
                var error = "已经存在协议待签署,请先签署协议！";
                item.Remark = error;
                item.AccountStatus = AccountStatus.Failed;
                MultiAccountService.DeleteUser(item.UserType, item.FundAccount);
                LogHelper.LogInfo($"账户 {item.FundAccount} 登录不成功:{error}", "MultiAccountManageVM");
            }
        }

        /// <summary>
        /// 单一登录
        /// </summary>
        /// <param name="a"></param>
        private async void OnLoginCommandExecuted(MultiAccountInfo a)
        {
            // Null rows and rows already logged in or logging in are ignored; the status is set to
            // Logining before the await, so repeated clicks during a login do nothing.
            if (a == null || a.AccountStatus == AccountStatus.Logined
                || a.AccountStatus == AccountStatus.Logining)
            { return; }

            // A missing password or a previous failure asks for the password again; cancelling the
            // dialog leaves the row unchanged.
            if (string.IsNullOrEmpty(a.Password) || a.AccountStatus == AccountStatus.Failed)
            {
                var vm = new MultiAccountPasswordAddViewModel(a);
                bool? ret = this.WindowManager.ShowDialog(vm, null, true);
                if (ret == true)
                {
                    a.Password = vm.Password;
                }
                else
                {
                    return;
                }
            }

            a.Remark = string.Empty;
            a.AccountStatus = AccountStatus.Logining;
            // Unlike the batch paths, a single login passes true as the agreement flag and
            // collects or signs no agreements here.
            var reply = await LoginAccount(a, true);
            if (reply.HasError)
            {
                var error = reply.ErrorInfo.Replace(Environment.NewLine, string.Empty);
                a.Remark = error;
                a.AccountStatus = AccountStatus.Failed;
                LogHelper.LogInfo($"账户 {a.FundAccount} 登录不成功:{error}", "MultiAccountManageVM");
                return;
            }
            a.AccountStatus = AccountStatus.Logined;
            SetIsMainAccount(a);
            GetClientName(a);
        }

        /// <summary>
        /// 注销
        /// </summary>
        /// <param name="a"></param>
        private void OnLogoutCommandExecuted(MultiAccountInfo a)
        {
            // Only logged-in rows can log out, and the main account is refused; as the message
            // says, it is ended through the application's own logout.
            if (a == null || a.AccountStatus != AccountStatus.Logined)
                return;

            if (a.IsMainAccount)
            {
                MessageBox.Error("请通过【注销】来退出系统", "提示");
                return;
            }
            // The session is removed from MultiAccountService while the row stays in the list as
            // UnLogined.
            MultiAccountService.DeleteUser(a.UserType, a.FundAccount);
            a.AccountStatus = AccountStatus.UnLogined;
        }

        /// <summary>
        /// 批量查询
        /// </summary>
        private void OnStockQueryCommandExecuted()
        {
            // Opens the batch query dialog modally and ignores its result.
            var p = new MulStockAccountViewModel();
            this.WindowManager.ShowDialog(p, null, true);
        }
        #endregion

        #region 账户加载

        /// <summary>
        /// 登录交易接口，失败重试
        /// </summary>
        private async Task<TradeApi.Reply> LoginWithRetry(MultiAccountInfo account)
        {
            // A first attempt always happens. With IsRelogin the loop retries while the reply has
            // an error, up to ReloginTimes times, e.g. ReloginTimes 2 gives at most three
            // attempts. Without IsRelogin a failure gets exactly one more attempt, two in total.
            // The last reply is returned either way.
            var reply = await LoginAccount(account, false);
            if (this.IsRelogin)
            {
                for (int i = 0; i < this.ReloginTimes && reply.HasError; i++)
                {
                    reply = await LoginAccount(account, false);
                    if (!reply.HasError)
                    {
                        break;
                    }
                }
                return reply;
            }

            if (reply.HasError)
            {
                reply = await LoginAccount(account, false);
            }
            return reply;
        }

        /// <summary>
        /// 加载账户列表：用户组账户、本地保存账户、配置账户及主账户
        /// </summary>
        private async Task LoadMultiAccountAsync()
        {
            // The special right is read once up front and later decides whether config credit and
            // option accounts are loaded.
            bool hasUserGroupRight = SpecialRightHelper.GetRightByIndex(9, "customserver_user_group");
            if (IsCheckUserGroup)
            {
                // In user-group mode the server's list seeds Accounts, with AssetProp '0', '7' and
                // 'B' mapped to Secu, Credit and Option and any other value to None. A failed
                // query leaves the list as is and loading continues. Each entry goes through
                // SortAccounts, which replaces the collection on the UI thread.
                var req = new UserGroupAccountQryRequest(SecuUser);
                var ret = await QueryUserGroupAccountAsync(req);
                if (!ret.HasError)
                {
                    foreach (var item in ret.Result)
                    {
                        UserType userType =
                            item.AssetProp == '0' ? UserType.Secu :
                            item.AssetProp == '7' ? UserType.Credit :
                            item.AssetProp == 'B' ? UserType.Option : UserType.None;
                        var multiAccont = new MultiAccountInfo()
                        {
                            FundAccount = item.FundAccount,
                            AccountStatus = AccountStatus.UnLogined,
                            IsMainAccount = false,
                            NodeType = (NodeType)item.NodeType,
                            UserType = userType,
                        };
                        this.SortAccounts(multiAccont);
                    }
                }
            }

            //加载本地保存数据
            var filename = string.Format("MultiAccount_{0}.json", SecuUser.FundAccount);
            // The file is per main fund account, e.g. MultiAccount_12345.json for main account
            // 12345.
            var data = DataHelper.LoadUserJsonData<ObservableCollection<MultiAccountInfo>>(filename, false, TypeNameHandling.None);
            if (data != null)
            {
                // In user-group mode the file only enriches server rows matched by fund account
                // alone, copying name, remark and stored password; file rows absent from the
                // server list are dropped.
                if (this.IsCheckUserGroup)
                {
                    foreach (var item in data)
                    {
                        var temp = this.Accounts.FirstOrDefault(s => s.FundAccount == item.FundAccount);
                        if (temp != null)
                        {
                            temp.AccountName = item.AccountName;
                            temp.Remark = item.Remark;
                            temp.Password = item.Password;
                        }
                    }
                }
                else
                {
                    // Otherwise Verify accepts or rejects the whole file. On acceptance, option
                    // and credit rows are skipped when the user lacks that right; on rejection
                    // Accounts is replaced by an empty collection. Both paths run on the UI
                    // thread.
                    var ret = Verify(data.ToList());
                    Execute.OnUIThread(() =>
                    {
                        if (ret)
                        {
                            foreach (var item in data)
                            {
                                if (item.UserType == UserType.Option && !Global.HasOptionRight)
                                    continue;
                                if (item.UserType == UserType.Credit && !Global.HasCreditRight)
                                    continue;
                                this.Accounts.Add(item);
                            }
                        }
                        else
                        {
                            this.Accounts = new ObservableCollection<MultiAccountInfo>();
                        }
                    });
                }
            }

            // Equivalent to hasUserGroupRight || HasCreditRight: config accounts are added when
            // either the special right or the type right holds; the same holds for options below.
            if ((!hasUserGroupRight && Global.HasCreditRight) || hasUserGroupRight)
            {
                HasCredit();
            }
            if ((!hasUserGroupRight && Global.HasOptionRight) || hasUserGroupRight)
            {
                HasOption();
            }

            // Passwords from the file and from config are decrypted in place here. Main accounts
            // are appended after this loop, so their passwords never pass through Decrypt. Every
            // row whose session already exists in MultiAccountService is marked Logined.
            foreach (var a in this.Accounts)
            {
                if (!string.IsNullOrEmpty(a.Password))
                {
                    a.Password = LicenseHelper.Decrypt(a.Password);
                }
                SyncLoginedAccount(a);
            }
            // Main accounts are added last, so a matching row from the file or server is flagged
            // instead of duplicated.
            AppendMainAccount(UserType.Secu);
            AppendMainAccount(UserType.Credit);
            AppendMainAccount(UserType.Option);
        }

        /// <summary>
        /// 查询用户组账户
        /// </summary>
        private async Task<TradeApi.Reply<UserGroupAccountQryResponse>> QueryUserGroupAccountAsync(UserGroupAccountQryRequest request)
        {
            // Awaits the API query for the main user's group accounts and hands back its reply
            // unchanged.
            return await SecuUser.Api.UserGroupAccountQry(request);
        }

        /// <summary>
        /// 一键登录交易接口
        /// </summary>
        /// <returns>登录失败的账户数</returns>
        public async Task<int> MulAccountLogin()
        {
            // Loads the list and then logs in every eligible row; the returned count covers failed
            // logins and failed agreement signings.
            await LoadMultiAccountAsync();
            return await LoginAllAccountsAsync();
        }

        /// <summary>
        /// 登录全部账户并处理补充协议
        /// </summary>
        /// <returns>登录失败的账户数</returns>
        private async Task<int> LoginAllAccountsAsync()
        {
            // These values are shared across worker threads, hence the concurrent dictionaries and
            // Interlocked counters. The event is signalled by whichever worker brings waitCount to
            // zero.
            ConcurrentDictionary<MultiAccountInfo, List<AgreementInfoQryResponse>> accountDict =
                new ConcurrentDictionary<MultiAccountInfo, List<AgreementInfoQryResponse>>();
            ConcurrentDictionary<string, AgreementInfoQryResponse> agreementDict =
                new ConcurrentDictionary<string, AgreementInfoQryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            // waitCount starts at the number of rows, and every worker, skipped ones included,
            // decrements it once. Example: three rows, one skipped and two logging in, go 3, 2, 1,
            // 0, and the last finisher sets the event.
            int waitCount = this.Accounts.Count;
            int failCount = 0;
            this.Accounts.ToList().ForEach((e) =>
            {
                // Each row gets its own thread running an async lambda; the thread's delegate
                // returns at its first await and the rest runs as a continuation, so completion is
                // tracked by the counter rather than by joining threads.
                System.Threading.Thread work = new System.Threading.Thread(async () =>
                {
                    if (e == null || e.AccountStatus == AccountStatus.Logined || e.AccountStatus == AccountStatus.Logining
                    || string.IsNullOrEmpty(e.Password))
                    {
                        if (System.Threading.Interlocked.Decrement(ref waitCount) <= 0)
                        {
                            are.Set();
                        }
                        return;
                    }

                    e.Remark = string.Empty;
                    e.AccountStatus = AccountStatus.Logining;
                    var reply = await LoginWithRetry(e);
                    if (reply.HasError)
                    {
                        var error = reply.ErrorInfo.Replace(Environment.NewLine, string.Empty);
                        e.Remark = error;
                        e.AccountStatus = AccountStatus.Failed;
                        System.Threading.Interlocked.Increment(ref failCount);
                        if (System.Threading.Interlocked.Decrement(ref waitCount) <= 0)
                        {
                            are.Set();
                        }
                    }
                    else
                    {
                        var newList = ((TradeApi.Reply<LoginResponse>)reply).Response.AgreementInfos;
                        foreach (var item in newList)
                        {
                            // Agreements are deduplicated by FileNum across accounts; TryAdd keeps
                            // whichever entry lands first if two workers race on the same key.
                            if (!agreementDict.ContainsKey(item.FileNum))
                            {
                                agreementDict.TryAdd(item.FileNum, item);
                            }
                        }
                        accountDict.TryAdd(e, newList);

                        if (System.Threading.Interlocked.Decrement(ref waitCount) <= 0)
                        {
                            are.Set();
                        }
                    }
                });
                work.Start();
            });
            // With no rows the wait is skipped. Otherwise a pool thread blocks on the event for at
            // most 120000 ms, two minutes, so the caller is not blocked. Processing continues
            // after the timeout even if some workers have not finished.
            if (waitCount > 0)
            {
                await Task.Run(() => are.WaitOne(120000));
            }

            //无账户协议待签署
            if (agreementDict.Count == 0)
            {
                // With no pending agreements, every account that logged in is finalized with
                // status, main flag, name and e-channel right.
                foreach (var item in accountDict.Keys)
                {
                    item.AccountStatus = AccountStatus.Logined;
                    SetIsMainAccount(item);
                    GetClientName(item);
                }

                return failCount;
            }
            // Same confirm-and-check flow as the one-click command, except that signing failures
            // here add to failCount.
            if (MessageBox.Confirm("该一键登录需要用来响应补充协议，请核对协议集合，\r\n是否确认该批次协议被调用来响应补充协议？", "提示") == MessageBoxResult.Yes)
            {
                IPlugin plugin = IoC.Get<IPlugin>("AgreementCheckViewModel");
                plugin.UpdateParam(agreementDict.Values.ToList());
                bool? ret = this.WindowManager.ShowDialog(plugin, null, true);
                if (ret == true)
                {
                    foreach (var item in accountDict)
                    {
                        var account = item.Key;
                        if (item.Value.Count > 0)
                        {
                            var user = MultiAccountService.GetUser(account.UserType, account.FundAccount);
                            var signReply = await SecuUser.Api.SignAgreementInfo(new AgreementInfoSignRequest(user)
                            {
                                TerminalVersion = AppEnvironment.AppVersion,
                                AgreementInfos = item.Value
                            });
                            if (signReply.HasError)
                            {
                                var error = signReply.ErrorInfo.Replace(Environment.NewLine, string.Empty);
                                account.Remark = error;
                                account.AccountStatus = AccountStatus.Failed;
                                MultiAccountService.DeleteUser(account.UserType, account.FundAccount);
                                LogHelper.LogInfo($"账户 {account.FundAccount} 登录不成功:{error}", "MultiAccountManageVM");
                                failCount++;
                                continue;
                            }
                        }
                        account.AccountStatus = AccountStatus.Logined;
                        SetIsMainAccount(account);
                        GetClientName(account);
                    }
                    return failCount;
                }
            }

            // Declined or unconfirmed: accounts with pending agreements become Failed and lose
            // their session, and failCount is not increased for them. The others are only set to
            // Logined, without the main-account and name updates done in the other branches.
            foreach (var item in accountDict)
            {
                var account = item.Key;
                if (item.Value.Count > 0)
                {
                    var error = "已经存在协议待签署,请先签署协议！";
                    account.Remark = error;
                    account.AccountStatus = AccountStatus.Failed;
                    MultiAccountService.DeleteUser(account.UserType, account.FundAccount);
                    LogHelper.LogInfo($"账户 {account.FundAccount} 登录不成功:{error}", "MultiAccountManageVM");
                }
                else
                {
                    account.AccountStatus = AccountStatus.Logined;
                }
            }
            return failCount;
        }

        /// <summary>
        /// 同步已登录账户的信息
        /// </summary>
        /// <param name="a"></param>
        /// <returns>账户是否已登录</returns>
        private bool SyncLoginedAccount(MultiAccountInfo a)
        {
            // A row counts as logged in exactly when MultiAccountService holds a session for its
            // type and fund account. The session's node type, name (only if empty) and e-channel
            // right are copied onto the row.
            var user = MultiAccountService.GetUser(a.UserType, a.FundAccount);
            if (user != null)
            {
                a.NodeType = user.NodeType;
                a.AccountStatus = AccountStatus.Logined;
                if (string.IsNullOrEmpty(a.AccountName))
                {
                    a.AccountName = user.ClientName;
                }
                SetEClientRight(a, user);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 校验本地保存的账户数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private bool Verify(List<MultiAccountInfo> list)
        {
            // State 1 requires every stored check value to equal one freshly computed for the
            // current main account, so a file saved under another main account, or a row whose
            // account or type changed, rejects the whole file. State 2 (no rows or no check values
            // at all) is accepted. A mix (state 0) is rejected after logging each row's value.
            int state = GetFutnState(list);
            if (state == 1)
            {
                foreach (var item in list)
                {
                    if (GetTradeType(this.SecuUser.FundAccount, item.FundAccount, item.UserType) != item.Futn)
                    {
                        return false;
                    }
                }
                return true;
            }
            if (state == 2)
            {
                return true;
            }
            foreach (var item in list)
            {
                LogHelper.LogInfo(string.Format("{0}:{1}", item.FundAccount, item.Futn), null);
            }
            return false;
        }

        /// <summary>
        /// 检查账户校验码状态
        /// </summary>
        /// <param name="list"></param>
        /// <returns>0 部分缺失，1 全部存在，2 全部缺失或无账户</returns>
        private int GetFutnState(List<MultiAccountInfo> list)
        {
            // Null or empty lists count as state 2. Example: check values [x, null] leave allEmpty
            // false after the first row and allSet false after the second, so the loop returns 0.
            // With [null, null], allSet ends false and 2 is returned.
            if (list == null || list.Count == 0)
            {
                LogHelper.LogInfo("账户数据为空", "MultiAccountVerify");
                return 2;
            }
            bool allEmpty = true;
            bool allSet = true;
            foreach (var item in list)
            {
                if (item.Futn == null)
                {
                    allSet = false;
                }
                else
                {
                    allEmpty = false;
                }
                if (!allEmpty && !allSet)
                {
                    LogHelper.LogInfo("账户校验码部分缺失", "MultiAccountVerify");
                    return 0;
                }
            }
            if (allSet)
            {
                LogHelper.LogInfo("账户校验码完整", "MultiAccountVerify");
                return 1;
            }
            LogHelper.LogInfo("账户校验码缺失", "MultiAccountVerify");
            return 2;
        }

        /// <summary>
        /// 设置账户是否是主账户
        /// </summary>
        /// <param name="a"></param>
        private void SetIsMainAccount(MultiAccountInfo a)
        {
            // Only ever sets the flag to true, when the row's fund account equals the global user
            // of the same type; it never clears it.
            var item = GetUserByType(a.UserType);
            if (item != null && item.FundAccount == a.FundAccount)
            {
                a.IsMainAccount = true;
            }
        }

        /// <summary>
        /// 获取账户昵称
        /// </summary>
        /// <param name="a"></param>
        private void GetClientName(MultiAccountInfo a)
        {
            // Performs the same copy as SyncLoginedAccount but leaves the status unchanged.
            var user = MultiAccountService.GetUser(a.UserType, a.FundAccount);
            if (user != null)
            {
                a.NodeType = user.NodeType;
                if (string.IsNullOrEmpty(a.AccountName))
                {
                    a.AccountName = user.ClientName;
                }
                SetEClientRight(a, user);
            }
        }

        /// <summary>
        /// 设置账户电子渠道权限开通状态
        /// </summary>
        /// <param name="a"></param>
        /// <param name="user"></param>
        private void SetEClientRight(MultiAccountInfo a, User user)
        {
            // Only Wde and Wan sessions get a value, from a substring check for "58" in
            // ClientRights. Other node types keep their previous value, and empty rights clear it
            // for every type.
            if (!string.IsNullOrEmpty(user.ClientRights))
            {
                if (user.NodeType == NodeType.Wde || user.NodeType == NodeType.Wan)
                {
                    a.HasEClentRight = user.ClientRights.Contains("58") ? "已开通" : "未开通";
                }
            }
            else
            {
                a.HasEClentRight = "";
            }
        }

        /// <summary>
        /// 获取用户
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private User GetUserByType(UserType a)
        {
            // Credit and option users are cast with as, so a global object of another type yields
            // null, just like an unknown account type.
            if (a == UserType.Secu)
            {
                return this.Global.SecuUser;
            }
            if (a == UserType.Credit)
            {
                return this.Global.CreUser as User;
            }
            if (a == UserType.Option)
            {
                return this.Global.OptionUser as User;
            }
            return null;
        }

        /// <summary>
        /// 为账户加载添加主账户
        /// </summary>
        private void AppendMainAccount(UserType a)
        {
            // A main user already in the list is only flagged, and in user-group mode its password
            // is also taken from the global user. When absent, user-group mode adds nothing;
            // otherwise a new Logined row is built from the global user.
            var user = GetUserByType(a);
            if (user != null)
            {
                var ret = this.Accounts.FirstOrDefault(s => s.FundAccount == user.FundAccount && s.UserType == a);
                if (ret != null)
                {
                    ret.IsMainAccount = true;
                    if (this.IsCheckUserGroup) //如果是用户组查询，优先加载用户信息
                    {
                        string password = user.Password;
                        if (this.Global.IsEncryPW)
                        {
                            // When the global password is marked encrypted, it is Base64-decoded
                            // and read with the system default encoding.
                            byte[] bytes = Convert.FromBase64String(password);
                            password = Encoding.Default.GetString(bytes);
                        }
                        ret.Password = password;
                    }
                    return;
                }

                if (this.IsCheckUserGroup)
                {
                    return;
                }

                string decodedPassword = user.Password;
                if (this.Global.IsEncryPW)
                {
                    byte[] bytes = Convert.FromBase64String(decodedPassword);
                    decodedPassword = Encoding.Default.GetString(bytes);
                }
                var mainAccount = new MultiAccountInfo()
                {
                    UserType = a,
                    NodeType = user.NodeType,
                    FundAccount = user.FundAccount,
                    Password = decodedPassword,
                    IsMainAccount = true,
                    AccountName = user.ClientName,
                    AccountStatus = AccountStatus.Logined
                };
                SetEClientRight(mainAccount, user);
                this.SortAccounts(mainAccount);
            }
        }


        public void SortAccounts(MultiAccountInfo account)
        {
            // Adds by rebuilding: copy, append, sort by UserType enum order then FundAccount, and
            // assign a new collection on the UI thread. Duplicates are not checked here.
            var infos = this.Accounts.ToList();
            infos.Add(account);
            infos = infos.OrderBy(e => e.UserType).ThenBy(e => e.FundAccount).ToList();
            Execute.OnUIThread(() =>
            {
                this.Accounts = new ObservableCollection<MultiAccountInfo>(infos);
            });
        }

        /// <summary>
        /// 计算账户校验码
        /// </summary>
        /// <param name="loginAccount">登录账户</param>
        /// <param name="fundAccount">资金账户</param>
        /// <param name="userType">账户类型</param>
        /// <returns></returns>
        private string GetTradeType(string loginAccount, string fundAccount, UserType userType)
        {
            // Fills a fixed template with the main login account and the type name joined to the
            // fund account, hashes its UTF-8 bytes with MD5 and returns lowercase hex, always 32
            // characters (16 bytes, two digits each). Example: type Secu and fund account 100 put
            // "Secu100" into the second slot.
            string source = string.Format("{0}:;::/:{1}", loginAccount, userType.ToString() + fundAccount);
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(source);
                byte[] targetData = md5.ComputeHash(bytes);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < targetData.Length; i++)
                {
                    sb.Append(targetData[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        #endregion

        #region 账户方法

        /// <summary>
        /// 保存账户
        /// </summary>
        private void SaveAccountData()
        {
            // Mutates the live rows before writing. Status is reset, remark and main flag are
            // cleared, the check value is computed for the current main account, and non-empty
            // passwords are encrypted, matching what Verify and the Decrypt step in
            // LoadMultiAccountAsync expect on the next open.
            foreach (var item in Accounts)
            {
                item.AccountStatus = AccountStatus.UnLogined;
                item.Remark = string.Empty;
                item.IsMainAccount = false;
                item.Futn = GetTradeType(this.SecuUser.FundAccount, item.FundAccount, item.UserType);
                if (!string.IsNullOrEmpty(item.Password))
                {
                    item.Password = LicenseHelper.Encrypt(item.Password);
                }
            }
            var filename = string.Format("MultiAccount_{0}.json", SecuUser.FundAccount);
            DataHelper.SaveUserJsonData<ObservableCollection<MultiAccountInfo>>(filename, this.Accounts, TypeNameHandling.None);
        }

        /// <summary>
        /// 加载配置中的信用账户
        /// </summary>
        private void HasCredit()
        {
            // The config item is keyed by the main fund account. A credit row is added only when
            // both account and password attributes are non-empty and no credit row with that
            // account exists. It is added directly, not through SortAccounts, so it is appended
            // unsorted.
            var conf = this.Global.UserConfig.GetItem(string.Format("MulAccountConfig_{0}", Global.SecuUser.FundAccount));
            if (conf != null)
            {
                var fundAccount = conf.GetAttribute("creuser");
                var pwd = conf.GetAttribute("crepwd");
                if (!string.IsNullOrEmpty(fundAccount) && !string.IsNullOrEmpty(pwd))
                {
                    var account = this.Accounts.FirstOrDefault(s => s.FundAccount == fundAccount && s.UserType == UserType.Credit);
                    if (account == null)
                    {
                        account = new MultiAccountInfo()
                        {
                            FundAccount = fundAccount,
                            Password = pwd,
                            UserType = UserType.Credit,
                            AccountStatus = AccountStatus.UnLogined
                        };
                        this.Accounts.Add(account);
                    }
                }
            }
        }

        /// <summary>
        /// 加载配置中的期权账户
        /// </summary>
        private void HasOption()
        {
            // Works like HasCredit, using the option attributes and the Option type.
            var conf = this.Global.UserConfig.GetItem(string.Format("MulAccountConfig_{0}", Global.SecuUser.FundAccount));
            if (conf != null)
            {
                var fundAccount = conf.GetAttribute("optionuser");
                var pwd = conf.GetAttribute("optionpwd");
                if (!string.IsNullOrEmpty(fundAccount) && !string.IsNullOrEmpty(pwd))
                {
                    var account = this.Accounts.FirstOrDefault(s => s.FundAccount == fundAccount && s.UserType == UserType.Option);
                    if (account == null)
                    {
                        account = new MultiAccountInfo()
                        {
                            FundAccount = fundAccount,
                            Password = pwd,
                            UserType = UserType.Option,
                            AccountStatus = AccountStatus.UnLogined
                        };
                        this.Accounts.Add(account);
                    }
                }
            }
        }

        /// <summary>
        /// 单个账户登录交易接口
        /// </summary>
        private async Task<TradeApi.Reply> LoginAccount(MultiAccountInfo a, bool agreementFlag = true)
        {
            // Dispatches on account type to LoginHelper, and the secu login also passes the main
            // user's SysnodeId. Type None or any other value returns a 999 error reply, which
            // callers treat as a failed login.
            if (a.UserType == UserType.Secu)
            {
                return await LoginHelper.SecuLogin(a.FundAccount, a.Password, string.Empty, this.SecuUser.SysnodeId, true, agreementFlag);
            }
            if (a.UserType == UserType.Credit)
            {
                return await LoginHelper.CreditLogin(a.FundAccount, a.Password, true, agreementFlag, 0);
            }
            if (a.UserType == UserType.Option)
            {
                return await LoginHelper.OptionLogin(a.FundAccount, a.Password, true, agreementFlag);
            }
            return new Reply(999, "账户类型错误!");
        }

        #endregion
    }
}
