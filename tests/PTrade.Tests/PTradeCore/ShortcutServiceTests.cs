using System.Linq;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Shortcuts load the system defaults, then the user's own: a user key takes its value from
    // the key that held it before, and a stock code shortcut needs both a code and a market.
    public class ShortcutServiceTests
    {
        [Fact]
        public void UserShortcutsOverrideTheDefaultsAndFreeTheKeyTheyTake()
        {
            var sell = CoreGlobal.Run(() => ShortcutService.ShortcutRead("Sell"));
            var buy = CoreGlobal.Run(() => ShortcutService.ShortcutRead("Buy"));
            var stocks = CoreGlobal.Run(() => ShortcutService.ShortcutListRead("StockCodeShortcuts"));

            Assert.Equal("F1", sell.Value);
            Assert.Equal("", buy.Value);
            var stock = Assert.IsType<StockCodeShortcut>(Assert.Single(stocks));
            Assert.Equal("600000", stock.QuoteCode.ProdCode);
            Assert.Equal(Handicap.FixedPrice, stock.Handicap);
            Assert.Equal(0, stock.Amount);
        }
    }
}
