using System;
using Bribebex.PTrade.Stock.Advance.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// 018's convertible tools (their view models are WPF screens, which do not load under Mono): the
    /// auto-arbitrage opens with a template, the user's or the shipped system one, whose window it monitors in.
    /// </summary>
    public class ConvertibleToolsTests
    {
        // With no template of the user's, the tool reads the system one (LoadParaTemplateInfo) and starts only
        // within its window (IsInMonitorTime); the template dialog takes it only with the begin before the end.
        [Fact]
        public void TheAutoArbitrageOpensWithTheShippedTemplateAndItsMonitorWindow()
        {
            var template = new ConvertibleAutoArbitrageParaTemplateInfo(PTradeCore.CoreGlobal.Global.SystemConfig.GetItem(@"Convertible\ParaTemplateInfo"));

            Assert.True(template.BeginTime < template.EndTime);
            Assert.Equal(DateTime.Today.AddHours(9.5), template.BeginTime);
            Assert.True(template.PremiumRate < 0);
            Assert.True(template.EntrustAmount > 0);
        }
    }
}
