using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Common.Models;
using SELLAFEN;
using SELLAFEN.AlgoTrade;
using SELLAFEN.Common;
using SELLAFEN.FutureSpotArbitrage;
using Xunit;

namespace PTrade.Tests.Sellafen
{
    public class FutureSpotTests
    {
        private static QuoteSnapshot Book(decimal bid, decimal offer, decimal down, decimal up)
        {
            return new QuoteSnapshot
            {
                LastPrice = (bid + offer) / 2, UpPrice = up, DownPrice = down,
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = bid, Amount = 100 } },
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = offer, Amount = 100 } },
            };
        }

        [Fact]
        public void TheLegsOfABasisArePricedAtTheirLevelsMovedByTheirTicks()
        {
            var calc = new CalcCommonFunc();
            var spot = Book(10.00m, 10.01m, 9m, 11m);
            var future = Book(3999.8m, 4000.0m, 3600m, 4400m);

            double spotBuy = calc.GetStockLastPriceByBuySellHandicap(spot, Handicap.Sell1, calc.GetStockOffsetPrice(SecurityBsDirectionEnum.Buy, 3, 0.01));
            double futureSell = calc.GetFutureLastPriceByBuySellHandicap(future, FutureHandicap.BuyPrice, calc.GetFutureOffsetPrice(FutureDirections.PDK, 2, 0.2));

            Assert.Equal(10.04, spotBuy, 6);
            Assert.Equal(3999.4, futureSell, 6);
        }

        [Fact]
        public void ALegIsKeptInsideTheDayLimitsAndAnEmptyLevelGivesNoPrice()
        {
            var calc = new CalcCommonFunc();
            var spot = Book(10.98m, 10.99m, 9m, 11m);

            Assert.Equal(11.0, calc.GetStockLastPriceByBuySellHandicap(spot, Handicap.Sell1, calc.GetStockOffsetPrice(SecurityBsDirectionEnum.Buy, 5, 0.01)), 6);
            Assert.Equal(9.0, calc.GetFutureLastPriceByBuySellHandicap(Book(9.01m, 9.02m, 9m, 11m), FutureHandicap.BuyPrice, calc.GetFutureOffsetPrice(FutureDirections.kd, 3, 0.01)), 6);
            Assert.Equal(0, calc.GetStockLastPriceByBuySellHandicap(spot, Handicap.Sell2, 0.03));
        }

        [Fact]
        public void AFuturesLegCountsEachFillOnceAndOnlyLiveOrdersAsOpen()
        {
            var leg = new FutureDetailMonitor();
            int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));

            leg.UpdateDic(new FutureEntrustQueryResponse { OrderRef = "1", EntrustDate = today - 1, EntrustAmount = 3, BusinessAmount = 3, EntrustStatus = EntrustStatus.EntrustState_nt_success });
            leg.UpdateDic(new FutureEntrustQueryResponse { OrderRef = "2", EntrustDate = today, EntrustAmount = 5, BusinessAmount = 2, EntrustPrice = 4000.2, EntrustStatus = EntrustStatus.EntrustState_nt_partsuccess });
            leg.UpdateDic(new FutureEntrustQueryResponse { OrderRef = "3", EntrustDate = today, EntrustAmount = 4, BusinessAmount = 4, EntrustPrice = 4001.0, EntrustStatus = EntrustStatus.EntrustState_nt_success });

            Assert.Equal(9, leg.DealAmount);
            Assert.Equal(3, leg.TradingAmount);
            Assert.Equal(4000.2, leg.LastEntrustPrice);
        }

        [Fact]
        public void AStockAtItsLowerLimitWithNoBidsIsDownAndAtItsUpperLimitWithNoOffersUp()
        {
            // The calculator's constructor reads its template's WPF host; the state is set from the snapshot alone.
            var calc = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(BasisMonitorCalc));
            var init = typeof(BasisMonitorCalc).GetMethod("ItemInitMethod", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var stocks = new Dictionary<string, StockAttributes> { { "600000.SH", new StockAttributes() } };
            var down = Book(9.00m, 9.01m, 9m, 11m);
            down.LastPrice = 9m;
            down.BidInfos[0].Amount = 0;
            var up = Book(10.99m, 11.00m, 9m, 11m);
            up.LastPrice = 11m;
            up.OfferInfos[0].Amount = 0;

            init.Invoke(calc, new object[] { stocks, "600000.SH", down });
            Assert.Equal(SecurityStatusEnum.Down, stocks["600000.SH"].State);
            init.Invoke(calc, new object[] { stocks, "600000.SH", up });
            Assert.Equal(SecurityStatusEnum.Up, stocks["600000.SH"].State);
        }
    }

    public class AlgoTradeTests
    {
        private class Twap : AlgoTWAPTradeMonitor
        {
            public Twap(AlgoTwapSetting setting, int fromHour, int fromMinute, int toHour, int toMinute)
            {
                TradeSetting = setting;
                TradeSetings = new AlgorithmSetting
                {
                    TriggerBeginTime = DateTime.Today.AddHours(fromHour).AddMinutes(fromMinute),
                    TriggerEndTime = DateTime.Today.AddHours(toHour).AddMinutes(toMinute),
                    Step = Utility.GetSliceSetp(setting.TimeStep),
                };
                InitTriggerTime();
            }

            public void StopTimeOf(AlgoEntrustInfo entrust) => GetEntrustInfoStopTime(entrust);

            public void Modify() => ModifyTriggerTime();
        }

        private static AlgoTwapSetting Setting(AlgorithmicStepTpye step)
        {
            return new AlgoTwapSetting { TimeStep = step, CommissionTimeRandomOffset = RandomOffsetType.None };
        }

        [Fact]
        public void ATwapPlacesOneSliceEveryStepOfItsWindow()
        {
            var twap = new Twap(Setting(AlgorithmicStepTpye.M5), 13, 0, 14, 0);

            Assert.Equal(12, twap.TradeSetings.SliceCount);
            Assert.Equal(DateTime.Today.AddHours(13).AddMinutes(5), twap.TrigerTimes.First());
            Assert.Equal(DateTime.Today.AddHours(14), twap.TrigerTimes.Last());
        }

        [Fact]
        public void ATwapWindowOverTheMiddayBreakSkipsIt()
        {
            var twap = new Twap(Setting(AlgorithmicStepTpye.M30), 11, 0, 13, 30);

            Assert.Equal(new[] { DateTime.Today.AddHours(11).AddMinutes(30), DateTime.Today.AddHours(13).AddMinutes(30) }, twap.TrigerTimes);
            Assert.Equal(3600, Utility.GetSeconds(DateTime.Today.AddHours(11), DateTime.Today.AddHours(13).AddMinutes(30)));
        }

        [Fact]
        public void AnOlderOrderAtTheLastSliceStopsAtTheTriggerAfterItsOwnSlice()
        {
            var twap = new Twap(Setting(AlgorithmicStepTpye.M5), 13, 0, 14, 0);
            twap.TradeSetings.SliceIndex = twap.TradeSetings.SliceCount;
            var entrust = new AlgoEntrustInfo();

            twap.StopTimeOf(entrust);

            Assert.Equal(DateTime.Today.AddHours(13).AddMinutes(10), entrust.StopTime);
        }

        [Fact]
        public void AChangedTwapAddsNoSliceBesideAKeptTimeThatWasShiftedEarlier()
        {
            var twap = new Twap(Setting(AlgorithmicStepTpye.M5), 13, 0, 14, 0);
            twap.TrigerTimes = new List<DateTime> { DateTime.Today.AddHours(13).AddMinutes(5), DateTime.Today.AddHours(13).AddMinutes(9.5) };

            twap.Modify();

            Assert.Equal(12, twap.TradeSetings.SliceCount);
            Assert.Equal(DateTime.Today.AddHours(13).AddMinutes(15), twap.TrigerTimes[2]);
        }
    }
}
