using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.OTCSwap;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.OTC
{
    public class OTCSwapServiceTests
    {
        // The counter's answer to the contract query; every other call is unused here.
        private class ContractCounter : IOTCSwapApi
        {
            public OTCSwapContractQryRequest Asked;
            public List<OTCSwapContractQryResponse> Contracts = new List<OTCSwapContractQryResponse>();
            public Task<Reply<OTCSwapContractQryResponse>> OTCSwapContractQry(OTCSwapContractQryRequest request)
            {
                Asked = request;
                return Task.FromResult(new Reply<OTCSwapContractQryResponse> { Result = Contracts });
            }
            public ApiType ApiType => throw new NotSupportedException();
            public List<StockAccountQryResponse> StockAccountInfos { get; set; }
            public string ClientName { get; set; }
            public int SysNodeId { get; set; }
            public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapLoginResponse>> OTCSwapLogin(OTCSwapLoginRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapModPasswordResponse>> OTCSwapModPassword(OTCSwapModPasswordRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapBankCardQryResponse>> QueryOTCSwapBankCard(OTCSwapBankCardQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapInBalanceApplyResponse>> OTCSwapInBalanceApply(OTCSwapInBalanceApplyRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapOutBalanceApplyResponse>> OTCSwapOutBalanceApply(OTCSwapOutBalanceApplyRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapBalanceApplyQryResponse>> OTCSwapBalanceApplyQry(OTCSwapBalanceApplyQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapAssetQryResponse>> OTCSwapAssetQry(OTCSwapAssetQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapUnderlyCodeQryResponse>> OTCSwapUnderlyCodeQry(OTCSwapUnderlyCodeQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapAskPriceApplyResponse>> OTCSwapAskPriceApply(OTCSwapAskPriceApplyRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapAskPriceQryResponse>> OTCSwapAskPriceQry(OTCSwapAskPriceQryRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapAskPriceWithdrawResponse>> OTCSwapAskPriceWithdraw(OTCSwapAskPriceWithdrawRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapTurnToDealSignResponse>> OTCSwapTurnToDealSign(OTCSwapTurnToDealSignRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapContractSignResponse>> OTCSwapContractSign(OTCSwapContractSignRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapContractStopApplyResponse>> OTCSwapContractStopApply(OTCSwapContractStopApplyRequest r) => throw new NotSupportedException();
            public Task<Reply<OTCSwapEtrustQryResponse>> OTCSwapEtrustQry(OTCSwapEtrustQryRequest r) => throw new NotSupportedException();
        }

        [Fact]
        public async Task TheContractQueryOfTheOTCSwapUserIsReadIntoTheContractList()
        {
            var counter = new ContractCounter();
            counter.Contracts.Add(new OTCSwapContractQryResponse { SwapcompactNo = "C1", OptUnderlyCode = "600000" });
            counter.Contracts.Add(new OTCSwapContractQryResponse { SwapcompactNo = "C2", OptUnderlyCode = "000001" });
            var before = IoC.GetInstance;
            var events = new EventAggregator();
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : service == typeof(IEventAggregator) ? events : before(service, key);
            OTCSwapService service;
            try
            {
                CoreGlobal.Global.OTCSwapUser = new OTCSwapUser { Api = counter, FundAccount = "F100" };
                service = new OTCSwapService();
            }
            finally
            {
                IoC.GetInstance = before;
            }

            await service.RefreshContractInfos();

            Assert.Equal("F100", counter.Asked.FundAccount);
            Assert.Equal(new[] { "C1", "C2" }, service.ContractInfos.Select(c => c.SwapcompactNo));
        }
    }
}
