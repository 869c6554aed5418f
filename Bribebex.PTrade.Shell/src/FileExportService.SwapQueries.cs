/*
 * Queries trade APIs for export data: reference entrusts, bond trade entrusts, and swap entrusts,
 * deals, codes, valuation tables, deal details and deal results. Most swap queries loop over the
 * contract list, send one request per contract, and merge the rows of successful replies into one
 * new Reply. A failure for one contract therefore does not stop the others. Entrust and deal
 * queries choose between PTrade and standard API calls by the node type of the class's _swapUser
 * field. Some methods read contracts, requests or the API through _swapUser alongside the swaUser
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        private async Task<Reply<RefEntrustQryResponse>> QueryRefAllData(SecuUser secuUser)
        {
            // QueryType is set to the character '1', and the API reply is returned as is, errors
            // included.
            var requestData = new RefEntrustQryRequest(secuUser) { QueryType = '1' };
            return await secuUser.Api.QueryRefEntrust(requestData);
        }

        private async Task<Reply<BondTradeEntrustQryResponse>> QueryBondTradeEntrustToaDataAsync(SecuUser secuUser)
        {
            // Bond entrusts are filtered by setting EnEntrustProp to "T", and the reply passes
            // back unchanged.
            var requestData = new BondTradeEntrustQryRequest(secuUser) { EnEntrustProp = "T" };
            return await secuUser.Api.BondTradeEntrustQry(requestData);
        }

        private async Task<Reply<SwapEntrustQryResponse>> QuerySwapTradeEntrustAllDataAsync(SwapUser swaUser)
        {
            // Rows from every contract gather in this new reply, which holds no error of its own.
            // With no contracts, an empty reply comes back.
            var response = new Reply<SwapEntrustQryResponse>();
            var contractList = swaUser.TradeData.GetContractInfos();
            foreach (var contract in contractList)
            {
                var requestData = new SwapEntrustQryRequest(swaUser) { ContractId = contract.ContractId };
                // The node type comes from _swapUser, not swaUser, so that field decides between
                // the PTrade and standard entrust calls.
                if (this._swapUser.SwapNodeType == SwapNodeType.QBClient)
                {
                    var result = await swaUser.Api.QueryPTradeSwapEntrust(requestData);
                    // A failed reply for one contract is logged, and the other contracts' rows are
                    // still exported.
                    if (!result.HasError)
                        response.Result.AddRange(result.Result);
                    else
                        LogHelper.LogError(result.ErrorInfo, "FileExportService");
                }
                else
                {
                    var result = await swaUser.Api.QuerySwapEntrust(requestData);
                    if (!result.HasError)
                        response.Result.AddRange(result.Result);
                    else
                        LogHelper.LogError(result.ErrorInfo, "FileExportService");
                }
            }
            return response;
        }

        private async Task<Reply<SwapDealQryResponse>> QuerySwapTradeDealAllDataAsync(SwapUser swaUser)
        {
            var response = new Reply<SwapDealQryResponse>();

            // The contract list and the request user come from _swapUser, while the API call goes
            // through swaUser.
            var contractList = this._swapUser.TradeData.GetContractInfos();
            foreach (var contract in contractList)
            {
                var requestData = new SwapDealQryRequest(this._swapUser) { ContractId = contract.ContractId };
                if (this._swapUser.SwapNodeType == SwapNodeType.QBClient)
                {
                    var result = await swaUser.Api.QueryPTradeSwapDeal(requestData);
                    if (!result.HasError)
                        response.Result.AddRange(result.Result);
                    else
                        LogHelper.LogError(result.ErrorInfo, "FileExportService");
                }
                else
                {
                    var result = await swaUser.Api.QuerySwapDeal(requestData);
                    if (!result.HasError)
                        response.Result.AddRange(result.Result);
                    else
                        LogHelper.LogError(result.ErrorInfo, "FileExportService");
                }
            }
            return response;
        }

        private async Task<Reply<SwapCodeQryResponse>> QuerySwapCodeAllDataAsync(SwapUser swaUser)
        {
            // Sends one request with no per-contract loop and returns the reply directly.
            return await swaUser.Api.SwapCodeQry(new SwapCodeQryRequest(swaUser));
        }

        private async Task<Reply<SwapOptiValueTableQryResponse>> QuerySwapOptiValueTableQryAllDataAsync(SwapUser swaUser)
        {
            var response = new Reply<SwapOptiValueTableQryResponse>();
            var contractList = swaUser.TradeData.GetContractInfos();
            foreach (var contract in contractList)
            {
                // Every contract's request uses the user's InitDate as its ValueDate.
                var requestData = new SwapOptiValueTableQryRequest(swaUser) { ContractId = contract.ContractId, ValueDate = swaUser.InitDate };
                var result = await swaUser.Api.SwapOptiValueTableQry(requestData);
                // Failed replies are dropped without logging, unlike in the entrust and deal
                // queries.
                if (!result.HasError)
                    response.Result.AddRange(result.Result);
            }
            return response;
        }

        private async Task<Reply<SwapDealDetailQryResponse>> QuerySwapDealDetailAllDataAsync(SwapUser swaUser)
        {
            var response = new Reply<SwapDealDetailQryResponse>();

            var contractList = swaUser.TradeData.GetContractInfos();
            foreach (var contarct in contractList)
            {
                var request = new SwapDealDetailQryRequest(swaUser) { ContractId = contarct.ContractId };

                var result = await swaUser.Api.SwapDealDetailQry(request);
                // As with the valuation table, a contract whose query fails adds no rows and
                // leaves no log entry.
                if (!result.HasError)
                    response.Result.AddRange(result.Result);
            }

            return response;
        }

        private async Task<Reply<SwapDealQryResponse>> QuerySwapDealResultAllDataAsync(SwapUser swaUser)
        {
            var response = new Reply<SwapDealQryResponse>();

            // Contracts are fetched through GetContracts with a log label. Their count is logged
            // only when logging is enabled.
            var contractList = GetContracts(this._swapUser, "查询成交回报-合约");
            if (IsLogEnabled())
                LogHelper.LogInfo("查询轧差成交回报请求-合约", $"合约{contractList.Count}");

            foreach (var contract in contractList)
            {
                // A split-completion check runs before each deal query. The contract is skipped if
                // the check fails or FinishedStatus is anything but "0", so only contracts
                // reporting "0" have their deals queried.
                var split = await this._swapUser.Api.SwapGetSplitFinishQry(new SwapGetSplitFinishRequest(swaUser) { ContractId = contract.ContractId });
                if (split.HasError || split.Response.FinishedStatus != "0")
                    continue;

                var request = new SwapDealQryRequest(this._swapUser) { ContractId = contract.ContractId };

                // Unlike QuerySwapTradeDealAllDataAsync, this always calls the standard
                // QuerySwapDeal, with no node-type branch.
                var result = await swaUser.Api.QuerySwapDeal(request);
                if (!result.HasError)
                    response.Result.AddRange(result.Result);
            }

            return response;
        }
    }
}
