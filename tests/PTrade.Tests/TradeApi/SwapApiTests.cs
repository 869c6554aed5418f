using System.IO;
using System.Threading;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // The swap API packs its orders, queries and cancels through UfxFunction and reads the answers
    // of the T2 stand-in server back into its response objects.
    public class SwapApiTests
    {
        private static SwapApi Connect(T2StandInServer server, out T2DataHandler handler)
        {
            handler = new T2DataHandler();
            handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
            handler.Configuration.Servers = server.Address;
            handler.Connect(5000);
            return new SwapApi(handler);
        }

        [Fact]
        public void AnOrderIsAcceptedAndHandedOnAsAnOpenOrder()
        {
            using (var server = new T2StandInServer().Start())
            {
                var api = Connect(server, out _);
                EntrustQryResponse handedOn = null;
                OnEntrustReply listener = (reply, joined) =>
                {
                    if (reply is EntrustQryResponse entrust && entrust.ContractId == "SW-ORDER-1") handedOn = entrust;
                };
                UfxCallback.OnEntrustReply += listener;
                try
                {
                    // The counter names the order's account by the token its swap login gave (account 10005).
                    var login = api.SwapLogin(new SwapLoginRequest { FundAccount = "10005", Password = "111111" }).Result;
                    Assert.False(login.HasError, login.ErrorInfo);
                    var request = new SwapSecuEntrustRequest(null)
                    {
                        UserToken = login.Response.UserToken, FundAccount = "10005", ContractId = "SW-ORDER-1", SecurityCode = "600000",
                        ExchangeType = "1", OrderSide = 1, OrderType = 0, EntrustAmount = 300, EntrustPrice = 10.0
                    };
                    var result = api.SwapSecuEntrust(request).Result;

                    Assert.False(result.HasError, result.ErrorInfo);
                    Assert.NotNull(handedOn);
                    Assert.Equal("600000", handedOn.StockCode);
                    Assert.Equal("10005", handedOn.FundAccount);
                    Assert.Equal(300, handedOn.EntrustAmount);
                    Assert.Equal(300, handedOn.EntrustingAmount);
                    Assert.Equal(10.0, handedOn.EntrustPrice);
                    Assert.Equal(result.Response.OrderId, handedOn.EntrustNo);
                }
                finally
                {
                    UfxCallback.OnEntrustReply -= listener;
                }
            }
        }

        [Fact]
        public void AnEntrustQueryEndsAfterAPageShorterThanAsked()
        {
            using (var server = new T2StandInServer().Start())
            {
                var api = Connect(server, out _);
                var login = api.SwapLogin(new SwapLoginRequest { FundAccount = "10005", Password = "111111" }).Result;
                var request = new SwapEntrustQryRequest(null) { UserToken = login.Response.UserToken, ContractId = "SW-1", QueryRequestNum = 50 };

                var query = api.QuerySwapEntrust(request);

                Assert.True(query.Wait(10000), "the paged query did not end");
                Assert.False(query.Result.HasError, query.Result.ErrorInfo);
                Assert.Empty(query.Result.Result);
            }
        }

        [Fact]
        public void AnAsynchronousCancelComesBackThroughTheWithdrawCallback()
        {
            using (var server = new T2StandInServer().Start())
            {
                var api = Connect(server, out _);
                WithdrawResponse withdrawn = null;
                int function = 0;
                using (var done = new ManualResetEventSlim())
                {
                    OnWithdrawResponse listener = (response, functionNo, requestId) =>
                    {
                        if (requestId != 91001) return;
                        withdrawn = response;
                        function = functionNo;
                        done.Set();
                    };
                    UfxCallback.OnWithdrawResponse += listener;
                    try
                    {
                        // An order of the logged-in swap account that stays open (bought below the last price).
                        var login = api.SwapLogin(new SwapLoginRequest { FundAccount = "10005", Password = "111111" }).Result;
                        var order = api.SwapSecuEntrust(new SwapSecuEntrustRequest(null)
                        {
                            UserToken = login.Response.UserToken, ContractId = "SW-1", SecurityCode = "600000", ExchangeType = "1", OrderSide = 1, EntrustAmount = 100, EntrustPrice = 10.0
                        }).Result;
                        var request = new SwapSecuWithdrawRequest(null) { UserToken = login.Response.UserToken, ContractId = "SW-1", OrderId = order.Response.OrderId, StockCode = "600000", ExchangeType = "1" };

                        Assert.Equal(91001, api.SwapSecuWithdrawAsync(request, 91001));
                        Assert.True(done.Wait(10000), "no withdraw callback");
                        Assert.Equal(order.Response.OrderId, withdrawn.EntrustNo);
                    }
                    finally
                    {
                        UfxCallback.OnWithdrawResponse -= listener;
                    }
                }
                Assert.Equal(363018, function);
                Assert.NotNull(withdrawn);
                Assert.False(UfxCallback.Requests.ContainsKey(91001));
            }
        }

        [Fact]
        public void AReplyWithAnErrorCodeReachesTheCallerAsAUfxException()
        {
            using (var server = new T2StandInServer().Start())
            {
                Connect(server, out var handler);
                System.Exception error = null;
                var unpacked = false;
                new UfxFunction(handler)
                {
                    FunctionNo = 0,
                    PackerHandler = packer =>
                    {
                        packer.AddField("fund_account");
                        packer.AddValue("100001");
                    },
                    UnPackerHandler = unpacker => unpacked = true,
                    ExceptionHandler = ex => error = ex
                }.Call().Wait(10000);

                var ufx = Assert.IsType<UfxException>(error);
                Assert.Equal(T2StandInServer.ErrorNoFunction, ufx.ExceptionCode);
                Assert.False(unpacked);

                int code = 0, requestNo = 0;
                using (var done = new ManualResetEventSlim())
                {
                    OnErrorResponse listener = (errorNo, errorInfo, functionNo, requestId) =>
                    {
                        if (requestId != 91002) return;
                        code = errorNo;
                        requestNo = requestId;
                        done.Set();
                    };
                    UfxCallback.OnErrorResponse += listener;
                    try
                    {
                        new UfxFunction(handler) { FunctionNo = 0, PackerHandler = packer => packer.AddField("fund_account") }.CallAsync(91002);
                        Assert.True(done.Wait(10000), "no error callback");
                    }
                    finally
                    {
                        UfxCallback.OnErrorResponse -= listener;
                    }
                }
                Assert.Equal(T2StandInServer.ErrorNoFunction, code);
            }
        }
    }
}
