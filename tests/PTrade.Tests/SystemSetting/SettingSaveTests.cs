using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // The settings pages save through SettingService: a changed value goes to the user settings
    // over the server's default and is announced, so the services that read it reload; saving the
    // same value again announces nothing.
    public class SettingSaveTests
    {
        [Fact]
        public void TheDayTradeDefaultAmountIsSavedReadBackAndAnnouncedOnlyWhenChanged()
        {
            var global = PTradeCore.CoreGlobal.Global;
            global.SystemConfig.SetItem(Constant.DAYTRADE_DEFAULT_AMOUNT, 100);
            var events = new EventAggregator();
            var announced = new List<string>();
            events.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(m => announced.Add(m.ConfigName));
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                PTradeCore.CoreGlobal.Run(() =>
                {
                    SettingService.Save(Constant.DAYTRADE_DEFAULT_AMOUNT, 300);
                    SettingService.Save(Constant.DAYTRADE_DEFAULT_AMOUNT, 300);
                    Assert.Equal(300, SettingService.Read<int>(Constant.DAYTRADE_DEFAULT_AMOUNT));
                    return 0;
                });
            }
            finally
            {
                IoC.GetInstance = before;
            }

            Assert.Equal("100", global.SystemConfig.GetItem(Constant.DAYTRADE_DEFAULT_AMOUNT).Value);
            Assert.Equal(new[] { Constant.DAYTRADE_DEFAULT_AMOUNT }, announced);
        }
    }
}
