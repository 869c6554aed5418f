/*
 * Runs four margin-account queries over the UFX function channel, and each returns a Reply. Each
 * method creates a Reply and a UfxFunction, and awaits Call before returning that same reply. The
 * packer lambda declares every field first and then adds the values in exactly the same order. The
 * unpacker lambda walks the result rows until IsEOF and writes them into the reply it has
 * captured. The exception handler records the exception message as the reply's error, so a caller
 * checks the reply rather than catching an exception.
 */
using System;
using System.Threading.Tasks;
using Bribebex.Core;
using TORREBEX.Communication;

namespace Bribebex.TradeApi {
	public partial class UFTApi: ISecuApi, ITradeApi {
		/// <summary>
		/// Sends only the seven login fields and adds one record to reply.Result for each row
		/// returned, with max_qty read as EnableAmount.
		/// </summary>
		public async Task<Reply<PurchaseQuotaQryResponse>> PurchaseQuotaQry(PurchaseQuotaQryRequest request) {
			var reply = new Reply<PurchaseQuotaQryResponse>();
			await new UfxFunction {
				FunctionNo = UFTFunctionKey.FUNC_CRDT_SUBEQUITY_QRY,
				PackerHandler = (packer) => {
					// Values are matched to fields by position, so the AddValue calls below must
					// follow this AddField order exactly. A field added without its value would
					// shift every later value into the wrong field.
					packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.Char, 16000000, 4);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
				},
				UnPackerHandler = (unpacker) => {
					var result = reply.Result;
					// If the call returns zero rows, the loop never runs and the result stays
					// empty without any error being set.
					while (!unpacker.IsEOF) {
						var item = new PurchaseQuotaQryResponse {
							ExchangeType = unpacker.GetStr("exchange_type"), //上海、深圳
							StockAccount = unpacker.GetStr("stock_account"),
							EnableAmount = unpacker.GetInt("max_qty"), //可买数量
						};
						result.Add(item);
						// Next moves to the following row, and leaving it out would loop forever
						// on the first row.
						unpacker.Next();
					}
				},
				ExceptionHandler = (ex) => {
					// The exception is logged first and its message then becomes the reply's
					// error.
					TORREBEX.WPF.Core.UcfContext.LogException(ex);
					reply.SetError(ex.Message);
				}
			}.Call();
			return reply;
		}
		/// <summary>
		/// Sends function 335504, which adds money_type after the login fields, and maps the row,
		/// as the reply's Response (where PTradeApi's query gives it), to the financing quota,
		/// securities-lending quota, debit and bail balances, all read as doubles.
		/// </summary>
		public async Task<Reply<CreditAssetQryResponse>> CreditAssetQry(CreditAssetQryRequest request) {
			var reply = new Reply<CreditAssetQryResponse>();
			await new UfxFunction {
				FunctionNo = UFTFunctionKey.FUNC_CRDT_CREDIT_ASSET_GET,
				PackerHandler = (packer) => {
					// These are the same login fields as PurchaseQuotaQry, with money_type
					// appended last, so MoneyType must also be the last value added.
					packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("money_type", T2PackerFieldType.Char, 16000000, 4);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.MoneyType);
				},
				UnPackerHandler = (unpacker) => {
					// Every row builds a fresh record, but the loop still runs through all of
					// them.
					while (!unpacker.IsEOF) {
						var item = new CreditAssetQryResponse {
							FinMaxQuota = unpacker.GetDouble("fin_max_quota"),
							FinEnableQuota = unpacker.GetDouble("fin_enable_quota"),
							FinUsedQuota = unpacker.GetDouble("fin_used_quota"),
							AssureAsset = unpacker.GetDouble("assure_asset"),
							SloEnableQuota = unpacker.GetDouble("slo_enable_quota"),
							SloUsedQuota = unpacker.GetDouble("slo_used_quota"),
							SloCompactFare = unpacker.GetDouble("slo_compact_fare"),
							SloCompactInterest = unpacker.GetDouble("slo_compact_interest"),
							TotalDebit = unpacker.GetDouble("total_debit"),
							EnableBailBalance = unpacker.GetDouble("enable_bail_balance"),
							AssureEnbuyBalance = unpacker.GetDouble("assure_enbuy_balance"),
							FinCompactBalance = unpacker.GetDouble("fin_compact_balance"),
							FinCompactFare = unpacker.GetDouble("fin_compact_fare"),
							FinCompactInterest = unpacker.GetDouble("fin_compact_interest"),

						};
						// Each row overwrites Response, so when several rows come back the last
						// one wins. When no rows come back, Response is never assigned here.
						reply.Response = item;
						unpacker.Next();
					}
				},
				ExceptionHandler = (ex) => {
					// Here the message is recorded before the exception is logged.
					reply.SetError(ex.Message);
					TORREBEX.WPF.Core.UcfContext.LogException(ex);
				}
			}.Call();
			return reply;
		}
		/// <summary>
		/// Pages through target stocks: the request carries StockCode, PositionStr and RequestNum,
		/// and each returned row keeps its own position_str.
		/// </summary>
		public async Task<Reply<MarginTargetStockInfoQryResponse>> MarginTargetStockInfoQry(MarginTargetStockInfoQryRequest request) {
			var reply = new Reply<MarginTargetStockInfoQryResponse>();
			// Each row becomes a record, read under the names PTradeApi's target stock query reads;
			// a failure comes back as the reply's error.
			var result = reply.Result;
			await new UfxFunction {
				FunctionNo = 351017,
				PackerHandler = (packer) => {
					// Unlike the other queries, this one sends no user_token; it sends stock_code,
					// position_str and request_num after the login fields.
					packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("stock_code", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("position_str", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.StockCode);
					packer.AddValue(request.PositionStr);
					packer.AddValue(request.RequestNum);
				},
				UnPackerHandler = unpacker => {
					while (!unpacker.IsEOF) {
						// Every read here passes a fallback value ("", 0d, '0' or 0), unlike the
						// reads in the other methods.
						result.Add(new MarginTargetStockInfoQryResponse {
							ExchangeType = unpacker.GetStr("exchange_type", ""),
							StockCode = unpacker.GetStr("stock_code", ""),
							StockType = unpacker.GetStr("stock_type", ""),
							StockName = unpacker.GetStr("stock_name", ""),
							FinRatio = unpacker.GetDouble("fin_ratio", 0d),
							FinStatus = unpacker.GetChar("fin_status", '0'),
							SloRatio = unpacker.GetDouble("slo_ratio", 0d),
							SloStatus = unpacker.GetChar("slo_status", '0'),
							AssetPrice = unpacker.GetDouble("asset_price", 0d),
							PositionStr = unpacker.GetStr("position_str", ""),
							MoneyType = unpacker.GetStr("money_type", ""),
							EnableAmount = unpacker.GetInt("enable_amount", 0),
						});
						unpacker.Next();
					}
				},
				ExceptionHandler = ex => reply.SetError(ex.Message),
			}.Call();
			// This method's exception handler only sets the error message and does not log the
			// exception.
			return reply;
		}
		/// <summary>
		/// Sends the seven login fields and leaves row parsing and filtering to ReadMarginDeals,
		/// which fills reply.Result.
		/// </summary>
		public async Task<Reply<MarginDealQryResponse>> MarginDealQry(MarginDealQryRequest request) {
			var reply = new Reply<MarginDealQryResponse>();
			await new UfxFunction {
				FunctionNo = UFTFunctionKey.FUNC_SECU_RZRQ_REALTIME_QRY,
				PackerHandler = (packer) => {
					packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.Char, 16000000, 4);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
				},
				UnPackerHandler = (unpacker) => ReadMarginDeals(unpacker, reply.Result),
				ExceptionHandler = (ex) => {
					// Only the message is kept, and nothing is logged on this path.
					reply.SetError(ex.Message);
				}
			}.Call();
			return reply;
		}

		/// <summary>Maps each deal row, including its position_str, into a record of the result (MarginDealQry and MarginDealQryAsync).</summary>
		private static void ReadMarginDeals(IT2UnPacker unpacker, System.Collections.Generic.List<MarginDealQryResponse> result) {
			// The loop reads rows until IsEOF, so a reply with no rows leaves the result
			// unchanged.
			while (!unpacker.IsEOF) {
				var item = new MarginDealQryResponse {
					SerialNo = unpacker.GetInt("serial_no"),
					ExchangeType = unpacker.GetStr("exchange_type"),
					StockAccount = unpacker.GetStr("stock_account"),
					StockCode = unpacker.GetStr("stock_code"),
					EntrustBS = unpacker.GetChar("entrust_bs"),
					BusinessPrice = unpacker.GetDouble("business_price"),
					BusinessAmount = unpacker.GetInt("business_amount"),
					BusinessTime = unpacker.GetInt("business_time"),
					RealType = unpacker.GetChar("real_type"),
					RealStatus = unpacker.GetChar("real_status"),
					BusinessTimes = unpacker.GetInt("business_times"),
					EntrustNo = unpacker.GetStr("entrust_no"),
					BusinessBalance = unpacker.GetDouble("business_balance"),
					StockName = unpacker.GetStr("stock_name"),
					ReportNo = unpacker.GetInt("report_no"),
					OrderId = unpacker.GetStr("order_id"),
					OrigOrderId = unpacker.GetStr("orig_order_id"),
					EntrustProp = unpacker.GetStr("entrust_prop"),
					BusinessNo = unpacker.GetInt("business_no"),
					BusinessId = unpacker.GetStr("business_id"),
					PositionStr = unpacker.GetStr("position_str"),
				};
				// A row is kept only when neither real_type nor real_status is '2'. For example,
				// real_type '0' with real_status '2' is dropped, while '0' with '1' is kept.
				if(item.RealType!='2'&&item.RealStatus!='2')
					result.Add(item);
				// Next runs for skipped rows too, so a filtered row still advances the cursor.
				unpacker.Next();
			}
		}
	}
}
