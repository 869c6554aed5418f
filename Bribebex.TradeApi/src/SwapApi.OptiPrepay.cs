/*
 * Sends four swap queries through UFX function calls and turns each returned dataset into a list
 * of typed rows. Each method follows the same pattern. It creates an empty Reply and builds a
 * UfxFunction on the class's shared dataHandler with a function number and three handlers: a
 * packer handler that declares the request fields and then adds their values, an unpacker handler
 * that walks the returned rows, and an exception handler that stores the error message on the
 * reply. The awaited Call drives these handlers, and the same reply object is returned afterwards.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 掉期交易接口
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 掉期场内合约表
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>响应</returns>
        public async Task<Reply<SwapOptiValueTableQryResponse>> SwapOptiValueTableQry(SwapOptiValueTableQryRequest request)
        {
            // The reply is created before the call so that both the unpack and exception handlers,
            // being closures, write into the same object that is returned at the end.
            Reply<SwapOptiValueTableQryResponse> reply = new Reply<SwapOptiValueTableQryResponse>();
            // Awaiting Call runs the handlers, and the method goes on only after it completes, so
            // the reply then holds either the appended rows or the recorded error.
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_OPTI_VALUE_TABLE_QRY,
                PackerHandler = p =>
                {
                    // Every field is declared with the same width and scale arguments; only the
                    // type differs. The fields are those whose values follow: token, contract,
                    // value date (INT) and trade unit.
                    p.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("contract_id", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("value_date", T2PackerFieldType.INT, 16000000, 4);
                    p.AddField("trade_unit", T2PackerFieldType.STRING, 16000000, 4);

                    // Values are added only after every field is declared, one per field and in
                    // the same order as the fields above.
                    p.AddValue(request.UserToken);
                    p.AddValue(request.ContractId);
                    p.AddValue(request.ValueDate);
                    p.AddValue(request.TradeUnit);
                },
                UnPackerHandler = unpacker =>
                {
                    // Taking a local reference to reply.Result means each Add below goes straight
                    // into the collection the caller receives.
                    var result = reply.Result; 
                    // The loop reads the current row, then advances. With three returned rows it
                    // runs three times and Result gains three entries. If the dataset is already
                    // at EOF, no rows are added and Result stays as it was created.
                    while (!unpacker.IsEOF)
                    {
                        // Missing columns take the defaults given here, so an absent date reads as
                        // 0 and an absent code as an empty string. ContractId is not read from the
                        // dataset but copied from the request, so every row carries the queried
                        // contract.
                        var response = new SwapOptiValueTableQryResponse()
                        {
                            MoneyType = unpacker.GetStr("money_type", ""),
                            TradeUnit = unpacker.GetStr("trade_unit", ""),
                            ValueDate = unpacker.GetInt("value_date", 0),
                            CompactBalance = unpacker.GetDouble("compact_balance", 0),
                            CostPrice = unpacker.GetDouble("cost_price", 0),
                            EndDate = unpacker.GetInt("end_date", 0),
                            Rate = unpacker.GetDouble("rate", 0),
                            StartDate = unpacker.GetInt("start_date", 0),
                            StockCode = unpacker.GetStr("stock_code", ""),
                            StockName = unpacker.GetStr("stock_name", ""),
                            UnitNetValue = unpacker.GetDouble("unit_net_value", 0),
                            UnitPrice = unpacker.GetDouble("unit_price", 0),
                            ValuePrice = unpacker.GetDouble("value_price", 0),
                            ValuePriceCny = unpacker.GetDouble("value_price_cny", 0),
                            ClientId = unpacker.GetStr("client_id", ""), 
                            ContractId = request.ContractId
                        };
                        // The row is appended before Next is called. Without Next, IsEOF would
                        // never change and the loop would keep adding the same row.
                        result.Add(response); 
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The message is stored on the reply rather than rethrown by this handler, so
                    // the caller learns of a failure from the returned reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The returned reply is the same object the handlers filled.
            return reply;
        }

        /// <summary>
        /// 掉期合约明细表
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>响应</returns>
        public async Task<Reply<SwapDealDetailQryResponse>> SwapDealDetailQry(SwapDealDetailQryRequest request)
        {
            // Uses the same call pattern as the value table query, but with the deal detail
            // function number and a wider row type.
            Reply<SwapDealDetailQryResponse> reply = new Reply<SwapDealDetailQryResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_OPTI_DEAL_DETAIL_QRY,
                PackerHandler = p =>
                {
                    // Four fields are declared here, and each gets one of the four values below in
                    // matching position.
                    p.AddField("version", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("value_date", T2PackerFieldType.INT, 16000000, 4);
                    p.AddField("trade_unit", T2PackerFieldType.STRING, 16000000, 4);

                    p.AddValue(request.UserToken);
                    p.AddValue(request.ContractId);
                    p.AddValue(request.ValueDate);
                    p.AddValue(request.TradeUnit);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the reply's own Result collection, as in the value
                    // table query.
                    var result = reply.Result; 
                    while (!unpacker.IsEOF)
                    {
                        // Besides the columns shared with the value table, this row reads option
                        // terms. HASKI is read as an integer while the other upper-case columns
                        // are doubles, and product_begin_price is read as a string although
                        // product_apply_price is a double.
                        var response = new SwapDealDetailQryResponse()
                        {
                            MoneyType = unpacker.GetStr("money_type", ""),
                            TradeUnit = unpacker.GetStr("trade_unit", ""),
                            ApplyPrice = unpacker.GetDouble("apply_price", 0),
                            CompactBalance = unpacker.GetDouble("compact_balance", 0),
                            BeginPrice = unpacker.GetDouble("begin_price", 0),
                            EndDate = unpacker.GetInt("end_date", 0),
                            Rate = unpacker.GetDouble("rate", 0),
                            StartDate = unpacker.GetInt("start_date", 0),
                            StockCode = unpacker.GetStr("stock_code", ""),
                            SettleMoneyType = unpacker.GetStr("settle_money_type", ""),
                            UPPERLEVERAGERATIO = unpacker.GetDouble("UPPERLEVERAGERATIO", 0),
                            CALLCAP = unpacker.GetDouble("CALLCAP", 0),
                            CALLLEVERAGERATIO = unpacker.GetDouble("CALLLEVERAGERATIO", 0),
                            COILSTRIKE = unpacker.GetDouble("COILSTRIKE", 0),
                            HASKI = unpacker.GetInt("HASKI", 0),
                            KIBARRIER = unpacker.GetDouble("KIBARRIER", 0),
                            LOWERLEVERAGERATIO = unpacker.GetDouble("LOWERLEVERAGERATIO", 0),
                            OptionsAmount = unpacker.GetDouble("options_amount", 0),
                            ProductApplyPrice = unpacker.GetDouble("product_apply_price", 0),
                            ProductBeginPrice = unpacker.GetStr("product_begin_price", ""),
                            ContractId = request.ContractId,
                            ClientId = unpacker.GetStr("client_id", ""),
                            OptionsType = unpacker.GetStr("options_type", "")
                        };
                        // ContractId on each row again comes from the request, not from the
                        // returned data.
                        result.Add(response); 
                        // Advancing here is what lets the loop reach EOF.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Failures surface only through the reply's error state.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 掉期预付流水查询
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>响应</returns>
        public async Task<Reply<SwapOptiPrePayQryResponse>> SwapOptiPrePayQry(SwapOptiPrePayQryRequest request)
        {
            // The prepayment balance query sends three fields and no trade unit, unlike the two
            // queries above.
            Reply<SwapOptiPrePayQryResponse> reply = new Reply<SwapOptiPrePayQryResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_OPTI_PREPAY_QRY,
                PackerHandler = p =>
                {
                    // Three fields are declared, matched by position with the three values that
                    // follow.
                    p.AddField("version", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("value_date", T2PackerFieldType.INT, 16000000, 4);

                    p.AddValue(request.UserToken);
                    p.AddValue(request.ContractId);
                    p.AddValue(request.ValueDate);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each returned row becomes one prepayment entry in the reply's Result
                    // collection.
                    var result = reply.Result; 
                    while (!unpacker.IsEOF)
                    {
                        // Each row holds a client's prepay balance and value date. Missing numbers
                        // default to 0 and missing text to an empty string.
                        var response = new SwapOptiPrePayQryResponse()
                        {
                            ClientId = unpacker.GetStr("client_id", ""),
                            ClientName = unpacker.GetStr("client_name", ""),
                            PrePayBalance = unpacker.GetDouble("prepay_balance", 0),
                            PartyNo = unpacker.GetStr("party_no", ""),
                            ValueDate = unpacker.GetInt("value_date", 0),
                            ContractId = request.ContractId
                        };
                        // Rows are added in the order the dataset returns them.
                        result.Add(response); 
                        // Next moves to the following row until IsEOF ends the loop.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The error message is kept on the reply for the caller to read.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The reply holds either the collected rows or the recorded error message.
            return reply;
        }

        /// <summary>
        /// 掉期场内交易流水
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>响应</returns>
        public async Task<Reply<SwapOptiPrepayFlowQryResponse>> SwapOptiPrepayFlowQry(SwapOptiPrepayFlowQryRequest request)
        {
            // The prepayment flow query sends the same three fields as the prepayment balance
            // query, but its rows describe settlements.
            Reply<SwapOptiPrepayFlowQryResponse> reply = new Reply<SwapOptiPrepayFlowQryResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_OPTI_PREPAY_FLOW_QRY,
                PackerHandler = p =>
                {
                    // The field order here must match the order of the AddValue calls below.
                    p.AddField("version", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);
                    p.AddField("value_date", T2PackerFieldType.INT, 16000000, 4);

                    p.AddValue(request.UserToken);
                    p.AddValue(request.ContractId);
                    p.AddValue(request.ValueDate);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are collected into the reply's Result collection as each one is read.
                    var result = reply.Result; 
                    while (!unpacker.IsEOF)
                    {
                        // PostDate is an integer, settle balance and rate are doubles, and the
                        // settle type, money type and trade unit are strings. Each defaults to 0
                        // or an empty string when absent.
                        var response = new SwapOptiPrepayFlowQryResponse()
                        {
                            ClientId = unpacker.GetStr("client_id", ""),
                            ClientName = unpacker.GetStr("client_name", ""),
                            PostDate = unpacker.GetInt("post_date", 0),
                            PartyNo = unpacker.GetStr("party_no", ""),
                            SettleBalance = unpacker.GetDouble("settle_balance", 0),
                            SettleMoneyType = unpacker.GetStr("settle_money_type", ""),
                            SettleRate = unpacker.GetDouble("settle_rate", 0),
                            SettleType = unpacker.GetStr("settle_type", ""),
                            TradeUnit = unpacker.GetStr("trade_unit", ""),
                            ContractId = request.ContractId
                        };
                        // ContractId on each appended row is the request's value.
                        result.Add(response); 
                        // Without this advance the loop would not terminate.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // As in the other queries, the exception handler records the message instead
                    // of returning a partial result by other means.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Callers should check the reply's error state before using Result.
            return reply;
        }
    }
}
