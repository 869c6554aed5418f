using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using SELLAFEN;
using Xunit;
using EntrustBS = SELLAFEN.EntrustBS;

namespace PTrade.Tests.Sellafen
{
    // The arbitrage tool's option asset and option order (QueryOptionAsset and StockOptionEntrust, which the
    // SELLAFEN modules call through IDataApi) go to the option user's trade API and hand its answer back in
    // the modules' terms. Through the option account that LoginHelper.OptionLogin logs in (10003) and the
    // T2 stand-in.
    public class ArbitrageOptionTests
    {
        // The asset is the funds row that the option API lists: 10003's enable balance, not a blank row.
        [Fact]
        public void TheOptionAssetIsTheRowTheOptionApiLists()
        {
            var option = Login.LoginTests.OptionLogIn();
            var (asset, listed) = Infrastructure.TradeDataTests.Run(() => (new DataApi { OptionUser = option }.QueryOptionAsset(option.FundAccount),
                Infrastructure.TradeDataTests.Answer(option.Api.QueryAsset(new OptionQryAssetRequest(option))).Result[0]));

            Assert.NotEqual(0, listed.EnableBalance);
            Assert.Equal(listed.EnableBalance, asset.EnableBalance);
        }

        // A buy to open of 10004001 at its last price comes back, filled, with the number the counter gave it;
        // the order list (076's option monitor) and the query by that number (its refresh) then find it,
        // though the option API keys an order "number&exchange type".
        [Fact]
        public void AnOptionOrderComesBackWithItsNumberAndIsFoundInTheListAndByItsNumber()
        {
            var option = Login.LoginTests.OptionLogIn();
            var api = new DataApi { OptionUser = option };
            var (response, listed, asked) = Infrastructure.TradeDataTests.Answer(System.Threading.Tasks.Task.Run(() => Infrastructure.TradeDataTests.Run(() =>
            {
                var placed = api.StockOptionEntrust(new StockOptionEntrustRequest { ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1"), OptionCode = "10004001", EntrustBS = EntrustBS.Buy, EntrustOC = FuturesDirection.FuturesDirection_nt_opening, EntrustAmount = 1, EntrustPrice = 0.12, EntrustProp = "0" });
                return (placed, api.QueryOptionEntrusts(option.FundAccount), api.QueryOptioneEntrustByEntrustNo(placed.EntrustNo));
            })));

            Assert.False(response.HasError, response.ErrorInfo);
            Assert.True(response.EntrustNo > 0);
            Assert.Contains(listed, e => e.EntrustNo == response.EntrustNo && e.OptionCode == "10004001");
            Assert.False(asked.HasError, asked.ErrorInfo);
            Assert.Equal(response.EntrustNo, asked.EntrustNo);
            Assert.Equal(0.12, asked.EntrustPrice);
        }
    }
}
