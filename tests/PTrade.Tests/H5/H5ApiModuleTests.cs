using h5apiCharp;
using h5sdkCSharp;
using NativeInterop;
using Xunit;

namespace PTrade.Tests.H5
{
    // 045's H5 API over the native module's stand-in, which asks the quote server at the connection's address.
    public class H5ApiModuleTests
    {
        [Fact]
        public unsafe void TheStockInfoIsThatOfTheQuoteServerAtTheConnectionsAddress()
        {
            using (var server = new H5StandInServer().Start())
            {
                var quote = new CH5IRecord();
                quote.GetItem(48).SetString("600570", 0);
                quote.GetItem(167).SetString("XSHG@ESA.M", 0);
                quote.GetItem(31).SetDouble(35.48, 0);
                server.Publish(quote);
                Assert.Null(CH5Interface.h5GetStockInfo(CH5constDef.MKT_SH_L1, "600570"));
                Assert.Equal(0, CH5Interface.h5AddConnAddress(1, server.Ip, server.Port));
                try
                {
                    int error;
                    Assert.NotNull(CH5Interface.h5GetSupportMarketInfo(CH5constDef.MKT_SH_L1, 5000, &error));
                    Assert.Equal(0, error);
                    Assert.Null(CH5Interface.h5GetStockInfo(CH5constDef.MKT_SZ_L1, "600570"));
                    using (var info = CH5Interface.h5GetStockInfo(CH5constDef.MKT_SH_L1, "600570"))
                    {
                        NativeStockInfo* block = info.Get();
                        Assert.Equal(("600570", 35.48), (new string(block->Code), block->LastPrice));
                    }
                }
                finally
                {
                    CH5Interface.h5UnInitApi();
                }
            }
        }
    }
}
