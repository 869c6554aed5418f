/*
 * Holds the AI tool notice settings for a settings page. Opening the page loads four values from
 * ConfigHelper, the view edits them through change-notifying properties, and closing the page
 * writes them back under the same section and key pairs. Load and SaveConfig must stay in step: a
 * key renamed in one but not the other falls back to its default on the next open.
 */
using System;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// Exported by name as a non-shared config plugin, so each open gets a fresh instance whose
    /// values come only from Load.
    /// </summary>
    [Export("AIToolSettingViewModel", typeof(IConfigPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class AIToolSettingViewModel : ConfigPlugin
    {
        public int NoticeDays { get { return GetValue(() => NoticeDays); } set { SetValue(() => NoticeDays, value); } }
        public int EnableTimes { get { return GetValue(() => EnableTimes); } set { SetValue(() => EnableTimes, value); } }
        public int EnableTokens { get { return GetValue(() => EnableTokens); } set { SetValue(() => EnableTokens, value); } }
        public bool IsNeverDontNotice { get { return GetValue(() => IsNeverDontNotice); } set { SetValue(() => IsNeverDontNotice, value); } }

        public AIToolSettingViewModel()
        {
        }



        public override void OnOpened()
        {
            base.OnOpened();
            Load();
        }

        public override void OnClosed()
        {
            // Values are written before the base close logic runs, and Validate returns true, so
            // no input stops the save.
            SaveConfig();
            base.OnClosed();
        }

        public override bool Validate()
        {
            return true;
        }

        private void Load()
        {
            // Any exception is logged and swallowed. Properties assigned before the failing read
            // keep their new values, and the rest stay as they were.
            try
            {
                // Defaults apply when a key is absent: 7 days, 100 uses, 100 tokens, notice flag
                // off. The three limits are the account's, where 051's AI tool notice reads them.
                NoticeDays = ConfigHelper.Read("CloseAIToolNoticeWindow", "OffLine", 7, true);
                EnableTimes = ConfigHelper.Read("CloseAIToolNoticeWindow", "LimitUsableTokens", 100, true);
                EnableTokens = ConfigHelper.Read("CloseAIToolNoticeWindow", "LimitUsageAmount", 100, true);
                // The flag lives under its own section and is read with a last argument of false,
                // unlike the three limits.
                IsNeverDontNotice = ConfigHelper.Read<bool>("AIToolSettingViewModel", "IsNeverDontNotice", false, false);
            }
            catch(Exception ex)
            {
                LogHelper.LogException(ex, "AIToolSetting-->Load");
            }
        }

        public override void SaveConfig()
        {
            try
            {
                ConfigHelper.Save("CloseAIToolNoticeWindow", "OffLine", NoticeDays, true);
                ConfigHelper.Save("CloseAIToolNoticeWindow", "LimitUsableTokens", EnableTimes, true);
                ConfigHelper.Save("CloseAIToolNoticeWindow", "LimitUsageAmount", EnableTokens, true);
                // Writes to the same section and key that Load reads the flag from.
                ConfigHelper.Save("AIToolSettingViewModel", "IsNeverDontNotice", value: IsNeverDontNotice);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "AIToolSetting-->SaveConfig");
            }
        }
    }
}
