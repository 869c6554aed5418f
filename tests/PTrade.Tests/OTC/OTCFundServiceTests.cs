using System;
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
        // The fund counter's answers to the client and share queries; an account opening is recorded.
        private class FundCounter : IOTCApi
        {
            public ClientAllQryResponse Client = new ClientAllQryResponse();
            public List<SecumShareQryResponse> Shares = new List<SecumShareQryResponse>();
            public SecumShareQryRequest AskedShares;
            public bool Opened;
            public Task<Reply<ClientAllQryResponse>> QueryClientAll(ClientAllQryRequest r) => Task.FromResult(new Reply<ClientAllQryResponse>(Client));
            public Task<Reply<SecumShareQryResponse>> QuerySecumShare(SecumShareQryRequest r)
            {
                AskedShares = r;
                return Task.FromResult(new Reply<SecumShareQryResponse> { Result = Shares });
            }
            public Task<Reply<SecumAcctOpenResponse>> OpenSecumAcct(SecumAcctOpenRequest r)
            {
                Opened = true;
                return Task.FromResult(new Reply<SecumAcctOpenResponse>());
            }
            public ApiType ApiType => throw new NotSupportedException();
            public List<StockAccountQryResponse> StockAccountInfos { get; set; }
            public string ClientName { get; set; }
            public int SysNodeId { get; set; }
            public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest r) => throw new NotSupportedException();
            public Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumProCodeQryResponse>> QuerySecumProCode(SecumProCodeQryRequest r, OTCProdCodeQueryParam queryParam) => throw new NotSupportedException();
            public Task<Reply<SecumEntrustResponse>> SecumApply(SecumApplyRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumEntrustResponse>> SecumSubcribe(SecumSubcribeRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumEntrustResponse>> SecumRedeem(SecumRedeemRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumWithdrawResponse>> SecumWithdraw(SecumWithdrawRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumEntrustResponse>> SecumExchange(SecumExchangeRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumDividendQryResponse>> QuerySecumDividend(SecumDividendQryRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumBonustpeAddResponse>> AddSecumBonustpe(SecumBonustpeAddRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumAcctQryResponse>> QuerySecumAcct(SecumAcctQryRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumEntrustQryResponse>> QuerySecumEntrust(SecumEntrustQryRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumHisEntrustQryResponse>> QuerySecumHisEntrust(SecumHisEntrustQryRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumHisDealInfoQryResponse>> QuerySecumHisDealInfo(SecumHisDealInfoQryRequest r) => throw new NotSupportedException();
            public Task<Reply<ExtProdEligInfoGetResponse>> GetExtProdEligInfo(ExtProdEligInfoGetRequest r) => throw new NotSupportedException();
            public Task<Reply<ExtProdSuperTransRelaQryResponse>> QueryExtProdSuperTransRela(ExtProdSuperTransRelaQryRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumEntrustResponse>> SecumSuperTransfer(SecumSuperTransferRequest r) => throw new NotSupportedException();
            public Task<Reply<SecumEntrustResponse>> SecumFastSuperTransfer(SecumFastSuperTransferRequest r) => throw new NotSupportedException();
            public Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest r) => throw new NotSupportedException();
            public Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest r) => throw new NotSupportedException();
            public Task<Reply<ExtProdTransRelaQryResponse>> QueryExtProdTransRela(ExtProdTransRelaQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OfEcontractSignResponse>> SignOfEcontract(OfEcontractSignRequest r) => throw new NotSupportedException();
            public Task<Reply<OfEcontractQryResponse>> QryOfEcontract(OfEcontractQryRequest r) => throw new NotSupportedException();
            public Task<Reply<ExtProdProdArgQryResponse>> QueryExtProdProdArg(ExtProdProdArgQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorQryResponse>> QueryOTCOperator(OTCOperatorQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorAddResponse>> AddOTCOperator(OTCOperatorAddRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorModResponse>> ModOTCOperator(OTCOperatorModRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorDelResponse>> DelOTCOperator(OTCOperatorDelRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorStationQryResponse>> QueryOTCOperatorStation(OTCOperatorStationQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorStationSetResponse>> SetOTCOperatorStation(OTCOperatorStationSetRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorLoginResponse>> OTCOperatorLogin(OTCOperatorLoginRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorModPwdResponse>> OTCOperatorModPwd(OTCOperatorModPwdRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCDirectQryResponse>> QueryOTCDirect(OTCDirectQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCDirectEntrustResponse>> OTCDirectEntrust(OTCDirectEntrustRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCDirectWithdrawResponse>> OTCDirectWithdraw(OTCDirectWithdrawRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCDirectAuditResponse>> OTCDirectAudit(OTCDirectAuditRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCHisDirectQryResponse>> QueryOTCHisDirect(OTCHisDirectQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCDirectExcuteResponse>> OTCDirectExcute(OTCDirectExcuteRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorPwdResetResponse>> ResetOTCOperatorPwd(OTCOperatorPwdResetRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorFreezeResponse>> FreezeOTCOperator(OTCOperatorFreezeRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCOperatorUnfreezeResponse>> UnfreezeOTCOperator(OTCOperatorUnfreezeRequest r) => throw new NotSupportedException();
        }

        private static OTCFundService Service(FundCounter counter, EventAggregator events)
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                CoreGlobal.Global.SecuUser = new SecuUser { FundAccount = "F200", ClientName = "C" };
                return new OTCFundService { Api = counter };
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public async Task TheShareQueryOfTheFundAccountIsReadIntoTheSharesAndAnnounced()
        {
            var counter = new FundCounter();
            counter.Shares.Add(new SecumShareQryResponse { ProdCode = "P1" });
            counter.Shares.Add(new SecumShareQryResponse { ProdCode = "P2" });
            var events = new EventAggregator();
            var service = Service(counter, events);
            int announced = 0;
            events.GetEvent<PubSubEvent<OTCShareRefreshMessage>>().Subscribe(m => announced++);

            var before = IoC.GetInstance;
            IoC.GetInstance = (s, key) => s == typeof(IEventAggregator) ? events : before(s, key);
            try
            {
                Assert.False((await service.RefreshShareInfos()).HasError);
            }
            finally
            {
                IoC.GetInstance = before;
            }

            Assert.Equal("F200", counter.AskedShares.FundAccount);
            Assert.Equal(new[] { "P1", "P2" }, service.ShareInfos.Select(s => s.ProdCode));
            Assert.Equal(1, announced);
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
    }
}
