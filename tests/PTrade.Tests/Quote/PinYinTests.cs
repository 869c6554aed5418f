using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Quote
{
    // Stock lists search by the initials of a name; letters and digits stay, upper-cased.
    public class PinYinTests
    {
        [Fact]
        public void InitialsOfChineseAndOtherCharacters()
        {
            Assert.Equal("YSGP", PinYin.GetFirstPinyin("演示股票")[0]);
            Assert.Equal("STYS300", PinYin.GetFirstPinyin("st演示300")[0]);
            Assert.Equal("", PinYin.GetFirstPinyin(null)[0]);
        }
    }
}
