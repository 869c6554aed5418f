/*
 * Edits one integer setting, the default amount stored under DAYTRADE_DEFAULT_AMOUNT, as a
 * MEF-exported configuration plugin. OnOpened pulls the stored value from SettingService into
 * DefaultAmount, and SaveConfig writes it back under the same key. OnOpened should run before
 * SaveConfig, or whatever DefaultAmount holds before loading is what gets saved.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("DayTradeQuotaDistributionSettingViewModel", typeof (IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeQuotaDistributionSettingViewModel : ConfigPlugin
    {
        #region Properties

        public int DefaultAmount
        {
            get { return GetValue(() => DefaultAmount); }
            set { SetValue(() => DefaultAmount, value); }
        }

        #endregion

        public DayTradeQuotaDistributionSettingViewModel()
        {
        }

        #region Override Methods
        public override void OnOpened()
        {
            ViewDidLoad();
        }

        public override void SaveConfig()
        {
            ViewDidUnLoad();
        }

        #endregion Override Methods



        #region Private Methods

        private void ViewDidLoad()
        {
            // DayTradeSettingViewModel reads and saves this same key, so the two pages share one
            // value and the later SaveConfig wins.
            DefaultAmount = SettingService.Read<int>(Constant.DAYTRADE_DEFAULT_AMOUNT);
        }


        private void ViewDidUnLoad()
        {
            SettingService.Save(Constant.DAYTRADE_DEFAULT_AMOUNT, DefaultAmount);
        }

        #endregion Private Methods
    }
}
