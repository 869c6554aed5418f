using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Basket.Models;
using Xunit;

namespace PTrade.Tests.StockBasket
{
    public class EntrustBsEnumTests
    {
        [Fact]
        public void ABasketRowsBuySellKindNamesTheAccountItIsSentThrough()
        {
            Assert.Equal(UserType.Secu, EntrustBsEnum.SecuBuy.GetUserType());
            Assert.Equal(UserType.Option, EntrustBsEnum.OptBuyO.GetUserType());
            Assert.Equal(UserType.Futu, EntrustBsEnum.FutuSpecKD.GetUserType());
        }
    }
}
