/*
 * Fetches trading records for export by sending requests through each user's Api and returning the
 * replies or lists that come back. Entrust queries are assembled step by step, and the node type
 * decides which extra queries run. For some node types the calls go once per asset entry, and for
 * others a single request is used. The historical capital flow, delivery order and lucky info
 * queries send the same request for both securities and credit users. Algo entrust records come
 * from one query per configured scheme, and a few status and strategy values are rewritten for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
		public async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.EntrustQryResponse>> QueryEntrust(SecuUser secUser)
		{
			// This empty reply collects results only in the O32/O45 branch. The other branch
			// replaces it with the reply the API returns.
			Bribebex.TradeApi.Reply<Bribebex.TradeApi.EntrustQryResponse> reply = new Bribebex.TradeApi.Reply<Bribebex.TradeApi.EntrustQryResponse>();
			if (secUser.NodeType == NodeType.O32 || secUser.NodeType == NodeType.O45)
			{
				// Each asset entry gets its own request filled with its account code and asset
				// number. If there are no asset entries, nothing is added to the result.
				foreach (AmAssetQryResponse amAsset in secUser.TradeData.AmAssetInfos)
				{
					EntrustQryRequest entrustQryRequest = new EntrustQryRequest(secUser);
					entrustQryRequest.AccountCode = amAsset.AccountCode;
					entrustQryRequest.AssetNo = amAsset.AssetNo;
					EntrustQryRequest request = entrustQryRequest;
					Bribebex.TradeApi.Reply<Bribebex.TradeApi.EntrustQryResponse> reply2 = await secUser.Api.QueryEntrust(request);
					// A reply with an error is skipped without stopping the loop. Later accounts
					// are still queried, and the combined reply keeps no error from the skipped
					// one.
					if (!reply2.HasError)
					{
						reply.Result.AddRange(reply2.Result);
					}
					// Only O32 adds a second, HK query for each asset, using QueryType '1' and
					// ExchangeType '2' with the same account and asset.
					if (secUser.NodeType == NodeType.O32)
					{
						EntrustQryRequest hkRequest = new EntrustQryRequest(secUser);
						hkRequest.QueryType = '1';
						hkRequest.ExchangeType = '2';
						hkRequest.AccountCode = amAsset.AccountCode;
						hkRequest.AssetNo = amAsset.AssetNo;
						request = hkRequest;
						reply2 = await secUser.Api.QueryHKEntrust(request);
						if (!reply2.HasError)
						{
							reply.Result.AddRange(reply2.Result);
						}
					}
				}
			}
			else
			{
				// All other node types send one request with no account code or asset number set.
				Bribebex.TradeApi.EntrustQryRequest request2 = new Bribebex.TradeApi.EntrustQryRequest(secUser);
				Bribebex.TradeApi.Reply<Bribebex.TradeApi.EntrustQryResponse> reply3 = await secUser.Api.QueryEntrust(request2);
				// The API's reply becomes the result, so its error state is what the caller sees.
				// The steps below add to or remove from its Result list in place.
				reply = reply3;
				if (secUser.NodeType == NodeType.GX)
				{
					// Records whose StatusMsg is exactly "internalcancel" are removed before the
					// pre-entrust rows are added, so the added rows are never affected by this
					// filter.
					reply.Result.RemoveAll((Bribebex.TradeApi.EntrustQryResponse x) => x.StatusMsg == "internalcancel");
					// Each pre-entrust row is mapped to an entrust record with EntrustBs '1'.
					// PreNo fills both EntrustNo and ReportNo, and ExchangeType fills both
					// ExchangeType and MarketNo. FundAccount comes from the user's trade account,
					// fields with no source are set to a space, and the numbers are set to zero.
					Bribebex.TradeApi.Reply<Bribebex.TradeApi.PreSecuprtEntrustQryResponse> reply4 = await secUser.Api.QueryPreSecuprtEntrust(new Bribebex.TradeApi.PreSecuprtEntrustQryRequest(secUser));
					reply4.Result.ForEach(delegate(Bribebex.TradeApi.PreSecuprtEntrustQryResponse pre)
					{
						reply.Result.Add(new Bribebex.TradeApi.EntrustQryResponse
						{
							AccountCode = pre.AccountCode,
							AccountType = pre.AccountType,
							ApplyAsset = pre.ApplyAsset,
							ApplyCost = pre.ApplyAmt,
							ApplyMargin = pre.ApplyMargin,
							ApplyPrice = pre.ApplyPrice,
							ApplyVol = pre.ApplyVol,
							AssetNo = pre.AssetNo,
							CancelPrice = default(double),
							EntrustAttr = ' ',
							EntrustBs = '1',
							EntrustDate = pre.OutDate,
							EntrustNo = pre.PreNo,
							EntrustProp = ' ',
							EntrustTime = pre.OutTime,
							ExchangeType = pre.ExchangeType,
							ExternalType = ' ',
							FareType = ' ',
							FundAccount = secUser.Data.M_szTradeAccount,
							FundUnit = pre.FundUnit,
							FundsIoRatio = default(double),
							HedgeFlag = ' ',
							JoinAmt = ' ',
							LogoutFlag = ' ',
							MarketNo = pre.ExchangeType,
							MarketingChannelType = ' ',
							MatchVol = default(double),
							OrderSystemId = pre.OutSno,
							PriceType = ' ',
							ProdCode = pre.StockCode,
							ReportNo = pre.PreNo,
							SourceType = ' ',
							StatusMsg = pre.PreAbstract,
							Withdraw = ' '
						});
					});
				}
				// The HK query is added for every node type not in this list of ten. GX is not in
				// the list, so a GX user gets the base, pre-entrust and HK records in that order.
				if (secUser.NodeType != NodeType.HB && secUser.NodeType != NodeType.ZB && secUser.NodeType != NodeType.LH && secUser.NodeType != NodeType.TZ && secUser.NodeType != NodeType.DG && secUser.NodeType != NodeType.XN && secUser.NodeType != NodeType.GY && secUser.NodeType != NodeType.HA && secUser.NodeType != NodeType.ZT && secUser.NodeType != NodeType.CX)
				{
					Bribebex.TradeApi.Reply<Bribebex.TradeApi.EntrustQryResponse> reply5 = await secUser.Api.QueryHKEntrust(new Bribebex.TradeApi.EntrustQryRequest(secUser)
					{
						QueryType = '1',
						ExchangeType = '2'
					});
					reply.Result.AddRange(reply5.Result);
				}
			}
			return reply;
		}

		/// <summary>
		/// Any user that is not a SecuUser is treated as a CreUser. Both cases build the same
		/// request with MoneyType '1' and pass the date range through unchanged.
		/// </summary>
		public async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.HisCapitalFlowQryResponse>> QueryHisCaptial(User user, int startDate, int endDate)
		{
			Bribebex.TradeApi.Reply<Bribebex.TradeApi.HisCapitalFlowQryResponse> result;
			if (user is SecuUser)
			{
				SecuUser secUser = user as SecuUser;
				Bribebex.TradeApi.HisCapitalFlowQryRequest captialRequest = new Bribebex.TradeApi.HisCapitalFlowQryRequest(secUser);
				captialRequest.MoneyType = '1';
				captialRequest.BeginDate = startDate;
				captialRequest.EndDate = endDate;
				Bribebex.TradeApi.HisCapitalFlowQryRequest request = captialRequest;
				result = await secUser.Api.QueryHisCapitalFlow(request);
			}
			else
			{
				CreUser creUser = user as CreUser;
				Bribebex.TradeApi.HisCapitalFlowQryRequest captialRequest = new Bribebex.TradeApi.HisCapitalFlowQryRequest(creUser);
				captialRequest.MoneyType = '1';
				captialRequest.BeginDate = startDate;
				captialRequest.EndDate = endDate;
				Bribebex.TradeApi.HisCapitalFlowQryRequest request = captialRequest;
				result = await creUser.Api.QueryHisCapitalFlow(request);
			}
			return result;
		}

		/// <summary>
		/// The request is the same as in the capital flow query, except that it uses DeliverType
		/// '1' and has no money type.
		/// </summary>
		public async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.DeliveryOrderQryResponse>> QueryDeliveryOrder(User user, int startDate, int endDate)
		{
			Bribebex.TradeApi.Reply<Bribebex.TradeApi.DeliveryOrderQryResponse> result;
			if (user is SecuUser)
			{
				SecuUser secUser = user as SecuUser;
				Bribebex.TradeApi.DeliveryOrderQryRequest orderRequest = new Bribebex.TradeApi.DeliveryOrderQryRequest(secUser);
				orderRequest.StartDate = startDate;
				orderRequest.EndDate = endDate;
				orderRequest.DeliverType = '1';
				Bribebex.TradeApi.DeliveryOrderQryRequest request = orderRequest;
				result = await secUser.Api.QueryDeliveryOrder(request);
			}
			else
			{
				CreUser creUser = user as CreUser;
				Bribebex.TradeApi.DeliveryOrderQryRequest orderRequest = new Bribebex.TradeApi.DeliveryOrderQryRequest(creUser);
				orderRequest.StartDate = startDate;
				orderRequest.EndDate = endDate;
				orderRequest.DeliverType = '1';
				Bribebex.TradeApi.DeliveryOrderQryRequest request = orderRequest;
				result = await creUser.Api.QueryDeliveryOrder(request);
			}
			return result;
		}

		/// <summary>
		/// Only the start and end dates are set on this request, and the user type is chosen the
		/// same way as in the other history queries.
		/// </summary>
		public async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.HisLuckyInfoQryResponse>> QueryHisLuckyInfo(User user, int startDate, int endDate)
		{
			Bribebex.TradeApi.Reply<Bribebex.TradeApi.HisLuckyInfoQryResponse> result;
			if (user is SecuUser)
			{
				SecuUser secUser = user as SecuUser;
				Bribebex.TradeApi.HisLuckyInfoQryRequest orderRequest = new Bribebex.TradeApi.HisLuckyInfoQryRequest(secUser);
				orderRequest.StartDate = startDate;
				orderRequest.EndDate = endDate;
				Bribebex.TradeApi.HisLuckyInfoQryRequest request = orderRequest;
				result = await secUser.Api.QueryHisLuckyInfo(request);
			}
			else
			{
				CreUser creUser = user as CreUser;
				Bribebex.TradeApi.HisLuckyInfoQryRequest orderRequest = new Bribebex.TradeApi.HisLuckyInfoQryRequest(creUser);
				orderRequest.StartDate = startDate;
				orderRequest.EndDate = endDate;
				Bribebex.TradeApi.HisLuckyInfoQryRequest request = orderRequest;
				result = await creUser.Api.QueryHisLuckyInfo(request);
			}
			return result;
		}

		/// <summary>
		/// Only ZS nodes query anything. Every other node type gets a new empty list.
		/// </summary>
		public async Task<List<Bribebex.TradeApi.QueryAlgoEntrustResponse>> QueryAlgoEntrustInfo(SecuUser secu)
		{
			List<Bribebex.TradeApi.QueryAlgoEntrustResponse> result;
			if (secu.NodeType == NodeType.ZS)
			{
				// The four scheme names come from app settings. A missing key leaves a null entry
				// in the array, which never matches a scheme name.
				string[] strArray = new string[4];
				object wxhDefault = Bribebex.Core.SettingExtend.AppSettings["WXHDefault"];
				strArray[0] = ((wxhDefault != null) ? wxhDefault.ToString() : null);
				object twapDefault = Bribebex.Core.SettingExtend.AppSettings["TWAPDefault"];
				strArray[1] = ((twapDefault != null) ? twapDefault.ToString() : null);
				object vwapDefault = Bribebex.Core.SettingExtend.AppSettings["VWAPDefault"];
				strArray[2] = ((vwapDefault != null) ? vwapDefault.ToString() : null);
				object povDefault = Bribebex.Core.SettingExtend.AppSettings["POVDefault"];
				strArray[3] = ((povDefault != null) ? povDefault.ToString() : null);
				string[] algoNameArr = strArray;
				List<Bribebex.TradeApi.QuerySchemeInfoResponse> matchedSchemes;
				if (algoNameArr == null)
				{
					matchedSchemes = null;
				}
				else
				{
					// The filter runs over the user's known schemes, keeping each one whose name
					// is in the settings array. A name listed twice in settings still yields that
					// scheme only once.
					matchedSchemes = (from i in secu.TradeData.QueryAlgoScheme
					where algoNameArr.Contains(i.SchemeName)
					select i).ToList<Bribebex.TradeApi.QuerySchemeInfoResponse>();
				}
				List<Bribebex.TradeApi.QuerySchemeInfoResponse> listTemp = matchedSchemes;
				List<Bribebex.TradeApi.QueryAlgoEntrustResponse> entrustList = new List<Bribebex.TradeApi.QueryAlgoEntrustResponse>();
				if (listTemp != null)
				{
					List<Bribebex.TradeApi.QuerySchemeInfoResponse>.Enumerator enumerator = listTemp.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							Bribebex.TradeApi.QuerySchemeInfoResponse el = enumerator.Current;
							// For each matched scheme, the request uses its SchemeNo and the
							// user's trade account with an empty asset number. It asks for 50 rows
							// from position 0, and no further pages are requested.
							Bribebex.TradeApi.QueryAlgoEntrustRequest request = new Bribebex.TradeApi.QueryAlgoEntrustRequest(secu);
							request.SchemeId = el.SchemeNo;
							request.AccountCode = secu.Data.M_szTradeAccount;
							request.AssetNo = string.Empty;
							request.QueryFlag = 0;
							request.QueryPosition = 0;
							request.QueryNum = 50;
							Bribebex.TradeApi.Reply<Bribebex.TradeApi.QueryAlgoEntrustResponse> reply = await secu.Api.QueryAlgoEntrust(request);
							// A scheme whose reply has an error adds no rows, and the remaining
							// schemes are still queried.
							if (!reply.HasError)
							{
								using (List<Bribebex.TradeApi.QueryAlgoEntrustResponse>.Enumerator enumerator2 = reply.Result.GetEnumerator())
								{
									while (enumerator2.MoveNext())
									{
										Bribebex.TradeApi.QueryAlgoEntrustResponse ddd = enumerator2.Current;
										// Each returned row is copied into a new object, and three
										// fields are translated on the way.
										Bribebex.TradeApi.QueryAlgoEntrustResponse line = new Bribebex.TradeApi.QueryAlgoEntrustResponse();
										line.AccountCode = ddd.AccountCode;
										line.EntrustAmt = ddd.EntrustAmt;
										line.EntrustPrice = ddd.EntrustPrice;
										line.EntrustTime = ddd.EntrustTime;
										line.FundAccount = ddd.FundAccount;
										line.OrderSysId = ddd.OrderSysId;
										line.SchemeName = ddd.SchemeName;
										// A StatusMsg of exactly "native" is replaced with a fixed
										// display string, and a StrategyType of exactly "VWAP" is
										// likewise replaced. Other values pass through as they
										// are.
										line.StatusMsg = ((ddd.StatusMsg == "native") ? "待报" : ddd.StatusMsg);
										line.StockCode = ddd.StockCode;
										line.StockName = ddd.StockName;
										line.StrategyType = ((ddd.StrategyType == "VWAP") ? "市值加权平均" : ddd.StrategyType);
										// For example, "100.000000" becomes "0%", while "50.5"
										// becomes "50.5%".
										line.WorkArg = ((ddd.WorkArg == "100.000000") ? "0%" : (ddd.WorkArg + "%"));
										entrustList.Add(line);
									}
								}
							}
						}
					}
					finally
					{
						// The enumerator is disposed even if an awaited query throws.
						enumerator.Dispose();
					}
				}
				result = entrustList;
			}
			else
			{
				result = new List<Bribebex.TradeApi.QueryAlgoEntrustResponse>();
			}
			return result;
		}
	}
}
