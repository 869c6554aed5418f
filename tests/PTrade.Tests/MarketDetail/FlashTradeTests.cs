using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.MarketDetail
{
    // The chart's flash orders (031 FlashTradeHelper.OpenFlashTrade by the quote's MIC), whose windows are WPF
    // plug-ins: what each runs as it opens and as its buy-open is pressed, on the shipped settings.
    public class FlashTradeTests
    {
        // A futures quote (CCFX) opens 006's FutuFlashTradeView: as it opens (ReadSetting) it reads its own
        // settings, then finds the contract in the futures trade data (GetProductItem); its buy-open of one lot
        // goes to the futures account with the hedge flag read.
        [Fact]
        public void TheFuturesFlashOrderReadsItsSettingsFindsItsContractAndBuysToOpenOnTheFuturesAccount()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var order = TradeDataTests.Run(() =>
            {
                var hedge = SettingService.Read<char>("FutuFlashTradeView_HedgeFlag");
                Assert.Equal(Handicap.LastPrice, Enum.Parse(typeof(Handicap), SettingService.Read<string>("FutuFlashTradeView_Handicap")));
                Assert.Equal((0, false), (SettingService.Read<int>("FutuFlashTradeView_PriceOffset"), SettingService.Read<bool>("FutuFlashTradeView_TodayPositionFirst")));
                // The contracts as the login queries them (the list is shared: other tests' logins leave theirs).
                FutuTradeData.ContractCodes = new System.Collections.Generic.List<FutuQryContractCodeResponse>();
                Assert.True(futures.TradeData.QueryContractCode().Wait(20000), "no answer");
                var contract = FutuTradeData.ContractCodes.First(c => string.Equals(c.ContractCode, "IF2512", StringComparison.OrdinalIgnoreCase));
                return TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
                {
                    FrontId = futures.FrontId, SessionId = futures.SessionId, ExchangeType = contract.ExchangeType, ContractCode = contract.ContractCode,
                    HedgeType = hedge, EntrustBS = '1', FuturesDirection = '1', EntrustPrice = 3800, EntrustAmount = 1
                }));
            });

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.Matches("^[0-9]+$", order.Response.EntrustNo);
        }

        // An option quote (XSHO) opens 031's FlashTradeViewModel: as it opens (OnOpened) it takes the contract's
        // exchange from the option trade data and its order types from the shipped list (FetchEntrustPropInfo: each
        // key of either exchange's filter, the first chosen); its buy-open of one sends the chosen type on the
        // option account.
        [Fact]
        public void TheOptionFlashOrderListsItsOrderTypesAndBuysToOpenOnTheOptionAccount()
        {
            var option = Login.LoginTests.OptionLogIn();
            var types = PTradeCore.CoreGlobal.Global.SystemConfig["ConfigType/EntrustProp"]["ConfigKey/EntrustProp"].Items;
            Assert.All(new[] { "0", "Y", "I", "G", "C", "E", "J", "D", "Q", "N" }, key => Assert.Contains(types, i => i.Key == key));
            var order = TradeDataTests.Run(() =>
            {
                var code = option.TradeData.AllOptionCodeDic["10004001"];
                Assert.Equal(ExchangeType.Sse, code.ExchangeType);
                return TradeDataTests.Answer(option.OptionApiService.Entrust(new OptionEntrustRequest(option)
                {
                    ExchangeType = code.ExchangeType, OptionCode = code.OptionCode, EntrustPrice = 0.12, EntrustAmount = 1,
                    EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '\0', EntrustProp = "0"
                }));
            });

            Assert.False(order.HasError, order.ErrorInfo);
        }
    }
}
