/*
 * Queries algorithmic trading deals and algorithm scheme records through UFX function calls,
 * repeating each call in a loop until every page has been gathered into a single Reply. Each
 * method returns at once through ReplyWithError when ReloginRequired is set. Otherwise it builds a
 * UfxFunction with three handlers: the packer declares fields and then adds values in the same
 * order, the unpacker copies rows into reply.Result, and the exception handler records the error
 * and passes its message to DetectReloginRequired. QueryAlgoDeals and QuerySchemeInfo page with a
 * position string read back from the last row, while QueryH5AlgoDeals pages by page number against
 * a total record count.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    partial class PTradeApi
    {
        /// <summary>
        /// Collects algorithm deal records page by page using the position cursor. If
        /// QueryRequestNum is zero or negative, the while test fails at once and the reply comes
        /// back with no rows and no call made.
        /// </summary>
        public async Task<Reply<QueryAlgoDealResponse>> QueryAlgoDeals(QueryAlgoDealRequest request)
        {
            var reply = new Reply<QueryAlgoDealResponse>();

            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // count starts at the requested page size only so that the loop is entered. Each pass
            // resets it to 0 and the unpacker counts the rows it reads, so a page with no rows
            // fails the loop test and ends the loop.
            var count = request.QueryRequestNum;
            // positionStr is the cursor: empty on the first call, then set from the 位置 column of
            // the last row unpacked, and sent back so the next call continues after that row.
            var positionStr = "";
            while (!reply.HasError && count >= 1)
            {
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 402053,
                    PackerHandler = (packer) =>
                    {
                        // The fields declared here must match the AddValue calls below in number
                        // and order. HeaderPacker declares fields first, and RequestPacker adds
                        // values first at the matching point.
                        HeaderPacker(packer);
                        packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("1002", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                        // Field 2370 is declared only for a positive SchemeCode, and its value is
                        // added under the same test, so the column list and the values stay
                        // aligned.
                        if (request.SchemeCode > 0)
                        {
                            packer.AddField("2370", T2PackerFieldType.STRING, 16000000, 4);
                        }
                        packer.AddField("1712", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("2134", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("346", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("48240", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("3536", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);

                        RequestPacker(packer, request);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        if(request.SchemeCode > 0)
                        {
                            packer.AddValue(request.SchemeCode);
                        }
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.MarketNo);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.DealNo);
                        packer.AddValue(request.QueryRequestNum);
                        // Empty on the first pass, then the cursor taken from the previous page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.Password);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var response = new QueryAlgoDealResponse();
                            response.FundAccount = request.FundAccount;
                            response.AssetProp = request.AssetProp;
                            response.DealDate = unpacker.GetInt("成交日期");
                            response.DealTime = unpacker.GetInt("成交时间");
                            response.DealNo = unpacker.GetStr("成交编号");
                            response.EntrustNo = unpacker.GetStr("委托号");
                            response.EntrustNoS = unpacker.GetStr("原委托号");
                            response.MarketNo = unpacker.GetStr("市场代码");
                            response.StockCode = unpacker.GetStr("证券代码");
                            response.StockName = unpacker.GetStr("证券名称");
                            response.EntrustDirection = unpacker.GetStr("委托方向");
                            response.DealAmount = unpacker.GetDouble("成交数量");
                            response.DealBalance = unpacker.GetDouble("成交金额");
                            response.DealPrice = unpacker.GetDouble("成交价格");
                            response.TotalFee = unpacker.GetDouble("总费用");
                            response.SchemeCode = unpacker.GetInt64("方案编码");
                            // EntrustNoS is read from 原委托号 and passed through FormatMessage
                            // together with the market code. If the result is empty, it is
                            // replaced by the O系统委托编号 column below.
                            response.EntrustNoS = FormatMessage(response.EntrustNoS, response.MarketNo);
                            response.StrategyId = unpacker.GetInt("子策略ID");
                            response.StrategyName = unpacker.GetStr("子策略名称");
                            // Overwritten on every row, so after the loop it holds the last row's
                            // position. An empty page leaves the previous value in place, but
                            // count stays 0, so the loop still ends.
                            positionStr = unpacker.GetStr("位置");
                            if (string.IsNullOrEmpty(response.EntrustNoS))
                            {
                                response.EntrustNoS = unpacker.GetStr("O系统委托编号");
                            }
                            reply.Result.Add(response);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // UFX errors keep their exception code, while other exceptions record only
                        // the message. Either way the message is checked, so that later calls can
                        // return early through ReloginRequired.
                        if (ex is UfxException)
                        {
                            UfxException tradeEx = ex as UfxException;
                            reply.SetError(tradeEx.ExceptionCode, tradeEx.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // An empty cursor means there is no further page, so the loop stops here even when
                // the page returned rows.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Collects deal records by page number, starting at request.PageIndex and asking for
        /// QueryRequestNum rows per page. It keeps requesting the next page until the stop test
        /// after the call is met.
        /// </summary>
        public async Task<Reply<QueryAlgoDealResponse>> QueryH5AlgoDeals(QueryAlgoDealRequest request)
        {
            var reply = new Reply<QueryAlgoDealResponse>();

            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // totalRecords and retrievedRecords are written only by the unpacker handler. If the
            // call fails before unpacking, both stay 0, and the totalRecords == 0 test stops the
            // loop.
            var totalRecords = 0;
            var retrievedRecords = 0;
            var currentPageIndex = request.PageIndex;
            while (true)
            {
                // Row count before this call, compared after it to detect a page that added
                // nothing.
                var rowsBefore = reply.Result.Count;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 5180913,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("1002", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("48034", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("48066", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("48090", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("48112", T2PackerFieldType.STRING, 16000000, 4);

                        RequestPacker(packer, request);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.HisQueryFlag);
                        // The page number is the only value that changes between passes; the other
                        // values come from the request unchanged.
                        packer.AddValue(currentPageIndex);
                        packer.AddValue(request.QueryRequestNum);
                        // Fixed value for the last declared field, 48112.
                        packer.AddValue("3990");
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // The reply carries a total record count and the rows as a packed block in
                        // field 48326. That block needs its own unpacker, so the row columns are
                        // read from rowsUnpacker and not from unpacker.
                        totalRecords = unpacker.GetInt("48150");
                        byte[] rawRows = unpacker.GetRaw("48326");
                        // A null row block adds no rows and leaves retrievedRecords as it was, so
                        // the loop stops after this call.
                        if (rawRows != null)
                        {
                            var rowsUnpacker = UcfContext.T2.GetT2UnPacker(rawRows);
                            int rowCount = rowsUnpacker.RowCount;
                            // Rows counted so far assume that every earlier page was full. With
                            // PageIndex 1, QueryRequestNum 50 and a total of 120: page 1 gives
                            // 0*50+50=50, page 2 gives 1*50+50=100, and page 3 returns 20 rows and
                            // gives 2*50+20=120, which meets the total and stops the loop.
                            retrievedRecords = (currentPageIndex - request.PageIndex) * request.QueryRequestNum + rowCount;
                            while (!rowsUnpacker.IsEOF)
                            {
                                var response = new QueryAlgoDealResponse();
                                response.FundAccount = request.FundAccount;
                                response.AssetProp = request.AssetProp;
                                response.DealDate = rowsUnpacker.GetInt("成交日期");
                                response.DealTime = rowsUnpacker.GetInt("成交时间");
                                response.EntrustDirection = rowsUnpacker.GetStr("委托方向");
                                response.DealPrice = rowsUnpacker.GetDouble("成交价格");
                                response.DealBalance = rowsUnpacker.GetDouble("成交金额");
                                response.DealAmount = rowsUnpacker.GetDouble("成交数量");
                                response.StrategyName = rowsUnpacker.GetStr("子策略名称");
                                response.StrategyId = rowsUnpacker.GetInt("子策略ID");
                                response.SchemeCode = rowsUnpacker.GetInt64("方案编码");
                                response.EntrustNo = rowsUnpacker.GetStr("委托号");
                                response.StockCode = rowsUnpacker.GetStr("证券代码");
                                response.StockName = rowsUnpacker.GetStr("证券名称");
                                response.DealNo = rowsUnpacker.GetStr("成交编号");
                                response.EntrustNoS = rowsUnpacker.GetStr("原委托号");
                                response.MarketNo = rowsUnpacker.GetStr("市场代码");
                                response.TotalFee = rowsUnpacker.GetDouble("总费用");
                                // 原委托号 is read above but replaced here by EntrustNo, so in this
                                // method EntrustNoS always equals EntrustNo.
                                response.EntrustNoS = response.EntrustNo;
                                reply.Result.Add(response);
                                rowsUnpacker.Next();
                            }
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Same error handling as in QueryAlgoDeals: the code is kept for UFX
                        // errors, and the message is always checked for a relogin.
                        if (ex is UfxException)
                        {
                            UfxException tradeEx = ex as UfxException;
                            reply.SetError(tradeEx.ExceptionCode, tradeEx.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // Stops when enough rows are counted, when there is nothing to page, when a page
                // adds no rows, or on an error. Otherwise it asks for the next page.
                if (retrievedRecords >= totalRecords || totalRecords == 0 || reply.HasError || reply.Result.Count == rowsBefore)
                {
                    break;
                }
                // Reached only when more rows remain and the last page added rows.
                currentPageIndex++;
            }
            return reply;
        }

        /// <summary>
        /// Collects algorithm scheme records with the same position cursor as QueryAlgoDeals, but
        /// inside a do-while loop. At least one call is therefore made even when QueryRequestNum is
        /// below 1.
        /// </summary>
        public async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfo(QuerySchemeInfoRequest request)
        {
            var reply = new Reply<QuerySchemeInfoResponse>();

            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // The starting value of count is never read, because each pass resets it to 0 before
            // the call.
            var count = request.QueryRequestNum;
            var positionStr = "";
            do
            {
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 5180896,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("1002", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("2532", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("3536", T2PackerFieldType.STRING, 16000000, 4);
                        // Unlike in QueryAlgoDeals, field 2370 and its SchemeCode value are always
                        // sent in the main dataset, whatever the SchemeCode.
                        packer.AddField("2370", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.CreateDate);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.SchemeCode);
                        packer.AddValue(request.Password);
                        // After the main dataset, empty datasets named 2 through 7 are opened in
                        // order. Only dataset 3 gets content, a 2370 field carrying SchemeCode,
                        // and only when SchemeCode is positive.
                        for(int i = 2; i <= 7; i++)
                        {
                            packer.NewDataset(i.ToString());
                            if (i == 3)
                            {
                                if(request.SchemeCode > 0)
                                {
                                    packer.AddField("2370", T2PackerFieldType.STRING, 16000000, 4);
                                    packer.AddValue(request.SchemeCode);
                                }
                            }
                        }
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var response = new QuerySchemeInfoResponse();
                            response.FundAccount = request.FundAccount;
                            response.AssetProp = request.AssetProp;
                            // The 方案编码 column is read twice, once as a 64-bit number and once as
                            // text.
                            response.SchemeCode = unpacker.GetInt64("方案编码");
                            response.SchemeCodeVc = unpacker.GetStr("方案编码");
                            response.AlgoId = unpacker.GetInt("算法ID");
                            response.AlgoName = unpacker.GetStr("算法名称");
                            response.AlgoType = unpacker.GetStr("算法");
                            response.SchemeStatus = unpacker.GetChar("方案状态");
                            response.SchemeStatusExtend = unpacker.GetStr("方案状态说明");
                            response.SchemeDate = unpacker.GetInt("方案日期");
                            response.SchemeTime = unpacker.GetInt("方案时间");
                            response.EntrustNo = unpacker.GetStr("委托编号");
                            response.ClientEntrustNo = unpacker.GetStr("主委托编号");
                            // The cursor is taken from each row, so it ends as the last row's
                            // value.
                            positionStr = unpacker.GetStr("位置");
                            // Next is called before the add, which works because response has
                            // already been filled from the current row.
                            unpacker.Next();
                            reply.Result.Add(response);
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Same error handling as in the other two queries.
                        if (ex is UfxException)
                        {
                            UfxException tradeEx = ex as UfxException;
                            reply.SetError(tradeEx.ExceptionCode, tradeEx.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
            } while (!string.IsNullOrEmpty(positionStr) && count >= 1 && !reply.HasError);
            return reply;
        }
    }
}
