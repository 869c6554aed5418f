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
            Assert.Equal("ZGPA", PinYin.GetFirstPinyin("中国平安")[0]);
            Assert.Equal("STZT300", PinYin.GetFirstPinyin("st中天300")[0]);
            Assert.Equal("", PinYin.GetFirstPinyin(null)[0]);
        }
    }
}
