/*
 * Wraps four OTC operator-management business functions (query, add, modify and delete) as async
 * methods on OTCApi. Each method creates a Reply and builds a UfxFunction bound to this.SysNodeId.
 * The UfxFunction gets a function number, a packer callback that declares the request columns and
 * then fills them, an unpacker callback that reads the response into the reply, and an exception
 * handler. After the awaited Call completes, the method returns that same reply, which holds
 * either data or the error message that the exception handler stored. All four requests begin with
 * the same thirteen fields; add, modify and delete then append their own operator fields.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
	public partial class OTCApi
	{
		/// <summary>
		/// 业务:操作员查询(362624)
		/// </summary>
		/// <param name="request">请求参数:OTCOperatorQryRequest</param>
		/// <returns>返回响应结果:OTCOperatorQryResponse</returns>
		public async Task<Reply<OTCOperatorQryResponse>> OperatorQryAsync(OTCOperatorQryRequest request)
		{
			// The reply is created before the call so that the unpacker and exception lambdas can
			// capture it and write into it; the caller receives this same instance.
			Reply<OTCOperatorQryResponse> reply = new Reply<OTCOperatorQryResponse>();

			// The object initializer sets the function number and all three callbacks before Call
			// runs, so Call sees every handler already in place.
			await new UfxFunction(this.SysNodeId)
			{
				FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_QRY,
				PackerHandler = (packer) =>
				{
					// Columns are declared first, each with a name, a wire type and the same two
					// numeric arguments; the AddValue calls below fill them by position.
					packer.AddField("gw_opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
					packer.AddField("gw_op_station", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.INTEGER, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_guid", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_info", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_ip", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_mac", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);

					// Values must follow exactly the declared column order: OpEntrustWay fills
					// gw_opentrustway, BranchNo (third) fills the INTEGER branch_no, and so on.
					// Adding or moving a column without moving its value shifts every later value
					// into the wrong column.
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
				},
				UnPackerHandler = (unpacker) =>
				{
					// Rows are appended to reply.Result, which is treated as a list. If the
					// unpacker is already at EOF, nothing is added.
					var list = reply.Result;
					while (!unpacker.IsEOF)
					{
						// Each row is mapped by column name, so the order of the response columns
						// does not matter. Operator kind and status are read as single characters.
						var obj = new OTCOperatorQryResponse
						{ 
							OperatorNo = unpacker.GetStr("operator_no"), 
							OperatorName = unpacker.GetStr("operator_name"), 
							OperatorKind = unpacker.GetChar("operator_kind"), 
							OperStatus = unpacker.GetChar("oper_status"), 
						};
						list.Add(obj);
						// Next advances to the following row. Without it, IsEOF never becomes true
						// and the loop would repeat the same row forever.
						unpacker.Next();
					}
				},
				ExceptionHandler = (ex) =>
				{
					// A failure is recorded on the reply instead of being rethrown, so callers
					// check the reply's error state rather than catching an exception.
					reply.SetError(ex.Message);
				}
			}.Call();

			return reply;
		}

		/// <summary>
		/// 业务:操作员添加(362625)
		/// </summary>
		/// <param name="request">请求参数:OTCOperatorAddRequest</param>
		/// <returns>返回响应结果:OTCOperatorAddResponse</returns>
		public async Task<Reply<OTCOperatorAddResponse>> AddOTCOperator(OTCOperatorAddRequest request)
		{
			// Same reply pattern as the query, but the result is a single response object instead
			// of a list.
			Reply<OTCOperatorAddResponse> reply = new Reply<OTCOperatorAddResponse>();

			await new UfxFunction(this.SysNodeId)
			{
				FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_ADD,
				PackerHandler = (packer) =>
				{
					// The thirteen common gateway and account columns are declared first, in the
					// same order as in the query, followed by three operator columns.
					packer.AddField("gw_opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
					packer.AddField("gw_op_station", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.INTEGER, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_guid", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_info", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_ip", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_mac", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);
					// The operator's name, password and kind are appended after asset_no. Their
					// values are added at the matching positions at the end of the value list.
					packer.AddField("operator_name", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("oper_password", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("operator_kind", T2PackerFieldType.CHAR, 16000000, 4);

					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
					// These three values must stay last and in this order to line up with
					// operator_name, oper_password and operator_kind.
					packer.AddValue(request.OperatorName);
					packer.AddValue(request.OpPassword);
					packer.AddValue(request.OperatorKind);
				},
				UnPackerHandler = (unpacker) =>
				{
					// Only operator_no is read, and only from the current row, since there is no
					// EOF loop. It is written into the single Response object.
					reply.Response.OperatorNo = unpacker.GetStr("operator_no");
				},
				ExceptionHandler = (ex) =>
				{
					reply.SetError(ex.Message);
				}
			}.Call();

			return reply;
		}

		/// <summary>
		/// 业务:操作员修改(362626)
		/// </summary>
		/// <param name="request">请求参数:OTCOperatorModRequest</param>
		/// <returns>返回响应结果:OTCOperatorModResponse</returns>
		public async Task<Reply<OTCOperatorModResponse>> ModOTCOperator(OTCOperatorModRequest request)
		{
			Reply<OTCOperatorModResponse> reply = new Reply<OTCOperatorModResponse>();

			await new UfxFunction(this.SysNodeId)
			{
				FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_MOD,
				PackerHandler = (packer) =>
				{
					// Modify repeats the thirteen common columns and then identifies the operator
					// by operator_no before giving the new operator_name.
					packer.AddField("gw_opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
					packer.AddField("gw_op_station", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.INTEGER, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_guid", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_info", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_ip", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_mac", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);
					// operator_no comes before operator_name here, and the values at 181 and 182
					// follow the same order.
					packer.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("operator_name", T2PackerFieldType.STRING, 16000000, 4);

					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
					// OperatorNo selects the operator to change, and OperatorName is the value
					// sent for it.
					packer.AddValue(request.OperatorNo);
					packer.AddValue(request.OperatorName);
				},
				UnPackerHandler = (unpacker) =>
				{
					var response = reply.Response;
				},
				ExceptionHandler = (ex) =>
				{
					// As in the other methods, an exception becomes an error message on the reply.
					reply.SetError(ex.Message);
				}
			}.Call();

			return reply;
		}

		/// <summary>
		/// 业务:操作员删除(362627)
		/// </summary>
		/// <param name="request">请求参数:OTCOperatorDelRequest</param>
		/// <returns>返回响应结果:OTCOperatorDelResponse</returns>
		public async Task<Reply<OTCOperatorDelResponse>> DelOTCOperator(OTCOperatorDelRequest request)
		{
			Reply<OTCOperatorDelResponse> reply = new Reply<OTCOperatorDelResponse>();

			await new UfxFunction(this.SysNodeId)
			{
				FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_DEL,
				PackerHandler = (packer) =>
				{
					// Delete sends the same thirteen common columns plus operator_no alone to name
					// the operator to remove.
					packer.AddField("gw_opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
					packer.AddField("gw_op_station", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.INTEGER, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_guid", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_info", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_ip", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("gw_client_mac", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
					packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);
					// This is the only column beyond the common set, so its value must be the last
					// AddValue call.
					packer.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);

					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
					// The value for operator_no, last to match its column.
					packer.AddValue(request.OperatorNo);
				},
				UnPackerHandler = (unpacker) =>
				{
					var response = reply.Response;
				},
				ExceptionHandler = (ex) =>
				{
					// Errors from the delete call are stored on the reply instead of being thrown.
					reply.SetError(ex.Message);
				}
			}.Call();

			// The reply is returned whether or not an error was recorded, so callers inspect it
			// for the outcome.
			return reply;
		}
	}
}
