/*
 * Builds trade-API requests for over-the-counter product switches, transfers and e-contract
 * signing and querying, and sends them through Service.Api. Each private async method copies its
 * arguments into a request built from the shared SecuUser. It then awaits the matching API call
 * and returns the Reply unchanged, so callers elsewhere in the class must check success and read
 * the data. None of these methods keeps state between calls or enforces an order among them.
 */
namespace Bribebex.PTrade.OTCFund.ViewModels {
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using DevExpress.Xpf.Grid;
    using Bribebex.Core;
    using Bribebex.PTrade.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Controls;
    using System.Security.Cryptography;
    using System.Threading.Tasks;

    /// <summary>
    /// OTCEntrustPanelViewModel is 场外页面的下订单.
    /// </summary>
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
    {
        /// <summary>
        /// A switch sends only the target product code, with no target prodtaNo, and the amount
        /// goes into TransAmount rather than the EntrustAmount the transfer methods use.
        /// </summary>
        private async Task<Reply<SecumEntrustResponse>> SecumExchangeAsync(string prodtaNo, string prodCode, string switchProdCode, int transAmount)
        {
            var request = new SecumExchangeRequest(SecuUser)
            {
                ProdtaNo = prodtaNo,
                ProdCode = prodCode,
                SwitchProdCode = switchProdCode,
                TransAmount = transAmount
            };
            // Nothing here catches exceptions, so a failure thrown by the API call surfaces to
            // whoever awaits this task.
            return await Service.Api.SecumExchange(request);
        }

        /// <summary>
        /// Asks about one specific source-target pair, each identified by its prodtaNo and product
        /// code.
        /// </summary>
        private async Task<Reply<ExtProdSuperTransRelaQryResponse>> QueryExtProdSuperTransRelaAsync(string prodtaNo, string prodCode, string switchProdtaNo, string switchProdCode)
        {
            var request = new ExtProdSuperTransRelaQryRequest(SecuUser)
            {
                ProdtaNo = prodtaNo,
                ProdCode = prodCode,
                SwitchProdtaNo = switchProdtaNo,
                SwitchProdCode = switchProdCode
            };
            return await Service.Api.QueryExtProdSuperTransRela(request);
        }

        private async Task<Reply<SecumEntrustResponse>> SecumSuperTransferAsync(string prodtaNo, string prodCode, string switchProdtaNo, string switchProdCode, int entrustAmount)
        {
            var request = new SecumSuperTransferRequest(SecuUser)
            {
                ProdtaNo = prodtaNo,
                ProdCode = prodCode,
                SwitchProdtaNo = switchProdtaNo,
                SwitchProdCode = switchProdCode,
                EntrustAmount = entrustAmount
            };
            return await Service.Api.SecumSuperTransfer(request);
        }

        /// <summary>
        /// Takes the same arguments and fills the same fields as SecumSuperTransferAsync; only the
        /// request type and the API entry point differ.
        /// </summary>
        private async Task<Reply<SecumEntrustResponse>> SecumFastSuperTransferAsync(string prodtaNo, string prodCode, string switchProdtaNo, string switchProdCode, int entrustAmount)
        {
            var request = new SecumFastSuperTransferRequest(SecuUser)
            {
                ProdtaNo = prodtaNo,
                ProdCode = prodCode,
                SwitchProdtaNo = switchProdtaNo,
                SwitchProdCode = switchProdCode,
                EntrustAmount = entrustAmount
            };
            return await Service.Api.SecumFastSuperTransfer(request);
        }

        /// <summary>
        /// Takes only the source product, with no target.
        /// </summary>
        private async Task<Reply<ExtProdTransRelaQryResponse>> QueryExtProdTransRelaAsync(string prodtaNo, string prodCode)
        {
            var request = new ExtProdTransRelaQryRequest(SecuUser)
            {
                ProdtaNo = prodtaNo,
                ProdCode = prodCode
            };
            return await Service.Api.QueryExtProdTransRela(request);
        }

        /// <summary>
        /// Takes the product code first and prodtaNo second, the reverse of the other methods; they
        /// map to FundCode and FundCompany.
        /// </summary>
        private async Task<Reply<OfEcontractSignResponse>> SignOfEcontractAsync(string prodCode, string prodtaNo)
        {
            var request = new OfEcontractSignRequest(SecuUser)
            {
                FundCode = prodCode,
                FundCompany = prodtaNo,
                SubRiskFlag = '1'
            };
            return await Service.Api.SignOfEcontract(request);
        }

        /// <summary>
        /// Uses the same argument order and field mapping as SignOfEcontractAsync and also passes
        /// the product type through unchanged.
        /// </summary>
        private async Task<Reply<OfEcontractQryResponse>> QryOfEcontractAsync(string prodCode, string prodtaNo, char prodType)
        {
            var request = new OfEcontractQryRequest(SecuUser)
            {
                FundCode = prodCode,
                FundCompany = prodtaNo,
                ProdType = prodType
            };
            return await Service.Api.QryOfEcontract(request);
        }
    }
}
