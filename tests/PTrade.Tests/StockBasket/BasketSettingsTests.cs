using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using PTrade.Tests.Menu;
using Xunit;

namespace PTrade.Tests.StockBasket
{
    // 019's basket order screen (BasketTradeViewModel, a WPF plug-in) opens the settings window from its
    // order-parameter button: it asks the container for the window and selects the settings menu of the type
    // it names, which the window (017 SystemSettingViewModel, also WPF) takes as the first shipped menu of that
    // type, throwing for none. The shipped menu of that type holds the basket's order-parameter page.
    public class BasketSettingsTests
    {
        [Fact]
        public void TheOrderParameterButtonOpensTheSettingsWindowOnTheBasketsParameterPage()
        {
            Assert.Contains("Bribebex.PTrade.Stock.Basket.ViewModels.BasketTradeViewModel", Exports.AskedFor[Constant.PLUGIN_SYSTEM_SETTING]);
            var menu = PTradeCore.CoreGlobal.Global.MenuConfig[Constant.MENU_SYSTEM_SETTING].Items.First(m => m.GetAttribute("type") == "成份股设置");
            var page = Assert.Single(menu.Items).GetAttribute("type");
            Assert.Equal(new[] { "Bribebex.PTrade.Stock.Basket.ViewModels.BasketParmSettingViewModel" }, Exports.ByContract[page]);
        }
    }
}
