using System;
using System.IO;
using System.Linq;
using InformationServer;
using QUABERIX.Adapter.Information;
using QUABERIX.Core;
using QUABERIX.InformationAdapter.TortaRel;
using Xunit;

namespace PTrade.Tests.Information
{
    /// <summary>
    /// The information adapter that the configuration names, created by the context as the program
    /// does it, against the information server stand-in on this machine.
    /// </summary>
    [Collection("Information adapter")]
    public class TortaRelementTests : IDisposable
    {
        private readonly InformationStandInServer server = new InformationStandInServer().AddClient("ptrade", "s3cret").Start();

        private IInformationAdapter Adapter(string secret = "s3cret")
        {
            QuaberixContext.InitInformationAdapter(InfoAdapterConfig.Load(InformationConfig.Write(
                "QUABERIX.InformationAdapter.TortaRel", "QUABERIX.InformationAdapter.TortaRel.TortaRelement",
                "domain", server.Domain, "client_id", "ptrade", "client_secret", secret)));
            // The adapter keeps its token for every instance: each test starts without one.
            ((TortaRelement)QuaberixContext.InformationAdapter).GetToken();
            return QuaberixContext.InformationAdapter;
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void TheShippedConfigurationNamesTheAdapterThatTakesItsTokenAndNewsFromTheStandIn()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", "InfoAdapterConfig.xml");
            using (var shipped = InformationStandInServer.FromConfiguration(file).Start())
            {
                QuaberixContext.InitInformationAdapter(InfoAdapterConfig.Load(file));
                var adapter = Assert.IsType<TortaRelement>(QuaberixContext.InformationAdapter);
                adapter.GetToken();
                shipped.PublishNews("600570", "业绩预告", "证券时报", new DateTime(2024, 3, 1, 9, 30, 0));

                Assert.Equal("业绩预告", Assert.Single(adapter.GetNewsList("600570", "XSHG", 1, 100).Data).InfoTitle);
            }
        }

        [Fact]
        public void TheNewsOfAStockAreReadNewestFirstWithTheirDetailLinks()
        {
            server.PublishNews("600570", "业绩预告", "证券时报", new DateTime(2024, 3, 1, 9, 30, 0));
            server.PublishNews("600570", "股东大会", "上海证券报", new DateTime(2024, 3, 5, 15, 1, 2));
            server.PublishNews("000001", "other", "m", new DateTime(2024, 3, 6));

            var news = Adapter().GetNewsList("600570", "XSHG", 1, 100);

            Assert.Equal(new[] { "股东大会", "业绩预告" }, news.Data.Select(n => n.InfoTitle));
            Assert.Equal(new DateTime(2024, 3, 5, 15, 1, 2), news.Data[0].PublishDate);
            Assert.Equal("上海证券报", news.Data[0].Media);
            Assert.Equal("http://news.gw.com.cn/wen/pd.news/" + news.Data[0].NewsId + ".html", news.Data[0].URL);
        }

        [Fact]
        public void TheAnnouncementsOfAStockAreReadPageByPage()
        {
            for (int day = 1; day <= 3; day++)
            {
                server.PublishAnnouncement("600570", "示例科技", "公告" + day, "PDF", "上交所", new DateTime(2024, 4, day));
            }

            var page = Adapter().GetAnnouncementList("600570", "XSHG", 2, 2);

            var item = Assert.Single(page.Data);
            Assert.Equal("公告1", item.InfoTitle);
            Assert.Equal("PDF", item.FileType);
            Assert.Equal("上交所", item.SourceName);
            Assert.Equal("http://news.gw.com.cn/wen/nt.detail/" + item.URLId + "/公告1.html", item.URL);
        }

        [Fact]
        public void AnAnnouncementTitleWithASlashAndASpaceKeepsItsDetailLinkOnOnePath()
        {
            server.PublishAnnouncement("600570", "示例科技", "2024/03 年报", "PDF", "上交所", new DateTime(2024, 4, 1));

            var item = Assert.Single(Adapter().GetAnnouncementList("600570", "XSHG", 1, 10).Data);

            Assert.Equal("http://news.gw.com.cn/wen/nt.detail/" + item.URLId + "/2024%2F03%20年报.html", item.URL);
        }

        [Fact]
        public void AnExpiredTokenIsRenewedOnceAndTheRequestRepeated()
        {
            var adapter = Adapter();
            Assert.Empty(adapter.GetReportList("600570", "XSHG").Data);
            server.PublishReport("600570", "深度报告", "研究所", new DateTime(2024, 5, 6));
            server.ExpireTokens();

            var report = Assert.Single(adapter.GetReportList("600570", "XSHG").Data);

            Assert.Equal("深度报告", report.Title);
            Assert.Equal("http://research.gw.com.cn/wen/rp.jump/" + report.TextId + ".html", report.URL);
        }

        [Fact]
        public void TheFlashFeedIsReadIntoTheMarquee()
        {
            DateTime published = DateTime.Now;
            server.PublishFlash("gw_flash_cn", "快讯", "财经", published, "http://127.0.0.1/flash/1.html");
            server.PublishFlash("other", "x", "y", published, "http://127.0.0.1/flash/2.html");

            var marquee = Assert.Single(Adapter().GetMarqueeList(10).Data);

            Assert.Equal("快讯", marquee.Title);
            Assert.Equal(published.ToString("HH:mm"), marquee.PublishDate);
            // The link that a click on the marquee's line opens (065 QuaberixInfoNewsMarquee).
            Assert.Equal("http://127.0.0.1/flash/1.html", marquee.Url);
        }

        [Fact]
        public void RefusedCredentialsOrARefusedRequestGiveNoList()
        {
            server.PublishNews("600570", "t", "m", DateTime.Now);

            Assert.Null(Adapter("wrong").GetNewsList("600570", "XSHG"));
            Assert.Null(Adapter().GetAnnouncementList("", "XSHG"));
            Assert.Null(Adapter().GetNewsList("600570", "XSHG", 0, 10));
        }
    }
}
