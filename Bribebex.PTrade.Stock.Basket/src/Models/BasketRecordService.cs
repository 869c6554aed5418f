/*
 * Keeps one timing record per file id in memory. CreateRecordFile computes the millisecond spans
 * between stages, writes every record to record.csv in GB2312, and then empties the collection.
 * Adding a record for an id that is already stored changes only its discovery time.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    public class BasketRecordService
    {
        private readonly Dictionary<string, BasketRecord> records;

        public BasketRecordService()
        {
            records = new Dictionary<string, BasketRecord>();
        }

        public void AddRecord(BasketRecord record)
        {
            // A null FileId makes ContainsKey throw ArgumentNullException.
            if (records.ContainsKey(record.FileId) == true)
            {
                // For a known FileId only DiscoveryTime is copied; the other values of the
                // incoming record are discarded.
                records[record.FileId].DiscoveryTime = record.DiscoveryTime;
            }
            else
            {
                records.Add(record.FileId, record);
            }
        }

        public BasketRecord GetRecord(string key)
        {
            if (records.ContainsKey(key) == true)
            {
                return records[key];
            }

            // An unknown key returns null, so callers must check the result.
            return null;
        }

        public void Clear()
        {
            records.Clear();
        }

        private void DiscoverySpan()
        {
            foreach (var r in records.Values)
            {
                DateTime createTime;
                // Each int time is turned into a string and left-padded with zeros to ten
                // characters before parsing, e.g. 93015123 becomes "0093015123". If parsing fails,
                // the out value is DateTime.MinValue, and that value goes into the spans below.
                DateTime.TryParseExact(r.CreateTime.ToString().PadLeft(10, '0'), Constant.DateTimeFormatter, CultureInfo.CurrentCulture, DateTimeStyles.None, out createTime);

                DateTime discoveryTime;
                DateTime.TryParseExact(r.DiscoveryTime.ToString().PadLeft(10, '0'), Constant.DateTimeFormatter, CultureInfo.CurrentCulture, DateTimeStyles.None, out discoveryTime);

                DateTime readTime;
                DateTime.TryParseExact(r.ReadTime.ToString().PadLeft(10, '0'), Constant.DateTimeFormatter, CultureInfo.CurrentCulture, DateTimeStyles.None, out readTime);

                DateTime entrustTime;
                DateTime.TryParseExact(r.EntrustTime.ToString().PadLeft(10, '0'), Constant.DateTimeFormatter, CultureInfo.CurrentCulture, DateTimeStyles.None, out entrustTime);

                // Each stage span is the difference between consecutive stages, and TotalSpan is
                // entrust minus create. The three stage spans therefore add up to the total.
                r.DiscoverySpan = (discoveryTime - createTime).TotalMilliseconds;
                r.ReadSpan = (readTime - discoveryTime).TotalMilliseconds;
                r.EntrustSpan = (entrustTime - readTime).TotalMilliseconds;
                r.TotalSpan = (entrustTime - createTime).TotalMilliseconds;
            }
        }
        public void CreateRecordFile()
        {
            // The spans are recomputed right before writing, so the CSV reflects the latest stored
            // times.
            DiscoverySpan();

            CsvConfiguration configuration = new CsvConfiguration(CultureInfo.InvariantCulture);

            // FileMode.Create replaces any earlier record.csv, and the relative path resolves
            // against the current working directory.
            using (FileStream stream = File.Open("record.csv", FileMode.Create))
            using (StreamWriter reader = new StreamWriter(stream, Encoding.GetEncoding("GB2312")))
            using (var csv = new CsvWriter(reader, configuration))
            {
                csv.WriteRecords(records.Values);
            }

            // Clear runs only after the write completes. If writing throws, the records are kept.
            Clear();
        }
    }
}
