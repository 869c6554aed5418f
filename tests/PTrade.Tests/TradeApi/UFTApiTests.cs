using System.IO;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // UFTApi, the stock API LoginHelper makes when PTrade is off, packs through UfxFunction on the
    // program's shared T2 connection, which these tests point at the T2 stand-in server.
    public class UFTApiTests
    {
        private static T2StandInServer server;

        private static UFTApi Connect()
        {
            var handler = (T2DataHandler)UcfContext.T2;
            if (!handler.Connected)
            {
                server = server ?? new T2StandInServer().Start();
                handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
                handler.Configuration.Servers = server.Address;
                handler.Connect(5000);
            }
            return new UFTApi();
        }

        private static EntrustRequest Order(int amount) => new EntrustRequest(null)
        {
            FundAccount = "100001", ExchangeType = "1", StockCode = "600000", EntrustAmount = amount, EntrustPrice = 10.5
        };

        [Fact]
        public void AStockOrderThroughTheSecuInterfaceComesBackWithTheCounterEntrustNumber()
        {
            ISecuApi api = Connect();

            var entrust = api.Entrust(Order(100));

            Assert.True(entrust.Wait(10000), "the order did not end");
            Assert.False(entrust.Result.HasError, entrust.Result.ErrorInfo);
            Assert.Matches("^[0-9]+$", entrust.Result.Response.EntrustNo);
        }

        [Fact]
        public void AStockOrderRefusedByTheCounterComesBackAsAReplyWithItsCode()
        {
            ISecuApi api = Connect();

            var entrust = api.Entrust(Order(0));

            Assert.True(entrust.Wait(10000), "the order did not end");
            // The counter's own text reaches the reply, not a thrown exception.
            Assert.True(entrust.Result.HasError);
            Assert.Contains("amount", entrust.Result.ErrorInfo);
        }
    }
}
