/*
 * Sends three option-trading requests to the back end and turns each answer into a `Reply`. Each
 * method builds a `UfxFunction` on the shared `dataHandler` and `SysNodeId`, sets a function
 * number and then calls it. The packer lambda declares typed fields and then adds values in the
 * same order. The unpacker lambda copies answer fields into the reply, and any exception becomes
 * an error message through `reply.SetError`. The capital-flow query gathers every returned row
 * into `reply.Result`, while the two combination calls fill the single `reply.Response` and first
 * look up a stock account for the request's exchange type.
 */
using TORREBEX.Communication;
using Bribebex.Debug;
using System;
using System.Threading.Tasks;
namespace Bribebex.TradeApi
{
    public partial class OptionApi :IOptionApi,ITradeApi
    {
        /// <summary>
        /// Queries capital-flow records with function 332252 and twelve request fields. It returns
        /// a reply that holds one `CapitalFlowQryResponse` per returned row, or an error message
        /// set by the exception handler.
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlowUF20(CapitalFlowQryRequest request)
        {
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";
            // The first pass always runs because count starts equal to QueryRequestNum. The request
            // carries no position string, so a further call would only return the same rows
            // again: the loop ends after the first call.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Resets the counter so it counts only the rows read in this pass; the loop
                // condition compares it with `QueryRequestNum`.
                count = 0;

                await new UfxFunction(dataHandler, SysNodeId)
                {
                    FunctionNo = 332252,
                    PackerHandler = (packer) =>
                    {
                        // Each `AddValue` below fills the field declared at the same position, so
                        // both lists must keep the same order and length. For example, field
                        // "7143" gets `OpEntrustWay` and field "409" gets `BranchNo`. Adding a
                        // field means adding both a declaration and a value at matching positions,
                        // with a value type that fits the declared type.
                        packer.AddField("7143", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                        packer.AddField("7149", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("409", T2PackerFieldType.FLD_INT, 16000000, 4);
                        packer.AddField("7150", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("1206", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                        packer.AddField("202", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("143", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("144", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("128", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        packer.AddField("156", T2PackerFieldType.FLD_STRING, 16000000, 4);
                        // The values follow the twelve declarations above, one for one: the first
                        // goes to "7143", the third to "409" and the last to "156".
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
                    UnPackerHandler = (unpacker) =>
                    {
                        // Reads rows until the unpacker reports EOF. An answer with no rows leaves
                        // `Result` empty and sets no error.
                        while (!unpacker.IsEOF)
                        {

                            // Only `SerialNo` passes an explicit fallback of "" to `GetStr`; the
                            // other string fields use the overload without one.
                            CapitalFlowQryResponse response = new CapitalFlowQryResponse()
                            {
                                SerialNo = unpacker.GetStr("1021", ""),
                                BusinessName = unpacker.GetStr("222261"),
                                MoneyType = unpacker.GetStr("2479"),
                                BusinessDate = unpacker.GetInt("345264"),
                                BusinessTime = unpacker.GetInt("210460"),
                                BusinessFlag = unpacker.GetStr("30176"),
                                OccurBalance = unpacker.GetDouble("207271"),
                                PostBalance = unpacker.GetDouble("34707"),
                                Remark = unpacker.GetStr("143"),
                                PositionStr = unpacker.GetStr("120")
                            };
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            // Moves to the next row. Without this call `IsEOF` would not change
                            // and the loop would keep adding the same row.
                            unpacker.Next();
                            // Counts the rows read so the outer loop condition can compare this
                            // pass with `QueryRequestNum`.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Records the failure on the reply; the outer loop checks `HasError`
                        // before any further pass.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                break;
            }

            // Callers tell success from failure by `HasError` on the returned reply, not by an
            // exception.
            return reply;
        }
        /// <summary>
        /// Sends a combination code entry with `FUNC_OPTCOMB_OPTCODE_ENTER`, using nineteen
        /// declared fields and nineteen values. It fills one `OptionCombEntrustCodeEnterResponse`
        /// from the answer.
        /// </summary>
        public async Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request)
        {
            Reply<OptionCombEntrustCodeEnterResponse> reply = new Reply<OptionCombEntrustCodeEnterResponse>();
            // The stock account is resolved before the call is built, because the packer lambda
            // captures it and sends it as field "1256".
            string stockAccount = FindStockAccount(request.ExchangeType);

            await new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_OPTCOMB_OPTCODE_ENTER,
                PackerHandler = (packer) =>
                {
                    // The field order here differs from `OptionCombEntrust`: in this method "1206"
                    // and "1256" come before "142". The values below follow this method's own
                    // order, so a block copied between the two methods must be reordered with its
                    // declarations.
                    packer.AddField("115068", T2PackerFieldType.FLD_INT, 16000000, 4);
                    packer.AddField("7143", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("7149", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("409", T2PackerFieldType.FLD_INT, 16000000, 4);
                    packer.AddField("7150", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("202", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("110074", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("1206", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("1256", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("1202", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125104", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125108", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125120", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("125116", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125124", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125132", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125140", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    // `BranchNo` is sent twice, once for field "115068" and once for field "409".
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // Fixed value for field "110074" (FLD_CHAR); `OptionCombEntrust` sends the
                    // same literal in the same field.
                    packer.AddValue('2');
                    // `AssetProp`, then the stock account, then `UserToken` match the declared
                    // order "1206", "1256", "142".
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptCombCode);
                    packer.AddValue(request.OptCombId);
                    packer.AddValue(request.CombBS);
                    packer.AddValue(request.FirstOptionCode);
                    packer.AddValue(request.FirstOptHoldType);
                    packer.AddValue(request.SecondOptionCode);
                    packer.AddValue(request.SecondOptHoldType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Writes into the reply's existing response object. There is no `IsEOF` loop,
                    // so only the row the unpacker is on when the handler starts is read.
                    OptionCombEntrustCodeEnterResponse response = reply.Response;
                    response.OptCombCode = unpacker.GetStr("125104");
                    response.OptCombId = unpacker.GetStr("125108");
                    response.FirstOptionCode = unpacker.GetStr("125116");
                    response.FirstOptHoldType = unpacker.GetChar("125124");
                    response.SecondOptionCode = unpacker.GetStr("125132");
                    response.SecondOptHoldType = unpacker.GetChar("125140");
                    response.CombBS = unpacker.GetChar("125120");
                    // `EnableAmount` comes from field "26408", which the request does not send;
                    // the other values echo the combination fields that were sent.
                    response.EnableAmount = unpacker.GetInt("26408");
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
        /// <summary>
        /// Places a combination order with `FUNC_OPTCOMB_ENTRUST`, using twenty declared fields and
        /// twenty values. It adds the entrust amount ("114") and declares `CombBS` ("125120") last,
        /// unlike the code-entry call.
        /// </summary>
        public async Task<Reply<OptionCombEntrustResponse>> OptionCombEntrust(OptionCombEntrustRequest request)
        {
            Reply<OptionCombEntrustResponse> reply = new Reply<OptionCombEntrustResponse>();
            string stockAccount = FindStockAccount(request.ExchangeType);

            await new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_OPTCOMB_ENTRUST,
                PackerHandler = (packer) =>
                {
                    // Here "142" is declared before "1206" and "1256", so `UserToken` is added
                    // before `AssetProp` and the stock account below.
                    packer.AddField("115068", T2PackerFieldType.FLD_INT, 16000000, 4);
                    packer.AddField("7143", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("7149", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("409", T2PackerFieldType.FLD_INT, 16000000, 4);
                    packer.AddField("7150", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("202", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("110074", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("1206", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("1256", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("1202", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125104", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125108", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125116", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125124", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("125132", T2PackerFieldType.FLD_STRING, 16000000, 4);
                    packer.AddField("125140", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    packer.AddField("114", T2PackerFieldType.FLD_INT, 16000000, 4);
                    packer.AddField("125120", T2PackerFieldType.FLD_CHAR, 16000000, 4);
                    // The values pair one for one with the twenty declarations above, with
                    // `BranchNo` again used for both "115068" and "409".
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptCombCode);
                    packer.AddValue(request.OptCombId);
                    packer.AddValue(request.FirstOptionCode);
                    packer.AddValue(request.FirstOptHoldType);
                    packer.AddValue(request.SecondOptionCode);
                    packer.AddValue(request.SecondOptHoldType);
                    // `EntrustAmount` fills the FLD_INT field "114", and `CombBS` follows because
                    // "125120" is the final declaration.
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.CombBS);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Fills the order confirmation in place from a single row: init date, entrust
                    // number, report number, batch number and entrust time.
                    OptionCombEntrustResponse response = reply.Response;
                    response.InitDate = unpacker.GetInt("1356");
                    response.EntrustNo = unpacker.GetStr("346");
                    response.ReportNo = unpacker.GetInt("1426");
                    response.BatchNo = unpacker.GetInt("982");
                    response.EntrustTime = unpacker.GetInt("584");
                },
                ExceptionHandler = (ex) =>
                {
                    // Turns the exception into an error on the reply. Any fields already copied
                    // into `Response` stay on it.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // The reply is returned in both cases; callers must check `HasError` before trusting
            // `Response`.
            return reply;
        }
    }
}
