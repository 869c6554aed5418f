using System.Globalization;
using System.IO;
using System.Text;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using CsvHelper;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Order exports name each code from the shipped system dictionary (a code it does not list shows
    // as itself) and prefer the order's own reference as its external number.
    public class EntrustCsvMapTests
    {
        [Fact]
        public void OrderRowsCarryTheDictionaryNameAndTheReferenceAsExternalNumber()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            var rows = new[]
            {
                new EntrustQryResponse { QuoteNo = "Q1", EntrustReference = "R1", EntrustProp = "0", ExchangeType = "1", EntrustStatus = '8', EntrustTime = 93015123, CancelInfo = "a,b" },
                new EntrustQryResponse { QuoteNo = "Q2", EntrustReference = "0", EntrustProp = "0", ExchangeType = "2", EntrustStatus = 'C', EntrustTime = 93015 },
            };
            CoreGlobal.Run(() =>
            {
                using (var writer = new StreamWriter(path, false, Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.Configuration.RegisterClassMap<EntrustQryResponseMap>();
                    csv.WriteRecords(rows);
                }
                return path;
            });

            var lines = File.ReadAllLines(path, Encoding.UTF8);
            var header = lines[0].Split(',');
            string Cell(int row, string name) => lines[row].Split(',')[System.Array.IndexOf(header, name)];
            Assert.Equal("R1", Cell(1, "外部编号"));
            Assert.Equal("Q2", Cell(2, "外部编号"));
            Assert.Equal("已成", Cell(1, "委托状态"));
            Assert.Equal("C", Cell(2, "委托状态"));
            Assert.Equal("93015", Cell(1, "委托时间"));
            Assert.Equal("93015", Cell(2, "委托时间"));
            Assert.Equal("ab", Cell(1, "废单原因"));
        }
    }
}
