using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using System.Collections.Generic;
using Xunit;

namespace PTrade.Tests.Alpha
{
    [Collection("Alpha")]
    public class ConfigServiceTests
    {
        private class Named
        {
            public string Name { get; set; }
        }

        [Fact]
        public void NamesAreRefusedWhenBlankOrTaken()
        {
            var service = new ConfigService();
            var existing = new List<Named> { new Named { Name = "价值" }, new Named { Name = "动量" } };

            Assert.False(service.ValidatePropertyForName(existing, "Name", "  ", out string message));
            Assert.Equal("名称不允许为空", message);
            Assert.False(service.ValidatePropertyForName(existing, "Name", "动量", out message));
            Assert.Equal("名称不允许重复", message);
            Assert.True(service.ValidatePropertyForName(existing, "Name", "动量", "动量", out message));
            Assert.True(service.ValidatePropertyForName(existing, "Name", "成长", out message));
        }

        [Fact]
        public void EnumOptionsAreFilteredByTheirDescriptions()
        {
            var service = new ConfigService();
            var options = new Dictionary<int, string>();

            Assert.True(service.FilterDictionaryForEnum<Direction>(options, new List<string>()));
            Assert.Equal(2, options.Count);

            options.Clear();
            Assert.True(service.FilterDictionaryForEnum<CompareSymbolType>(options, new List<string> { "大于", "区间" }));
            Assert.Equal(new[] { 0, 3 }, options.Keys);
        }
    }
}
