/*
 * Wraps five strategy and scheme operations of the trading API as UFX function calls: reading a
 * strategy's parameters, paging through algo stock grades, submitting a scheme order,
 * force-cancelling schemes and terminating a scheme batch. Each method creates a Reply, builds a
 * UfxFunction with a function number and three callbacks, awaits Call, and returns the reply. The
 * packer callback runs HeaderPacker, declares named fields, runs RequestPacker, then adds request
 * values in the order the fields were declared. The unpacker copies answer fields into the reply,
 * and the exception handler records the failure on it. All methods share SysNodeId, HeaderPacker
 * and RequestPacker from the rest of the partial class; only the paged grade query consults
 * ReloginRequired.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Single round trip with function 5180324. It fills reply.Response with three scalar
        /// values and does not check ReloginRequired first.
        /// </summary>
        public async Task<Reply<QueryStrategyParameterResponse>> QueryStrategyParameter(QueryStrategyParameterRequest request)
        {
            var reply = new Reply<QueryStrategyParameterResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180324,

                PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    // Nine fields are declared here and nine values follow RequestPacker, so the
                    // Nth AddValue lines up with the Nth AddField. Adding, removing or reordering
                    // a field means changing the matching value at the same position.
                    packer.AddField("5540", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("dcu_flag", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("2558", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("1736", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("50862", T2PackerFieldType.S, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.DcuFlag);
                    packer.AddValue(request.StrategyId);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.StockName);
                    packer.AddValue(request.GradeType);
                },

                UnPackerHandler = unpacker =>
                {
                    // Scalars are read from the top-level answer without default arguments, unlike
                    // the row reads in the paged query below.
                    reply.Response.MarketNo = unpacker.GetStr("48066");
                    reply.Response.StrategyController = unpacker.GetInt("48090");
                    reply.Response.StrategyParams = unpacker.GetStr("50861");
                },

                ExceptionHandler = ex =>
                {
                    // A UfxException keeps its own error code on the reply. Any other exception
                    // contributes only its message.
                    if (ex is UfxException)
                    {
                        var ue = ex as UfxException;
                        reply.SetError(ue.ExceptionCode, ue.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            };

            await function.Call();
            return reply;
        }

        /// <summary>
        /// Issues one call per page, starting at request.PageIndex, and appends every returned row
        /// to reply.Result until the reported total is reached, the total is zero, or an error is
        /// recorded. If ReloginRequired is set, no call is made and the reply carries the error
        /// from ReplyWithError.
        /// </summary>
        public async Task<Reply<QueryAlgoStockGradeResponse>> QueryAlgoStockGrade(QueryAlgoStockGradeRequest request)
        {
            var reply = new Reply<QueryAlgoStockGradeResponse>();

            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // These locals are captured by the packer and unpacker closures and are updated by
            // each page's unpacker. retrievedRecords counts rows from the starting page through
            // the current one.
            int totalRecords = 0;
            int retrievedRecords = 0;
            int currentPageIndex = request.PageIndex;
            do
            {
                // A fresh UfxFunction is built on every pass. Its packer reads currentPageIndex
                // only after Call is awaited, so each request carries the page number current at
                // that point.
                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 404158,

                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);

                        packer.AddField("5540", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("48066", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("48090", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("50862", T2PackerFieldType.S, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.Password);
                        packer.AddValue(currentPageIndex);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.GradeType);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // A missing total reads as 0, and the loop condition then ends paging
                        // after this one call.
                        totalRecords = unpacker.GetInt("48150", 0);

                        var byteData = unpacker.GetRaw("50886");
                        // When the reply has no row payload, retrievedRecords is set to the total,
                        // so the loop ends after this page.
                        if (byteData == null)
                        {
                            retrievedRecords = totalRecords;
                        }
                        else
                        {
                            var resultParser = UcfContext.T2.GetT2UnPacker(byteData);
                            var rowCount = resultParser.RowCount;
                            // Worked example: PageIndex 1 and QueryRequestNum 50, on page 3 with
                            // 20 rows, gives (3 - 1) * 50 + 20 = 120. With a total of 120, the
                            // loop stops. The formula counts each earlier page as holding a full
                            // QueryRequestNum rows.
                            retrievedRecords = ((currentPageIndex - request.PageIndex) * request.QueryRequestNum) + rowCount;

                            // Missing row fields fall back to "" or 0, so every row yields a
                            // response object.
                            while (!resultParser.IsEOF)
                            {
                                var response = new QueryAlgoStockGradeResponse();

                                response.StockCode = resultParser.GetStr("1712", "");
                                response.StockName = resultParser.GetStr("1736", "");
                                response.GradeType = resultParser.GetInt("50862", 0);
                                response.MarketNo = resultParser.GetStr("2134", "");

                                reply.Result.Add(response);

                                resultParser.Next();
                            }
                        }
                    },

                    ExceptionHandler = ex =>
                    {
                        if (ex is UfxException)
                        {
                            var ue = ex as UfxException;
                            reply.SetError(ue.ExceptionCode, ue.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                        // This is the only handler in the file that passes the message to
                        // DetectReloginRequired, which covers both error branches.
                        DetectReloginRequired(ex.Message);
                    }
                };

                await function.Call();

                // The page advances only after the awaited call finishes. The loop then repeats
                // only while fewer rows than the total have been counted, the total is non-zero,
                // and the reply holds no error.
                ++currentPageIndex;
            }
            while (retrievedRecords < totalRecords && totalRecords != 0 && !reply.HasError);

            return reply;
        }

        /// <summary>
        /// Submits a strategy order scheme.
        /// </summary>
        public async Task<Reply<SchemeOrderResponse>> SchemeOrder(SchemeOrderRequest request)
        {
            // The packer is delegated to PackSchemeOrder, while reading the answer and handling
            // errors follow the same pattern as the other methods.
            var reply = new Reply<SchemeOrderResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180999,

                PackerHandler = packer => PackSchemeOrder(packer, request),

                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                    // SchemeCode is read as a 64-bit value defaulting to 0. CreateDate and
                    // CreateTime are read as plain ints.
                    response.SchemeCode = unpacker.GetInt64("2370", 0L);
                    response.CreateDate = unpacker.GetInt("2532");
                    response.CreateTime = unpacker.GetInt("4280");

                    // The raw field is decoded by UnpackStringList into SchemeInsCodes. thunder
                    // starts at 0 and is passed by ref, and its value afterwards is not used here.
                    var insCodeBytes = unpacker.GetRaw("4490");
                    long thunder = 0;
                    response.SchemeInsCodes = UnpackStringList(insCodeBytes, ref thunder);
                },

                ExceptionHandler = ex =>
                {
                    if (ex is UfxException)
                    {
                        var ue = ex as UfxException;
                        reply.SetError(ue.ExceptionCode, ue.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            };

            await function.Call();
            return reply;
        }

        /// <summary>
        /// Packs a scheme order (5180999) with its stocks, for the awaited order and the
        /// request-numbered one. With algo integration enabled, the prebuilt parameter string is
        /// sent as is. Otherwise it is built from StrategyParams.
        /// </summary>
        private void PackSchemeOrder(IT2Packer packer, SchemeOrderRequest request)
        {
            // Worked example: with IsAlgoIntegration true, AlgoIntegrationStrategyParams goes out
            // unchanged and StrategyParams is ignored. With it false,
            // BuildParamString(StrategyParams) supplies the value.
            string strategyParams = request.IsAlgoIntegration ?
                request.AlgoIntegrationStrategyParams :
                BuildParamString(request.StrategyParams);

            HeaderPacker(packer);

            // Twelve fields are declared and twelve values follow, matched by position. OpStation
            // appears in both the first and the tenth position, matching field 5540 and field
            // 50958.
            packer.AddField("5540", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("1002", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);

            packer.AddField("2558", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("48504", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("43856", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("50920", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("50930", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("50958", T2PackerFieldType.S, 16000000, 4);
            packer.AddField("50988", T2PackerFieldType.R, 16000000, 4);
            packer.AddField("94", T2PackerFieldType.S, 16000000, 4);

            RequestPacker(packer, request);

            packer.AddValue(request.OpStation);
            packer.AddValue(request.ExchangeType);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.AssetProp);
            packer.AddValue(request.StrategyId);

            packer.AddValue(strategyParams);
            packer.AddValue(request.ClientIP);
            packer.AddValue(request.ClientMAC);
            packer.AddValue(request.DiskSerial);
            packer.AddValue(request.OpStation);

            // This value fills the R-typed field 50988, so the whole stock list is sent as one raw
            // value built by PackSchemeStocks.
            packer.AddValue(PackSchemeStocks(request.SchemeStocks));
            packer.AddValue(request.Password);
        }

        /// <summary>
        /// Function 5180014 cancels the listed schemes in one call. It returns one result row per
        /// scheme in reply.Result.
        /// </summary>
        public async Task<Reply<SchemeForceCancelResponse>> SchemeForceCancel(SchemeForceCancelRequest request)
        {
            var reply = new Reply<SchemeForceCancelResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180014,

                PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    packer.AddField("5540", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("51018", T2PackerFieldType.R, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("2498", T2PackerFieldType.S, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    // PackLongCharKeys merges the scheme codes and both flags into one value for
                    // the R-typed field 51018, which is declared fifth.
                    packer.AddValue(PackLongCharKeys(request.SchemeCodes, request.AutoDropFlag, request.SchemeStopFlag));
                    packer.AddValue(request.Password);
                    packer.AddValue(request.SchemeBatchNo);
                },

                UnPackerHandler = unpacker =>
                {
                    // The raw field holds a nested dataset. Each row carries its own error number,
                    // error text and scheme code, so the outcome of each scheme is reported
                    // separately.
                    var byteData = unpacker.GetRaw("51046");
                    var resultParser = UcfContext.T2.GetT2UnPacker(byteData);
                    while (!resultParser.IsEOF)
                    {
                        var response = new SchemeForceCancelResponse();
                        response.ErrorNo = resultParser.GetInt("838");
                        response.ErrorInfo = resultParser.GetStr("858");
                        response.SchemeCode = resultParser.GetStr("2370");

                        reply.Result.Add(response);
                        resultParser.Next();
                    }
                },

                ExceptionHandler = ex =>
                {
                    if (ex is UfxException)
                    {
                        var ue = ex as UfxException;
                        reply.SetError(ue.ExceptionCode, ue.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            };

            await function.Call();
            return reply;
        }

        /// <summary>
        /// Function 404230 terminates by SchemeBatchNo. The answer holds only an error number and
        /// error text, with no rows.
        /// </summary>
        public async Task<Reply<SchemeTerminateResponse>> SchemeTerminate(SchemeTerminateRequest request)
        {
            var reply = new Reply<SchemeTerminateResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 404230,

                PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    packer.AddField("5540", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("2498", T2PackerFieldType.S, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.SchemeBatchNo);
                },

                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                    // These server-reported error fields go into Response with defaults of 0 and
                    // "". They are separate from the reply's own error state, which only the
                    // exception handler sets, so callers need to look at both.
                    response.ErrorNo = unpacker.GetInt("838", 0);
                    response.ErrorInfo = unpacker.GetStr("858", "");
                },

                ExceptionHandler = ex =>
                {
                    if (ex is UfxException)
                    {
                        var ue = ex as UfxException;
                        reply.SetError(ue.ExceptionCode, ue.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            };

            await function.Call();
            return reply;
        }

    }
}
