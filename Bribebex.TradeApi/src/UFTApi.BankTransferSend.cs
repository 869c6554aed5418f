/*
 * Four Send overloads each send one request through a UfxFunction and return a Reply built by its
 * handlers. For each call, PackerHandler declares typed fields and then adds request values in the
 * same order, and Call is awaited. Next, UnPackerHandler copies returned fields into the reply, or
 * ExceptionHandler records the error on it. The reply captured by these closures is the only state
 * they share, and it is returned only after Call completes.
 */
using Bribebex.TradeApi;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
	public partial class UFTApi : ISecuApi, ITradeApi
	{
		/// <summary>
		/// Queries bank transfer records and returns every row in Result, with the first row also
		/// set as Response.
		/// </summary>
		public async Task<Reply<BankTransferQryResponse>> Send(BankTransferQryRequest request)
		{
			var reply = new Reply<BankTransferQryResponse>();
			await new UfxFunction()
			{
				FunctionNo = UFTFunctionKey.FUNC_BANKTRANSFER_QRY,
				PackerHandler = packer =>
				{
					// The first seven field declarations are the same in all four overloads; this
					// query adds four more after them.
					packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1902", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("1035", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("1019", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1038", T2PackerFieldType.Int, 16000000, 4);
					// Values are added in the same order as the fields above: BranchNo at the
					// position of 1690, OpEntrustWay at 1708, and so on down to RequestNum at
					// 1038.
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.EntrustNo);
					packer.AddValue(request.ActionIn);
					packer.AddValue(request.PositionStr);
					packer.AddValue(request.RequestNum);
				},
				UnPackerHandler = unpacker =>
				{
					var objs = reply.Result;
					// Reads rows until the unpacker reports EOF. An empty answer adds no rows, so
					// neither Result nor Response gets a value here.
					while (!unpacker.IsEOF)
					{
						var obj = new BankTransferQryResponse()
						{
							EntrustTime = unpacker.GetInt("1755"),
							BankName = unpacker.GetStr("1792"),
							EntrustNo = unpacker.GetStr("1902"),
							MoneyType = unpacker.GetStr("1034"),
							TransName = unpacker.GetStr("8765"),
							OccurBalance = unpacker.GetDouble("1068"),
							BktransStatus = unpacker.GetChar("2278"),
							CancelInfo = unpacker.GetStr("20005"),
							BankErrorInfo = unpacker.GetStr("20006"),
							PositionStr = unpacker.GetStr("1019"),
						};
						// Only the first row is also stored as Response. For example, with three
						// rows, Result holds all three and Response is the first.
						if (objs.Count == 0)
						{
							reply.Response = obj;
						}
						objs.Add(obj);
						// Next moves to the following row after the current one is stored. Without
						// it, IsEOF would never change and the loop would not end.
						unpacker.Next();
					}
				},
				ExceptionHandler = ex => 
				{
					// The failure goes into the reply and is not rethrown, so callers must check
					// the reply for an error.
					reply.SetError(ex.Message);
				},
			}.Call();
			// Returned only after Call completes, so the reply already holds either the rows or
			// the error message.
			return await Task.FromResult(reply);
		}

		/// <summary>
		/// Sends a bank and securities transfer and returns the entrust number in Response, even
		/// when the call fails with an error buffer.
		/// </summary>
		public async Task<Reply<BankSecuTransferResponse>> Send(BankSecuTransferRequest request)
		{
			var reply = new Reply<BankSecuTransferResponse>();
			await new UfxFunction()
			{
				FunctionNo = UFTFunctionKey.FUNC_SECU_BANK_TRANSFER,
				PackerHandler = packer =>
				{
					packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1206", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1207", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1034", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1098", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1068", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1036", T2PackerFieldType.Char, 16000000, 4);
					// There are thirteen values for the thirteen declared fields, in matching
					// order from BranchNo through TransferDirection.
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.BankPassword);
					packer.AddValue(request.FundPassword);
					packer.AddValue(request.MoneyType);
					packer.AddValue(request.BankNo);
					packer.AddValue(request.OccurBalance);
					packer.AddValue(request.TransferDirection);
				},
				UnPackerHandler = unpacker =>
				{
					// Success reads a single value, field 1902, with no row loop.
					reply.Response.EntrustNo = unpacker.GetStr("1902");
				},
				ExceptionHandler = ex => 
				{
					// The error buffer is unpacked again here so an entrust number can still reach
					// the caller together with the error. Only a UfxException carries such a
					// buffer; any other exception just records its message.
					var exx = ex as UfxException;
					if (exx == null) { reply.SetError(ex.Message); return; }
					var buf = exx.Buffer;
					// This unpacker is taken from the error buffer and is handed back by
					// ReleaseT2UnPacker below, once the fields have been read.
					var unpacker = UcfContext.T2.GetT2UnPacker(buf);
					var rsp = reply.Response;
					// The entrust number is copied only when field 834 equals -65; for any other
					// value, Response.EntrustNo is left unchanged.
					if (unpacker.GetInt("834") == -65)
					{
						rsp.EntrustNo = unpacker.GetStr("1902");
					}
					UcfContext.T2.ReleaseT2UnPacker(unpacker);
					// The error is recorded after the unpacker is released, so the reply carries
					// the message whether or not an entrust number was found.
					reply.SetError(ex.Message);
				},
			}.Call();
			return await Task.FromResult(reply);
		}

		/// <summary>
		/// Queries capital per money type and fills Result with one entry per returned row.
		/// </summary>
		public async Task<Reply<ClientCapitalQryResponse>> Send(ClientCapitalQryRequest request)
		{
			var reply = new Reply<ClientCapitalQryResponse>();
			await new UfxFunction()
			{
				FunctionNo = 333612,
				PackerHandler = packer =>
				{
					packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
				},
				UnPackerHandler = unpacker =>
				{
					// Unlike the bank transfer query, no row is copied into Response; callers read
					// only Result.
					var objs = reply.Result;
					while (!unpacker.IsEOF)
					{
						var obj = new ClientCapitalQryResponse()
						{
							CurrentBalance = unpacker.GetDouble("5784"),
							EnableBalance = unpacker.GetDouble("5818"),
							FetchBalance = unpacker.GetDouble("15996"),
							MoneyType = unpacker.GetStr("1034"),
						};
						objs.Add(obj);
						unpacker.Next();
					}
				},
				ExceptionHandler = ex => 
				{
					reply.SetError(ex.Message);
				},
			}.Call();
			return await Task.FromResult(reply);
		}

		/// <summary>
		/// Requests a fund transfer, and the reply only tells whether an error occurred, because no
		/// UnPackerHandler reads any fields back.
		/// </summary>
		public async Task<Reply<CapitalTransferResponse>> Send(CapitalTransferRequest request)
		{
			var reply = new Reply<CapitalTransferResponse>();
			await new UfxFunction()
			{
				FunctionNo = UFTFunctionKey.FUNC_UFTCLIENT_FUND_TRANSFER,
				PackerHandler = packer =>
				{
					packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1034", T2PackerFieldType.String, 16000000, 4);
					// Here the amount field is declared as Double, and OccurBalance is added at
					// the matching ninth position.
					packer.AddField("1068", T2PackerFieldType.Double, 16000000, 4);
					packer.AddField("5248", T2PackerFieldType.Char, 16000000, 4);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.MoneyType);
					packer.AddValue(request.OccurBalance);
					packer.AddValue(request.TransDirection);
				},
				ExceptionHandler = ex => 
				{
					reply.SetError(ex.Message);
				},
			}.Call();
			return await Task.FromResult(reply);
		}
	}
}
