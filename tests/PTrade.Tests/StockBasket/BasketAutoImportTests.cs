using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockBasket
{
    // 019's auto-import screen (BasketAutoImportViewModel) turns a basket file into orders. The screen
    // is a WPF tool plug-in, which does not load under Mono; the rule runs through these classes: the
    // file is read by PTradeCsvReader as ReadCSVFile reads it (header, then GetRecordFaster per row),
    // which gives each row its direction and the kind of account the direction is sent through; the
    // account is found by MultiAccountService.GetUser (DealEntrusts) and each plain buy or sell goes out
    // as one EntrustRequest through the account's trade API, answered under its request id (Entrust).
    // The steps between (the code padded to six digits, the code, market, price and amount taken from
    // their columns, the side '1' or '2' set by the direction) live only in the view model, so the
    // test makes them as the screen makes them.
    public class BasketAutoImportTests
    {
        [Fact]
        public void AFilesBuysAndSellsGoOutAsOneAnsweredOrderEachAndItsFuturesRowNamesTheFuturesAccount()
        {
            string path = Path.GetTempFileName();
            var answered = new ConcurrentDictionary<int, int>();
            OnEntrustResponse onEntrust = (response, functionNo, requestId) => answered[requestId] = functionNo;
            OnErrorResponse onError = (code, info, functionNo, requestId) => answered[requestId] = -code;
            UfxCallback.OnEntrustResponse += onEntrust;
            UfxCallback.OnErrorResponse += onError;
            try
            {
                File.WriteAllLines(path, new[]
                {
                    "[PTrade]QuoteID,[PTrade]Dopt,[PTrade]Security,[PTrade]Market,[PTrade]Price,[PTrade]Volume,[PTrade]Client,[PTrade]Heartbeat",
                    "Q1,1,600000,1,12.5,300,10001,0",
                    "Q2,SecuSell,1,2,9.8,200,10001,0",
                    "Q3,FutuBuyOpen,IF2406,F1,3500,1,10001,0",
                }, Encoding.Default);

                var rows = new List<BasketImportEntrustInfo>();
                var reader = new PTradeCsvReader();
                using (var sr = new StreamReader(path, Encoding.Default))
                {
                    reader.InputStream(sr);
                    reader.ReadHeader();
                    reader.InitHeader();
                    while (reader.Read())
                    {
                        var row = new BasketImportEntrustInfo();
                        reader.GetRecordFaster(row);
                        rows.Add(row);
                    }
                }

                Assert.Equal(new[] { EntrustBsEnum.SecuBuy, EntrustBsEnum.SecuSell, EntrustBsEnum.FutuBuyOpen }, rows.Select(r => r.EntrustBs).ToArray());
                Assert.Equal(new[] { UserType.Secu, UserType.Secu, UserType.Futu }, rows.Select(r => r.UserType).ToArray());

                // The rows name the logged-in account (the stand-in's 10001), which the login added to
                // the accounts that the multi-account service finds.
                Login.LoginTests.LogIn();
                var sent = TradeDataTests.Run(() =>
                {
                    var ids = new List<int>();
                    foreach (var row in rows.Where(r => r.EntrustBs == EntrustBsEnum.SecuBuy || r.EntrustBs == EntrustBsEnum.SecuSell))
                    {
                        var secuUser = (SecuUser)MultiAccountService.GetUser(row.UserType, row.FundAccount);
                        var request = new EntrustRequest(secuUser)
                        {
                            ExchangeType = row.ExchangeTypeStr,
                            StockCode = row.StockCodeStr.PadLeft(6, '0'),
                            EntrustAmount = int.Parse(row.EntrustAmountStr),
                            EntrustPrice = double.Parse(row.EntrustPriceStr),
                            EntrustBs = row.EntrustBs == EntrustBsEnum.SecuBuy ? EntrustBs.Buy : EntrustBs.Sell,
                            EntrustProp = row.EntrustProp,
                            QuoteNo = row.QuoteNo,
                        };
                        int requestId = RequestId.New();
                        Assert.Equal(requestId, secuUser.Api.EntrustAsync(request, requestId));
                        ids.Add(requestId);
                    }
                    return ids;
                });

                Assert.Equal(2, sent.Count);
                Assert.True(System.Threading.SpinWait.SpinUntil(() => sent.All(answered.ContainsKey), 20000), "an order got no answer");
                Assert.All(sent, id => Assert.Equal(362200, answered[id]));
            }
            finally
            {
                UfxCallback.OnEntrustResponse -= onEntrust;
                UfxCallback.OnErrorResponse -= onError;
                File.Delete(path);
            }
        }

        // A pledge row (the collateral transfer, .13) is answered under its request id; a row of an
        // income bond (EntrustIncomeBond, .15) takes the number of the reply it awaits, and the order
        // list shows it with the row's code and amount. Both go through the logged-in accounts' default
        // trade API, UFTApi, as PTradeApi sends them.
        [Fact]
        public void AnIncomeBondRowAndAPledgeRowGetTheirCounterNumbersOnTheDefaultTradeApi()
        {
            var secu = LoginTests.LogIn();
            var answered = new ConcurrentDictionary<int, KeyValuePair<int, string>>();
            OnEntrustResponse onEntrust = (response, functionNo, requestId) => answered[requestId] = new KeyValuePair<int, string>(functionNo, response.EntrustNo);
            UfxCallback.OnEntrustResponse += onEntrust;
            try
            {
                var credit = TradeDataTests.Run(() => new CreUser { FundAccount = "20001", AssetProp = '7', Api = new UFTApi() });
                int pledge = RequestId.New();
                TradeDataTests.Run(() => credit.Api.MarginAssureCommitAsync(new MarginAssureCommitRequest(credit)
                {
                    FundAccount = secu.FundAccount, FundAccountCrdt = credit.FundAccount, ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustBs = '1', EntrustProp = "0"
                }, pledge));
                Assert.True(System.Threading.SpinWait.SpinUntil(() => answered.ContainsKey(pledge), 20000), "the pledge got no answer");
                Assert.Equal(362302, answered[pledge].Key);
                Assert.Matches("^[0-9]+$", answered[pledge].Value);

                var bond = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.IncomeBondEntrust(new IncomeBondEntrustRequest(secu)
                {
                    StockCode = "SB0001", EntrustAmount = 1000, EntrustProp = "0", AssetProp = secu.AssetProp, QuoteNo = "Q1"
                })));
                Assert.False(bond.HasError, bond.ErrorInfo);
                var data = (SecuTradeData)secu.TradeData;
                var booked = TradeDataTests.Run(() =>
                {
                    TradeDataTests.Query(() => data.QueryEntrustInfo());
                    return data.GetEntrustInfos(e => e.EntrustNo == bond.Response.EntrustNo).Single();
                });
                Assert.Equal(("SB0001", 1000), (booked.StockCode, booked.EntrustAmount));
            }
            finally
            {
                UfxCallback.OnEntrustResponse -= onEntrust;
            }
        }

        // A third-board row (ThirdBoardEntrust, .F) goes out through the account's PTradeApi, which the
        // screen casts to: with PTrade on, the counter numbers it under its request id.
        [Fact]
        public void AThirdBoardRowIsNumberedByTheCounterOnPTrade()
        {
            var secu = LoginTests.LogInOnPTrade();
            var answered = new ConcurrentDictionary<int, KeyValuePair<int, string>>();
            OnEntrustResponse onEntrust = (response, functionNo, requestId) => answered[requestId] = new KeyValuePair<int, string>(functionNo, response.EntrustNo);
            UfxCallback.OnEntrustResponse += onEntrust;
            try
            {
                int requestId = RequestId.New();
                TradeDataTests.Run(() => ((PTradeApi)secu.Api).ThirdBoardEntrustAsync(new EntrustRequest(secu)
                {
                    ExchangeType = "9", StockCode = "430001", EntrustAmount = 1000, EntrustPrice = 5.0, EntrustBs = EntrustBs.Buy, EntrustProp = "0"
                }, requestId));
                Assert.True(System.Threading.SpinWait.SpinUntil(() => answered.ContainsKey(requestId), 20000), "the row got no answer");
                Assert.Equal(362213, answered[requestId].Key);
                // Keyed as PTradeApi's order query keys its rows: the number and the exchange.
                Assert.Matches("^[0-9]+&9$", answered[requestId].Value);
            }
            finally
            {
                UfxCallback.OnEntrustResponse -= onEntrust;
            }
        }
    }
}
