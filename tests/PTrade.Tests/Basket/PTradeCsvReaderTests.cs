using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Basket.Models;
using Xunit;

namespace PTrade.Tests.Basket
{
    public class PTradeCsvReaderTests
    {
        // Reads a basket file the way the auto-import screen does: header, then one order per row.
        private static List<BasketImportEntrustInfo> Import(string path)
        {
            var reader = new PTradeCsvReader();
            var rows = new List<BasketImportEntrustInfo>();
            using (var sr = new StreamReader(path))
            {
                reader.InputStream(sr);
                reader.ReadHeader();
                reader.InitHeader();
                while (reader.Read())
                {
                    var info = new BasketImportEntrustInfo();
                    reader.GetRecordFaster(info);
                    rows.Add(info);
                }
            }
            return rows;
        }

        [Fact]
        public void ABasketFileIsReadIntoOneOrderPerRowWithItsTotals()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, new[]
                {
                    "[PTrade]QuoteID,[PTrade]Dopt,[PTrade]Security,[PTrade]Market,[PTrade]Price,[PTrade]Volume,[PTrade]Client,[PTrade]ButtEnd,[PTrade]UFRTime",
                    "Q1,SecuBuy,600000,1,10.5,300,F001,TWAP,93000",
                    "Q2,SecuSell,000001,2,8.2,200,F001,,93100",
                    "Q3,OptBuyO,10001234,1,0.35,5,F002,None,x",
                });
                var rows = Import(path);

                Assert.Equal(new[] { "Q1", "Q2", "Q3" }, rows.Select(r => r.QuoteNo));
                Assert.Equal(EntrustBsEnum.SecuSell, rows[1].EntrustBs);
                Assert.Equal(UserType.Option, rows[2].UserType);
                Assert.Equal(AlgoTypeEnum.TWAP, rows[0].AlgoType);
                Assert.Equal(AlgoTypeEnum.None, rows[1].AlgoType);
                Assert.Equal(93000, rows[0].CreateTime);
                Assert.Equal(0, rows[2].CreateTime);
                Assert.Equal(505, rows.Sum(r => int.Parse(r.EntrustAmountStr)));
                Assert.Equal(2, rows.Count(r => r.FundAccount == "F001"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ARowsExpiryYearRateIsReadFromItsOwnColumnNotTheConferralId()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, new[] { "[PTrade]Dopt,[PTrade]CBPCONFERID,[PTrade]ExpireYearRate", "SecuBuy,7001,2.5" });
                var row = Import(path).Single();

                Assert.Equal("7001", row.CbpconferId);
                Assert.Equal(2.5, row.ExpireYearRate);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AnEmptyFileOrAnUnknownDirectionIsRefused()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "");
                Assert.Throws<Exception>(() => Import(path));

                File.WriteAllLines(path, new[] { "[PTrade]QuoteID,[PTrade]Dopt", "Q1,Sideways" });
                Assert.Throws<ArgumentException>(() => Import(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
