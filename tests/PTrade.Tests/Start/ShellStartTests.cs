using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.Start
{
    // The shell's start (051 ShellViewModel.OnOpened, a WPF view model) starts the export service,
    // then the market warnings, the quote auto-download, the services, the quote monitor and the hot
    // keys, and runs InitLoginTask. The export service needs no futures user (its futures map is made
    // at the first futures row); it stops at its tables, whose columns are typed by a hidden type name
    // that names no type here, and the shell logs that and goes on to the market warnings.
    public class ShellStartTests
    {
        [Fact]
        public void TheExportServiceStopsOnlyAtItsHiddenColumnTypeAndTheMarketWarningsStart()
        {
            var secu = LoginTests.LogIn();
            var global = PTradeCore.CoreGlobal.Global;
            var user = global.SecuUser;
            var futures = global.FutuUser;
            TradeDataTests.Run(() =>
            {
                try
                {
                    // Logged in as a securities user only (other tests log futures users in).
                    global.SecuUser = secu;
                    global.FutuUser = null;
                    var error = Record.Exception(() => new FileExportService());
                    Assert.Equal("dataType", Assert.IsType<ArgumentNullException>(error).ParamName);
                    new MarketWarnService();
                    return 0;
                }
                finally
                {
                    global.SecuUser = user;
                    global.FutuUser = futures;
                }
            });
        }
    }
}
