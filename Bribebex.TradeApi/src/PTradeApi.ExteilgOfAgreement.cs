/*
 * Wraps three UFX function calls about model agreements as async methods on PTradeApi: 362933
 * queries models, 362934 signs one and 362935 queries signing status. Each method creates a Reply
 * and builds a UfxFunction for SysNodeId. Its packer handler writes the header, declares the
 * request fields by name and type, then appends the request values in the same order, and the
 * method awaits Call. The two queries turn each response row into a result object until the
 * unpacker reaches its end, while the sign call passes its response to a shared cached handler.
 * Errors given to the exception handler are stored on the reply, which is returned either way.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		/// <summary>
		/// 查询客户与模型协议关系
		/// </summary>
		public async Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(ExteilgOfAgreementModelQryRequest request = null)
		{
			// The reply is created before the call so that the handler closures below can fill it;
			// the same object is returned once Call has finished.
			var reply = new Reply<ExteilgOfAgreementModelQryResponse>();
			await new UfxFunction(SysNodeId)
			{
				// 功能号：362933
				// 功能名称：查询客户与模型协议关系
				FunctionNo = 362933,
				PackerHandler = packer =>
				{
					HeaderPacker(packer);
					// Values are matched to these declarations by position, so 5508 (Char) takes
					// OpEntrustWay and 1690 (Integer) takes BranchNo. A new field needs its
					// AddValue at the same index.
					packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1690", T2PackerFieldType.Integer, 16000000, 4);
					packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("612", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("4240", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("12112", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("11864", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("43298", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
					// RequestPacker runs after the last field declaration and before the first
					// value, the same place it takes in all three methods.
					RequestPacker(packer, request);
					// Seventeen values follow, one for each of the seventeen fields declared
					// above.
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
					packer.AddValue(request.AgreeModelNo);
					packer.AddValue(request.AcctExchType);
					packer.AddValue(request.OfAgreeType);
					packer.AddValue(request.StockCode);
				},
				UnPackerHandler = unpacker =>
				{
					// Each pass reads the current row and then advances. If the response has no
					// rows, nothing is added to reply.Result.
					while (!unpacker.IsEOF)
					{
						// 响应行数据：Bribebex.TradeApi.ExteilgOfAgreementModelQryResponse
						var row = new ExteilgOfAgreementModelQryResponse();
						// Fields are read by name, so the order of these reads does not matter.
						// Names 12112, 11864, 43298 and 1712 are the same ones sent in the
						// request.
						row.AgreeModelNo = unpacker.GetStr("12112");
						row.BullTitle = unpacker.GetStr("43328");
						row.AcctExchType = unpacker.GetStr("11864");
						row.ActiveFlag = unpacker.GetChar("43352");
						row.Version = unpacker.GetStr("43378");
						// UpdateDate and OrderNo are read as integers, and ActiveFlag and
						// ControlFlag as single characters; the other fields are read as strings.
						row.UpdateDate = unpacker.GetInt("43396");
						row.FilePath = unpacker.GetStr("43422");
						row.AsName = unpacker.GetStr("43444");
						row.OfAgreeType = unpacker.GetStr("43298");
						row.FileMd5 = unpacker.GetStr("43462");
						row.ControlFlag = unpacker.GetChar("43482");
						row.StockCode = unpacker.GetStr("1712");
						row.HomePage = unpacker.GetStr("43510");
						row.StrConfigStr = unpacker.GetStr("43532");
						row.OrderNo = unpacker.GetInt("43564");
						row.HomePageUrl = unpacker.GetStr("43584");
						reply.Result.Add(row);
						// Without Next the unpacker would stay on the same row and IsEOF would
						// never become true.
						unpacker.Next();
					}
				},
				ExceptionHandler = ex =>
				{
					// Only the exception message is kept on the reply, so the caller inspects the
					// reply instead of catching the exception.
					reply.SetError(ex.Message);
				}
			}.Call();
			// The reply may hold rows, an error, or both if the failure came after some rows were
			// read.
			return reply;
		}
		/// <summary>
		/// 投资者与模型协议签署
		/// </summary>
		public async Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(ExteilgOfAgreementSignRequest request = null)
		{
			var reply = new Reply<ExteilgOfAgreementSignResponse>();
			await new UfxFunction(SysNodeId)
			{
				// 功能号：362934
				// 功能名称：投资者与模型协议签署
				FunctionNo = 362934,
				PackerHandler = packer =>
				{
					HeaderPacker(packer);
					packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1690", T2PackerFieldType.Integer, 16000000, 4);
					packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("612", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("4240", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("12112", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("11864", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("43298", T2PackerFieldType.String, 16000000, 4);
					// Four integer fields are declared here: 14328 pairs with SignDate, 12024 with
					// RiskLevel, and 12048 and 12082 with the last two values. Field 11994 is a
					// Char and pairs with SubRiskFlag.
					packer.AddField("14328", T2PackerFieldType.Integer, 16000000, 4);
					packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("4210", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("11994", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("12024", T2PackerFieldType.Integer, 16000000, 4);
					packer.AddField("12048", T2PackerFieldType.Integer, 16000000, 4);
					packer.AddField("12082", T2PackerFieldType.Integer, 16000000, 4);
					RequestPacker(packer, request);
					// Twenty-three values follow, matching the twenty-three declarations above by
					// position.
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
					packer.AddValue(request.AgreeModelNo);
					packer.AddValue(request.AcctExchType);
					packer.AddValue(request.OfAgreeType);
					packer.AddValue(request.SignDate);
					packer.AddValue(request.StockCode);
					packer.AddValue(request.StockAccount);
					packer.AddValue(request.SubRiskFlag);
					packer.AddValue(request.RiskLevel);
					packer.AddValue(request.CsfcEndDate);
					packer.AddValue(request.CsfcEndDate);
				},
				UnPackerHandler = CachedHandlers.Instance.SkipResponseD,
				ExceptionHandler = ex =>
				{
					reply.SetError(ex.Message);
				}
			}.Call();
			// Nothing in this method adds to reply.Result. Its only visible change to the reply is
			// an error set by the exception handler.
			return reply;
		}
		/// <summary>
		/// 查询模型客户签署状态
		/// </summary>
		public async Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(ExteilgOfAgreementQryRequest request = null)
		{
			var reply = new Reply<ExteilgOfAgreementQryResponse>();
			await new UfxFunction(SysNodeId)
			{
				// 功能号：362935
				// 功能名称：查询模型客户签署状态
				FunctionNo = 362935,
				PackerHandler = packer =>
				{
					// Same body as the model query, with the same field list.
					HeaderPacker(packer);
					// These are the same seventeen fields, in the same order, as in the model
					// query.
					packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1690", T2PackerFieldType.Integer, 16000000, 4);
					packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("612", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("4240", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("12112", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("11864", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("43298", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
					RequestPacker(packer, request);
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
					// The value sent for field 11864 is AcctExchType, at the position where that
					// field was declared.
					packer.AddValue(request.AgreeModelNo);
					packer.AddValue(request.AcctExchType);
					packer.AddValue(request.OfAgreeType);
					packer.AddValue(request.StockCode);
				},
				UnPackerHandler = unpacker =>
				{
					while (!unpacker.IsEOF)
					{
						// 响应行数据：Bribebex.TradeApi.ExteilgOfAgreementQryResponse
						var row = new ExteilgOfAgreementQryResponse();
						// A status row carries an agreement id (14300) and a single-character sign
						// status (14350), along with the four key fields that the request also
						// sends.
						row.AgreementId = unpacker.GetStr("14300");
						row.AgreeModelNo = unpacker.GetStr("12112");
						row.AcctExchType = unpacker.GetStr("11864");
						row.OfAgreeType = unpacker.GetStr("43298");
						row.StockCode = unpacker.GetStr("1712");
						row.SignStatus = unpacker.GetChar("14350");
						reply.Result.Add(row);
						// As in the model query, Next moves to the following row, and reaching the
						// end stops the loop.
						unpacker.Next();
					}
				},
				ExceptionHandler = ex =>
				{
					// Failures here are reported the same way as in the other two calls, by the
					// message on the reply.
					reply.SetError(ex.Message);
				}
			}.Call();
			// Callers tell a failed status query apart from an empty one by the error on the
			// reply, since both leave Result without rows.
			return reply;
		}
	}
}
