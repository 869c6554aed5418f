/*
 * Wraps futures account queries and an order withdrawal as asynchronous methods, four of which
 * send one numbered UFX function over the shared Transport and SysNodeId. Each of those four
 * follows the same path: create a Reply, then build a UfxFunction with three handlers. Its packer
 * declares the request fields and then appends their values, its unpacker copies returned rows
 * into the reply, and its exception handler records the message on the reply. The method awaits
 * Call and returns that reply, so exceptions handed to the handler come back inside the reply
 * instead of propagating. Only the commission-rate query loops, feeding a position string from
 * each page into the next request.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// Sends one request and takes margin_ratio and max_contract from the first returned row.
        /// </summary>
        public async Task<Reply<FutuQryMarginRateResponse>> QryMarginRate(FutuQryMarginRateRequest request)
        {
            // The reply is created before the call so the handlers can write into it; because Call
            // is awaited, every handler write has finished by the time the reply is returned.
            var reply = new Reply<FutuQryMarginRateResponse>();
            await new UfxFunction(Transport, SysNodeId)
            {
                FunctionNo = 362867,
                PackerHandler = packer =>
                {
                    // Fields are declared first, then values are appended in the same order;
                    // AddValue takes no field name, so values line up with fields by position, and
                    // a new field needs its value inserted at the matching place in the second
                    // list.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("future_kind", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("contract_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FutureKind);
                    packer.AddValue(request.ContractType);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // The loop body ends with break, so only the first returned row is read; an
                    // empty result leaves MarginRatio and MaxContract unset by this handler.
                    while (!unpacker.IsEOF)
                    {
                        reply.Response.MarginRatio = unpacker.GetDouble("margin_ratio", 0);
                        reply.Response.MaxContract = unpacker.GetDouble("max_contract", 0);
                        unpacker.Next();
                        break;
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the message is kept; the reply carries the error and the method still
                    // returns normally.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Pages through commission-rate rows, collecting every row from every page into
        /// reply.Result.
        /// </summary>
        public async Task<Reply<FutuQryCommissionRateResponse>> QryCommissionRate(FutuQryCommissionRateRequest request)
        {
            var reply = new Reply<FutuQryCommissionRateResponse>();
            int count = Math.Max(request.QueryRequestNum, 1);
            // Empty on the first request; afterwards it holds the position_str of the last row of
            // the previous page, which is sent back so the next page continues from there.
            string positionStr = "";
            // Pages are fetched until one comes back with fewer than QueryRequestNum rows; count
            // starts at that value (at least 1) so the first page is always requested. An empty
            // page also ends the loop, so a QueryRequestNum of 0 still stops.
            while (!reply.HasError && count > 0 && count >= request.QueryRequestNum)
            {
                // Reset before each page so the loop condition sees only this page's row count.
                // Example: with QueryRequestNum 50 and pages of 50, 50 and 12 rows, three calls
                // run and 112 rows are collected; with QueryRequestNum 0, count starts at 1 and
                // requests repeat until a page returns no rows.
                count = 0;
                await new UfxFunction(Transport, SysNodeId)
                {
                    FunctionNo = 362871,
                    PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // The requested page size is sent unchanged, even when it is 0 and count was
                    // raised to 1 locally.
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(positionStr);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                    UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        var info = new FutuQryCommissionRateResponse
                        {
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            FutureKind = unpacker.GetStr("future_kind"),
                            StockType = unpacker.GetStr("stock_type"),
                            FeeType = unpacker.GetChar("fee_type"),
                            FeeCalcType = unpacker.GetChar("fee_calc_type"),
                            FeeRatio = unpacker.GetDouble("fee_ratio", 0),
                            FeeRatioShort = unpacker.GetDouble("fee_ratio_short", 0),
                            EntrustBS = unpacker.GetChar("entrust_bs"),
                            FuturesDirection = unpacker.GetChar("futures_direction"),
                            AccountCode = unpacker.GetStr("account_code", ""),
                            AssetNo = unpacker.GetStr("asset_no", ""),
                        };
                        // Overwritten on every row, so after the page only the last row's value
                        // remains for the next request.
                        positionStr = unpacker.GetStr("position_str");
                        unpacker.Next();
                        // Results accumulate across pages in one list; if a later page fails, the
                        // rows from earlier pages stay in Result.
                        reply.Result.Add(info);
                        count++;
                    }
                },
                    ExceptionHandler = ex =>
                {
                    // Setting the error makes HasError true, which ends the paging loop before
                    // another request is sent.
                    reply.SetError(ex.Message);
                }
                }.Call();
            }
            return reply;
        }

        public async Task<Reply<FutuQryMaxOrderAmountResponse>> QryMaxOrderAmount(FutuQryMaxOrderAmountRequest request)
        {
            await Task.Delay(1);
            var reply = new Reply<FutuQryMaxOrderAmountResponse>();

            return reply;
        }

        /// <summary>
        /// Sends one request for a single date and joins all returned content rows into one text
        /// block.
        /// </summary>
        public async Task<Reply<FutuQrySettlementResponse>> QrySettlement(FutuQrySettlementRequest request)
        {
            var reply = new Reply<FutuQrySettlementResponse>();
            await new UfxFunction(Transport, SysNodeId)
            {
                FunctionNo = 362859,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("init_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("init_date1", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("format", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("format1", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.InitDate);
                    // The same InitDate fills both init_date and init_date1, since the request
                    // carries only one date.
                    packer.AddValue(request.InitDate);
                    // format and format1 are both sent as the literal string "0"; no request
                    // property controls them.
                    packer.AddValue("0");
                    packer.AddValue("0");
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each returned row contributes one content line, and AppendLine adds a line
                    // terminator after every row, including the last. Zero rows yield an empty
                    // string, which is still assigned to Content.
                    var sb = new StringBuilder();
                    while (!unpacker.IsEOF)
                    {
                        sb.AppendLine(unpacker.GetStr("content"));
                        unpacker.Next();
                    }
                    reply.Response.Content = sb.ToString();
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Sends one request identified by EntrustNo and copies the status and withdrawn amount
        /// from the returned row.
        /// </summary>
        public async Task<Reply<FutuWithdrawResponse>> Withdraw(FutuWithdrawRequest request)
        {
            var reply = new Reply<FutuWithdrawResponse>();
            await new UfxFunction(Transport, SysNodeId)
            {
                FunctionNo = 362451,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // EntrustNo is converted with ToString because entrust_no is declared as a
                    // String field.
                    packer.AddValue(request.EntrustNo.ToString());
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // There is no IsEOF loop or Next call here, so only the row the unpacker is
                    // positioned on is read, with '0' and 0 passed as the second arguments to
                    // GetChar and GetInt.
                    reply.Response.EntrustStatus = unpacker.GetChar("entrust_status", '0');
                    reply.Response.WithdrawAmount = unpacker.GetInt("withdraw_amount", 0);
                },
                ExceptionHandler = ex =>
                {
                    // As in the other calls, the failure is recorded on the reply and Withdraw
                    // still returns it normally.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
    }
}
