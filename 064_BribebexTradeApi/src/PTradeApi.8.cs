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
		/// Signs an account agreement and awaits the answer. The return code comes from result
		/// column 0 through int.Parse, so a non-numeric value throws inside the result delegate.
		/// </summary>
		public async Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest request)
		{
			return (await new PSyncCaller<ExtAssetAgreementSignResponse>(this.SysNodeId, 361207, delegate(IT2Packer p)
			{
				p.AddStr(request.MoneyAccount);
				p.AddChar(request.BankId);
				p.AddStr(request.BankAccount);
				p.AddChar(request.Flag);
			}, delegate(IT2ResultSet r)
			{
				ExtAssetAgreementSignResponse extAssetAgreementSignResponse = new ExtAssetAgreementSignResponse();
				extAssetAgreementSignResponse.Reserve = r.GetStr("reserved", "");
				extAssetAgreementSignResponse.BankId = r.GetChar("bank_id", '0');
				extAssetAgreementSignResponse.BankAccount = r.GetStr("bank_account", "");
				extAssetAgreementSignResponse.BankName = r.GetStr("bank_name", "");
				extAssetAgreementSignResponse.ReturnCode = int.Parse(r.Result(0, ""));
				extAssetAgreementSignResponse.ErrorInfo = r.Result(1, "");
				return extAssetAgreementSignResponse;
			}).Async().ConfigureAwait(false)).UfxReply<ExtAssetAgreementSignResponse>();
		}
		/// <summary>
		/// Sends an order without waiting for the answer and returns the request id from CallAsync.
		/// An explicit stock account in the request wins; only a null or empty one is looked up by
		/// exchange type.
		/// </summary>
		public int EntrustAsync(EntrustRequest request, int requestId)
		{
			string text;
			if (string.IsNullOrEmpty(request.StockAccount))
			{
				text = this.GetStockAccount(request.ExchangeType);
			}
			else
			{
				text = request.StockAccount;
			}
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362200,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(text);
					p.AddChar(request.AssetProp);
					p.AddChar(request.AlgothrimKind);
				},
			}.CallAsync(requestId, null);
		}
		/// <summary>
		/// Sends with an account always looked up by exchange type; the request carries no account
		/// of its own here.
		/// </summary>
		public int SecuprtEntrustAsync(SecuprtEntrustRequest request, int requestId)
		{
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			requestId = new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362209,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(stockAccount);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddChar(request.AssetProp);
				},
			}.CallAsync(requestId, null);
			return requestId;
		}
		/// <summary>
		/// Cancels an order. EntrustNo on the caller's request object is rewritten in place by
		/// GetFirstSegment before packing, so the caller sees the changed value afterwards and a
		/// second call runs it through again.
		/// </summary>
		public int WithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362201,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
				},
			}.CallAsync(requestId, null);
		}
		public int MarginEntrustAsync(MarginEntrustRequest request, int requestId)
		{
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362300,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.PositionStr);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.AssetProp);
				},
			}.CallAsync(requestId, null);
		}
		/// <summary>
		/// Margin cancel; mutates request.EntrustNo in place as WithdrawAsync does. The field order
		/// differs from the plain cancel, and the server reads fields by position, so the Add calls
		/// must keep this order.
		/// </summary>
		public int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362301,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
					p.AddChar(request.EntrustBS);
				},
			}.CallAsync(requestId, null);
		}
		public int MarginAssureCommitAsync(MarginAssureCommitRequest request, int requestId)
		{
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362302,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.EntrustNo);
				},
			}.CallAsync(requestId, null);
		}
		public int HKEntrustAsync(EntrustRequest request, int requestId)
		{
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362211,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.AssetProp);
					p.AddChar(request.AlgothrimKind);
				},
			}.CallAsync(requestId, null);
		}
		/// <summary>
		/// Hong Kong cancel; same in-place change of EntrustNo as the other cancels.
		/// </summary>
		public int HKWithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362212,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
				},
			}.CallAsync(requestId, null);
		}
		/// <summary>
		/// Third-board cancel; same in-place change of EntrustNo.
		/// </summary>
		public int ThirdBoardWithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362214,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
				},
			}.CallAsync(requestId, null);
		}
		/// <summary>
		/// The request's stock account is used when set; otherwise the account is looked up by
		/// exchange type.
		/// </summary>
		public int ThirdBoardEntrustAsync(EntrustRequest request, int requestId)
		{
			string stockAccount = request.StockAccount;
			if (string.IsNullOrEmpty(request.StockAccount))
			{
				stockAccount = this.GetStockAccount(request.ExchangeType);
			}
			requestId = new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362213,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.AssetProp);
					p.AddChar(request.AlgothrimKind);
				},
			}.CallAsync(requestId, null);
			return requestId;
		}
		public int QueryCapitalAsync(CapitalQryRequest request, int requestId)
		{
			requestId = new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362803,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.ReqNum);
					p.AddInt(request.PositionStr);
					p.AddStr(request.MoneyType);
					p.AddStr(request.SubSystemNo);
					p.AddChar(request.OrgaFlag);
				},
			}.CallAsync(requestId, null);
			return requestId;
		}
		/// <summary>
		/// Fire-and-forget ETF creation. The reply built in the handlers is local and never
		/// returned, so callers only get the request id.
		/// </summary>
		public int ETFApplyAsync(ETFApplyRequest request, int requestId)
		{
			Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362202,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					// The amount is packed as a char, unlike the int used by the order calls.
					p.AddChar(request.EntrustAmount);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
				},
				UnPackerHandler = delegate(IT2UnPacker p)
				{
					if (!p.IsEmpty)
					{
						// The system node is read from column 0 of the first row before the named
						// fields.
						reply.SystemNode = (int)p.GetShort(0);
						reply.RequestId = requestId;
						reply.Function = 362202;
						EntrustResponse value = new EntrustResponse
						{
							EntrustDate = p.GetInt(EncStrings.FromLabel("LzRrIShc"), 0),
							EntrustTime = p.GetInt(EncStrings.FromLabel("LzRrITLQ"), 0),
							BatchNo = p.GetInt(EncStrings.FromLabel("LzRqzy3R"), 0),
							BranchNo = p.GetInt(EncStrings.FromLabel("LzRqiSD8"), 0),
							FundAccount = p.GetStr(EncStrings.FromLabel("LzRqzzHx")),
							EntrustStatus = p.GetChar(EncStrings.FromLabel("LzRrIxyI"), '0'),
							ExchangeType = p.GetStr(EncStrings.FromLabel("LzRrfZbc")),
							StockCode = p.GetStr(EncStrings.FromLabel("LzRVslBB")),
							StockName = p.GetStr(EncStrings.FromLabel("LzVErClM"), ""),
							EntrustNo = p.GetInt(EncStrings.FromLabel("LzRqb8jQ"), 0),
							HashValue = p.GetStr(EncStrings.FromLabel("LzRyqH5d"))
						};
						reply.Response = value;
					}
				},
				ExceptionHandler = delegate(Exception ex)
				{
					ATrace.Error(ex.ToString(), Array.Empty<object>());
					reply.Exception = ex;
					reply.Result = false;
				}
			}.CallAsync(requestId, null);
		}
		/// <summary>
		/// Fire-and-forget ETF redemption. It shares the unpack layout of ETFApplyAsync but adds
		/// OverType at the end of the packet.
		/// </summary>
		public int ETFRedeemAsync(ETFRedeemRequest request, int requestId)
		{
			Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362203,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddChar(request.EntrustAmount);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.OverType);
				},
				UnPackerHandler = delegate(IT2UnPacker p)
				{
					if (!p.IsEmpty)
					{
						reply.SystemNode = (int)p.GetShort(0);
						reply.RequestId = requestId;
						reply.Function = 362203;
						EntrustResponse value = new EntrustResponse
						{
							EntrustDate = p.GetInt(EncStrings.FromLabel("LzRrIShc"), 0),
							EntrustTime = p.GetInt(EncStrings.FromLabel("LzRrITLQ"), 0),
							BatchNo = p.GetInt(EncStrings.FromLabel("LzRqzy3R"), 0),
							BranchNo = p.GetInt(EncStrings.FromLabel("LzRqiSD8"), 0),
							FundAccount = p.GetStr(EncStrings.FromLabel("LzRqzzHx")),
							EntrustStatus = p.GetChar(EncStrings.FromLabel("LzRrIxyI"), '0'),
							ExchangeType = p.GetStr(EncStrings.FromLabel("LzRrfZbc")),
							StockCode = p.GetStr(EncStrings.FromLabel("LzRVslBB")),
							StockName = p.GetStr(EncStrings.FromLabel("LzVErClM"), ""),
							EntrustNo = p.GetInt(EncStrings.FromLabel("LzRqb8jQ"), 0),
							HashValue = p.GetStr(EncStrings.FromLabel("LzRyqH5d"))
						};
						reply.Response = value;
					}
				},
				ExceptionHandler = delegate(Exception ex)
				{
					ATrace.Error(ex.ToString(), Array.Empty<object>());
					reply.Exception = ex;
					reply.Result = false;
				}
			}.CallAsync(requestId, null);
		}
		public int QueryEntrustAsync(EntrustQryRequest request, int requestId)
		{
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362800,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddInt(request.EntrustNo);
					p.AddChar(request.EntrustProp);
					p.AddStr(request.ExchangeType);
					p.AddInt(request.ReqNum);
					p.AddInt(request.PositionStr);
					p.AddInt(request.FundAccount);
					p.AddStr(request.StockCode);
					p.AddChar(request.EntrustBS);
					p.AddChar(request.Flag);
				},
			}.CallAsync(requestId, null);
		}
		/// <summary>
		/// Parses a pushed order notice. Returns null when the packet holds no rows; the unpacker
		/// is released on both paths, so an early return added before the release would leak it.
		/// </summary>
		public EntrustReturn OnEntrustReturn(byte[] data)
		{
			DebugHelper.SendT2Return(data, 360003);
			EntrustReturn result = null;
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
			if (!t2UnPacker.IsEmpty)
			{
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
				// The order number is taken through ExtractEntrustNo rather than read like the
				// other fields, then passed through FormatMessage with the exchange type, so its
				// final form depends on the exchange.
				result.EntrustNo = this.ExtractEntrustNo(t2UnPacker);
				result.EntrustNo = this.FormatMessage(result.EntrustNo, result.ExchangeType);
				// A blank status is normalised to '0' so callers compare against one value for "no
				// status yet"; unlike OnDealReturn, a '\0' status is left as it is here.
				if (result.EntrustStatus == ' ')
				{
					result.EntrustStatus = '0';
				}
				// The entrust time falls back first to the report time and only then to the local
				// clock, so a zero never reaches callers; the clock value is parsed with int.Parse
				// and throws if the format from the name table yields non-digits.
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
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			return result;
		}
		/// <summary>
		/// Parses a pushed deal notice. Returns null on an empty packet, and the unpacker is
		/// released whether or not a row was read.
		/// </summary>
		public DealReturn OnDealReturn(byte[] data)
		{
			DebugHelper.SendT2Return(data, 360004);
			DealReturn result = null;
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
			if (!t2UnPacker.IsEmpty)
			{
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
				result.EntrustNo = this.ExtractEntrustNo(t2UnPacker);
				result.EntrustNo = this.FormatMessage(result.EntrustNo, result.ExchangeType);
				// The cancel number goes through the same extract-then-format steps as the order
				// number, keyed on the same exchange type.
				result.WithdrawNo = this.ExtractWithdrawNo(t2UnPacker);
				result.WithdrawNo = this.FormatMessage(result.WithdrawNo, result.ExchangeType);
				// Both '\0' and a blank are folded to '0' here, a wider check than the one in
				// OnEntrustReturn.
				if (result.EntrustStatus == '\0' || result.EntrustStatus == ' ')
				{
					result.EntrustStatus = '0';
				}
				// A zero deal balance is rebuilt from the amount. For the stock type matched
				// below, each unit counts as 100, so 30 units give 3000; otherwise amount times
				// price, so 200 at 12.5 gives 2500.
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
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			return result;
		}
		/// <summary>
		/// Only the locate number, query flag and position are read back; position_str lets the
		/// next call resume paging.
		/// </summary>
		public async Task<Reply<DealQryResponse>> QueryETFComponentCodeDeal(DealQryRequest request)
		{
			return (await new PSyncCaller<DealQryResponse>(this.SysNodeId, 362802, delegate(IT2Packer p)
			{
				p.AddInt(request.StartDate);
				p.AddInt(request.EndDate);
				p.AddStr(request.ExchangeType);
				p.AddStr(request.AccountCode);
				p.AddStr(request.WithdrawCode);
				p.AddRaw(request.ScdpData);
				p.AddChar(request.QueryMode);
				p.AddInt(request.LocateEntrustNo);
				p.AddInt(request.RequestNum);
				p.AddInt(request.PositionStr);
				p.AddStr(request.BranchNo);
				p.AddInt(request.FundAccount);
				p.AddStr(request.StockCode);
				p.AddChar(request.AssetProp);
			}, delegate(IT2ResultSet r)
			{
				int @int = r.GetInt("action_in", 0);
				char @char = r.GetChar("query_flag", '0');
				int int2 = r.GetInt("position_str", 0);
				DealQryResponse dealQryResponse = new DealQryResponse();
				dealQryResponse.LocateEntrustNo = @int;
				dealQryResponse.QueryFlag = @char;
				dealQryResponse.PositionStr = int2;
				return dealQryResponse;
			}).Async().ConfigureAwait(false)).UfxReply<DealQryResponse>();
		}
		/// <summary>
		/// Rows with a null Response are skipped, so an empty result yields an empty list rather
		/// than null. Check runs on the reply after it is built.
		/// </summary>
		public async Task<Reply<PreSecuprtEntrustQryResponse>> QueryPreSecuprtEntrust(PreSecuprtEntrustQryRequest request)
		{
			return ((await new PSyncCaller<PreSecuprtEntrustQryResponse>(this.SysNodeId, 362600, delegate(IT2Packer p)
			{
				p.AddInt(request.LocateEntrustNo);
				p.AddInt(request.RequestNum);
				p.AddInt(request.PositionStr);
				p.AddStr(request.BranchNo);
				p.AddInt(request.FundAccount);
				p.AddStr(request.ExchangeType);
				p.AddStr(request.StockCode);
				p.AddChar(request.AssetProp);
			}, delegate(IT2ResultSet r)
			{
				PreSecuprtEntrustQryResponse preSecuprtEntrustQryResponse = new PreSecuprtEntrustQryResponse();
				foreach (Reply<PreSecuprtEntrust> current in r.Reply<PreSecuprtEntrust>())
				{
					if (current.Response != null)
					{
						preSecuprtEntrustQryResponse.Append(current.Response);
					}
				}
				return preSecuprtEntrustQryResponse;
			}).Async().ConfigureAwait(false)).UfxReply<PreSecuprtEntrustQryResponse>()).Check<PreSecuprtEntrustQryResponse>();
		}
		/// <summary>
		/// The returned position is copied into Position so the caller can ask for the next page;
		/// rows with a null Response are dropped.
		/// </summary>
		public async Task<Reply<AmAssetQryResponse>> QueryAmAsset(AmAssetQryRequest request)
		{
			return (await new PSyncCaller<AmAssetQryResponse>(this.SysNodeId, 362807, delegate(IT2Packer p)
			{
				p.AddInt(request.ReqNum);
				p.AddInt(request.PositionStr);
				p.AddInt(0);
				p.AddChar(request.QueryMode);
			}, delegate(IT2ResultSet r)
			{
				int @int = r.GetInt("position_str", 0);
				AmAssetQryResponse amAssetQryResponse = new AmAssetQryResponse();
				foreach (Reply<AmAsset> current in r.Reply<AmAsset>())
				{
					if (current.Response != null)
					{
						amAssetQryResponse.Append(current.Response);
					}
				}
				amAssetQryResponse.Position = @int;
				return amAssetQryResponse;
			}).Async().ConfigureAwait(false)).UfxReply<AmAssetQryResponse>();
		}
	}
}
