/*
 * Sends four counter functions through UfxFunction and maps each answer into a Reply: submitting a
 * quota adjustment, withdrawing one by its serial number, computing quota figures, and paging
 * through cash flow records. Each call follows the same path: a packer handler declares fields and
 * then fills values in the same order, an unpacker handler copies answer fields into
 * reply.Response or reply.Result, and an exception handler turns the failure message into an error
 * on the Reply. All four share SysNodeId, HeaderPacker and RequestPacker from the rest of the
 * partial class. MarginQuoteCal and QueryCashFlow also check ReloginRequired before sending and
 * pass failure messages to DetectReloginRequired.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// PTradeApi
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region ISecuApi接口


        /// <summary>
        /// 维持担保品比例计算
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<MarginQuoteAdjustResponse>> MarginQuoteAdjust(MarginQuoteAdjustRequest request)
        {
            // The reply is created before the call because the handler lambdas capture it and fill
            // it; the method returns this same object whether the call succeeded or failed.
            Reply<MarginQuoteAdjustResponse> reply = new Reply<MarginQuoteAdjustResponse>();

            // The function object is built with its three handlers and called in one expression,
            // and the reply is returned only after Call has been awaited.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362710,

                PackerHandler = (packer) =>
                {
                    // HeaderPacker runs before any field of this function is declared, so whatever
                    // it adds comes ahead of the account fields.
                    HeaderPacker(packer);

                    // Field declarations and the AddValue calls below pair up purely by position,
                    // so adding, removing or moving a field means doing the same to its value at
                    // the matching place.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.Str,  16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.Str,  16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94),   T2PackerFieldType.Str,  16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142),  T2PackerFieldType.Str,  16000000, 4);

                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char,    16000000,   4);
                    packer.AddField(FieldNameTable.FieldNames.Get(6678), T2PackerFieldType.Str,   16000000,   4);
                    // The adjustment asked for, under the names the adjustment query reads it back by.
                    packer.AddField("crquota_type", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("fin_apply_quota", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("slo_apply_quota", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("total_apply_quota", T2PackerFieldType.Double, 16000000, 4);

                    // RequestPacker sits between the last declaration and the first value; moving
                    // it past the values would change where its output lands in the packet.
                    RequestPacker(packer, request);

                    // Thirteen values for the thirteen fields declared above, in the same order.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.SerialNo);
                    // AdjustType fills the crquota_type Int column, then the three doubles follow
                    // in the order fin, slo, total, matching the declarations.
                    packer.AddValue(request.AdjustType);
                    packer.AddValue(request.FinApplyQuota);
                    packer.AddValue(request.SloApplyQuota);
                    packer.AddValue(request.TotalApplyQuota);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Answer fields are read only while the reply carries no error, so a reply
                    // already marked failed is not overwritten with partial data.
                    if (!reply.HasError)
                    {
                        MarginQuoteAdjustResponse i = reply.Response;
                        // The apply's number, which the screen shows and its withdraw sends back.
                        i.SerialNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(6678), "");
                        // The server's error number and text go into the response with 0 and an
                        // empty string as fallbacks, so a reply without HasError can still carry a
                        // business error that callers must check in ErrorNo.
                        i.ErrorNo = unpacker.GetInt(FieldNameTable.FieldNames.Get(838), 0);
                        i.ErrorInfo = unpacker.GetStr(FieldNameTable.FieldNames.Get(858), "");
                    }
                },
                ExceptionHandler = (ex) => 
                { 
                    // Only the exception message is kept. Unlike MarginQuoteCal and QueryCashFlow,
                    // this method neither checks ReloginRequired first nor hands the message to
                    // DetectReloginRequired.
                    reply.SetError(ex.Message); 
                }
            }.Call();


            return reply;
        }

        /// <summary>
        /// 维持担保品比例提取
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<MarginQuoteAdjustWithdrawResponse>> MarginQuoteAdjustWithdraw(MarginQuoteAdjustWithdrawRequest request)
        {
            // Withdrawing uses the same pattern as submitting but declares only the nine account
            // and serial fields, with no adjustment type or quota values.
            Reply<MarginQuoteAdjustWithdrawResponse> reply = new Reply<MarginQuoteAdjustWithdrawResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362712,

                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);

                    // The account's fields and the apply's number, as MarginQuoteAdjust sends them.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.Str, 16000000, 4);

                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(6678), T2PackerFieldType.Str, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // Nine values for the nine declared fields, with SerialNo last, matching the
                    // position of its declaration.
                    packer.AddValue(request.SerialNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only the error number and text are read back; the withdraw answer carries no
                    // serial number or amounts into the response.
                    if (!reply.HasError)
                    {
                        MarginQuoteAdjustWithdrawResponse i = reply.Response;
                        i.ErrorNo = unpacker.GetInt(FieldNameTable.FieldNames.Get(838), 0);
                        i.ErrorInfo = unpacker.GetStr(FieldNameTable.FieldNames.Get(858), "");
                    }
                },
                ExceptionHandler=(ex)=>
                { 
                    reply.SetError(ex.Message); 
                }
            }.Call();


            return reply;
        }

 
        /// <summary>
        /// 征订息费计算可提取信用金
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<MarginQuoteCalResponse>> MarginQuoteCal(MarginQuoteCalRequest request)
        {
            Reply<MarginQuoteCalResponse> reply = new Reply<MarginQuoteCalResponse>();
            // When ReloginRequired is set, the method returns an error reply built by
            // ReplyWithError and sends nothing.
            if (ReloginRequired) 
            {
                ReplyWithError(reply);
                return reply;
            }

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362713,

                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);

                    // This function declares one extra Int field ahead of the account fields,
                    // giving nine fields in all, and the value list below has nine entries to
                    // match.
                    packer.AddField(FieldNameTable.FieldNames.Get(15346), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.Str, 16000000, 4);

                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);

                    RequestPacker(packer, request);

                    // BranchNo is packed twice: first for the extra leading field, then again at
                    // the position the other methods use for it.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);

                },
                UnPackerHandler = (unpacker) =>
                {
                    // This handler does not check HasError and reads unconditionally. FundAccount
                    // is read with no fallback passed, while the three doubles fall back to 0.0.
                    var i = reply.Response;
                    i.FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(1032));
                    i.TotalMaxQuota = unpacker.GetDouble(FieldNameTable.FieldNames.Get(35994), 0.0);
                    i.CoeffiCient = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42726), 0.0);
                    i.TotalAsset = unpacker.GetDouble(FieldNameTable.FieldNames.Get(5630), 0.0);


                },
                ExceptionHandler=(ex)=>
                {
                    reply.SetError(ex.Message); 
                    // After the error is recorded, the same message is passed to
                    // DetectReloginRequired.
                    DetectReloginRequired(ex.Message);
                }
            }.Call();


            return reply;
        }


        /// <summary>
        /// 资金流水
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CashFlowQryResponse>> QueryCashFlow(CashFlowQryRequest request)
        {
            Reply<CashFlowQryResponse> reply = new Reply<CashFlowQryResponse>();
            if (ReloginRequired) 
            {
                ReplyWithError(reply);
                return reply;
            }

            string positionStr;
            // pageFlag starts at '1' so that the first pass satisfies the loop condition before
            // any page has been read.
            char pageFlag = '1';

            // count first holds the requested page size, so a QueryRequestNum of 0 or less skips
            // the query entirely and returns an empty result. Afterwards it holds the number of
            // rows the last page returned.
            int count = request.QueryRequestNum;
            positionStr = "";

            // Paging continues while there is no error, the last row's flag is '1', and the last
            // page had at least one row. For example, with 50 requested, a first page of 50 rows
            // whose last flag is '1' triggers a second call; a second page of 12 rows with flag
            // '0' ends the loop with 62 rows in Result.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // count is reset before each call so that it counts only this page's rows; an
                // empty page therefore ends the loop.
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362709,

                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);

                        packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.Str, 16000000, 4);

                        packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                        // Four paging fields follow the account fields: the two dates, the
                        // position string and the requested row count. Their values come last, in
                        // that order.
                        packer.AddField(FieldNameTable.FieldNames.Get(8856), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(6472), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(3536), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.Int, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        // positionStr is empty on the first call. After that it is the position
                        // string of the previous page's last row, which tells the counter where to
                        // resume.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {

                            // The flag is read on every row with '1' as the fallback, so only the
                            // last row's value counts, and rows without the field keep paging
                            // going.
                            pageFlag = unpacker.GetChar(FieldNameTable.FieldNames.Get(17582), '1');

                            var one = new CashFlowQryResponse()
                            {
                                FundAccount = request.FundAccount,
                                InitDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(1356), 0),
                                MoneyType = unpacker.GetStr(FieldNameTable.FieldNames.Get(3650), ""),
                                OccurBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(7814), 0.0),
                                Remark = unpacker.GetStr(FieldNameTable.FieldNames.Get(3612), ""),
                                PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.Get(3536)),
                                BusinessDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(10022), 0),
                                BusinessTime = unpacker.GetInt(FieldNameTable.FieldNames.Get(808), 0),
                                EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(346), ""),
                                PayWay = unpacker.GetStr(FieldNameTable.FieldNames.Get(42752), ""),
                                PayWayName = unpacker.GetStr(FieldNameTable.FieldNames.Get(42770), ""),
                            };
                            // positionStr tracks each row in turn, so after the page it holds the
                            // last row's value, the resume point for the next call.
                            positionStr = one.PositionStr;

                            // Rows from all pages accumulate in the one Result collection, in the
                            // order they arrive.
                            reply.Result.Add(one);
                            unpacker.Next();

                            ++count;
                        }
                    },
                    ExceptionHandler=(ex)=>
                    {
                        reply.SetError(ex.Message); 
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // A last row with a null or empty position string ends paging even when its flag
                // says more pages follow. A first page with no rows also stops here, because
                // positionStr is still empty.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            // If a later page fails, the rows from earlier pages stay in Result alongside the
            // error set on the reply.
            return reply;
        }


        #endregion
    }
}
