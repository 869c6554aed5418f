/*
 * Queries futures orders over a T2 UFX function call: QryEntrust reads the current day's orders
 * and QryHisEntrust reads past orders between two dates. Both methods fetch results in pages. Each
 * call packs the request fields and a position string, then unpacks the returned rows into
 * reply.Result and counts them. The packer, unpacker and exception lambdas share the method's
 * locals reply, count and positionStr, so whatever one call's handlers change is seen by the loop
 * test and by the next request's packer. Field declarations and their values must be added in the
 * same order.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// 获取当日委托.
        /// </summary>
        /// <param name="request">查询条件.</param>
        /// <returns>响应结果.</returns>
        public async Task<Reply<FutuQryEntrustResponse>> QryEntrust(FutuQryEntrustRequest request)
        {
            // The reply collects rows from every page, and it also carries any error that the
            // exception handler below records.
            var reply = new Reply<FutuQryEntrustResponse>();
            // Clamped to at least 1, so a zero or negative QueryRequestNum still lets the first
            // request go out. After each call this holds the number of rows that page returned.
            var count = Math.Max(1, request.QueryRequestNum);
            // positionStr is the paging cursor. The packer sends it, and the unpacker overwrites
            // it with each row's position_str, so the next request continues after the last row
            // received.
            var positionStr = "";
            // Paging loop: keep requesting while the last page was full, so a page with fewer rows
            // than QueryRequestNum ends the query, and an error from any page stops it. Seeding
            // count with QueryRequestNum guarantees the first request is always sent. If
            // QueryRequestNum is zero or negative, any page with rows counts as full and an empty
            // page ends the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before every call, so the loop test compares only this page's row count
                // and not a running total.
                count = 0;
                await new UfxFunction(this.T2)
                {
                    FunctionNo = FutuFunctionKey.FUNC_ORDER_QRY,
                    PackerHandler = packer =>
                    {
                        // The thirteen fields declared here pair by position with the thirteen
                        // AddValue calls below. Adding or removing one on only one side shifts
                        // every later value into the wrong field.
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("futu_code", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("entrust_no", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.ContractCode);
                        packer.AddValue(request.OrderSysId);
                        // request_num is sent as the raw QueryRequestNum, while the loop test uses
                        // the value clamped to at least 1.
                        packer.AddValue(request.QueryRequestNum);
                        // This is read when the packer runs, so it picks up the value left by the
                        // previous page's unpacker.
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each pass converts the current row, advances with Next and counts the
                        // row. A page with no rows leaves count at zero, which ends the paging
                        // loop.
                        while (!unpacker.IsEOF)
                        {
                            var list = reply.Result;
                            // HSFlag is set true on every current-day row, and the history method
                            // does not set it.
                            var item = new FutuQryEntrustResponse { HSFlag = true };
                            item.ExchangeType = unpacker.GetStr("exchange_type");
                            item.ContractCode = unpacker.GetStr("futu_code");
                            item.EntrustNo = unpacker.GetStr("entrust_no");
                            item.HedgeType = unpacker.GetChar("hedge_type");
                            item.EntrustBS = unpacker.GetChar("entrust_bs");
                            item.FuturesDirection = unpacker.GetChar("futures_direction");
                            item.EntrustAmount = unpacker.GetInt("entrust_amount");
                            item.EntrustPrice = unpacker.GetDouble("entrust_price");
                            item.EntrustStatus = unpacker.GetChar("entrust_status");
                            item.BusinessAmount = unpacker.GetInt("business_amount");
                            item.BusinessBalance = unpacker.GetDouble("business_balance");
                            item.EntrustTime = unpacker.GetStr("entrust_time");
                            // OrderRef is filled from the same entrust_no column as EntrustNo.
                            item.OrderRef = unpacker.GetStr("entrust_no");
                            item.CancleInfo = unpacker.GetStr("error_message");
                            // This is overwritten for each row, so once the page is read only the
                            // last row's value remains as the cursor for the next request.
                            positionStr = unpacker.GetStr("position_str");

                            list.Add(item);
                            unpacker.Next();

                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Only the exception message is kept. The loop test then sees HasError and
                        // makes no further requests, and the reply is returned with rows from
                        // pages already read.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            return reply;
        }

        /// <summary>
        /// 获取历史委托.
        /// </summary>
        /// <param name="request">查询条件.</param>
        /// <returns>响应结果.</returns>
        public async Task<Reply<FutuQryHisEntrustResponse>> QryHisEntrust(FutuQryHisEntrustRequest request)
        {
            var reply = new Reply<FutuQryHisEntrustResponse>();
            // This uses the same paging as QryEntrust. With QueryRequestNum 50 and pages of 50, 50
            // and 12 rows, it makes three calls and collects 112 rows. With exactly 100 rows, a
            // third call returns none and the loop ends.
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";
            // A page shorter than the clamped page size, or any recorded error, ends the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Cleared so that only rows from the upcoming call decide whether another page is
                // requested.
                count = 0;
                await new UfxFunction(this.T2)
                {
                    FunctionNo = FutuFunctionKey.FUNC_HISORDER_QRY,
                    PackerHandler = packer =>
                    {
                        // Twelve fields, matched one for one and in order by the twelve AddValue
                        // calls. begin_date and end_date take the place of the exchange, contract
                        // and order filters used by the current-day query.
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("begin_date", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("end_date", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // BeginDate and EndDate are packed into fields declared as INT.
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.QueryRequestNum);
                        // This sends the cursor left by the previous page's last row.
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // This is the same row loop as in QryEntrust, but with more columns. Here
                        // entrust_time is read as an integer, whereas the current-day query reads
                        // it as a string.
                        while (!unpacker.IsEOF)
                        {
                            var list = reply.Result;
                            var item = new FutuQryHisEntrustResponse();
                            item.InitDate = unpacker.GetInt("init_date");
                            item.FundAccount = unpacker.GetStr("fund_account");
                            item.ClientName = unpacker.GetStr("client_name");
                            item.FuturesAccount = unpacker.GetStr("futures_account");
                            item.FutuCode = unpacker.GetStr("futu_code");
                            item.MoneyType = unpacker.GetStr("money_type");
                            item.ReportTime = unpacker.GetInt("report_time");
                            item.AmountPerHand = unpacker.GetInt("amount_per_hand");
                            item.ExchangeType = unpacker.GetStr("exchange_type");
                            item.EntrustNo = unpacker.GetStr("entrust_no");
                            item.HedgeType = unpacker.GetChar("hedge_type");
                            item.EntrustBS = unpacker.GetChar("entrust_bs");
                            item.FuturesDirection = unpacker.GetChar("futures_direction");
                            item.EntrustPrice = unpacker.GetDouble("entrust_price");
                            item.EntrustStatus = unpacker.GetChar("entrust_status");
                            item.BusinessAmount = unpacker.GetInt("business_amount");
                            item.BusinessBalance = unpacker.GetDouble("business_balance");
                            item.EntrustAmount = unpacker.GetInt("entrust_amount");
                            item.WithdrawAmount = unpacker.GetInt("withdraw_amount");
                            item.CurrEntrustMargin = unpacker.GetDouble("curr_entrust_margin");
                            item.EntrustType = unpacker.GetChar("entrust_type");
                            item.ConfirmId = unpacker.GetStr("confirm_id");
                            item.ForcedropReason = unpacker.GetChar("forcedrop_reason");
                            item.BatchNo = unpacker.GetInt("batch_no");
                            item.ErrorMessage = unpacker.GetStr("error_message");
                            item.EntrustProp = unpacker.GetStr("entrust_prop");
                            item.EntrustTime = unpacker.GetInt("entrust_time");
                            // Only the last row's position_str survives the page, and it becomes
                            // the cursor for the next request.
                            positionStr = unpacker.GetStr("position_str");

                            list.Add(item);
                            unpacker.Next();

                            // The page's row count is compared against the page size in the loop
                            // test to decide whether to fetch again.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Recording the error stops the loop at its next test, and the reply is
                        // returned carrying this message.
                        reply.SetError(ex.Message);
                    }
                }.Call(); ;
            }
            return reply;
        }
    }
}
