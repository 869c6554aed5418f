using System.Collections.Generic;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Abnormal-behaviour control, sealed limit (index "Ca"): our resting orders at a limit-up price
    // warn once they reach A (10000 shares) or B (10000 in value) and C percent of the market's
    // queue, and have kept so for D minutes; the first passing check only starts the clock.
    public class AbnormalBehaviorRiskTests
    {
        private static ContinuousAuctionKeepLimit Rule()
        {
            // The settings come from the counter at login; here they are set as that query would.
            var settings = new Dictionary<string, RiskSettingQryResponse>
            {
                ["Ca002"] = new RiskSettingQryResponse { EnableFlag = '1', RiskParameterA = 1, RiskParameterB = 100, RiskParameterC = 30, RiskParameterD = 0 },
            };
            var before = IoC.GetInstance;
            // The service starts beside the shared settings and no message hub.
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : null;
            try
            {
                AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary = settings;
                return new ContinuousAuctionKeepLimit();
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        private static QuoteSnapshot LimitUp(long queueHands) => new QuoteSnapshot
        {
            ProdCode = "600000", Name = "沪市示例", LastPrice = 11m, UpPrice = 11m, DownPrice = 9m, PreClose = 10m, SharesPerHand = 100,
            BidInfos = new List<BidOfferInfo> { new BidOfferInfo { Price = 11m, Amount = queueHands } },
            OfferInfos = new List<BidOfferInfo>(),
        };

        private static EntrustQryResponse Resting(double price, char bs, int amount)
            => new EntrustQryResponse { StockCode = "600000", EntrustPrice = price, EntrustBS = bs, EntrustingAmount = amount };

        private static bool Warns(long queueHands, params EntrustQryResponse[] orders)
        {
            var rule = Rule();
            rule.UpdateSnapshot(LimitUp(queueHands));
            rule.UpdateEntrustInfos("600000", new List<EntrustQryResponse>(orders));
            Assert.False(rule.RiskCheck("600000").IsTriggered);
            return rule.RiskCheck("600000").IsTriggered;
        }

        [Fact]
        public void ALargeShareOfTheLimitUpQueueWarns()
        {
            // 20000 of a 50000-share queue is 40 %.
            Assert.True(Warns(500, Resting(11, '1', 20000)));
            // 10000 of 50000 is 20 %, below C.
            Assert.False(Warns(500, Resting(11, '1', 10000)));
            // Orders below the limit or on the selling side are not in the queue.
            Assert.False(Warns(500, Resting(10.99, '1', 20000), Resting(11, '2', 20000)));
        }

        // A buy at the limit price that would take our share of the queue past C is capped; once a
        // later snapshot trades off the limit, the same buy is no longer capped.
        [Fact]
        public void AnOrderAtTheOldLimitIsNotCappedOnceTheLimitOpens()
        {
            var rule = Rule();
            rule.UpdateSnapshot(LimitUp(500));
            rule.UpdateEntrustInfos("600000", new List<EntrustQryResponse> { Resting(11, '1', 20000) });
            Assert.True(rule.EntrustRiskCheck("600000", 11, 20000, '1').IsTriggered);

            var open = LimitUp(500);
            open.LastPrice = 10.9m;
            open.OfferInfos.Add(new BidOfferInfo { Price = 11m, Amount = 10 });
            rule.UpdateSnapshot(open);
            Assert.False(rule.EntrustRiskCheck("600000", 11, 20000, '1').IsTriggered);
        }
    }
}
