// Stand-in for the quant server's quote download (/qtfile/api/quote/…, which 028's QtDownloadService posts
// to from 017's quote download pages): answered from the quote data beside the stand-in (QuoteData.cs) for a
// user token that its login handed out. A download is a table of rows cut into chunks of at most ChunkRows:
// the request's chunk_index names the chunk, and each answer is a zip archive (its file name in
// Content-Disposition) holding that chunk's rows as a CSV file under its header, with X-Chunk-Index and
// X-Chunk-flag ("1" on the last chunk). The tables: a code's K-lines of a year, of the period that the
// K-line number names (download_history_kline), the codes (download_base_data), the intraday trend of every
// code between two dates (download_trend_data) and the financial report rows dated between them
// (download_fundamentals). A table with no rows is one chunk of its header alone. Refused (an error body as
// the service reads it): an unknown token, a code the data does not hold or of another market, an unknown
// K-line number, dates that do not read or run backwards, a chunk past the last.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private const string QuoteResource = "qtfile/api/quote/";

        /// <summary>The rows of one chunk of a download: a trading day of one-minute K-lines.</summary>
        private const int ChunkRows = QuoteData.DayMinutes;

        /// <summary>The service's K-line numbers (QtDownloadService.GetKlineIndex) and the minutes of their periods.</summary>
        private static readonly Dictionary<int, int> KLinePeriods = new Dictionary<int, int>
        {
            { 1, 1 }, { 2, 5 }, { 3, 15 }, { 4, 30 }, { 5, 60 }, { 13, 120 }, { 6, QuoteData.DayMinutes }
        };

        private static readonly string[] DownloadResources = { "download_history_kline", "download_base_data", "download_trend_data", "download_fundamentals" };

        private const string KLineHeader = "code,market,date,time,open,high,low,close,volume,amount";

        /// <summary>Answers a quote download request with its chunk, or refuses it.</summary>
        private void AnswerDownload(HttpListenerContext context, string resource)
        {
            if (!DownloadResources.Contains(resource))
            {
                Reply(context, 404, DownloadError(404, "no such resource: " + QuoteResource + resource));
                return;
            }
            JObject fields;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                try { fields = JObject.Parse(reader.ReadToEnd()); }
                catch (JsonException) { fields = new JObject(); }
            }
            if (!QuantLogin.Knows((string)fields["userToken"]))
            {
                Reply(context, 401, DownloadError(401, "no session of user token " + fields["userToken"]));
                return;
            }
            var table = Download(resource, fields, out var error);
            int index = (int?)fields["chunk_index"] ?? 0;
            int chunks = table == null ? 0 : Math.Max(1, (table.Value.Lines.Count + ChunkRows - 1) / ChunkRows);
            if (table != null && (index < 0 || index >= chunks)) error = $"no chunk {index} of {chunks}";
            if (error != null)
            {
                Reply(context, 400, DownloadError(400, error));
                return;
            }
            var name = table.Value.Name + "." + index.ToString(CultureInfo.InvariantCulture);
            var response = context.Response;
            response.AddHeader("X-Chunk-Index", index.ToString(CultureInfo.InvariantCulture));
            response.AddHeader("X-Chunk-flag", index == chunks - 1 ? "1" : "0");
            ReplyZip(response, name, ".csv", string.Concat(new[] { table.Value.Header }.Concat(table.Value.Lines.Skip(index * ChunkRows).Take(ChunkRows)).Select(l => l + Environment.NewLine)));
        }

        /// <summary>Answers with a zip archive (its file name, name.zip, in Content-Disposition) of one file, name plus extension, holding the text.</summary>
        private static void ReplyZip(HttpListenerResponse response, string name, string extension, string text)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry(name + extension).Open(), new UTF8Encoding(false)))
                    writer.Write(text);
                body = memory.ToArray();
            }
            response.StatusCode = 200;
            response.ContentType = "application/zip";
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + ".zip\"");
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>The table a download resource asks for (its file name, header and lines), or null and why it is refused.</summary>
        private static (string Name, string Header, List<string> Lines)? Download(string resource, JObject fields, out string error)
        {
            var data = QuoteData.Shipped;
            error = null;
            if (resource == "download_history_kline")
            {
                var code = (string)fields["prod_code"] ?? "";
                var market = data.Market(code);
                var type = (string)fields["prod_type"];
                if (market == null || !string.IsNullOrEmpty(type) && type != market) error = $"no quote data of code {code} ({type})";
                else if (!KLinePeriods.TryGetValue((int?)fields["kline_key"] ?? 0, out var period)) error = "no K-line number " + fields["kline_key"];
                else
                {
                    int year = (int?)fields["year"] ?? 0;
                    var name = string.Format(CultureInfo.InvariantCulture, "kline.{0}.{1}.{2}.{3}", code, market, period == QuoteData.DayMinutes ? "day" : period + "m", year);
                    return (name, KLineHeader, data.KLines(code, period, year * 10000 + 101, year * 10000 + 1231).Select(Line).ToList());
                }
                return null;
            }
            if (resource == "download_base_data") return ("base", string.Join(",", data.Columns("codes")), Lines(data, "codes", r => true));
            int begin = (int?)fields["begin_date"] ?? 0, end = (int?)fields["end_date"] ?? 0;
            if (!DateTime.TryParseExact(begin.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
                || !DateTime.TryParseExact(end.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _) || end < begin)
            {
                error = $"no date range: {fields["begin_date"]} - {fields["end_date"]}";
                return null;
            }
            var range = string.Format(CultureInfo.InvariantCulture, "{0}-{1}", begin, end);
            if (resource == "download_fundamentals")
            {
                return ("fundamentals." + range, string.Join(",", data.Columns("fundamentals")),
                    Lines(data, "fundamentals", r => int.TryParse(r["report_date"], out var date) && date >= begin && date <= end));
            }
            // The intraday trend: each code's price (the minute's close), volume and amount, minute by minute.
            var trend = data.Rows("codes").SelectMany(c => data.KLines(c["code"], 1, begin, end)).Select(k => string.Join(",", k.Code, k.Market,
                k.Date.ToString(CultureInfo.InvariantCulture), k.Time.ToString("0000", CultureInfo.InvariantCulture), Number(k.Close), k.Volume.ToString(CultureInfo.InvariantCulture), Number(k.Amount)));
            return ("trend." + range, "code,market,date,time,price,volume,amount", trend.ToList());
        }

        private static List<string> Lines(QuoteData data, string section, Func<Dictionary<string, string>, bool> keep) =>
            data.Rows(section).Where(keep).Select(r => string.Join(",", data.Columns(section).Select(c => r[c]))).ToList();

        private static string Line(KLine k) => string.Join(",", k.Code, k.Market, k.Date.ToString(CultureInfo.InvariantCulture), k.Time.ToString("0000", CultureInfo.InvariantCulture),
            Number(k.Open), Number(k.High), Number(k.Low), Number(k.Close), k.Volume.ToString(CultureInfo.InvariantCulture), Number(k.Amount));

        private static string Number(double value) => Math.Round(value, 3).ToString(CultureInfo.InvariantCulture);

        private static JObject DownloadError(int number, string info) => new JObject { { "error_no", number }, { "error_info", info }, { "error_info_ext", info } };
    }
}
