/*
 * Queries historical fund flows, orders and fills through UFX function calls, each building a
 * typed Reply from the rows that come back. Every method follows the same path. It creates an
 * empty Reply, then describes the request as a list of named, typed fields followed by the
 * matching values in the same order. It awaits the call, copies each returned row into one
 * response object appended to Reply.Result, and routes errors passed to the exception handler into
 * the Reply's error instead of rethrowing them. No state is shared between the methods; each call
 * owns its own Reply.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json.Linq;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        #region 获取历史资金流水
        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an ISecuApi
        /// reference, not through an UFTApi variable.
        /// </summary>
        async Task<Reply<HisCapitalFlowQryResponse>> ISecuApi.QueryHisCapitalFlow(HisCapitalFlowQryRequest request)
        {


            // The object initializer sets nothing; rows are later added to Result, which is used
            // as a list without being created here.
            var reply = new Reply<HisCapitalFlowQryResponse>
            {

            };

            // The handlers below are lambdas that close over request and reply, so everything the
            // call produces lands in this one reply object before it is returned.
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_HIS_FUNDJOUR_QRY,
                PackerHandler = packer =>
                    {
                        // The packer pairs fields and values by position: the twelve AddField
                        // calls declare the schema, and the twelve AddValue calls below must
                        // follow the same order, or values land under the wrong field names.
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                        packer.AddField("op_station", T2PackerFieldType.Str);
                        packer.AddField("branch_no", T2PackerFieldType.Int);
                        packer.AddField("client_id", T2PackerFieldType.Str);
                        packer.AddField("fund_account", T2PackerFieldType.Str);
                        packer.AddField("password", T2PackerFieldType.Str);
                        packer.AddField("password_type", T2PackerFieldType.Str);
                        packer.AddField("money_type", T2PackerFieldType.Str);
                        packer.AddField("begin_date", T2PackerFieldType.Int);
                        packer.AddField("end_date", T2PackerFieldType.Int);
                        packer.AddField("position_str", T2PackerFieldType.Str);
                        packer.AddField("request_num", T2PackerFieldType.Int);

                        // Values follow the field order above, so the value in the seventh slot,
                        // request.UserToken, is what is sent under password_type.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.MoneyType);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.PositionStr);
                        packer.AddValue(request.RequestNum);
                    },
                UnPackerHandler = unpacker =>
                    {
                        // Reads one row per iteration until the unpacker reports end of data; an
                        // empty result set skips the loop and leaves Result empty.
                        while (!unpacker.IsEOF)
                        {
                            var response = new HisCapitalFlowQryResponse();
                            // OpAccount is taken from the request's FundAccount rather than from
                            // the returned row, so every row carries the account that was queried.
                            response.OpAccount = request.FundAccount;
                            response.BusinessFlag = unpacker.GetInt("business_flag");
                            response.BusinessName = unpacker.GetStr("business_name");
                            response.InitDate = unpacker.GetInt("init_date");
                            response.MoneyType = unpacker.GetStr("money_type");
                            response.OccurBalance = unpacker.GetDouble("occur_balance");
                            response.PostBalance = unpacker.GetDouble("post_balance");
                            response.Remark = unpacker.GetStr("remark");
                            response.SerialNo = unpacker.GetInt("serial_no");
                            // The returned position_str of the last row can be passed back as
                            // request.PositionStr, together with RequestNum, to continue paging.
                            response.PositionStr = unpacker.GetStr("position_str");

                            reply.Result.Add(response);

                            // Advancing is required; without Next the IsEOF check never changes
                            // and the loop would keep adding the same row.
                            unpacker.Next();
                        }
                    },
                ExceptionHandler = ex =>
                    {
                        // Only the exception message is kept; any rows already added to Result
                        // stay in the reply alongside the error.
                        reply.SetError(ex.Message);
                    }
            }.Call();

            // The reply is returned in both the success and error cases, so callers must check its
            // error state rather than rely on an exception.
            return reply;
        }
        #endregion

        #region 获取历史委托查询
        /// <summary>
        /// Same request, row-reading and error flow as QueryHisCapitalFlow, with no money_type
        /// field and a different field set per row.
        /// </summary>
        async Task<Reply<HisEntrustQryResponse>> ISecuApi.QueryHisEntrust(HisEntrustQryRequest request)
        {


            var reply = new Reply<HisEntrustQryResponse>
            {

            };

            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_HIS_ENTRUST_QRY,
                PackerHandler = packer =>
                {
                    // Here op_entrust_way is declared as Str, whereas the fund-flow query declares
                    // it as Char.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Str);
                    packer.AddField("op_station", T2PackerFieldType.Str);
                    packer.AddField("branch_no", T2PackerFieldType.Int);
                    packer.AddField("client_id", T2PackerFieldType.Str);
                    packer.AddField("fund_account", T2PackerFieldType.Str);
                    packer.AddField("password", T2PackerFieldType.Str);
                    packer.AddField("password_type", T2PackerFieldType.Str);
                    packer.AddField("begin_date", T2PackerFieldType.Int);
                    packer.AddField("end_date", T2PackerFieldType.Int);
                    packer.AddField("position_str", T2PackerFieldType.Str);
                    packer.AddField("request_num", T2PackerFieldType.Int);
                    


                    // Eleven values matching the eleven fields above in order; UserToken again
                    // fills the password_type slot.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // The begin_date field receives request.StartDate.
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);

                },
                UnPackerHandler = unpacker =>
                {
                    // One HisEntrustQryResponse per returned row, read until end of data.
                    while (!unpacker.IsEOF)
                    {
                        // Both EntrustNo and OrderId are read from the same entrust_no column, so
                        // the two always hold equal values.
                        var response = new HisEntrustQryResponse
                        {
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            StockAccount = unpacker.GetStr("stock_account"),
                            StockCode = unpacker.GetStr("stock_code"),
                            EntrustBS = unpacker.GetChar("entrust_bs"),
                            BusinessPrice = unpacker.GetDouble("business_price"),
                            BusinessAmount = unpacker.GetInt("business_amount"),
                            EntrustNo = unpacker.GetStr("entrust_no"),
                            StockName = unpacker.GetStr("stock_name"),
                            ReportNo = unpacker.GetInt("report_no"),
                            EntrustProp = unpacker.GetStr("entrust_prop"),
                    
                            OrderId = unpacker.GetStr("entrust_no"),
                            OrigOrderId = unpacker.GetStr("orig_order_id"),
                            BatchNo = unpacker.GetInt("batch_no"),
                            CancelInfo = unpacker.GetStr("cancel_info"),
                            EntrustAmount = unpacker.GetInt("entrust_amount"),
                            EntrustDate = unpacker.GetInt("entrust_date"),
                            EntrustPrice = unpacker.GetDouble("entrust_price"),
                            EntrustStatus = unpacker.GetChar("entrust_status"),
                            EntrustTime = unpacker.GetInt("entrust_time"),
                            EntrustType = unpacker.GetChar("entrust_type"),
                            ReportTime = unpacker.GetInt("report_time"),
                            WithdrawAmount = unpacker.GetInt("withdraw_amount"),
                            BusinessBalance = unpacker.GetDouble("business_balance"),                            
                            CurrDate = unpacker.GetInt("curr_date"),
                            FrozenBalance = unpacker.GetDouble("frozen_balance"),
                            SeatNo = unpacker.GetStr("seat_no"),
                            PositionStr = unpacker.GetStr("position_str")
                        };
                        // Rows are appended in the order the unpacker returns them; no sorting or
                        // deduplication is done.
                        reply.Result.Add(response);

                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The error message replaces nothing else; Result keeps whatever rows were
                    // added before the failure.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
        #endregion

        #region 获取历史成交查询
        /// <summary>
        /// Follows the same flow as the other two queries, adding a stock_code filter to the
        /// request and reading only a few trade fields per row.
        /// </summary>
        async Task<Reply<HisDealQryResponse>> ISecuApi.QueryHisDeal(HisDealQryRequest request)
        {


            var reply = new Reply<HisDealQryResponse>
            {

            };

            // The function number is written as a literal here, while the other two methods use
            // UFTFunctionKey constants.
            await new UfxFunction
            {
                FunctionNo = 339305,
                PackerHandler = packer =>
                {
                    // This field list declares password_type first, so the value order below
                    // starts with UserToken to stay aligned.
                    packer.AddField("password_type", T2PackerFieldType.Str);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Str);
                    packer.AddField("op_station", T2PackerFieldType.Str);
                    packer.AddField("branch_no", T2PackerFieldType.Int);
                    packer.AddField("client_id", T2PackerFieldType.Str);
                    packer.AddField("fund_account", T2PackerFieldType.Str);
                    packer.AddField("password", T2PackerFieldType.Str);
                    packer.AddField("begin_date", T2PackerFieldType.Int);
                    packer.AddField("end_date", T2PackerFieldType.Int);
                    packer.AddField("stock_code", T2PackerFieldType.Str);
                    packer.AddField("position_str", T2PackerFieldType.Str);
                    packer.AddField("request_num", T2PackerFieldType.Int);



                    // The first value matches the first declared field, password_type; the
                    // remaining eleven follow the field order above.
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The begin_date field receives request.StartDate, as in the order query.
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    // StockCode is the only filter besides dates and paging; what an empty code
                    // does is up to the server.
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);

                },
                UnPackerHandler = unpacker =>
                {
                    // One HisDealQryResponse per returned row, read until end of data.
                    while (!unpacker.IsEOF)
                    {
                        // SerialNo is read from the business_no column, not serial_no; other
                        // response properties are left at their defaults.
                        var response = new HisDealQryResponse
                        {
                            BusinessAmount = unpacker.GetInt("business_amount"),
                            SerialNo = unpacker.GetInt("business_no"),
                            BusinessPrice = unpacker.GetDouble("business_price"),
                            BusinessTime = unpacker.GetInt("business_time"),
                            BusinessBalance = unpacker.GetDouble("business_balance"),


                        };
                        // Each row is appended in the order the server returns it.
                        reply.Result.Add(response);

                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // As in the other queries, the exception is turned into an error on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // The reply carries either the collected rows or an error message, and possibly both.
            return reply;
        }
        #endregion

    }
}
