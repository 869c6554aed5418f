using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // The option trade data's order and deal queries page by the counter's position string, the
    // user's page size at a time, until the counter has no more rows.
    public class OptionQueryTests
    {
        // Through the option account that LoginHelper.OptionLogin logs in, against the stand-in's
        // account 10003, with a page of one row: a buy at the contract's last price fills, one
        // below it stays reported, and both orders and the fill come back.
        [Fact]
        public void TheOrderAndDealQueriesPageThroughMoreRowsThanAPageHolds()
        {
            var option = Login.LoginTests.OptionLogIn();
            var data = option.TradeData;
            OptionEntrustRequest Order(int amount, double price) => new OptionEntrustRequest(option)
            {
                ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = amount, EntrustPrice = price, EntrustProp = "0"
            };
            bool Listed() => data.EntrustDictionary.Values.Any(o => o.EntrustAmount == 5 && o.EntrustStatus == '8')
                && data.EntrustDictionary.Values.Any(o => o.EntrustAmount == 7 && o.EntrustStatus == '2') && data.DealDictionary.Values.Any(d => d.BusinessAmount == 5);
            int pageSize = option.QueryRequestNum;
            try
            {
                Infrastructure.TradeDataTests.Run(() =>
                {
                    Assert.Equal(2, Infrastructure.TradeDataTests.Answer(option.BatchEntrust(new[] { Order(5, 0.12), Order(7, 0.10) })).Response.SuccessNum);
                    // The orders' and the fill's pushes come a moment after the answer, and the trade data sets a row's fields
                    // with no lock from the push's thread as from the query's (OptionTradeData.EntrustCopy): the queries wait for them.
                    TradeApi.OrderReturnsTests.Until(Listed, "the orders and the fill were not pushed");
                    option.QueryRequestNum = 1;
                    Assert.False(Infrastructure.TradeDataTests.Query(data.QueryEntrustInfos).HasError);
                    return Infrastructure.TradeDataTests.Query(data.QueryDealInfos);
                });
            }
            finally
            {
                option.QueryRequestNum = pageSize;
            }

            // The account's own refresh (its init's queries) may be rebuilding the lists at this moment, so they are awaited.
            TradeApi.OrderReturnsTests.Until(Listed, "the orders and the fill were not listed");
        }

        // An init message queries the contracts again (OptionTradeData.InitOptionAndActiveCharge):
        // each contract stays listed once under its underlying.
        [Fact]
        public void ContractsQueriedAgainStayListedOnceUnderTheirUnderlying()
        {
            var data = Login.LoginTests.OptionLogIn().TradeData;
            var listed = Infrastructure.TradeDataTests.Run(() =>
            {
                Infrastructure.TradeDataTests.Ok(data.QueryOptionCodes());
                return data.AllOptionStockCodeDic["510050"].Select(o => o.OptionCode).ToList();
            });

            Assert.Contains("10004001", listed);
            Assert.Equal(listed.Distinct(), listed);
        }

        // On an O32 node the orders are queried per asset unit of the securities user
        // (OptionEntrustQueryService): a unit whose query the counter refuses (it names no
        // account) makes the whole query an error, not an empty success.
        [Fact]
        public void ARefusedO32OrderQueryIsAnError()
        {
            var assets = Login.LoginTests.LogIn().TradeData.AmAssetInfos;
            var unit = new AmAssetQryResponse { AccountCode = "1", AssetNo = "1" };
            assets.Add(unit);
            try
            {
                var reply = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Query(() =>
                    new OptionTradeData(new OptionUser { FundAccount = "", NodeType = NodeType.O32, QueryRequestNum = 50, Api = new OptionPTradeApi(TORREBEX.WPF.Core.UcfContext.T2) }).QueryEntrustInfos()));

                Assert.True(reply.HasError);
            }
            finally
            {
                assets.Remove(unit);
            }
        }
    }
}
