/*
 * Three asynchronous calls on the partial PTradeApi class each build a UfxFunction with a function
 * number, a packer handler, an unpacker handler and an exception handler, then await Call. The
 * packer handler declares field names and types and then appends values in the same order. The
 * unpacker handler walks result rows into reply.Result until IsEOF. Failures are not thrown to the
 * caller; the exception handler stores the message on the returned Reply, which callers must check
 * through HasError. Only the scheme detail query loops over several calls, passing the
 * position_str of the last row back as a paging cursor.
 */
using System;
using TORREBEX.Communication;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi :  ISecuApi, ITradeApi
    {
        /// <summary>
        /// 策略方案详细
        /// </summary>
        public async Task<Reply<StrategySchemeDetailQryResponse>>
            QueryStrategySchemeDetail(StrategySchemeDetailQryRequest request)
        {
            // This reply gathers the rows of every page. count starts at QueryRequestNum, so a
            // value of 0 or less skips the loop and returns an empty reply without any call.
            Reply<StrategySchemeDetailQryResponse> reply = new Reply<StrategySchemeDetailQryResponse>();
            int count = request.QueryRequestNum;

            // The paging cursor is empty for the first page. After each page it holds the
            // position_str of the last row read.
            string positionStr = "";

            // Another page is requested only while no error was recorded and the previous page
            // returned at least one row.
            while (!reply.HasError && count >= 1)//如果还有返回的数据则继续拉取
            {

                // count is reset here so that after the call it holds only this page's row count.
                // An empty page leaves it at 0, which ends the loop.
                count = 0;
                // The handlers below close over reply, count and positionStr. The loop tests those
                // same locals once the awaited call returns.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362503,
                    PackerHandler = packer =>
                    {
                        //业务参数（必须）
                        AddParam(packer);

                        // Values are paired with fields by position. The first six values appended
                        // below (OpEntrustWay through AssetProp) have no field in this list, so
                        // they line up with the fields AddParam declares before it.
                        packer.AddField("fund_account", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("cust_company", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("strategy_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("scheme_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("scheme_detail_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("report_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("scheme_detail_status", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("begin_num", T2PackerFieldType.Int, 16000000, 4);
                        //业务参数（所有）
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.CustCompany);
                        packer.AddValue(request.StrategyNo);
                        packer.AddValue(request.SchemeNo);
                        packer.AddValue(request.SchemeDetailNo);
                        packer.AddValue(request.QueryRequestNum);
                        // The cursor from the previous page is sent here instead of a request
                        // property. The first call sends an empty string.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.ReportNo);
                        packer.AddValue(request.SchemeDetailStatus);
                        packer.AddValue(request.IpAddress);
                        packer.AddValue(request.BeginNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        //列表数据
                        while (!unpacker.IsEOF)
                        {
                            // TodayIncome and StrategySchemeIncome both read income_balance, so
                            // they always hold the same value.
                            StrategySchemeDetailQryResponse response = new StrategySchemeDetailQryResponse
                            {
                                InitDate = unpacker.GetInt("init_date"),
                                SchemeNo = unpacker.GetStr("scheme_no"),
                                SchemeName = unpacker.GetStr("scheme_name"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                SchemeCode = unpacker.GetStr("scheme_code"),
                                SchemeDetailNo = unpacker.GetStr("scheme_detail_no"),
                                SchemeDetailStatus =
                                    unpacker.GetChar("scheme_detail_status"),
                                ReportAmount = unpacker.GetInt("report_amount"),
                                SellAmount = unpacker.GetInt("sell_amount"),
                                BuyAmount = unpacker.GetInt("buy_amount"),
                                CurrentAmount = unpacker.GetInt("current_amount"),
                                EnableAmount = unpacker.GetInt("enable_amount"),
                                SellBalance = unpacker.GetDouble("sell_balance"),
                                BuyBalance = unpacker.GetDouble("buy_balance"),
                                LeaveAmount = unpacker.GetInt("leave_amount"),
                                PositionStr = unpacker.GetStr("position_str"),
                                PtSysinfo = unpacker.GetStr("pt_sysinfo"),
                                Remark = unpacker.GetStr("remark"),
                                StrategyNo = unpacker.GetInt("strategy_no"),
                                TodayIncome = unpacker.GetDouble("income_balance", 0),
                                TodayFare = unpacker.GetDouble("today_fare", 0),
                                StrategySchemeIncome = unpacker.GetDouble("income_balance", 0),
                                FloatIncomeBalance = unpacker.GetDouble("float_income_balance"),
                                BusinessAmount = unpacker.GetDouble("business_amount", 0),
                                EntrustBS = unpacker.GetChar("entrust_bs", ' '),
                                BusinessFare = unpacker.GetDouble("business_fare", 0),
                                TwapValue = unpacker.GetDouble("twap_value", 0),
                                VwapValue = unpacker.GetDouble("vwap_value", 0),
                            };
                            
                           
                            // Progress shows the filled amount over the reported amount. For
                            // example, BusinessAmount 300 and ReportAmount 1000 give "300/1000".
                            response.Progress = $"{response.BusinessAmount}/{response.ReportAmount}";
                            // The guard avoids dividing by a zero amount. When it is skipped,
                            // BuyPrice keeps its default. For example, BuyBalance 10500 over
                            // BuyAmount 1000 gives an average buy price of 10.5.
                            if (response.BuyAmount > 0)
                            {
                                response.BuyPrice = response.BuyBalance / response.BuyAmount;
                            }
                            // The same guard applies on the sell side. For example, SellBalance
                            // 4800 over SellAmount 400 gives 12.
                            if (response.SellAmount > 0)
                            {
                                response.SellPrice = response.SellBalance / response.SellAmount;
                            }
                            // The cursor is overwritten on every row, so once the page is read it
                            // holds the last row's position_str for the next request.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            // Next must advance the unpacker, or IsEOF would never turn true and
                            // this loop would not end.
                            unpacker.Next();
                            // Counting rows here is what tells the outer loop whether this page
                            // held any data.
                            count++;
                        }

                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); }
                }.Call();
                // An empty or null cursor from the last row means there is nothing to continue
                // from, so paging stops even if the page was full. If a page had no rows,
                // positionStr keeps the previous value, but count being 0 ends the loop instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }


            // If a later page fails, the rows from earlier pages stay in Result alongside the
            // error.
            return reply;
        }

        /// <summary>
        /// 策略方案撤单
        /// </summary>
        public async Task<Reply<StrategySchemeDetailWithdrawResponse>> StrategySchemeDetailWithdraw(
            StrategySchemeDetailWithdrawRequest request)
        {
            // The reply carries no rows for this call. Its only outcome is whether an error was
            // set.
            Reply<StrategySchemeDetailWithdrawResponse> reply = new Reply<StrategySchemeDetailWithdrawResponse>();

            // The unpacker handler is empty, so any rows sent back are ignored. Success is simply
            // the absence of an error on the reply.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362505,
                PackerHandler = packer =>
                {
                    //业务参数（必须）
                    HeaderPacker(packer);
                    // HeaderPacker runs first, then these fields, then RequestPacker, and only
                    // after all of them the values. The values are matched to the declared fields
                    // by their order.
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
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("scheme_detail_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("of_flag", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("w_close_time", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Char, 16000000, 4);
                    RequestPacker(packer, request);

                    //业务参数（所有）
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
                    // The ip_address field is filled from ClientIP, and the client_mac field on
                    // the next line is filled from ClientMAC.
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.SchemeDetailNo);
                    packer.AddValue(request.OfFlag);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.CloseFlag);


                },
                UnPackerHandler = unpacker => { },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // Callers should test HasError. An empty Result is normal here even when the call
            // succeeds.
            return reply;
        }

        /// <summary>
        /// 策略方案日收益查询
        /// </summary>
        public async Task<Reply<DayTradeStrategySchemeIncomeQryResponse>> QueryDayTradeStrategySchemeIncome(
            DayTradeStrategySchemeIncomeQryRequest request)
        {
            // This query makes a single call with no cursor, so it returns whatever one response
            // holds for the scheme and the date range.
            Reply<DayTradeStrategySchemeIncomeQryResponse> reply = new Reply<DayTradeStrategySchemeIncomeQryResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362523,
                PackerHandler = packer =>
                {
                    //业务参数（必须）
                    HeaderPacker(packer);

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
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("scheme_no", T2PackerFieldType.String, 16000000, 4);
                    // begin_date and end_date are sent as integers taken directly from BeginDate
                    // and EndDate, and the same integer form comes back in init_date.
                    packer.AddField("begin_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);
                    RequestPacker(packer, request);

                    //业务参数（所有）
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
                    // SchemeNo selects the scheme, and BeginDate and EndDate bound the range, in
                    // the same order as the last three fields declared above.
                    packer.AddValue(request.SchemeNo);
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);

                },
                UnPackerHandler = unpacker =>
                {
                    //列表数据
                    while (!unpacker.IsEOF)
                    {
                        // Each row becomes one record with the fund account, the date, the buy and
                        // sell balances and the income balance. Unlike the detail query, no prices
                        // or progress are derived here.
                        DayTradeStrategySchemeIncomeQryResponse response = new DayTradeStrategySchemeIncomeQryResponse
                        {
                            FundAccount = unpacker.GetStr("fund_account"),
                            InitDate = unpacker.GetInt("init_date"),
                            BuyBalance =unpacker.GetDouble("buy_balance") ,
                            SellBalance =unpacker.GetDouble("sell_balance") ,
                              IncomeBalance= unpacker.GetDouble("income_balance")

                        };
                        reply.Result.Add(response);
                        // As in the detail query, advancing the row is required for IsEOF to end
                        // the loop.
                        unpacker.Next();
                    }

                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();
            // The rows are returned in the order the unpacker produced them. On failure, the error
            // is set and Result holds only the rows read before it.
            return reply;
        }

    }



}
