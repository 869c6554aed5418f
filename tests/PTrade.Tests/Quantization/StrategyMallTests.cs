using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.Quantization
{
    // The strategy mall (025 NewStrategyMallMainViewModel, a WPF plug-in) subscribes to a strategy and
    // marks it a favourite through the logged-in user's trade API; the default one, UFTApi, sends both
    // to the counter as PTradeApi does.
    public class StrategyMallTests
    {
        [Fact]
        public void ASubscriptionAndAFavouriteReachTheCounterThroughTheDefaultTradeApi()
        {
            var secu = LoginTests.LogIn();

            var subscribe = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.StratetgySubscribe(new StratetgySubscribeRequest(secu) { MarkStrategyId = "S1", Status = '0' })));
            var favourite = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.StratetgyFavorite(new StratetgyFavoriteRequest(secu) { MarkStrategyId = "S1", Status = '0' })));

            Assert.False(subscribe.HasError, subscribe.ErrorInfo);
            Assert.False(favourite.HasError, favourite.ErrorInfo);
        }
    }
}
