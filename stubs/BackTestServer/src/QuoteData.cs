// The quote data that the quant server stand-in answers from (QuoteDownload.cs; any other resource that
// needs K-lines can read it too): the data file beside the stand-in (QuoteData.txt), read once. Its
// sections are comma-separated tables, each under its header line: the codes, their financial report rows,
// and one-minute K-lines, from which the K-lines of any longer period (a day is 240 minutes) and the
// intraday trend are built.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BackTestServer
{
    /// <summary>A K-line: the bar of a code that ends on a date at a time (HHmm).</summary>
    public sealed class KLine
    {
        public string Code, Market;
        public int Date, Time;
        public double Open, High, Low, Close, Amount;
        public long Volume;
    }

    public sealed class QuoteData
    {
        /// <summary>The data file that ships beside the stand-in.</summary>
        public const string DataFile = "QuoteData.txt";

        /// <summary>The minutes of a trading day: a day's K-line is built from this many one-minute K-lines.</summary>
        public const int DayMinutes = 240;

        private static readonly Lazy<QuoteData> shipped = new Lazy<QuoteData>(() =>
            new QuoteData(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(QuoteData).Assembly.CodeBase).LocalPath), DataFile)));

        private readonly Dictionary<string, List<Dictionary<string, string>>> sections = new Dictionary<string, List<Dictionary<string, string>>>();
        private readonly Dictionary<string, string[]> columns = new Dictionary<string, string[]>();
        private readonly List<KLine> minutes;

        /// <summary>The data file beside the stand-in.</summary>
        public static QuoteData Shipped => shipped.Value;

        public QuoteData(string file)
        {
            string section = null;
            string[] header = null;
            foreach (var raw in File.ReadAllLines(file))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    sections[section] = new List<Dictionary<string, string>>();
                    header = null;
                }
                else if (header == null) columns[section] = header = line.Split(',');
                else
                {
                    var values = line.Split(',');
                    sections[section].Add(header.Select((h, i) => (h, v: i < values.Length ? values[i] : "")).ToDictionary(p => p.h, p => p.v));
                }
            }
            minutes = Rows("kline").Select(r => new KLine
            {
                Code = r["code"], Market = r["market"], Date = int.Parse(r["date"], CultureInfo.InvariantCulture), Time = int.Parse(r["time"], CultureInfo.InvariantCulture),
                Open = Number(r["open"]), High = Number(r["high"]), Low = Number(r["low"]), Close = Number(r["close"]),
                Volume = long.Parse(r["volume"], CultureInfo.InvariantCulture), Amount = Number(r["amount"])
            }).ToList();
        }

        /// <summary>The rows of a section, each by its header's column names (none for a section the file lacks).</summary>
        public IReadOnlyList<Dictionary<string, string>> Rows(string section) =>
            sections.TryGetValue(section, out var rows) ? rows : new List<Dictionary<string, string>>();

        /// <summary>The column names of a section, in the file's order.</summary>
        public IReadOnlyList<string> Columns(string section) => columns.TryGetValue(section, out var names) ? names : new string[0];

        /// <summary>The market of a code of the [codes] section, or null for a code the file does not hold.</summary>
        public string Market(string code) => Rows("codes").Where(r => r["code"] == code).Select(r => r["market"]).FirstOrDefault();

        /// <summary>
        /// A code's K-lines of a period (in minutes; DayMinutes for days) from date to date: each day's
        /// one-minute K-lines, in groups of that many from the day's first, make one K-line, which ends at its
        /// group's last minute.
        /// </summary>
        public IEnumerable<KLine> KLines(string code, int period, int fromDate, int toDate) =>
            minutes.Where(k => k.Code == code && k.Date >= fromDate && k.Date <= toDate).GroupBy(k => k.Date)
                .SelectMany(day => day.Select((k, i) => (k, i)).GroupBy(p => p.i / period, p => p.k).Select(group =>
                {
                    var bars = group.ToList();
                    return new KLine
                    {
                        Code = code, Market = bars[0].Market, Date = day.Key, Time = bars[bars.Count - 1].Time,
                        Open = bars[0].Open, High = bars.Max(b => b.High), Low = bars.Min(b => b.Low), Close = bars[bars.Count - 1].Close,
                        Volume = bars.Sum(b => b.Volume), Amount = bars.Sum(b => b.Amount)
                    };
                }));

        private static double Number(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
