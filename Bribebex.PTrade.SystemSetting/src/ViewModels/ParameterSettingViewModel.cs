/*
 * Loads, checks and stores general trading parameters for a settings page. OnOpened fills the
 * bound properties from SettingService, ShortcutService and ConfigHelper. Validate rejects a
 * timeout under 5 or a lock time under 1. SaveConfig writes the values back under the keys they
 * were read from, pushes the timeout into UfxFunction.Timeout and publishes the window scale, so
 * both take effect beyond the stored settings.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// Exported by name as an IConfigPlugin; with NonShared creation MEF builds a new instance for
    /// each import, so the property values live only as long as that instance.
    /// </summary>
    [Export("ParameterSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ParameterSettingViewModel : ConfigPlugin
    {
        public bool IsLocking
        {
            get => GetValue(() => IsLocking);
            set => SetValue(() => IsLocking, value);
        }

        /// <summary>
        /// Counted in seconds; Validate requires at least 5, and SaveConfig converts it to
        /// milliseconds for UfxFunction.Timeout.
        /// </summary>
        public uint TimeOut
        {
            get => GetValue(() => TimeOut);
            set => SetValue(() => TimeOut, value);
        }

        /// <summary>
        /// Validate requires at least 1, and its error text counts this value in minutes.
        /// </summary>
        public uint LockingTime
        {
            get => GetValue(() => LockingTime);
            set => SetValue(() => LockingTime, value);
        }

        public bool IsMonitorQuote
        {
            get => GetValue(() => IsMonitorQuote);
            set => SetValue(() => IsMonitorQuote, value);
        }

        public int MaxQuoteLaterTime
        {
            get => GetValue(() => MaxQuoteLaterTime);
            set => SetValue(() => MaxQuoteLaterTime, value);
        }

        public IShortcut LockTradeShortcut
        {
            get => GetValue(() => LockTradeShortcut);
            set => SetValue(() => LockTradeShortcut, value);
        }

        public bool IsReLogin
        {
            get => GetValue(() => IsReLogin);
            set => SetValue(() => IsReLogin, value);
        }

        public DateTime ReLoginTime
        {
            get => GetValue(() => ReLoginTime);
            set => SetValue(() => ReLoginTime, value);
        }

        public int ReQueryTime
        {
            get => GetValue(() => ReQueryTime);
            set => SetValue(() => ReQueryTime, value);
        }

        public double WindowScale
        {
            get => GetValue(() => WindowScale);
            set => SetValue(() => WindowScale, value);
        }

        public bool IsEnableReQuery
        {
            get => GetValue(() => IsEnableReQuery);
            set => SetValue(() => IsEnableReQuery, value);
        }

        public override void OnOpened()
        {
            IsLocking = SettingService.Read<bool>("IsLocking");
            TimeOut = SettingService.Read<uint>("Overtime");
            // The key comes from the same call with the same argument that SaveConfig uses, so
            // reading and saving stay paired.
            LockingTime = SettingService.Read<uint>(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8716));
            IsMonitorQuote = SettingService.Read<bool>(Constant.IS_MONITOR_QUOTE);
            MaxQuoteLaterTime = SettingService.Read<int>(Constant.MAX_QUOTE_LATER_TIME);
            LockTradeShortcut = ShortcutService.ShortcutRead("Lock");
            IsReLogin=SettingService.Read<bool>("DailyRestart");
            // The time is stored as text, so Convert.ToDateTime turns a null string into
            // DateTime.MinValue and throws FormatException on text it cannot parse. Only the time
            // of day carries over, since saving keeps just HH:mm:ss.
            ReLoginTime = Convert.ToDateTime(SettingService.Read<string>("DailyRestartTime"));
            ReQueryTime = SettingService.Read<int>(Constant.REQUERY_TIME);
            WindowScale = ConfigHelper.Read<double>(Constant.WINDOW_SCALE, 1.0,false);
            IsEnableReQuery = SettingService.Read<bool>("IsEnableReQuery");
        }

        public override bool Validate()
        {
            // The checks run in order and stop at the first failure, so with TimeOut 3 and
            // LockingTime 0 only the timeout error is shown.
            if (TimeOut < 5U)
            {
                MessageBox.Error("超时时间不能小于5秒", "配置错误");
                return false;
            }
            if (LockingTime < 1U)
            {
                MessageBox.Error("自动锁定时间不能小于1分钟", "配置错误");
                return false;
            }
            return true;
        }

        public override void SaveConfig()
        {
            SettingService.Save("IsLocking", IsLocking);
            SettingService.Save("Overtime", TimeOut);
            SettingService.Save(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8716), LockingTime);
            // Converts seconds to milliseconds, so a TimeOut of 30 becomes 30000.
            UfxFunction.Timeout = TimeOut * 1000U;
            SettingService.Save(Constant.IS_MONITOR_QUOTE, IsMonitorQuote);
            SettingService.Save(Constant.MAX_QUOTE_LATER_TIME, MaxQuoteLaterTime);
            SettingService.Save("DailyRestart", IsReLogin);
            SettingService.Save("DailyRestartTime", ReLoginTime.ToString("HH:mm:ss"));
            SettingService.Save(Constant.REQUERY_TIME, ReQueryTime);

            ConfigHelper.Save(Constant.WINDOW_SCALE, WindowScale,false);
            ShortcutService.ShortcutsSave("LockTradeShortcuts",null);  //临时处理快捷键为NULL
            // Publishes the new scale so that subscribers can apply it at once.
            EventAggregator.GetEvent<PubSubEvent<ScaleMessage>>().Publish(new ScaleMessage
            {
                Scale = WindowScale
            });
        }
    }
}
