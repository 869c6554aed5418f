/*
 * Sends major-shareholder increase filings, their queries and cancellations, and a paged
 * shareholder-reduction limit check, each as one call to a numbered function through UfxFunction
 * on SysNodeId. Every method creates a Reply, gives UfxFunction a packer handler that writes the
 * request, an unpacker handler that fills the reply and an exception handler that records the
 * message, awaits Call and returns the reply. Where the request is packed in this file,
 * HeaderPacker runs first, then the field declarations, then RequestPacker, then one AddValue per
 * declared field. The reduction check repeats its call, sending back the position string from the
 * previous response until the back end returns "-1" or an error occurs.
 */
using System;
using System.Threading.Tasks;
using Comm = TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 大股东增持。
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 大股东增持申报
        /// </summary>
        /// <param name="request">申请</param>
        /// <returns>仅 Error 表示有无错误</returns>
        public async Task<Reply<MajorShareholderAddResponse>> AddMajorShareholder(MajorShareholderAddRequest request)
        {
            // The reply exists before the call so the handler closures can write into it; it is
            // returned whether the call succeeded or not.
            var reply = new Reply<MajorShareholderAddResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362607,
                PackerHandler = (packer) =>
                {
                    // Packing for function 362607 is delegated to PackMajorShareholderAddRequest,
                    // so the field layout of this request is defined there rather than inline.
                    PackMajorShareholderAddRequest(packer, request);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Field 3536 is the only value read back; the filing returns a position string
                    // and no other data.
                    reply.Response.PositionStr = unpacker.GetStr(3536);
                },
                ExceptionHandler = (ex) =>
                {
                    // Failures are stored on the reply instead of thrown, so callers must check
                    // the reply's error state rather than catch.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// 大股东增持查询
        /// </summary>
        /// <param name="request">申请</param>
        /// <returns>查询结果，Error 表示有无错误</returns>
        public async Task<Reply<MajorShareholderQryResponse>> QueryMajorShareholder(MajorShareholderQryRequest request)
        {
            var reply = new Reply<MajorShareholderQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362608,
                PackerHandler = (packer) =>
                {
                    HeaderPacker.Invoke(packer);
                    // Twelve fields are declared here, and the AddValue calls below supply one
                    // value per field in the same order, e.g. 5508 (Char) takes OpEntrustWay, 1690
                    // (Int) takes BranchNo and 8440 takes ClientMAC; adding or moving a field
                    // means changing both lists together.
                    packer.AddField(5508, Comm.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(5540, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1690, Comm.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(3628, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1032, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(94, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(142, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(2732, Comm.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(8686, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(8712, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(8418, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(8440, Comm.T2PackerFieldType.String, 16000000, 4);
                    // RequestPacker runs after the declarations and before any value is written,
                    // the same place it takes in the other methods here.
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
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended to reply.Result, so a query that returns no rows leaves
                    // the list empty without setting an error.
                    var result = reply.Result;
                    // Each pass reads one row; IsEOF ends the loop after the last row.
                    while (!unpacker.IsEOF)
                    {
                        // Response field ids map to properties, e.g. 1712 to StockCode, 394 to
                        // EntrustBS as a char and 44422 to PlanAmount as an int; the dates 6448
                        // and 6472 are read as ints too.
                        var item = new MajorShareholderQryResponse
                        {
                            FundAccount = unpacker.GetStr(1032),
                            StockCode = unpacker.GetStr(1712),
                            ExchangeType = unpacker.GetStr(1002),
                            EntrustBS = unpacker.GetChar(394),
                            PlanAmount = unpacker.GetInt(44422),
                            OrderAmount = unpacker.GetInt(44448),
                            BusinessAmount = unpacker.GetInt(550),
                            BeginDate = unpacker.GetInt(6448),
                            EndDate = unpacker.GetInt(6472),
                            PositionStr = unpacker.GetStr(3536),
                        };
                        result.Add(item);
                        // Advancing the cursor is what lets IsEOF eventually become true; without
                        // it the same row would be added forever.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Result holds every row received, together with the error if the exception handler
            // ran.
            return reply;
        }


        /// <summary>
        /// 大股东增持减持撤销
        /// </summary>
        /// <param name="request">申请</param>
        /// <returns>仅 Error 表示有无错误</returns>
        public async Task<Reply<MajorShareholderDeleteResponse>> DeleteMajorShareholder(MajorShareholderDeleteRequest request)
        {
            var reply = new Reply<MajorShareholderDeleteResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362609,
                PackerHandler = (packer) =>
                {
                    HeaderPacker.Invoke(packer);
                    packer.AddField(5508, Comm.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(5540, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1690, Comm.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(3628, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1032, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(94, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(142, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(2732, Comm.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(8686, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(8712, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(8418, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(8440, Comm.T2PackerFieldType.String, 16000000, 4);
                    // Beyond the twelve common fields, cancellation adds 1002, 1712 and 8936
                    // (Int), filled below from ExchangeType, StockCode and PtEntrustSrc in that
                    // order.
                    packer.AddField(1002, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1712, Comm.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(8936, Comm.T2PackerFieldType.Int, 16000000, 4);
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
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = (unpacker) =>
                {
                },
                ExceptionHandler = (ex) =>
                {
                    // The unpacker above reads nothing, so the only information the caller gets
                    // back is whether this error was set.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
    }

    /// <summary>
    /// 股东减持。
    /// </summary>
    public partial class PTradeApi
    {
        /// <summary>
        /// 股东减持申报上限检查
        /// </summary>
        /// <param name="request">申请</param>
        /// <returns>仅 Error 表示有无错误</returns>
        public async Task<Reply<SHReductionQryResponse>> ExecuteAsync(SHReductionQryRequest request)
        {
            // One reply is shared by every page request; only its PositionStr and error state
            // change between iterations.
            var reply = new Reply<SHReductionQryResponse>();
            // count lives outside the loop, so it counts responses across all pages rather than
            // restarting per request.
            var count = 0;
            while (true)
            {
                // The value is captured before the call; on the first pass it is whatever a new
                // reply starts with, on later passes it is the position string the previous page
                // returned.
                var positionStr = reply.Response.PositionStr;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362610,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker.Invoke(packer);
                        packer.AddField(5508, Comm.T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(5540, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(1690, Comm.T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(3628, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(1032, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(94, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(142, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(2732, Comm.T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(8686, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(8712, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(8418, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(8440, Comm.T2PackerFieldType.String, 16000000, 4);
                        // Four fields follow the common twelve: 612 and 4240 carry AccountCode and
                        // AssetNo, 3536 carries the position cursor and 6116 (Int) carries
                        // QueryRequestNum as the page size.
                        packer.AddField(612, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(4240, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(3536, Comm.T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(6116, Comm.T2PackerFieldType.Int, 16000000, 4);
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
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        // The cursor goes in the same slot it is read from in the response, field
                        // 3536, which is how each request continues where the last one stopped.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Each page overwrites PositionStr, so after the loop it holds the last
                        // cursor, which is "-1" when paging ran to the end.
                        reply.Response.PositionStr = unpacker.GetStr(3536);
                        // The pause applies only to the first response: with three pages, count
                        // becomes 1, 2 and 3, so the 3000 ms wait happens once.
                        if (++count == 1)
                        {
                            // Wait blocks the thread running the unpacker for the whole delay
                            // instead of yielding it, so the first page takes at least three
                            // seconds to finish.
                            Task.Delay(3000).Wait();
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Setting an error also stops the paging loop after this call.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // The back end marks the last page with a position string of "-1". A failed call
                // also ends the loop; any other value starts another request.
                if (reply.HasError || reply.Response.PositionStr == "-1") break;
            }

            // No row data is collected across pages; the caller receives only the final position
            // string and any error.
            return reply;
        }
    }

}
