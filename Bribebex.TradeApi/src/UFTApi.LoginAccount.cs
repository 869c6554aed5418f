/*
 * Implements login, password change, stock-account query and fund-account query on UFTApi by
 * handing each request to a UfxFunction call. Each public method creates a private closure that
 * holds the request and a fresh Reply. It then passes the closure's bound methods to UfxFunction
 * as packer, unpacker and exception handlers, together with a function number, awaits Call, and
 * returns the reply those handlers filled in. The builders declare columns by name-table id and
 * then add values in the same order, and the readers copy result-set fields back into the reply.
 * An exception handed to a handler is kept only as a message on the reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 恒生UFX交易接口
	/// </summary>
	public partial class UFTApi : ISecuApi, ITradeApi
	{
		#region ISecuApi 实现

		/// <summary>
		/// The caller gets the same Reply the closure held. After Call completes, its Response
		/// holds what ReadLoginResponse copied, or it carries the message HandleLoginError set.
		/// </summary>
		public async Task<Reply<LoginResponse>> Login(LoginRequest request)
		{
			// A new closure per call gives every call its own request and reply, so concurrent
			// calls on one UFTApi do not share state through these objects.
			LoginClosure closure = new LoginClosure();
			closure.request = request;
			closure.reply = new Reply<LoginResponse>();
			await new UfxFunction
			{
				FunctionNo = UFTFunctionKey.FUNC_CLIENT_LOGIN,
				PackerHandler = closure.BuildLoginPacket,
				UnPackerHandler = closure.ReadLoginResponse,
				ExceptionHandler = closure.HandleLoginError
			}.Call();
			return closure.reply;
		}

		/// <summary>
		/// No UnPackerHandler is given, so nothing is read back from the answer. The returned reply
		/// only changes if HandleModifyPwdError runs.
		/// </summary>
		public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
		{
			ModifyPwdClosure closure = new ModifyPwdClosure();
			closure.request = request;
			closure.reply = new Reply<ModifyPwdResponse>();
			await new UfxFunction
			{
				FunctionNo = UFTFunctionKey.FUNC_CLIENT_PWD_MOD,
				PackerHandler = closure.BuildModifyPwdPacket,
				ExceptionHandler = closure.HandleModifyPwdError
			}.Call();
			return closure.reply;
		}

		/// <summary>
		/// Items are only appended to reply.Result, so a query that returns no rows leaves Result
		/// with nothing added.
		/// </summary>
		public async Task<Reply<StockAccountQryResponse>> StockAccountQry(StockAccountQryRequest request)
		{
			StockAccountQryClosure closure = new StockAccountQryClosure();
			closure.request = request;
			closure.reply = new Reply<StockAccountQryResponse>();
			await new UfxFunction
			{
				FunctionNo = UFTFunctionKey.FUNC_CLIENT_STKACCT_QRY,
				PackerHandler = closure.BuildStockAccountQryPacket,
				UnPackerHandler = closure.ReadStockAccountQryResponse,
				ExceptionHandler = closure.HandleStockAccountQryError
			}.Call();
			return closure.reply;
		}

		/// <summary>
		/// The function number used here is FUNC_OFSTOCKHOLDER_QRY. The reply gets one
		/// FundAccountQryResponse per returned row.
		/// </summary>
		public async Task<Reply<FundAccountQryResponse>> FundAccountQry(FundAccountQryRequest request)
		{
			FundAccountQryClosure closure = new FundAccountQryClosure();
			closure.request = request;
			closure.reply = new Reply<FundAccountQryResponse>();
			await new UfxFunction
			{
				FunctionNo = UFTFunctionKey.FUNC_OFSTOCKHOLDER_QRY,
				PackerHandler = closure.BuildFundAccountQryPacket,
				UnPackerHandler = closure.ReadFundAccountQryResponse,
				ExceptionHandler = closure.HandleFundAccountQryError
			}.Call();
			return closure.reply;
		}

		#endregion

		/// <summary>
		/// Per-call state for Login. The builder and ReadLoginResponse read request, and the reader
		/// or the error handler writes to reply. Both fields must be set before Call runs the bound
		/// methods.
		/// </summary>
		private sealed class LoginClosure
		{
			public LoginRequest request;
			public Reply<LoginResponse> reply;

			internal void BuildLoginPacket(IT2Packer packer)
			{
				// Eight columns are declared and eight values follow in the same order, so a
				// column added or moved here needs its value at the matching position below. Every
				// column passes the same two trailing arguments.
				packer.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(8010), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(8068), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(8098), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(8132), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(2732), T2PackerFieldType.String, 16000000, 4);
				packer.AddValue(request.OpEntrustWay);
				packer.AddValue(request.OpStation);
				// These two values, like the table entry below, come from the name table, not the
				// request, so every login sends the same entries for these fields regardless of
				// the caller.
				packer.AddValue(FieldNameTable.FieldNames.GetName(8196));
				packer.AddValue(FieldNameTable.FieldNames.GetName(3990));
				packer.AddValue(request.FundAccount);
				packer.AddValue(request.Password);
				// The table entry, then the asset kind the login asks for (as FutuUFTApi's login sends it).
				packer.AddValue(FieldNameTable.FieldNames.GetName(1784));
				packer.AddValue(request.AssetProp);
			}

			internal void ReadLoginResponse(IT2UnPacker unpacker)
			{
				// There is no loop over rows. Only the row the result set is positioned on is
				// read, and its values are written into the Response object the reply already
				// holds rather than into a new one.
				IT2ResultSet resultSet = (IT2ResultSet)unpacker;
				LoginResponse response = reply.Response;
				response.BranchNo = resultSet.GetInt(FieldNameTable.FieldNames.GetName(1690));
				response.InitDate = resultSet.GetInt(FieldNameTable.FieldNames.GetName(1356));
				response.ClientId = resultSet.GetStr(FieldNameTable.FieldNames.GetName(3628));
				response.ClientName = resultSet.GetStr(FieldNameTable.FieldNames.GetName(3732));
				response.FundAccount = resultSet.GetStr(FieldNameTable.FieldNames.GetName(1032));
				response.UserToken = resultSet.GetStr(FieldNameTable.FieldNames.GetName(142));
				response.AssetProp = resultSet.GetChar(FieldNameTable.FieldNames.GetName(2732));
				// OpStation is not taken from the result set; it is copied from the request, so
				// the response echoes whatever station the caller sent.
				response.OpStation = request.OpStation;
			}

			/// <summary>
			/// Only the exception message is kept; the exception type and stack trace are dropped.
			/// </summary>
			internal void HandleLoginError(Exception ex)
			{
				reply.SetError(ex.Message);
			}
		}

		private sealed class ModifyPwdClosure
		{
			public ModifyPwdRequest request;
			public Reply<ModifyPwdResponse> reply;

			internal void BuildModifyPwdPacket(IT2Packer packer)
			{
				// Nine columns, then nine values in the same order. Unlike the login builder,
				// every value comes from the request, including BranchNo, ClientId and UserToken,
				// which LoginResponse also carries.
				packer.AddField(FieldNameTable.FieldNames.GetName(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.String, 16000000, 4);
				// The password-type column is declared Char, while most columns in this packet are
				// String.
				packer.AddField(FieldNameTable.FieldNames.GetName(8010), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(8040), T2PackerFieldType.String, 16000000, 4);
				// BranchNo goes first here because the Int branch column is declared first; in the
				// query builders it is third.
				packer.AddValue(request.BranchNo);
				packer.AddValue(request.OpEntrustWay);
				packer.AddValue(request.OpStation);
				packer.AddValue(request.ClientId);
				packer.AddValue(request.FundAccount);
				packer.AddValue(request.Password);
				packer.AddValue(request.PasswordType);
				packer.AddValue(request.UserToken);
				packer.AddValue(request.NewPassword);
			}

			internal void HandleModifyPwdError(Exception ex)
			{
				reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Per-call state for StockAccountQry. The reader appends to reply.Result and the error
		/// handler sets its message.
		/// </summary>
		private sealed class StockAccountQryClosure
		{
			public StockAccountQryRequest request;
			public Reply<StockAccountQryResponse> reply;

			internal void BuildStockAccountQryPacket(IT2Packer packer)
			{
				// Eight columns, then eight values in matching order. The last column, id 1002,
				// carries the requested ExchangeType, and the reader takes each row's ExchangeType
				// from the same id.
				packer.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1002), T2PackerFieldType.String, 16000000, 4);
				packer.AddValue(request.OpEntrustWay);
				packer.AddValue(request.OpStation);
				packer.AddValue(request.BranchNo);
				packer.AddValue(request.ClientId);
				packer.AddValue(request.FundAccount);
				packer.AddValue(request.Password);
				packer.AddValue(request.UserToken);
				packer.AddValue(request.ExchangeType);
			}

			internal void ReadStockAccountQryResponse(IT2UnPacker unpacker)
			{
				IT2ResultSet resultSet = (IT2ResultSet)unpacker;
				// Walks every row until IsEOF and creates one item per row. Next must run on each
				// pass or the loop never ends.
				while (!resultSet.IsEOF)
				{
					StockAccountQryResponse item = new StockAccountQryResponse();
					item.ExchangeType = resultSet.GetStr(FieldNameTable.FieldNames.GetName(1002));
					item.StockAccount = resultSet.GetStr(FieldNameTable.FieldNames.GetName(4210));
					reply.Result.Add(item);
					resultSet.Next();
				}
			}

			internal void HandleStockAccountQryError(Exception ex)
			{
				reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Per-call state for FundAccountQry, following the same request and reply pattern as the
		/// other closures.
		/// </summary>
		private sealed class FundAccountQryClosure
		{
			public FundAccountQryRequest request;
			public Reply<FundAccountQryResponse> reply;

			internal void BuildFundAccountQryPacket(IT2Packer packer)
			{
				// Eight columns, then eight values in matching order, with PositionStr and
				// RequestNum sent last.
				packer.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(3536), T2PackerFieldType.String, 16000000, 4);
				// RequestNum is declared Int, like the branch number; the remaining columns in
				// this packet are Char or String.
				packer.AddField(FieldNameTable.FieldNames.GetName(6116), T2PackerFieldType.Int, 16000000, 4);
				packer.AddValue(request.OpEntrustWay);
				packer.AddValue(request.OpStation);
				packer.AddValue(request.BranchNo);
				packer.AddValue(request.ClientId);
				packer.AddValue(request.FundAccount);
				packer.AddValue(request.Password);
				packer.AddValue(request.PositionStr);
				packer.AddValue(request.RequestNum);
			}

			internal void ReadFundAccountQryResponse(IT2UnPacker unpacker)
			{
				IT2ResultSet resultSet = (IT2ResultSet)unpacker;
				// The list is fetched once before the loop, and each row's item is appended to it
				// in result-set order.
				List<FundAccountQryResponse> result = reply.Result;
				while (!resultSet.IsEOF)
				{
					FundAccountQryResponse item = new FundAccountQryResponse();
					item.Account = resultSet.GetStr(FieldNameTable.FieldNames.GetName(1032));
					item.FundCompanyCode = resultSet.GetStr(FieldNameTable.FieldNames.GetName(14398));
					item.HolderName = resultSet.GetStr(FieldNameTable.FieldNames.GetName(24434));
					item.StockAccount = resultSet.GetStr(FieldNameTable.FieldNames.GetName(4210));
					item.CompanyName = resultSet.GetStr(FieldNameTable.FieldNames.GetName(21816));
					// Each row's PositionStr is read from id 3536, the same column the request
					// uses to send PositionStr.
					item.PositionStr = resultSet.GetStr(FieldNameTable.FieldNames.GetName(3536));
					result.Add(item);
					resultSet.Next();
				}
			}

			/// <summary>
			/// As in the other closures, only ex.Message reaches the reply.
			/// </summary>
			internal void HandleFundAccountQryError(Exception ex)
			{
				reply.SetError(ex.Message);
			}
		}

		private sealed partial class InputConfirmClosure
		{
			public InputConfirmRequest request;
			public Reply<InputConfirmResponse> reply;

			/// <summary>
			/// Ten columns, then ten values in matching order. After the same credential columns
			/// the queries send, the last three carry EntrustProp, ExchangeType and StockCode.
			/// </summary>
			internal void BuildInputConfirmPacket(IT2Packer packer)
			{
				packer.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1328), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1002), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.GetName(1712), T2PackerFieldType.String, 16000000, 4);
				packer.AddValue(request.OpEntrustWay);
				packer.AddValue(request.OpStation);
				packer.AddValue(request.BranchNo);
				packer.AddValue(request.ClientId);
				packer.AddValue(request.FundAccount);
				packer.AddValue(request.Password);
				packer.AddValue(request.UserToken);
				packer.AddValue(request.EntrustProp);
				packer.AddValue(request.ExchangeType);
				packer.AddValue(request.StockCode);
			}
		}
	}
}
