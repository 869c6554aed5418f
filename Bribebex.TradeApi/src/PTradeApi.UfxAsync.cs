/*
 * Maps the trade interface onto UFX function calls and decodes pushed order and deal returns. Most
 * order and cancel methods resolve a stock account and wrap it, with the request and id, in a
 * small packing object whose method becomes the PackerHandler of a fresh UfxFunction carrying a
 * fixed function number. The method then returns what CallAsync returns. Calls that place orders
 * or query them also give an EntrustKey delegate built on FormatMessage. OnEntrustReturn and
 * OnDealReturn borrow a T2 unpacker from UcfContext.T2, copy named fields into a result object,
 * normalise number, status and time or balance, and release the unpacker before returning.
 */
using TORREBEX.Communication;
using TORREBEX.Log.NLog;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Debug;
namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		/// <summary>
		/// Signs an account agreement; the T2 form of it is AssetAgreementSign.
		/// </summary>
		public Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest request)
		{
			// Passes the same request object straight through, so the returned task and its reply
			// are exactly those of AssetAgreementSign.
			return this.AssetAgreementSign(request);
		}
		/// <summary>
		/// Sends an order without waiting for the answer and returns the request id; the answer
		/// comes through UfxCallback, keyed as QueryEntrust keys its rows (by the number and the
		/// request's exchange type, as for the other orders below). An explicit stock account in
		/// the request wins; only a null or empty one is looked up by exchange type.
		/// </summary>
		public int EntrustAsync(EntrustRequest request, int requestId)
		{
			// A stock account made only of spaces is not empty to IsNullOrEmpty, so it is sent as
			// is rather than looked up.
			string stockAccount = string.IsNullOrEmpty(request.StockAccount) ? this.GetStockAccount(request.ExchangeType) : request.StockAccount;
			// The packing object holds request, id and resolved account, so PackEntrust can fill
			// the packet later through the PackerHandler slot without reaching back into this
			// method.
			var packing = new EntrustPacking { request = request, requestId = requestId, stockAccount = stockAccount };
			// The EntrustKey lambda ignores its exchange argument and always uses
			// request.ExchangeType captured from this call.
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362200, EntrustKey = (no, exchange) => FormatMessage(no, request.ExchangeType), PackerHandler = packing.PackEntrust }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Sends with an account always looked up by exchange type.
		/// </summary>
		public int SecuprtEntrustAsync(SecuprtEntrustRequest request, int requestId)
		{
			var capture = new SecuprtEntrustCapture { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType) };
			// No EntrustKey is set for this kind of order, unlike EntrustAsync.
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362209, PackerHandler = capture.PackSecuprtEntrust }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Cancels an order. EntrustNo on the caller's request object is rewritten in place by
		/// GetFirstSegment before packing.
		/// </summary>
		public int WithdrawAsync(WithdrawRequest request, int requestId)
		{
			// Because the caller's object is changed, sending the same request twice applies
			// GetFirstSegment to an already shortened number, and any caller still holding the
			// request sees the shortened value.
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			var packing = new WithdrawPacking { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType) };
			// Cancels set no EntrustKey.
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362201, PackerHandler = packing.PackWithdraw }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Margin order: the account comes from GetStockAccount by exchange type with no check of
		/// the request for one, as EntrustAsync makes, and the number key uses the request's
		/// exchange type.
		/// </summary>
		public int MarginEntrustAsync(MarginEntrustRequest request, int requestId)
		{
			var capture = new MarginEntrustCapture { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType) };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362300, EntrustKey = (no, exchange) => FormatMessage(no, request.ExchangeType), PackerHandler = capture.PackMarginEntrust }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Margin cancel, following WithdrawAsync: the caller's EntrustNo is cut in place by
		/// GetFirstSegment before packing.
		/// </summary>
		public int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			var payload = new MarginWithdrawPayload { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType) };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362301, PackerHandler = payload.PackMarginWithdraw }.CallAsync(requestId, null);
		}
		/// <summary>
		/// No stock account is resolved here; the payload holds only request and id, yet the number
		/// key still uses the request's exchange type.
		/// </summary>
		public int MarginAssureCommitAsync(MarginAssureCommitRequest request, int requestId)
		{
			var payload = new MarginAssureCommitPayload { request = request, requestId = requestId };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362302, EntrustKey = (no, exchange) => FormatMessage(no, request.ExchangeType), PackerHandler = payload.PackMarginAssureCommit }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Takes the same EntrustRequest type as EntrustAsync but packs it with PackEntrustAlt
		/// under its own function number; the captured account is always the looked-up one, not
		/// request.StockAccount.
		/// </summary>
		public int HKEntrustAsync(EntrustRequest request, int requestId)
		{
			var packing = new EntrustAltPacking { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType) };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362211, EntrustKey = (no, exchange) => FormatMessage(no, request.ExchangeType), PackerHandler = packing.PackEntrustAlt }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Same steps as WithdrawAsync, including the in-place rewrite of EntrustNo, but packed by
		/// WithdrawCapture under its own function number.
		/// </summary>
		public int HKWithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			var capture = new WithdrawCapture { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType) };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362212, PackerHandler = capture.PackWithdraw }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Same steps as WithdrawAsync, including the in-place rewrite of EntrustNo, packed by
		/// WithdrawBatchPacking.
		/// </summary>
		public int ThirdBoardWithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			var packing = new WithdrawBatchPacking { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType) };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362214, PackerHandler = packing.PackWithdrawBatch }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Mirrors EntrustAsync, including the rule that a non-empty request.StockAccount wins, but
		/// packs with EntrustCapture under its own function number.
		/// </summary>
		public int ThirdBoardEntrustAsync(EntrustRequest request, int requestId)
		{
			string stockAccount = string.IsNullOrEmpty(request.StockAccount) ? this.GetStockAccount(request.ExchangeType) : request.StockAccount;
			var capture = new EntrustCapture { request = request, requestId = requestId, stockAccount = stockAccount };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362213, EntrustKey = (no, exchange) => FormatMessage(no, request.ExchangeType), PackerHandler = capture.PackEntrust }.CallAsync(requestId, null);
		}
		/// <summary>
		/// A query with no account and no EntrustKey; only request and id go to the packer.
		/// </summary>
		public int QueryCapitalAsync(CapitalQryRequest request, int requestId)
		{
			var call = new CapitalQueryCall { request = request, requestId = requestId };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362803, PackerHandler = call.PackCapitalQuery }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Fire-and-forget ETF creation; callers only get the request id.
		/// </summary>
		public int ETFApplyAsync(ETFApplyRequest request, int requestId)
		{
			// Besides packing, this call object carries a fresh Reply and a reference back to this
			// API, and its UnpackEntrustNo and HandleError are set as the unpack and error
			// handlers, so answers and failures reach this object's methods.
			var call = new EtfApplyCall { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType), reply = new Reply<EntrustResponse>(), Api = this };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362202, EntrustKey = (no, exchange) => FormatMessage(no, request.ExchangeType), PackerHandler = call.PackEtfApply, UnPackerHandler = call.UnpackEntrustNo, ExceptionHandler = call.HandleError }.CallAsync(requestId, null);
		}
		/// <summary>
		/// Fire-and-forget ETF redemption.
		/// </summary>
		public int ETFRedeemAsync(ETFRedeemRequest request, int requestId)
		{
			// Built the same way as ETFApplyAsync, with EtfRedeemCall and its own function number.
			var call = new EtfRedeemCall { request = request, requestId = requestId, stockAccount = this.GetStockAccount(request.ExchangeType), reply = new Reply<EntrustResponse>(), Api = this };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362203, EntrustKey = (no, exchange) => FormatMessage(no, request.ExchangeType), PackerHandler = call.PackEtfRedeem, UnPackerHandler = call.UnpackEntrustNo, ExceptionHandler = call.HandleError }.CallAsync(requestId, null);
		}
		public int QueryEntrustAsync(EntrustQryRequest request, int requestId)
		{
			// EntrustKey here is the method group FormatMessage, so both the number and the
			// exchange come from whoever invokes the key, not from the request.
			var call = new EntrustQueryCall { request = request, Api = this };
			return new UfxFunction(this.SysNodeId) { FunctionNo = 362800, EntrustKey = FormatMessage, PackerHandler = call.PackEntrustQuery }.CallAsync(requestId, null);
		}
		public EntrustReturn OnEntrustReturn(byte[] data)
		{
			// The raw bytes go to DebugHelper before any decoding, so even an empty packet is
			// passed there.
			DebugHelper.SendT2Return(data, 360003);
			EntrustReturn result = null;
			// The unpacker is borrowed from UcfContext.T2 and handed back by ReleaseT2UnPacker
			// below, on both the empty and the filled path.
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
			// An empty packet yields null, so callers must check the result.
			if (!t2UnPacker.IsEmpty)
			{
				// Field names come from FieldNameTable by number; most reads pass a fallback
				// value, while FundAccount, StockCode, EntrustPrice and EntrustStatus use the
				// unpacker's own, and EntrustReference has trailing spaces trimmed.
				result = new EntrustReturn
				{
					InitDate = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(1356), 0),
					BatchNo = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(982), 0),
					BranchNo = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(1690), 0),
					FundAccount = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1032)),
					ReportTime = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(1280), 0),
					ExchangeType = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1002), ""),
					StockCode = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1712)),
					StockName = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1736), ""),
					StockType = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1760), FieldNameTable.FieldNames.GetName(1784)),
					EntrustBS = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(394), '0'),
					EntrustAmount = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(456), 0),
					EntrustPrice = t2UnPacker.GetDouble(FieldNameTable.FieldNames.GetName(488)),
					EntrustType = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(1176), '0'),
					EntrustProp = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1328), ""),
					EntrustStatus = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(518)),
					BusinessAmount = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(550), 0),
					EntrustTime = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(584), 0),
					ReportNo = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(1426), 0),
					OrderId = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1790), ""),
					OrigOrderId = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1810), ""),
					AccountCode = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(612), ""),
					CombiNo = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(2712), ""),
					BusinessBalance = t2UnPacker.GetDouble(FieldNameTable.FieldNames.GetName(1204), 0.0),
					BusinessPrice = t2UnPacker.GetDouble(FieldNameTable.FieldNames.GetName(1516), 0.0),
					CancelInfo = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1466), ""),
					AssetProp = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(2732), '0'),
					WithdrawAmount = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(2756), 0),
					EntrustReference = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(2790), "").TrimEnd(),
					HashValue = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1492), "")
				};
				// The number is first extracted, then rewritten by FormatMessage with the row's
				// own exchange type, the same step the EntrustKey delegates apply.
				result.EntrustNo = this.ExtractEntrustNo(t2UnPacker);
				result.EntrustNo = this.FormatMessage(result.EntrustNo, result.ExchangeType);
				// A blank status becomes '0'; unlike OnDealReturn, a '\0' status is left as read.
				if (result.EntrustStatus == ' ')
				{
					result.EntrustStatus = '0';
				}
				// EntrustTime falls back to ReportTime and, when that is also 0, to the local
				// clock formatted with a pattern from FieldNameTable and parsed as int, which
				// throws if the text is not numeric; for example entrust time 0 and report time
				// 93015 give 93015.
				if (result.EntrustTime == 0)
				{
					if (result.ReportTime == 0)
					{
						result.EntrustTime = int.Parse(DateTime.Now.ToString(FieldNameTable.FieldNames.GetName(1306)));
					}
					else
					{
						result.EntrustTime = result.ReportTime;
					}
				}
			}
			// Runs whether or not the packet was empty; result holds only values read out before
			// this point.
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			return result;
		}
		public DealReturn OnDealReturn(byte[] data)
		{
			// As in OnEntrustReturn, the raw bytes are logged with their own code before decoding.
			DebugHelper.SendT2Return(data, 360004);
			DealReturn result = null;
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
			if (!t2UnPacker.IsEmpty)
			{
				// Unlike OnEntrustReturn, EntrustProp falls back to the same name-table entry as
				// StockType, EntrustStatus reads with an explicit '0' fallback, and no report or
				// entrust time is read.
				result = new DealReturn
				{
					InitDate = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(1356), 0),
					BatchNo = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(982), 0),
					BranchNo = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(1690), 0),
					FundAccount = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1032), ""),
					ExchangeType = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1002), ""),
					StockCode = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1712), ""),
					StockName = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1736), ""),
					StockType = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1760), FieldNameTable.FieldNames.GetName(1784)),
					EntrustBS = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(394), '0'),
					EntrustAmount = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(456), 0),
					EntrustPrice = t2UnPacker.GetDouble(FieldNameTable.FieldNames.GetName(488), 0.0),
					EntrustType = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(1176), '0'),
					EntrustProp = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1328), FieldNameTable.FieldNames.GetName(1784)),
					EntrustStatus = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(518), '0'),
					BusinessAmount = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(550), 0),
					BusinessPrice = t2UnPacker.GetDouble(FieldNameTable.FieldNames.GetName(1516), 0.0),
					BusinessBalance = t2UnPacker.GetDouble(FieldNameTable.FieldNames.GetName(1204), 0.0),
					BusinessId = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(740), ""),
					BusinessTime = t2UnPacker.GetInt(FieldNameTable.FieldNames.GetName(808), 0),
					RealType = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(1378), '0'),
					RealStatus = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(1400), '0'),
					OrderId = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1790), ""),
					OrigOrderId = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1810), ""),
					CancelInfo = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1466), ""),
					AccountCode = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(612), ""),
					CombiNo = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(2712), ""),
					AssetProp = t2UnPacker.GetChar(FieldNameTable.FieldNames.GetName(2732), '0'),
					EntrustReference = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(2790), "").TrimEnd(),
					HashValue = t2UnPacker.GetStr(FieldNameTable.FieldNames.GetName(1492), "")
				};
				// Both the entrust number and the withdraw number are rewritten by FormatMessage
				// with the row's exchange type, so each is in the same keyed form.
				result.EntrustNo = this.ExtractEntrustNo(t2UnPacker);
				result.EntrustNo = this.FormatMessage(result.EntrustNo, result.ExchangeType);
				result.WithdrawNo = this.ExtractWithdrawNo(t2UnPacker);
				result.WithdrawNo = this.FormatMessage(result.WithdrawNo, result.ExchangeType);
				// Here both '\0' and a space become '0'.
				if (result.EntrustStatus == '\0' || result.EntrustStatus == ' ')
				{
					result.EntrustStatus = '0';
				}
				// A balance of exactly 0.0 is derived: for the stock type named by GetName(2828)
				// it is amount times 100, computed in int before widening, else amount times
				// price; for example 300 at 10.5 gives 3150.0, and 300 of that special type gives
				// 30000.
				if (result.BusinessBalance == 0.0)
				{
					if (result.StockType == FieldNameTable.FieldNames.GetName(2828))
					{
						result.BusinessBalance = result.BusinessAmount * 100;
					}
					else
					{
						result.BusinessBalance = result.BusinessAmount * result.BusinessPrice;
					}
				}
			}
			// Released on both paths; the returned object holds only values already copied out.
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			return result;
		}
		/// <summary>
		/// The deals of ETF components; the T2 form of it is QueryDeal.
		/// </summary>
		public Task<Reply<DealQryResponse>> QueryETFComponentCodeDeal(DealQryRequest request)
		{
			// The request is forwarded unchanged and the task returned is QueryDeal's own, so
			// nothing here limits the rows to ETF components.
			return this.QueryDeal(request);
		}
		/// <summary>
		/// The T2 form of it is PreSecuPrtfEntrustQry.
		/// </summary>
		public Task<Reply<PreSecuprtEntrustQryResponse>> QueryPreSecuprtEntrust(PreSecuprtEntrustQryRequest request)
		{
			// Forwards the request unchanged and returns the task of PreSecuPrtfEntrustQry.
			return this.PreSecuPrtfEntrustQry(request);
		}
		/// <summary>
		/// The T2 form of it is QueryAssetInfoAsync.
		/// </summary>
		public Task<Reply<AmAssetQryResponse>> QueryAmAsset(AmAssetQryRequest request)
		{
			// Forwards the request unchanged and returns the task of QueryAssetInfoAsync.
			return this.QueryAssetInfoAsync(request);
		}
	}
}
