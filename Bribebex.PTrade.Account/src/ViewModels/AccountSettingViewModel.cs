/*
 * Binds a settings page in which the user enters extra fund accounts and their passwords, and
 * keeps them in the user configuration. The accounts are Futu, option, credit and swap. ReadConfig
 * fills the bound properties from a ConfigItem keyed by the current SecuUser.FundAccount, and
 * SaveConfig writes them back to that item. Passwords pass through LicenseHelper.Decrypt when
 * loaded and through LicenseHelper.Encrypt when stored. Global.HasOptionRight,
 * Global.HasCreditRight and IsShowSwapAccount decide which groups are loaded, validated and saved.
 * The same flags decide which groups Validate checks.
 */
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// Exported to MEF under the contract name "AccountSettingViewModel" as an IConfigPlugin.
    /// Because of NonShared, every import gets a new instance, so the constructor re-reads the
    /// password-length setting each time.
    /// </summary>
    [Export("AccountSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AccountSettingViewModel : ConfigPlugin
    {

        /// <summary>
        /// This is the only account group that no right gates: ReadConfig, SaveConfig and Validate
        /// always handle it.
        /// </summary>
        public string FutuFundAccount
        {
            get { return GetValue(() => FutuFundAccount); }
            set { SetValue(() => FutuFundAccount, value); }
        }

        public string FutuPassword
        {
            get { return GetValue(() => FutuPassword); }
            set { SetValue(() => FutuPassword, value); }
        }

        /// <summary>
        /// 期权资金账户
        /// </summary>
        public string OptionFundAccount
        {
            get { return GetValue(() => OptionFundAccount); }
            set { SetValue(() => OptionFundAccount, value); }
        }
        /// <summary>
        /// 期权密码
        /// </summary>
        public string OptionPassword
        {
            get { return GetValue(() => OptionPassword); }
            set { SetValue(() => OptionPassword, value); }
        }
        /// <summary>
        /// 融资资金账户
        /// </summary>
        public string CreditFundAccount
        {
            get { return GetValue(() => CreditFundAccount); }
            set { SetValue(() => CreditFundAccount, value); }
        }
        /// <summary>
        /// 融资密码
        /// </summary>
        public string CreditPassword
        {
            get { return GetValue(() => CreditPassword); }
            set { SetValue(() => CreditPassword, value); }
        }
        /// <summary>
        /// 资金账户密码最大长度受限制
        /// </summary>
        public bool IsPasswordLengthLimit
        {
            get { return GetValue(() => IsPasswordLengthLimit); }
            set { SetValue(() => IsPasswordLengthLimit, value); }
        }
        /// <summary>
        /// 资金账户密码最大长度
        /// </summary>
        public int PasswordMaxLength
        {
            get { return GetValue(() => PasswordMaxLength); }
            set { SetValue(() => PasswordMaxLength, value); }
        }

        public string SwapFundAccount
        {
            get { return GetValue(() => SwapFundAccount); }
            set { SetValue(() => SwapFundAccount, value); }
        }

        public string SwapPassword
        {
            get { return GetValue(() => SwapPassword); }
            set { SetValue(() => SwapPassword, value); }
        }
        /// <summary>
        /// ReadConfig sets this from the menu right. It then gates loading, saving and validating
        /// the swap group, just as the Global right flags gate the option and credit groups.
        /// </summary>
        public bool IsShowSwapAccount
        {
            get { return GetValue(() => IsShowSwapAccount); }
            set { SetValue(() => IsShowSwapAccount, value); }
        }

        /// <summary>
        /// A non-empty BROKER_PWD_LEN_KEY setting turns the password length limit on. For example,
        /// a stored "8" gives IsPasswordLengthLimit true and PasswordMaxLength 8. A missing or
        /// empty setting leaves the limit off and PasswordMaxLength unset.
        /// </summary>
        public AccountSettingViewModel()
        {
            IsPasswordLengthLimit = !string.IsNullOrEmpty(SettingService.Read<string>(Constant.BROKER_PWD_LEN_KEY));
            if (IsPasswordLengthLimit)
            {
                // The setting is read a second time and must be an integer string, because
                // int.Parse converts it.
                PasswordMaxLength = int.Parse(SettingService.Read<string>(Constant.BROKER_PWD_LEN_KEY));
            }
        }

        /// <summary>
        /// When no config item exists for the current fund account, no account property is assigned
        /// and every field keeps its current value.
        /// </summary>
        public override void ReadConfig()
        {
            // This flag must be set before the item is read, since it decides below whether the
            // swap group is loaded.
            IsShowSwapAccount = RightHelper.HasMenuRight(Constant.PC_SWAP_TRADE, Constant.MENU_TRADE);
            // The key combines LOCAL with the logged-in fund account, so each fund account on this
            // machine has its own item. SaveConfig builds the identical key, so a save can be read
            // back.
            string accountKey = string.Format(Constant.USERTYPE_ACCOUNT, Constant.LOCAL, SecuUser.FundAccount);
            ConfigItem item = Global.UserConfig.GetItem(accountKey);
            if (item != null)
            {
                FutuFundAccount = item.GetAttribute(Constant.FUTU_FUND_ACCOUNT_KEY);
                // A password is decrypted only when its account is non-empty, so a password stored
                // without an account is never loaded.
                if (!string.IsNullOrEmpty(FutuFundAccount))
                {
                    string encryptPassword = item.GetAttribute(Constant.FUTU_PASSWORD_KEY);
                    if (!string.IsNullOrEmpty(encryptPassword))
                    {
                        FutuPassword = LicenseHelper.Decrypt(encryptPassword);
                    }
                }
                // Without the option right, neither option attribute is read, and the option
                // properties keep their current values.
                if (Global.HasOptionRight)
                {
                    OptionFundAccount = item.GetAttribute(Constant.OPTION_FUND_ACCOUNT_KEY);
                    if (!string.IsNullOrEmpty(OptionFundAccount))
                    {
                        string encryptPassword = item.GetAttribute(Constant.OPTION_PASSWORD_KEY);
                        if (!string.IsNullOrEmpty(encryptPassword))
                        {
                            OptionPassword = LicenseHelper.Decrypt(encryptPassword);
                        }
                    }
                }
                if (Global.HasCreditRight)
                {
                    CreditFundAccount = item.GetAttribute(Constant.CREDIT_FUND_ACCOUNT_KEY);
                    if (!string.IsNullOrEmpty(CreditFundAccount))
                    {
                        string encryptPassword = item.GetAttribute(Constant.CREDIT_PASSWORD_KEY);
                        if (!string.IsNullOrEmpty(encryptPassword))
                        {
                            CreditPassword = LicenseHelper.Decrypt(encryptPassword);
                        }
                    }
                }
                // Relies on IsShowSwapAccount, which was set at the top of this method.
                if (IsShowSwapAccount)
                {
                    SwapFundAccount = item.GetAttribute(Constant.SWAP_FUND_ACCOUNT_KEY);
                    if (!string.IsNullOrEmpty(SwapFundAccount))
                    {
                        string encryptPassword = item.GetAttribute(Constant.SWAP_PASSWORD_KEY);
                        if (!string.IsNullOrEmpty(encryptPassword))
                        {
                            SwapPassword = LicenseHelper.Decrypt(encryptPassword);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every group follows the same rule: a non-empty account stores the account and its
        /// encrypted password, and an empty account clears both attributes to null.
        /// </summary>
        public override void SaveConfig()
        {
            string accountKey = string.Format(Constant.USERTYPE_ACCOUNT, Constant.LOCAL, SecuUser.FundAccount);
            // SetItem runs before GetItem, so an item exists for this key even on the first save
            // and the later SetAttribute calls have a target.
            Global.UserConfig.SetItem(accountKey, SecuUser.FundAccount);
            ConfigItem item = Global.UserConfig.GetItem(accountKey);
            if (!string.IsNullOrEmpty(FutuFundAccount))
            {
                item.SetAttribute(Constant.FUTU_FUND_ACCOUNT_KEY, FutuFundAccount);
                // Validate refuses a non-empty account with an empty password. So once it has
                // passed, only a non-empty password reaches Encrypt here.
                item.SetAttribute(Constant.FUTU_PASSWORD_KEY, LicenseHelper.Encrypt(FutuPassword));
            }
            else
            {
                item.SetAttribute(Constant.FUTU_FUND_ACCOUNT_KEY, null);
                item.SetAttribute(Constant.FUTU_PASSWORD_KEY, null);
            }
            // When the right is missing, the stored option attributes are neither written nor
            // cleared, and whatever an earlier save stored stays in the item.
            if (Global.HasOptionRight)
            {
                if (!string.IsNullOrEmpty(OptionFundAccount))
                {
                    item.SetAttribute(Constant.OPTION_FUND_ACCOUNT_KEY, OptionFundAccount);
                    item.SetAttribute(Constant.OPTION_PASSWORD_KEY, LicenseHelper.Encrypt(OptionPassword));
                }
                else
                {
                    item.SetAttribute(Constant.OPTION_FUND_ACCOUNT_KEY, null);
                    item.SetAttribute(Constant.OPTION_PASSWORD_KEY, null);
                }
            }
            if (Global.HasCreditRight)
            {
                if (!string.IsNullOrEmpty(CreditFundAccount))
                {
                    item.SetAttribute(Constant.CREDIT_FUND_ACCOUNT_KEY, CreditFundAccount);
                    item.SetAttribute(Constant.CREDIT_PASSWORD_KEY, LicenseHelper.Encrypt(CreditPassword));
                }
                else
                {
                    item.SetAttribute(Constant.CREDIT_FUND_ACCOUNT_KEY, null);
                    item.SetAttribute(Constant.CREDIT_PASSWORD_KEY, null);
                }
            }
            // IsShowSwapAccount is assigned only in ReadConfig, so here it carries the value from
            // the last read.
            if (IsShowSwapAccount)
            {
                if (!string.IsNullOrEmpty(SwapFundAccount))
                {
                    item.SetAttribute(Constant.SWAP_FUND_ACCOUNT_KEY, SwapFundAccount);
                    item.SetAttribute(Constant.SWAP_PASSWORD_KEY, LicenseHelper.Encrypt(SwapPassword));
                }
                else
                {
                    item.SetAttribute(Constant.SWAP_FUND_ACCOUNT_KEY, null);
                    item.SetAttribute(Constant.SWAP_PASSWORD_KEY, null);
                }
            }
        }

        /// <summary>
        /// Checks the groups in a fixed order: Futu, option, credit, swap. It stops at the first
        /// account that has no password, shows one warning, moves focus to that password field and
        /// returns false. An empty account always passes, because saving it just clears the group.
        /// </summary>
        public override bool Validate()
        {
            if (!string.IsNullOrEmpty(FutuFundAccount) && string.IsNullOrEmpty(FutuPassword))
            {
                MessageBox.Warn("请输入富途资金账户密码", "提示");
                Focus(() => FutuPassword);
                return false;
            }
            // This uses the same right checks as ReadConfig and SaveConfig, so a group that is
            // hidden by rights can never block validation.
            if (Global.HasOptionRight)
            {
                if (!string.IsNullOrEmpty(OptionFundAccount) && string.IsNullOrEmpty(OptionPassword))
                {
                    MessageBox.Warn("请输入期权资金账户密码", "提示");
                    Focus(() => OptionPassword);
                    return false;
                }
            }
            if (Global.HasCreditRight)
            {
                if (!string.IsNullOrEmpty(CreditFundAccount) && string.IsNullOrEmpty(CreditPassword))
                {
                    MessageBox.Warn("请输入融资资金账户密码", "提示");
                    Focus(() => CreditPassword);
                    return false;
                }
            }
            if (IsShowSwapAccount)
            {
                if (!string.IsNullOrEmpty(SwapFundAccount) && string.IsNullOrEmpty(SwapPassword))
                {
                    MessageBox.Warn("请输入换股资金账户密码", "提示");
                    Focus(() => SwapPassword);
                    return false;
                }
            }
            // Reached only when every visible group with an account also has a password.
            return true;
        }
    }
}
