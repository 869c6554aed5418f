using System.Linq;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.BorrowSecuChannel
{
    // The channel's deal, contract and extension screens (QueryIntentionDealViewModel,
    // QueryIntentionContractViewModel, IntentionExtendEntrustViewModel, QueryIntentionExtendEntrustViewModel)
    // for the credit account, each through the call the screen makes and the service refresh that fills
    // its list, against the T2 stand-in, where an intention at a standard of its code deals at once.
    public class IntentionContractTests
    {
        /// <summary>An intention of the credit account to borrow 600000 at the standard 28 days at 4.0%, and its deal.</summary>
        private static IntentionDealQryResponse Deal(IntentionSecuChannelService service, int amount)
        {
            var order = service.Api.IntentionEntrust(new IntentionEntrustRequest(service.User)
            {
                StockCode = "600000", ExchangeType = "1", StockAccount = service.GetStockAccount("1").Result, TradeType = '1', OrderSide = 401, EntrustAmount = amount, EntrustTerm = 28, EntrustRate = 4.0
            }).Result;
            Assert.False(order.HasError, order.ErrorInfo);
            Assert.False(service.RefreshIntentionDealInfos().Result.HasError);
            return service.IntentionDealInfos.Single(d => d.OrderId == order.Response.OrderId);
        }

        // The deal screen lists the deal waiting for its confirm; an agreed offer makes a contract, which the
        // contract screen lists waiting and, once confirmed, in force.
        [Fact]
        public void AnAgreedDealMakesAContractThatIsConfirmed()
        {
            var (waiting, contract, confirmed) = IntentionSecuChannelServiceTests.Initialised(service =>
            {
                var agreed = Deal(service, 500);
                var status = agreed.ConfirmStatus;
                Assert.False(service.Api.IntentionOfferConfirmAsync(new IntentionOfferConfirmRequest(service.User) { StockAccount = agreed.StockAccount, OrderId = agreed.OrderId, BusinessId = agreed.BusinessId, AgreeFlag = '1' }).Result.HasError);
                service.RefreshIntentionContractInfos().Wait();
                var made = service.IntentionContractInfos.Single(c => c.BusinessId == agreed.OrderId);
                var confirm = new IntentionContractConfirmRequest(service.User) { ContractNoS = made.ContractNoS, ContractNo = made.ContractNo };
                Assert.False(service.Api.IntentionContractConfirmAsync(confirm).Result.HasError);
                service.RefreshIntentionContractInfos().Wait();
                return (status, made.ContractStatus, service.IntentionContractInfos.Single(c => c.BusinessId == agreed.OrderId).ContractStatus);
            });

            Assert.Equal(('0', '0', '1'), (waiting, contract, confirmed));
        }

        // The extension dialog of a contract in force reports an extension, which the extension screen lists
        // and cancels.
        [Fact]
        public void AContractsExtensionIsListedAndCancelled()
        {
            var (reported, cancelled) = IntentionSecuChannelServiceTests.Initialised(service =>
            {
                var deal = Deal(service, 300);
                service.Api.IntentionOfferConfirmAsync(new IntentionOfferConfirmRequest(service.User) { StockAccount = deal.StockAccount, OrderId = deal.OrderId, BusinessId = deal.BusinessId, AgreeFlag = '1' }).Wait();
                service.RefreshIntentionContractInfos().Wait();
                var contract = service.IntentionContractInfos.Single(c => c.BusinessId == deal.OrderId);
                service.Api.IntentionContractConfirmAsync(new IntentionContractConfirmRequest(service.User) { ContractNoS = contract.ContractNoS, ContractNo = contract.ContractNo }).Wait();
                IntentionExtendEntrustRequest Extend(int amount) => new IntentionExtendEntrustRequest(service.User)
                {
                    StockAccount = contract.StockAccount, ContractNoS = contract.ContractNoS, BusinessType = '0', EntrustAmount = amount, EntrustTerm = 28, EntrustRate = 4.0
                };
                var extended = service.Api.IntentionExtendEntrustAsync(Extend(300)).Result;
                Assert.False(extended.HasError, extended.ErrorInfo);
                service.RefreshIntentionExtendEntrustInfos().Wait();
                var status = service.IntentionExtendEntrustInfos.Single(e => e.OrderId == extended.Response.OrderId).OrderStatus;
                var cancel = service.Api.IntentionExtendWithdrawAsync(new IntentionExtendWithdrawRequest(service.User) { StockAccount = contract.StockAccount, OrderId = extended.Response.OrderId }).Result;
                Assert.False(cancel.HasError, cancel.ErrorInfo);
                service.RefreshIntentionExtendEntrustInfos().Wait();
                return (status, service.IntentionExtendEntrustInfos.Single(e => e.OrderId == extended.Response.OrderId).OrderStatus);
            });

            Assert.Equal(('2', '6'), (reported, cancelled));
        }
    }
}
