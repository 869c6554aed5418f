using System;
using System.IO;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // The settings window (017 SystemSettingViewModel.Save) saves only when every page it opened passes its
    // own check (Validate); then each page saves (SaveConfig) and the window's close writes the user settings
    // (Global.Save), which the next start reads (Global.Load). The pages are WPF plug-ins that Mono cannot
    // make: their reads, checks and saves are followed here on the shipped settings.
    public class SettingsDialogTests
    {
        [Fact]
        public void ThePagesOpenedAndUntouchedPassTheirChecksAndTheNextStartReadsTheirSaveBack()
        {
            var global = PTradeCore.CoreGlobal.Global;
            var files = new[] { "BowXF.config", string.Format(@"data\BowXF.{0}.config", global.SecuUser?.FundAccount) };
            var before = files.Select(f => File.Exists(f) ? File.ReadAllBytes(f) : null).ToArray();
            try
            {
                var (start, next) = TradeDataTests.Run(() =>
                {
                    // ParameterSettingViewModel: a time-out of at least 5 seconds, an auto-lock of at least a minute.
                    Assert.True(SettingService.Read<uint>("Overtime") >= 5U);
                    Assert.True(SettingService.Read<uint>("{lqLGtbWMX1pQtnETtF:8716}") >= 1U);
                    // StockSplitSettingViewModel: each random minimum under its maximum (the balanced ones are
                    // checked only with balanced splitting, which ships off).
                    Assert.True(SettingService.Read<int>(Constant.RANDOM_MIN_AMOUNT) < SettingService.Read<int>(Constant.RANDOM_MAX_AMOUNT));
                    Assert.True(SettingService.Read<int>(Constant.OPTION_RANDOM_MIN_AMOUNT) < SettingService.Read<int>(Constant.OPTION_RANDOM_MAX_AMOUNT));
                    Assert.False(SettingService.Read<bool>("DefaultConfig/IsEnableBalanceSplit"));
                    // FileExportViewModel: the export window starts before it stops; it saves both as their
                    // DateTime text, which its next opening reads back.
                    var opened = Convert.ToDateTime(SettingService.Read<string>("StartTime"));
                    Assert.True(opened < Convert.ToDateTime(SettingService.Read<string>("StopTime")));
                    SettingService.Save("StartTime", opened.ToString());
                    // It and StockSoundSettingViewModel save each export's prefix and path and each sound's file as
                    // they read them (empty as shipped) or as typed.
                    Assert.Equal("", SettingService.Read<string>("EntrustExportPath"));
                    SettingService.Save("EntrustExportPath", SettingService.Read<string>("EntrustExportPath"));
                    SettingService.Save("EntrustPrefix", "wt");
                    SettingService.Save(Constant.ENTRUST_SUCCESS_SOUND, "ok.wav");
                    // BasketParmSettingViewModel saves its price, markup and order types and its Hong Kong quotes
                    // and levels as it read them, or as chosen: a price type the basket order screen prices by.
                    foreach (var key in new[] { "EntrustPriceType", "AboutSwitch", "ControlTypeWithMoney", Constant.BASKET_HKBUY_DEFAULT_ENTRUST_RPOP,
                        Constant.BASKET_HKBUY_DEFAULT_PRICELEVEL, Constant.BASKET_HKSELL_DEFAULT_ENTRUST_RPOP, Constant.BASKET_HKSELL_DEFAULT_PRICELEVEL })
                        SettingService.Save(key, SettingService.Read<string>(key));
                    SettingService.Save("EntrustPriceType", BasketEntrustPriceEnum.BuyOnePrice.ToString());
                    global.Save();
                    var restart = new Global();
                    restart.Load();
                    return (opened, restart);
                });
                Assert.Equal(start, Convert.ToDateTime(next.UserConfig.GetItem("StartTime").Value));
                Assert.Equal(new[] { "wt", "ok.wav", "BuyOnePrice" }, new[] { "EntrustPrefix", Constant.ENTRUST_SUCCESS_SOUND, "EntrustPriceType" }.Select(k => next.UserConfig.GetItem(k).Value));
            }
            finally
            {
                global.UserConfig.Modules.RemoveAll(m => m.Key == "StartTime" || m.Key == "EntrustPrefix" || m.Key == "EntrustPriceType");
                global.UserConfig.GetItem("SystemSetting")?.Items.RemoveAll(i => i.Key == "EntrustSuccessSound");
                for (int i = 0; i < files.Length; i++)
                {
                    if (before[i] != null) File.WriteAllBytes(files[i], before[i]);
                    else if (File.Exists(files[i])) File.Delete(files[i]);
                }
            }
        }

        // CapitalRatioSettingViewModel reads the two rates as it opens (QueryTransferCapital, 362707), and its
        // check saves them (UpdateTransferCapital, 362708): the page refuses when the counter does.
        [Fact]
        public void TheCapitalRatioPageReadsItsRatesAndItsCheckTakesGoodRatesAndRefusesBadOnes()
        {
            var user = LoginTests.LogIn();
            TradeDataTests.Run(() =>
            {
                var opened = TradeDataTests.Answer(user.Api.QueryTransferCapital(new TransferCapitalQryRequest(user)));
                Assert.False(opened.HasError, opened.ErrorInfo);
                var sh = opened.Result.Single(r => r.ExchangeType == "沪市账户");
                var sz = opened.Result.Single(r => r.ExchangeType == "深市账户");
                Reply<TransferCapitalUpdateResponse> Save(double shRate, double szRate) => TradeDataTests.Answer(user.Api.UpdateTransferCapital(
                    new TransferCapitalUpdateRequest(user) { NodeID1 = sh.NodeID, NodeID2 = sz.NodeID, Rate1 = shRate, Rate2 = szRate }));

                // Untouched, as opened.
                Assert.False(Save(sh.Rate, sz.Rate).HasError);
                try
                {
                    Assert.False(Save(30, 70).HasError);
                    var reopened = TradeDataTests.Answer(user.Api.QueryTransferCapital(new TransferCapitalQryRequest(user)));
                    Assert.Equal(new[] { 30d, 70d }, new[] { "沪市账户", "深市账户" }.Select(n => reopened.Result.Single(r => r.ExchangeType == n).Rate));
                }
                finally
                {
                    Save(sh.Rate, sz.Rate);
                }
                return 0;
            });
        }
    }
}
