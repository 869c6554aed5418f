/*
 * Wraps back-end calls for algorithmic schemes, strategy-account settings and margin-trading
 * orders as methods of the partial PTradeApi class. Each method builds a UfxFunction bound to
 * SysNodeId and gives it a PackerHandler. In every inline handler, that handler first declares all
 * request fields (the signature first) and then adds values in the same order. Most methods await
 * CallAsyncAwait, wrap the outcome with Reply<T>.New and, only on a zero ErrorCode, read result
 * set 0 into either a list or a single object that each later row overwrites. The private Pack
 * helpers turn lists into standalone packed datasets, which fields declared as Dataset take as a
 * single value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        #region 方案撤单

        /// <summary>
        /// Sends function 5180996 with the scheme id, algo order id, market, submitted count and a
        /// dataset of detail rows. Every row takes the one MarketNoItem and BsFlag from the
        /// request. The reply carries one SchemeDetailCancelStatus per returned row. Response is
        /// assigned only when ErrorCode is zero. In that case the status list stays null when
        /// result set 0 has no rows.
        /// </summary>
        public async Task<Reply<SchemeDetailCancelResponse>> SchemeDetailCancel(SchemeDetailCancelRequest request)
        {
            // The handler is a lambda, so request values are read only when UfxFunction invokes
            // it, not when this object is built.
            var function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 5180996,
                PackerHandler = packer =>
                {
                    // Declarations and values are matched by position: the n-th AddValue below
                    // fills the n-th AddField here. Adding a field means adding its value at the
                    // same index, or every later value shifts into the wrong field.
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    // The wire field SchemeId is filled from request.SchemeCode, so the packed
                    // name and the request property differ.
                    packer.AddField("SchemeId", UfxField.Integer, 16000000, 1);
                    packer.AddField("AlgoOrdid", UfxField.Integer, 16000000, 1);
                    packer.AddField("MarketNo", UfxField.Character, 16000000, 1);
                    packer.AddField("SubmittedNumber", UfxField.Integer, 16000000, 1);
                    // The dataset field takes a single packed value, produced by PackLongCharKeys,
                    // which declares the dataset's own columns and carries its rows.
                    packer.AddField("SchemeDetailCancelItem", UfxField.Dataset, 16000000, 1);
                    // The signature value fills the Signature.queryParam field declared first.
                    // Each handler in this file opens with this same pair.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.SchemeCode);
                    packer.AddValue(request.AlgoOrdId);
                    packer.AddValue(request.MarketNo);
                    packer.AddValue(request.SubmittedNumber);
                    // Each detail code is a number. The request starts with an empty list, which
                    // gives a dataset with its columns and no rows.
                    packer.AddValue(PackLongCharKeys(request.SchemeInsCodes.ConvertAll(long.Parse), (char)request.MarketNoItem, request.BsFlag));
                },
            };

            // Awaits the round trip. The reply is then built from result, and the steps below only
            // add a response or a parse error to it.
            var result = await function.CallAsyncAwait();
            // Reply.New receives the raw result, so the error code and message seen by callers
            // come from it and not from this method.
            var reply = Reply<SchemeDetailCancelResponse>.New(result);
            // Starting with a null list means a successful call with zero rows returns a response
            // whose list is null, not empty. Callers must test for null before Count.
            SchemeDetailCancelResponse response = new SchemeDetailCancelResponse() { SchemeDetailCancelStatusOBJ = null };
            // Only a zero ErrorCode reads the payload. For any other code this method returns the
            // reply without assigning Response.
            if (result.ErrorCode == 0)
            {
                // A zero error code with no response data or no result sets still counts as a
                // failure. SetError records the parse-failure message, yet Response is still
                // assigned afterwards.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // The record count of the first result set alone decides whether the list is
                    // created. Any further result sets are not read by this method.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.SchemeDetailCancelStatusOBJ = new List<SchemeDetailCancelStatus>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        // Each MoveNext that returns true yields one item. For example, three rows
                        // give three statuses in the order the result set returns them.
                        while (datasets.MoveNext())
                        {
                            // Columns are read with typed getters: SchemeBatchNo as long, MarketNo
                            // as char, RetCode as int. Each detail carries its own RetCode and
                            // RetMsg, separate from result.ErrorCode for the whole call.
                            var item = new SchemeDetailCancelStatus
                            {
                                SchemeBatchNo = datasets.GetLong("SchemeBatchNo"),
                                StockCode = datasets.GetString("StockCode"),
                                MarketNo = datasets.GetChar("MarketNo"),
                                CancelStatus = datasets.GetString("CancelStatus"),
                                RetCode = datasets.GetInt("RetCode"),
                                RetMsg = datasets.GetString("RetMsg"),
                            };
                            // Items are appended in row order, so list index n matches row n of
                            // the result set.
                            response.SchemeDetailCancelStatusOBJ.Add(item);
                        }
                    }
                }

                // Response is set both on success and after SetError, so a reply can hold an error
                // and a response object with a null list together.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// Same reply handling as SchemeDetailCancel, but it uses function 5180998 and packs
        /// AccountCode, StockAccount and BrokerNo ahead of the scheme fields. The detail rows come
        /// from SchemeDetailCancelObjs. Each row carries its own batch number, stock code and
        /// market, instead of one market and flag repeated for all rows.
        /// </summary>
        public async Task<Reply<SchemeDetailCancelResponse>> SchemeDetailCancelH5(SchemeDetailCancelRequest request)
        {
            var function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 5180998,
                PackerHandler = packer =>
                {
                    // Nine fields are declared here and nine values follow in the same order. The
                    // three account fields sit between the signature and SchemeId, so moving one
                    // of them means moving its value too.
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("AccountCode", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("SchemeId", UfxField.Integer, 16000000, 1);
                    packer.AddField("AlgoOrdid", UfxField.Integer, 16000000, 1);
                    packer.AddField("MarketNo", UfxField.Character, 16000000, 1);
                    packer.AddField("SubmittedNumber", UfxField.Integer, 16000000, 1);
                    // This dataset's rows are built by PackSchemeDetailCancelObjs. A null
                    // SchemeDetailCancelObjs makes that helper return null, which then becomes
                    // this field's value.
                    packer.AddField("SchemeDetailCancelItem", UfxField.Dataset, 16000000, 1);
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.BrokerNo);
                    // As in SchemeDetailCancel, the SchemeId field takes request.SchemeCode.
                    packer.AddValue(request.SchemeCode);
                    packer.AddValue(request.AlgoOrdId);
                    packer.AddValue(request.MarketNo);
                    packer.AddValue(request.SubmittedNumber);
                    // One row per detail, each naming its scheme, stock and market.
                    packer.AddValue(PackSchemeDetailCancelObjs(request.SchemeDetailCancelObjs));
                },
            };

            // Awaited the same way as the non-H5 call. Everything after this point mirrors that
            // method's parsing.
            var result = await function.CallAsyncAwait();
            var reply = Reply<SchemeDetailCancelResponse>.New(result);
            // The list stays null unless result set 0 has at least one row.
            SchemeDetailCancelResponse response = new SchemeDetailCancelResponse() { SchemeDetailCancelStatusOBJ = null };
            // Non-zero ErrorCode skips parsing and leaves Response unassigned here.
            if (result.ErrorCode == 0)
            {
                // Missing data or result sets give the parse-failure error, while Response is
                // still set below.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is inspected.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.SchemeDetailCancelStatusOBJ = new List<SchemeDetailCancelStatus>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        // One status per row, appended in the order MoveNext yields them.
                        while (datasets.MoveNext())
                        {
                            // The same six columns and getters as in SchemeDetailCancel, so both
                            // variants return identically shaped statuses.
                            var item = new SchemeDetailCancelStatus
                            {
                                SchemeBatchNo = datasets.GetLong("SchemeBatchNo"),
                                StockCode = datasets.GetString("StockCode"),
                                MarketNo = datasets.GetChar("MarketNo"),
                                CancelStatus = datasets.GetString("CancelStatus"),
                                RetCode = datasets.GetInt("RetCode"),
                                RetMsg = datasets.GetString("RetMsg"),
                            };
                            response.SchemeDetailCancelStatusOBJ.Add(item);
                        }
                    }
                }

                // Assigned after both the success and the parse-error branch.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// Builds a standalone three-column dataset: SchemeBatchNo as long, MarketNo as char and
        /// BsFlag as char, with one row per key. The market and flag are repeated on every row. For
        /// example, keys [7, 8] with market 'a' and flag 'b' give rows (7,'a','b') and (8,'a','b').
        /// A null list returns null before any packer is taken. An empty list gives the columns
        /// with no rows.
        /// </summary>
        byte[] PackLongCharKeys(List<long> request, char marketNoItem, char bsFlag)
        {
            if (request == null)
                return null;
            // The packer comes from UcfContext.T2 and is handed back through ReleaseT2Packer once
            // its bytes have been read.
            var packer = UcfContext.T2.GetT2Packer(2);
            // BeginPack and EndPack bracket the column declarations and rows that make up this one
            // dataset.
            packer.BeginPack();
            // All columns are declared before any row is added. Each loop pass then adds exactly
            // three values, filling the columns left to right.
            packer.AddField("SchemeBatchNo", UfxField.Long, 16000000, 4);
            packer.AddField("MarketNo", UfxField.Character, 16000000, 4);
            packer.AddField("BsFlag", UfxField.Character, 16000000, 4);
            foreach (var obj in request)
            {
                // Values go in column order: key, then market, then flag. Reordering these calls
                // would put values under the wrong column.
                packer.AddValue(obj);
                packer.AddValue(marketNoItem);
                packer.AddValue(bsFlag);
            }

            // EndPack closes the pack before PackerBuffer is read.
            packer.EndPack();
            // The bytes are taken before ReleaseT2Packer, so they come from this pack while the
            // packer is still held here.
            var packedBytes = packer.PackerBuffer;
            UcfContext.T2.ReleaseT2Packer(packer);
            return packedBytes;
        }

        /// <summary>
        /// Builds a two-column dataset: SchemeBatchNo as long and MarketNo as string, with one row
        /// per string. The single long goes into every row. For example, ["x", "y"] with 5 gives
        /// rows (5,"x") and (5,"y"). The parameter moneyOut is what fills SchemeBatchNo. A null
        /// list returns null, and an empty list gives the columns only.
        /// </summary>
        byte[] PackStringsWithLong(List<string> request, long moneyOut)
        {
            if (request == null)
                return null;
            var packer = UcfContext.T2.GetT2Packer(2);
            packer.BeginPack();
            packer.AddField("SchemeBatchNo", UfxField.Long, 16000000, 4);
            packer.AddField("MarketNo", UfxField.String, 16000000, 4);
            foreach (var obj in request)
            {
                // The long comes first because SchemeBatchNo is the first declared column.
                packer.AddValue(moneyOut);
                packer.AddValue(obj);
            }

            packer.EndPack();
            var packedBytes = packer.PackerBuffer;
            UcfContext.T2.ReleaseT2Packer(packer);
            return packedBytes;
        }

        /// <summary>
        /// Builds a three-column dataset with one row per SchemeDetailCancelObj: SchemeBatchNo as
        /// long, StockCode and MarketNo as strings. MarketNo is a string here but a char in
        /// PackLongCharKeys, so the two detail-cancel variants send the market in different types.
        /// A null list returns null, and an empty list gives the columns only.
        /// </summary>
        byte[] PackSchemeDetailCancelObjs(List<SchemeDetailCancelObj> request)
        {
            if (request == null)
                return null;
            var packer = UcfContext.T2.GetT2Packer(2);
            packer.BeginPack();
            packer.AddField("SchemeBatchNo", UfxField.Long, 16000000, 4);
            packer.AddField("StockCode", UfxField.String, 16000000, 4);
            packer.AddField("MarketNo", UfxField.String, 16000000, 4);
            foreach (var obj in request)
            {
                // Each object adds its three values in declared column order.
                packer.AddValue(obj.SchemeBatchNo);
                packer.AddValue(obj.StockCode);
                packer.AddValue(obj.MarketNo);
            }

            packer.EndPack();
            var packedBytes = packer.PackerBuffer;
            UcfContext.T2.ReleaseT2Packer(packer);
            return packedBytes;
        }

        /// <summary>
        /// Builds a four-column dataset with one row per QueryAlgoOpenSetResponse: CreateDate as
        /// integer, then MarketNo, ReportCode and StrategyId as strings. The response type serves
        /// as the row type of a request dataset. A null list returns null, and an empty list gives
        /// the columns with no rows.
        /// </summary>
        byte[] PackAlgoOpenSetInfos(List<QueryAlgoOpenSetResponse> request)
        {
            if (request == null)
                return null;
            var packer = UcfContext.T2.GetT2Packer(2);
            packer.BeginPack();
            packer.AddField("CreateDate", UfxField.Integer, 16000000, 4);
            packer.AddField("MarketNo", UfxField.String, 16000000, 4);
            packer.AddField("ReportCode", UfxField.String, 16000000, 4);
            packer.AddField("StrategyId", UfxField.String, 16000000, 4);
            foreach (var obj in request)
            {
                // Four values per object, in the order the columns were declared.
                packer.AddValue(obj.CreateDate);
                packer.AddValue(obj.MarketNo);
                packer.AddValue(obj.ReportCode);
                packer.AddValue(obj.StrategyId);
            }

            packer.EndPack();
            var packedBytes = packer.PackerBuffer;
            UcfContext.T2.ReleaseT2Packer(packer);
            return packedBytes;
        }

        #endregion

        #region 方案下单/变更

        /// <summary>
        /// 方案下单
        /// </summary>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public int SchemeOrderAsync(SchemeOrderRequest request, int requestId)
        {
            // The field layout comes from PackSchemeOrder, which fills the packer for function
            // 5180999.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180999,
                // The per-stock path (AlgoBarService) sends the scheme order as the awaited one
                // does, its stocks with it; the answer comes back through UfxCallback.
                PackerHandler = packer => PackSchemeOrder(packer, request)
            };

            Reply<SchemeOrderResponse> reply = new Reply<SchemeOrderResponse>();

            // CallAsync starts the call with requestId and returns an int right away. This method
            // does not wait for or read the scheme-order answer, and it returns only that int to
            // the caller.
            int retCode = fun.CallAsync(requestId);

            return retCode;
        }

        /// <summary>
        /// 方案恢复/暂停
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SchemeRecoverOrPauseResponse>> SchemeRecoverOrPause(SchemeRecoverOrPauseRequest request)
        {
            // Sends function 5181237 for several schemes at once. SchemeId is a dataset packed
            // from SchemeCodes, and a single AlgoOrdid and a Status character from
            // SchemeOperateType apply to the whole call. The reply holds one PausedSchemeInfo per
            // returned row. Response is assigned only when ErrorCode is zero. When there are no
            // rows, the list stays null.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5181237,
                PackerHandler = packer =>
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    // Unlike the cancel and update calls, SchemeId here is declared as a Dataset,
                    // so it carries many scheme numbers in one field.
                    packer.AddField("SchemeId", UfxField.Dataset, 16000000, 1);
                    packer.AddField("AlgoOrdid", UfxField.Integer, 16000000, 1);
                    packer.AddField("Status", UfxField.Character, 16000000, 1);

                    packer.AddValue(Signature.FunctionSignature);
                    // A null SchemeCodes makes PackLongs return null, which becomes this field's
                    // value. An empty list sends a dataset with no rows.
                    packer.AddValue(PackLongs(request.SchemeCodes));
                    packer.AddValue(request.AlgoOrdid);
                    // Status is filled from SchemeOperateType, so the request property and the
                    // wire name differ.
                    packer.AddValue(request.SchemeOperateType);
                }
            };

            var result = await fun.CallAsyncAwait();
            var reply = Reply<SchemeRecoverOrPauseResponse>.New(result);
            // The list starts null and is created only when result set 0 has rows.
            SchemeRecoverOrPauseResponse response = new SchemeRecoverOrPauseResponse() { PauseReCntOBJ = null };
            // Non-zero ErrorCode returns the reply without a Response from this method.
            if (result.ErrorCode == 0)
            {
                // Zero error code but no data still ends with the parse-failure error set.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.PauseReCntOBJ = new List<PausedSchemeInfo>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // The column names read here do not match the properties they fill:
                            // SchemeId comes from "CrossMarketStran", AlgoOrdid from
                            // "StockAccount", Status from "TimeLimitIns" and UpdateTime from
                            // "VarifyCode". All are read as int. When changing either side, keep
                            // these pairs together, because the property names do not show which
                            // column feeds them.
                            var item = new PausedSchemeInfo
                            {
                                SchemeId = datasets.GetInt("CrossMarketStran"),
                                AlgoOrdid = datasets.GetInt("StockAccount"),
                                Status = datasets.GetInt("TimeLimitIns"),
                                UpdateTime = datasets.GetInt("VarifyCode"),
                                RetCode = datasets.GetInt("RetCode"),
                                RetMsg = datasets.GetString("RetMsg"),
                            };
                            // One PausedSchemeInfo per row, in result-set order.
                            response.PauseReCntOBJ.Add(item);
                        }
                    }
                }

                // Assigned after both the parse-error and the success branch.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// Builds a one-column dataset named SchemeBatchNo with one row per long. For example, [3,
        /// 4] gives two rows holding 3 and 4. A null list returns null before a packer is taken. An
        /// empty list gives the column with no rows.
        /// </summary>
        byte[] PackLongs(List<long> request)
        {
            if (request == null)
                return null;
            var packer = UcfContext.T2.GetT2Packer(2);
            packer.BeginPack();
            packer.AddField("SchemeBatchNo", UfxField.String, 16000000, 4);
            foreach (var obj in request)
            {
                // One value per row, because only one column is declared.
                packer.AddValue(obj);
            }

            // The pack is closed and its bytes read before the packer goes back to UcfContext.T2.
            packer.EndPack();
            var packedBytes = packer.PackerBuffer;
            UcfContext.T2.ReleaseT2Packer(packer);
            return packedBytes;
        }

        /// <summary>
        /// 方案变更
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SchemeOrderResponse>> SchemeUpdate(SchemeUpdateRequest request)
        {
            // Sends a scheme change through function 5180997: the scheme id, the algo order id, an
            // integer OperateType, a parameter string and a packed stock dataset. The reply reuses
            // SchemeOrderResponse and fills its OperationErrorInfoOBJ with one entry per returned
            // row. The list stays null when no rows come back.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180997,
                PackerHandler = packer =>
                {
                    // Six fields are declared, and six values follow in the same order.
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("SchemeId", UfxField.Integer, 16000000, 1);
                    packer.AddField("AlgoOrdid", UfxField.Integer, 16000000, 1);
                    packer.AddField("OperateType", UfxField.Integer, 16000000, 1);
                    // The changed parameters and stocks, under the names SchemeOrder packs them by.
                    packer.AddField("48504", UfxField.String, 16000000, 1);
                    packer.AddField("50988", UfxField.Dataset, 16000000, 1);

                    // For SchemeId, a null request.SchemeId falls back to SchemeCode.ToString().
                    // For example, SchemeId null and SchemeCode 42 send "42". Any non-null
                    // SchemeId, even an empty string, is sent unchanged.
                    packer.AddValue(Signature.FunctionSignature);
                    // The modify dialogs name the scheme by its code.
                    packer.AddValue(request.SchemeId ?? request.SchemeCode.ToString());
                    packer.AddValue(request.AlgoOrdid);
                    packer.AddValue(request.OperateType);
                    // BuildParamString fills the string field and PackSchemeStocks fills the
                    // dataset field, in that order, matching the last two declarations.
                    packer.AddValue(BuildParamString(request.StrategyParams));
                    packer.AddValue(PackSchemeStocks(request.SchemeStocks));
                }
            };

            var result = await fun.CallAsyncAwait();
            var reply = Reply<SchemeOrderResponse>.New(result);
            // OperationErrorInfoOBJ stays null unless result set 0 has at least one row.
            SchemeOrderResponse response = new SchemeOrderResponse() { OperationErrorInfoOBJ = null };
            // Non-zero ErrorCode returns the reply without setting Response here.
            if (result.ErrorCode == 0)
            {
                // A zero code with no result sets is still reported as a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only the first result set is examined.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.OperationErrorInfoOBJ = new List<OperationErrorInfo>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // SchemeId and AlgoOrdid are read from the "CrossMarketStran" and
                            // "StockAccount" columns, the same pairing SchemeRecoverOrPause uses.
                            // Both are read with GetInt.
                            var item = new OperationErrorInfo
                            {
                                SchemeId = datasets.GetInt("CrossMarketStran"),
                                AlgoOrdid = datasets.GetInt("StockAccount"),
                                RetCode = datasets.GetInt("RetCode"),
                                RetMsg = datasets.GetString("RetMsg"),
                            };
                            // Entries are appended in row order.
                            response.OperationErrorInfoOBJ.Add(item);
                        }
                    }
                }

                // Response is assigned on success and after a parse error alike.
                reply.Response = response;
            }

            return reply;
        }

        #endregion

        #region 策略账户信息查询接口

        /// <summary>
        /// 查委托方案记录查询（查当日）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<QueryHisSchemeInfoResponse>> QueryHisSchemeInfos(QueryHisSchemeInfoRequest request) => QueryHisSchemeInfo(request);

        /// <summary>
        /// 查当日委托方案成交明细查询（查当日）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<QueryHisSchemeDetailInfoResponse>> QueryHisSchemeDetailInfos(
            QueryHisSchemeDetailInfoRequest request) => QueryHisSchemeDetailInfoAsync(request);

        #endregion

        #region 账户信息查询接口

        /// <summary>
        /// 查询账户自成交比率
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<QueryAccountProfitResponse>> QueryAccountProfit(QueryAccountProfitRequest request)
        {
            // Sends function 5181000 with the account identity and the full set of amount and
            // ratio fields from the request. It reads back only SelfTradeSelfProportion,
            // TotalCancelRatio, AlgoselfFailRatio and RetMessage. When several rows return, each
            // row replaces the previous response, so three rows leave the third row's values.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5181000,
                PackerHandler = delegate (IT2Packer packer)
                {
                    // This handler uses the two-argument AddField overload, unlike the
                    // four-argument calls elsewhere in this file. Seventeen fields are declared,
                    // signature included, and seventeen values follow in the same order.
                    packer.AddField(Signature.queryParam, UfxField.String);
                    packer.AddField("AccountCode", UfxField.String);
                    packer.AddField("StockAccount", UfxField.String);
                    packer.AddField("BrokerNo", UfxField.String);
                    packer.AddField("Department", UfxField.Integer);
                    packer.AddField("EntrustAmount", UfxField.Integer);
                    packer.AddField("EntrustSelfAmount", UfxField.Integer);
                    packer.AddField("BusinessAmount", UfxField.Integer);
                    packer.AddField("BusinessSelfAmount", UfxField.Integer);
                    packer.AddField("W5DayBusinessAmount", UfxField.Integer);
                    packer.AddField("W5DayAvgBwsinessAmount", UfxField.Integer);
                    packer.AddField("W5DaySelfBusinessAmount", UfxField.Integer);
                    packer.AddField("SelfTradeSelfProportion", UfxField.Integer);
                    packer.AddField("TotalCancelRatio", UfxField.Integer);
                    packer.AddField("AlgoAmount", UfxField.Integer);
                    packer.AddField("Algoself_amount", UfxField.Integer);
                    packer.AddField("AlgoselfFailRatio", UfxField.Integer);
                    // Values mirror the declarations one for one, starting with the signature.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.Department);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustSelfAmount);
                    packer.AddValue(request.BusinessAmount);
                    packer.AddValue(request.BusinessSelfAmount);
                    packer.AddValue(request.W5DayBusinessAmount);
                    packer.AddValue(request.W5DayAvgBwsinessAmount);
                    packer.AddValue(request.W5DaySelfBusinessAmount);
                    packer.AddValue(request.SelfTradeSelfProportion);
                    packer.AddValue(request.TotalCancelRatio);
                    packer.AddValue(request.AlgoAmount);
                    packer.AddValue(request.Algoself_amount);
                    packer.AddValue(request.AlgoselfFailRatio);
                }
            };

            // Awaits the call, then parses as the other single-object queries do.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<QueryAccountProfitResponse>.New(result);
            // A fresh object rather than null, so a successful call with zero rows returns a
            // response with default property values.
            QueryAccountProfitResponse response = new QueryAccountProfitResponse();

            // On a non-zero ErrorCode the reply goes back without Response being set here.
            if (result.ErrorCode == 0)
            {
                // Missing response data sets the parse-failure error, yet the default response is
                // still assigned below.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is counted and read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row builds a new response and replaces the previous one. Only
                            // the last row survives, and properties not read here keep their
                            // defaults.
                            response = new QueryAccountProfitResponse
                            {
                                SelfTradeSelfProportion = datasets.GetInt("SelfTradeSelfProportion"),
                                TotalCancelRatio = datasets.GetInt("TotalCancelRatio"),
                                AlgoselfFailRatio = datasets.GetInt("AlgoselfFailRatio"),
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Set after both the error and success branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 策略密码同步
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AlgoBusSyncPasswordResponse>> AlgoBusSyncPassword(AlgoBusSyncPasswordRequest request)
        {
            // Sends function 5181002 with AccountCode, StockAccount, BrokerNo and two password
            // strings. The reply carries only RetMessage, taken from the last returned row. On
            // zero rows it is an empty response object.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5181002,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String);
                    packer.AddField("AccountCode", UfxField.String);
                    packer.AddField("StockAccount", UfxField.String);
                    packer.AddField("BrokerNo", UfxField.String);
                    // BusiPassword is declared before TradePassword, and the values below follow
                    // that order. Swapping the two AddValue calls would send each password under
                    // the other's name.
                    packer.AddField("BusiPassword", UfxField.String);
                    packer.AddField("TradePassword", UfxField.String);
                    // Six values for the six declared fields, starting with the signature.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.BusiPassword);
                    packer.AddValue(request.TradePassword);
                }
            };

            // Parsing after this point follows the single-object pattern: the last row wins.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<AlgoBusSyncPasswordResponse>.New(result);
            // A non-null default, so an empty result set still yields an object.
            AlgoBusSyncPasswordResponse response = new AlgoBusSyncPasswordResponse();

            // A non-zero ErrorCode skips parsing and leaves Response unset.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is reported as a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response. Only RetMessage is copied.
                            response = new AlgoBusSyncPasswordResponse
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Assigned after both the parse-error and success branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 查询策略前端委托编号
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<QueryAlgobusFrontIdResponse>> QueryAlgobusFrontId(QueryAlgobusFrontIdRequest request)
        {
            // Sends function 5180993 with StockAccount, BrokerNo and TransType. It reads back
            // FrontEntrustNo, DealCount and RetMessage as one object. If several rows come back,
            // only the last one's values remain.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180993,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String);
                    packer.AddField("StockAccount", UfxField.String);
                    packer.AddField("BrokerNo", UfxField.String);
                    packer.AddField("TransType", UfxField.String);
                    // Four values in declaration order, the signature first.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.TransType);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<QueryAlgobusFrontIdResponse>.New(result);
            // Stays a default object when a successful call returns no rows.
            QueryAlgobusFrontIdResponse response = new QueryAlgobusFrontIdResponse();
            // Non-zero ErrorCode leaves Response unassigned by this method.
            if (result.ErrorCode == 0)
            {
                // A zero code with no data still gets the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only the first result set counts.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Overwritten on every row, so the last row's numbers are returned.
                            response = new QueryAlgobusFrontIdResponse
                            {
                                FrontEntrustNo = datasets.GetInt("FrontEntrustNo"),
                                DealCount = datasets.GetInt("DealCount"),
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Set after both the parse-error and success paths.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 策略下撤合并
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AlgoEntrustWithdrawResponse>> AlgoEntrustWithdraw(AlgoEntrustWithdrawRequest request)
        {
            // Sends function 5180993 with ClassCode, BusType, BackType and a SchemeInfoItem
            // dataset built from AlgoEntrustWithdrawInfos. The reply holds one
            // AlgoEntrustWithdrawStatus per returned row. When no rows return, the list stays
            // null.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180993,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String);
                    packer.AddField("ClassCode", UfxField.String);
                    packer.AddField("BusType", UfxField.String);
                    packer.AddField("BackType", UfxField.String);
                    // This dataset field takes the packed bytes produced by
                    // PackAlgoEntrustWithdrawInfos as its single value.
                    packer.AddField("SchemeInfoItem", UfxField.Dataset);
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.ClassCode);
                    packer.AddValue(request.BusType);
                    packer.AddValue(request.BackType);
                    // PackAlgoEntrustWithdrawInfos iterates its list without a null guard, so
                    // AlgoEntrustWithdrawInfos must be non-null. An empty list packs the columns
                    // with no rows.
                    packer.AddValue(PackAlgoEntrustWithdrawInfos(request.AlgoEntrustWithdrawInfos));
                }
            };

            // Awaited, then parsed into a list.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<AlgoEntrustWithdrawResponse>.New(result);
            // The list starts null and is created only when rows exist.
            AlgoEntrustWithdrawResponse response = new AlgoEntrustWithdrawResponse { AlgoEntrustWithdrawObj = null};

            // On a non-zero ErrorCode the reply goes back without Response being set here.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is reported as a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is counted.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.AlgoEntrustWithdrawObj = new List<AlgoEntrustWithdrawStatus>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row returns both AlgoOrdid and OriginAlgoOrdid, the same pair
                            // of ids sent per row in the request dataset, alongside ReportCode and
                            // RetMessage.
                            var item = new AlgoEntrustWithdrawStatus
                            {
                                SchemeId = datasets.GetInt("SchemeId"),
                                SchemeInsSerialNo = datasets.GetInt("SchemeInsSerialNo"),
                                AlgoOrdid = datasets.GetInt("AlgoOrdid"),
                                OriginAlgoOrdid = datasets.GetInt("OriginAlgoOrdid"), 
                                ReportCode = datasets.GetString("ReportCode"),
                                RetMessage = datasets.GetString("RetMessage")
                            };
                            // Appended in row order.
                            response.AlgoEntrustWithdrawObj.Add(item);
                        }
                    }
                }

                // Assigned after both the parse-error and success branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// Builds a four-column dataset with one row per AlgoEntrustWithdrawInfo: SchemeId,
        /// SchemeInsSerialNo, AlgoOrdid and OriginAlgoOrdid, all declared as String. Unlike the
        /// other Pack helpers here, this one has no null check, so callers must pass a list. An
        /// empty list gives the columns with no rows.
        /// </summary>
        byte[] PackAlgoEntrustWithdrawInfos(List<AlgoEntrustWithdrawInfo> request)
        {
            var packer = UcfContext.T2.GetT2Packer(2);
            packer.BeginPack();
            packer.AddField("SchemeId", UfxField.String, 16000000, 4);
            packer.AddField("SchemeInsSerialNo", UfxField.String, 16000000, 4);
            packer.AddField("AlgoOrdid", UfxField.String, 16000000, 4);
            packer.AddField("OriginAlgoOrdid", UfxField.String, 16000000, 4);
            foreach (var obj in request)
            {
                // Four values per object, in declared column order.
                packer.AddValue(obj.SchemeId);
                packer.AddValue(obj.SchemeInsSerialNo);
                packer.AddValue(obj.AlgoOrdid);
                packer.AddValue(obj.OriginAlgoOrdid);
            }

            // The pack is closed and its bytes read before the packer is released.
            packer.EndPack();
            var packedBytes = packer.PackerBuffer;
            UcfContext.T2.ReleaseT2Packer(packer);
            return packedBytes;
        }

        /// <summary>
        /// 策略股票查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCode(
            QueryStrategyStockCodeRequest request)
        {
            // Sends function 2076 with ProductCode, filled from request.ProdCode. The reply
            // carries ProdCode, MarketNo and StockCodeList. StockCodeList is copied as a single
            // string exactly as returned. With several rows, only the last row's values remain.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 2076,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String);
                    packer.AddField("ProductCode", UfxField.String);
                    // Two values for the two declared fields.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.ProdCode);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<QueryStrategyStockCodeResponse>.New(result);
            // Default object kept when a successful call returns no rows.
            QueryStrategyStockCodeResponse response = new QueryStrategyStockCodeResponse();

            // A non-zero ErrorCode skips parsing.
            if (result.ErrorCode == 0)
            {
                // Missing data sets the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is inspected.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Overwritten per row, so the last row wins.
                            response = new QueryStrategyStockCodeResponse()
                            {
                                ProdCode = datasets.GetString("ProdCode"),
                                MarketNo = datasets.GetString("MarketNo"),
                                StockCodeList = datasets.GetString("StockCodeList"),
                            };
                        }
                    }
                }

                // Set on both the parse-error and success paths.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 策略浏览器自动登录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CYZTBrowserLoginResponse>> CYZTBrowserLogin(CYZTBrowserLoginRequest request)
        {
            // Sends function 5181009 with an Account field and a UfxParam string. Account is
            // filled from request.AccountCode, so the wire name and the property differ. Only
            // RetMessage is read back, from the last returned row.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5181009,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String);
                    packer.AddField("Account", UfxField.String);
                    packer.AddField("UfxParam", UfxField.String);
                    // Three values for the three declared fields.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.UfxParam);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<CYZTBrowserLoginResponse>.New(result);
            // A default object remains when no rows return.
            CYZTBrowserLoginResponse response = new CYZTBrowserLoginResponse();

            // A non-zero ErrorCode leaves Response unset here.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only the first result set is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new CYZTBrowserLoginResponse()
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 方案查询(开仓前)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<QueryAlgoOpenSetResponse>> QueryAlgoOpenSetInfos(QueryAlgoOpenSetRequest request)
        {
            // Sends function 5181008 with BrokerNo, StockAccount, StrategyId and BackType. It
            // returns a single QueryAlgoOpenSetResponse with the strategy's id, name, number,
            // market, report code and SetsText. When several rows return, only the last row's
            // values remain.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5181008,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("StrategyId", UfxField.String, 16000000, 1);
                    // BackType is declared as Character, while the other three request fields are
                    // strings.
                    packer.AddField("BackType", UfxField.Character, 16000000, 1);
                    // Five values in declaration order.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StrategyId);
                    packer.AddValue(request.BackType);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<QueryAlgoOpenSetResponse>.New(result);
            // Kept as a default object when no rows come back.
            QueryAlgoOpenSetResponse response = new QueryAlgoOpenSetResponse();

            // Non-zero ErrorCode returns without a Response from this method.
            if (result.ErrorCode == 0)
            {
                // A zero code with no data still gets the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // StrategyNo is the only column read as int; the rest are strings.
                            // Each row replaces the previous response.
                            response = new QueryAlgoOpenSetResponse()
                            {
                                StrategyId = datasets.GetString("StrategyId"),
                                StrategyName = datasets.GetString("StrategyName"),
                                StrategyNo = datasets.GetInt("StrategyNo"),
                                MarketNo = datasets.GetString("MarketNo"),
                                ReportCode = datasets.GetString("ReportCode"),
                                SetsText = datasets.GetString("SetsText")
                            };
                        }
                    }
                }

                // Set after both the error and success branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 修改方案参数(开盘前)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AlgoUpdateOpenSetResponse>> AlgoUpdateOpenSet(AlgoUpdateOpenSetRequest request)
        {
            // Sends function 5181012 with BrokerNo, StockAccount, StrategyId, SetsText and
            // BackType. SetsText has the same name as the column QueryAlgoOpenSetInfos reads. Only
            // RetMessage comes back, taken from the last returned row.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5181012,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("StrategyId", UfxField.String, 16000000, 1);
                    // SetsText is sent as one string field, placed between StrategyId and
                    // BackType.
                    packer.AddField("SetsText", UfxField.String, 16000000, 1);
                    packer.AddField("BackType", UfxField.Character, 16000000, 1);
                    // Six values matching the six declarations.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StrategyId);
                    packer.AddValue(request.SetsText);
                    packer.AddValue(request.BackType);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<AlgoUpdateOpenSetResponse>.New(result);
            // Default object kept for a successful call with no rows.
            AlgoUpdateOpenSetResponse response = new AlgoUpdateOpenSetResponse();

            // A non-zero ErrorCode skips parsing.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is counted.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new AlgoUpdateOpenSetResponse()
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券下单接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefStkLendResponse>> RefStkLend(RefStkLendRequest request)
        {
            // Sends function 5200055 with broker, stock account, credit id, asset number, market,
            // stock code, buy/sell flag, close type, amount, and a price with lower and upper
            // bounds. RefRefApplySlo packs the same twelve fields in the same order and differs
            // only in its function number and reply type. Only RetMessage is read back, from the
            // last row.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200055,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("CreditId", UfxField.String, 16000000, 1);
                    // AssetNo and BusinessAmount are the integer fields. MarketNo, StockBsFlag and
                    // CloseType go as strings.
                    packer.AddField("AssetNo", UfxField.Integer, 16000000, 1);
                    packer.AddField("MarketNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockCode", UfxField.String, 16000000, 1);
                    packer.AddField("StockBsFlag", UfxField.String, 16000000, 1);
                    packer.AddField("CloseType", UfxField.String, 16000000, 1);
                    packer.AddField("BusinessAmount", UfxField.Integer, 16000000, 1);
                    // EntrustPrice and its two bounds are declared as Float.
                    packer.AddField("EntrustPrice", UfxField.Float, 16000000, 1);
                    packer.AddField("EntrustLbound", UfxField.Float, 16000000, 1);
                    packer.AddField("EntrustUbound", UfxField.Float, 16000000, 1);
                    // Thirteen values, the signature first, in declaration order.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.CreditId);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.MarketNo);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.StockBsFlag);
                    packer.AddValue(request.CloseType);
                    packer.AddValue(request.BusinessAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustLbound);
                    packer.AddValue(request.EntrustUbound);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefStkLendResponse>.New(result);
            // Kept as a default object when a successful call returns no rows.
            RefStkLendResponse response = new RefStkLendResponse();

            // A non-zero ErrorCode leaves Response unassigned here.
            if (result.ErrorCode == 0)
            {
                // Missing data sets the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new RefStkLendResponse()
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Set after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券下单接口-融券卖出申报功能
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplySloResponse>> RefRefApplySlo(RefApplySloRequest request)
        {
            // Sends function 5200057 with the same twelve fields and the same order as RefStkLend.
            // A change to one field list should be checked against the other. Only RetMessage is
            // returned, from the last row.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200057,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("CreditId", UfxField.String, 16000000, 1);
                    packer.AddField("AssetNo", UfxField.Integer, 16000000, 1);
                    packer.AddField("MarketNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockCode", UfxField.String, 16000000, 1);
                    packer.AddField("StockBsFlag", UfxField.String, 16000000, 1);
                    packer.AddField("CloseType", UfxField.String, 16000000, 1);
                    packer.AddField("BusinessAmount", UfxField.Integer, 16000000, 1);
                    packer.AddField("EntrustPrice", UfxField.Float, 16000000, 1);
                    packer.AddField("EntrustLbound", UfxField.Float, 16000000, 1);
                    packer.AddField("EntrustUbound", UfxField.Float, 16000000, 1);
                    // Values in the declared order, signature first.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.CreditId);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.MarketNo);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.StockBsFlag);
                    packer.AddValue(request.CloseType);
                    packer.AddValue(request.BusinessAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustLbound);
                    packer.AddValue(request.EntrustUbound);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefApplySloResponse>.New(result);
            // A default object remains when no rows return.
            RefApplySloResponse response = new RefApplySloResponse();

            // A non-zero ErrorCode skips parsing.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new RefApplySloResponse()
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券下单接口-申请买入功能
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyExtResponse>> RefRefApplyExt(RefApplyExtRequest request)
        {
            // Sends function 5200061 with StockAccount, BrokerNo, CreditId and an integer
            // BusinessCount. Here StockAccount comes before BrokerNo, the reverse of the
            // order-entry calls above. Only RetMessage is returned, from the last row.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200061,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("CreditId", UfxField.String, 16000000, 1);
                    packer.AddField("BusinessCount", UfxField.Integer, 16000000, 1);
                    // Five values in the same order as the declarations above.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.CreditId);
                    packer.AddValue(request.BusinessCount);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefApplyExtResponse>.New(result);
            // A default object remains on zero rows.
            RefApplyExtResponse response = new RefApplyExtResponse();

            // A non-zero ErrorCode leaves Response unset.
            if (result.ErrorCode == 0)
            {
                // Missing data gives the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new RefApplyExtResponse()
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券下单接口-融资归还
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyReturnResponse>> RefRefApplyReturn(RefApplyReturnRequest request)
        {
            // Sends function 5200068 with the same four fields and order as RefRefApplyExt:
            // StockAccount, BrokerNo, CreditId and BusinessCount. Only RetMessage comes back, from
            // the last returned row.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200068,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("CreditId", UfxField.String, 16000000, 1);
                    packer.AddField("BusinessCount", UfxField.Integer, 16000000, 1);
                    // Five values matching the declarations.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.CreditId);
                    packer.AddValue(request.BusinessCount);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefApplyReturnResponse>.New(result);
            // Kept as a default object when no rows return.
            RefApplyReturnResponse response = new RefApplyReturnResponse();

            // A non-zero ErrorCode skips parsing.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is counted.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new RefApplyReturnResponse()
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券下单接口-融券归还功能
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefLendWithdrawResponse>> RefStkWithdraw(RefLendWithdrawRequest request)
        {
            // Sends function 5200068 with StockAccount, BrokerNo and CreditId, followed by a
            // StockReturnobj dataset taken from request.RefWithdrawObj. The reply carries only
            // RetMessage, from the last returned row.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200068,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("CreditId", UfxField.String, 16000000, 1);
                    // The dataset value is request.RefWithdrawObj, an already packed dataset passed
                    // to AddValue as is. Unlike the other dataset calls here, it does not go through
                    // a Pack helper.
                    packer.AddField("StockReturnobj", UfxField.Dataset, 16000000, 1);
                    // Five values: signature, three account fields, then the dataset.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.CreditId);
                    packer.AddValue(request.RefWithdrawObj);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefLendWithdrawResponse>.New(result);
            // A default object remains when no rows return.
            RefLendWithdrawResponse response = new RefLendWithdrawResponse();

            // A non-zero ErrorCode leaves Response unassigned.
            if (result.ErrorCode == 0)
            {
                // Missing data gives the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new RefLendWithdrawResponse()
                            {
                                RetMessage = datasets.GetString("RetMessage")
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券委托查询接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefEntrustQryResponse>> QueryRefEntrust(RefEntrustQryRequest request)
        {
            // Sends function 5200059 with broker, stock account and an integer date range. The
            // reply holds one RefEntrustRecord per returned row, with order details, fill results
            // and per-row error code and message. The list stays null when no rows come back.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200059,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    // Date_start and Date_end are integer fields filled from request.DateStart and
                    // request.DateEnd.
                    packer.AddField("Date_start", UfxField.Integer, 16000000, 1);
                    packer.AddField("Date_end", UfxField.Integer, 16000000, 1);
                    // Five values in declaration order.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.DateStart);
                    packer.AddValue(request.DateEnd);
                }
            };

            // Awaited, then parsed into a list.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefEntrustQryResponse>.New(result);
            // The list starts null and is created only when rows exist.
            RefEntrustQryResponse response = new RefEntrustQryResponse() { RefEntrustRecordObj = null };

            // A non-zero ErrorCode returns without a Response from this method.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.RefEntrustRecordObj = new List<RefEntrustRecord>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Prices, bounds and BusinessBalance are read with GetFloat.
                            // EntrustDate and EntrustTime are read as int. Each row keeps its own
                            // BusinessErrorCode and BusinessErrorMessage.
                            var item = new RefEntrustRecord()
                            {
                                BrokerNo = datasets.GetString("BrokerNo"),
                                FrontEntrustNo = datasets.GetInt("FrontEntrustNo"),
                                StockAccount = datasets.GetString("StockAccount"),
                                CreditId = datasets.GetString("CreditId"),
                                AssetNo = datasets.GetInt("AssetNo"),
                                MarketNo = datasets.GetString("MarketNo"),
                                StockCode = datasets.GetString("StockCode"),
                                StockName = datasets.GetString("StockName"),
                                StockBsFlag = datasets.GetString("StockBsFlag"),
                                CloseType = datasets.GetString("CloseType"),
                                EntrustPrice = datasets.GetFloat("EntrustPrice"),
                                EntrustLbound = datasets.GetFloat("EntrustLbound"),
                                EntrustUbound = datasets.GetFloat("EntrustUbound"),
                                BusinessAmount = datasets.GetInt("BusinessAmount"),
                                BusinessPrice = datasets.GetFloat("BusinessPrice"),
                                BusinessBalance = datasets.GetFloat("BusinessBalance"),
                                BusinessFlag = datasets.GetString("BusinessFlag"),
                                BusinessErrorCode = datasets.GetInt("BusinessErrorCode"),
                                BusinessErrorMessage = datasets.GetString("BusinessErrorMessage"),
                                EntrustDate = datasets.GetInt("EntrustDate"),
                                EntrustTime = datasets.GetInt("EntrustTime")
                            };
                            // Records are appended in row order.
                            response.RefEntrustRecordObj.Add(item);
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券申请单查询接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyEntrustQryResponse>> QueryRefApplyEntrust(RefApplyEntrustQryRequest request)
        {
            // Sends function 5200060 with the same four request fields as QueryRefEntrust. The
            // reply holds one RefApplyEntrustHistoryResponse per row, covering confirm and
            // business dates and times plus per-row error details. The list stays null on zero
            // rows.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200060,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("Date_start", UfxField.Integer, 16000000, 1);
                    packer.AddField("Date_end", UfxField.Integer, 16000000, 1);
                    // Values follow the declared order.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.DateStart);
                    packer.AddValue(request.DateEnd);
                }
            };

            // Awaited, then parsed into a list.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefApplyEntrustQryResponse>.New(result);
            // Null until at least one row is found.
            RefApplyEntrustQryResponse response = new RefApplyEntrustQryResponse() { RefApplyEntrustRecordObj = null };

            // A non-zero ErrorCode leaves Response unset here.
            if (result.ErrorCode == 0)
            {
                // Missing data gives the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.RefApplyEntrustRecordObj = new List<RefApplyEntrustHistoryResponse>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // All date, time and count columns are read as int; ConfirmFlag and
                            // StockBsFlag are read as strings.
                            var item = new RefApplyEntrustHistoryResponse()
                            {
                                EntrustNo = datasets.GetInt("EntrustNo"),
                                BrokerNo = datasets.GetString("BrokerNo"),
                                StockAccount = datasets.GetString("StockAccount"),
                                CreditId = datasets.GetString("CreditId"),
                                AssetNo = datasets.GetInt("AssetNo"),
                                StockBsFlag = datasets.GetString("StockBsFlag"),
                                BusinessCount = datasets.GetInt("BusinessCount"),
                                ConfirmFlag = datasets.GetString("ConfirmFlag"),
                                ConfirmDate = datasets.GetInt("ConfirmDate"),
                                ConfirmTime = datasets.GetInt("ConfirmTime"),
                                BusinessDate = datasets.GetInt("BusinessDate"),
                                BusinessTime = datasets.GetInt("BusinessTime"),
                                BusinessErrorCode = datasets.GetInt("BusinessErrorCode"),
                                BusinessErrorMessage = datasets.GetString("BusinessErrorMessage")
                            };
                            // Appended in row order.
                            response.RefApplyEntrustRecordObj.Add(item);
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券申请单合约查询接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyCompactQryResponse>> QueryRefApplyCompact(RefApplyCompactQryRequest request)
        {
            // Sends function 5200074 with broker, stock account and an integer date range. The
            // reply holds one RefApplyCompactRecord per row. The list stays null when no rows
            // return.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200074,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("Date_start", UfxField.Integer, 16000000, 1);
                    packer.AddField("Date_end", UfxField.Integer, 16000000, 1);
                    // Five values in declaration order.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.DateStart);
                    packer.AddValue(request.DateEnd);
                }
            };

            // Awaited, then parsed into a list.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefApplyCompactQryResponse>.New(result);
            // EntrustItem stays null unless rows exist.
            RefApplyCompactQryResponse response = new RefApplyCompactQryResponse() { EntrustItem = null };

            // A non-zero ErrorCode skips parsing.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is counted.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        response.EntrustItem = new List<RefApplyCompactRecord>();
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // BusinessPrice and BusinessBalance are read with GetDouble here,
                            // whereas QueryRefEntrust reads same-named columns with GetFloat. The
                            // two record types therefore carry these values with different
                            // precision.
                            var item = new RefApplyCompactRecord()
                            {
                                EntrustNo = datasets.GetInt("EntrustNo"),
                                BrokerNo = datasets.GetString("BrokerNo"),
                                StockAccount = datasets.GetString("StockAccount"),
                                CreditId = datasets.GetString("CreditId"),
                                AssetNo = datasets.GetInt("AssetNo"),
                                MarketNo = datasets.GetString("MarketNo"),
                                StockCode = datasets.GetString("StockCode"),
                                StockBsFlag = datasets.GetString("StockBsFlag"),
                                BusinessAmount = datasets.GetInt("BusinessAmount"),
                                BusinessPrice = datasets.GetDouble("BusinessPrice"),
                                BusinessBalance = datasets.GetDouble("BusinessBalance"),
                                BusinessDate = datasets.GetInt("BusinessDate"),
                                BusinessTime = datasets.GetInt("BusinessTime"),
                                BusinessErrorCode = datasets.GetInt("BusinessErrorCode"),
                                BusinessErrorMessage = datasets.GetString("BusinessErrorMessage"),
                            };
                            // Appended in row order.
                            response.EntrustItem.Add(item);
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券申请单额度查询接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RefApplyAmountQryResponse>> QueryRefApplyAmount(RefApplyAmountQryRequest request)
        {
            // Sends function 5200065 with broker, stock account, credit id, apply type, market and
            // stock code. It returns a single RefApplyAmountQryResponse whose ApplyMaxAmount is
            // read as int. With several rows, only the last row's values remain.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200065,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("BrokerNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockAccount", UfxField.String, 16000000, 1);
                    packer.AddField("CreditId", UfxField.String, 16000000, 1);
                    packer.AddField("ApplyType", UfxField.String, 16000000, 1);
                    packer.AddField("MarketNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockCode", UfxField.String, 16000000, 1);
                    // Seven values for the seven declared fields.
                    packer.AddValue(Signature.FunctionSignature);
                    packer.AddValue(request.BrokerNo);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.CreditId);
                    packer.AddValue(request.ApplyType);
                    // The MarketNo field is filled from request.ExchangeType, so the request
                    // property and the wire name differ.
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<RefApplyAmountQryResponse>.New(result);
            // A default object remains on zero rows.
            RefApplyAmountQryResponse response = new RefApplyAmountQryResponse();

            // A non-zero ErrorCode leaves Response unset.
            if (result.ErrorCode == 0)
            {
                // Missing data gives the parse-failure error.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response.
                            response = new RefApplyAmountQryResponse()
                            {
                                BrokerNo = datasets.GetString("BrokerNo"),
                                StockAccount = datasets.GetString("StockAccount"),
                                CreditId = datasets.GetString("CreditId"),
                                MarketNo = datasets.GetString("MarketNo"),
                                StockCode = datasets.GetString("StockCode"),
                                ApplyType = datasets.GetString("ApplyType"),
                                ApplyMaxAmount = datasets.GetInt("ApplyMaxAmount"),
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        /// <summary>
        /// 融资融券下单接口-融资融券标的证券校验
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<InputConfirmResponse>> RefStockCodeConfirm(RefcodeCheckRequest request)
        {
            // Sends function 5200076 with a credit id, market and stock code. It returns a single
            // InputConfirmResponse that echoes those three along with the stock name, RetCode and
            // RetMsg. With several rows, only the last row's values remain.
            var fun = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5200076,
                PackerHandler = delegate (IT2Packer packer)
                {
                    packer.AddField(Signature.queryParam, UfxField.String, 16000000, 1);
                    packer.AddField("CreditId", UfxField.String, 16000000, 1);
                    packer.AddField("MarketNo", UfxField.String, 16000000, 1);
                    packer.AddField("StockCode", UfxField.String, 16000000, 1);
                    // Four values in declaration order.
                    packer.AddValue(Signature.FunctionSignature);
                    // The CreditId field is filled from request.CreditID; the casing differs
                    // between the request property and the wire name.
                    packer.AddValue(request.CreditID);
                    packer.AddValue(request.MarketNo);
                    packer.AddValue(request.StockCode);
                }
            };

            // Awaited, then parsed as a single object.
            var result = await fun.CallAsyncAwait();
            var reply = Reply<InputConfirmResponse>.New(result);
            // Kept as a default object when no rows return.
            InputConfirmResponse response = new InputConfirmResponse();

            // A non-zero ErrorCode skips parsing.
            if (result.ErrorCode == 0)
            {
                // A zero code with missing data is a parse failure.
                if (result.ResponseData == null || result.ResponseData.ResultSets == null)
                {
                    reply.SetError("数据解析异常");
                }
                else
                {
                    // Only result set 0 is read.
                    int rows = result.ResponseData.GetResultSet(0).RecordCount;
                    if (rows > 0)
                    {
                        var datasets = result.ResponseData.GetResultSet(0);
                        while (datasets.MoveNext())
                        {
                            // Each row replaces the previous response. RetCode is read as int and
                            // the rest as strings.
                            response = new InputConfirmResponse()
                            {
                                CreditID = datasets.GetString("CreditID"),
                                MarketNo = datasets.GetString("MarketNo"),
                                StockCode = datasets.GetString("StockCode"),
                                StockName = datasets.GetString("StockName"),
                                RetCode = datasets.GetInt("RetCode"),
                                RetMsg = datasets.GetString("RetMsg"),
                            };
                        }
                    }
                }

                // Assigned after both branches.
                reply.Response = response;
            }

            return reply;
        }

        #endregion
    }
}
