/*
 * Pulls reduction-quota rows for one account from the trading back end, one page at a time,
 * through two near-identical methods: one calls function 362972 and fills SHReductionQryResponse,
 * the other calls 362973 and fills SZReductionQryResponse. Each page is a UfxFunction call that
 * packs the request plus a position string and unpacks the returned rows into a single Reply. The
 * last row's PositionStr is sent back as the position for the next call, so the pages chain
 * together. Paging stops when an error is recorded, when a page returns no rows, or when the last
 * row's position string is empty.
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
        /// Returns every collected row in reply.Result, possibly across several round trips. If
        /// request.QueryRequestNum is zero or negative, the loop body never runs and an empty reply
        /// comes back without calling the back end.
        /// </summary>
        public async Task<Reply<SHReductionQryResponse>> QuerySHReduction(SHReductionQryRequest request)
        {
            Reply<SHReductionQryResponse> reply = new Reply<SHReductionQryResponse>();
            // count starts as the requested page size only so that the first pass gets into the
            // loop. After that it holds the number of rows the previous page returned.
            int count = request.QueryRequestNum;
            // An empty position asks for the first page. After each page it holds the PositionStr
            // of the last row unpacked.
            string positionStr = "";
            // Example with QueryRequestNum 50: the first page returns 50 rows, so count is 50 and
            // paging goes on from row 50's position. The next page returns 12 rows, so count is 12
            // and it goes on again. A third page with no rows leaves count at 0 and the loop ends
            // with 62 rows. A short page alone does not stop paging; an empty page does.
            while ((!reply.HasError) && count >= 0x01)
            {
                // Reset before the call so that only rows from this page decide whether another
                // pass runs.
                count = 0;
                // Awaited before the position check below, so positionStr and count already
                // reflect this page when that check runs.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362972,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker runs before the sixteen field declarations and
                        // RequestPacker runs after them, so their placement sets where anything
                        // they pack falls relative to these fields.
                        HeaderPacker(packer);
                        // Declares the field layout of the request. The AddValue calls below
                        // supply values in this same order, so any field added, removed or moved
                        // here needs the matching change there.
                        packer.AddField(FieldKey.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldKey.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldKey.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldKey.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.AccountCode, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.AssetNo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.PositionStr, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.RequestNum, T2PackerFieldType.Int, 16000000, 4);
                        RequestPacker(packer, request);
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
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        // Sends the cursor taken from the previous page rather than anything in
                        // the request, so the back end continues after the last row already
                        // received.
                        packer.AddValue(positionStr);
                        // The page size is the same on every call; only the position changes
                        // between passes.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row the page holds; a page with no rows leaves count at 0
                        // and positionStr unchanged.
                        while (!unpacker.IsEOF)
                        {
                            // Each field is read by key from the current row. RealQuota and
                            // BlockRealQuota are read with a second argument of 0, unlike the
                            // other reads.
                            var resp = new SHReductionQryResponse
                            {
                                InitDate = unpacker.GetInt(FieldKey.InitDate),
                                CompanyNo = unpacker.GetInt(FieldKey.CompanyNo),
                                ExchangeType = unpacker.GetStr(FieldKey.ExchangeType),
                                StockAccount = unpacker.GetStr(FieldKey.StockAccount),
                                SeatNo = unpacker.GetStr(FieldKey.SeatNo),
                                StockCode = unpacker.GetStr(FieldKey.StockCode),
                                CognizancestockAmount1 = unpacker.GetDouble(FieldKey.CognizancestockAmount1),
                                CognizancestockAmount2 = unpacker.GetDouble(FieldKey.CognizancestockAmount2),
                                ReducectrlAmount = unpacker.GetDouble(FieldKey.ReducectrlAmount),
                                BlockreducectrlAmount = unpacker.GetDouble(FieldKey.BlockreducectrlAmount),
                                SurplusstockAmount = unpacker.GetDouble(FieldKey.SurplusstockAmount),
                                BlockrecectrlAmount = unpacker.GetDouble(FieldKey.BlockrecectrlAmount),
                                FrozenAmount = unpacker.GetDouble(FieldKey.FrozenAmount),
                                BeginEnableQuota = unpacker.GetDouble(FieldKey.BeginEnableQuota),
                                BlockEnableQuota = unpacker.GetDouble(FieldKey.BlockEnableQuota),
                                PreUsedQuota = unpacker.GetDouble(FieldKey.PreUsedQuota),
                                PrereduceUsedQuota = unpacker.GetDouble(FieldKey.PrereduceUsedQuota),
                                UsedQuota = unpacker.GetDouble(FieldKey.UsedQuota),
                                ReduceUsedQuota = unpacker.GetDouble(FieldKey.ReduceUsedQuota),
                                BlockEnableQuota1 = unpacker.GetDouble(FieldKey.BlockEnableQuota1),
                                PreblockUsedQuota = unpacker.GetDouble(FieldKey.PreblockUsedQuota),
                                BlockUsedQuota = unpacker.GetDouble(FieldKey.BlockUsedQuota),
                                StockCirculateAmount = unpacker.GetDouble(FieldKey.StockCirculateAmount),
                                Remark = unpacker.GetStr(FieldKey.Remark),
                                PositionStr = unpacker.GetStr(FieldKey.PositionStr),
                                RealQuota = unpacker.GetInt(FieldKey.RealQuota, 0),
                                BlockRealQuota = unpacker.GetInt(FieldKey.BlockRealQuota, 0),
                            };
                            // Overwritten on every row, so after the loop it is the last row's
                            // value. If a row carries an empty PositionStr, the check after the
                            // call stops paging even when count is above zero.
                            positionStr = resp.PositionStr;
                            // Rows from all pages go into the same list in arrival order.
                            reply.Result.Add(resp);
                            // Advances to the next row; without it IsEOF would never turn true and
                            // the loop would not end.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Records the message on the reply. The loop condition checks HasError, so
                        // no further page is requested, and rows already added stay in Result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Ends paging when the back end has given no cursor to continue from. This also
                // ends the loop when the very first page returns no rows, because positionStr is
                // still the empty initial value.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // The reply is returned whether or not an error was set, so callers must check
            // HasError alongside Result.
            return reply;
        }

        /// <summary>
        /// Same paging scheme as QuerySHReduction, with function 362973 and the
        /// SZReductionQryResponse field set. The rules on page size, cursor and stopping are
        /// identical.
        /// </summary>
        public async Task<Reply<SZReductionQryResponse>> QuerySZReduction(SZReductionQryRequest request)
        {
            Reply<SZReductionQryResponse> reply = new Reply<SZReductionQryResponse>();
            // As in the other method, this value only lets the first pass run, and a request size
            // below 1 means no call is made.
            int count = request.QueryRequestNum;
            string positionStr = "";
            while ((!reply.HasError) && count >= 0x01)
            {
                // Cleared before each call so that an empty page leaves it at 0 and ends the loop.
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362973,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        // The values below must follow this field order one for one.
                        packer.AddField(FieldKey.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldKey.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldKey.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldKey.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.AccountCode, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.AssetNo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.PositionStr, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldKey.RequestNum, T2PackerFieldType.Int, 16000000, 4);
                        RequestPacker(packer, request);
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
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        // Carries forward the last row's position from the previous page; on the
                        // first call it is empty.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The numeric amounts and quotas here are read as doubles, the dates
                            // and company number as ints, and RealQuota and BlockRealQuota with a
                            // second argument of 0.
                            var resp = new SZReductionQryResponse
                            {
                                InitDate = unpacker.GetInt(FieldKey.InitDate),
                                CompanyNo = unpacker.GetInt(FieldKey.CompanyNo),
                                ExchangeType = unpacker.GetStr(FieldKey.ExchangeType),
                                StockAccount = unpacker.GetStr(FieldKey.StockAccount),
                                SeatNo = unpacker.GetStr(FieldKey.SeatNo),
                                StockCode = unpacker.GetStr(FieldKey.StockCode),
                                StockTotalAmount = unpacker.GetDouble(FieldKey.StockTotalAmount),
                                FrozenAmount = unpacker.GetDouble(FieldKey.FrozenAmount),
                                StockAmount1 = unpacker.GetDouble(FieldKey.StockAmount1),
                                StockAmount2 = unpacker.GetDouble(FieldKey.StockAmount2),
                                StockAmount3 = unpacker.GetDouble(FieldKey.StockAmount3),
                                StockAmount4 = unpacker.GetDouble(FieldKey.StockAmount4),
                                StockAmount5 = unpacker.GetDouble(FieldKey.StockAmount5),
                                StockAmount6 = unpacker.GetDouble(FieldKey.StockAmount6),
                                StockAmount1Ex = unpacker.GetDouble(FieldKey.StockAmount1Ex),
                                StockAmount2Ex = unpacker.GetDouble(FieldKey.StockAmount2Ex),
                                StockAmount3Ex = unpacker.GetDouble(FieldKey.StockAmount3Ex),
                                StockAmount4Ex = unpacker.GetDouble(FieldKey.StockAmount4Ex),
                                BeginEnableQuota = unpacker.GetDouble(FieldKey.BeginEnableQuota),
                                BlockEnableQuota = unpacker.GetDouble(FieldKey.BlockEnableQuota),
                                BlockEnableQuota1 = unpacker.GetDouble(FieldKey.BlockEnableQuota1),
                                PreUsedQuota = unpacker.GetDouble(FieldKey.PreUsedQuota),
                                PreblockUsedQuota = unpacker.GetDouble(FieldKey.PreblockUsedQuota),
                                PrereduceUsedQuota = unpacker.GetDouble(FieldKey.PrereduceUsedQuota),
                                UsedQuota = unpacker.GetDouble(FieldKey.UsedQuota),
                                BlockUsedQuota = unpacker.GetDouble(FieldKey.BlockUsedQuota),
                                ReduceUsedQuota = unpacker.GetDouble(FieldKey.ReduceUsedQuota),
                                Remark = unpacker.GetStr(FieldKey.Remark),
                                StockAmount3T = unpacker.GetDouble(FieldKey.StockAmount3T),
                                PositionStr = unpacker.GetStr(FieldKey.PositionStr),
                                RealQuota = unpacker.GetInt(FieldKey.RealQuota, 0),
                                BlockRealQuota = unpacker.GetInt(FieldKey.BlockRealQuota, 0),
                            };
                            // The last row of the page leaves the position that the next call
                            // starts from.
                            positionStr = resp.PositionStr;
                            reply.Result.Add(resp);
                            unpacker.Next();
                            // A non-zero count after this page keeps the loop running, as long as
                            // no error was set and the cursor is not empty.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Stops further paging through HasError while keeping rows from earlier
                        // pages.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // An empty cursor, whether from a final row or from a first page with no rows,
                // ends the loop.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Callers receive the partial result together with the error when a later page fails.
            return reply;
        }
    }
}
