/*
 * Sends ETF requests through UfxFunction calls and turns each answer into a Reply object. Every
 * public method follows the same steps. It creates the Reply, then builds a UfxFunction with a
 * function number and three callbacks. The packer callback declares typed fields and then appends
 * values in the same order. The unpacker callback reads named fields from the answer. The
 * exception handler records the message on the Reply. The method then awaits Call and returns the
 * Reply. The code-table query collects rows until the unpacker reports EOF, while each of the
 * three order methods reads a single row, and apply and redeem take their request layouts from two
 * static helpers.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// ETF成份券代码表查询
        /// </summary>
        public async Task<Reply<ETFCodeQryResponse>> ETFCodeQry(ETFCodeQryRequest request)
        {
            // The reply is created before the call so that the unpacker and exception lambdas can
            // close over it and fill it in. It is returned in both cases, whether the call
            // produced rows or an error.
            var ret = new Reply<ETFCodeQryResponse>();
            // This method gives its function number as a literal, while the other methods in this
            // file use UFTFunctionKey constants.
            await new UfxFunction()
            {
                FunctionNo = 333011,
                PackerHandler = (packer) =>
                {
                    // All six fields are declared before any value is added. AddValue carries no
                    // field name, so the six values below are matched to these declarations by
                    // position. The count and the order of the two lists must agree.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.T2TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(30096), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(6116), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
                    // BranchNo fills the INT column declared first, and OpEntrustWay fills the
                    // CHAR column after it. Reordering either list without the other shifts every
                    // later value into the wrong column.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    // StockCode3 is sent under key 30096, which is the same key the unpacker reads
                    // back into each row's SubscribeCode.
                    packer.AddValue(request.StockCode3);
                    // PositionStr is sent under key 3536. The unpacker also reads that key back
                    // into every returned row.
                    packer.AddValue(request.PositionStr);
                    // RequestNum fills the second INT column, the last field declared.
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended to ret.Result in the order the unpacker yields them. An
                    // answer with no rows adds nothing and leaves Result as it was.
                    var list = ret.Result;
                    // The loop relies on unpacker.Next at the end of each pass. Without that call,
                    // IsEOF would never change and the first row would be added forever.
                    while (!unpacker.IsEOF)
                    {
                        // Each row gets its own response object, so the entries in the list share
                        // no state.
                        ETFCodeQryResponse response = new ETFCodeQryResponse();
                        // ExchangeType is read as a string here, under the key that the order
                        // packers below use for their ExchangeType column.
                        response.ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002));
                        // ETFCodeType and, further down, Status are read with GetChar. The getter
                        // used for each field decides the type its property receives.
                        response.ETFCodeType = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(30040));
                        response.StockCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712));
                        response.FundCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(30124));
                        response.CapitalCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(30152));
                        response.SubscribeCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(30096));
                        response.SubscriptionCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(30180));
                        // ReportUnit, Publish, TradingDay, PreTradingDay, CashUnit and StockUnit
                        // are read as ints. The cash, ratio, NAV and min/max fields, and
                        // RecordNum, are read as doubles.
                        response.ReportUnit = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(9190));
                        response.CashBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30208));
                        response.MaxCashRatio = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30236));
                        response.Status = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(30268));
                        response.RecordNum = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30284));
                        response.Publish = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(30308));
                        response.TradingDay = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(30326));
                        response.PreTradingDay = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(30350));
                        response.CashComponent = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30380));
                        response.NavPercu = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30410));
                        // Nav uses key 12448 and does not sit in the 30xxx range that the
                        // neighbouring fields use. It is still read like the others, through the
                        // same lookup.
                        response.Nav = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(12448));
                        response.CashUnit = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(30430));
                        response.CashMin = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30452));
                        response.CashMax = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30472));
                        response.StockUnit = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(30492));
                        response.StockMin = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30516));
                        response.StockMax = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(30538));
                        // Each row's PositionStr comes from key 3536, the same key the request
                        // packed from request.PositionStr.
                        response.PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536));
                        // The row is added before Next moves the unpacker on, so the last row is
                        // kept even when Next then reaches EOF.
                        list.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the exception message is stored, and the handler does not rethrow.
                    // Callers therefore see a failure only through what SetError recorded on the
                    // returned Reply.
                    ret.SetError(ex.Message);
                }
            }.Call();
            // The same Reply object is returned after a success or after a handled exception.
            return ret;
        }

        /// <summary>
        /// ETF申购
        /// </summary>
        public async Task<Reply<EntrustResponse>> ETFApply(ETFApplyRequest request)
        {
            // This method follows the same pattern as the query, but it expects a single-row
            // answer.
            var ret = new Reply<EntrustResponse>();
            // Packing is handed to PackETFApply, so the request layout lives in one static method
            // that any other caller of the same function can share.
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_ASSET_SECUETF_APPLY,
                PackerHandler = packer => PackETFApply(packer, request),
                UnPackerHandler = (unpacker) =>
                {
                    // No EOF loop is used here. Only EntrustNo is taken from the current row into
                    // ret.Response, and any further rows or fields in the answer are ignored.
                    ret.Response.EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(346));
                },
                ExceptionHandler = (ex) =>
                {
                    // As in the query, a failure is recorded on the Reply and the Reply is still
                    // returned normally.
                    ret.SetError(ex.Message);
                }
            }.Call();
            // The caller receives the Reply whether it holds an EntrustNo or an error.
            return ret;
        }

        /// <summary>
        /// Packs the ETF creation (332630), for the awaited one and the request-numbered one.
        /// </summary>
        private static void PackETFApply(IT2Packer packer, ETFApplyRequest request)
        {
            // This method declares thirteen columns, and the thirteen values below fill them by
            // position. The layout matches PackETFRedeem field for field. Each helper has its own
            // copy, so editing one leaves the other unchanged.
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.T2TYPE_CHAR, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(488), T2PackerFieldType.T2TYPE_DOUBLE, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.T2TYPE_CHAR, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            // The first three values fill the INT, CHAR and STRING columns declared first. This
            // order differs from ETFStockSubcribe, which declares its CHAR and STRING columns
            // before its INT column.
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            // ClientId, FundAccount, Password and UserToken fill the four STRING columns that
            // follow, in that order.
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            packer.AddValue(request.ExchangeType);
            packer.AddValue(request.StockCode);
            // EntrustAmount fills the INT column and EntrustPrice fills the DOUBLE column. A swap
            // here would pair each value with the other's declared type.
            packer.AddValue(request.EntrustAmount);
            packer.AddValue(request.EntrustPrice);
            // EntrustBs fills the CHAR column declared second to last, and EntrustProp fills the
            // final STRING column.
            packer.AddValue(request.EntrustBs);
            packer.AddValue(request.EntrustProp);
        }

        /// <summary>
        /// ETF赎回
        /// </summary>
        public async Task<Reply<EntrustResponse>> ETFRedeem(ETFRedeemRequest request)
        {
            // This is the same single-row pattern as ETFApply, but the redemption packer and
            // function key are used instead.
            var ret = new Reply<EntrustResponse>();
            // Redemption reuses the thirteen-column layout through PackETFRedeem.
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_ASSET_SECUETF_REDEEM,
                PackerHandler = packer => PackETFRedeem(packer, request),
                UnPackerHandler = (unpacker) =>
                {
                    // EntrustNo is read from the same key that ETFApply uses.
                    ret.Response.EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(346));
                    // Redemption also fills EntrustTime as an int from key 584, a field that
                    // ETFApply does not read.
                    ret.Response.EntrustTime = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(584));
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception message goes onto the Reply and is not rethrown.
                    ret.SetError(ex.Message);
                }
            }.Call();
            return ret;
        }

        /// <summary>
        /// Packs the ETF redemption (332631), for the awaited one and the request-numbered one.
        /// </summary>
        private static void PackETFRedeem(IT2Packer packer, ETFRedeemRequest request)
        {
            // These columns are identical in name, type and order to PackETFApply, and the values
            // below follow the same positional order.
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.T2TYPE_CHAR, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(488), T2PackerFieldType.T2TYPE_DOUBLE, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.T2TYPE_CHAR, 16000000, 4);
            packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
            // The value order mirrors the field declarations above. Each AddValue lands in the
            // column at the same position.
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            packer.AddValue(request.ExchangeType);
            packer.AddValue(request.StockCode);
            packer.AddValue(request.EntrustAmount);
            packer.AddValue(request.EntrustPrice);
            packer.AddValue(request.EntrustBs);
            packer.AddValue(request.EntrustProp);
        }

        /// <summary>
        /// ETF股票申购
        /// </summary>
        public async Task<Reply<ETFStockSubcribeResponse>> ETFStockSubcribe(ETFStockSubcribeRequest request)
        {
            // This reply type carries both an entrust number and a date, which are filled by the
            // unpacker below.
            var ret = new Reply<ETFStockSubcribeResponse>();
            // Here the layout is built inline rather than through a shared helper.
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_ETFSTOCK_SUB,
                PackerHandler = (packer) =>
                {
                    // The CHAR and STRING columns come before the INT column here, and the first
                    // three values below follow that order: OpEntrustWay, OpStation, then
                    // BranchNo.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.T2TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.T2TYPE_INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(488), T2PackerFieldType.T2TYPE_DOUBLE, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.T2TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    // The fourteenth column, under key 30588, is not present in the apply and
                    // redeem layouts. It carries ComponentCode, which is appended last to match.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(30588), T2PackerFieldType.T2TYPE_STRING, 16000000, 4);
                    // Reordering these first three values to match the apply packer would put
                    // OpEntrustWay into the INT column declared third.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    // ComponentCode is the last of the fourteen values, matching the final
                    // declared field.
                    packer.AddValue(request.ComponentCode);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // As in the other order methods, only the current row is read.
                    ret.Response.EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(346));
                    // InitDate is read as an int from key 1356.
                    ret.Response.InitDate = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1356));
                },
                ExceptionHandler = (ex) =>
                {
                    // The failure is recorded on the Reply and is not propagated.
                    ret.SetError(ex.Message);
                }
            }.Call();
            // The Reply is returned whether it holds the two fields or an error message.
            return ret;
        }
    }
}

#pragma warning restore 1591
