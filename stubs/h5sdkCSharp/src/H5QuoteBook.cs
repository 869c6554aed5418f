// Stands in for the quotes that the H5 quote server keeps: each quote published to it (a record naming its code and
// market) becomes the code's latest fields and is added to the code's history, and requests are answered from them.
// A market is "mic@block", or a bare MIC (an empty block), named "X" or "X@" alike.
// The function, group and field numbers are those that the program's own requests use (050's H5SdkHelper and
// DataHandleHelper); the server has no other market data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace h5sdkCSharp
{
    internal sealed class H5QuoteBook
    {
        internal const int FunctionServerInfo = 1004, FunctionMarkets = 2002, FunctionMarketCodes = 2003, FunctionSnapshot = 3001,
            FunctionSubscribe = 4001, FunctionKLine = 6003, TagCodes = 20030;
        internal const int TagCode = 48, TagMarket = 167, TagName = 55, TagPrice = 31, TagPreClose = 140, TagDate = 230,
            TagVolume = 387, TagBalance = 8504, TagSubscribeType = 13, TagMic = 20018, TagBars = 20050, TagBarDate = 20041,
            TagOpen = 10018, TagHigh = 332, TagLow = 333, TagClose = 10204, TagPeriod = 20061, TagBegin = 20048, TagEnd = 20049,
            TagMics = 20052, TagMarketList = 30065, TagMarketTypes = 20022, TagMarketName = 20023, TagPriceScale = 20024, TagPrecision = 71,
            TagTime = 10178, TagChangeMin5 = 47, TagTurnover = 34, TagCirculation = 110, TagAveragePrice = 50, TagChange = 20037, TagChangePct = 20038;
        /// <summary>A market's trading sessions and their open and close times (HHmm), under the numbers the adapter reads them.</summary>
        internal static readonly int TagSessions = Token("H5Fields.TradeSections"), TagOpenTime = Token("H5Fields.OpenTime"), TagCloseTime = Token("H5Fields.CloseTime");
        private static readonly string[] CommodityMics = { "XSGE", "XDCE", "XZCE", "XINE" };
        /// <summary>The minutes of each minute K-line period, by the number that the adapter asks it under (20061).</summary>
        private static readonly Dictionary<uint, int> MinutePeriods = new[] { 1, 5, 30 }.ToDictionary(m => (uint)Token("KLinePeriod." + m), m => m);

        private readonly object sync = new object();
        private readonly Dictionary<string, CH5IRecord> latest = new Dictionary<string, CH5IRecord>();
        private readonly Dictionary<string, List<CH5IRecord>> history = new Dictionary<string, List<CH5IRecord>>();

        /// <summary>The code and market that a record names, or null.</summary>
        internal static string Key(CH5IRecord record)
        {
            string code = Text(record, TagCode), market = Market(record);
            return code.Length == 0 || market.Length == 0 ? null : code + "|" + market;
        }

        /// <summary>The market that a record names, a market "X@" being "X".</summary>
        private static string Market(CH5IRecord record) => Text(record, TagMarket).TrimEnd('@');

        internal static string Text(CH5IRecord record, int tag) => record.IsExistPure(tag) ? record.GetItem(tag).GetString(0) : "";

        private static uint Number(CH5IRecord record, int tag) => record.IsExistPure(tag) ? record.GetItem(tag).GetInt32(0) : 0;

        internal static double Value(CH5IRecord record, int tag) => record.IsExistPure(tag) ? record.GetItem(tag).GetDouble(0) : 0;

        /// <summary>
        /// Keeps a quote: its fields replace those held for its code (a quote with no market date, 230, keeps the one
        /// held, else today's; one with no time, 10178, HHmmssfff, takes the time it is kept; one with no five-minute
        /// change, 47, takes the change in hundredths of a percent from the code's price five minutes before on its day,
        /// or from its first quote that day when none is so old; one with no weighted average price, 50, or turnover ratio,
        /// 34, takes its balance over its volume and its volume's percent of its circulating shares, 110; one with no change,
        /// 20037, or change ratio, 20038, in hundredths of a percent, takes them from its previous close, 140), and the
        /// whole is added to the code's history. Returns a copy of what is now held.
        /// </summary>
        internal CH5IRecord Keep(CH5IRecord quote)
        {
            var key = Key(quote) ?? throw new ArgumentException("A quote names its code (48) and market (167).");
            lock (sync)
            {
                if (!latest.TryGetValue(key, out var held))
                {
                    latest[key] = held = new CH5IRecord();
                    history[key] = new List<CH5IRecord>();
                }
                held.Merge(quote);
                if (Number(held, TagDate) == 0) held.GetItem(TagDate).SetInt32(uint.Parse(DateTime.Today.ToString("yyyyMMdd")), 0);
                if (!quote.IsExistPure(TagTime)) held.GetItem(TagTime).SetInt32(uint.Parse(DateTime.Now.ToString("HHmmssfff")), 0);
                if (!quote.IsExistPure(TagChangeMin5)) held.GetItem(TagChangeMin5).SetDouble(FiveMinuteChange(held, history[key]), 0);
                if (!quote.IsExistPure(TagAveragePrice) && Value(held, TagVolume) > 0) held.GetItem(TagAveragePrice).SetDouble(Value(held, TagBalance) / Value(held, TagVolume) * 100, 0);
                if (!quote.IsExistPure(TagTurnover) && Value(held, TagCirculation) > 0) held.GetItem(TagTurnover).SetDouble(Value(held, TagVolume) / Value(held, TagCirculation), 0);
                if (!quote.IsExistPure(TagChange) && Value(held, TagPreClose) > 0) held.GetItem(TagChange).SetDouble(Value(held, TagPrice) - Value(held, TagPreClose), 0);
                if (!quote.IsExistPure(TagChangePct) && Value(held, TagPreClose) > 0) held.GetItem(TagChangePct).SetDouble(Value(held, TagChange) / Value(held, TagPreClose) * 10000, 0);
                history[key].Add(CH5IRecord.Copy(held));
                return CH5IRecord.Copy(held);
            }
        }

        private static double FiveMinuteChange(CH5IRecord held, List<CH5IRecord> kept)
        {
            var day = kept.Where(q => Number(q, TagDate) == Number(held, TagDate)).ToList();
            var before = day.LastOrDefault(q => Millis(q) <= Millis(held) - 300000) ?? day.FirstOrDefault();
            double from = before == null ? 0 : Value(before, TagPrice);
            return from == 0 ? 0 : (Value(held, TagPrice) - from) / from * 10000;
        }

        /// <summary>The number that the quote adapter gives a field that no file numbers (its H5Fields.Token): 32768 on, from the name.</summary>
        private static int Token(string name) => 0x8000 + (int)(name.Aggregate(2166136261u, (hash, c) => unchecked((hash ^ c) * 16777619)) & 0x3FFF);

        /// <summary>The milliseconds into its day of a quote's time (10178, HHmmssfff).</summary>
        private static long Millis(CH5IRecord quote)
        {
            uint time = Number(quote, TagTime);
            return time / 10000000 * 3600000 + time / 100000 % 100 * 60000 + time % 100000;
        }

        /// <summary>
        /// Fills an answer, made as a copy of its request, from the quotes held: each record of its groups that names a
        /// held code takes the code's fields, its market (167) kept as asked; an empty group of an answer that names a
        /// held code takes the code's history of the date asked (230; every date when none), oldest first; a snapshot
        /// request (3001) keeps only the held codes of its 20030 group, so a code never published comes back as none; a
        /// market-code request (2003) lists the codes held in the market asked (167) with all their fields, each under the
        /// market's block (167), with the market's MIC as its 20018; a K-line request (6003) takes the code's bars (20050) of the period asked (20061:
        /// 0 day, 1 week, 2 month, or a minute period's token) between its begin and end dates (20048, 20049; 0 leaves either open), each
        /// with its turnover ratio in percent (34) of the circulating shares (110) that the code's latest quote gives. The markets are those of the codes held, a
        /// market "mic@block" (or a market with no '@', its own MIC and an empty block): a server-information request
        /// (1004) lists their MICs (20018 of group 20052); a market request (2002) gives each MIC record of its 30065
        /// group the latest date (230) of its quotes and the MIC's markets (group 20022: name 20023, block 167), each with
        /// price scale 1 (20024: prices are kept as published), as many decimals (71) as its published prices (31) carry
        /// and the exchange's trading sessions (TagSessions: the commodity futures exchanges' day and night sessions, the
        /// others' 09:30-11:30 and 13:00-15:00). A subscription (4001) of
        /// type 1 (13) adds the codes of its 20030 group to the session's subscriptions, each with its market (167) as
        /// asked; any other type takes them out.
        /// </summary>
        internal void Answer(CH5IHsCommMessage answer, Dictionary<string, string> subscriptions)
        {
            var body = answer.GetBody();
            var key = Key(body);
            lock (sync)
            {
                foreach (var group in body.Groups.Select(p => p.Value).ToList())
                {
                    if (group.GetRecordCount() == 0)
                    {
                        if (key == null || !history.TryGetValue(key, out var kept)) continue;
                        uint date = Number(body, TagDate);
                        foreach (var record in kept.Where(r => date == 0 || Number(r, TagDate) == date)) group.Add(CH5IRecord.Copy(record));
                        continue;
                    }
                    for (int i = 0; i < group.GetRecordCount(); i++)
                    {
                        var record = group.GetRecord(i);
                        var code = Key(record);
                        if (code == null || !latest.TryGetValue(code, out var held)) continue;
                        var market = Text(record, TagMarket);
                        record.Merge(held);
                        record.GetItem(TagMarket).SetString(market, 0);
                    }
                }
                switch (answer.GetFunction())
                {
                    case FunctionSubscribe:
                        var codes = body.GetGroup(TagCodes);
                        bool add = Number(body, TagSubscribeType) == 1;
                        lock (subscriptions)
                        {
                            for (int i = 0; i < (codes?.GetRecordCount() ?? 0); i++)
                            {
                                var code = Key(codes.GetRecord(i));
                                if (code == null) continue;
                                if (add) subscriptions[code] = Text(codes.GetRecord(i), TagMarket);
                                else subscriptions.Remove(code);
                            }
                        }
                        break;
                    case FunctionSnapshot:
                        body.GetGroup(TagCodes)?.RemoveAll(r => Key(r) == null || !latest.ContainsKey(Key(r)));
                        break;
                    case FunctionServerInfo:
                        var mics = body.SetGroup(TagMics);
                        foreach (var mic in Markets().Select(m => Mic(m.Key)).Distinct()) mics.AddRecord().GetItem(TagMic).SetString(mic, 0);
                        break;
                    case FunctionMarkets:
                        var asked = body.GetGroup(TagMarketList);
                        for (int i = 0; i < (asked?.GetRecordCount() ?? 0); i++)
                        {
                            var mic = Text(asked.GetRecord(i), TagMic);
                            var types = asked.GetRecord(i).SetGroup(TagMarketTypes);
                            asked.GetRecord(i).GetItem(TagDate).SetInt32(latest.Values.Where(q => Mic(Market(q)) == mic).Select(q => Number(q, TagDate)).DefaultIfEmpty().Max(), 0);
                            foreach (var inMic in Markets().Where(m => Mic(m.Key) == mic))
                            {
                                var type = types.AddRecord();
                                type.GetItem(TagMarketName).SetString(inMic.Key, 0);
                                type.GetItem(TagMarket).SetString(Block(inMic.Key), 0);
                                type.GetItem(TagPriceScale).SetInt32(1, 0);
                                type.GetItem(TagPrecision).SetInt32((uint)inMic.Max(q => Decimals(Value(q, TagPrice))), 0);
                                var sessions = type.SetGroup(TagSessions);
                                var times = CommodityMics.Contains(mic) ? new uint[] { 900, 1015, 1030, 1130, 1330, 1500, 2100, 2300 } : new uint[] { 930, 1130, 1300, 1500 };
                                for (int t = 0; t < times.Length; t += 2)
                                {
                                    var session = sessions.AddRecord();
                                    session.GetItem(TagOpenTime).SetInt32(times[t], 0);
                                    session.GetItem(TagCloseTime).SetInt32(times[t + 1], 0);
                                }
                            }
                        }
                        break;
                    case FunctionMarketCodes:
                        var market = Market(body);
                        var inMarket = latest.Values.Where(r => market.Length > 0 && Market(r) == market).ToList();
                        if (inMarket.Count == 0) break;
                        body.GetItem(TagMic).SetString(Mic(market), 0);
                        var list = body.SetGroup(TagCodes);
                        foreach (var held in inMarket)
                        {
                            var record = CH5IRecord.Copy(held);
                            record.GetItem(TagMarket).SetString(Block(market), 0);
                            list.Add(record);
                        }
                        break;
                    case FunctionKLine:
                        if (key != null && history.ContainsKey(key)) Bars(body, history[key]);
                        break;
                }
            }
        }

        /// <summary>The quotes held, by market.</summary>
        private IEnumerable<IGrouping<string, CH5IRecord>> Markets() => latest.Values.GroupBy(Market);

        /// <summary>The MIC of a market: its name up to '@'.</summary>
        private static string Mic(string market) => market.Split('@')[0];

        /// <summary>The block of a market: its name after the MIC and '@'.</summary>
        private static string Block(string market) => market.Substring(Mic(market).Length).TrimStart('@');

        /// <summary>The decimal places that a price carries (at most 6).</summary>
        private static int Decimals(double price)
        {
            int places = 0;
            while (places < 6 && Math.Round(price, places) != price) places++;
            return places;
        }

        /// <summary>
        /// Bars of the code's history: a day, a week, a month, or a span of 1, 5 or 30 minutes of a day (the periods that
        /// the adapter asks under its tokens "KLinePeriod.1", ".5", ".30") by its quotes' times (10178), such a bar giving
        /// its span's first minute as its time (10178); a bar's volume and balance are what its quotes add to their day's.
        /// </summary>
        private static void Bars(CH5IRecord body, List<CH5IRecord> quotes)
        {
            uint period = Number(body, TagPeriod), begin = Number(body, TagBegin), end = Number(body, TagEnd);
            var bars = body.SetGroup(TagBars);
            MinutePeriods.TryGetValue(period, out var minutes);
            if (period > 2 && minutes == 0) return;
            var parts = new List<(long Span, uint Date, CH5IRecord Quote, double Volume, double Balance)>();
            foreach (var day in quotes.GroupBy(q => Number(q, TagDate)).OrderBy(d => d.Key))
            {
                double volume = 0, balance = 0;
                foreach (var q in day)
                {
                    long span = minutes == 0 ? PeriodOf(day.Key, period) : day.Key * 10000L + Millis(q) / 60000 / minutes * minutes;
                    parts.Add((span, day.Key, q, Value(q, TagVolume) - volume, Value(q, TagBalance) - balance));
                    volume = Value(q, TagVolume);
                    balance = Value(q, TagBalance);
                }
            }
            double shares = Value(quotes.Last(), TagCirculation);
            foreach (var bar in parts.GroupBy(p => p.Span).OrderBy(b => b.Key))
            {
                uint date = bar.Last().Date;
                if (date < begin || (end != 0 && date > end)) continue;
                var prices = bar.Select(p => Value(p.Quote, TagPrice)).ToList();
                var record = bars.AddRecord();
                record.GetItem(TagBarDate).SetInt32(date, 0);
                if (minutes > 0) record.GetItem(TagTime).SetInt32((uint)(bar.Key % 10000 / 60 * 100 + bar.Key % 10000 % 60) * 100000, 0);
                record.GetItem(TagOpen).SetDouble(prices.First(), 0);
                record.GetItem(TagHigh).SetDouble(prices.Max(), 0);
                record.GetItem(TagLow).SetDouble(prices.Min(), 0);
                record.GetItem(TagClose).SetDouble(prices.Last(), 0);
                record.GetItem(TagPreClose).SetDouble(Value(bar.First().Quote, TagPreClose), 0);
                record.GetItem(TagVolume).SetDouble(bar.Sum(p => p.Volume), 0);
                record.GetItem(TagTurnover).SetDouble(shares > 0 ? Value(record, TagVolume) / shares : 0, 0);
                record.GetItem(TagBalance).SetDouble(bar.Sum(p => p.Balance), 0);
            }
        }

        /// <summary>The day itself, the Monday of its week, or its month.</summary>
        private static uint PeriodOf(uint date, uint period)
        {
            if (period == 0) return date;
            if (period == 2) return date / 100;
            if (!DateTime.TryParseExact(date.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)) return date;
            return uint.Parse(day.AddDays(-(((int)day.DayOfWeek + 6) % 7)).ToString("yyyyMMdd"));
        }
    }
}
