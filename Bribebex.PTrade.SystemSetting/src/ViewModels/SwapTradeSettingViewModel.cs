/*
 * Holds the swap split mode setting, loading it through ConfigHelper in ReadConfig and writing it
 * back in SaveConfig with matching arguments.
 */
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("SwapTradeSettingViewModel", typeof(IConfigPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class SwapTradeSettingViewModel : ConfigPlugin
    {
        /// <summary>
        /// 拆分①手，②百股
        /// </summary>
        public SwapSplitMode SplitMode
        {
            get { return GetValue(() => SplitMode); }
            set { SetValue(() => SplitMode, value); }
        }


        public SwapTradeSettingViewModel()
        {
        }

        public override void ReadConfig()
        {
            // Uses the same key and trailing flag as the Save in SaveConfig, so a saved SplitMode
            // is read back. SwapSplitMode.Lot is passed between them.
            var splitMode = ConfigHelper.Read<SwapSplitMode>("", SwapSplitMode.Lot, true);
            SplitMode = splitMode;
        }

        public override void SaveConfig()
        {
            ConfigHelper.Save("", SplitMode, true);
        }
    }
}
