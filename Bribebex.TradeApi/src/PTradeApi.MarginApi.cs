/*
 * Wraps three margin-trading queries sent to a UFX back end, each through a numbered UfxFunction
 * whose PackerHandler builds the request row and whose optional handlers read result rows and
 * record failures. Every method first checks the shared ReloginRequired flag and returns an error
 * reply without contacting the server when it is set. The eligible-securities and
 * contract-liability queries are written as loops that resend the request with the last position
 * string received. The rate and eligible-securities queries turn each result row into a typed
 * model appended to Reply.Result. Their exception handlers store the message and pass it to
 * DetectReloginRequired, which feeds the shared relogin state.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// 融资客户利率查询
        /// </summary>
        public async Task<Reply<MarginClientRateResponse>> QueryMarginClientRate(MarginClientRateRequest request)
        {
            // The reply is created before the relogin check so that the early exit and the normal
            // path return the same kind of object, either filled with rows or marked with an
            // error.
            var reply = new Reply<MarginClientRateResponse>();

            // A session already flagged for relogin is answered locally: ReplyWithError marks the
            // reply and no request is sent.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // This query has no paging loop, so all rows come from the single response to this one
            // call.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362871,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);

                    // Columns are declared first and the AddValue calls further down follow the
                    // same order one to one, so adding or moving a column means moving its value
                    // to the same position.
                    packer.AddField("sys_id", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("clistr", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("station_addr", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("zyfl", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("identity_token", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("mac_address", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("ip_address", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("mac_info", T2PackerFieldType.Str, 16000000, 4);

                    RequestPacker(packer, request);

                    // Values map to columns by position, not by name: OpEntrustWay fills sys_id,
                    // OpStation fills clistr, BranchNo fills station_addr, AssetProp fills zyfl
                    // and FundAccount fills zjzh.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);

                    // QueryRequestNum fills request_num, and the four client values fill the last
                    // four declared columns in order.
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Every row of the response becomes one model; a response with no rows leaves
                    // Result empty without setting an error.
                    while (!unpacker.IsEOF)
                    {
                        var model = new MarginClientRateResponse();
                        // The second argument is the fallback used when the column yields no
                        // value, so a rate of 0 may also mean the column was absent.
                        model.FinYearRate = unpacker.GetDouble("balance", 0);
                        model.SolYearRate = unpacker.GetDouble("asset_balance", 0);

                        reply.Result.Add(model);

                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception message becomes the reply's error text.
                    reply.SetError(ex.Message);

                    // Marks the session for relogin when the message calls for it, so that later
                    // calls stop at the ReloginRequired check.
                    DetectReloginRequired(ex.Message);
                }
            }.Call();

            // Holds either the rows read by the unpacker or the error set by the exception
            // handler.
            return reply;
        }

        /// <summary>
        /// 融资融券标的证券查询
        /// </summary>
        public async Task<Reply<MarginEnSloSecuResponse>> QueryMarginEnSloSecu(MarginEnSloSecuRequest request)
        {
            var reply = new Reply<MarginEnSloSecuResponse>();

            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // count holds the number of rows in the last page; it starts at the requested page
            // size, so a QueryRequestNum of zero or less returns an empty reply without calling
            // the server.
            var count = request.QueryRequestNum;
            // Paging cursor: empty for the first page, then the sno of the last row received, sent
            // back in the sno column to continue after it.
            var positionStr = "";
            // Holds batch_no_flag from the last row read; any value other than '1' ends the loop.
            char pageFlag = '1';

            //带翻页处理多次请求
            while (count >= 1 && !reply.HasError && pageFlag == '1')
            {
                // Reset so the loop continues only if this page returns at least one row. Example:
                // QueryRequestNum 50, a first page of 50 rows ending with sno A1 and flag '1'
                // triggers a second request with sno A1; a second page of 20 rows with flag '0'
                // ends the loop with 70 models in Result.
                count = 0;

                // Each iteration builds a new UfxFunction whose lambdas capture positionStr,
                // pageFlag and count, so the packer sends the cursor from the previous page and
                // the unpacker updates the values the loop condition tests.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362872,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);

                        packer.AddField("sys_id", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("clistr", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("station_addr", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("zyfl", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("zjzh", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);

                        // These columns extend the common header; their values below keep the same
                        // order, ending with CashGroupProp for cash_group.
                        packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("sno", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("identity_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("mac_address", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ip_address", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("mac_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("cash_group", T2PackerFieldType.Char, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);

                        packer.AddValue(request.StockCode);
                        // The cursor, not a request field, fills sno, so each page starts after
                        // the last row of the previous one.
                        packer.AddValue(positionStr);
                        // The same page size is sent on every page.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.CashGroupProp);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Read on every row, so only the last row's flag decides whether
                            // another page is requested; a missing column counts as '1' and lets
                            // paging continue.
                            pageFlag = unpacker.GetChar("batch_no_flag", '1');

                            var model = new MarginEnSloSecuResponse();
                            model.ExchangeType = unpacker.GetStr("exchange_type", "");
                            model.StockCode = unpacker.GetStr("stock_code", "");
                            model.StockType = unpacker.GetStr("stkbd_platform", "");
                            model.StockName = unpacker.GetStr("stock_name", "");
                            model.SloRatio = unpacker.GetDouble("enslo_ratio", 0);
                            model.SloStatus = unpacker.GetChar("enslo_status", '0');
                            model.PositionStr = unpacker.GetStr("sno", "");
                            model.EnableAmount = unpacker.GetInt("enable_amount", 0);
                            model.CashgroupProp = unpacker.GetChar("cash_group", '1');
                            model.TotalAmount = unpacker.GetInt("total_amount", 0);
                            model.Stklast = unpacker.GetInt("stklast", 0);
                            model.Stkused = unpacker.GetInt("stkused", 0);
                            model.Stkusedreal = unpacker.GetInt("stkusedreal", 0);
                            model.Begindate = unpacker.GetInt("begindate", 0);
                            model.EndDate = unpacker.GetInt("enddate", 0);
                            model.DebtendDate = unpacker.GetInt("debtenddate", 0);
                            model.Debtterm = unpacker.GetInt("debtterm", 0);
                            model.YesterdayQty = unpacker.GetInt("lqty", 0);
                            model.FrozenQty = unpacker.GetInt("djqty", 0);

                            // The last row's sno becomes the next cursor; if that row carries an
                            // empty sno, the check after the call stops the loop even when the
                            // flag asks for more.
                            positionStr = model.PositionStr;
                            reply.Result.Add(model);

                            unpacker.Next();
                            // Rows counted here are what keeps count at 1 or more for the next
                            // loop test.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Once reply.HasError reports the error, the loop condition requests no
                        // further pages; models added by earlier pages remain in Result.
                        reply.SetError(ex.Message);

                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty cursor ends paging, as when the very first page returns no rows and
                // positionStr is never assigned.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Returns the rows of all pages together, in the order they were received.
            return reply;
        }

        /// <summary>
        /// 融资融券合约负债查询
        /// </summary>
        public async Task<Reply<MarginCompactApplyQryResponse>> MarginCompactApplyQryAPI(MarginCompactApplyQryRequest request)
        {
            var reply = new Reply<MarginCompactApplyQryResponse>();

            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Same paging setup as the eligible-securities query: row count, cursor and page flag
            // start the same way and are tested by the same loop condition.
            var count = request.QueryRequestNum;
            var positionStr = "";
            char pageFlag = '1';

            //带翻页处理多次请求
            while (count >= 1 && !reply.HasError && pageFlag == '1')
            {
                count = 0;

                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362873,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);

                        packer.AddField("sys_id", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("clistr", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("station_addr", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("zyfl", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("zjzh", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);

                        // Contract type and a begin and end date narrow the contracts returned;
                        // CompactType, BeginDate and EndDate fill them in this order below.
                        packer.AddField("comp_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("begin_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("sno", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("identity_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("mac_address", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ip_address", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("mac_info", T2PackerFieldType.Str, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockCode);

                        packer.AddValue(request.CompactType);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        // The cursor fills the sno column, as in the eligible-securities query.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    }
                }.Call();

                // The loop ends here whenever positionStr is empty after the call.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }
    }
}
