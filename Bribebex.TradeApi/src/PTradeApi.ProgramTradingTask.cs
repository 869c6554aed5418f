/*
 * Wraps three strategy-scheme operations of the securities API as calls through UfxFunction. In
 * each call, the packer handler writes a list of fields and then the values in the same order, the
 * unpacker handler turns response rows into reply objects, and the exception handler turns a
 * thrown exception into an error on the Reply. The scheme query repeats its call page by page and
 * carries the last row's position string into the next request. Pause and build each send one
 * request with the scheme and strategy numbers and read back a serial number.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi,ITradeApi
    {
        /// <summary>
        /// 策略组合信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<Reply<StrategySchemeInfoQryResponse>> ISecuApi.QueryStrategySchemeInfo(StrategySchemeInfoQryRequest request)
        {
            // The reply gathers rows from every page, and its error state is one of the two things
            // that stop the paging loop.
            var reply = new Reply<StrategySchemeInfoQryResponse>();
            // count starts at the page threshold so the while condition holds on the first pass,
            // and Math.Max keeps that threshold at 1 or more so a zero or negative QueryRequestNum
            // still sends one request.
            int count = Math.Max(1, request.QueryRequestNum);
            // The cursor is empty for the first page, and each unpacked row overwrites it so the
            // next request resumes after the last row received.
            string positionStr = "";
            // Another page is fetched only when the previous page came back full. With
            // QueryRequestNum 50, pages of 50, 50 and then 12 rows give three calls and then stop.
            // With QueryRequestNum 0 the threshold is 1, so calls repeat until one returns no
            // rows. An error set by the exception handler ends the loop at once.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // count is reset before each call so that, when the condition is tested again, it
                // holds only this page's row count.
                count = 0;
                // The call is awaited, so pages go out one after another and positionStr is
                // already updated when the next PackerHandler runs.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362502,
                    PackerHandler = packer =>
                    {
                        // The header fields added by HeaderPacker come before the fields declared
                        // here.
                        HeaderPacker(packer);
                        // The fields declared here must line up one-to-one, in order, with the
                        // AddValue calls below, so adding or moving a field means adding or moving
                        // its value at the same position.
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.INT32, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);

                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("product_info", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ip_address", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("mac_address", T2PackerFieldType.STRING, 16000000, 4);

                        // These are the paging fields: the cursor, the strategy filter, the page
                        // size and the query mode.
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("strategy_no", T2PackerFieldType.INT32, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.INT32, 16000000, 4);
                        packer.AddField("query_mode", T2PackerFieldType.STRING, 16000000, 4);

                        // RequestPacker runs between the field list and the values, in the same
                        // spot as in pause and build.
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
                        // The request property names differ from the wire names here: ClientInfo
                        // fills product_info, ClientIP fills ip_address and ClientMAC fills
                        // mac_address.
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // The captured local is sent instead of a request property, so each pass
                        // of the loop sends the cursor left by the previous page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.StrategyNo);
                        packer.AddValue(request.QueryRequestNum);
                        // query_mode is sent as a constant on every page instead of being taken
                        // from the request.
                        packer.AddValue(1);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every row in the returned set is read, and an empty set leaves count at
                        // 0, which ends the paging.
                        while (!unpacker.IsEOF)
                        {
                            // Each row becomes one response object, and each carries its own
                            // position_str.
                            var response = new StrategySchemeInfoQryResponse()
                            {
                                InitDate = unpacker.GetInt("init_date"),
                                SchemeNo = unpacker.GetStr("scheme_no"),
                                SchemeName = unpacker.GetStr("scheme_name"),
                                SchemeStatus = unpacker.GetChar("scheme_status"),
                                StrategyNo = unpacker.GetInt("strategy_no"),
                                StrategyName = unpacker.GetStr("strategy_name"),
                                ValidDate = unpacker.GetInt("valid_date"),
                                TotalQuota = unpacker.GetDouble("total_quota"),
                                TodayFare = unpacker.GetDouble("today_fare"),
                                TodayIncome = unpacker.GetDouble("today_income"),
                                TotalBuyBalance = unpacker.GetDouble("total_buy_shock"),
                                TotalSellBalance = unpacker.GetDouble("total_sell_balance"),
                                BuyBalance = unpacker.GetDouble("buy_balance"),
                                SellBalance = unpacker.GetDouble("sell_balance"),
                                NetBuyBalance = unpacker.GetDouble("net_buy_shock"),//净买入额	
                                TotalIncomeBalance = unpacker.GetDouble("total_income_balance"),
                                StrategyParam = unpacker.GetStr("strategy_param"),
                                ReportAmount = unpacker.GetDouble("report_amount"),
                                DealAmount = unpacker.GetDouble("deal_amount"),
                                TwapValue = unpacker.GetDouble("twap_value"),
                                VwapValue = unpacker.GetDouble("vwap_value"),
                                PositionStr = unpacker.GetStr("position_str"),
                            };
                            // The last row's value wins and becomes the cursor for the next
                            // request.
                            positionStr = response.PositionStr;
                            // Progress is the text "deal/report", so DealAmount 300 and
                            // ReportAmount 1000 give "300/1000".
                            response.Progress = $"{response.DealAmount}/{response.ReportAmount}";
                            //  策略参数：StartTime=0930|EndTime=1130|StopSellingWhileBuyOverflow=false|CancelOverflowOrderAfterClearTime=false
                            if (!string.IsNullOrEmpty(response.StrategyParam))
                            {
                                // The parameter string is a set of key=value pairs separated by
                                // pipes. For example, "StartTime=0930|EndTime=1130" splits into
                                // two items, which then set StartTime to "0930" and EndTime to
                                // "1130".
                                string[] arys = response.StrategyParam.Split('|');
                                foreach (string item in arys)
                                {
                                    // Each item is split on '=', and the key is in slot 0 and the
                                    // value in slot 1.
                                    string[] arys2 = item.Split('=');
                                    string firstIndex = arys2[0];
                                    // Keys not listed here are ignored, and values stay raw
                                    // strings, so "false" is stored as the text "false".
                                    switch (firstIndex)
                                    {
                                        case "StartTime":
                                            response.StartTime = arys2[1];
                                            break;
                                        case "EndTime":
                                            response.EndTime = arys2[1];
                                            break;
                                        case "StopSellingWhileBuyOverflow":
                                            response.StopSellingWhileBuyOverflow = arys2[1];
                                            break;
                                        case "CancelOverflowOrderAfterClearTime":
                                            response.CancelOverflowOrderAfterClearTime = arys2[1];
                                            break;
                                    }
                                }
                            }

                            // Rows are appended in the order they arrive, so later pages add to
                            // the rows of earlier pages.
                            reply.Result.Add(response);
                            // Next moves the unpacker to the following row, which is what lets the
                            // IsEOF loop end.
                            unpacker.Next();
                            // This is the per-page total that the while condition compares with
                            // the threshold.
                            count++;
                        }
                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); }
                }.Call();
            }

            // The result holds rows from every page fetched, and this method does not remove rows
            // that were added before an error.
            return reply;
        }
        /// <summary>
        /// 策略组合暂停
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<Reply<StrategySchemePauseResponse>> ISecuApi.StrategySchemePause(StrategySchemePauseRequest request)
        {
            // This is a single call with no paging, and the reply ends up with either a serial
            // number or an error.
            var reply = new Reply<StrategySchemePauseResponse>();

            // The request shape is the same as in the build call below, and only the function
            // number differs.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362535,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT32, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);

                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("product_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ip_address", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("mac_address", T2PackerFieldType.STRING, 16000000, 4);

                    // scheme_no and strategy_no name the scheme the call acts on.
                    packer.AddField("scheme_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("strategy_no", T2PackerFieldType.INT32, 16000000, 4);

                    // As in the query, RequestPacker runs after the field list and before the
                    // values.
                    RequestPacker(packer, request);

                    // The value order here follows the pause field list, in which fund_account and
                    // password come before user_token, unlike in the query.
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
                    packer.AddValue(request.SchemeNo);
                    packer.AddValue(request.StrategyNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only serial_no is read, from the row the unpacker is on, and no loop is run.
                    reply.Response.SerialNo = unpacker.GetInt("serial_no");
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();
            // If the call threw, the exception handler has set the error, and SerialNo is not
            // assigned by this method.
            return reply;
        }
     
        /// <summary>
        /// 策略组合构建
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<Reply<StrategySchemeBuildResponse>> ISecuApi.StrategySchemeBuild(StrategySchemeBuildRequest request)
        {
            // The build request carries the same fields and value order as pause and sends them
            // under its own function number.
            var reply = new Reply<StrategySchemeBuildResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362536,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT32, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);

                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("product_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ip_address", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("mac_address", T2PackerFieldType.STRING, 16000000, 4);

                    // The scheme and strategy numbers say which scheme is built.
                    packer.AddField("scheme_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("strategy_no", T2PackerFieldType.INT32, 16000000, 4);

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
                    packer.AddValue(request.SchemeNo);
                    packer.AddValue(request.StrategyNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // The reply is read the same way as in pause: a single serial_no from the
                    // current row.
                    reply.Response.SerialNo = unpacker.GetInt("serial_no");
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();
            // On failure the reply carries the message of the exception that the handler caught.
            return reply;
        }
    }
}
