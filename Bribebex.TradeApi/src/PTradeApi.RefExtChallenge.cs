/*
 * Sends four kinds of request to a remote function service and turns the answers into Reply
 * objects: confirming and reporting an extension of a contract, answering a challenge, and
 * querying dictionary entries. Each method creates a Reply and builds a UfxFunction aimed at
 * SysNodeId with a fixed function number. It supplies three callbacks: a packer that declares
 * field names and types and then adds the values, an unpacker that copies answer fields into the
 * reply, and an exception handler that records the error on it. The method awaits Call and returns
 * that same Reply, so a failure reaches the caller as an error recorded on it. Challenge and
 * QueryDict run the class's HeaderPacker and RequestPacker ahead of their own fields, while the
 * two extension methods skip them and instead look up the stock account from the exchange type
 * before the call.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Confirms an extension for the contract named by CompactId through function 362246. The
        /// end date is derived from RefTerm rather than taken from the request, and the only answer
        /// kept is the entrust number.
        /// </summary>
        public async Task<Reply<RefExtConfirmResponse>> RefExtConfirm(RefExtConfirmRequest request)
        {
            // The reply is created before the call so that the callbacks below can fill it in; all
            // three lambdas capture this same object.
            var reply = new Reply<RefExtConfirmResponse>();

            // The stock account is resolved once here, outside the packer callback, from the
            // request's exchange type, and is then sent as the StockAccount field.
            string stockAccount = GetStockAccount(request.ExchangeType);
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362246, 
                PackerHandler = (packer) =>
                {
                    // Fields are declared first and values are added afterwards in exactly the
                    // same order, so each AddValue below pairs with the AddField at the same
                    // position. Inserting or moving a field means moving its value to match. The
                    // trailing 16000000 and 4 arguments are the same for every field in this file.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CompactId", T2PackerFieldType.String, 16000000, 4);
                    // PreendDate is declared as Int because its value is a day written as eight
                    // digits, year then month then day, and parsed to an integer. It is computed
                    // from the local DateTime.Today plus RefTerm days, so a RefTerm of 30 sends
                    // the day thirty days ahead, and a negative term gives a day in the past.
                    packer.AddField("PreendDate", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("RefbaseRate", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CbpconferId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ExchangeType", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("StockAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CompactAmount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("OpenDate", T2PackerFieldType.String, 16000000, 4);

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
                    packer.AddValue(request.CompactId);
                    // The extension ends its term's days from today.
                    packer.AddValue(int.Parse(DateTime.Today.AddDays(request.RefTerm).ToString("yyyyMMdd")));
                    packer.AddValue(request.RefbaseRate);
                    packer.AddValue(request.CbpconferId);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    // The CompactAmount field is filled from EntrustAmount in this method, whereas
                    // RefAdvanceReport fills it from CompactAmount.
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.OpenDate);
                },
                UnPackerHandler = (unpacker) =>{
                    // The entrust number is read only when no error has been recorded on the
                    // reply. If the answer has no entrust_no, an empty string is stored.
                    if(!reply.HasError)
                    {
                        reply.Response.EntrustNo = unpacker.GetStr("entrust_no", "");
                    }
                }, 
                ExceptionHandler = (ex) =>{
                    // Only the message is kept here; unlike Challenge, the code of a UfxException
                    // is not copied to the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned once the awaited call completes, by which point the callbacks have written
            // into it.
            return reply;
        }

        /// <summary>
        /// Sends an advance report through function 362247 with the same nineteen fields in the
        /// same order as RefExtConfirm. Here PreendDate and CompactAmount are passed through from
        /// the request as given rather than derived.
        /// </summary>
        public async Task<Reply<RefAdvanceReportResponse>> RefAdvanceReport(RefAdvanceReportRequest request)
        {
            var reply = new Reply<RefAdvanceReportResponse>();
            string stockaccount = GetStockAccount(request.ExchangeType);
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362247,
                PackerHandler = (packer) => {
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CompactId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PreendDate", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("RefbaseRate", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CbpconferId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ExchangeType", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("StockAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CompactAmount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("OpenDate", T2PackerFieldType.String, 16000000, 4);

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
                    packer.AddValue(request.CompactId);
                    // PreendDate is added exactly as the request holds it, so no date arithmetic
                    // happens here, unlike RefExtConfirm.
                    packer.AddValue(request.PreendDate);
                    packer.AddValue(request.RefbaseRate);
                    packer.AddValue(request.CbpconferId);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockaccount);
                    packer.AddValue(request.CompactAmount);
                    packer.AddValue(request.OpenDate);
                },
                UnPackerHandler = (unpacker) => {
                    // The same guard as in RefExtConfirm applies: the entrust number is read only
                    // when no error is recorded, and it defaults to an empty string.
                    if (!reply.HasError)
                    {
                        reply.Response.EntrustNo = unpacker.GetStr("entrust_no", "");
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Keeps the message only, with no exception code.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Submits a challenge answer through function 362002 and returns the ChallengeCode,
        /// algo_index and ChallengeTimes values from the answer.
        /// </summary>
        public async Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            var reply = new Reply<ChallengeResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362002,
                PackerHandler = (packer) =>
                {
                    // The shared HeaderPacker is invoked before this method's AddField calls, and
                    // RequestPacker is invoked before its AddValue calls. That pairing of
                    // positions must be kept when fields are added or reordered.
                    HeaderPacker.Invoke(packer);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("challengecode_result", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);

                    // RequestPacker gets the request itself, so its values come from the same
                    // object as the values added below.
                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.ChallengeCodeResult);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Unlike the extension methods, no HasError check guards these reads, so the
                    // three integers are read straight into the response.
                    var rs = reply.Response;
                    rs.ChallengeCode = unpacker.GetInt("ChallengeCode");
                    rs.AlgoIndex = unpacker.GetInt("algo_index");
                    rs.ChallengeTimes = unpacker.GetInt("ChallengeTimes");
                },
                //异常调用ExceptionHandler委托
                ExceptionHandler = (ex) =>
                {
                    // A UfxException carries a code, which is kept alongside its message; any
                    // other exception contributes only its message.
                    var uex = ex as UfxException;
                    if (uex != null)
                    {
                        reply.SetError(uex.ExceptionCode, uex.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Looks up dictionary entries through function 362960, filtered by DictEntry and Subentry.
        /// It adds one DictQryResponse per returned row to the reply's Result list instead of
        /// filling a single Response.
        /// </summary>
        public async Task<Reply<DictQryResponse>> QueryDict(DictQryRequest request)
        {
            var reply = new Reply<DictQryResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362960,
                PackerHandler = (packer) =>
                {
                    // As in Challenge, the shared header fields and their values come first, ahead
                    // of the fields declared here.
                    HeaderPacker.Invoke(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("dict_entry", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("subentry", T2PackerFieldType.String, 16000000, 4);

                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.DictEntry);
                    packer.AddValue(request.Subentry);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are read until the unpacker reports end of data. Next must be called at
                    // the end of each pass, or the loop would keep adding the same row. When no
                    // rows come back, nothing is added to Result.
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new DictQryResponse 
                        { 
                            DictEntry = unpacker.GetStr("dict_entry"),
                            Subentry = unpacker.GetStr("subentry"),
                            DictPrompt = unpacker.GetStr("dict_Prompt"),
                        });
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Any failure, including one partway through reading rows, records only the
                    // message. Rows already added stay in Result.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

    }
}
