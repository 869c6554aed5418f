using System;
using System.Data;
using System.IO;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // The strategy screens export their lists and templates as CSV and read them back by column name.
    public class FileHelperCsvTests
    {
        [Fact]
        public void AnExportedTableReadsBackByColumnName()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "模板");
            var table = new DataTable();
            table.Columns.Add("代码", typeof(string));
            table.Columns.Add("备注", typeof(string));
            table.Rows.Add("600519", "沪市A, \"主板\"");
            table.Rows.Add("000625", "");

            Assert.True(FileHelper.ExportCSVFile(table, path, out var error, true, true), error?.Message);
            var read = new DataTable();
            Assert.True(FileHelper.ImportCSVFile(read, path + ".csv", out error), error?.Message);

            Assert.Equal(2, read.Rows.Count);
            Assert.Equal("600519", read.Rows[0]["代码"]);
            Assert.Equal("沪市A, \"主板\"", read.Rows[0]["备注"]);
            Assert.Equal("000625", read.Rows[1]["代码"]);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void AMissingFileIsReportedNotThrown()
        {
            Assert.False(FileHelper.ImportCSVFile(new DataTable(), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv"), out var error));
            Assert.IsType<FileNotFoundException>(error);
        }
    }
}
