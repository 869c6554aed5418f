using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The ETF arbitrage screens value the basket through 028's ETFArbitageService: stocks bought in
    /// kind at their prices, cash-replaced ones at their replacement, the cash component added, all
    /// over the report unit.
    /// </summary>
    public class ETFBasketTests
    {
        [Fact]
        public void TheBasketIsSummedPerUnitWithInKindStocksCashReplacementAndFees()
        {
            var etf = new ETFCodeQryResponse { FundCode = "510050", ExchangeType = "1", ReportUnit = 1000, CashBalance = 500 };
            var components = new List<ETFComponentInfo>
            {
                new ETFComponentInfo { ComponentCode = "600000", ComponentMarket = "1", ReplaceFlag = '1', ComponentUnit = 100, LastPrice = 10, BuyHandicapPrice = 10.02, SellHandicapPrice = 9.99 },
                new ETFComponentInfo { ComponentCode = "000001", ComponentMarket = "2", ReplaceFlag = '1', ComponentUnit = 100, LastPrice = 20 },
                new ETFComponentInfo { ComponentCode = "600001", ComponentMarket = "1", ReplaceFlag = '2', ComponentUnit = 100, ReplaceBalance = 1500 },
                new ETFComponentInfo { ComponentCode = "159900", ComponentMarket = "1", ReplaceFlag = '0', ComponentUnit = 100, LastPrice = 99 },
            };

            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? PTradeCore.CoreGlobal.Global : null;
            ETFMonitorInfo info;
            try
            {
                info = new ETFArbitageService().GetETFCodeMonitorInfo(etf, components, new[] { 0.001, 0.001, 0, 0, 0.01 });
            }
            finally
            {
                IoC.GetInstance = before;
            }

            // (1000 in kind + 2000 replaced across exchanges + 1500 fixed replacement + 500 cash) / 1000.
            Assert.Equal(5.0, info.CalculateIOPV, 9);
            Assert.Equal((1002 * 1.001 + 3500 * 1.01 + 500) / 1000, info.BuyIOPV, 9);
            Assert.Equal((999 * 0.999 + 3500 * 0.99 + 500) / 1000, info.SellIOPV, 9);
            // No quote for the ETF: its price is 0, so the basket stands above it (a discount) and the
            // attack is the in-kind stock's sell impact per unit.
            Assert.Equal("折价", info.Direction);
            Assert.Equal(1.0 / 1000, info.Attack, 9);
        }
    }
}
