using System.Collections.Generic;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // A link to a screen (menu, notice, AI robot) routes through the shell: first its menu, then the
    // screen with its parameter; an empty part sends nothing.
    public class RouteHelperTests
    {
        [Fact]
        public void TheMenuIsOpenedBeforeTheScreen()
        {
            var events = new EventAggregator();
            var routes = new List<RouteMessage>();
            events.GetEvent<PubSubEvent<RouteMessage>>().Subscribe(routes.Add);
            // The shared Global is made first: making it sets the IoC that the program's background work uses.
            var global = CoreGlobal.Global;
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IEventAggregator) ? events : service == typeof(IGlobal) ? global : null;
            try
            {
                RouteHelper.Route("Trade", "StockEntrustViewModel", 600000);
                RouteHelper.Route(null, "QueryStockPositionViewModel");
            }
            finally
            {
                IoC.GetInstance = before;
            }

            Assert.Equal(3, routes.Count);
            Assert.Equal(RouteType.Menu, routes[0].Type);
            Assert.Equal("Trade", routes[0].Path);
            Assert.Equal(RouteType.Plugin, routes[1].Type);
            Assert.Equal("StockEntrustViewModel", routes[1].Path);
            Assert.Equal(600000, routes[1].Param);
            Assert.Equal("QueryStockPositionViewModel", routes[2].Path);
        }
    }
}
