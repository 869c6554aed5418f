/*
 * Lets the user change the trading password of one account chosen from the accounts of the current
 * session. It is exported through MEF as a non-shared config plugin. OnOpened builds the account
 * list and sets the selection unless InitFutuUser has already supplied a single futures account.
 * For the selected account, the stored current password is kept in _password. The modify command
 * checks the typed fields against each other and against _password, then sends a request through
 * the API that matches the account type. On success it updates the stored password and may restart
 * the application.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;

using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Account.ViewModels
{
    [Export("PasswordModViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PasswordModViewModel : ConfigPlugin
    {
        #region 私有变量

        /// <summary>
        /// 当前密码
        /// </summary>
        private string _password;

        /// <summary>
        /// Set only by InitFutuUser. When true, OnOpened skips InitUsers and selection changes
        /// leave _password alone, so the one futures account stays in use.
        /// </summary>
        private bool _isFutuUser;

        /// <summary>
        /// The futures user passed to InitFutuUser. ModifyFutuPassword sends with it instead of the
        /// FutuUser property when _isFutuUser is set.
        /// </summary>
        private FutuUser _futuUser;

        /// <summary>
        /// Function number for the Secu and Credit modify requests. OnOpened sets it from a boolean
        /// setting: 362102 when that setting is true, 362101 otherwise. Those two requests
        /// therefore depend on OnOpened having run.
        /// </summary>
        private int _modifyPwdFunctionNo;
        #endregion

        #region 公共属性
        /// <summary>
        /// Entries shown in the account selector. Only InitUsers and InitFutuUser fill it, and they
        /// only append to it.
        /// </summary>
        public ObservableCollection<AccountInfo> AccountInfos
        {
            get { return GetValue<ObservableCollection<AccountInfo>>(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        /// <summary>
        /// Selected entry. Its AccountType chooses the validation rules and the modify branch, and
        /// its Account is the key used to look up the user.
        /// </summary>
        public AccountInfo AccountInfo
        {
            get { return GetValue<AccountInfo>(() => AccountInfo); }
            set { SetValue(() => AccountInfo, value); }
        }

        public string OldPassword
        {
            get { return GetValue<string>(() => OldPassword); }
            set { SetValue(() => OldPassword, value); }
        }

        public string NewPassword
        {
            get { return GetValue<string>(() => NewPassword); }
            set { SetValue(() => NewPassword, value); }
        }

        public string ReNewPassword
        {
            get { return GetValue<string>(() => ReNewPassword); }
            set { SetValue(() => ReNewPassword, value); }
        }

        /// <summary>
        /// Runs after a successful change for every type except OTCOperator. It is called after the
        /// stored password has been updated and before the restart prompt. The forced-update path
        /// returns before reaching it.
        /// </summary>
        public Action SuccessAction { get; set; }

        /// <summary>
        /// 密码长度是否限制, 根据配置配置passwordFor.Length == 0时以及该值为false时，自然不限制密码长度，否则限制
        /// </summary>
        public bool IsPasswordLengthLimit
        {
            get { return GetValue<bool>(() => IsPasswordLengthLimit); }
            set { SetValue(() => IsPasswordLengthLimit, value); }
        }

        /// <summary>
        /// 密码长度最大值 
        /// </summary>
        public int PasswordMaxLength
        {
            get { return GetValue<int>(() => PasswordMaxLength); }
            set { SetValue(() => PasswordMaxLength, value); }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// A non-empty "PasswordFor8" setting turns the length limit on and is parsed as the
        /// maximum. For example, "8" gives PasswordMaxLength 8. A null or empty value leaves the
        /// limit off and the maximum at 0. Text that is not an integer makes int.Parse throw here.
        /// </summary>
        public PasswordModViewModel()
        {
            IsPasswordLengthLimit = !string.IsNullOrEmpty(SettingService.Read<string>("PasswordFor8"));
            if (IsPasswordLengthLimit)
            {
                PasswordMaxLength = int.Parse(SettingService.Read<string>("PasswordFor8"));
            }
            AccountInfos = new ObservableCollection<AccountInfo>();
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// The function number is read here on every open, before any request can be sent.
        /// </summary>
        public override void OnOpened()
        {
            this.FocusedElement = FocusedElement.OldPassword;
            _modifyPwdFunctionNo = SettingService.Read<bool>("OtEAAaOJJ3: IsOpenCRM") ? 362102 : 362101;
            if (!_isFutuUser)
            {
                InitUsers();
            }
        }

        /// <summary>
        /// Each read of this property builds a new AsyncCommand around OnModifyPasswordCommand.
        /// </summary>
        public ICommand ModifyPasswordCommand
        {
            get
            {
                return new AsyncCommand(this.OnModifyPasswordCommand);
            }
        }

        public ICommand AccountSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand(this.OnAccountSelectionChangedCommand);
            }
        }

        /// <summary>
        /// Reloads _password for the newly selected entry. Futures entries take it from the
        /// FutuUser property, and other types look up the user through MultiAccountService by type
        /// and account. In futures-only mode nothing changes.
        /// </summary>
        public void OnAccountSelectionChangedCommand()
        {
            if (!_isFutuUser)
            {
                var user = AccountInfo.AccountType == UserType.Futu ? FutuUser : MultiAccountService.GetUser(AccountInfo.AccountType, AccountInfo.Account);
                _password = user.Password;
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Checks run in a fixed order: old password empty, new password empty, repeated password
        /// empty, new and repeated password different, old password wrong, new password equal to
        /// old, then the weak-password rule. The first failing check warns, moves focus to the
        /// field at fault and returns. Only one problem is reported per click, and nothing is sent
        /// until all checks pass.
        /// </summary>
        private async Task OnModifyPasswordCommand()
        {
            if (string.IsNullOrEmpty(this.OldPassword))
            {
                MessageBox.Warn("当前密码不能为空", "系统提示");
                this.FocusedElement = FocusedElement.OldPassword;
                return;
            }

            if (string.IsNullOrEmpty(this.NewPassword))
            {
                MessageBox.Warn("新密码不能为空", "系统提示");
                this.FocusedElement = FocusedElement.NewPassword;
                return;
            }
            if (string.IsNullOrEmpty(this.ReNewPassword))
            {
                MessageBox.Warn("重复密码不能为空", "系统提示");
                this.FocusedElement = FocusedElement.ReNewPassword;
                return;
            }

            if (this.NewPassword != this.ReNewPassword)
            {
                MessageBox.Warn("新密码与重复密码不一致", "系统提示");
                this.FocusedElement = FocusedElement.ReNewPassword;
                return;
            }

            // When IsEncryPW is set, _password holds Base64 of the Encoding.Default bytes, so it
            // is decoded before comparing. For example, "abc" is stored as "YWJj", and typing
            // "abc" matches after decoding.
            if (Global.IsEncryPW)
            {
                var bytes = Convert.FromBase64String(_password);
                var confirmPwd = Encoding.Default.GetString(bytes);
                if (this.OldPassword != confirmPwd)
                {
                    MessageBox.Warn("当前密码不正确", "系统提示");
                    this.FocusedElement = FocusedElement.OldPassword;
                    return;
                }
            }
            else
            {
                if (this.OldPassword != _password)
                {
                    MessageBox.Warn("当前密码不正确", "系统提示");
                    this.FocusedElement = FocusedElement.OldPassword;
                    return;
                }
            }

            if (this.NewPassword == this.OldPassword)
            {
                MessageBox.Warn("新密码不能与当前密码一致", "系统提示");
                this.FocusedElement = FocusedElement.NewPassword;
                return;
            }

            // The strength rule applies only to Secu and Credit accounts, and only when that
            // user's IsWeakPwdCheck flag is set. Both the rule and its error text come from
            // Global.PasswordForceUpdateInfo.
            if ((AccountInfo.AccountType == UserType.Secu || AccountInfo.AccountType == UserType.Credit))
            {
                if (MultiAccountService.GetUser(AccountInfo.AccountType, AccountInfo.Account).IsWeakPwdCheck && !Global.PasswordForceUpdateInfo.IsValidAlphanumeric(this.NewPassword))
                {
                    MessageBox.Warn(string.Format("新密码效验未通过，详情：{0}", Global.PasswordForceUpdateInfo.AlphanumericErrorMessage), "系统提示");
                    this.FocusedElement = FocusedElement.NewPassword;
                    return;
                }
            }

            // A type with no matching case leaves this fresh Reply in place, and that Reply then
            // reaches the HasError check below.
            Reply reply = new Reply();
            switch (AccountInfo.AccountType)
            {
                case UserType.Futu:
                    var st = SettingService.ReadCurrentFutureStation();
                    reply = await ModifyFutuPassword();
                    break;
                case UserType.Option:
                    reply = await ModifyOptionPassword();
                    break;
                case UserType.Credit:
                    reply = await ModifyOperationCreditPassword();
                    break;
                case UserType.Secu:
                    reply = await ModifySecuPassword();
                    break;
                case UserType.OTCSwap:
                    reply = await ModifySwapOTCPassword();
                    break;
                case UserType.OTCOperator:
                    reply = await ModifyOTCOperatorPassword();
                    break;
                // A Swap change returns a new user token. The token is copied to both this
                // SwapUser and Global.SwapUser so that later Swap calls carry it.
                case UserType.Swap:
                    reply = await ModifySwapPassword();
                    if (!reply.HasError)
                    {
                        var res = reply as Reply<SwapPwdModResponse>;
                        this.SwapUser.UserToken = res.Response.UserToken;
                        Global.SwapUser.UserToken = res.Response.UserToken;
                    }
                    break;
                default:
                    break;
            }

            // On failure the typed fields are kept and focus returns to the old password field.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "系统错误");
                this.FocusedElement = FocusedElement.OldPassword;
            }
            else
            {
                // A forced update restarts right away. This skips the stored-password update,
                // SuccessAction and the restart prompt below.
                if (Global.PasswordForceUpdateInfo.IsNeedPasswordForceUpdate)
                {
                    MessageBox.Success("修改密码成功,需要退出重新登录", "修改成功");
                    Execute.OnUIThread(() =>
                    {
                        new RestartService().Restart();
                    });
                    return;
                }
                // The OTC operator password is written to Global.OTCOperator exactly as typed,
                // without Base64. The window then closes and no restart is offered.
                if (AccountInfo.AccountType == UserType.OTCOperator)
                {
                    Global.OTCOperator.OpPassword = NewPassword;
                    MessageBox.Success("修改密码成功", "修改成功");
                    Execute.OnUIThread(() =>
                    {
                        this.CloseView();
                    });
                    return;
                }
                else
                {
                    // The password is stored in the same form that the check above reads, Base64
                    // when IsEncryPW is set. _password is updated too, so a second change in the
                    // same window is checked against the new password.
                    var password = this.NewPassword;
                    if (Global.IsEncryPW)
                    {
                        password = Convert.ToBase64String(Encoding.Default.GetBytes(this.NewPassword));
                    }
                    MultiAccountService.UpdateUserPassword(AccountInfo.AccountType, AccountInfo.Account, password);
                    this.SuccessAction?.Invoke();
                    _password = password;

                    // When the PasswordForceUpdateIsConfig setting is true, the application
                    // restarts without asking. Otherwise the user chooses whether to restart.
                    if (SettingService.Read<bool>("PasswordForceUpdateIsConfig"))
                    {
                        MessageBox.Info("密码修改成功,请牢记您新设置的密码！", "系统提示");
                        Execute.OnUIThread(() =>
                        {
                            new RestartService().Restart();
                        });
                    }
                    else if (MessageBox.Confirm("修改密码成功,是否退出重新登录？", "系统提示") == MessageBoxResult.Yes)
                    {
                        Execute.OnUIThread(() =>
                        {
                            new RestartService().Restart();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Uses the FutuUser property unless futures-only mode supplied _futuUser. No FunctionNo or
        /// AssetProp is set here.
        /// </summary>
        private async Task<Reply<ModifyPwdResponse>> ModifyFutuPassword()
        {
            var user = FutuUser;

            //修改密码的时候，以 FutuUser 为准
            if (_isFutuUser)
            {
                user = _futuUser;
            }

            var request = new ModifyPwdRequest(user)
            {
                PasswordType = '2',
                NewPassword = this.NewPassword,
            };
            Reply<ModifyPwdResponse> response = await user.Api.ModifyPwd(request);
            return response;
        }

        /// <summary>
        /// Finds the CWindow that hosts this view and closes it through its DataContext when that
        /// is a ViewAware. If neither is found, nothing happens.
        /// </summary>
        private void CloseView()
        {
            var viewAware = VisualHelper.FindVisualParent<CWindow>(this.View)?.DataContext as ViewAware;
            if (viewAware != null)
            {
                viewAware.TryClose(false);
            }
        }

        #endregion

        /// <summary>
        /// 柜台改密
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<ModifyPwdResponse>> ModifySecuPassword()
        {
            // The request is built from the stored user, so request.Password starts in stored
            // form. When IsEncryPW is set, it is decoded from Base64 to plain text before sending.
            // AssetProp '0' is the only difference from the Credit request.
            var user = MultiAccountService.GetUser(UserType.Secu, AccountInfo.Account) as SecuUser;

            var request = new ModifyPwdRequest(user)
            {
                FunctionNo = _modifyPwdFunctionNo,
                PasswordType = '2',
                NewPassword = this.NewPassword,
                AssetProp = '0',
                IsEncode = "true"
            };

            if (Global.IsEncryPW)
            {
                var bytes = Convert.FromBase64String(request.Password);
                request.Password = Encoding.Default.GetString(bytes);
            }

            return await user.Api.ModifyPwd(request);
        }
        /// <summary>
        /// operation Credit
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<ModifyPwdResponse>> ModifyOperationCreditPassword()
        {
            // Same steps as ModifySecuPassword, but with a CreUser and AssetProp '7'.
            var user = MultiAccountService.GetUser(UserType.Credit, AccountInfo.Account) as CreUser;

            var request = new ModifyPwdRequest(user)
            {
                FunctionNo = _modifyPwdFunctionNo,
                PasswordType = '2',
                NewPassword = this.NewPassword,
                AssetProp = '7',
                IsEncode = "true"
            };
            if (Global.IsEncryPW)
            {
                var bytes = Convert.FromBase64String(request.Password);
                request.Password = Encoding.Default.GetString(bytes);
            }
            return await user.Api.ModifyPwd(request);
        }

        private async Task<Reply<ModifyPwdResponse>> ModifyOptionPassword()
        {
            // Unlike Secu and Credit, this request sets no FunctionNo or AssetProp. The Base64
            // handling is the same.
            var user = MultiAccountService.GetUser(UserType.Option, AccountInfo.Account) as OptionUser;

            var request = new ModifyPwdRequest(user)
            {
                PasswordType = '2',
                NewPassword = this.NewPassword,
                IsEncode = "true"
            };

            if (Global.IsEncryPW)
            {
                var bytes = Convert.FromBase64String(request.Password);
                request.Password = Encoding.Default.GetString(bytes);
            }

            return await user.Api.ModifyPwd(request);
        }
        /// <summary>
        /// OTC改密码
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<OTCSwapModPasswordResponse>> ModifySwapOTCPassword()
        {
            // The old password comes from the typed field, not from the stored user.
            var user = MultiAccountService.GetUser(UserType.OTCSwap, AccountInfo.Account) as OTCSwapUser;
            var request = new OTCSwapModPasswordRequest(user)
            {
                Password = this.OldPassword,
                PasswordType = '2',
                NewPassword = this.NewPassword,
            };
            return await user.Api.OTCSwapModPassword(request);
        }

        /// <summary>
        /// OTC直连操作员改密码
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<OTCOperatorModPwdResponse>> ModifyOTCOperatorPassword()
        {
            // A new OTCApi is created for each call and takes its node id from SecuUser. The
            // selected entry's Account is used as the operator number.
            var api = new OTCApi();
            api.SysNodeId = SecuUser.SysnodeId;
            var request = new OTCOperatorModPwdRequest(SecuUser)
            {
                OperatorNo = AccountInfo.Account,
                OpPassword = this.OldPassword,
                NewPassword = this.NewPassword
            };
            return await api.OTCOperatorModPwd(request);
        }

        /// <summary>
        /// Swap通改密码
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SwapPwdModResponse>> ModifySwapPassword()
        {
            // A new SwapApi is created for each call. The request carries the current token
            // together with the typed old and new passwords.
            var api = new SwapApi();
            var request = new SwapPwdModRequest(SwapUser)
            {
                UserToken = SwapUser.UserToken,
                OldPassword = this.OldPassword,
                NewPassword = this.NewPassword
            };
            return await api.SwapPwdMod(request);
        }

        /// <summary>
        /// Sets up futures-only mode with a single entry, selected at once, and that user's
        /// password as the stored one. It has to run before OnOpened for OnOpened to skip
        /// InitUsers.
        /// </summary>
        public void InitFutuUser(FutuUser user)
        {
            _isFutuUser = true;
            _futuUser = user;
            var acc = new AccountInfo
            {
                AccountType = UserType.Futu,
                AccountTypeName = "期货",
                Account = user.FundAccount
            };

            AccountInfos.Add(acc);
            AccountInfo = acc;
            _password = user.Password;
        }

        /// <summary>
        /// Picks the first case that applies: an OTC swap user, OTC direct mode, or a Swap user
        /// whose node type is OTCOperator or OnlyOTC. Each of these adds one entry and selects it.
        /// Otherwise the list is built from all logged-in users.
        /// </summary>
        private void InitUsers()
        {
            if (this.OTCSwapUser != null)
            {
                AccountInfos.Add(new AccountInfo()
                {
                    AccountType = UserType.OTCSwap,
                    AccountTypeName = "互换通OTC",
                    Account = this.OTCSwapUser.FundAccount
                });
                this.AccountInfo = AccountInfos[0];
                _password = this.OTCSwapUser.Password;
            }
            else if (Global.IsOTCDirectMode)
            {
                AccountInfos.Add(new AccountInfo()
                {
                    AccountType = UserType.OTCOperator,
                    AccountTypeName = "OTC直连",
                    Account = Global.OTCOperator.OperatorNo
                });
                this.AccountInfo = AccountInfos[0];
                _password = Global.OTCOperator.OpPassword;
            }
            else if (SwapUser != null && (SwapUser.SwapNodeType == SwapNodeType.OTCOperator || SwapUser.SwapNodeType == SwapNodeType.OnlyOTC))
            {
                AccountInfos.Add(new AccountInfo()
                {
                    AccountType = UserType.Swap,
                    AccountTypeName = "互换通",
                    Account = this.SwapUser.FundAccount
                });
                this.AccountInfo = AccountInfos[0];
                _password = this.SwapUser.Password;
            }
            else
            {
                // Entries are added in this order: counter users, then the futures user, then
                // credit users, then option users. For example, two Secu users and one Option user
                // give indexes 0, 1 and 2, and index 0 is selected by default.
                var secuUsers = MultiAccountService.Instance.MultiSecuUsers.ToList();
                secuUsers.ForEach(u => { AccountInfos.Add(new AccountInfo() { AccountType = UserType.Secu, AccountTypeName = "柜台", Account = u.FundAccount }); });

                if (this.FutuUser != null)
                {
                    AccountInfos.Add(new AccountInfo()
                    {
                        AccountType = UserType.Futu,
                        AccountTypeName = "期货",
                        Account = this.FutuUser.FundAccount
                    });
                }

                //创信
                var creUsers = MultiAccountService.Instance.MultiCreUsers.ToList();
                creUsers.ForEach(u => { AccountInfos.Add(new AccountInfo() { AccountType = UserType.Credit, AccountTypeName = "创信", Account = u.FundAccount }); });

                var optionUsers = MultiAccountService.Instance.MultiOptionUsers.ToList();
                optionUsers.ForEach(u => { AccountInfos.Add(new AccountInfo() { AccountType = UserType.Option, AccountTypeName = "期权", Account = u.FundAccount }); });

                if (AccountInfos.Count > 0)
                {
                    // 密码强制过期/必须改密码 优先显示对应资金账户
                    if (Global.PasswordForceUpdateInfo.IsNeedPasswordForceUpdate)
                    {
                        // Selects the entry whose type and account match the forced-update
                        // account. The password is loaded only for Secu and Credit matches. Other
                        // types keep the earlier _password, and with no match AccountInfo becomes
                        // null.
                        AccountInfo = AccountInfos.FirstOrDefault(A => A.AccountType == Global.PasswordForceUpdateInfo.AccountType && A.Account == Global.PasswordForceUpdateInfo.Account);
                        if (AccountInfo != null)
                        {
                            if (Global.PasswordForceUpdateInfo.AccountType == UserType.Secu)
                            {
                                _password = secuUsers.Find(A => A.FundAccount == AccountInfo.Account).Password;
                            }
                            else if (Global.PasswordForceUpdateInfo.AccountType == UserType.Credit)
                            {
                                _password = creUsers.Find(A => A.FundAccount == AccountInfo.Account).Password;
                            }
                        }
                    }
                    else
                    {
                        // With no forced update, the first entry is selected, and its password is
                        // looked up as for a selection change.
                        AccountInfo = AccountInfos[0];
                        OnAccountSelectionChangedCommand();
                    }
                }
            }
        }
    }
}
