/*
 * Sends four fund-share operations to the UFT service through UfxFunction and turns each answer
 * into a Reply. The four are a share split, a share conversion, a query of merge and split
 * amounts, and a query of on-exchange share entrusts. Every method follows the same sequence:
 * create an empty Reply, configure a UfxFunction with a function number and three callbacks, await
 * Call, and return the Reply. The packer callback declares the request fields and then adds their
 * values. The unpacker callback copies answer fields into the Reply captured by the lambdas, and
 * the exception callback stores an error message on that same Reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 份额拆分申请
        /// </summary>
        public async Task<Reply<EntrustResponse>> FundSplit(AHFundSplitRequest request)
        {
            // The reply is created before the call so the lambdas below can close over it; the
            // unpacker and the exception handler both write into this one object, and it is the
            // value returned.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            // Call is awaited before returning, so whatever the callbacks write into the reply is
            // already in place when the caller receives it.
            await new UfxFunction {
                FunctionNo = UFTFunctionKey.FUNC_SECU_OF_SPLIT,
                PackerHandler = packer => {
                    // These nine declarations fix the request layout; the AddValue calls below
                    // follow exactly this order, so a field added, removed or moved here needs the
                    // same change in the value list.
                    packer.AddField((T2FieldFactory.FIELD_OP_ENTRUST_WAY.Name), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_OP_STATION.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_BRANCH_NO.Name), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_CLIENT_ID.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_FUND_ACCOUNT.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_PASSWORD.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_EXCHANGE_TYPE.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_STOCK_CODE.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_ENTRUST_AMOUNT.Name), T2PackerFieldType.I, 16000000, 4);

                    // Values are supplied positionally, one per declared field and in the same
                    // order; BranchNo and EntrustAmount line up with the two fields declared with
                    // type I.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                },
                UnPackerHandler = unpacker => {
                    // Only the entrust number is taken from the answer; no other member of
                    // Response is set by this method.
                    reply.Response.EntrustNo = unpacker.GetStr(T2FieldFactory.FIELD_ENTRUST_NO.Name);
                },
                ExceptionHandler = ex => {
                    // Only the exception message is kept, and this handler does not rethrow, so an
                    // error reported here reaches the caller through the returned reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 份额转换申请
        /// </summary>
        public async Task<Reply<EntrustResponse>> FundTrans(AHFundTransRequest request)
        {
            // Same shape as FundSplit; the reply is again shared by the callbacks and returned
            // after Call completes.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            // Differs from FundSplit only in its function number and in carrying one extra request
            // field, TransCode.
            await new UfxFunction {
                FunctionNo = UFTFunctionKey.FUNC_SECU_OF_TRANS,
                PackerHandler = packer => {
                    packer.AddField((T2FieldFactory.FIELD_OP_ENTRUST_WAY.Name), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_OP_STATION.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_BRANCH_NO.Name), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_CLIENT_ID.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_FUND_ACCOUNT.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_PASSWORD.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_EXCHANGE_TYPE.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_STOCK_CODE.Name), T2PackerFieldType.S, 16000000, 4);
                    // TransCode sits between stock code and amount, making ten fields; its value
                    // must be added at the same position below.
                    packer.AddField((T2FieldFactory.FIELD_TRANS_CODE.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_ENTRUST_AMOUNT.Name), T2PackerFieldType.I, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // Kept after StockCode and before EntrustAmount to match the declaration order
                    // above.
                    packer.AddValue(request.TransCode);
                    packer.AddValue(request.EntrustAmount);
                },
                UnPackerHandler = unpacker => {
                    // As in FundSplit, the entrust number is the only value read back.
                    reply.Response.EntrustNo = unpacker.GetStr(T2FieldFactory.FIELD_ENTRUST_NO.Name);
                },
                ExceptionHandler = ex => {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 合拆量查询
        /// </summary>
        public async Task<Reply<LOFMergeSplitAmountQryResponse>> LOFMergeSplitAmountQry(LOFMergeSplitAmountQryRequest request)
        {
            // Sends eight identifying fields for one security and reads back three amounts; no
            // quantity is sent in this request.
            Reply<LOFMergeSplitAmountQryResponse> reply = new Reply<LOFMergeSplitAmountQryResponse>();
            await new UfxFunction {
                FunctionNo = UFTFunctionKey.FUNC_EXTCBP_LOF_MERGESPLIT_AMOUNT_GET,
                PackerHandler = packer => {
                    // This layout puts client id before station and password before fund account,
                    // unlike the two methods above; the values below use this same order, so a
                    // layout copied from another method needs its value order copied with it.
                    packer.AddField((T2FieldFactory.FIELD_OP_ENTRUST_WAY.Name), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_CLIENT_ID.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_OP_STATION.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_BRANCH_NO.Name), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_PASSWORD.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_FUND_ACCOUNT.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_EXCHANGE_TYPE.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_STOCK_CODE.Name), T2PackerFieldType.S, 16000000, 4);

                    // Values follow this method's own declaration order, not the order used by
                    // FundSplit or FundTrans.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                },
                UnPackerHandler = unpacker => {
                    // The three amounts are read from the unpacker's current row with no loop and
                    // no call to Next, so only that one row is used.
                    LOFMergeSplitAmountQryResponse response = reply.Response;
                    response.MergeAmount = unpacker.GetInt(T2FieldFactory.FIELD_MERGE_AMOUNT.Name);
                    response.SplitAmount = unpacker.GetInt(T2FieldFactory.FIELD_SPLIT_AMOUNT.Name);
                    response.EnableAmount = unpacker.GetInt(T2FieldFactory.FIELD_ENABLE_AMOUNT.Name);
                },
                ExceptionHandler = ex => {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 场内份额委托查询
        /// </summary>
        public async Task<Reply<AHFundEntrustQryResponse>> AHFundEntrustQry(AHFundEntrustQryRequest request)
        {
            // Unlike the other three methods, results go into reply.Result as a list with one
            // entry per returned row, not into reply.Response.
            Reply<AHFundEntrustQryResponse> reply = new Reply<AHFundEntrustQryResponse>();
            await new UfxFunction {
                FunctionNo = UFTFunctionKey.FUNC_SECU_AFOF_ENTRUST_QRY,
                PackerHandler = packer => {
                    packer.AddField((T2FieldFactory.FIELD_OP_ENTRUST_WAY.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_OP_STATION.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_BRANCH_NO.Name), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_CLIENT_ID.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_FUND_ACCOUNT.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_PASSWORD.Name), T2PackerFieldType.S, 16000000, 4);
                    // PositionStr and RequestNum are passed through from the request unchanged;
                    // the shown code applies no default or check to either.
                    packer.AddField((T2FieldFactory.FIELD_POSITION_STR.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_REQUEST_NUM.Name), T2PackerFieldType.I, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker => {
                    // The list is fetched from the reply once and rows are appended to it, so this
                    // local and reply.Result refer to the same list.
                    List<AHFundEntrustQryResponse> result = reply.Result;
                    // Each pass reads the current row and then advances; if the answer has no
                    // rows, IsEOF is already true, the body never runs and nothing is added.
                    while(!unpacker.IsEOF){
                        // Each row becomes a new entity with 25 properties read by field name; the
                        // getter used (GetStr, GetInt, GetDouble or GetChar) sets the C# type each
                        // property receives.
                        var response_entity = new AHFundEntrustQryResponse{
                            EntrustNo  = unpacker.GetStr(T2FieldFactory.FIELD_ENTRUST_NO.Name),
                            AllotNo  = unpacker.GetStr(T2FieldFactory.FIELD_ALLOT_NO.Name),
                            BranchNo  = unpacker.GetInt(T2FieldFactory.FIELD_BRANCH_NO.Name),
                            BusinessAmount  = unpacker.GetInt(T2FieldFactory.FIELD_ORDER_TYPE.Name),
                            BusinessBalance  = unpacker.GetDouble(T2FieldFactory.FIELD_BALANCE.Name),
                            BusinessFlag  = unpacker.GetInt(T2FieldFactory.FIELD_BUSINESS_FLAG.Name),
                            BusinessName  = unpacker.GetStr(T2FieldFactory.FIELD_BUSINESS_NAME.Name),
                            ClientId  = unpacker.GetStr(T2FieldFactory.FIELD_CLIENT_ID.Name),
                            CurrDate  = unpacker.GetInt(T2FieldFactory.FIELD_CURR_DATE.Name),
                            CurrTime  = unpacker.GetInt(T2FieldFactory.FIELD_CURR_TIME.Name),
                            Discount  = unpacker.GetDouble(T2FieldFactory.FIELD_DISCOUNT.Name),
                            EntrustAmount  = unpacker.GetInt(T2FieldFactory.FIELD_ENTRUST_AMOUNT.Name),
                            EntrustBalance  = unpacker.GetDouble(T2FieldFactory.FIELD_BALANCE.Name),
                            EntrustStatus  = unpacker.GetChar(T2FieldFactory.FIELD_ENTRUST_STATUS.Name),
                            ExchangeType  = unpacker.GetStr(T2FieldFactory.FIELD_EXCHANGE_TYPE.Name),
                            Fare  = unpacker.GetDouble(T2FieldFactory.FIELD_FARE.Name),
                            FundAccount  = unpacker.GetStr(T2FieldFactory.FIELD_FUND_ACCOUNT.Name),
                            ReportTime  = unpacker.GetInt(T2FieldFactory.FIELD_REPORT_TIME.Name),
                            ReturnCode  = unpacker.GetStr(T2FieldFactory.FIELD_RETURN_CODE.Name),
                            ReturnInfo  = unpacker.GetStr(T2FieldFactory.FIELD_RETURN_INFO.Name),
                            StockAccount  = unpacker.GetStr(T2FieldFactory.FIELD_STOCK_ACCOUNT.Name),
                            StockCode  = unpacker.GetStr(T2FieldFactory.FIELD_STOCK_CODE.Name),
                            StockName  = unpacker.GetStr(T2FieldFactory.FIELD_STOCK_NAME.Name),
                            TransCode  = unpacker.GetStr(T2FieldFactory.FIELD_TRANS_CODE.Name),
                            PositionStr  = unpacker.GetStr(T2FieldFactory.FIELD_POSITION_STR.Name),
                        };
                        // The entity is added before the cursor moves, so entries appear in the
                        // list in the same order the answer delivers its rows.
                        result.Add(response_entity);
                        // The loop depends on this call to move toward the end of the data;
                        // removing it would keep the loop on the current row.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => {
                    // This handler does not clear reply.Result, so any rows added before the error
                    // was reported stay on the reply alongside the message.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The reply is returned whether the call filled the list, left it empty or recorded an
            // error.
            return reply;
        }
    }
}
