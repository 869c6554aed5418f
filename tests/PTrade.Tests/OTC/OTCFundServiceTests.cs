using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.OTCFund;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Fakes;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.OTC
{
    public class OTCFundServiceTests
    {
        // The fund counter's answers to the client query and the agreements; an account opening is recorded.
        private class FundCounter
        {
            public ClientAllQryResponse Client = new ClientAllQryResponse();
            public bool Opened;
            public List<ExteilgAgreementQryResponse> Agreements = new List<ExteilgAgreementQryResponse>();
            public ExtAssetAgreementSignRequest Signed;

            public object Answer(string method, object[] args)
            {
                switch (method)
                {
                    case "QueryClientAll":
                        return Task.FromResult(new Reply<ClientAllQryResponse>(Client));
                    case "OpenSecumAcct":
                        Opened = true;
                        return Task.FromResult(new Reply<SecumAcctOpenResponse>());
                    case "QueryExteilgTemplate":
                        return Task.FromResult(new Reply<ExteilgTemplateQryResponse>(new ExteilgTemplateQryResponse { AgreeModelNo = "M1" }));
                    case "QueryExteilgAgreement":
                        return Task.FromResult(new Reply<ExteilgAgreementQryResponse> { Result = Agreements });
                    case "SignExtAssetAgreement":
                        Signed = (ExtAssetAgreementSignRequest)args[0];
                        return Task.FromResult(new Reply<ExtAssetAgreementSignResponse>());
                    default:
                        return null;
                }
            }
        }

        private static OTCFundService Service(FundCounter counter, EventAggregator events)
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                CoreGlobal.Global.SecuUser = new SecuUser { FundAccount = "F200", ClientName = "C" };
                return new OTCFundService { Api = new FakeApi<IOTCApi>(counter.Answer).Api };
            }
            finally
            {
                IoC.GetInstance = before;
            }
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
                var request = new SecumSubcribeRequest(secu) { ProdtaNo = "98", ProdCode = "P10001", EntrustBalance = 10000 };
                var subscribed = Infrastructure.TradeDataTests.Answer(service.Api.SecumSubcribe(request));
                Assert.False(Infrastructure.TradeDataTests.Answer(service.RefreshShareInfos()).HasError);
                return subscribed;
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.True(reply.Response.SerialNo > 0);
            Assert.Equal(10000, service.ShareInfos.Single(i => i.ProdCode == "P10001").CurrentAmount);
            Assert.True(announced > 0);
        }

        [Fact]
        public async Task APersonalClientIsRefusedAnAccountBeforeAnythingIsOpened()
        {
            var counter = new FundCounter();
            counter.Client.OrganProp = '0';
            var service = Service(counter, new EventAggregator());

            var reply = await service.OpenAcct("T1");

            Assert.True(reply.HasError);
            Assert.Equal("个人账户，禁止销售此产品！", reply.ErrorInfo);
            Assert.False(counter.Opened);
        }

        // Before a subscription is sent the client confirms the product's risk agreement: one
        // already signed for the product is not asked for again, a refusal signs nothing and is
        // told apart from other errors, a confirmation signs it against the template.
        [Fact]
        public async Task ASubscriptionsRiskAgreementIsSignedOnceAndOnlyWhenConfirmed()
        {
            var counter = new FundCounter();
            var service = Service(counter, new EventAggregator());
            counter.Agreements.Add(new ExteilgAgreementQryResponse());
            var asked = false;

            Assert.False((await service.SignAgreement('B', "T", "C", "TA1", "P1", () => asked = true)).HasError);
            Assert.False(asked);
            Assert.Null(counter.Signed);

            counter.Agreements.Clear();
            var refused = await service.SignAgreement('B', "T", "C", "TA1", "P1", () => false);
            Assert.Equal(OTCFundService.CONFIRM_FUNC_REFUSE, refused.ErrorInfo);
            Assert.Null(counter.Signed);

            Assert.False((await service.SignAgreement('B', "T", "C", "TA1", "P1", () => true)).HasError);
            Assert.Equal(new object[] { "M1", 'B', "TA1", "P1" }, new object[] { counter.Signed.AgreeModelNo, counter.Signed.AgreeType, counter.Signed.ProdtaNo, counter.Signed.ProdCode });
        }
    }
}
