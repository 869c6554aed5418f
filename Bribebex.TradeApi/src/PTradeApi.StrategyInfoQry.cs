/*
 * Sends three strategy-related queries through UfxFunction calls on SysNodeId and turns the
 * returned rows into lists of response objects on a Reply. Each call's packer handler runs
 * HeaderPacker, declares the request fields with names looked up in FieldNameTable, calls
 * RequestPacker, then adds one value per declared field in the same order. Its unpacker handler
 * walks the rows until IsEOF and appends one response per row to reply.Result. A failure passed to
 * ExceptionHandler is kept on the reply through SetError, and the reply is returned either way.
 * StrategyInfoQry and StrategySignalStockQry send one request, while StrategySignalMngQry repeats
 * the request page by page, carrying the last row's position string forward.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi {
    public partial class PTradeApi : ISecuApi, ITradeApi {
        /// <summary>
        /// Returns the rows of one request. An error passed to ExceptionHandler ends up on the
        /// reply, so callers should check the reply's error state before treating an empty Result
        /// as "no strategies".
        /// </summary>
        public async Task<Reply<StrategyInfoQryResponse>> StrategyInfoQry(StrategyInfoQryRequest request) {
            var reply = new Reply<StrategyInfoQryResponse>();
            // The reply is created before the call and captured by both handlers, which fill it
            // while Call is awaited; it is returned only after that await completes.
            await new UfxFunction(SysNodeId) {
                FunctionNo = PTradeFunctionKey.FUNC_FUNC_STRATEGY_INFO_QRY,
                PackerHandler = packer => {
                    HeaderPacker(packer);
                    // The fourteen declared fields line up one for one with the fourteen AddValue
                    // calls below, so adding or moving a field here needs the matching value added
                    // or moved to the same position.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1664), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(47576), T2PackerFieldType.Char, 16000000, 4);
                    RequestPacker(packer, request);
                    // Values follow the field order above. The thirteenth, StrategyNo, fills the
                    // Int field keyed 1664 and the last, AlgoType, fills the Char field keyed
                    // 47576, the same keys the unpacker reads those properties back from.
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
                    packer.AddValue(request.StrategyNo);
                    packer.AddValue(request.AlgoType);
                },
                UnPackerHandler = unpacker => {
                    // Each row yields one StrategyInfoQryResponse; when the unpacker is already at
                    // EOF, Result stays empty and no error is set.
                    while (!unpacker.IsEOF) {
                        reply.Result.Add(new StrategyInfoQryResponse {
                            StrategyNo = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1664)),
                            StrategyName = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(47444)),
                            AlgoType = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(47576))
                        });
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            return reply;
        }

        /// <summary>
        /// Collects signal rows across as many requests as needed. Each request carries
        /// QueryRequestNum and the current positionStr, and the loop stops on the first page with
        /// fewer rows than QueryRequestNum or on an error.
        /// </summary>
        public async Task<Reply<StrategySignalmngQryResponse>> StrategySignalMngQry(StrategySignalmngQryRequest request) {
            var reply = new Reply<StrategySignalmngQryResponse>();
            // Starting count at QueryRequestNum makes the loop condition true on the first pass
            // whatever the value, including zero or negative.
            int count = request.QueryRequestNum;
            // Empty on the first request and afterwards holds the PositionStr of the last row
            // received. Both handlers capture this local and the packer reads it at packing time,
            // so the value set by one pass's unpacker is the one sent by the next pass.
            string positionStr = "";
            // A full page means more rows may follow. If QueryRequestNum is zero or negative only
            // one request is sent.
            while (!reply.HasError && count >= request.QueryRequestNum) {
                // Reset on each pass so count holds only this page's rows. For example, with
                // QueryRequestNum 50, a page of 50 rows keeps the loop going, and a following page
                // of 12 leaves count at 12, below 50, which ends it.
                count = 0;
                await new UfxFunction(SysNodeId) {
                    FunctionNo = PTradeFunctionKey.FUNC_STRATEGY_SIGNAL_MNG_QRY,
                    PackerHandler = packer => {
                        HeaderPacker(packer);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1664), T2PackerFieldType.Int, 16000000, 4);
                        // Fifteen fields here match the fifteen values below. Key 3536 carries the
                        // position string and is also the key each row's PositionStr is read from.
                        // Key 6116 carries QueryRequestNum.
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(6116), T2PackerFieldType.Int, 16000000, 4);
                        RequestPacker(packer, request);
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
                        packer.AddValue(request.StrategyNo);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker => {
                        while (!unpacker.IsEOF) {
                            var item = new StrategySignalmngQryResponse {
                                StrategyNo = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1664)),
                                StrategyName = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(47444)),
                                PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536))
                            };
                            // Overwritten on every row, so after a page only the last row's value
                            // remains for the next request. If a later page fails, rows from
                            // earlier pages stay in Result alongside the error, because Result is
                            // never cleared.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // Needed because, for a QueryRequestNum of zero or less, count >= QueryRequestNum
                // holds after any page, even an empty one, so the loop condition alone would never
                // end the loop.
                if (request.QueryRequestNum <= 0) break;
            }
            // Result holds the rows of all pages in the order they were received.
            return reply;
        }

        /// <summary>
        /// Sends StrategyNo, StockCode and ExchangeType in one request and returns every row it
        /// yields. Unlike StrategySignalMngQry, no paging is done here.
        /// </summary>
        public async Task<Reply<StrategySignalStockQryResponse>> StrategySignalStockQry(StrategySignalStockQryRequest request) {
            var reply = new Reply<StrategySignalStockQryResponse>();
            await new UfxFunction(SysNodeId) {
                FunctionNo = PTradeFunctionKey.FUNC_STRATEGY_SIGNAL_STOCK_QRY,
                PackerHandler = packer => {
                    HeaderPacker(packer);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1664), T2PackerFieldType.Int, 16000000, 4);
                    // Keys 1712 and 1002 carry StockCode and ExchangeType in the request and are
                    // also the keys the unpacker reads those two properties from.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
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
                    packer.AddValue(request.StrategyNo);
                    // As with the other methods, values follow the field list in order, so
                    // StockCode and ExchangeType come last to match the 1712 and 1002 fields
                    // declared last.
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ExchangeType);
                },
                UnPackerHandler = unpacker => {
                    // Each row gives a stock code, name, exchange type and an IncomeRatio read as
                    // a double. StockName and IncomeRatio come from keys that are not among the
                    // request fields.
                    while (!unpacker.IsEOF) {
                        reply.Result.Add(new StrategySignalStockQryResponse {
                            StockCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712)),
                            StockName = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1736)),
                            ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002)),
                            IncomeRatio = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13496))
                        });
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            return reply;
        }
    }
}
