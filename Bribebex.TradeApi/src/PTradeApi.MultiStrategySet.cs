/*
 * Three async trade calls each build a UfxFunction for SysNodeId, attach delegates that pack the
 * request, read result rows and catch failures, then await Call and return a Reply. Failures are
 * not rethrown: each exception handler records them on the reply it captured, with a code when the
 * exception is a UfxException. The algo-bus query declares twelve request fields and copies each
 * result row into a response item. The multi-strategy set cuts its data string into
 * 30000-character chunks and sends them either as a JSON ESB body or as a nested packed buffer,
 * depending on UfxCallback settings.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System;

namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		public async Task<Reply<UserGroupAccountQryResponse>> GetUserGroupAccountQry(UserGroupAccountQryRequest request)
		{
			UfxFunction ufxFunction;
			ufxFunction = new UfxFunction(SysNodeId)
			{
				FunctionNo = 362646,
				PackerHandler = delegate(IT2Packer packer)
				{
				},
				UnPackerHandler = delegate(IT2UnPacker unpacker)
				{
				}
			};
			Reply<UserGroupAccountQryResponse> reply = new Reply<UserGroupAccountQryResponse>();
			// The handler captures reply, so the reply must exist before the handler is attached;
			// errors raised during Call surface only through reply.HasError and its message.
			ufxFunction.ExceptionHandler = delegate(Exception ex)
			{
				// Only UfxException carries an ExceptionCode to keep; any other exception keeps
				// just its message.
				if (ex is UfxException ufxEx)
				{
					reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
				}
				else
				{
					reply.SetError(ex.Message);
				}
			};
			await ufxFunction.Call();
			return reply;
		}

		public async Task<Reply<AlgoBusIpAddressQryResponse>> AlgoBusIpAddressQry(AlgoBusIpAddressQryRequest request)
		{
			UfxFunction ufxFunction;
			Reply<AlgoBusIpAddressQryResponse> reply = new Reply<AlgoBusIpAddressQryResponse>();
			// The loop runs only when QueryRequestNum is at least 1 and no error is set, so a
			// value of 0 returns an empty reply with no call made.
			int i = request.QueryRequestNum;
			string continuationKey = "";
			while (!reply.HasError && i >= 1)
			{
				i = 0;
				ufxFunction = new UfxFunction(SysNodeId)
				{
					FunctionNo = 362554,
					PackerHandler = delegate(IT2Packer packer)
					{
						// Fields are declared by numeric tag with a type letter; the AddValue
						// calls below must follow this same order, or values land under the wrong
						// tags.
						packer.AddField("5508", T2PackerFieldType.C, 16000000, 4);
						packer.AddField("5540", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("1690", T2PackerFieldType.I, 16000000, 4);
						packer.AddField("3628", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("142", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
						packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("94", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8686", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8712", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8418", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8440", T2PackerFieldType.S, 16000000, 4);
						// Twelve values for the twelve declared fields, in declaration order.
						packer.AddValue(request.OpEntrustWay);
						packer.AddValue(request.OpStation);
						packer.AddValue(request.BranchNo);
						packer.AddValue(request.ClientId);
						packer.AddValue(request.UserToken);
						packer.AddValue(request.AssetProp);
						packer.AddValue(request.FundAccount);
						packer.AddValue(request.Password);
						packer.AddValue(request.ClientGuid);
						packer.AddValue(request.ClientInfo);
						packer.AddValue(request.ClientIP);
						packer.AddValue(request.ClientMAC);
					},
					UnPackerHandler = delegate(IT2UnPacker unpacker)
					{
						// Reads every returned row up to EOF, making one response per row; Next
						// must be called each pass or the loop never ends.
						while (!((IT2ResultSet)unpacker).IsEOF)
						{
							AlgoBusIpAddressQryResponse item = new AlgoBusIpAddressQryResponse
							{
								HomePage = ((IT2ResultSet)unpacker).GetStr("43510"),
								SZHomePage = ((IT2ResultSet)unpacker).GetStr("44082"),
								FundAccount = ((IT2ResultSet)unpacker).GetStr("1032")
							};
							// Items are appended to reply.Result, so any later pass would add to
							// the rows already read.
							reply.Result.Add(item);
							((IT2ResultSet)unpacker).Next();
						}
					},
					ExceptionHandler = delegate(Exception ex)
					{
						if (ex is UfxException ufxEx)
						{
							reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
						}
						else
						{
							reply.SetError(ex.Message);
						}
					}
				};
				await ufxFunction.Call();
				// continuationKey stays empty, so the loop exits after its first call; with
				// QueryRequestNum 5, for example, exactly one call is made.
				if (string.IsNullOrEmpty(continuationKey))
				{
					break;
				}
			}
			return reply;
		}

		public async Task<Reply<MultiStrategyDataSetResponse>> MultiStrategyDataSet(MultiStrategyDataSetRequest request)
		{
			UfxFunction ufxFunction = new UfxFunction(SysNodeId)
			{
				FunctionNo = 362648
			};
			// The T3 model sends the payload as a JSON ESB body; every other model packs it into
			// T2 fields.
			if (UfxCallback.MSApiModel == MSApiModel.T3)
			{
				ufxFunction.ESBHandler = delegate(IT2ESBMessage esbmsg)
				{
					// Builds one JSON object holding the account, asset property and data type,
					// plus "44204" holding an array of {"44162": chunk} objects.
					StringBuilder stringBuilder = new StringBuilder();
					using (JsonWriter jsonWriter = new JsonTextWriter(new StringWriter(stringBuilder)))
					{
						jsonWriter.WriteStartObject();
						jsonWriter.WritePropertyName("1032");
						jsonWriter.WriteValue(request.FundAccount);
						jsonWriter.WritePropertyName("2732");
						jsonWriter.WriteValue(request.AssetProp);
						jsonWriter.WritePropertyName("44110");
						jsonWriter.WriteValue(request.MultiStrategyDataType);
						List<string> chunks = new List<string>();
						string remaining = request.MultiStrategyData;
						// Chunking example: 65000 characters give 30000, 30000 and 5000; exactly
						// 30000 gives one chunk, and an empty string gives one empty chunk.
						while (remaining.Length > 30000)
						{
							chunks.Add(remaining.Substring(0, 30000));
							remaining = remaining.Substring(30000);
						}
						chunks.Add(remaining);
						StringBuilder chunkBuilder = new StringBuilder();
						using (JsonWriter chunkWriter = new JsonTextWriter(new StringWriter(chunkBuilder)))
						{
							chunkWriter.WriteStartArray();
							foreach (string chunk in chunks)
							{
								chunkWriter.WriteStartObject();
								chunkWriter.WritePropertyName("44162");
								chunkWriter.WriteValue(chunk);
								chunkWriter.WriteEndObject();
							}
							chunkWriter.WriteEndArray();
						}
						jsonWriter.WritePropertyName("44204");
						// WriteRawValue inserts the already serialized array as JSON rather than
						// as an escaped string.
						jsonWriter.WriteRawValue(chunkBuilder.ToString());
						jsonWriter.WriteEndObject();
					}
					// The body is the UTF-8 bytes of the finished JSON, written only after the
					// outer writer has closed the object.
					esbmsg.MsgBody = Encoding.UTF8.GetBytes(stringBuilder.ToString());
					esbmsg.GetItem(23).SetString("file_name", 0);
					esbmsg.GetItem(23).SetString("chunk", 1);
					esbmsg.GetItem(23).SetString("clob_length", 2);
				};
			}
			else
			{
				// The chunk packer is filled once, before the call, as a single column whose name
				// depends on IsXCMode, with one row per chunk.
				TORREBEX.Communication.T2Packer clobPacker = new TORREBEX.Communication.T2Packer();
				clobPacker.BeginPack();
				if (UfxCallback.IsXCMode)
				{
					clobPacker.AddField("44162", T2PackerFieldType.S, 16000000, 4);
				}
				else
				{
					clobPacker.AddField("44266", T2PackerFieldType.S, 16000000, 4);
				}
				List<string> chunks = new List<string>();
				string remaining = request.MultiStrategyData;
				while (remaining.Length > 30000)
				{
					chunks.Add(remaining.Substring(0, 30000));
					remaining = remaining.Substring(30000);
				}
				chunks.Add(remaining);
				foreach (string chunk in chunks)
				{
					clobPacker.AddValue(chunk);
				}
				// EndPack completes the buffer before the packer handler reads PackerBuffer.
				clobPacker.EndPack();
				ufxFunction.PackerHandler = delegate(IT2Packer packer)
				{
					if (UfxCallback.IsXCMode)
					{
						// In XC mode the nested buffer goes as type R, and four values match the
						// four declared fields.
						HeaderPacker.Invoke(packer);
						packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
						packer.AddField("44110", T2PackerFieldType.C, 16000000, 4);
						packer.AddField("44204", T2PackerFieldType.R, 16000000, 4);
						RequestPacker.Invoke(packer, request);
						packer.AddValue(request.FundAccount);
						packer.AddValue(request.AssetProp);
						packer.AddValue(request.MultiStrategyDataType);
						packer.AddValue(clobPacker.PackerBuffer);
						// Returning here keeps the non-XC layout below from also being packed.
						return;
					}
					HeaderPacker.Invoke(packer);
					packer.AddField("142", T2PackerFieldType.S, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
					packer.AddField("8712", T2PackerFieldType.S, 16000000, 4);
					packer.AddField("8686", T2PackerFieldType.S, 16000000, 4);
					packer.AddField("8418", T2PackerFieldType.S, 16000000, 4);
					packer.AddField("8440", T2PackerFieldType.S, 16000000, 4);
					packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
					packer.AddField("44110", T2PackerFieldType.C, 16000000, 4);
					// In the non-XC layout the same nested buffer is sent as type P, after six
					// session and client fields.
					packer.AddField("15086", T2PackerFieldType.P, 16000000, 4);
					RequestPacker.Invoke(packer, request);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AssetProp);
					packer.AddValue(request.MultiStrategyDataType);
					packer.AddValue(clobPacker.PackerBuffer);
				};
			}
			// No response fields are read, so a successful call yields a reply with no error and
			// no result data.
			ufxFunction.UnPackerHandler = delegate
			{
			};
			Reply<MultiStrategyDataSetResponse> reply = new Reply<MultiStrategyDataSetResponse>();
			ufxFunction.ExceptionHandler = delegate(Exception ex)
			{
				if (ex is UfxException ufxEx)
				{
					reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
				}
				else
				{
					reply.SetError(ex.Message);
				}
			};
			await ufxFunction.Call();
			return reply;
		}

	}
}
