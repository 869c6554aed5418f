/*
 * Sends four lending-related requests through UfxFunction on the node SysNodeId, each identified
 * by its own function number, and hands the outcome back in a Reply object. Every method follows
 * the same path. It creates the reply, and its packer handler declares a column list and then
 * appends request values in the same order. The unpacker copies one string field into the response
 * unless the reply already carries an error, and the exception handler records the exception
 * message. The reply is returned only after the awaited Call completes. RefLendWithdraw alone
 * prepares data before packing and also runs HeaderPacker and RequestPacker on the packer.
 */
using System;
using System.Collections.Generic;
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// P系列的特殊接口
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 预约申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyExtResponse>> RefApplyExt(RefApplyExtRequest request)
        {
            // The three handler lambdas below all capture this reply and write into it while Call
            // runs, so its state after the await is the method's result.
            var reply = new Reply<RefApplyExtResponse>();

            // A fresh UfxFunction is built per request; the awaited Call drives the packer,
            // unpacker and exception handlers set in the initializer.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362242,
                PackerHandler = packer =>
                {
                    // Column declarations: each AddValue below fills the column at the same
                    // position, so adding, removing or reordering a field means changing both
                    // lists together. OpEntrustWay is typed Char, BranchNo Int, and the rest Str.
                    packer.AddField(TP_Field.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TP_Field.OpStation, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TP_Field.ClientId, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.FundAccount, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.Password, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.UserToken, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientGuid, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientInfo, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientIP, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientMAC, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.CashcompactId, T2PackerFieldType.Str, 16000000, 4);

                    // Values are appended in exactly the declared column order, OpEntrustWay first
                    // and CashcompactId last.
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
                    packer.AddValue(request.CashcompactId);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reading is skipped when the reply is already marked as failed, so an error
                    // outcome leaves Response untouched.
                    if (!reply.HasError)
                    {
                        // GetStr is given "" as its default, so a missing RefpreapplyId in the
                        // answer yields an empty string rather than null.
                        reply.Response.RefpreapplyId = unpacker.GetStr(TP_Field.RefpreapplyId, "");
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept on the reply; the caller checks HasError
                    // instead of catching.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned in both the success and the error case; callers distinguish them through
            // HasError.
            return reply;
        }

        /// <summary>
        /// 轧差归还
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyReturnResponse>> RefApplyReturn(RefApplyReturnRequest request)
        {
            // Uses the same twelve columns and values as RefApplyExt; only the function number
            // 362243 differs.
            var reply = new Reply<RefApplyReturnResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362243,
                PackerHandler = packer =>
                {
                    packer.AddField(TP_Field.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TP_Field.OpStation, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TP_Field.ClientId, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.FundAccount, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.Password, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.UserToken, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientGuid, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientInfo, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientIP, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientMAC, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.CashcompactId, T2PackerFieldType.Str, 16000000, 4);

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
                    packer.AddValue(request.CashcompactId);
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        // The answer is read the same way as in RefApplyExt: RefpreapplyId as a
                        // string, "" when absent.
                        reply.Response.RefpreapplyId = unpacker.GetStr(TP_Field.RefpreapplyId, "");
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Failures are recorded as a message on the reply rather than rethrown.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }


        /// <summary>
        /// 融券归还
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefLendWithdrawResponse>> RefLendWithdraw(RefLendWithdrawRequest request)
        {
            var reply = new Reply<RefLendWithdrawResponse>();

            // The stock account is resolved from the exchange type before packing and becomes the
            // value of the StockAccount column.
            var stockAccount = this.GetStockAccount(request.ExchangeType);
            // This overwrites EntrustNo on the caller's request object with its first segment; the
            // shortened value is what gets packed.
            request.EntrustNo = this.GetFirstSegment(request.EntrustNo);

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362240,    //融券归还（专用）:362240
                PackerHandler = packer =>
                {
                    // HeaderPacker is called on the packer before any column is declared here, and
                    // RequestPacker after the last declaration but before the first value is
                    // added.
                    HeaderPacker(packer);
                    packer.AddField(TP_Field.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TP_Field.OpStation, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TP_Field.ClientId, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.FundAccount, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.Password, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.UserToken, T2PackerFieldType.Str, 16000000, 4);
                    // EntrustNo is declared as Int and sits between UserToken and ClientGuid; its
                    // value is appended at the matching position.
                    packer.AddField(TP_Field.EntrustNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TP_Field.ClientGuid, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientInfo, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientIP, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientMAC, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.StockAccount, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ExchangeType, T2PackerFieldType.Str, 16000000, 4);
                    // RequestPacker receives the request after the EntrustNo overwrite above, so
                    // it sees the shortened entrust number.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // Carries the first-segment entrust number set at the top of the method, not
                    // the value the caller passed in.
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // The locally resolved stockAccount is used here, not a field of the request;
                    // ExchangeType follows as the final value.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        // The entrust number in the answer is read as a string, falling back to ""
                        // when the field is absent.
                        reply.Response.EntrustNo = unpacker.GetStr(TP_Field.EntrustNo, "");
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 预约归还申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyWithdrawResponse>> RefApplyWithdraw(RefApplyWithdrawRequest request)
        {
            // Unlike the other two requests without HeaderPacker, this one has no CashcompactId
            // and instead sends RefpreapplyId.
            var reply = new Reply<RefApplyWithdrawResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362244,
                PackerHandler = packer =>
                {
                    packer.AddField(TP_Field.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TP_Field.OpStation, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TP_Field.ClientId, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.FundAccount, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.Password, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.UserToken, T2PackerFieldType.Str, 16000000, 4);
                    // RefpreapplyId is declared as Int and placed after UserToken; its value is
                    // appended at the same position.
                    packer.AddField(TP_Field.RefpreapplyId, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TP_Field.ClientGuid, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientInfo, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientIP, T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(TP_Field.ClientMAC, T2PackerFieldType.Str, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.RefpreapplyId);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        // The response's EntrustNo is filled from the RefpreapplyId field of the
                        // answer, defaulting to "".
                        reply.Response.EntrustNo = unpacker.GetStr(TP_Field.RefpreapplyId, "");
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Any exception raised during the call ends up only as the error message on
                    // the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The reply carries either the filled response or the recorded error message.
            return reply;
        }
    }
}
