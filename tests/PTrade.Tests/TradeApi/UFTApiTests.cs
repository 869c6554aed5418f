using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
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
        private static UFTApi Connect() => Infrastructure.TradeDataTests.Run(() => new UFTApi());

        private static EntrustRequest Order(int amount) => new EntrustRequest(null)
        {
            FundAccount = "100001", ExchangeType = "1", StockCode = "600000", EntrustAmount = amount, EntrustPrice = 10.5
        };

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

        // The jobs of the order panels and the order query, through the user that the login gives
        // (behind the licence) and its trade API, UFTApi.
        private static T Trade<T>(System.Func<SecuUser, Task<T>> job)
        {
            var secu = Login.LoginTests.LogIn();
            return Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(job(secu)));
        }

        private static EntrustRequest Order(SecuUser secu, int amount, double price = 10.5) => new EntrustRequest(secu)
        {
            ExchangeType = "1", StockCode = "600000", EntrustAmount = amount, EntrustPrice = price, EntrustBs = EntrustBs.Buy, EntrustProp = "0"
        };

        [Fact]
        public void AStockOrderPlainOrSplitComesBackWithTheCounterNumbers()
        {
            var plain = Trade(secu => secu.Api.Entrust(Order(secu, 100)));
            var split = Trade(secu => secu.BatchEntrust(new[] { Order(secu, 100), Order(secu, 200) }));

            Assert.False(plain.HasError, plain.ErrorInfo);
            Assert.Matches("^[0-9]+$", plain.Response.EntrustNo);
            Assert.False(split.HasError, split.ErrorInfo);
            Assert.Equal(2, split.Response.SuccessNum);
            // Each part of the split answers under its own request with the counter's number.
            Assert.All(split.Response.Responses, r => Assert.Matches("^[0-9]+$", r.EntrustNo));
            Assert.NotEqual(split.Response.Responses[0].EntrustNo, split.Response.Responses[1].EntrustNo);
        }

        // The swerve and multi-account panels ask how much the funds buy at the order price.
        [Fact]
        public void TheMaxBuyQueryAnswersTheLotsTheFundsBuy()
        {
            // The stand-in's account 10061 holds 100000 in funds, which no order touches.
            var max = Trade(secu => secu.Api.QueryEnableBuy(new EnableBuyQryRequest(secu) { FundAccount = "10061", ExchangeType = "1", StockCode = "600000", EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0" }));

            Assert.False(max.HasError, max.ErrorInfo);
            Assert.Equal(9500, max.Response.EnableBuyAmount);
        }

        // The ETF panel's redemption (074 ETFEntrustPanelViewModel, through SecuApiService): each
        // is numbered and kept, and the order query reads back its amount; one of no shares is refused.
        [Fact]
        public void AnETFRedemptionIsNumberedAndShowsInTheOrderQuery()
        {
            var data = (SecuTradeData)Login.LoginTests.LogIn().TradeData;
            Reply<EntrustResponse> Redeem(int amount) => Trade(secu => secu.SecuApiService.ETFRedeem(new ETFRedeemRequest(secu)
            {
                ExchangeType = "1", StockCode = "510050", EntrustAmount = amount, EntrustBs = '2', EntrustProp = "0"
            }));
            var (one, two) = (Redeem(60000), Redeem(120000));

            Assert.True(Redeem(0).HasError);
            Assert.False(Trade(secu => data.QueryEntrustInfo()).HasError);
            Assert.Equal(60000, data.EntrustDictionary[one.Response.EntrustNo].EntrustAmount);
            Assert.Equal(120000, data.EntrustDictionary[two.Response.EntrustNo].EntrustAmount);
        }

        [Fact]
        public void ABatchOrderComesBackWithTheCounterNumberOfEachOrder()
        {
            var data = (SecuTradeData)Login.LoginTests.LogIn().TradeData;
            var batch = Trade(secu => secu.Api.SecuBatchEntrust(new SecuBatchEntrustRequest(secu)
            {
                EntrustNum = 2, ExchangeTypeStr = "11", EntrustBsStr = "11", StockCodeStr = "600000|600000|",
                EntrustPriceStr = "10.5|10.5|", EntrustAmountStr = "100|0|", EntrustPropStr = "00"
            }));

            Assert.False(batch.HasError, batch.ErrorInfo);
            Assert.Equal(1, batch.Response.SuccessNum);
            Assert.Equal(1, batch.Response.FailNum);
            Assert.Equal("01", batch.Response.EntrustResult);
            // Numbered as UFTApi's order query numbers its rows.
            Assert.Matches("^[0-9]+\\|\\|$", batch.Response.EntrustNoStr);
            // The numbered part is an order of the counter's book, which the order query and the counter's
            // returns show filled.
            Trade(secu => data.QueryEntrustInfo());
            var no = batch.Response.EntrustNoStr.Split('|')[0];
            Assert.True(System.Threading.SpinWait.SpinUntil(() => data.EntrustDictionary.TryGetValue(no, out var e) && e.EntrustStatus == '8', 20000));
            Assert.Equal(100, data.EntrustDictionary[no].EntrustAmount);
        }

        [Fact]
        public void ACancelOfAListedOrderSendsItsNumber()
        {
            // A key of an order by its number and exchange, as a listed order may have.
            var sent = PTradeApiTests.Sent(333017, () => new UFTApi().Withdraw(new WithdrawRequest(null) { FundAccount = "10001", EntrustNo = "1024:1", EntrustProp = "0" }));

            Assert.Equal(1024, sent.GetInt("entrust_no"));
        }

        // The stand-in's shipped account 10001 holds 600000, whose last price there is 10.50.
        [Fact]
        public void ABuyThatFillsShowsInTheOrderDealHoldingAndFundQueries()
        {
            var data = (SecuTradeData)Login.LoginTests.LogIn().TradeData;
            PositionQryResponse Held() => data.PositionInfos.Single(p => p.StockCode == "600000");
            Trade(secu => data.QueryCapitalInfo());
            Trade(secu => data.QueryPositionInfo());
            double funds = data.CapitalInfo.EnableBalance;
            long held = Held().CurrentAmount;

            var order = Trade(secu => secu.Api.Entrust(Order(secu, 300)));
            Assert.False(order.HasError, order.ErrorInfo);
            Assert.All(new[] { Trade(secu => data.QueryEntrustInfo()), Trade(secu => data.QueryDealInfo()), Trade(secu => data.QueryPositionInfo()), Trade(secu => data.QueryCapitalInfo()) },
                r => Assert.False(r.HasError, r.ErrorInfo));

            var entrust = data.EntrustDictionary[order.Response.EntrustNo];
            // The fill comes with its deal return, a moment after the order's booking.
            OrderReturnsTests.Until(() => entrust.EntrustStatus == '8', "the fill did not reach the order's row");
            Assert.Equal(300, entrust.EntrustAmount);
            Assert.Equal(300, entrust.BusinessAmount);
            var deal = Assert.Single(data.GetDealInfos(d => d.EntrustNo == order.Response.EntrustNo));
            Assert.Equal(300, deal.BusinessAmount);
            Assert.Equal(10.5, deal.BusinessPrice);
            Assert.Equal(held + 300, Held().CurrentAmount);
            Assert.Equal(funds - 3150, data.CapitalInfo.EnableBalance, 6);
        }

        [Fact]
        public void AnUnfilledOrderIsReportedUntilTheOrderQueryCancelsIt()
        {
            var data = (SecuTradeData)Login.LoginTests.LogIn().TradeData;
            var order = Trade(secu => secu.Api.Entrust(Order(secu, 100, 10.0)));
            Trade(secu => data.QueryEntrustInfo());
            var entrust = data.EntrustDictionary[order.Response.EntrustNo];
            Assert.Equal('2', entrust.EntrustStatus);

            // As the order query's cancel builds it from the order's row.
            Reply<BatchWithdrawResponse> Cancel() => Trade(secu => secu.BatchWithdraw(new[] { new WithdrawRequest(secu) { EntrustNo = entrust.EntrustNo, EntrustProp = entrust.EntrustProp, ExchangeType = entrust.ExchangeType } }));
            var cancel = Cancel();
            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal(1, cancel.Response.SuccessNum);
            Trade(secu => data.QueryEntrustInfo());
            // The order's returns may be handled after the query's answer; the last, the cancel's, shows it cancelled.
            OrderReturnsTests.Until(() => data.EntrustDictionary[order.Response.EntrustNo].EntrustStatus == '6', "the cancel did not reach the order's row");
            // A cancelled order is no longer open.
            Assert.Equal(1, Cancel().Response.FailNum);
        }

        [Fact]
        public void AMarginOrderPlainOrSplitComesBackWithTheCounterNumbers()
        {
            Login.LoginTests.LogIn();
            // Made by hand: LoginHelper.CreditLogin stops on the stand-in (SaveCreditUser), whose login
            // answer names no account, so the securities user has none to group the credit one under.
            var credit = Infrastructure.TradeDataTests.Run(() => new CreUser { FundAccount = "20001", AssetProp = '7', Api = new UFTApi() });
            MarginEntrustRequest Margin(int amount) => new MarginEntrustRequest(credit)
            {
                ExchangeType = "1", StockCode = "600000", EntrustAmount = amount, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0", EntrustType = '6'
            };

            var plain = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(credit.Api.MarginEntrust(Margin(100))));
            var split = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(credit.BatchEntrust(new[] { Margin(100), Margin(300) })));

            Assert.False(plain.HasError, plain.ErrorInfo);
            Assert.Matches("^[0-9]+$", plain.Response.EntrustNo);
            Assert.False(split.HasError, split.ErrorInfo);
            Assert.Equal(2, split.Response.SuccessNum);
            Assert.All(split.Response.Responses, r => Assert.Matches("^[0-9]+$", r.EntrustNo));
        }
    }
}
