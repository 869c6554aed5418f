using System;
using System.Data;
using System.Linq;
using Bribebex.PTrade.Stock.Basket.Models;
using Xunit;

namespace PTrade.Tests.Basket
{
    public class PTradeDbfReaderTests
    {
        // The order file's table as the file auto-import reads it (T_yyyyMMdd.dbf), one row per order.
        private static DataTable OrderFile(params string[][] rows)
        {
            var table = new DataTable();
            foreach (var column in new[] { "WTRQ", "WTLSH", "QSBBH", "WTSJ", "ZQDM", "BZ", "WTFX", "WTLB", "WTJG", "WTSL", "WTZT", "YCJSL", "FSXX", "ZH" })
            {
                table.Columns.Add(column);
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        [Fact]
        public void EachRowOfTheOrderFileIsReadIntoAnOrderWithItsTotals()
        {
            var reader = new PTradeDbfReader();
            var table = OrderFile(
                new[] { "20241213", "L1", "Q1", "93000", "600000", "1", "1", "0", "10.5", "300", "", "", "", "F001" },
                new[] { "20241213", "L2", "Q2", "93100", "000001", "2", "2", "0", "8.2", "200", "8", "0", "", "F001" });

            var orders = table.Rows.Cast<DataRow>().Select(r => reader.GetRecord(r, reader.WTMappingDict)).ToList();

            Assert.Equal(new[] { "Q1", "Q2" }, orders.Select(o => o.QuoteNo));
            Assert.Equal("000001", orders[1].ComponentCode);
            Assert.Equal(20241213, orders[0].EntrustDate);
            Assert.Equal(10.5m, orders[0].EntrustPrice);
            Assert.Equal('8', orders[1].EntrustStatus);
            Assert.Equal('0', orders[0].EntrustStatus);
            Assert.Equal(500d, orders.Sum(o => o.EntrustAmount));
        }

        // The cancel file's table (CD_yyyyMMdd.dbf) as the file auto-import reads it (LoadCDDBFFile), one row per
        // cancel naming its order; its deal date (CJRQ) is the row's business date.
        [Fact]
        public void EachRowOfTheCancelFileIsReadIntoACancelOfItsOrder()
        {
            var reader = new PTradeDbfReader();
            var table = new DataTable();
            foreach (var column in new[] { "ZQDM", "BZ", "WTFX", "ZH", "QSBBH", "WTLSH", "CJRQ", "CJJG", "CJSL", "CJJE", "CJBH", "CJSJ" })
            {
                table.Columns.Add(column);
            }
            table.Rows.Add("600000", "1", "1", "F001", "Q1", "L1", "20241213", "10.5", "100", "1050", "B1", "93005");

            var cancel = reader.GetRecord(table.Rows[0], reader.CDMappingDict);

            Assert.Equal("L1", cancel.EntrustNo);
            Assert.Equal("600000", cancel.ComponentCode);
            Assert.Equal(20241213, cancel.BusinessDate);
        }

        [Fact]
        public void AValueThatDoesNotFitItsFieldIsRefusedNamingTheField()
        {
            var reader = new PTradeDbfReader();
            var table = OrderFile(new[] { "20241213", "L1", "Q1", "93000", "600000", "1", "1", "0", "ten", "300", "", "", "", "F001" });

            var error = Assert.Throws<Exception>(() => reader.GetRecord(table.Rows[0], reader.WTMappingDict));

            Assert.Equal("Error occorred: field=EntrustPrice;value=ten", error.Message);
        }
    }
}
