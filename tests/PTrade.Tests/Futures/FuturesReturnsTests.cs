using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.TradeApi;
using Xunit;

namespace PTrade.Tests.Futures
{
    // The futures order list (006), the basket's futures rows (019) and the arbitrage tool's futures legs (062) follow a
    // futures order by the counter's pushes, which FutuUFTTradeData subscribes to (620001) as the futures login starts it.
    // Its trade data take each push (FutuTradeData.EntrustReturn and DealReturn, which publish it) and queue it for their
    // lists and FutuEntrustUpdateMessage, whose handlers insert into the lists on the WPF dispatcher, which Mono lacks.
    public class FuturesReturnsTests
    {
        // A buy to open at the last price fills at once, one below it is cancelled: the trade data take the booking,
        // the fill and the cancel, each once with its status and amounts, with no query, though the subscription is
        // sent again (as FutuUFTTradeData.ValidateHeartBeat sends it every 30 s while no heartbeat comes).
        [Fact]
        public void AFuturesFillAndCancelReachTheTradeDataOnceEachWithNoQuery()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var orders = new List<(string, char, int, int)>();
            var deals = new List<(string, char, int, double)>();
            Action<EntrustReturnMessage> order = m =>
            {
                if (m.EntrustReturnType == NotificationType.Futu && m.EntrustReturn is FutuQryEntrustResponse e)
                    lock (orders) orders.Add((e.EntrustNo, e.EntrustStatus, e.BusinessAmount, e.EntrustAmount));
            };
            Action<NotifyMessage> deal = m =>
            {
                if (m.NotificationType == NotificationType.Futu && m.Message is FutuQryDealResponse d)
                    lock (deals) deals.Add((d.EntrustNo, d.EntrustStatus, d.BusinessAmount, d.BusinessPrice));
            };
            var hubs = (TradeDataTests.events.GetEvent<PubSubEvent<EntrustReturnMessage>>(), TradeDataTests.events.GetEvent<PubSubEvent<NotifyMessage>>());
            hubs.Item1.Subscribe(order);
            hubs.Item2.Subscribe(deal);
            try
            {
                FutuEntrustRequest Buy(int lots, double price) => new FutuEntrustRequest(futures)
                {
                    ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', EntrustAmount = lots, EntrustPrice = price
                };
                var (filled, cancelled) = TradeDataTests.Run(() =>
                {
                    for (int i = 0; i < 2; i++) TradeDataTests.Ok(((FutuUFTApi)futures.Api).Subscribe(new FutuSubscribeRequest(futures) { IssueType = 33101 }));
                    string fill = TradeDataTests.Ok(futures.Api.Entrust(Buy(1, 3800))).Response.EntrustNo;
                    string rest = TradeDataTests.Ok(futures.Api.Entrust(Buy(2, 3700))).Response.EntrustNo;
                    TradeDataTests.Ok(futures.Api.Withdraw(new FutuWithdrawRequest(futures) { ExchangeType = "F4", EntrustNo = rest }));
                    return (fill, rest);
                });
                OrderReturnsTests.Until(() => { lock (orders) lock (deals) return deals.Any(d => d.Item1 == filled) && orders.Any(o => o.Item1 == cancelled && o.Item2 == '6'); },
                    "the fill and the cancel did not reach the trade data");
                System.Threading.Thread.Sleep(1000);

                lock (orders)
                {
                    // The order's answer and its booking's push, and the cancel's push.
                    Assert.Equal(new[] { ('2', 0, 1), ('2', 0, 1) }, orders.Where(o => o.Item1 == filled).Select(o => (o.Item2, o.Item3, o.Item4)));
                    Assert.Equal(new[] { ('2', 0, 2), ('2', 0, 2), ('6', 0, 2) }, orders.Where(o => o.Item1 == cancelled).Select(o => (o.Item2, o.Item3, o.Item4)).OrderBy(o => o));
                }
                lock (deals) Assert.Equal(new[] { (filled, '8', 1, 3800d) }, deals.Where(d => d.Item1 == filled || d.Item1 == cancelled));
            }
            finally
            {
                hubs.Item1.Unsubscribe(order);
                hubs.Item2.Unsubscribe(deal);
            }
        }
    }
}
