using System;
using System.Linq;
using System.Threading;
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
                Assert.True(SpinWait.SpinUntil(() => FutuTradeData.ContractCodes.Any(c => c.ContractCode == "IF2512"), 20000), "no contract");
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
    }
}
