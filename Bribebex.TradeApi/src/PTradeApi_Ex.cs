/*
 * Four asynchronous methods of the partial PTradeApi class, each sending one UFX function call for
 * an income-bond order or withdrawal and returning a Reply. Every method follows the same path:
 * create the reply, build a UfxFunction on SysNodeId with a function number, declare fields after
 * HeaderPacker, write the values in the same order after RequestPacker, then call and await it.
 * The unpacker reads the entrust number from the answer into reply.Response, and the exception
 * handler records the exception message on the reply with SetError. The transfer order method also
 * reads the init date and passes a built entrust record to UfxCallback.HandleEntrustReply.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交易接口实现
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 收益凭证预约申购委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondEntrustResponse>> IncomeBondEntrust(IncomeBondEntrustRequest request)
        {
            // The reply is created before the call because the unpacker and exception lambdas
            // below close over it and fill it in; this same instance is returned once Call
            // completes.
            var reply = new Reply<IncomeBondEntrustResponse>();

            // FunctionNo selects the server function, here 362250, on the node given by SysNodeId;
            // ConfigureAwait(false) lets the continuation resume without the caller's
            // synchronization context.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362250,
                PackerHandler = packer =>
                {
                    // HeaderPacker runs before the field list and RequestPacker before the value
                    // list, so whatever they contribute keeps the same relative position in both
                    // lists.
                    HeaderPacker(packer);
                    // The field list must stay in step with the AddValue calls below: values carry
                    // no names, so the Nth value pairs with the Nth field, and inserting, removing
                    // or reordering in only one list shifts every later value into the wrong
                    // field.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("STOCK_CODE", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_PROP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_AMOUNT", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("QUOTE_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PT_ENTRUST_SRC", T2PackerFieldType.Int, 16000000, 4);

                    RequestPacker(packer, request);
                    // Seventeen values in the same order as the seventeen fields above,
                    // OP_ENTRUST_WAY first and PT_ENTRUST_SRC last.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.QuoteNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only ENTRUST_NO is read back, with the request's own entrust number passed
                    // as the default, so the response echoes the submitted number when the answer
                    // has no such field.
                    reply.Response.EntrustNo = unpacker.GetStr("ENTRUST_NO", request.EntrustNo);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            // If the exception handler ran, the reply holds the message set by SetError; callers
            // should check it before relying on Response.
            return reply;
        }



        /// <summary>
        /// 收益凭证预约赎回委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondWithdrawResponse>> IncomeBondWithdraw(IncomeBondWithdrawRequest request)
        {
            // Same shape as the subscription request, filled in by the lambdas below and returned
            // after the call.
            var reply = new Reply<IncomeBondWithdrawResponse>();

            // Function 362251; this withdrawal is addressed by ENTRUST_NO alone and sends no stock
            // code, entrust property or amount, unlike the entrust request.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362251,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Thirteen fields, matched one for one by the thirteen AddValue calls after
                    // RequestPacker; the same positional rule applies.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PT_ENTRUST_SRC", T2PackerFieldType.Int, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Falls back to the submitted entrust number in the same way as the
                    // subscription method.
                    reply.Response.EntrustNo = unpacker.GetStr("ENTRUST_NO", request.EntrustNo);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            return reply;
        }

        /// <summary>
        /// 收益凭证转让预约申购委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondPutBackEntrustResponse>> IncomeBondPutBackEntrust(IncomeBondPutBackEntrustRequest request)
        {
            // Unlike the other three methods, the unpacker here also forwards the result to
            // UfxCallback, so this reply is only one of two outputs.
            var reply = new Reply<IncomeBondPutBackEntrustResponse>();

            // Function 362252; this request sends ASSET_PROP rather than an entrust number, and
            // the order's number comes back from the server in ENTRUST_NO.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362252,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.String, 16000000, 4);
                    // ASSET_PROP is the eighth field and a Char; request.AssetProp is the eighth
                    // value, matching it by position.
                    packer.AddField("ASSET_PROP", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("STOCK_CODE", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_PROP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_AMOUNT", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PT_ENTRUST_SRC", T2PackerFieldType.Int, 16000000, 4);


                    // Sixteen values follow, in the same order as the sixteen fields declared
                    // above.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                    // Reads with an empty-string default first and, if that gives null or empty,
                    // retries with the single-argument overload. Example: an answer with no
                    // ENTRUST_NO yields "", the check is true, and the second call's result is
                    // kept.
                    response.EntrustNo = unpacker.GetStr("ENTRUST_NO", "");
                    if (string.IsNullOrEmpty(response.EntrustNo))
                    {
                        response.EntrustNo = unpacker.GetStr("ENTRUST_NO");
                    }
                    // INIT_DATE defaults to 0 when the answer does not supply it.
                    response.InitDate = unpacker.GetInt("INIT_DATE", 0);

                    // Builds an entrust record from the request plus the two values just read and
                    // hands it to HandleEntrustReply; being inside the unpacker, this runs only
                    // when the unpacker runs. EntrustingAmount is set to the full EntrustAmount,
                    // EntrustStatus is the fixed character '2', and QuoteNo is copied from the
                    // request object although it is not among the packed fields.
                    UfxCallback.HandleEntrustReply(new EntrustQryResponse {
                        EntrustNo = response.EntrustNo,
                        InitDate = response.InitDate,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustStatus = '2',
                        EntrustProp = request.EntrustProp,
                        QuoteNo = request.QuoteNo
                    }, false);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            // The reply returned here carries only EntrustNo and InitDate; the fuller record went
            // to the callback above.
            return reply;
        }


        /// <summary>
        /// 收益凭证转让预约申购撤单委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondPutBackWithdrawResponse>> IncomeBondPutBackWithdraw(IncomeBondPutBackWithdrawRequest request)
        {
            // Same pattern as IncomeBondWithdraw, with its own request and response types.
            var reply = new Reply<IncomeBondPutBackWithdrawResponse>();

            // Function 362253; the request is addressed by ENTRUST_NO and sends no asset property,
            // stock code or amount.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362253,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Thirteen fields matched by position with the thirteen values written after
                    // RequestPacker.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PT_ENTRUST_SRC", T2PackerFieldType.Int, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // As in the other withdrawal, the submitted entrust number is the default when
                    // the answer does not carry one.
                    reply.Response.EntrustNo = unpacker.GetStr("ENTRUST_NO", request.EntrustNo);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            // Errors recorded by the exception handler travel back on this reply rather than
            // through the callback used by the transfer order method.
            return reply;
        }




    }
}
