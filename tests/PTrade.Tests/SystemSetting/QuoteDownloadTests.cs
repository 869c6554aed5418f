using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.SystemSetting;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using PTrade.Tests.Quantization;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // 017's manual quote download page (QtManualDownloadViewModel on QtDownloadBase, a WPF settings page) lists
    // the markets and K-line types shipped under SHFE; its download (028 QtDownloadService.OnQuoteDownload)
    // checks the quant login's server and user token (QtServerVaild) and asks the quote adapter for the checked
    // market's codes (QuoteHelper.GetProductList). The service itself is not made here: the log it asks the
    // container for (046's LogPluginViewModel) is a WPF plug-in, which Mono cannot load.
    [Collection("Back-test servers")]
    public class QuoteDownloadTests
    {
        [Fact]
        public void TheManualDownloadPageListsItsChoicesAndTheCheckedMarketsCodes()
        {
            var global = CoreGlobal.Global;
            var markets = global.SystemConfig.GetItem(string.Format(QtDownloadConstants.Varieties, QtDownloadConstants.SHFE)).Items;
            var kLineTypes = global.SystemConfig.GetItem(string.Format(QtDownloadConstants.KLineTypes, QtDownloadConstants.SHFE)).Items;
            // The page's choice: the Shanghai market and one-minute K-lines.
            var market = markets.Single(m => m.GetAttribute("marketCode") == "XSHG");
            Assert.Contains(kLineTypes, k => k.Key == "Minute1");

            // The quant login that the shell's start runs for the user; QtServerVaild checks its server and user token.
            QuantSession.LogIn();
            var context = global.QuantizationContext;
            Assert.False(string.IsNullOrEmpty(context.UserToken));

            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                LoginQuoteTests.StandIn(0).Publish(LoginQuoteTests.Quote("600000", "XSHG", 10.5));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);
                List<QuoteCode> codes = null;
                QuoteHelper.GetProductList(new List<QuoteCode> { new QuoteCode { MarketCode = market.GetAttribute("marketCode") } }, list => codes = list.Cast<QuoteCode>().ToList());
                Assert.Contains(codes, c => c.ProdCode == "600000");
            });
        }
    }
}
