/*
 * Backs a dialog that asks for the login password of an existing multi-account entry. The
 * constructor applies the password length setting, offers the three user types, preselects the
 * entry's type and copies its fund account, so Password is the only field left to fill. OK
 * requires a non-empty password, then sets DialogResult to true and closes. Cancel sets it to
 * false and closes. Either way, the entered values stay on this object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class MultiAccountPasswordAddViewModel: Plugin
    {
        public MultiAccountPasswordAddViewModel(MultiAccountInfo account)
        {
            // 是否存在密码长度限制选项
            IsPasswordLengthLimit = !string.IsNullOrEmpty(SettingService.Read<string>("Trade.PasswordLength")) ? true : false;
            // With the setting "8", PasswordMaxLength becomes 8. A non-numeric value makes
            // int.Parse throw out of the constructor, and an empty setting leaves
            // PasswordMaxLength unset.
            if (IsPasswordLengthLimit)
            {
                PasswordMaxLength = int.Parse(SettingService.Read<string>("Trade.PasswordLength"));
            }

            // 交易类型
            UserTypes = new List<UserType>();
            // All three types are offered regardless of rights, since the account already exists.
            UserTypes.Add(UserType.Secu);
            UserTypes.Add(UserType.Credit);
            UserTypes.Add(UserType.Option);
            // If account.UserType is not in the list, FirstOrDefault yields the enum's default
            // value rather than throwing.
            UserType = UserTypes.FirstOrDefault(a => a == account.UserType);

            // The fund account comes from the existing entry; only the password is entered here.
            FundAccount = account.FundAccount;
        }

        /// <summary>
        /// Holds the three types added in the constructor.
        /// </summary>
        public List<UserType> UserTypes
        {
            get { return GetValue(() => UserTypes); }
            set { SetValue(() => UserTypes, value); }
        }

        public UserType UserType
        {
            get { return GetValue(() => UserType); }
            set { SetValue(() => UserType, value); }
        }

        /// <summary>
        /// Copied from the given account in the constructor; neither command changes it.
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public string Password
        {
            get { return GetValue(() => Password); }
            set { SetValue(() => Password, value); }
        }

        /// <summary>
        /// Stays null until OK or Cancel runs.
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public bool IsPasswordLengthLimit
        {
            get { return GetValue(() => IsPasswordLengthLimit); }
            set { SetValue(() => IsPasswordLengthLimit, value); }
        }

        public int PasswordMaxLength
        {
            get { return GetValue(() => PasswordMaxLength); }
            set { SetValue(() => PasswordMaxLength, value); }
        }

        public ICommand OkCommand
        {
            get
            {
                // Each read of OkCommand builds a new command object.
                return new DelegateCommand(() =>
                {
                    // Only emptiness is checked; the length limit is left to the bound input, not
                    // enforced here.
                    if (string.IsNullOrEmpty(Password))
                    {
                        MessageBox.Info("登录密码不可以为空.", "增加账户");
                        Focus(() => Password);
                        return;
                    }

                    // DialogResult is assigned before TryClose, so it already holds true when the
                    // window closes.
                    DialogResult = true;
                    TryClose();
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Cancel does not clear Password or FundAccount.
                    DialogResult = false;
                    TryClose();
                });
            }
        }
    }
}
