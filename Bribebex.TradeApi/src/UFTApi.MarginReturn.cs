/*
 * Sends margin-trading requests (a cancel, a collateral commit, a security return and a cash
 * repayment) through UfxFunction calls, each of which fills a Reply. Each public method creates
 * its Reply first. The PackerHandler writes the request into a T2 packer, the UnPackerHandler
 * (where one is set) copies the entrust number from the answer into reply.Response, and the
 * ExceptionHandler records a thrown exception's message with reply.SetError. The handlers capture
 * the reply, and each method returns it only after awaiting Call. The cancel packs through a
 * static helper; the other methods pack inline.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{

    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 融资融券撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request)
        {
            // Created before the UfxFunction so that its handler lambdas can capture it and write
            // into it.
            var reply = new Reply<WithdrawResponse>();
            // No UnPackerHandler is set, so nothing from the answer is copied into reply.Response.
            // Success shows only as the absence of an error.
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_RZRQ_ENTRUST_WITHDRAW,
                PackerHandler = packer => PackMarginWithdraw(packer, request),
                ExceptionHandler = (ex) =>
                {
                    // The exception is not rethrown here, so the caller learns of the failure only
                    // through the reply's error.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Packs the margin cancel (335004), for the awaited cancel and the request-numbered one.
        /// </summary>
        private static void PackMarginWithdraw(IT2Packer packer, MarginWithdrawRequest request)
        {
            // Nine fields are declared, and then nine values are added in the same order. Each
            // AddValue fills the next declared field, so reordering one list without the other
            // sends values into the wrong fields. For example, swapping the OpStation and BranchNo
            // values would put a station string into the Int BranchNo field. Every field in this
            // file is declared with the same 16000000 and 4 arguments.
            packer.AddField(Const.OpEntrustWay, T2PackerFieldType.String, 16000000, 4);
            packer.AddField(Const.OpStation, T2PackerFieldType.String, 16000000, 4);
            // BranchNo and EntrustNo are the integer fields of this request, and AssetProp is a
            // single Char; the rest are strings.
            packer.AddField(Const.BranchNo, T2PackerFieldType.Int, 16000000, 4);
            packer.AddField(Const.ClientId, T2PackerFieldType.String, 16000000, 4);
            packer.AddField(Const.FundAccount, T2PackerFieldType.String, 16000000, 4);
            packer.AddField(Const.Password, T2PackerFieldType.String, 16000000, 4);
            packer.AddField(Const.EntrustNo, T2PackerFieldType.Int, 16000000, 4);
            packer.AddField(Const.AssetProp, T2PackerFieldType.Char, 16000000, 4);
            packer.AddField(Const.EntrustProp, T2PackerFieldType.String, 16000000, 4);
            // Values begin only after every field has been declared.
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            // A key may carry the exchange after the number ("41:1" of PTrade's request-numbered
            // query, "41&1" of its order list); the integer field takes the number alone.
            packer.AddValue(request.EntrustNo?.Split(':', '&')[0]);
            packer.AddValue(request.AssetProp);
            packer.AddValue(request.EntrustProp);
        }

        /// <summary>
        /// 融资融券担保品提交
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginAssureCommit(MarginAssureCommitRequest request)
        {
            // Captured by the lambdas below, which fill either its Response or its error.
            var reply = new Reply<EntrustResponse>();
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_CRDT_ASSURE_COMMIT,
                PackerHandler = (packer) =>
                {
                    // Sixteen fields, matched one for one by the values added from the
                    // OpEntrustWay value onward. The two lists must keep the same order.
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.OpStation, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(Const.ClientId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.Password, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.UserToken, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.StockAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.ExchangeType, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.StockCode, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.EntrustAmount, T2PackerFieldType.Int, 16000000, 4);
                    // The credit fund and stock accounts are sent alongside the ordinary
                    // FundAccount and StockAccount declared above.
                    packer.AddField(Const.FundAccountCrdt, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.StockAccountCrdt, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.EntrustProp, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.EntrustBs, T2PackerFieldType.Char, 16000000, 4);
                    // CostPrice is declared as a String field, not a Double, so the request's
                    // value is sent in that form.
                    packer.AddField(Const.CostPrice, T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // Fills the Int EntrustAmount field, which is the eleventh declared field.
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.FundAccountCrdt);
                    packer.AddValue(request.StockAccountCrdt);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.CostPrice);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // The entrust number is read from the answer as a string, while the cancel
                    // above sends it in an Int field.
                    reply.Response.EntrustNo = unpacker.GetStr(Const.EntrustNo);
                },
                ExceptionHandler = (ex) =>
                {
                    // As in the cancel, an exception becomes the reply's error message rather than
                    // propagating to the caller.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 融资融券还券
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginSecuReturn(MarginSecuReturnRequest request)
        {
            // The same reply-first pattern is used, so the handlers below can capture this
            // instance.
            var reply = new Reply<EntrustResponse>();
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_CRDT_SECU_RETURN,
                PackerHandler = (packer) =>
                {
                    // Thirteen fields. Here ExchangeType is declared before StockAccount, the
                    // reverse of the collateral commit. The values below follow this method's own
                    // order, so the two methods cannot share one value sequence.
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.OpStation, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(Const.ClientId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.Password, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.UserToken, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.ExchangeType, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.StockAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.StockCode, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.EntrustAmount, T2PackerFieldType.Int, 16000000, 4);
                    // CompactId and WithdrawFlag both go out as strings; they are the only fields
                    // this method adds beyond the shared account and stock fields.
                    packer.AddField(Const.CompactId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.WithdrawFlag, T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    // EntrustAmount goes into the Int field declared at the same position in the
                    // list above.
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.CompactId);
                    packer.AddValue(request.WithdrawFlag);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // The answer's entrust number becomes the Response of this security-return
                    // reply.
                    reply.Response.EntrustNo = unpacker.GetStr(Const.EntrustNo);
                },
                ExceptionHandler = (ex) =>
                {
                    // The failure message is stored on the reply; the method still returns
                    // normally.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 融资现金还款
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginCashReturn(MarginCashReturnRequest request)
        {
            // The reply is captured by the handlers before Call runs.
            var reply = new Reply<EntrustResponse>();
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_CRDT_CASH_RETURN,
                PackerHandler = (packer) =>
                {
                    // Nine fields, covering credentials, a money type and the repayment amount.
                    // Values follow in the same order.
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.OpStation, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(Const.ClientId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.Password, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.UserToken, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Const.MoneyType, T2PackerFieldType.String, 16000000, 4);
                    // OccurBalance is the only field in this file declared as Double.
                    packer.AddField(Const.OccurBalance, T2PackerFieldType.Double, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.MoneyType);
                    // Must stay last to match OccurBalance's position as the final declared field.
                    packer.AddValue(request.OccurBalance);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Copies the entrust number of the repayment into the reply, in the same way
                    // as the other entrust methods.
                    reply.Response.EntrustNo = unpacker.GetStr(Const.EntrustNo);
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception's message becomes the reply's error.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        private sealed partial class PositionQryCallState
        {
            /// <summary>
            /// Holds a position query's request together with the reply that answers it, so both
            /// can travel as one object.
            /// </summary>
            public PositionQryRequest request;
            public Reply<PositionQryResponse> reply;
        }
    }
}
