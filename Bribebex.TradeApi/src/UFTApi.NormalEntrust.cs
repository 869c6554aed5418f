/*
 * Wraps remote trade-counter functions as async methods that return a Reply instead of throwing.
 * Each method creates a Reply and builds a UfxFunction with a function number and three callbacks.
 * The packer callback declares every request field and then adds the values in the same order. The
 * unpacker callback copies result fields into the Reply, and the exception callback stores the
 * exception message through SetError. Because the callbacks write into the Reply captured from the
 * method, it is returned only after Call has been awaited.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Queries bond pledge holdings under function 333105 and can return several rows. Each row
        /// becomes one BondImpawnQryResponse in reply.Result.
        /// </summary>
        public async Task<Reply<BondImpawnQryResponse>> CbondImpawnPrice(BondImpawnQryRequest request)
        {
            // The Reply is created before the UfxFunction because all three callbacks capture it
            // and write their results or error into it.
            Reply<BondImpawnQryResponse> reply = new Reply<BondImpawnQryResponse>();
            
            UfxFunction function = new UfxFunction
            {
                FunctionNo = 333105,
                PackerHandler = (packer) =>
                { 
                    // Field declarations must all come before any value, and their order sets the
                    // column order. The AddValue calls below follow the same sequence of eight, so
                    // a new field needs its value at the matching position.
                    packer.AddField($"branch_no", T2PackerFieldType.Int4, 16000000, 4);
                    packer.AddField($"op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField($"op_station", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"client_id", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"fund_account", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"password", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"position_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"request_num", T2PackerFieldType.Int4, 16000000, 4);

                    // Values are positional and pair one-to-one with the declared fields above:
                    // branch_no gets BranchNo, op_entrust_way gets OpEntrustWay, and so on down to
                    // request_num.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended to the list the Reply already holds in Result. The handler
                    // never creates or replaces that list.
                    List<BondImpawnQryResponse> responses = reply.Result;
                   
                    // A result with no rows is already at EOF, so no rows are added and Result
                    // keeps whatever it held before.
                    while (!unpacker.IsEOF)
                    {
                        BondImpawnQryResponse response = new BondImpawnQryResponse
                        {
                            ExchangeName = unpacker.GetStr($"exchange_name"),
                            ExchangeType = unpacker.GetStr($"exchange_type"),
                            PreInAmount = unpacker.GetInt($"pre_in_amount"),
                            PreOutAmount = unpacker.GetInt($"pre_out_amount"),
                            StockAccount = unpacker.GetStr($"stock_account"),
                            StockCode = unpacker.GetStr($"stock_code"),
                            StockName = unpacker.GetStr($"stock_name"),
                            StoreAmount = unpacker.GetInt($"store_amount"),
                            PositionStr = unpacker.GetStr($"position_str")
                        };

                        // Each row carries its own position_str, the same field the request sends
                        // in as PositionStr.
                        responses.Add(response);

                        // Next advances to the following row; without it IsEOF never changes and
                        // the loop keeps adding copies of the same row.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) => reply.SetError(ex.Message),
            };
            // The Reply is only complete once this task finishes. Either the unpacker has filled
            // Result or the exception handler has set the error.
            var f = function.Call();
            await f;

            // Callers must check the Reply for an error, because failures reported to
            // ExceptionHandler end up here rather than as thrown exceptions.
            return reply;
        }

        /// <summary>
        /// Sends the code-enter call for one security and reads back a single record of prices,
        /// available balance and amounts, and eligibility flags into reply.Response.
        /// </summary>
        public async Task<Reply<InputConfirmResponse>> InputConfirm(SecuCodeEnterRequest request)
        {
            Reply<InputConfirmResponse> reply = new Reply<InputConfirmResponse>();

            // The UfxFunction is built and called in one expression, unlike CbondImpawnPrice, but
            // it behaves the same: the await finishes before the Reply is returned.
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_TRADE_CODE_ENTER,
                PackerHandler = (packer) =>
                {
                    packer.AddField($"op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField($"op_station", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"branch_no", T2PackerFieldType.Int4, 16000000, 4);
                    packer.AddField($"client_id", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"fund_account", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"password", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"user_token", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"exchange_type", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"stock_account", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"stock_code", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"entrust_prop", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField($"entrust_type", T2PackerFieldType.Char, 16000000, 4);

                    // Thirteen values, in the same order as the thirteen declared fields, from
                    // op_entrust_way through entrust_type.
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
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only the current record is read and Next is never called, so if the counter
                    // returns more rows, only the first is kept.
                    InputConfirmResponse response = reply.Response;

                    response.StockCode = unpacker.GetStr($"stock_code");
                    response.StockName = unpacker.GetStr($"stock_name");
                    response.StockType = unpacker.GetStr($"stock_type");
                    response.MoneyType = unpacker.GetStr($"money_type");
                    response.UpPrice = unpacker.GetDouble($"up_price");
                    response.DownPrice = unpacker.GetDouble($"down_price");
                    response.LastPrice = unpacker.GetDouble($"last_price");
                    response.EnableBalance = unpacker.GetDouble($"enable_balance");
                    response.EnableAmount = unpacker.GetInt($"enable_amount");
                    response.TransmitAmount = unpacker.GetInt($"transmit_amount");
                    // error_no and error_info are read as ordinary result fields into the
                    // response. They are separate from the Reply error that SetError sets when the
                    // call raises an exception.
                    response.ErrorNo = unpacker.GetInt($"error_no");
                    response.ErrorInfo = unpacker.GetStr($"error_info");
                    response.EligRiskFlag = unpacker.GetChar($"elig_risk_flag");
                    response.EligInvestkindFlag = unpacker.GetChar($"elig_investkind_flag");
                    response.EligTermFlag = unpacker.GetChar($"elig_term_flag");
                    response.EnableFlag = unpacker.GetChar($"enable_flag");
                },
                ExceptionHandler = (ex) => reply.SetError(ex.Message),
            }.Call();

            return reply;
        }

        /// <summary>
        /// Asks the counter how much can be bought for the given security and price. Only
        /// enable_amount and enable_buy_amount are copied into reply.Response.
        /// </summary>
        public async Task<Reply<EnableBuyQryResponse>> MaxBuyQryResponse(SecuMaxBuyQryRequest request)
        {
            Reply<EnableBuyQryResponse> reply = new Reply<EnableBuyQryResponse>();

            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_MAX_BUY_QRY,
                PackerHandler = (packer) =>
                {
                    packer.AddField($"op_entrust_way", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"op_station", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"branch_no", T2PackerFieldType.Int4, 16000000, 4);
                    packer.AddField($"client_id", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"fund_account", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"password", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"user_token", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"exchange_type", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"stock_account", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"stock_code", T2PackerFieldType.Str, 16000000, 4);
                    // Unlike InputConfirm, this request carries entrust_price as a Double, placed
                    // between stock_code and entrust_prop. Its value is added at the same position
                    // below.
                    packer.AddField($"entrust_price", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField($"entrust_prop", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField($"entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField($"entrust_type", T2PackerFieldType.Char, 16000000, 4);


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
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // The unpacker writes into the Response object the Reply already holds, so
                    // nothing is assigned back to reply.Response.
                    EnableBuyQryResponse response = reply.Response;
                    response.EnableAmount = unpacker.GetInt($"enable_amount");
                    response.EnableBuyAmount = unpacker.GetInt($"enable_buy_amount");
                },
                ExceptionHandler = (ex) => reply.SetError(ex.Message),
            }.Call();

            return reply;
        }

        /// <summary>
        /// Places an order with the fields packed by PackNormalEntrust and reads back the order
        /// number and time. An exception during the call leaves these unset and records its message
        /// on the Reply.
        /// </summary>
        public async Task<Reply<EntrustResponse>> NormalEntrust(MarginEntrustRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_RZRZQ_ENTRUST,
                PackerHandler = packer => PackNormalEntrust(packer, request),
                UnPackerHandler = unpacker =>
                {
                    // The counter's order number comes back to the order panel.
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");
                    // entrust_time is read as an integer, while entrust_no is kept as a string.
                    reply.Response.EntrustTime = unpacker.GetInt("entrust_time");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // Returned only after Call completes, so EntrustNo and EntrustTime are set unless the
            // exception handler ran instead.
            return reply;
        }

        /// <summary>
        /// Packs the margin order (335002), for the awaited order and the request-numbered one.
        /// </summary>
        private static void PackNormalEntrust(IT2Packer packer, MarginEntrustRequest request)
        {
            // Declares sixteen fields. entrust_amount, entrust_price and cash_group_prop are the
            // ones this order adds beyond the fields used by the max-buy query, and
            // cash_group_prop is declared last.
            packer.AddField($"op_entrust_way", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"op_station", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"branch_no", T2PackerFieldType.Int4, 16000000, 4);
            packer.AddField($"client_id", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"fund_account", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"password", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"user_token", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"exchange_type", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"stock_account", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"stock_code", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"entrust_amount", T2PackerFieldType.Int4, 16000000, 4);
            packer.AddField($"entrust_price", T2PackerFieldType.Double, 16000000, 4);
            packer.AddField($"entrust_bs", T2PackerFieldType.Char, 16000000, 4);
            packer.AddField($"entrust_prop", T2PackerFieldType.Str, 16000000, 4);
            packer.AddField($"entrust_type", T2PackerFieldType.Char, 16000000, 4);
            packer.AddField($"cash_group_prop", T2PackerFieldType.Char, 16000000, 4);


            // Sixteen values in exactly the declared field order. For example, EntrustAmount is
            // the eleventh value and pairs with entrust_amount, and CashGroupProp closes the list.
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
            packer.AddValue(request.EntrustAmount);
            packer.AddValue(request.EntrustPrice);
            packer.AddValue(request.EntrustBs);
            packer.AddValue(request.EntrustProp);
            packer.AddValue(request.EntrustType);
            packer.AddValue(request.CashGroupProp);
        }
    }
}
