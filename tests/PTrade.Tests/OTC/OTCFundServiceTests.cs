using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.OTCFund;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.OTC
{
    public class OTCFundServiceTests
    {
        // Runs a job on the logged-in account's OTC fund service (its own OTCApi), against the stand-in.
        private static T WithService<T>(System.Func<OTCFundService, Task<T>> job)
        {
            var secu = Login.LoginTests.LogIn();
            return Infrastructure.TradeDataTests.Run(() =>
            {
                CoreGlobal.Global.SecuUser = secu;
                return Infrastructure.TradeDataTests.Answer(job(new OTCFundService()));
            });
        }

        // As the OTC order panel subscribes (OTCEntrustPanelViewModel.SecumSubcribe), for the
        // logged-in account through the service's own OTCApi, against the stand-in: the subscription
        // gets its serial number, and the share query reads its shares into the service and announces them.
        [Fact]
        public void AFundSubscriptionGetsItsSerialNumberAndItsSharesAreReadAndAnnounced()
        {
            var secu = Login.LoginTests.LogIn();
            int announced = 0;
            Infrastructure.TradeDataTests.events.GetEvent<PubSubEvent<OTCShareRefreshMessage>>().Subscribe(m => announced++);
            OTCFundService service = null;
            var reply = Infrastructure.TradeDataTests.Run(() =>
            {
                CoreGlobal.Global.SecuUser = secu;
                service = new OTCFundService();
                var request = new SecumSubcribeRequest(secu) { ProdtaNo = "98", ProdCode = "519001", EntrustBalance = 10000 };
                var subscribed = Infrastructure.TradeDataTests.Answer(service.Api.SecumSubcribe(request));
                Assert.False(Infrastructure.TradeDataTests.Answer(service.RefreshShareInfos()).HasError);
                return subscribed;
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.True(reply.Response.SerialNo > 0);
            Assert.True(service.ShareInfos.Single(i => i.ProdCode == "519001").CurrentAmount >= 10000);
            Assert.True(announced > 0);
        }

        // As the OTC order panel redeems (OTCEntrustPanelViewModel.SecumRedeem) shares subscribed
        // before: the redemption gets its number, one of no amount is refused, and the order history
        // of today (QueryOTCHisEntrustViewModel) reads both orders back, each labelled with its kind.
        [Fact]
        public void ARedemptionOfSubscribedSharesGetsItsNumberAndTheHistoryListsBothOrders()
        {
            const string product = "519002";
            int today = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
            var secu = Login.LoginTests.LogIn();
            var subscribed = WithService(service => service.Api.SecumSubcribe(new SecumSubcribeRequest(secu) { ProdtaNo = "98", ProdCode = product, EntrustBalance = 1000 }));
            Assert.False(subscribed.HasError, subscribed.ErrorInfo);

            var redeemed = WithService(service => service.Api.SecumRedeem(new SecumRedeemRequest(secu) { ProdtaNo = "98", ProdCode = product, Amount = 400 }));
            var none = WithService(service => service.Api.SecumRedeem(new SecumRedeemRequest(secu) { ProdtaNo = "98", ProdCode = product, Amount = 0 }));
            var history = WithService(service => service.Api.QuerySecumHisEntrust(new SecumHisEntrustQryRequest(secu) { BeginDate = today, EndDate = today }));

            Assert.False(redeemed.HasError, redeemed.ErrorInfo);
            Assert.True(redeemed.Response.SerialNo > 0);
            Assert.True(none.HasError);
            Assert.False(history.HasError, history.ErrorInfo);
            var orders = history.Result.Where(o => o.AllotNo == subscribed.Response.AllotNo || o.AllotNo == redeemed.Response.AllotNo).ToList();
            Assert.Equal(new[] { (1000d, 0), (0d, 400) }, orders.Select(o => (o.EntrustBalance, o.EntrustAmount)));
            Assert.Equal(redeemed.Response.AllotNo, orders[1].AllotNo);
            Assert.All(orders, o => Assert.NotEmpty(o.SwitchBusinessFlag));
            Assert.NotEqual(orders[0].SwitchBusinessFlag, orders[1].SwitchBusinessFlag);
        }

        // The counter's clients are persons: an OTC account is refused before anything is opened.
        [Fact]
        public void APersonalClientIsRefusedAnAccountBeforeAnythingIsOpened()
        {
            var reply = WithService(service => service.OpenAcct("98"));

            Assert.True(reply.HasError);
            Assert.Equal("个人账户，禁止销售此产品！", reply.ErrorInfo);
        }

        // Before a subscription is sent the client confirms the product's risk agreement against
        // the counter's template: a refusal signs nothing and is told apart from other errors, a
        // confirmation signs it, and one signed for the product is not asked for again.
        [Fact]
        public void ASubscriptionsRiskAgreementIsSignedOnceAndOnlyWhenConfirmed()
        {
            var product = "P" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            var asked = 0;

            var refused = WithService(service => service.SignAgreement('B', "T", "C", "98", product, () => { asked++; return false; }));
            Assert.Equal(OTCFundService.CONFIRM_FUNC_REFUSE, refused.ErrorInfo);
            Assert.False(WithService(service => service.SignAgreement('B', "T", "C", "98", product, () => { asked++; return true; })).HasError);
            Assert.False(WithService(service => service.SignAgreement('B', "T", "C", "98", product, () => { asked++; return true; })).HasError);

            Assert.Equal(2, asked);
        }
    }
}
