using System;
using System.Collections.Generic;
using WelvaFen;
using Xunit;

namespace PTrade.Tests.WelvaFen
{
    // Trading days are weekdays less the holidays worked out for the year (no datasource/jy.xml
    // overrides lie beside the tests).
    public class TradeDateTests
    {
        [Fact]
        public void NationalDayWeekIsClosedInARange()
        {
            // 2024-10-01 is a Tuesday: its seven days close Oct 1-4 and Oct 7; the end is excluded.
            Assert.Equal(new List<int> { 20240930, 20241008 }, TradeDate.GetTradeDateList(20240930, 20241009));
            Assert.Equal(2, TradeDate.GetTradeDateNum(20240930, 20241009));
        }

        [Theory]
        [InlineData(20240403, true)]
        [InlineData(20240404, false)] // Qingming, a Thursday, also closes the Friday
        [InlineData(20240405, false)]
        [InlineData(20240209, false)] // Spring Festival 2024-02-10 closes from its eve
        [InlineData(20240215, false)]
        [InlineData(20240216, true)]
        [InlineData(20200624, true)]
        [InlineData(20200625, false)] // Dragon Boat 2020 falls after a leap fourth month
        [InlineData(20200626, false)]
        [InlineData(20240406, false)] // Saturday
        public void HolidaysAndWeekendsAreNotTradeDates(int date, bool expected)
        {
            Assert.Equal(expected, TradeDate.IsTradeDate(date));
        }

        [Fact]
        public void RangesOutsideTheSupportedYearsOrReversedAreRefused()
        {
            Assert.ThrowsAny<Exception>(() => TradeDate.GetTradeDateList(20000101, 20000110));
            Assert.ThrowsAny<Exception>(() => TradeDate.GetTradeDateList(20240110, 20240101));
            Assert.ThrowsAny<Exception>(() => new global::WelvaFen.DateModel { Year = 2024, Month = 13, Date = 1 }.getTime());
        }
    }
}
