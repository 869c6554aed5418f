/*
 * Wraps several agreement-related trade service calls, each built as a UfxFunction with a function
 * number, a handler that encodes the request, an unpacker handler that turns returned records into
 * response objects, and an exception handler that records failures on a Reply. The encoding is
 * chosen at call time from UfxCallback state. IsXCMode selects between two field layouts, and for
 * the query and sign calls MSApiModel.T3 replaces the T2 packer with a JSON message body. Each
 * method awaits Call and then returns the same Reply its handlers wrote into, so callers read both
 * results and errors from it.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : Bribebex.TradeApi.ISecuApi, ITradeApi
    {
        /// <summary>
        /// 请求-合同签署检查
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExteilgOfAgreementQryResponse>> ExteilgOfAgreementQryAsync(ExteilgOfAgreementQryRequest request)
        {
            // The reply is created before the call so that the unpacker and exception handlers,
            // which close over it, write their rows or error into the same object that is returned
            // once Call completes.
            var reply = new Reply<ExteilgOfAgreementQryResponse>();
            await new Bribebex.TradeApi.UfxFunction(SysNodeId)
            {
                FunctionNo = 362958,
                PackerHandler = packer =>
                {
                    // HeaderPacker runs before the request-specific fields are declared, and the
                    // values further down are added in the same order as these declarations.
                    HeaderPacker(packer);
                    // In XC mode seven fields are declared. The value block below supplies exactly
                    // seven values, using empty strings for the unitNo, remark and ctp_transmem
                    // slots.
                    if (UfxCallback.IsXCMode)
                    {
                        packer.AddField("unitNo", T2PackerFieldType.STRING);
                        packer.AddField("userToken", T2PackerFieldType.STRING);
                        packer.AddField("fundAccount", T2PackerFieldType.STRING);
                        packer.AddField("assetProp", T2PackerFieldType.STRING);
                        packer.AddField("termVersion", T2PackerFieldType.INT);

                        packer.AddField("remark", T2PackerFieldType.STRING);
                        packer.AddField("ctp_transmem", T2PackerFieldType.STRING);  
                    }
                    else
                    {
                        // Outside XC mode the layout carries the client identification fields and
                        // fileSignFlag, eight fields matched one-to-one by the eight values added
                        // in the else branch below.
                        packer.AddField("userToken", T2PackerFieldType.STRING);
                        packer.AddField("fundAccount", T2PackerFieldType.STRING);
                        packer.AddField("clientInfo", T2PackerFieldType.STRING);
                        packer.AddField("clientGUID", T2PackerFieldType.STRING);
                        packer.AddField("clientIP", T2PackerFieldType.STRING);
                        packer.AddField("clientMAC", T2PackerFieldType.STRING);

                        packer.AddField("assetProp", T2PackerFieldType.STRING);
                        packer.AddField("fileSignFlag", T2PackerFieldType.INT);
                    }
                    RequestPacker(packer, request);

                    if (UfxCallback.IsXCMode)
                    {
                        // The first value occupies the unitNo slot, the next four follow the
                        // declared order, and the two trailing empty strings occupy remark and
                        // ctp_transmem.
                        packer.AddValue(string.Empty);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.FundAccount);

                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FileSignFlag);

                        packer.AddValue(string.Empty);
                        packer.AddValue(string.Empty);

                    }
                    else
                    {
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);

                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FileSignFlag);
                    }
                },
                UnPackerHandler = unpacker =>
                {
                    // Each record read here is appended to reply.Result. The loop reads the
                    // current record, then Next moves on until IsEOF.
                    var result = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        if (UfxCallback.IsXCMode)
                        {
                            // In XC mode every record becomes a response, including records that
                            // carry only error_no and error_info. Missing columns fall back to 0
                            // or an empty string.
                            var response = new ExteilgOfAgreementQryResponse()
                            {
                                ErrorNo = unpacker.GetInt("error_no", 0),
                                ErrorInfo = unpacker.GetStr("error_info", ""),
                                SignAgreementCode = unpacker.GetInt("", 0),
                            };
                            result.Add(response);
                        }
                        else
                        {
                            // Outside XC mode, a record whose signAgreementFlag is 0 or absent
                            // stops the loop entirely and later records are dropped. For example,
                            // with flags 1, 2, 0, 1 only the first two records become responses.
                            if (unpacker.GetInt("signAgreementFlag", 0) == 0)
                            {
                                break;
                            }
                            var response = new ExteilgOfAgreementQryResponse()
                            {
                                ErrorNo = unpacker.GetInt("error_no", 0),
                                ErrorInfo = unpacker.GetStr("error_info", ""),
                                SignAgreementCode = unpacker.GetInt("signAgreementFlag", 0)
                            };
                            result.Add(response);
                        }
                        // Next runs at the end of every iteration that does not break; without it
                        // IsEOF would not change and the same record would be read again.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // A UfxException keeps its own code alongside the message, while any other
                    // exception is recorded by message only.
                    if (ex is UfxException uex)
                        reply.SetError(uex.ExceptionCode, uex.Message);
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            // The method returns only after Call has been awaited, so reply already holds either
            // the collected rows or the error set by the handler.
            return reply;
        }

        /// <summary>
        /// 香港-港股通投资者协议查询
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<AgreementInfoQryResponse>> QueryAgreementInfo(AgreementInfoQryRequest request)
        {
            // The function is built step by step rather than with an initializer because the
            // encoding handler depends on the API model: ESBHandler under T3, PackerHandler
            // otherwise.
            var reply = new Reply<AgreementInfoQryResponse>();
            var function = new Bribebex.TradeApi.UfxFunction(SysNodeId);
            function.FunctionNo = 362601;
            // Under T3 the request is sent as a UTF-8 JSON body holding only fundAccount and
            // assetProp. The token and client fields used by the T2 layout are not sent.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                function.ESBHandler = msg =>
                {
                    var data = new StringBuilder();
                    // data is read only after the using block ends, so the writer has finished the
                    // closing brace before the body bytes are produced.
                    using (var jw = new JsonTextWriter(new StringWriter(data)))
                    {
                        jw.WriteStartObject();

                        jw.WritePropertyName("fundAccount");
                        jw.WriteValue(request.FundAccount);
                        jw.WritePropertyName("assetProp");
                        jw.WriteValue(request.AssetProp);
                        jw.WriteEndObject();
                    }

                    msg.MsgBody = Encoding.UTF8.GetBytes(data.ToString());

                    // Item 23 of the message receives three settings with values 0, 1 and 2. The
                    // sign call below writes the same three settings.
                    msg.GetItem(23).SetString("REQUEST_MODE", 0);
                    msg.GetItem(23).SetString("RESPONSE_MODE", 1);
                    msg.GetItem(23).SetString("ACK_MODE", 2);

                };
            }
            else
            {
                // The T2 layout declares eight fields, with assetProp and fileSignFlag typed as
                // CHAR, and adds eight values in matching order after RequestPacker.
                function.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("fundAccount", T2PackerFieldType.STRING);
                    packer.AddField("clientInfo", T2PackerFieldType.STRING);
                    packer.AddField("clientGUID", T2PackerFieldType.STRING);
                    packer.AddField("clientIP", T2PackerFieldType.STRING);
                    packer.AddField("clientMAC", T2PackerFieldType.STRING);
                    packer.AddField("assetProp", T2PackerFieldType.CHAR);
                    packer.AddField("fileSignFlag", T2PackerFieldType.CHAR);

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
            // A single unpacker serves both API models. It branches on IsXCMode rather than on
            // MSApiModel, so the row mapping depends only on the XC flag.
            function.UnPackerHandler = unpacker =>
            {
                var result = reply.Result;
                while (!unpacker.IsEOF)
                {
                    if (UfxCallback.IsXCMode)
                    {
                        // All XC records are kept. Absent columns become empty strings or 0, and
                        // the file code is stored as a string.
                        var response = new AgreementInfoQryResponse()
                        {
                            FileNum = unpacker.GetStr("chr_file_code", ""),
                            FileName = unpacker.GetStr("chr_file_title", ""),
                            FileContent = unpacker.GetStr("chr_file_body", ""),
                            FileVersion = unpacker.GetInt("n_doc_version", 0),
                            CurrDate = unpacker.GetInt("entrust_date", 0),
                            CurrTime = unpacker.GetInt("entrust_time", 0)
                        };
                        result.Add(response);
                    }
                    else
                    {
                        // Outside XC mode, chr_file_code is first read as an integer only to
                        // detect the end of useful data. A record whose code reads as 0 ends the
                        // loop and discards the remaining records, while the stored FileNum is the
                        // same column read as a string.
                        if (unpacker.GetInt("chr_file_code", 0) == 0)
                        {
                            break;
                        }
                        var response = new AgreementInfoQryResponse()
                        {
                            FileNum = unpacker.GetStr("chr_file_code"),
                            FileName = unpacker.GetStr("chr_file_title"),
                            FileContent = unpacker.GetStr("chr_file_body"),
                            FileVersion = unpacker.GetInt("n_doc_version"),
                            CurrDate = unpacker.GetInt("entrust_date"),
                            CurrTime = unpacker.GetInt("entrust_time")
                        };
                        result.Add(response);
                    }
                    // This advances to the next record; the break above leaves the loop without
                    // calling it.
                    unpacker.Next();
                }
            };
            // This uses the same error mapping as the other calls: a coded error for UfxException
            // and a message-only error for anything else.
            function.ExceptionHandler = ex =>
            {
                if (ex is UfxException uex)
                    reply.SetError(uex.ExceptionCode, uex.Message);
                else
                    reply.SetError(ex.Message);
            };
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 香港-港股通投资者协议电子签署
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<AgreementInfoSignResponse>> SignAgreementInfo(AgreementInfoSignRequest request)
        {
            // Signing sends a list of file code and version pairs together with account and
            // terminal data.
            var reply = new Reply<AgreementInfoSignResponse>();
            var function = new Bribebex.TradeApi.UfxFunction(SysNodeId);
            function.FunctionNo = 362602;
            // Under T3 the agreement list is written as a JSON array under "onlined" inside the
            // JSON body, next to the account and terminal fields.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                function.ESBHandler = msg =>
                {
                    var data = new StringBuilder();
                    using (var jw = new JsonTextWriter(new StringWriter(data)))
                    {
                        jw.WriteStartObject();

                        jw.WritePropertyName("fundAccount");
                        jw.WriteValue(request.FundAccount);
                        jw.WritePropertyName("assetProp");
                        jw.WriteValue(request.AssetProp);
                        jw.WritePropertyName("terminalVersion");
                        jw.WriteValue(request.TerminalVersion);
                        jw.WritePropertyName("clientIP");
                        jw.WriteValue(request.ClientIP);
                        jw.WritePropertyName("mcode");
                        jw.WriteValue(request.ClientMAC);
                        jw.WritePropertyName("remark");
                        // A null Remark is sent as an empty string here, whereas the T2 layouts
                        // below pass Remark as it is.
                        jw.WriteValue(request.Remark == null ? "" : request.Remark);

                        // The array is written by its own writer into a separate buffer and then
                        // inserted with WriteRawValue, so it appears as a nested JSON array and
                        // not as an escaped string. For example, two items give
                        // [{"chr_file_code":…,"doc_version":…},{…}].
                        var desc = new StringBuilder();
                        using (var jwdesc = new JsonTextWriter(new StringWriter(desc)))
                        {

                            jwdesc.WriteStartArray();
                            // AgreementInfos must not be null, because foreach over a null
                            // collection throws. An empty list produces [].
                            foreach (var item in request.AgreementInfos)
                            {
                                jwdesc.WriteStartObject();

                                jwdesc.WritePropertyName("chr_file_code");
                                jwdesc.WriteValue(item.FileNum);
                                jwdesc.WritePropertyName("doc_version");
                                jwdesc.WriteValue(item.FileVersion);

                                jwdesc.WriteEndObject();
                            }
                            jwdesc.WriteEndArray();
                        }

                        jw.WritePropertyName("onlined");
                        jw.WriteRawValue(desc.ToString());
                        jw.WriteEndObject();
                    }

                    msg.MsgBody = Encoding.UTF8.GetBytes(data.ToString());

                    msg.GetItem(23).SetString("REQUEST_MODE", 0);
                    msg.GetItem(23).SetString("RESPONSE_MODE", 1);
                    msg.GetItem(23).SetString("ACK_MODE", 2);

                };
            }
            else
            {
                // Outside T3, the agreement list is packed once into a nested T2 packet before the
                // handler is assigned. The handler then embeds the finished buffer as a single
                // field value.
                var clobPacker = new T2Packer();
                clobPacker.BeginPack();
                // In XC mode the nested packet names its two columns chr_file_code and
                // doc_version. Otherwise both columns are declared as INT with empty names.
                if (UfxCallback.IsXCMode)
                {
                    clobPacker.AddField("chr_file_code", T2PackerFieldType.STRING);
                    clobPacker.AddField("doc_version", T2PackerFieldType.INT);
                }
                else
                {
                    clobPacker.AddField("", T2PackerFieldType.INT);
                    clobPacker.AddField("", T2PackerFieldType.INT);
                }

                // Each agreement adds one row of two values, FileNum then FileVersion, so three
                // agreements produce three rows in the nested buffer.
                foreach (var item in request.AgreementInfos)
                {
                    clobPacker.AddValue(item.FileNum);
                    clobPacker.AddValue(item.FileVersion);
                }
                // EndPack completes the nested packet here, before the handler later reads
                // PackerBuffer.
                clobPacker.EndPack();

                function.PackerHandler = packer =>
                {
                    // The XC layout declares seven fields and omits user_token and the client info
                    // and GUID fields. It carries ClientMAC in the mcode slot and passes the
                    // nested buffer as RAW. The early return skips the other layout.
                    if (UfxCallback.IsXCMode)
                    {
                        HeaderPacker(packer);
                        packer.AddField("fundAccount", T2PackerFieldType.STRING);
                        packer.AddField("assetProp", T2PackerFieldType.CHAR);
                        packer.AddField("terminalVersion", T2PackerFieldType.STRING);
                        packer.AddField("clientIP", T2PackerFieldType.STRING);
                        packer.AddField("mcode", T2PackerFieldType.STRING);
                        packer.AddField("remark", T2PackerFieldType.STRING);
                        packer.AddField("onlined", T2PackerFieldType.RAW);
                        RequestPacker(packer, request);

                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.TerminalVersion);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.Remark);
                        packer.AddValue(clobPacker.PackerBuffer);
                        return;
                    }
                    // The standard layout declares ten fields and sends the nested buffer as the
                    // CLOB field hk_electronic_doc, followed by ten values in matching order.
                    HeaderPacker(packer);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("fundAccount", T2PackerFieldType.STRING);
                    packer.AddField("clientInfo", T2PackerFieldType.STRING);
                    packer.AddField("clientGUID", T2PackerFieldType.STRING);
                    packer.AddField("clientIP", T2PackerFieldType.STRING);
                    packer.AddField("clientMAC", T2PackerFieldType.STRING);
                    packer.AddField("assetProp", T2PackerFieldType.CHAR);
                    packer.AddField("terminalVersion", T2PackerFieldType.STRING);
                    packer.AddField("remark", T2PackerFieldType.STRING);
                    packer.AddField("hk_electronic_doc", T2PackerFieldType.CLOB);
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
                    packer.AddValue(clobPacker.PackerBuffer);
                };
            }
            // The unpacker is empty, so no rows are ever added to reply.Result. A caller learns of
            // failure only through the error set by the exception handler.
            function.UnPackerHandler = unpacker =>
            {

            };
            function.ExceptionHandler = ex =>
            {
                if (ex is UfxException uex)
                    reply.SetError(uex.ExceptionCode, uex.Message);
                else
                    reply.SetError(ex.Message);
            };
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 撤销合同-作废协议数据接入
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<AgreementInfoWithdrawResponse>> AgreementInfoWithdrawAsync(AgreementInfoWithdrawRequest request)
        {
            // Withdrawal has no T3 branch. It always builds the nested agreement packet first and
            // sends it through a T2 packer in either the XC or the standard layout.
            var reply = new Reply<AgreementInfoWithdrawResponse>();
            var clobPacker = new T2Packer();
            clobPacker.BeginPack();
            if (UfxCallback.IsXCMode)
            {
                clobPacker.AddField("chr_file_code", T2PackerFieldType.STRING);
                clobPacker.AddField("doc_version", T2PackerFieldType.INT);
            }
            else
            {
                clobPacker.AddField("", T2PackerFieldType.INT);
                clobPacker.AddField("", T2PackerFieldType.INT);
            }

            // As in signing, AgreementInfos must be non-null, and each entry contributes one row
            // of FileNum followed by FileVersion.
            foreach (var item in request.AgreementInfos)
            {
                clobPacker.AddValue(item.FileNum);
                clobPacker.AddValue(item.FileVersion);
            }
            clobPacker.EndPack();
            // The function is created and called inline with an object initializer, so all
            // handlers are set before Call runs.
            await new Bribebex.TradeApi.UfxFunction(SysNodeId)
            {
                FunctionNo = 362958,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // The XC layout has seven fields. AssetProp goes in prop_id, ClientIP and
                    // ClientMAC go in ip_addr and mac_addr, and the nested buffer goes in the CLOB
                    // field hk_accs_doc.
                    if (UfxCallback.IsXCMode)
                    {
                        packer.AddField("fund_account", T2PackerFieldType.STRING);
                        packer.AddField("prop_id", T2PackerFieldType.INT);
                        packer.AddField("terminal_version", T2PackerFieldType.INT);

                        packer.AddField("ip_addr", T2PackerFieldType.STRING);
                        packer.AddField("mac_addr", T2PackerFieldType.STRING);
                        packer.AddField("remark", T2PackerFieldType.STRING);
                        packer.AddField("hk_accs_doc", T2PackerFieldType.CLOB);
                    }
                    else
                    {
                        // The standard layout has eleven fields, beginning with unit_no and
                        // user_token, and is matched by the eleven values added below.
                        packer.AddField("unit_no", T2PackerFieldType.STRING);
                        packer.AddField("user_token", T2PackerFieldType.INT);
                        packer.AddField("fund_account", T2PackerFieldType.STRING);
                        packer.AddField("client_info", T2PackerFieldType.STRING);
                        packer.AddField("client_guid", T2PackerFieldType.STRING);
                        packer.AddField("term_ip", T2PackerFieldType.STRING);
                        packer.AddField("term_mac", T2PackerFieldType.STRING);
                        packer.AddField("prop_id", T2PackerFieldType.INT);
                        packer.AddField("terminal_version", T2PackerFieldType.STRING);

                        packer.AddField("remark", T2PackerFieldType.STRING);
                        packer.AddField("hk_accs_doc", T2PackerFieldType.CLOB);
                    }

                    RequestPacker(packer, request);

                    if (UfxCallback.IsXCMode)
                    {
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.TerminalVersion);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.Remark);
                        packer.AddValue(clobPacker.PackerBuffer);
                    }
                    else
                    {
                        // UserToken is added for both the unit_no slot and the user_token slot.
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.TerminalVersion);
                        packer.AddValue(request.Remark);
                        packer.AddValue(clobPacker.PackerBuffer);
                    }
                },
                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // Failures are recorded on reply in the same way as in the other calls.
                    if (ex is UfxException uex)
                        reply.SetError(uex.ExceptionCode, uex.Message);
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            // As with signing, the unpacker adds nothing, so a returned reply reports only whether
            // an error was set.
            return reply;
        }
    }
}
