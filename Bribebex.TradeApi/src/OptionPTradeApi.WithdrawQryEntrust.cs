/*
 * Sends option cancel and order-query requests through UfxFunction calls and turns the replies
 * into Reply objects. Each method gives the call three callbacks: one declares fields and then
 * adds values in matching order, one reads the reply rows, and one records an exception message as
 * the reply's error. Failures routed to that callback therefore come back inside the returned
 * reply. Withdraw makes one call. QryEntrust repeats the call page by page, carrying a position
 * string from the last row of each page into the next request and collecting rows from every page
 * in one result list.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    /// <summary>
    /// 集中交易接口（期权）
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi {
        /// <summary>
        /// 1-4 撤单
        /// </summary>
        public async Task<Reply<OptionWithdrawResponse>> Withdraw(OptionWithdrawRequest request) {
            // The reply is returned whether the call succeeds or fails, so callers must check its
            // error state before using Response.
            var reply = new Reply<OptionWithdrawResponse>();

            // This overwrites the caller's request object. The trimmed number is the value packed
            // into entrust_no below.
            request.EntrustNo = TrimEntrustNoSuffix(request.EntrustNo);
            // option_account here comes from the account looked up by exchange type, not from a
            // request field. QryEntrust, by contrast, sends request.OptionAccount.
            var stockAccount = GetMalorneVexAccount(request.ExchangeType);

            await new UfxFunction(t2DataHandler, SysNodeId) {
                FunctionNo = 362401,
                PackerHandler = packer => {
                    // packSender declares its fields before this method's own. packRequestSender
                    // runs after every field declaration and before the first value.
                    packSender(packer);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                    packer.AddField("op_station", T2PackerFieldType.Str);
                    packer.AddField("branch_no", T2PackerFieldType.Int);
                    packer.AddField("client_id", T2PackerFieldType.Str);
                    packer.AddField("option_account", T2PackerFieldType.Str);
                    packer.AddField("fund_account", T2PackerFieldType.Str);
                    packer.AddField("password", T2PackerFieldType.Str);
                    packer.AddField("password_type", T2PackerFieldType.Char);
                    packer.AddField("user_token", T2PackerFieldType.Str);
                    packer.AddField("asset_prop", T2PackerFieldType.Char);
                    packer.AddField("entrust_no", T2PackerFieldType.Str);
                    packer.AddField("exchange_type", T2PackerFieldType.Str);
                    packer.AddField("client_guid", T2PackerFieldType.Str);
                    packer.AddField("client_info", T2PackerFieldType.Str);
                    packer.AddField("client_ip", T2PackerFieldType.Str);
                    packer.AddField("client_mac", T2PackerFieldType.Str);
                    packer.AddField("account_code", T2PackerFieldType.Str);
                    packer.AddField("asset_no", T2PackerFieldType.Str);
                    // Values must follow the same order as the AddField calls above. For example,
                    // the first BranchNo fills op_branch_no and the second fills branch_no. Adding
                    // a field therefore means inserting its value at the matching position.
                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // password_type is always sent as the literal '2', never taken from the
                    // request.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker => {
                    // This fills the Response object the reply already holds. Only the current row
                    // is read, since Next is never called.
                    var response = reply.Response;
                    response.InitDate = unpacker.GetInt("init_date");
                    response.EntrustNo = ReadErrorMessage(unpacker);
                    // If entrust_no_old is absent, EntrustNoOld becomes an empty string.
                    response.EntrustNoOld = unpacker.GetStr("entrust_no_old", "");
                },
                ExceptionHandler = ex => {
                    // Only the exception message is kept. The exception object itself is dropped.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// 1-5 查询委托
        /// </summary>
        public async Task<Reply<OptionQryEntrustResponse>> QryEntrust(OptionQryEntrustRequest request) {
            var reply = new Reply<OptionQryEntrustResponse>();

            // pageFlag, count and positionStr are captured by the unpacker lambda, which updates
            // them during each call. The while condition reads those updated values after each
            // awaited call.
            var pageFlag = '1';
            // count starts at the page threshold so that the first pass of the loop always runs.
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";
            // A new page is requested only while there is no error, the last row's is_last_page is
            // '1', and the previous page was full. With QueryRequestNum 50, a page of 50 rows
            // leads to another call using the new cursor, and a page of 20 rows stops the loop.
            // With 0 or less, the threshold is 1, so any non-empty page continues and an empty
            // page stops.
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum)) {
                // count is reset so it measures only the rows of the page about to be fetched.
                count = 0;

                await new UfxFunction(t2DataHandler, SysNodeId) {
                    FunctionNo = 362844,
                    PackerHandler = packer => {
                        packSender(packer);
                        packer.AddField("op_branch_no", T2PackerFieldType.Int);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                        packer.AddField("op_station", T2PackerFieldType.Str);
                        packer.AddField("branch_no", T2PackerFieldType.Int);
                        packer.AddField("client_id", T2PackerFieldType.Str);
                        packer.AddField("fund_account", T2PackerFieldType.Str);
                        packer.AddField("password", T2PackerFieldType.Str);
                        packer.AddField("password_type", T2PackerFieldType.Char);
                        packer.AddField("user_token", T2PackerFieldType.Str);
                        packer.AddField("asset_prop", T2PackerFieldType.Char);
                        packer.AddField("exchange_type", T2PackerFieldType.Str);
                        packer.AddField("option_account", T2PackerFieldType.Str);
                        packer.AddField("option_code", T2PackerFieldType.Str);
                        packer.AddField("stock_code", T2PackerFieldType.Str);
                        packer.AddField("sort_direction", T2PackerFieldType.Char);
                        packer.AddField("query_kind", T2PackerFieldType.Char);
                        packer.AddField("entrust_no", T2PackerFieldType.Int);
                        packer.AddField("query_type", T2PackerFieldType.Char);
                        packer.AddField("position_str", T2PackerFieldType.Str);
                        packer.AddField("query_request_num", T2PackerFieldType.Int);
                        packer.AddField("client_guid", T2PackerFieldType.Str);
                        packer.AddField("client_info", T2PackerFieldType.Str);
                        packer.AddField("client_ip", T2PackerFieldType.Str);
                        packer.AddField("client_mac", T2PackerFieldType.Str);
                        packer.AddField("account_code", T2PackerFieldType.Str);
                        packer.AddField("asset_no", T2PackerFieldType.Str);
                        packRequestSender(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.SortDirection);
                        packer.AddValue(request.QueryKind);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.QueryType);
                        // positionStr is empty on the first request. After that it holds the
                        // cursor taken from the last row of the previous page.
                        packer.AddValue(positionStr);
                        // The page size sent is the raw QueryRequestNum, even if it is zero or
                        // negative. The loop threshold, however, uses at least 1.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker => {
                        while (!unpacker.IsEOF) {
                            // pageFlag is overwritten for every row, so the last row's value
                            // decides whether the loop goes on. A missing field counts as '1'. On
                            // an empty page pageFlag keeps its old value, but count stays 0 and
                            // the loop ends anyway.
                            pageFlag = unpacker.GetChar("is_last_page", '1');

                            var response = new OptionQryEntrustResponse();
                            response.InitDate = unpacker.GetInt("init_date");
                            response.BatchNo = unpacker.GetInt("batch_no");
                            response.ExchangeType = unpacker.GetStr("exchange_type", "");
                            response.FundAccount = unpacker.GetStr("fund_account", "");
                            response.OptionAccount = unpacker.GetStr("option_account", "");
                            response.OptionCode = unpacker.GetStr("option_code", "");
                            response.ContractCode = unpacker.GetStr("contract_code", "");
                            response.StockCode = unpacker.GetStr("stock_code", "");
                            response.EntrustBS = unpacker.GetChar("entrust_bs");
                            response.EntrustOC = unpacker.GetChar("entrust_oc");
                            response.CoveredFlag = unpacker.GetChar("covered_flag");
                            response.OptionName = unpacker.GetStr("option_name", "");
                            response.EntrustAmount = unpacker.GetInt("entrust_amount");
                            response.EntrustPrice = unpacker.GetDouble("entrust_price");
                            response.BusinessAmount = unpacker.GetInt("business_amount");
                            response.BusinessPrice = unpacker.GetDouble("business_price");
                            response.BusinessBalance = unpacker.GetDouble("business_balance");
                            response.WithdrawAmount = unpacker.GetInt("withdraw_amount");
                            response.EntrustType = unpacker.GetChar("entrust_type");
                            response.EntrustStatus = unpacker.GetChar("entrust_status");
                            response.CancelInfo = unpacker.GetStr("cancel_info", "");
                            response.ReportNo = unpacker.GetInt("report_no");
                            response.ReportTime = unpacker.GetInt("report_time");
                            response.EntrustDate = unpacker.GetInt("entrust_date");
                            response.EntrustTime = unpacker.GetInt("entrust_time");
                            response.EntrustProp = unpacker.GetStr("entrust_prop");
                            // The entry number is formatted together with the exchange type read
                            // above, so ExchangeType has to be read before this line.
                            response.EntrustNo = FormatEntrustNo(unpacker.GetStr("entrust_no"), response.ExchangeType);
                            // Like pageFlag, the cursor is replaced on every row, and the last
                            // row's value is sent with the next request.
                            positionStr = unpacker.GetStr("position_str", "");
                            response.AccountCode = unpacker.GetStr("account_code", "");
                            response.AssetNo = unpacker.GetStr("asset_no", "");

                            // Rows whose entrust_type is '2' are left out of the result. They are
                            // still counted below, so a full page made up only of such rows still
                            // triggers another request.
                            if (response.EntrustType != '2') {
                                reply.Result.Add(response);
                            }
                            // Next advances to the following row. Without it IsEOF would never
                            // become true.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex => {
                        // Setting the error ends the outer while loop. Rows added from earlier
                        // pages remain in Result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }

            // Result holds the kept rows from all fetched pages, in the order received.
            return reply;
        }
    }
}
