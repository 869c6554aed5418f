/*
 * Queries the trading API for algorithmic order entrusts and deals, capital flow, margin purchase
 * quota and margin compact flow. The algo queries work in two stages: they list schemes for one
 * exchange type, plus a second one when EnableHugeTrade is set, and then query each scheme in turn
 * and merge the replies. In those merges, and in the per-account capital flow path, replies with
 * HasError are skipped, so the returned data may be partial or empty. The other methods make one
 * API call and hand back the reply as it came.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CsvHelper;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell
{
	public partial class FileExportService
	{
		/// <summary>
		/// Returns a flat list of entrusts across all schemes found; a failed scheme listing or a
		/// failed per-scheme query leaves no trace except missing rows.
		/// </summary>
		private async Task<List<QueryAlgoEntrustResponse>> QuerySchemeAlgoEntrustsAsync(SecuUser secu)
		{
			List<QuerySchemeInfoResponse> schemeList = new List<QuerySchemeInfoResponse>();
			List<QueryAlgoEntrustResponse> result = new List<QueryAlgoEntrustResponse>();
			QuerySchemeInfoRequest querySchemeInfoRequest = new QuerySchemeInfoRequest(secu);
			querySchemeInfoRequest.ExchangeType = smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(24952);
			QuerySchemeInfoRequest schemeRequest = querySchemeInfoRequest;
			Reply<QuerySchemeInfoResponse> schemes = await secu.Api.QuerySchemeInfos(schemeRequest);
			if (!schemes.HasError)
			{
				schemeList.AddRange(schemes.Result);
			}
			if (EnableHugeTrade)
			{
				// The same request object is reused with only ExchangeType changed, so the second
				// listing carries every other field of the first, and both results go into one
				// scheme list.
				schemeRequest.ExchangeType = smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(36130);
				schemes = await secu.Api.QuerySchemeInfos(schemeRequest);
				if (!schemes.HasError)
				{
					schemeList.AddRange(schemes.Result);
				}
			}
			foreach (QuerySchemeInfoResponse item in schemeList)
			{
				// Each scheme is queried with its own exchange type from the listing, and the
				// calls are awaited one after another, so the total time grows with the number of
				// schemes.
				Reply<QueryAlgoEntrustResponse> querySchemeEntrustResilt = await QueryAlgoEntrustsAsync(secu, item.SchemeCode, item.ExchangeType);
				if (!querySchemeEntrustResilt.HasError)
				{
					result.AddRange(querySchemeEntrustResilt.Result);
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same steps as QuerySchemeAlgoEntrustsAsync, collecting deals instead of
		/// entrusts.
		/// </summary>
		private async Task<List<QueryAlgoDealResponse>> QuerySchemeAlgoDealsAsync(SecuUser secu)
		{
			List<QuerySchemeInfoResponse> schemeList = new List<QuerySchemeInfoResponse>();
			List<QueryAlgoDealResponse> result = new List<QueryAlgoDealResponse>();
			QuerySchemeInfoRequest querySchemeInfoRequest = new QuerySchemeInfoRequest(secu);
			querySchemeInfoRequest.ExchangeType = smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(24952);
			QuerySchemeInfoRequest schemeRequest = querySchemeInfoRequest;
			Reply<QuerySchemeInfoResponse> schemes = await secu.Api.QuerySchemeInfos(schemeRequest);
			if (!schemes.HasError)
			{
				schemeList.AddRange(schemes.Result);
			}
			if (EnableHugeTrade)
			{
				schemeRequest.ExchangeType = smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(36130);
				schemes = await secu.Api.QuerySchemeInfos(schemeRequest);
				if (!schemes.HasError)
				{
					schemeList.AddRange(schemes.Result);
				}
			}
			foreach (QuerySchemeInfoResponse item in schemeList)
			{
				Reply<QueryAlgoDealResponse> querySchemeDealResilt = await QueryAlgoDealsAsync(secu, item.SchemeCode, item.ExchangeType);
				if (!querySchemeDealResilt.HasError)
				{
					result.AddRange(querySchemeDealResilt.Result);
				}
			}
			return result;
		}

		/// <summary>
		/// The reply is returned with any error intact, so callers must check HasError themselves.
		/// </summary>
		private async Task<Reply<QueryAlgoEntrustResponse>> QueryAlgoEntrustsAsync(SecuUser secu, long schemeCode, string exchangeType)
		{
			QueryAlgoEntrustRequest request = new QueryAlgoEntrustRequest(secu)
			{
				ExchangeType = exchangeType,
				SchemeCode = schemeCode
			};
			return await secu.Api.QueryAlgoEntrusts(request);
		}

		/// <summary>
		/// The reply is returned unchanged whether or not it has an error.
		/// </summary>
		private async Task<Reply<QueryAlgoDealResponse>> QueryAlgoDealsAsync(SecuUser secu, long schemeCode, string exchangeType)
		{
			QueryAlgoDealRequest request = new QueryAlgoDealRequest(secu)
			{
				ExchangeType = exchangeType,
				SchemeCode = schemeCode
			};
			Reply<QueryAlgoDealResponse> algoDealResilt = await secu.Api.QueryAlgoDeals(request);
			if (!algoDealResilt.HasError)
			{
				return algoDealResilt;
			}
			return algoDealResilt;
		}

		/// <summary>
		/// Picks one of three paths: the UF20 call, a per-account loop for asset-management nodes,
		/// or a single account-level query.
		/// </summary>
		private async Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlowAsync(CreUser creUser, bool isUF20)
		{
			if (isUF20)
			{
				CapitalFlowQryRequest request = new CapitalFlowQryRequest(creUser);
				Reply<CapitalFlowQryResponse> capitalFlowInfosUF20 = await creUser.Api.QueryCapitalFlowUF20(request);
				if (!capitalFlowInfosUF20.HasError)
				{
					return capitalFlowInfosUF20;
				}
				return capitalFlowInfosUF20;
			}
			if (creUser.NodeType == NodeType.AssetManagement)
			{
				// This reply is built here rather than taken from the API, and errors from the
				// per-account calls are not copied into it.
				Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();
				// Runs one query per asset info entry, in sequence; if AmAssetInfos is empty, the
				// reply comes back with no results added.
				foreach (AmAssetQryResponse assetInfo in creUser.TradeData.AmAssetInfos)
				{
					CapitalFlowQryRequest assetRequest = new CapitalFlowQryRequest(creUser);
					assetRequest.AccountCode = assetInfo.AccountCode;
					Reply<CapitalFlowQryResponse> capitalFlowInfos_Single = await creUser.Api.QueryCapitalFlow(assetRequest);
					if (!capitalFlowInfos_Single.HasError)
					{
						reply.Result.AddRange(capitalFlowInfos_Single.Result);
					}
				}
				return reply;
			}
			// The default path sends the request without setting AccountCode.
			CapitalFlowQryRequest accountRequest = new CapitalFlowQryRequest(creUser);
			Reply<CapitalFlowQryResponse> capitalFlowInfos = await creUser.Api.QueryCapitalFlow(accountRequest);
			if (!capitalFlowInfos.HasError)
			{
				return capitalFlowInfos;
			}
			return capitalFlowInfos;
		}

		/// <summary>
		/// Makes one margin purchase quota query and returns the reply as received.
		/// </summary>
		private async Task<Reply<PurchaseQuotaQryResponse>> QueryMarginPurchaseQuotaAsync(CreUser creUser)
		{
			PurchaseQuotaQryRequest request = new PurchaseQuotaQryRequest(creUser);
			Reply<PurchaseQuotaQryResponse> purchaseQuota = await creUser.Api.QueryMarginPurchaseQuota(request);
			if (!purchaseQuota.HasError)
			{
				return purchaseQuota;
			}
			return purchaseQuota;
		}

		/// <summary>
		/// Makes one margin compact flow query and returns the reply as received.
		/// </summary>
		private async Task<Reply<MarginCompactFlowQryResponse>> QueryMarginCompactFlowAsync(CreUser creUser)
		{
			MarginCompactFlowQryRequest request = new MarginCompactFlowQryRequest(creUser);
			Reply<MarginCompactFlowQryResponse> marginCompactFlow = await creUser.Api.QueryMarginCompactFlow(request);
			if (!marginCompactFlow.HasError)
			{
				return marginCompactFlow;
			}
			return marginCompactFlow;
		}
	}
}
