/*
 * Gathers margin, option, refinancing and futures query results for the export service by building
 * a request per user and awaiting the matching Api call. Account-managed node types fan out one
 * request per asset account and merge the results into a single reply, skipping any account whose
 * reply reports an error. Every other node type sends one request and hands back the API reply
 * unchanged. Only the option entrust query reads state outside its own argument, taking asset
 * accounts from the securities user held in the IoC container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Win32;
using CsvHelper;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System.Windows;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// For AmClient nodes the merged reply contains only the rows from accounts whose reply had
        /// no error; for other nodes the caller receives the API reply as-is, error state included.
        /// </summary>
        private async Task<Bribebex.TradeApi.Reply<MarginCompactQryResponse>> QueryMarginCompactAsync(CreUser creUser)
        {
            if (creUser.NodeType == Bribebex.PBOXFAST.Infrastructure.NodeType.AmClient)
            {
                var reply = new Bribebex.TradeApi.Reply<Bribebex.TradeApi.MarginCompactQryResponse>();
                var assetInfos = creUser.TradeData.AmAssetInfos;
                // Each AmAssetInfo gets its own request carrying its AccountCode, and the calls
                // are awaited one after another, so with three accounts there are three sequential
                // round trips.
                foreach (var AmAssetInfo in assetInfos)
                {
                    var request = new Bribebex.TradeApi.MarginCompactQryRequest(creUser);
                    request.AccountCode = AmAssetInfo.AccountCode;
                    var assetReply = await creUser.Api.QueryMarginCompact(request);
                    // A failed account is dropped without stopping the loop, so the other accounts
                    // still contribute their rows.
                    if (!assetReply.HasError)
                    {
                        foreach (var MarginEntrust in assetReply.Result)
                        {
                            reply.Result.Add(MarginEntrust);
                        }
                    }
                }
                return reply;
            }
            else
            {
                var request = new Bribebex.TradeApi.MarginCompactQryRequest(creUser);
                var reply = await creUser.Api.QueryMarginCompact(request);
                return reply;
            }
        }
        /// <summary>
        /// Follows the same per-account merge for AmClient nodes as the compact query, but starts
        /// from an empty reply that the non-AmClient branch replaces with the API reply.
        /// </summary>
        private async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.MarginEntrustQryResponse>> QueryMarginEntrustAsync(CreUser creUser)
        {
            var reply = new Reply<MarginEntrustQryResponse>();
            if (creUser.NodeType == Bribebex.PBOXFAST.Infrastructure.NodeType.AmClient)
            {
                var assetInfos = creUser.TradeData.AmAssetInfos;
                foreach (var AmAssetInfo in assetInfos)
                {
                    var request = new Bribebex.TradeApi.MarginEntrustQryRequest(creUser);
                    request.AccountCode = AmAssetInfo.AccountCode;
                    var assetReply = await creUser.Api.QueryMarginEntrust(request);
                    if (!assetReply.HasError)
                    {
                        foreach (var MarginEntrust in assetReply.Result)
                        {
                            reply.Result.Add(MarginEntrust);
                        }
                    }
                }
            }
            else
            {
                var request = new Bribebex.TradeApi.MarginEntrustQryRequest(creUser);             
                var entrusts = await creUser.Api.QueryMarginEntrust(request);
                reply = entrusts;
            }
            return reply;
        }

        private async Task<Bribebex.TradeApi.Reply<OptionQryEntrustResponse>> QueryOptionEntrustAsync(OptionUser optionUser)
        {
            Bribebex.TradeApi.Reply<Bribebex.TradeApi.OptionQryEntrustResponse> reply;
            // UST and AssetUst nodes use the dedicated QueryUstEntrust call, not QueryEntrust.
            if (optionUser.NodeType == Bribebex.PBOXFAST.Infrastructure.NodeType.UST || optionUser.NodeType == Bribebex.PBOXFAST.Infrastructure.NodeType.AssetUst)
            {
                var request = new OptionQryEntrustRequest(optionUser);
                reply = await optionUser.Api.QueryUstEntrust(request);
            }
            else if (optionUser.NodeType == Bribebex.PBOXFAST.Infrastructure.NodeType.Client)
            {
                reply = new Bribebex.TradeApi.Reply<Bribebex.TradeApi.OptionQryEntrustResponse>();
                // The Client branch takes its asset accounts from the global SecuUser resolved
                // through IoC, not from optionUser, so it depends on that securities user already
                // holding TradeData.
                var _user = ((Bribebex.PBOXFAST.Infrastructure.Global)Bribebex.WPF.Core.IoC.Get<Bribebex.TradeApi.IGlobal>()).SecuUser;
                var assetInfos = _user.TradeData.AmAssetInfos;
                foreach (var AmAssetInfo in assetInfos)
                {
                    var request = new Bribebex.TradeApi.OptionQryEntrustRequest(optionUser);
                    request.AccountCode = AmAssetInfo.AccountCode;
                    // Unlike the margin loops, each request here carries both the account code and
                    // the asset number.
                    request.AssetNo = AmAssetInfo.AssetNo;
                    var assetReply = await optionUser.Api.QueryEntrust(request);
                    if (!assetReply.HasError)
                    {
                        foreach (var MarginEntrust in assetReply.Result)
                        {
                            reply.Result.Add(MarginEntrust);
                        }
                    }
                }
            }
            else
            {
                // Any other node type sends one request with no account set.
                var tempRequet = new Bribebex.TradeApi.OptionQryEntrustRequest(optionUser);
                reply = await optionUser.Api.QueryEntrust(tempRequet);
            }

            return reply;
        }
        private async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.RefEntrustQryResponse>> QueryRefEntrustAsync(SecuUser secuUser)
        {
            var request = new RefEntrustQryRequest(secuUser);
            var reply = await secuUser.Api.QueryRefEntrust(request);
            return reply;
        }

        /// <summary>
        /// isUF20 only chooses which Api method receives the same CapitalFlowQryRequest.
        /// </summary>
        private async Task<Bribebex.TradeApi.Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlowAsync(bool isUF20, OptionUser optionUser)
        {
            CapitalFlowQryRequest request = new CapitalFlowQryRequest(optionUser);
            Reply<CapitalFlowQryResponse> response = await (isUF20?optionUser.Api.QueryOptionCapitalFlowUF20(request): optionUser.Api.QueryOptionCapitalFlow(request));
            return response;
        }

        private async Task<Bribebex.TradeApi.Reply<MarginClientRateResponse>> QueryMarginClientRateAsync(CreUser creUser)
        {
            var request = new Bribebex.TradeApi.MarginClientRateRequest(creUser);
            var reply = await creUser.Api.QueryMarginClientRate(request);
            return reply;
        }

        /// <summary>
        /// Queries margin rates once for each of four exchange-type codes and concatenates every
        /// reply's Result into one reply, in the order the codes are listed.
        /// </summary>
        private async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.FutuQryMarginRateResponse>> QueryMarginRateAsync(FutuUser futuUser)
        {
            var reply = new Bribebex.TradeApi.Reply<Bribebex.TradeApi.FutuQryMarginRateResponse>();
           
            List<string> addProdType = new List<string> { "V", "A", "Z", "X" };
            foreach (var exType in addProdType)
            {
                var request = new Bribebex.TradeApi.FutuQryMarginRateRequest(futuUser)
                {
                    ExchangeType = exType
                };
                // The requests are awaited in sequence, so the total time is the sum of the four
                // calls.
                var rep = await futuUser.Api.QueryO32MarginRate(request);
                reply.Result.AddRange(rep.Result);
            }
            return reply;
        }
    }
}
