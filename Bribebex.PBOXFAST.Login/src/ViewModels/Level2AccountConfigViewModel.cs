/*
 * Handles the Level2 account settings page. It reads the enable flag, account and encrypted
 * password from the Level2Account user config item, requires both fields when Level2 is enabled,
 * and writes them back with the password encrypted.
 */
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Bribebex.License;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    public class Level2AccountConfigViewModel : ConfigPlugin
    {
        public bool IsEnableLevel2
        {
            get { return GetValue(() => IsEnableLevel2); }
            set { SetValue(() => IsEnableLevel2, value); }
        }

        public string Account
        {
            get { return GetValue(() => Account); }
            set { SetValue(() => Account, value); }
        }

        public string Password
        {
            get { return GetValue(() => Password); }
            set { SetValue(() => Password, value); }
        }

        public Level2AccountConfigViewModel()
        {
            Title = "L2账户";
        }

        public override void ReadConfig()
        {
            ConfigItem item = Global.UserConfig.GetItem("Level2Account");
            if (item != null)
            {
                // The flag falls back to false when the stored value cannot be read as a bool.
                IsEnableLevel2 = ObjectHelper.CastTo<bool>(item.GetAttribute("IsEnableLevel2"), false);
                Account = item.GetAttribute("Account");
                // Account and Password are read only when the Level2Account item exists; otherwise
                // they keep their current values.
                Password = LicenseHelper.Decrypt(item.GetAttribute("Password"));
            }
        }

        public override bool Validate()
        {
            if (IsEnableLevel2)
            {
                // Empty fields are rejected only while Level2 is enabled. A disabled account saves
                // with blanks.
                if (string.IsNullOrEmpty(Account) || string.IsNullOrEmpty(Password))
                {
                    MessageBox.Error("Level2账户不能为空", "提示");
                    return false;
                }
            }

            return true;
        }

        public override void SaveConfig()
        {
            ConfigItem item = Global.UserConfig["Level2Account"];

            item.SetAttribute("IsEnableLevel2", IsEnableLevel2.ToString());
            item.SetAttribute("Account", Account);
            // A null password is stored as null rather than being passed to Encrypt.
            item.SetAttribute("Password", Password == null ? null : LicenseHelper.Encrypt(Password));
        }
    }
}
