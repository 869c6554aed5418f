/*
 * Sends three remote function calls, each a UfxFunction given a function number and answered
 * through a Reply object. Each method creates the Reply first, then assigns closures that pack the
 * request and turn response rows into Reply items, then awaits Call and returns the Reply the
 * closures wrote into. The two agreement methods pack a JSON body through an ESB handler when
 * UfxCallback reports the T3 API model, and T2 fields and values otherwise. They also choose field
 * names by XC mode, and their exception handlers record failures on the Reply.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    partial class PTradeApi
    {
        /// <summary>
        /// Queries the accounts in the caller's group and returns one response item per row. Unlike
        /// the two agreement methods, it has no T3 branch and no exception handler, so it always
        /// packs T2 fields.
        /// </summary>
        public async Task<Reply<UserGroupAccountQryResponse>> UserGroupAccountQry(UserGroupAccountQryRequest request)
        {
            // Created before the closures so the packer, unpacker and caller all share this one
            // Reply.
            var reply = new Reply<UserGroupAccountQryResponse>();

            var func = new UfxFunction(SysNodeId);
            func.FunctionNo = 362540;
            // Field declarations come first, then HeaderPacker and RequestPacker, then the values.
            // The handler runs inside Call, not here.
            func.PackerHandler = packer =>
            {
                HeaderPacker(packer);

                // Every field is declared with the same two trailing arguments. Only the name and
                // type vary from field to field.
                packer.AddField("F1000", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("F1032", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("F8712", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("F8686", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("F8418", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("F8440", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("F2732", T2PackerFieldType.INT, 16000000, 4);

                RequestPacker(packer, request);

                // The seven AddValue calls pair one-to-one, in order, with the seven AddField
                // calls above, for example the second value, FundAccount, fills F1032. Reordering
                // one list without the other would put values under the wrong field names.
                packer.AddValue(request.UserToken);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AssetProp);
            };
            func.UnPackerHandler = unpacker =>
            {
                // Rows are appended to the Reply's own Result collection, so the caller sees them
                // without any copy step.
                var list = reply.Result;
                // Reads rows until the unpacker reports end of data. An empty result set gives a
                // Reply with no items.
                while (!unpacker.IsEOF)
                {
                    // The response reads FundAccount from F1773, while the request sent it as
                    // F1032.
                    var info = new UserGroupAccountQryResponse
                    {
                        FundAccount = unpacker.GetStr("F1773"),
                        AssetProp = unpacker.GetChar("F2732"),
                        NodeType = unpacker.GetInt("F2464")
                    };
                    list.Add(info);
                    // Advancing after each row is what moves the loop toward IsEOF.
                    unpacker.Next();
                }
            };

            // Only after this await completes has the unpacker filled reply.Result.
            await func.Call();
            return reply;
        }

        /// <summary>
        /// Queries agreement sign records for a fund account. The request is packed as JSON under
        /// T3 and as T2 fields otherwise, and the response uses one of two field layouts depending
        /// on XC mode.
        /// </summary>
        public async Task<Reply<AgreementSignRecordQryResponse>> QueryAgreementSignRecord(AgreementSignRecordQryRequest request)
        {
            var reply = new Reply<AgreementSignRecordQryResponse>();

            var func = new UfxFunction(SysNodeId);
            func.FunctionNo = 362623;

            // Exactly one of ESBHandler or PackerHandler is assigned, so the request goes out in
            // only one format. The unpacker below is set in both cases.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                func.ESBHandler = esbmsg =>
                {
                    // The JSON body carries only FundAccount and AssetProp. The token, client and
                    // FileSignFlag values go out only on the T2 path.
                    var sb = new StringBuilder();
                    using (var writer = new JsonTextWriter(new StringWriter(sb)))
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName("F1032");
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName("F2732");
                        writer.WriteValue(request.AssetProp);
                        writer.WriteEndObject();
                    }

                    // The body is the UTF-8 bytes of the finished JSON text. This needs the
                    // writer's using block to have closed first so all output is flushed into sb.
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(sb.ToString());
                    // Sets three named strings on the same item of the ESB message, at positions
                    // 0, 1 and 2.
                    esbmsg.GetItem(23).SetString("service_id", 0);
                    esbmsg.GetItem(23).SetString("function_id", 1);
                    esbmsg.GetItem(23).SetString("version", 2);
                };
            }
            else
            {
                func.PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    packer.AddField("F1000", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("F1032", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("F8712", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("F8686", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("F8418", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("F8440", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("F2732", T2PackerFieldType.INT, 16000000, 4);
                    // The eighth field, F43644, is paired with the eighth value, FileSignFlag.
                    packer.AddField("F43644", T2PackerFieldType.INT, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FileSignFlag);
                };
            }

            func.UnPackerHandler = unpacker =>
            {
                var list = reply.Result;
                while (!unpacker.IsEOF)
                {
                    // XC mode is checked on every row, and the two branches differ only in the
                    // field names for FileNum, FileName, EnableWithdrawFile, FileContent,
                    // ClientMac and ClientIP.
                    if (UfxCallback.IsXCMode)
                    {
                        var info = new AgreementSignRecordQryResponse
                        {
                            FileNum = unpacker.GetStr("F43676"),
                            FileName = unpacker.GetStr("F43704"),
                            CurrTime = unpacker.GetInt("F3250"),
                            CurrDate = unpacker.GetInt("F29080"),
                            EnableWithdrawFile = unpacker.GetChar("F43958"),
                            FileContent = unpacker.GetStr("F43736"),
                            FileVersion = unpacker.GetInt("F43758"),
                            TerminalVersion = unpacker.GetStr("F8160"),
                            ClientMac = unpacker.GetStr("F43880"),
                            ClientIP = unpacker.GetStr("F43856"),
                        };
                        list.Add(info);
                    }
                    else
                    {
                        // Outside XC mode, F43786 is read as an integer with 0 as the second
                        // argument. A row where it comes back 0 ends the whole loop, so no later
                        // rows are read. The same field is then read again as a string for
                        // FileNum.
                        var rowcount = unpacker.GetInt("F43786", 0);
                        if (rowcount == 0)
                            break;

                        var info = new AgreementSignRecordQryResponse
                        {
                            FileNum = unpacker.GetStr("F43786"),
                            FileName = unpacker.GetStr("F43806"),
                            CurrTime = unpacker.GetInt("F3250"),
                            CurrDate = unpacker.GetInt("F29080"),
                            EnableWithdrawFile = unpacker.GetChar("F43996"),
                            FileContent = unpacker.GetStr("F43828"),
                            FileVersion = unpacker.GetInt("F43758"),
                            TerminalVersion = unpacker.GetStr("F8160"),
                            ClientMac = unpacker.GetStr("F8440"),
                            ClientIP = unpacker.GetStr("F8418"),
                        };
                        list.Add(info);
                    }
                    // This is reached for every row that was not cut off by the break above.
                    unpacker.Next();
                }
            };

            // A UfxException keeps both its code and message on the Reply. Any other exception
            // contributes only its message.
            func.ExceptionHandler = ex =>
            {
                if (ex is UfxException ufx)
                    reply.SetError(ufx.ExceptionCode, ufx.Message);
                else
                    reply.SetError(ex.Message);
            };

            await func.Call();
            return reply;
        }

        /// <summary>
        /// Withdraws agreements listed in request.AgreementInfos. Each entry sends only its FileNum
        /// and FileVersion, and the method returns a Reply whose rows are not read from the
        /// response.
        /// </summary>
        public async Task<Reply<AgreementInfoWithdrawResponse>> WithdrawAgreementInfo(AgreementInfoWithdrawRequest request)
        {
            var reply = new Reply<AgreementInfoWithdrawResponse>();

            var func = new UfxFunction(SysNodeId);
            func.FunctionNo = 362622;

            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                func.ESBHandler = esbmsg =>
                {
                    var sb = new StringBuilder();
                    using (var writer = new JsonTextWriter(new StringWriter(sb)))
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName("F1032");
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName("F2732");
                        writer.WriteValue(request.AssetProp);
                        writer.WritePropertyName("F8160");
                        writer.WriteValue(request.TerminalVersion);
                        writer.WritePropertyName("F43856");
                        writer.WriteValue(request.ClientIP);
                        writer.WritePropertyName("F43880");
                        writer.WriteValue(request.ClientMAC);

                        // The agreement list is written by a second writer into its own buffer. It
                        // is then inserted with WriteRawValue, so F43906 holds a real JSON array,
                        // not a quoted string. An empty AgreementInfos gives [], while a null one
                        // throws in the foreach.
                        var sb2 = new StringBuilder();
                        using (var writer2 = new JsonTextWriter(new StringWriter(sb2)))
                        {
                            writer2.WriteStartArray();
                            foreach (var info in request.AgreementInfos)
                            {
                                writer2.WriteStartObject();
                                writer2.WritePropertyName("F43676");
                                writer2.WriteValue(info.FileNum);
                                writer2.WritePropertyName("F43758");
                                writer2.WriteValue(info.FileVersion);
                                writer2.WriteEndObject();
                            }
                            writer2.WriteEndArray();
                        }
                        writer.WritePropertyName("F43906");
                        // This must come after writer2 is disposed so sb2 holds the complete array
                        // text.
                        writer.WriteRawValue(sb2.ToString());
                        writer.WriteEndObject();
                    }

                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(sb.ToString());
                    esbmsg.GetItem(23).SetString("service_id", 0);
                    esbmsg.GetItem(23).SetString("function_id", 1);
                    esbmsg.GetItem(23).SetString("version", 2);
                };
            }
            else
            {
                // The nested packer is built once, before Call, and captured by the handler below.
                // Its contents are fixed at this point even if request.AgreementInfos changes
                // later.
                var clobPacker = new T2Packer();
                clobPacker.BeginPack();

                // Under XC mode, FileNum's column is F43676 typed CHAR. Otherwise it is F43786
                // typed LONG, while FileVersion is F43758 LONG in both layouts.
                if (UfxCallback.IsXCMode)
                {
                    clobPacker.AddField("F43676", T2PackerFieldType.CHAR, 16000000, 4);
                    clobPacker.AddField("F43758", T2PackerFieldType.LONG, 16000000, 4);
                }
                else
                {
                    clobPacker.AddField("F43786", T2PackerFieldType.LONG, 16000000, 4);
                    clobPacker.AddField("F43758", T2PackerFieldType.LONG, 16000000, 4);
                }

                // Each agreement adds two values, matching the two fields declared above, so the
                // nested packer holds one row per agreement.
                foreach (var info in request.AgreementInfos)
                {
                    clobPacker.AddValue(info.FileNum);
                    clobPacker.AddValue(info.FileVersion);
                }

                // The PackerBuffer handed to the outer packer is taken after EndPack.
                clobPacker.EndPack();

                func.PackerHandler = packer =>
                {
                    // The two layouts carry the nested buffer under different fields. Under XC
                    // mode it is a CLOB field F43906 with six fields in all. Otherwise it is a
                    // PACKER field F15086, the tenth field, after the token and client fields.
                    if (UfxCallback.IsXCMode)
                    {
                        HeaderPacker(packer);

                        packer.AddField("F1032", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F2732", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("F8160", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F43856", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F43880", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F43906", T2PackerFieldType.CLOB, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.TerminalVersion);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // The sixth value is the nested buffer, paired with the sixth field,
                        // F43906.
                        packer.AddValue(clobPacker.PackerBuffer);
                    }
                    else
                    {
                        HeaderPacker(packer);

                        packer.AddField("F1000", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F1032", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F8712", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F8686", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F8418", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F8440", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F2732", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("F8160", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F3612", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("F15086", T2PackerFieldType.PACKER, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.TerminalVersion);
                        packer.AddValue(request.Remark);
                        // The tenth value is the nested buffer, paired with F15086, the last
                        // declared field.
                        packer.AddValue(clobPacker.PackerBuffer);
                    }
                };
            }

            // A shared handler from CachedHandlers is used in place of a per-call lambda, and it
            // is not given the reply. The Reply's result therefore gets no rows here, and callers
            // can only learn success or failure from it.
            func.UnPackerHandler = CachedHandlers.Instance.SkipResponseF;

            func.ExceptionHandler = ex =>
            {
                if (ex is UfxException ufx)
                    reply.SetError(ufx.ExceptionCode, ufx.Message);
                else
                    reply.SetError(ex.Message);
            };

            // On failure, the exception handler above has already recorded the error on the reply
            // by the time it is returned.
            await func.Call();
            return reply;
        }

    }
}
