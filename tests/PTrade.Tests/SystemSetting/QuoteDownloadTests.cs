using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.SystemSetting;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using PTrade.Tests.Quantization;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // 017's manual quote download page (QtManualDownloadViewModel on QtDownloadBase, a WPF settings page) lists
    // the markets and K-line types shipped under SHFE; its download (028 QtDownloadService.OnQuoteDownload,
    // which Mono cannot make, as its log is a WPF plug-in) asks the quote adapter for the checked market's
    // codes (QuoteHelper.GetProductList) and, for each code, K-line type and year, posts to the quant server of
    // the quant login, chunk after chunk, saves each chunk's archive under PTradeQT, and at the last chunk
    // unpacks each (FileHelper.ExtractZip) and deletes it. The test sends and handles what the service does.
    [Collection("Back-test servers")]
    public class QuoteDownloadTests
    {
        [Fact]
        public void AManualDownloadOfAMarketAndAKLineTypeWritesAndUnpacksItsFilesAndAnEmptyChoiceIsRefused()
        {
            var global = CoreGlobal.Global;
            var markets = global.SystemConfig.GetItem(string.Format(QtDownloadConstants.Varieties, QtDownloadConstants.SHFE)).Items;
            var kLineTypes = global.SystemConfig.GetItem(string.Format(QtDownloadConstants.KLineTypes, QtDownloadConstants.SHFE)).Items;
            // The page's choice: the Shanghai market and one-minute K-lines, which the service sends as number 1
            // (QtDownloadService.GetKlineIndex), of the year of the stand-in's data.
            var market = markets.Single(m => m.GetAttribute("marketCode") == "XSHG");
            Assert.Contains(kLineTypes, k => k.Key == "Minute1");

            // The quant login that the shell's start runs for the user; QtServerVaild checks its server and user token.
            var user = QuantSession.LogIn();
            var context = global.QuantizationContext;
            Assert.False(string.IsNullOrEmpty(context.UserToken));

            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PTradeQT");
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                LoginQuoteTests.StandIn(0).Publish(LoginQuoteTests.Quote("600000", "XSHG", 10.5));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);
                List<QuoteCode> codes = null;
                QuoteHelper.GetProductList(new List<QuoteCode> { new QuoteCode { MarketCode = market.GetAttribute("marketCode") } }, list => codes = list.Cast<QuoteCode>().ToList());
                var code = codes.Single(c => c.ProdCode == "600000");

                var files = Download(context, folder, new { fund_account = user.FundAccount, userToken = context.UserToken, prod_code = code.ProdCode, prod_type = code.Mic, kline_key = 1, year = 2025 });
                // Three days of one-minute K-lines, a chunk each, each unpacked to its rows under their header.
                Assert.Equal(3, files.Count);
                var lines = files.SelectMany(f => File.ReadAllLines(Path.Combine(folder, f)).Skip(1)).ToList();
                Assert.Equal(3 * 240, lines.Count);
                Assert.All(lines, l => Assert.StartsWith("600000,XSHG,", l));

                // An empty choice: no code, no K-line type.
                Assert.Null(Download(context, folder, new { fund_account = user.FundAccount, userToken = context.UserToken, prod_code = "", prod_type = (string)null, kline_key = 0, year = 2025 }));
            });
        }

        /// <summary>
        /// The chunks of one request as QtDownloadService.ChunkDownloadFile fetches them (the request with its
        /// chunk_index, the session's cookies), saved under the folder and unpacked there; null on an HTTP error.
        /// </summary>
        private static List<string> Download(QuantizationContext context, string folder, object request)
        {
            var url = context.Server.TrimEnd('/') + "/qtfile/api/quote/download_history_kline";
            Directory.CreateDirectory(folder);
            var archives = new List<string>();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Cookie", string.Join(";", context.CookieContainer.GetCookies(new Uri(context.Server)).Cast<Cookie>().Select(c => $"{c.Name}={c.Value}")));
                for (int chunk = 0; ; chunk++)
                {
                    var body = JObject.FromObject(request);
                    body["chunk_index"] = chunk;
                    var response = client.PostAsync(url, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
                    if (!response.IsSuccessStatusCode) return null;
                    var archive = response.Content.Headers.ContentDisposition.FileName.Trim('"');
                    File.WriteAllBytes(Path.Combine(folder, archive), response.Content.ReadAsByteArrayAsync().Result);
                    archives.Add(archive);
                    Assert.Equal(chunk.ToString(), response.Headers.GetValues("X-Chunk-Index").Single());
                    if (response.Headers.GetValues("X-Chunk-flag").Single() == "1") break;
                }
            }
            foreach (var archive in archives)
            {
                Assert.False(FileHelper.ExtractZip(archive, folder).HasError);
                File.Delete(Path.Combine(folder, archive));
            }
            return archives.Select(a => Path.ChangeExtension(a, ".csv")).ToList();
        }
    }
}
