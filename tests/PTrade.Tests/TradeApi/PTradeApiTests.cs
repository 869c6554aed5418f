using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // PTradeApi packs its orders, cancels and queries through UfxFunction on the program's shared
    // T2 connection, which these tests point at the T2 stand-in server.
    public class PTradeApiTests
    {
        private static PTradeApi Connect()
        {
            Infrastructure.TradeDataTests.Connect();
            return new PTradeApi();
        }

        /// <summary>
        /// The packet of the function that one call of a trade API puts on the wire, read by a
        /// listener that the shared connection is pointed at for that call (it answers every
        /// request with an empty body).
        /// </summary>
        internal static TORREBEX.Communication.T2UnPacker Sent(int functionNo, Func<Task> call)
        {
            var server = Infrastructure.TradeDataTests.Connect();
            var handler = (T2DataHandler)UcfContext.T2;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            byte[] body = null;
            var serve = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    while (body == null)
                    {
                        // Other users of the shared connection may send in the meantime.
                        var request = T2Message.Decode(Read(stream, BitConverter.ToInt32(Read(stream, 4), 0)));
                        if (request.FunctionId == functionNo) body = request.Body;
                        var answer = request.CreateAnswer();
                        answer.Body = null;
                        var data = answer.Encode();
                        stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                        stream.Write(data, 0, data.Length);
                    }
                }
            });
            try
            {
                handler.Configuration.Servers = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                handler.Connect(5000);
                Assert.True(call().Wait(10000), "the call did not end");
                Assert.True(serve.Wait(10000), "nothing was sent");
            }
            finally
            {
                listener.Stop();
                handler.Configuration.Servers = server.Address;
                handler.Connect(5000);
            }
            return new TORREBEX.Communication.T2UnPacker(body);
        }

        /// <summary>
        /// The number of a buy of account 100001 (funded by a transfer in) that stays reported (below
        /// 600000's last price), sent as the split orders send it (SecuUser.BatchEntrust).
        /// </summary>
        private static string ReportedOrder() => Infrastructure.TradeDataTests.Run(() =>
        {
            Infrastructure.TradeDataTests.Fund("100001", 1000);
            var user = new Bribebex.PBOXFAST.Infrastructure.SecuUser { FundAccount = "100001", Api = new PTradeApi() };
            var sent = Infrastructure.TradeDataTests.Answer(user.BatchEntrust(new System.Collections.Generic.List<EntrustRequest>
            {
                new EntrustRequest(user) { StockAccount = "A100001", ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.0, EntrustBs = EntrustBs.Buy }
            }));
            return Assert.Single(sent.Response.Responses).EntrustNo.Split('&')[0];
        });

        private static byte[] Read(Stream stream, int length)
        {
            var data = new byte[length];
            for (int read = 0; read < length;) read += stream.Read(data, read, length - read);
            return data;
        }

        [Fact]
        public void TheLoginAndTheQueriesSendOneValueForEveryFieldTheyDeclare()
        {
            var login = Sent(362100, () => new PTradeApi().Login(new LoginRequest { FundAccount = "10001", Password = "111111", OpStation = "station", IsEncode = "0", ClientMAC = "mac" }));
            var margin = Sent(362821, () => new PTradeApi().QueryMarginEntrust(new MarginEntrustQryRequest(null) { FundAccount = "10001", BranchNo = 8, QueryRequestNum = 50, AssetNo = "a1" }));
            var orders = Sent(362837, () => new PTradeApi().QueryEntrust(new EntrustQryRequest(null) { FundAccount = "10001", OpStation = "station", QueryRequestNum = 50, AssetNo = "a1" }));

            // One row each: a value for every declared field, the header's flag first.
            Assert.All(new[] { login, margin, orders }, sent => Assert.Equal(1, sent.RowCount));
            Assert.Equal("0", login.GetStr("is_encode"));
            Assert.Equal("10001", login.GetStr("fund_account"));
            Assert.Equal("111111", login.GetStr("password"));
            Assert.Equal("station", login.GetStr("opstation"));
            Assert.Equal("mac", login.GetStr("client_mac"));
            Assert.Equal(8, margin.GetInt("op_branch_no"));
            Assert.Equal("10001", margin.GetStr("fund_account"));
            Assert.Equal('1', margin.GetChar("page_flag"));
            Assert.Equal(50, margin.GetInt("request_num"));
            Assert.Equal("a1", margin.GetStr("asset_no"));
            Assert.Equal("10001", orders.GetStr("fund_account"));
            Assert.Equal("station", orders.GetStr("op_station"));
            Assert.Equal(50, orders.GetInt("request_num"));
            Assert.Equal("a1", orders.GetStr("assetno"));
        }

        // A paged query whose page size is left at zero (StrategySignalMngQry's request as no user
        // filled it) asks once and ends with every strategy once.
        [Fact]
        public void AStrategyQueryOfNoPageSizeEnds()
        {
            var reply = Infrastructure.TradeDataTests.Call(() => Connect().StrategySignalMngQry(new StrategySignalmngQryRequest(null) { FundAccount = "10001", QueryRequestNum = 0 }));

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.NotEmpty(reply.Result);
            Assert.Equal(reply.Result.Count, reply.Result.Select(s => s.StrategyNo).Distinct().Count());
        }

        // SmartAlgoService's scheme query on PTrade, in pages of one: each page goes on from the
        // last row's cursor, and the query ends with every scheme once.
        [Fact]
        public void AStrategySchemeQueryOfFullPagesEnds()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var reply = Infrastructure.TradeDataTests.Run(() =>
            {
                Infrastructure.TradeDataTests.Ok(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
                {
                    StrategyNo = 601, SchemeCodeInfos = { new DayTradeStrategySchemeCodeInfo { SchemeCode = "000001", ExchangeType = "2", ReportAmount = 100, EntrustBS = '1' } }
                }));
                var query = secu.Api.QueryStrategySchemeInfo(new StrategySchemeInfoQryRequest(secu) { QueryRequestNum = 1 });
                Assert.True(query.Wait(10000), "the paged query did not end");
                return query.Result;
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.NotEmpty(reply.Result);
            Assert.Equal(reply.Result.Count, reply.Result.Select(s => s.SchemeNo).Distinct().Count());
        }

        [Fact]
        public void TheRequestNumberedSchemeOrderSendsItsStocks()
        {
            // As the algo bar's per-stock orders (AlgoBarService.BasketBatchEntrust) send it.
            var request = new SchemeOrderRequest(null)
            {
                FundAccount = "10001", ExchangeType = "1", StrategyId = 3,
                SchemeStocks = new System.Collections.Generic.List<AlgoSchemeStock>
                {
                    new AlgoSchemeStock { ReportCode = "600570", MarketNo = "1", EntrustDirection = "1", InsAmount = 300 },
                    new AlgoSchemeStock { ReportCode = "000001", MarketNo = "2", EntrustDirection = "2", InsAmount = 200 }
                }
            };

            var sent = Sent(5180999, () => Task.FromResult(new PTradeApi().SchemeOrderAsync(request, RequestId.New())));

            Assert.Equal("10001", sent.GetStr("1032"));
            var stocks = new TORREBEX.Communication.T2UnPacker(sent.GetRaw("50988"));
            Assert.Equal(2, stocks.RowCount);
            Assert.Equal("600570", stocks.GetStr("report_code"));
            stocks.Next();
            Assert.Equal("000001", stocks.GetStr("report_code"));
            Assert.Equal(200, stocks.GetDouble("entrust_amount"));
        }

        [Fact]
        public void AStockOrderIsPackedAndAnsweredThroughTheEntrustCallback()
        {
            var api = Connect();
            int function = 0, errorNo = 0;
            using (var done = new ManualResetEventSlim())
            {
                OnEntrustResponse answered = (response, functionNo, requestId) =>
                {
                    if (requestId != 92001) return;
                    function = functionNo;
                    done.Set();
                };
                OnErrorResponse failed = (code, info, functionNo, requestId) =>
                {
                    if (requestId != 92001) return;
                    errorNo = code;
                    done.Set();
                };
                UfxCallback.OnEntrustResponse += answered;
                UfxCallback.OnErrorResponse += failed;
                try
                {
                    Infrastructure.TradeDataTests.Fund("100001", 300 * 12.5);
                    var request = new EntrustRequest(null)
                    {
                        FundAccount = "100001", StockAccount = "A100001", ExchangeType = "1", StockCode = "600000",
                        EntrustAmount = 300, EntrustPrice = 12.5, EntrustBs = EntrustBs.Buy
                    };

                    Assert.Equal(92001, api.EntrustAsync(request, 92001));
                    Assert.True(done.Wait(10000), "no answer to the order");
                }
                finally
                {
                    UfxCallback.OnEntrustResponse -= answered;
                    UfxCallback.OnErrorResponse -= failed;
                }
            }
            Assert.Equal(0, errorNo);
            Assert.Equal(362200, function);
        }

        [Fact]
        public void ACancelIsPackedAndAnsweredThroughTheWithdrawCallback()
        {
            var api = Connect();
            int function = 0, errorNo = 0;
            using (var done = new ManualResetEventSlim())
            {
                OnWithdrawResponse answered = (response, functionNo, requestId) =>
                {
                    if (requestId != 92002) return;
                    function = functionNo;
                    done.Set();
                };
                OnErrorResponse failed = (code, info, functionNo, requestId) =>
                {
                    if (requestId != 92002) return;
                    errorNo = code;
                    done.Set();
                };
                UfxCallback.OnWithdrawResponse += answered;
                UfxCallback.OnErrorResponse += failed;
                try
                {
                    // Keyed by number and exchange, as the order list keys it (FormatMessage).
                    var no = ReportedOrder();
                    var request = new WithdrawRequest(null) { FundAccount = "100001", ExchangeType = "1", StockCode = "600000", EntrustNo = no + "&1" };

                    Assert.Equal(92002, api.WithdrawAsync(request, 92002));
                    Assert.True(done.Wait(10000), "no answer to the cancel");
                    // The cancel sends the order number without the exchange part.
                    Assert.Equal(no, request.EntrustNo);
                }
                finally
                {
                    UfxCallback.OnWithdrawResponse -= answered;
                    UfxCallback.OnErrorResponse -= failed;
                }
            }
            Assert.Equal(0, errorNo);
            Assert.Equal(362201, function);
        }

        [Fact]
        public void AnAwaitedCancelAnswersWithTheCounterNumber()
        {
            var api = Connect();
            var no = ReportedOrder();
            var request = new WithdrawRequest(null) { FundAccount = "100001", ExchangeType = "1", StockCode = "600000", EntrustNo = no + "&1" };

            var cancel = api.Withdraw(request);

            Assert.True(cancel.Wait(10000), "the cancel did not end");
            Assert.False(cancel.Result.HasError, cancel.Result.ErrorInfo);
            // The number is the counter's: an answer without one is no cancel.
            Assert.Equal(no, cancel.Result.Response.EntrustNo);
        }

        [Fact]
        public void OnPTradeTheOrderDealPositionAndFundQueriesComeBack()
        {
            // As the query screens run them, through the user that the login gives with PTrade on,
            // after a buy at 600000's last price, which fills at once.
            var secu = Login.LoginTests.LogInOnPTrade();
            var bought = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(secu.BatchEntrust(new System.Collections.Generic.List<EntrustRequest>
            {
                new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0" }
            })));
            var replies = Infrastructure.TradeDataTests.Run(() => new[]
            {
                Infrastructure.TradeDataTests.Query(() => secu.TradeData.QueryEntrustInfo()),
                Infrastructure.TradeDataTests.Query(() => secu.TradeData.QueryDealInfo()),
                Infrastructure.TradeDataTests.Query(() => secu.TradeData.QueryPositionInfo()),
                Infrastructure.TradeDataTests.Query(() => secu.TradeData.QueryCapitalInfo())
            });

            Assert.All(replies, r => Assert.False(r.HasError, r.ErrorInfo));
            var no = Assert.Single(bought.Response.Responses).EntrustNo.Split('&')[0];
            var data = (Bribebex.PBOXFAST.Infrastructure.SecuTradeData)secu.TradeData;
            // The fill's amount comes with its deal return, a moment after the order's booking.
            OrderReturnsTests.Until(() => data.EntrustDictionary.Values.Any(e => e.EntrustNo.StartsWith(no + "&") && e.BusinessAmount == 100), "the fill did not reach the order's row");
            Assert.Contains(data.GetDealInfos(d => d.StockCode == "600000"), d => d.BusinessAmount == 100 && d.BusinessPrice == 10.5);
            Assert.Contains(data.PositionInfos, p => p.StockCode == "600000" && p.CurrentAmount > 0);
            // PTradeApi's fund rows carry the funds of all exchanges under exchange type "0".
            Assert.Contains(data.CapitalInfos, c => c.ExchangeType == "0");
        }

        [Fact]
        public void AShanghaiAndAShenzhenBondRepoOrderAreNumberedByTheCounter()
        {
            // As 074's bond-repo panels (BondRepoSHEntrustPanelViewModel, BondRepoSZEntrustPanelViewModel)
            // send them for the user that the login gives with PTrade on.
            var secu = Login.LoginTests.LogInOnPTrade();
            var reply = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(((PTradeApi)secu.Api).SecuBprBpnEntrust(
                new SecuBprEntrustRequest(secu) { ExchangeType = "1", StockCode = "204001", EntrustAmount = 100, EntrustProp = "0", RepurchaseDate = 20261215 })));
            var shenzhen = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(((PTradeApi)secu.Api).ExtfinBpnEntrust(
                new ExtfinBpnEntrustRequest(secu) { ExchangeType = "2", StockCode = "131810", EntrustAmount = 100, EntrustBs = '1' })));

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Matches("^[0-9]+", reply.Response.EntrustNo);
            Assert.False(shenzhen.HasError, shenzhen.ErrorInfo);
            Assert.Matches("^[0-9]+", shenzhen.Response.EntrustNo);
            Assert.Equal(T2Counter.Today, shenzhen.Response.InitDate);
        }

        // 018's algo scheme (AlgoDataCenter's add order): the counter numbers the scheme and lists
        // its stocks.
        [Fact]
        public void AnAlgoSchemeIsNumberedWithItsStocks()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var reply = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(((PTradeApi)secu.Api).SchemeOrder(new SchemeOrderRequest(secu)
            {
                ExchangeType = "1", StrategyId = 3,
                SchemeStocks = new System.Collections.Generic.List<AlgoSchemeStock>
                {
                    new AlgoSchemeStock { ReportCode = "600000", MarketNo = "1", EntrustDirection = "1", InsAmount = 300 },
                    new AlgoSchemeStock { ReportCode = "000001", MarketNo = "2", EntrustDirection = "2", InsAmount = 200 }
                }
            })));

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.True(reply.Response.SchemeCode > 0);
            Assert.Equal(new[] { "600000", "000001" }, reply.Response.SchemeInsCodes);
        }

        [Fact]
        public void AnEntrustQueryEndsOnAnEmptyPage()
        {
            var api = Connect();
            var request = new EntrustQryRequest(null) { FundAccount = Infrastructure.TradeDataTests.EmptyAccount, QueryRequestNum = 50 };

            var query = api.QueryEntrust(request);

            Assert.True(query.Wait(10000), "the paged query did not end");
            Assert.False(query.Result.HasError, query.Result.ErrorInfo);
            Assert.Empty(query.Result.Result);
        }

        [Fact]
        public void ADeliveryOrderQuerySendsAValueForEveryFieldItDeclares()
        {
            var api = Connect();
            var request = new DeliveryOrderQryRequest(null) { FundAccount = Infrastructure.TradeDataTests.EmptyAccount, QueryRequestNum = 50 };

            var query = api.QueryDeliveryOrder(request);

            Assert.True(query.Wait(10000), "the paged query did not end");
            // A packet whose last row is short of its fields never reaches the stand-in: the reply would carry that error.
            Assert.False(query.Result.HasError, query.Result.ErrorInfo);
            Assert.Empty(query.Result.Result);
        }

        [Fact]
        public void AnAwaitedSchemeCancelComesBackWithItsEntries()
        {
            // The cancel names a scheme that the counter numbered, and its stock.
            var secu = Login.LoginTests.LogInOnPTrade();
            var scheme = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(((PTradeApi)secu.Api).SchemeOrder(new SchemeOrderRequest(secu)
            {
                ExchangeType = "1", StrategyId = 3, SchemeStocks = new System.Collections.Generic.List<AlgoSchemeStock> { new AlgoSchemeStock { ReportCode = "600000", MarketNo = "1", EntrustDirection = "1", InsAmount = 300 } }
            })));
            var request = new SchemeDetailCancelRequest(null) { SchemeCode = scheme.Response.SchemeCode, SchemeInsCodes = new System.Collections.Generic.List<string> { "600000" } };

            var cancel = ((PTradeApi)secu.Api).SchemeDetailCancel(request);

            Assert.True(cancel.Wait(10000), "the cancel did not end");
            Assert.False(cancel.Result.HasError, cancel.Result.ErrorInfo);
            Assert.Equal("600000", Assert.Single(cancel.Result.Response.SchemeDetailCancelStatusOBJ).StockCode);
        }
    }
}
