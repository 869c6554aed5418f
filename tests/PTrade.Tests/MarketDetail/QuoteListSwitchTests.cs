using System.Collections.Generic;
using System.IO;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Xunit;

namespace PTrade.Tests.MarketDetail
{
    // 031's market detail switches its chart to the next code of the quote list's my-stock group
    // (OptionalStockViewModel: UserContext.CurrentQuoteListProvider.Next over
    // IndividualManager.GetIndividualStock()), puts its default codes into that group, and follows
    // the groups the group-management window adds, renames and removes.
    public class QuoteListSwitchTests
    {
        [Fact]
        public void TheNextCodeComesFromTheMyStockGroupAndGroupChangesAreKept()
        {
            string old = Directory.GetCurrentDirectory();
            string dir = Path.Combine(Path.GetTempPath(), "quote-list-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Directory.SetCurrentDirectory(dir);
                OptionalService.Instance.LoadOptionalStockData();
                var manager = UserContext.IndividualManager;
                manager.SetIndividualAddMode(IndividualAddMode.AddToButtomList);
                manager.AddIndividualStock("000561", "XSHE.ESA.M");
                manager.AddIndividualStock("00001", "XHKG.ESA.M");

                var first = new QuoteCode("000561", "XSHE.ESA.M");
                var next = UserContext.CurrentQuoteListProvider.Next(first, manager.GetIndividualStock());
                Assert.Equal("00001", next.ProdCode);
                Assert.Equal("000561", UserContext.CurrentQuoteListProvider.Next(next, manager.GetIndividualStock()).ProdCode);

                var announced = new List<string>();
                manager.OnAddIndividualGroup += name => announced.Add("+" + name);
                manager.OnRenameIndividualGroup += (from, to) => announced.Add(from + ">" + to);
                manager.OnRemoveIndividualGroup += name => announced.Add("-" + name);
                Assert.True(manager.AddIndividualGroup("B"));
                Assert.False(manager.AddIndividualGroup("B"));
                Assert.True(manager.RenameIndividualGroup("B", "C"));
                Assert.False(manager.RemoveIndividualGroup(manager.IndividualStockName));
                OptionalService.Instance.LoadOptionalStockData();
                Assert.Equal(new[] { "自选股", "C" }, manager.GetIndividualGroup());
                Assert.True(manager.RemoveIndividualGroup("C"));

                OptionalService.Instance.LoadOptionalStockData();
                Assert.Equal(new[] { "自选股" }, manager.GetIndividualGroup());
                Assert.Equal(new[] { "000561", "00001" }, manager.GetIndividualStock().ConvertAll(c => c.ProdCode));
                Assert.Equal(new[] { "+B", "B>C", "-C" }, announced);
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }
    }
}
