using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // IntentionApi's paged queries of the borrowing channel, as they are put on the wire.
    public class IntentionApiTests
    {
        // The lendable-code query (363121) sends the account's fields each under its own name.
        [Fact]
        public void ALendCodeQuerySendsTheAccountUnderItsFields()
        {
            var request = new IntentionLendCodeQryRequest(null) { OpEntrustWay = '7', ClientId = "C10002", FundAccount = "10002", Password = "111111", UserToken = "T1", AssetProp = '7', ClientGuid = "G1" };
            var sent = PTradeApiTests.Sent(363121, () => new IntentionApi().LendCodeQryAsync(request));

            Assert.Equal(("7", "C10002", "10002", "111111", "T1", "G1"), (sent.GetStr("op_entrust_way"), sent.GetStr("client_id"), sent.GetStr("fund_account"),
                sent.GetStr("password"), sent.GetStr("user_token"), sent.GetStr("client_guid")));
        }
    }
}
