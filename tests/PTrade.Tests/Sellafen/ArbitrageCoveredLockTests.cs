using System.Linq;
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using SELLAFEN;
using Xunit;

namespace PTrade.Tests.Sellafen
{
    // The arbitrage tool's covered lock (StockCoveredLock, which the SELLAFEN modules call through
    // IDataApi) sends the counter a covered transfer on the option user's fund account of asset
    // property '0', and hands the counter's answer or error back in the modules' terms. Through the
    // option account that LoginHelper.OptionLogin logs in and the T2 stand-in, where the client's
    // cash account 10001 holds 600000.
    public class ArbitrageCoveredLockTests
    {
        private static StockCoveredLockResponse Lock(long amount, char direction)
        {
            var option = Login.LoginTests.OptionLogIn();
            return Infrastructure.TradeDataTests.Run(() =>
            {
                // As the option trade data loads them after the login: the client's fund accounts.
                Assert.False(Infrastructure.TradeDataTests.Query(() => option.TradeData.QueryOptionFundAccount()).HasError);
                return new DataApi { OptionUser = option }.StockCoveredLock(new StockCoveredLockRequest { ExchangeType = "SH", StockCode = "600000", EntrustAmount = (int)amount, LockDirection = direction });
            });
        }

        [Fact]
        public void ACoveredLockAndItsUnlockGoOutOnTheFundAccountAndComeBackWithTheirOrderNumbers()
        {
            var held = Login.LoginTests.LogIn().TradeData;
            long Held() => Infrastructure.TradeDataTests.Run(() =>
            {
                Infrastructure.TradeDataTests.Query(() => held.QueryPositionInfo());
                return (long)held.PositionInfos.Single(p => p.StockCode == "600000").HoldAmount;
            });
            long before = Held();

            var locked = Lock(1000, '1');
            Assert.False(locked.HasError, locked.ErrorInfo);
            Assert.Equal(before - 1000, Held());
            var unlocked = Lock(1000, '2');

            Assert.False(unlocked.HasError, unlocked.ErrorInfo);
            Assert.True(unlocked.EntrustNo > locked.EntrustNo && locked.EntrustNo > 0);
            Assert.Equal(before, Held());
        }

        [Fact]
        public void ARefusedCoveredLockIsReportedAsAnError()
        {
            var response = Lock(1000000000, '1');

            Assert.True(response.HasError);
            Assert.Contains("does not hold", response.ErrorInfo);
        }
    }
}
