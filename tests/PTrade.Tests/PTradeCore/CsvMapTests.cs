using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using CsvHelper;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // The export service writes capital rows through CapitalQryResponseMap the way it does here:
    // a CsvWriter over a StreamWriter in the system encoding, header first, then the rows.
    public class CsvMapTests
    {
        private static string WriteCapitals(params CapitalQryResponse[] rows)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            using (var writer = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write), Encoding.Default))
            using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
            {
                csv.Configuration.RegisterClassMap<CapitalQryResponseMap>();
                csv.WriteHeader<CapitalQryResponse>();
                csv.NextRecord();
                foreach (var row in rows)
                {
                    csv.WriteRecord(row);
                    csv.NextRecord();
                }
            }
            return path;
        }

        private static CapitalQryResponse[] ReadCapitals(string path)
        {
            using (var reader = new StreamReader(path, Encoding.Default))
            using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture))
            {
                csv.Configuration.RegisterClassMap<CapitalQryResponseMap>();
                return csv.GetRecords<CapitalQryResponse>().ToArray();
            }
        }

        [Fact]
        public void CapitalRowsAreWrittenUnderTheMappedHeadersWithAccountAndAssetJoined()
        {
            var path = WriteCapitals(
                new CapitalQryResponse { FundAccount = "10001", AccountCode = "A01", AssetNo = "3", CurrentBalance = 1500.5 },
                new CapitalQryResponse { FundAccount = "10002", AccountCode = "A02", AssetNo = "", CurrentBalance = 20 });

            var lines = File.ReadAllLines(path, Encoding.Default);
            var header = lines[0].Split(',');
            Assert.Equal(new[] { "资金账号", "账户资产编号", "当前余额" }, header.Take(3).ToArray());
            Assert.Contains("逆回购成交金额", header);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("10001,A01_3,1500.5,", lines[1]);
            Assert.StartsWith("10002,A02,20,", lines[2]);
        }

        [Fact]
        public void AWrittenFileReadsBackAndAnEmptyFrozenAmountReadsAsZero()
        {
            var path = WriteCapitals(new CapitalQryResponse { FundAccount = "10001", AccountCode = "A01", AssetNo = "3", EnableBalance = 88.25, FrozenBalance = 7 });
            var lines = File.ReadAllLines(path, Encoding.Default);
            var frozen = System.Array.IndexOf(lines[0].Split(','), "冻结金额");
            var fields = lines[1].Split(',');
            fields[frozen] = "";
            File.WriteAllLines(path, new[] { lines[0], string.Join(",", fields) }, Encoding.Default);

            var rows = ReadCapitals(path);

            var row = Assert.Single(rows);
            Assert.Equal("10001", row.FundAccount);
            Assert.Equal("A01_3", row.AccountCode);
            Assert.Equal(88.25, row.EnableBalance);
            Assert.Equal(0, row.FrozenBalance);
        }
    }
}
