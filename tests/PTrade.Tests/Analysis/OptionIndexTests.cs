using System;
using System.Collections.Generic;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.QuoteDataProcess;
using Xunit;

namespace PTrade.Tests.Analysis
{
    // The option index pipeline of QUABERIX.QuoteDataProcess: an underlying quote recomputes the
    // pair's indexes and writes them back to the quote adapter.
    public class OptionIndexTests
    {
        private static QuoteSnapshot Quote(string code, string callPut, decimal last, decimal bid, decimal ask, decimal strike = 0)
        {
            int expire = int.Parse(DateTime.Today.AddDays(89).ToString("yyyyMMdd"));
            var snapshot = new QuoteSnapshot { ProdCode = code, MarketCode = "XSHO", CallPut = callPut, LastPrice = last, ExercisePrice = strike, ExerciseDate = expire, ExpireDate = expire };
            snapshot.BidInfos.Add(new BidOfferInfo { No = 0, Price = bid, Amount = 10 });
            snapshot.OfferInfos.Add(new BidOfferInfo { No = 0, Price = ask, Amount = 10 });
            return snapshot;
        }

        [Fact]
        public void AnUnderlyingQuoteRefreshesThePairsIndexesInTheAdapter()
        {
            var call = new OptionIndexModel();
            call.UpdateSnapshot(Quote("10000001", "C", 0.25m, 0.24m, 0.26m, 3.0m));
            call.OptionIndexSnapshot.ProdCode = "10000001";
            call.OptionIndexSnapshot.MarketCode = "XSHO";
            var put = new OptionIndexModel();
            put.UpdateSnapshot(Quote("10000002", "P", 0.05m, 0.04m, 0.06m, 3.0m));
            put.OptionIndexSnapshot.ProdCode = "10000002";
            put.OptionIndexSnapshot.MarketCode = "XSHO";
            var underlying = Quote("510050", null, 3.2m, 3.19m, 3.21m);
            var pair = new OptionTCodeModel { COptionCode = call, POptionCode = put, ExercisePrice = 3.0m, UnderlyingSnapshot = underlying };

            var manage = new OptionIndexManage();
            manage.InitBasicData(new List<OptionTCodeModel> { pair }, new List<QuoteSnapshot> { underlying }, new List<QuoteSnapshot>());
            manage.AppendQueue(Quote("510050", null, 3.2m, 3.19m, 3.21m));

            var cache = QuaberixContext.QuoteAdapter.CachedData;
            var callIndex = cache.GetOptionIndexSnapshot("10000001", "XSHO");
            var putIndex = cache.GetOptionIndexSnapshot("10000002", "XSHO");
            Assert.NotNull(callIndex);
            Assert.NotNull(putIndex);
            // The call is in the money by 0.2; the out-of-the-money put shows no intrinsic value.
            Assert.Equal(QUABERIX.Common.RFVValue.Real, call.RFVValueType);
            Assert.Equal(0.2, callIndex.InnerPrice, 6);
            Assert.True(double.IsNaN(putIndex.InnerPrice));
            Assert.Equal((3.0 + 0.25 - 3.2) / 3.2, callIndex.Premium, 6);
            Assert.False(double.IsNaN(callIndex.MidIV));
        }

        [Fact]
        public void AFundOptionsBidAndAskVolatilitiesFollowItsBidAndAskPrices()
        {
            var put = new OptionIndexModel();
            put.UpdateSnapshot(Quote("10000002", "P", 0.15m, 0.1506m, 0.1512m, 3.1m));
            put.Snapshot.Underlying = "510050";

            put.UpdateFirstIV(3.0, new List<OptionTCodeModel>());

            // The two prices are the default pricing's at volatilities 0.186 and 0.187 (S 3.0, K 3.1, 90 days).
            Assert.Equal(0.186, put.OptionIndexSnapshot.BidIV, 3);
            Assert.Equal(0.187, put.OptionIndexSnapshot.AskIV, 3);
        }

        [Fact]
        public void AnOptionExpiringTomorrowHasTwoDaysToMaturity()
        {
            var model = new OptionIndexModel();
            model.UpdateSnapshot(new QuoteSnapshot { ExpireDate = int.Parse(DateTime.Today.AddDays(1).ToString("yyyyMMdd")) });

            Assert.Equal(2.0 / 365, model.MaturityTime, 9);
        }

        [Fact]
        public void AZeroUnderlyingPriceLeavesTheRatiosUntouched()
        {
            var call = new OptionIndexModel();
            call.UpdateSnapshot(Quote("10000001", "C", 0.25m, 0.24m, 0.26m, 3.0m));
            call.OptionIndexSnapshot.Premium = 1.5;

            call.UpdateRatios(0m);
            call.UpdateRatios(null);

            Assert.Equal(1.5, call.OptionIndexSnapshot.Premium);
        }
    }
}
