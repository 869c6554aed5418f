/*
 * Pages through two remote query functions and collects every returned row into one Reply. Each
 * pass builds a UfxFunction: its packer handler writes a fixed field list plus the current paging
 * cursor, its unpacker handler reads all rows and updates the cursor and page flag, and its
 * exception handler records the error. Paging continues only while no error is set, the last row's
 * page flag is '1', the previous pass returned at least one row and the cursor is non-empty. Only
 * the position query checks for a pending relogin before calling and reports relogin conditions
 * after a failure.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using TORREBEX.Communication;

using Newtonsoft.Json;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		
		/// <summary>
		/// Rows from all pages go into reply.Result in arrival order. If a later page fails, Result
		/// still holds the rows read before the error.
		/// </summary>
		public async Task<Reply<PositionQryResponse>> QueryHKPosition(PositionQryRequest request)
		{
			Reply<PositionQryResponse> reply = new Reply<PositionQryResponse>();

			// When a relogin is pending, the error is filled in through ReplyWithError and the
			// server is not contacted.
			if (ReloginRequired)
			{
				ReplyWithError(reply);
				return reply;
			}

			// count is seeded with the page size so the first pass runs only when QueryRequestNum
			// is at least 1. A value of 0 returns an empty reply without a call. After that, count
			// is reset each pass and counts rows, so a pass with no rows ends the loop.
			var count = request.QueryRequestNum;
			// Paging cursor: it is empty on the first call, then holds the last row's position_str
			// and is sent back so the next page starts after it.
			string positionStr = "";
			// Starts as '1' so the first pass runs. Each row then overwrites it.
			char pageFlag = '1';

			while (!reply.HasError && pageFlag == '1' && count >= 1)
			{
				count = 0;
				await new UfxFunction(SysNodeId)
				{
					FunctionNo = 362839,
					PackerHandler = (packer) =>
					{
						HeaderPacker(packer);
						// Field declarations here and the values added after RequestPacker are
						// matched by position. Adding or reordering a field needs the same change
						// in both lists.
						packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("spread_type", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
						packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
						RequestPacker(packer, request);
						packer.AddValue(request.ClientId);
						packer.AddValue(request.OpEntrustWay);
						packer.AddValue(request.OpStation);
						packer.AddValue(request.UserToken);
						packer.AddValue(request.AssetProp);
						packer.AddValue(request.SpreadType);
						packer.AddValue(positionStr);
						// Each page asks for the original QueryRequestNum, not a remaining count.
						packer.AddValue(request.QueryRequestNum);
						packer.AddValue(request.ClientGuid);
						packer.AddValue(request.ClientInfo);
						packer.AddValue(request.ClientIP);
						packer.AddValue(request.ClientMAC);
						packer.AddValue(request.FundAccount);
					},
					UnPackerHandler = (unpacker) =>
					{
						while (!unpacker.IsEOF)
						{
							// Every row overwrites pageFlag, so only the last row of the page
							// decides whether to continue. A missing column reads as '1'.
							pageFlag = unpacker.GetChar("page_flag", '1');
							// ProfitRatio falls back to impawn_ratio when the result set has no
							// profit_ratio column. AccountCode is read from the assetcode column.
							PositionQryResponse response = new PositionQryResponse
							{
								FundAccount = unpacker.GetStr("fund_account", request.FundAccount),
								ExchangeType = unpacker.GetStr("exchange_type", ""),
								StockAccount = unpacker.GetStr("stock_account", ""),
								StockCode = unpacker.GetStr("stock_code"),
								StockName = unpacker.GetStr("stock_name", ""),
								StockType = unpacker.GetStr("stock_type", ""),
								HoldAmount = unpacker.GetInt("hold_amount", 0),
								CurrentAmount = unpacker.GetInt("current_amount"),
								EnableAmount = unpacker.GetInt("enable_amount"),
								RealBuyAmount = unpacker.GetInt("real_buy_amount", 0),
								RealSellAmount = unpacker.GetInt("real_sell_amount", 0),
								UncomeBuyAmount = unpacker.GetInt("uncome_buy_amount", 0),
								UncomeSellAmount = unpacker.GetInt("uncome_sell_amount", 0),
								EntrustSellAmount = unpacker.GetInt("entrust_sell_amount", 0),
								LastPrice = unpacker.GetDouble("last_price", 0),
								CostPrice = unpacker.GetDouble("cost_price", 0),
								KeepCostPrice = unpacker.GetDouble("keep_cost_price", 0),
								IncomeBalance = unpacker.GetDouble("income_balance", 0),
								MarketValue = unpacker.GetDouble("market_value", 0),
								AvBuyPrice = unpacker.GetDouble("av_buy_price", 0),
								AvIncomeBalance = unpacker.GetDouble("av_income_balance", 0),
								CostBalance = unpacker.GetDouble("cost_balance", 0),
								PositionStr = unpacker.GetStr("position_str", ""),
								DelistFlag = unpacker.GetChar("delist_flag", '0'),
								DelistDate = unpacker.GetInt("delist_date", 0),
								ParValue = unpacker.GetDouble("par_value", 0),
								FrozenAmount = unpacker.GetInt("frozen_amount", 0),
								ProfitRatio = unpacker.FindColIndex("profit_ratio") == -1 ? unpacker.GetDouble("impawn_ratio", 0) : unpacker.GetDouble("profit_ratio", 0),
								AssetPrice = unpacker.GetDouble("asset_price", 0),
								PreBuyBalance = unpacker.GetDouble("pre_buy_balance", 0),
								PreSellBalance = unpacker.GetDouble("pre_sell_balance", 0),
								TodayBuyBalance = unpacker.GetDouble("today_buy_balance", 0),
								TodaySellBalance = unpacker.GetDouble("today_sell_balance", 0),
								AccountCode = unpacker.GetStr("assetcode", "")
							};
							// Overwritten per row, so after the page it holds the last row's
							// cursor.
							positionStr = response.PositionStr;
							reply.Result.Add(response);

							unpacker.Next();
							count++;
						}
					},
					ExceptionHandler = (ex) =>
					{
						// Setting the error makes HasError true, which stops the loop after this
						// pass. The message is also handed to DetectReloginRequired so later calls
						// can be short-circuited.
						reply.SetError(ex.Message);
						DetectReloginRequired(ex.Message);
					}
				}.Call();

				// Stops when the last row carried no position_str, or when the first pass returned
				// no rows and the cursor is still empty.
				if (string.IsNullOrEmpty(positionStr))
					break;
			}

			return reply;
		}

		/// <summary>
		/// Uses the same paging loop as QueryHKPosition. It has no relogin check before the call
		/// and no relogin detection on failure.
		/// </summary>
		public async Task<Reply<HKPriceQryResponse>> QueryHKPrice(HKPriceQryRequest request)
		{
			Reply<HKPriceQryResponse> reply = new Reply<HKPriceQryResponse>();

			var count = request.QueryRequestNum;
			string positionStr = "";
			char pageFlag = '1';

			while (!reply.HasError && pageFlag == '1' && count >= 1)
			{
				// Resets the row counter so that a page returning nothing ends the loop.
				count = 0;
				await new UfxFunction(SysNodeId)
				{
					FunctionNo = 362918,
					PackerHandler = (packer) =>
					{
						HeaderPacker(packer);
						packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("spread_type", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
						packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);

						RequestPacker(packer, request);
						packer.AddValue(request.ClientId);
						packer.AddValue(request.OpEntrustWay);
						packer.AddValue(request.OpStation);
						packer.AddValue(request.UserToken);
						packer.AddValue(request.AssetProp);
						packer.AddValue(request.SpreadType);
						// Carries the cursor from the previous page, or an empty string on the
						// first call.
						packer.AddValue(positionStr);
						packer.AddValue(request.QueryRequestNum);
						packer.AddValue(request.ClientGuid);
						packer.AddValue(request.ClientInfo);
						packer.AddValue(request.ClientIP);
						packer.AddValue(request.ClientMAC);
						packer.AddValue(request.FundAccount);
					},
					UnPackerHandler = (unpacker) =>
					{
						while (!unpacker.IsEOF)
						{
							pageFlag = unpacker.GetChar("page_flag", '1');
							// Columns are mapped as written: BeginPrice from reserve_1 and
							// StepPrice from future_holder_code. Any missing numeric column reads
							// as 0, and a missing spread_type reads as '0'.
							HKPriceQryResponse response = new HKPriceQryResponse
							{
								SpreadType = unpacker.GetChar("spread_type", '0'),
								BeginPrice = unpacker.GetDouble("reserve_1", 0),
								EndPrice = unpacker.GetDouble("end_price", 0),
								StepPrice = unpacker.GetDouble("future_holder_code", 0),
								PositionStr = unpacker.GetStr("position_str", "")
							};
							// The last row's cursor is kept for the next request, exactly as in
							// the position query.
							positionStr = response.PositionStr;
							reply.Result.Add(response);

							unpacker.Next();
							count++;
						}
					},
					ExceptionHandler = (ex) =>
					{
						// Only the message is recorded. HasError then ends paging, and rows
						// already added remain in the result.
						reply.SetError(ex.Message);
					}
				}.Call();

				// An empty cursor from the last row ends paging even if page_flag still reads '1'.
				if (string.IsNullOrEmpty(positionStr))
					break;
			}

			return reply;
		}

	}
}
