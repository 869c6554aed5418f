using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using QUABERIX.InformationAdapter.TortaRel;
using Xunit;

namespace PTrade.Tests.Information
{
    /// <summary>How the information server's items are read into the adapter's models.</summary>
    public class TortaRelModelTests
    {
        [Fact]
        public void PublishDatesAreReadFromTheStampOrTheMinuteFormatAndOtherwiseGiveMinValue()
        {
            var items = JsonConvert.DeserializeObject<List<TALTATORNewsItem>>(
                "[{\"news_id\":\"1\",\"info_title\":\"t\",\"media\":\"m\",\"info_publ_date\":\"20240102093015123\"}," +
                "{\"news_id\":\"2\",\"info_publ_date\":\"2024-01-03 10:20\"}," +
                "{\"news_id\":\"3\",\"info_publ_date\":\"yesterday\"}]");

            Assert.Equal(new DateTime(2024, 1, 2, 9, 30, 15, 123), items[0].PublishDate);
            Assert.Equal("t", items[0].InfoTitle);
            Assert.Equal(new DateTime(2024, 1, 3, 10, 20, 0), items[1].PublishDate);
            Assert.Equal(DateTime.MinValue, items[2].PublishDate);
        }

        [Fact]
        public void MarqueeTimesShowTheTimeForRecentItemsAndTheDayForOlderOnes()
        {
            DateTime now = DateTime.Now, old = DateTime.Today.AddDays(-5).AddHours(8);
            string json = "[{\"title\":\"a\",\"publish_date\":\"" + now.ToString("yyyy-MM-dd HH:mm:ss") + "\"}," +
                "{\"title\":\"b\",\"publish_date\":\"" + old.ToString("yyyy-MM-dd HH:mm") + "\"},{\"title\":\"c\",\"publish_date\":\"soon\"}]";

            var items = JsonConvert.DeserializeObject<List<TALTATORMarqueeItem>>(json);

            Assert.Equal(now.ToString("HH:mm"), items[0].PublishDate);
            Assert.Equal(old.ToString("MM-dd"), items[1].PublishDate);
            Assert.Equal(DateTime.MinValue.ToShortTimeString(), items[2].PublishDate);
        }
    }
}
