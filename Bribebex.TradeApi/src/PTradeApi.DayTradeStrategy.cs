/*
 * Wraps three UFX calls for day-trade T+0 strategies on PTradeApi: a paged float-income query
 * (362525), a risk-info query (362527) and a risk-info update (362526). Each method builds a
 * UfxFunction on SysNodeId. Its PackerHandler runs HeaderPacker, declares the request fields, runs
 * RequestPacker and then adds one value per declared field in the same order. The UnPackerHandler
 * copies returned rows into the method's Reply, and the ExceptionHandler stores the exception
 * message on that Reply through SetError. Each method awaits Call() before returning the Reply.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.IO;

using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using TORREBEX.Log;

using Newtonsoft.Json;

using Path = System.IO.Path;
using Bribebex.WPF.Core;
using Bribebex.Debug;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi
    {
        /// <summary>
        /// 日内T+0交易策略浮动盈亏查询
        /// </summary>
		public async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryDayTradeStrategyFloatIncome(DayTradeStrategyFloatIncomeQryRequest request)
		{
            var reply = new Reply<DayTradeStrategyFloatIncomeQryResponse>();
            // count starts at the requested page size so the loop body runs at least once; a
            // QueryRequestNum of zero or less skips the call entirely and returns an empty reply.
            int count = request.QueryRequestNum;
            // Paging cursor: empty for the first page, then the position_str of the last row
            // received, sent back on the next call.
            string positionStr = "";
            // Keeps fetching pages until an error is recorded or a page returns no rows. For
            // example, with QueryRequestNum 50, a first page of 50 rows ending at cursor "X" sends
            // a second request with "X". If that page is empty, count stays 0 and the loop exits.
            while (!reply.HasError && count >= 1)
            {
                // Reset before each call so that, after unpacking, count holds the number of rows
                // in this page only.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362525,
                    PackerHandler = packer =>
                    {
                        // Header fields are packed before the function-specific field declarations
                        // below.
                        HeaderPacker.Invoke(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);

                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);

                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);

                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("scheme_detail_no", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("begin_date", T2PackerFieldType.Int, 16000000, 4);

                        packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);

                        packer.AddField("scheme_no", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("scheme_code", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("strategy_no", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("query_request_num", T2PackerFieldType.Int, 16000000, 4);

                        // RequestPacker runs between the field declarations and the values. The
                        // AddValue calls that follow must keep the exact order of the AddField
                        // calls above so each value lines up with its field.
                        RequestPacker.Invoke(packer, request);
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
                        packer.AddValue(request.SchemeDetailNo);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.SchemeNo);
                        packer.AddValue(request.SchemeCode);
                        // Sends the cursor carried over from the previous page, not a request
                        // property, so the first call always goes out with an empty string.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.StrategyNo);
                        // Every page asks for the same row count, the original QueryRequestNum.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row in this page, appending each one to reply.Result across
                        // all pages.
                        while (!unpacker.IsEOF)
                        {
                            DayTradeStrategyFloatIncomeQryResponse response = new DayTradeStrategyFloatIncomeQryResponse
                            {

                                FundAccount = unpacker.GetStr("fund_account"),
                                InitDate = unpacker.GetInt("init_date"),
                                StrategyNo = unpacker.GetInt("strategy_no"),
                                StrategyName = unpacker.GetStr("strategy_name"),
                                SchemeNo = unpacker.GetStr("scheme_no"),
                                SchemeDetailNo = unpacker.GetStr("scheme_detail_no"),
                                SchemeCode = unpacker.GetStr("scheme_code"),
                                IncomeBalance = unpacker.GetDouble("income_balance"),
                                FloatIncomeBalance = unpacker.GetDouble("float_income_balance"),
                                BuyBalance = unpacker.GetDouble("buy_balance"),
                                BuyAmount = unpacker.GetInt("buy_amount"),
                                SellBalance = unpacker.GetDouble("sell_balance"),
                                SellAmount = unpacker.GetInt("sell_amount"),
                                TodayFare = unpacker.GetDouble("today_fare"),
                                TodayIncome = unpacker.GetDouble("today_income"),
                                Businessfare = unpacker.GetDouble("businessfare"),
                                SchemeDetailStatus = unpacker.GetChar("scheme_detail_status"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                ReportAmount = unpacker.GetInt("report_amount"),
                                LeaveAmount = unpacker.GetInt("leave_amount"),
                                Remark = unpacker.GetStr("remark"),
                                PositionStr = unpacker.GetStr("position_str"),
                                EntrustBS = unpacker.GetChar("entrust_bs", ' '),
                            };
                            // BusinessAmount and Progress are computed locally rather than
                            // unpacked. For example, BuyAmount 300, SellAmount 200 and
                            // ReportAmount 1000 give BusinessAmount 500 and Progress "500/1000".
                            response.BusinessAmount = response.BuyAmount + response.SellAmount;
                            response.Progress = $"{response.BusinessAmount}/{response.ReportAmount}";
                            // Overwritten on every row, so after the page only the last row's
                            // position_str remains as the cursor.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            // Advances to the next row before the IsEOF check, and counts the row
                            // toward this page's total.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // SetError makes HasError true, which the while condition checks, so no
                        // further pages are requested; rows already added stay in reply.Result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Stops when the last row carried an empty position_str. After an empty page,
                // positionStr still holds the previous page's value, so it is the count check in
                // the loop condition that ends the loop instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Holds the rows from every page fetched, plus the error message if a call failed.
            return reply;
		}
		
        /// <summary>
        /// 日内T+0交易策略风控信息查询
        /// </summary>
		public async Task<Reply<DayTradeStrategyRiskInfoQryResponse>> QueryDayTradeStrategyRiskInfo(DayTradeStrategyRiskInfoQryRequest request)
		{
            var reply = new Reply<DayTradeStrategyRiskInfoQryResponse>();
            // A single call with no paging; the request carries only the operator and client
            // identity fields.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362527,
                PackerHandler = packer =>
                {
                    HeaderPacker.Invoke(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);

                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);

                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // Values below must follow the same order as the eleven AddField calls above.
                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Fills reply.Response in place. Only the current record is read, with no
                    // IsEOF check or Next call, so at most one row's risk settings are returned.
                    DayTradeStrategyRiskInfoQryResponse response = reply.Response;

                    response.RiskEnableFlag = unpacker.GetChar("risk_enable_flag");

                    response.PtformulaType = unpacker.GetChar("ptformula_type");

                    response.ThresholdValue = unpacker.GetDouble("threshold_value");

                    response.Remark = unpacker.GetStr("remark");
                },
                ExceptionHandler = ex =>
                {
                    // The error is recorded on the reply, and any fields already set on
                    // reply.Response are left as they are.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Callers should check HasError before using Response, since a failed call leaves it
            // unfilled.
            return reply;
		}
		
        /// <summary>
        /// 日内T+0交易策略风控信息设置
        /// </summary>
		public async Task<Reply<DayTradeStrategyRiskSetResponse>> DayTradeStrategyRiskSet(DayTradeStrategyRiskSetRequest request)
		{
            var reply = new Reply<DayTradeStrategyRiskSetResponse>();
            // Writes the risk settings that QueryDayTradeStrategyRiskInfo reads back, using the
            // same identity fields followed by four setting fields.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362526,
                PackerHandler = packer =>
                {
                    HeaderPacker.Invoke(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);

                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);

                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // The four risk setting fields come after the eleven identity fields, and
                    // their values are added in the same order at the end of the value list.
                    packer.AddField("risk_enable_flag", T2PackerFieldType.Char, 16000000, 4);

                    packer.AddField("ptformula_type", T2PackerFieldType.Char, 16000000, 4);

                    // Declared as a string field here, whereas the query method reads
                    // threshold_value back with GetDouble.
                    packer.AddField("threshold_value", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("remark", T2PackerFieldType.String, 16000000, 4);

                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.RiskEnableFlag);
                    packer.AddValue(request.PtformulaType);
                    packer.AddValue(request.ThresholdValue);
                    // Remark is the last value, matching the last declared field, so the value
                    // count equals the field count.
                    packer.AddValue(request.Remark);
                },
                UnPackerHandler = unpacker =>
                {
                },
                ExceptionHandler = ex =>
                {
                    // The only outcome this method records; there is no result data to fall back
                    // on.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // The empty UnPackerHandler reads nothing back, so the returned reply signals success
            // or failure only through its error state.
            return reply;
		}
    }
}
