/*
 * Sends three margin-account queries to the counter and turns the reply rows into typed records:
 * positions, entrusts and deals. Each method creates a Reply and then fills one UfxFunction with
 * three handlers. The packer handler declares the request fields and then adds the values in the
 * same order. The unpacker handler turns reply rows into records in reply.Result; the first two
 * methods walk the rows themselves, and the deal query passes the unpacker and the result list to
 * ReadMarginDeals. The exception handler stores the exception's message in the reply. The function
 * is started with Call, which is awaited before the reply is returned.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Bribebex.Core;
using Bribebex.Debug;
using Newtonsoft.Json;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 恒生 UFT柜台通讯接口
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Asks the counter for positions with FUNC_SECU_RZRQ_STOCK_QRY and builds one
        /// PositionQryResponse from each returned row.
        /// </summary>
        public async Task<Reply<PositionQryResponse>> PositionQryAsync(PositionQryRequest request)
        {
            var reply = new Reply<PositionQryResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_RZRQ_STOCK_QRY,
                PackerHandler = packer =>
                {
                    // AddValue takes no field name, so values are matched to these declarations by
                    // position. Adding, removing or reordering a field here needs the same change
                    // in the AddValue block below, or values go out under the wrong names.
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);

                    // There are eleven values, one for each field declared above and in the same
                    // order. BranchNo and RequestNum fill the two Int fields, and AssetProp fills
                    // the Char field.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads rows until IsEOF. Next at the end of each pass moves to the following
                    // row; without it the loop would never end. If the reply has no rows, the body
                    // never runs and Result keeps whatever the new Reply started with.
                    while (!unpacker.IsEOF)
                    {
                        var rs = reply.Result;
                        // Every row also carries its own position_str, the same field the request
                        // sends.
                        rs.Add(new PositionQryResponse
                        {
                            FundAccount = unpacker.GetStr("fund_account"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            StockAccount = unpacker.GetStr("stock_account"),
                            StockCode = unpacker.GetStr("stock_code"),
                            StockName = unpacker.GetStr("stock_name"),
                            CurrentAmount = unpacker.GetInt("current_amount"),
                            HoldAmount = unpacker.GetInt("hold_amount"),
                            EnableAmount = unpacker.GetInt("enable_amount"),
                            LastPrice = unpacker.GetDouble("last_price"),
                            CostPrice = unpacker.GetDouble("cost_price"),
                            IncomeBalance = unpacker.GetDouble("income_balance"),
                            IncomeBalanceNofare = unpacker.GetDouble("income_balance_nofare"),
                            HandFlag = unpacker.GetChar("hand_flag"),
                            MarketValue = unpacker.GetDouble("market_value"),
                            AvBuyPrice = unpacker.GetDouble("av_buy_price"),
                            AvIncomeBalance = unpacker.GetDouble("av_income_balance"),
                            CostBalance = unpacker.GetDouble("cost_balance"),
                            UncomeBuyAmount = unpacker.GetInt("uncome_buy_amount"),
                            UncomeSellAmount = unpacker.GetInt("uncome_sell_amount"),
                            EntrustSellAmount = unpacker.GetInt("entrust_sell_amount"),
                            RealBuyAmount = unpacker.GetInt("real_buy_amount"),
                            RealSellAmount = unpacker.GetInt("real_sell_amount"),
                            ProfitRatio = unpacker.GetDouble("profit_ratio"),
                            PositionStr = unpacker.GetStr("position_str"),
                        });
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception's message is kept. The method still returns the reply
                    // rather than rethrowing.
                    reply.SetError(ex.Message);
                },
            }
            .Call();
            // Reached after the awaited Call has finished, so the reply holds whatever rows or
            // error the handlers put into it.
            return reply;
        }

        /// <summary>
        /// Queries margin entrusts. The function number is written here as the literal 335103, not
        /// as a UFTFunctionKey constant like the other two queries.
        /// </summary>
        public async Task<Reply<MarginEntrustQryResponse>> MarginEntrustQryAsync(MarginEntrustQryRequest request)
        {
            var reply = new Reply<MarginEntrustQryResponse>();
            await new UfxFunction
            {
                FunctionNo = 335103,
                PackerHandler = packer =>
                {
                    // This field set differs from the position query: there is no user_token,
                    // stock_code or asset_prop, and cash_group_prop comes last. The value block
                    // below follows this exact order.
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("cash_group_prop", T2PackerFieldType.Char, 16000000, 4);

                    // These are the nine values for the nine fields declared above. CashGroupProp
                    // is added last to match its declaration.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.CashGroupProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // Result is fetched once before the loop, and every row's item is appended to
                    // that same list.
                    var rs = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // BusinessBalance is not read from the reply. It is computed by reading
                        // business_price and business_amount again and multiplying them; for
                        // example, 10.5 and 200 give 2100.0. EntrustDate and InitDate are both
                        // filled from init_date. cash_group_prop is the only field read with an
                        // extra argument, '1'.
                        var item = new MarginEntrustQryResponse
                        {
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            FundAccount = unpacker.GetStr("fund_account"),
                            StockAccount = unpacker.GetStr("stock_account"),
                            StockCode = unpacker.GetStr("stock_code"),
                            EntrustBS = unpacker.GetChar("entrust_bs"),
                            BusinessPrice = unpacker.GetDouble("business_price"),
                            BusinessAmount = unpacker.GetInt("business_amount"),
                            BusinessBalance = unpacker.GetDouble("business_price") * unpacker.GetInt("business_amount"),
                            EntrustNo = unpacker.GetStr("entrust_no"),
                            StockName = unpacker.GetStr("stock_name"),
                            ReportNo = unpacker.GetInt("report_no"),
                            EntrustProp = unpacker.GetStr("entrust_prop"),
                            OrigOrderId = unpacker.GetStr("orig_order_id"),
                            BatchNo = unpacker.GetInt("batch_no"),
                            CancelInfo = unpacker.GetStr("cancel_info"),
                            EntrustAmount = unpacker.GetInt("entrust_amount"),
                            EntrustDate = unpacker.GetInt("init_date"),
                            EntrustPrice = unpacker.GetDouble("entrust_price"),
                            EntrustStatus = unpacker.GetChar("entrust_status"),
                            EntrustTime = unpacker.GetInt("entrust_time"),
                            EntrustType = unpacker.GetChar("entrust_type"),
                            InitDate = unpacker.GetInt("init_date"),
                            PositionStr = unpacker.GetStr("position_str"),
                            ReportTime = unpacker.GetInt("report_time"),
                            CashGroupProp = unpacker.GetChar("cash_group_prop", '1'),
                        };
                        // The item is added only after all of its fields have been read, and then
                        // the cursor moves on.
                        rs.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // As in the position query, the message goes into the reply and the method
                    // returns normally.
                    reply.SetError(ex.Message);
                },
            }
            .Call();
            // Returned after Call completes, holding the collected entrusts or the stored error.
            return reply;
        }

        /// <summary>
        /// Queries margin deals with FUNC_SECU_RZRQ_REALTIME_QRY. Rows are turned into records by
        /// ReadMarginDeals, not by an inline loop.
        /// </summary>
        public async Task<Reply<MarginDealQryResponse>> MarginDealQryAsync(MarginDealQryRequest request)
        {
            var reply = new Reply<MarginDealQryResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_RZRQ_REALTIME_QRY,
                PackerHandler = packer =>
                {
                    // Here user_token is declared first, unlike in the position query, where it
                    // comes seventh. The value block below starts with UserToken to keep the same
                    // order.
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);

                    // There are ten values matching the ten declarations above. AssetProp fills
                    // the Char field, and BranchNo and RequestNum fill the Int fields.
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                // One record per reply row, as MarginDealQry reads them (a cancel record is no fill).
                UnPackerHandler = unpacker => ReadMarginDeals(unpacker, reply.Result),
                ExceptionHandler = ex =>
                {
                    // Stores the exception's message so that the caller finds the failure in the
                    // returned reply.
                    reply.SetError(ex.Message);
                },
            }
            .Call();
            // Returned once the awaited Call has finished, holding either the deal records or the
            // stored error.
            return reply;
        }
    }
}
