/*
 * Sends option orders and order cancellations to a gateway as packed function calls, and turns the
 * unpacked answers into Reply objects. Each public method creates a Reply and looks up the stock
 * account for the request's exchange type. It then sets up a UfxFunction whose packer lambda
 * writes a field list and then the values in the same order, and whose unpacker lambda fills the
 * reply. The lambdas capture the reply, so the method returns it only after awaiting the Call
 * task. Entrust turns the returned entrust number into a key that includes the exchange type and
 * pushes a local order record, while Withdraw strips that key back to the bare number before
 * sending.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        #region 合约信息查询
        #endregion

        #region 期权委托
        /// <summary>
        /// 委托提交
        /// </summary>
        public async Task<Reply<OptionEntrustResponse>> Entrust(OptionEntrustRequest request)
        {
            // The reply is created first so that the unpacker and exception handlers below can
            // write into it through their closures, and the method returns this same object.
            var reply = new Reply<OptionEntrustResponse>();

            // The stock account is looked up from the exchange type rather than read from the
            // request, and is sent as the stock_account value.
            string stockAccount = FindStockAccount(request.ExchangeType);

            // FunctionNo selects the entrust function. Call starts the request and returns a task,
            // which is awaited further down.
            var dicTask = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_OPT_ENTRUST,
                PackerHandler = packer =>
                {
                    // Nineteen fields are declared here, and the nineteen AddValue calls that
                    // follow fill them by position. A field added or moved here needs its value
                    // placed at the same position below.
                    packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("option_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_price", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_oc", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("covered_flag", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                    // Values bind by position only, so the first value fills cust_code and the
                    // fourth fills op_branch_no, and BranchNo is sent in both of these places.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // password_type receives the literal '2' in every call rather than a value
                    // from the request.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.EntrustOC);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.EntrustProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // The unpacker reads the result by field name, taking entrust_no as a string
                    // and the date, report, batch and time values as ints.
                    reply.Response.InitDate = unpacker.GetInt("init_date");
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");
                    reply.Response.ReportNo = unpacker.GetInt("report_no");
                    reply.Response.BatchNo = unpacker.GetInt("batch_no");
                    reply.Response.EntrustTime = unpacker.GetInt("entrust_time");
                    // The raw entrust number is replaced by its keyed form, which combines it with
                    // the exchange type. The reply and the local record then use the same key that
                    // the order query produces. Withdraw strips this back off before it sends
                    // a cancel.
                    reply.Response.EntrustNo = FormatKey(reply.Response.EntrustNo, request.ExchangeType);
                    //委托成功时推本地
                    UfxCallback.HandleEntrustReply(new OptionQryEntrustResponse()
                    {
                        InitDate = reply.Response.InitDate,
                        BatchNo = reply.Response.BatchNo,
                        ExchangeType = request.ExchangeType,
                        EntrustNo = reply.Response.EntrustNo,
                        FundAccount = request.FundAccount,
                        OptionCode = request.OptionCode,
                        EntrustBS = request.EntrustBS,
                        EntrustOC = request.EntrustOC,
                        CoveredFlag = request.CoveredFlag,
                        EntrustAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustStatus = '0',
                        EntrustType = '0',
                        EntrustTime = reply.Response.EntrustTime,
                        EntrustProp = request.EntrustProp
                    }, true);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // The method waits for the call task before returning the reply that the handlers
            // fill.
            await dicTask;

            // When the call fails, the reply carries the exception message set through SetError.
            return reply;
        }
        #endregion

        #region 期权撤单
        /// <summary>
        /// 期权撤单
        /// </summary>
        public async Task<Reply<OptionWithdrawResponse>> Withdraw(OptionWithdrawRequest request)
        {
            // As in Entrust, the reply is shared with the handler lambdas and returned after the
            // call task finishes.
            var reply = new Reply<OptionWithdrawResponse>();

            // Callers pass the keyed entrust number that Entrust and the order query return.
            // The gateway expects the bare number, so the suffix is removed first. This also
            // updates the caller's request object.
            request.EntrustNo = StripEntrustSuffix(request.EntrustNo);

            // The stock account comes from the exchange type, the same lookup that Entrust
            // uses.
            string stockAccount = FindStockAccount(request.ExchangeType);

            // This follows the same pattern as Entrust, but uses the withdraw function number and
            // a shorter field list that carries the order's entrust number instead of the order
            // details.
            var dicTask = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_OPT_WITHDRAW,
                PackerHandler = packer =>
                {
                    // Thirteen fields are declared, followed by thirteen values in the same order.
                    // stock_account is the sixth field here, not the eleventh as in Entrust, so
                    // stockAccount is also the sixth value.
                    packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The same literal '2' is sent for password_type as in Entrust.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // This is the bare number returned by StripEntrustSuffix, because the request
                    // was updated before the packer runs.
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                },
                UnPackerHandler = unpacker =>
                {
                    // The returned entrust_no is stored as the gateway sends it, without
                    // FormatKey, unlike the numbers from Entrust and the order query.
                    reply.Response.InitDate = unpacker.GetInt("init_date");
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");
                    // entrust_no_old is read as a second string next to entrust_no, and both keep
                    // the form in which the gateway returns them.
                    reply.Response.EntrustNoOld = unpacker.GetStr("entrust_no_old");
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // The reply is returned only after this task finishes, so the unpacker or the
            // exception handler has had the chance to fill it.
            await dicTask;

            return reply;
        }
        #endregion

        #region 期权委托查询
        #endregion

    }
}
