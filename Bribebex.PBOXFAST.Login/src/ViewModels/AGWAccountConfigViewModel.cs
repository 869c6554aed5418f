using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.License;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    /// 账号配置界面
    /// </summary>
    public class AGWAccountConfigViewModel : ConfigPlugin
    {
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

        public AGWAccountConfigViewModel()
        {
            Title = "独立委托";
        }

        /// <summary>
        /// Nothing is loaded when no AGWAccountConfig item exists, so both fields keep their current
        /// values.
        /// </summary>
        public override void ReadConfig()
        {
            var item = Global.UserConfig.GetItem("AGWAccountConfig");
            if (item != null)
            {
                Account = item.GetAttribute("account");
                // The password is stored encrypted and decrypted only into this view model.
                Password = LicenseHelper.Decrypt(item.GetAttribute("password"));
            }
        }

        public override void SaveConfig()
        {
            // The indexer is used here, unlike GetItem in ReadConfig, so saving works even when no
            // AGWAccountConfig item exists yet.
            var item = Global.UserConfig["AGWAccountConfig"];

            item.SetAttribute("account", Account);
            // A null password is stored as null rather than encrypted.
            item.SetAttribute("password", Password == null ? null : LicenseHelper.Encrypt(Password));
        }
    }
}
