using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Fakes;
using Xunit;

namespace PTrade.Tests.DayTrade
{
    // The day-trade panels (049 keyboard, mouse, fast and handicap trade) send orders through the
    // cash account's DayTradeSecuService. Without quota distribution the day's quota of a stock is
    // the position held; an order is checked against what is left of it, counting the amounts of
    // orders already sent, and one past it is refused with the amount left, never reaching the counter.
    public class DayTradeServiceTests
    {
        [Fact]
        public void AnOrderPastWhatIsLeftOfTheDaysQuotaIsRefusedBeforeTheCounter()
        {
            var sent = new List<EntrustRequest>();
            var global = PTradeCore.CoreGlobal.Global;
            var user = global.SecuUser;
            var events = new EventAggregator();
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? (object)events : null;
            global.UserConfig.SetItem("UseDemoData", true);
            Reply first, second;
            try
            {
                // No quota file: distribution stays off.
                QuotaDistributionService.CheckAccount("71049", out _, out _);
                var secu = new SecuUser
                {
                    FundAccount = "71049",
                    ClientId = "71049",
                    Api = new FakeApi<ISecuApi>((method, args) =>
                    {
                        if (method != "Entrust") return null;
                        sent.Add((EntrustRequest)args[0]);
                        return Task.FromResult(new Reply<EntrustResponse>(new EntrustResponse { EntrustNo = "9001" }));
                    }).Api
                };
                global.SecuUser = secu;
                secu.LoadData();
                secu.TradeData.PositionInfos = new ObservableCollection<PositionQryResponse>
                {
                    new PositionQryResponse { StockCode = "600049", StockName = "s", ExchangeType = "1", StockType = "0", HoldAmount = 1000 }
                };
                var service = new DayTradeSecuService();
                first = service.Entrust("600049", "1", 10, 600, '2', "0").Result;
                second = service.Entrust("600049", "1", 10, 600, '2', "0").Result;
            }
            finally
            {
                IoC.GetInstance = before;
                global.SecuUser = user;
                global.UserConfig.Modules.RemoveAll(m => m.Key == "UseDemoData");
            }

            Assert.False(first.HasError, first.ErrorInfo);
            Assert.Contains("当日可委托数量：400", second.ErrorInfo);
            var order = Assert.Single(sent);
            Assert.Equal(600, order.EntrustAmount);
            Assert.Equal('2', order.EntrustBs);
        }
    }
}
