/*
 * Sends three kinds of request for margin lending intention trading through UfxFunction calls and
 * returns each outcome as a Reply. Each method builds a UfxFunction over the shared dataHandler
 * with three callbacks. A packer writes named, typed request fields, an unpacker reads reply
 * fields into the result, and an exception handler records the error message on the reply. Login
 * reads one record into reply.Response. The two queries fetch results page by page: each request
 * sends back the position_str of the last row received as a cursor, and paging stops when a page
 * comes back short or an error has been recorded.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券意向交易API
    /// </summary>
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        /// <summary>
        /// 意向用户登录
        /// </summary>
        /// <param name="request">登录请求</param>
        /// <returns>登录结果</returns>
        public async Task<Reply<IntentionLoginResponse>> LoginAsync(IntentionLoginRequest request)
        {
            // The reply is created before the callbacks, so the unpacker and the exception handler
            // both write into this same object, which is returned at the end.
            Reply<IntentionLoginResponse> reply = new Reply<IntentionLoginResponse>();

            var function = new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_INTENTION_LOGIN,
                PackerHandler = (packer) =>
                {
                    // These declarations set the request layout. The AddValue calls below follow
                    // the same order, so a new field must go into both lists at the same position.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                    packer.AddField("op_station", T2PackerFieldType.String);
                    packer.AddField("branch_no", T2PackerFieldType.Int);
                    packer.AddField("client_id", T2PackerFieldType.String);
                    packer.AddField("fund_account", T2PackerFieldType.String);
                    packer.AddField("password", T2PackerFieldType.String);
                    packer.AddField("user_token", T2PackerFieldType.String);
                    packer.AddField("asset_prop", T2PackerFieldType.Char);
                    packer.AddField("client_gd", T2PackerFieldType.String);
                    packer.AddField("client_info", T2PackerFieldType.String);
                    packer.AddField("client_ip", T2PackerFieldType.String);
                    packer.AddField("client_mac", T2PackerFieldType.String);
                    packer.AddField("access_account_type", T2PackerFieldType.Int);

                    // Values are appended in the order of the AddField calls above, one per
                    // declared field; request.ClientGuid fills the client_gd field.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccessAccountType);
                },

                UnPackerHandler = (unpacker) =>
                {
                    // Fills the reply.Response object that already exists instead of creating one.
                    // Only init_date and user_token are read, so the response's other properties
                    // keep whatever the Reply constructor gave them.
                    IntentionLoginResponse response = reply.Response;
                    response.InitDate = unpacker.GetInt("init_date");
                    response.UserToken = unpacker.GetStr("user_token");
                },

                ExceptionHandler = (ex) =>
                {
                    // The failure is not rethrown but stored on the reply, so callers must check
                    // the returned Reply for an error instead of catching an exception.
                    reply.SetError(ex.Message);
                }
            };

            // The callbacks are wired into this call; the reply returned next is the object they
            // write to.
            await function.Call();

            return reply;
        }

        /// <summary>
        /// 查询可融券标的
        /// </summary>
        /// <param name="request">查询请求</param>
        /// <returns>标的列表</returns>
        public async Task<Reply<IntentionLendCodeQryResponse>> LendCodeQueryAsync(IntentionLendCodeQryRequest request)
        {
            Reply<IntentionLendCodeQryResponse> reply = new Reply<IntentionLendCodeQryResponse>();
            // The count starts at the page size, never below 1, so the loop condition holds on the
            // first pass.
            int count = Math.Max(1, request.QueryRequestNum);
            // An empty cursor asks for the first page. After each page it holds the position_str
            // of the last row received.
            string positionStr = "";

            // Keeps fetching while the last page was full. With QueryRequestNum 50, a page of 50
            // rows leads to another call that starts from the last row's position_str. A page of
            // 12 leaves count at 12, below 50, and the loop ends. A QueryRequestNum of 0 or less
            // raises the threshold to 1, so paging goes on as long as any row comes back.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset on each pass so that count reflects only the rows unpacked by this call. A
                // call that returns no rows leaves it at 0, which ends the loop.
                count = 0;

                var function = new UfxFunction(dataHandler)
                {
                    FunctionNo = 363121,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                        packer.AddField("op_station", T2PackerFieldType.String);
                        packer.AddField("branch_no", T2PackerFieldType.Int);
                        packer.AddField("client_id", T2PackerFieldType.String);
                        packer.AddField("fund_account", T2PackerFieldType.String);
                        packer.AddField("password", T2PackerFieldType.String);
                        packer.AddField("user_token", T2PackerFieldType.String);
                        packer.AddField("asset_prop", T2PackerFieldType.Char);
                        packer.AddField("client_gd", T2PackerFieldType.String);
                        packer.AddField("client_info", T2PackerFieldType.String);
                        packer.AddField("client_ip", T2PackerFieldType.String);
                        packer.AddField("client_mac", T2PackerFieldType.String);
                        // position_str carries the paging cursor and query_request_num the
                        // requested page size; both come after the identity fields, matching the
                        // value order below.
                        packer.AddField("position_str", T2PackerFieldType.String);
                        packer.AddField("query_request_num", T2PackerFieldType.Int);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // positionStr is a captured local, so each pass sends the value left by
                        // the previous page's unpacker, not the initial empty string.
                        packer.AddValue(positionStr);
                        // The raw QueryRequestNum is sent even when it is 0 or negative, although
                        // the loop threshold was raised to 1.
                        packer.AddValue(request.QueryRequestNum);
                    },

                    UnPackerHandler = (unpacker) =>
                    {
                        // Walks every row of this reply. Each row is appended to reply.Result, so
                        // the rows from all pages collect in one list.
                        while (!unpacker.IsEOF)
                        {
                            var values = reply.Result;
                            var value = new IntentionLendCodeQryResponse
                            {
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                StockCode = unpacker.GetStr("stock_code"),
                                BusinessDate = unpacker.GetInt("business_date"),
                                ExpireDate = unpacker.GetInt("expire_date"),
                                ValidDate = unpacker.GetInt("valid_date"),
                                Amount = unpacker.GetInt("amount"),
                                MatchAmount = unpacker.GetInt("match_amount"),
                                EntrustRate = unpacker.GetDouble("entrust_rate"),
                                RefcArpMode = unpacker.GetInt("refc_arp_mode"),
                                DealProb = unpacker.GetDouble("deal_prob"),
                                EntrustTerm = unpacker.GetInt("entrust_term"),
                                RefcTradePoolType = unpacker.GetInt("refc_trade_pool_type"),
                                ListFlag = unpacker.GetStr("list_flag"),
                                StockName = unpacker.GetStr("stock_name"),
                                ExpectedListDate = unpacker.GetInt("expected_list_date"),
                                RefcQuotDtlId = unpacker.GetInt("refc_quot_dtl_id"),
                                PublishOrgName = unpacker.GetStr("publish_org_name"),
                                UnMatchAmount = unpacker.GetInt("unmatch_amount"),
                                ValidFlag = unpacker.GetStr("valid_flag"),
                                PositionStr = unpacker.GetStr("position_str"),
                                IptsQuoteType = unpacker.GetInt("ipts_quote_type"),
                            };
                            // Overwritten on every row, so after the inner loop it holds the last
                            // row's cursor for the next request.
                            positionStr = value.PositionStr;
                            values.Add(value);
                            unpacker.Next();
                            // Counts one per row. The outer loop compares this count with the page
                            // size to decide whether to ask for another page.
                            count++;
                        }
                    },

                    ExceptionHandler = (ex) =>
                    {
                        // The message goes onto the reply instead of being thrown; the outer loop
                        // reads reply.HasError before each further pass.
                        reply.SetError(ex.Message);
                    }
                };

                // Each pass builds a fresh UfxFunction and awaits it before the loop condition is
                // checked again, so pages are requested one after another, never in parallel.
                await function.Call();
            }

            return reply;
        }

        /// <summary>
        /// 查询融券意向合约
        /// </summary>
        /// <param name="request">查询请求</param>
        /// <returns>合约列表</returns>
        public async Task<Reply<IntentionContractQryResponse>> ContractQueryAsync(IntentionContractQryRequest request)
        {
            Reply<IntentionContractQryResponse> reply = new Reply<IntentionContractQryResponse>();
            // Uses the same paging scheme as the lendable code query: the count starts at the page
            // size, never below 1, so the first pass always runs.
            int count = Math.Max(1, request.QueryRequestNum);
            // An empty cursor requests the first page; the unpacker later replaces it with the
            // last row's position_str.
            string positionStr = "";

            // Another page is requested only after a full page, e.g. page size 20 with 20 rows
            // returned. A page of fewer rows, a page size of 0 or less with nothing returned, or
            // an error on the reply stops the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Cleared per pass so that only rows from the current call decide whether paging
                // continues.
                count = 0;

                var function = new UfxFunction(dataHandler)
                {
                    FunctionNo = 363118,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                        packer.AddField("op_station", T2PackerFieldType.String);
                        packer.AddField("branch_no", T2PackerFieldType.String);
                        packer.AddField("client_id", T2PackerFieldType.String);
                        packer.AddField("fund_account", T2PackerFieldType.String);
                        packer.AddField("password", T2PackerFieldType.String);
                        packer.AddField("user_token", T2PackerFieldType.String);
                        packer.AddField("asset_prop", T2PackerFieldType.Char);
                        packer.AddField("client_gd", T2PackerFieldType.String);
                        packer.AddField("client_info", T2PackerFieldType.String);
                        packer.AddField("client_ip", T2PackerFieldType.String);
                        packer.AddField("client_mac", T2PackerFieldType.String);
                        // stock_account is the one filter this query adds beyond the identity
                        // fields. It sits just before the cursor fields, and its value is added at
                        // the same position below.
                        packer.AddField("stock_account", T2PackerFieldType.String);
                        packer.AddField("position_str", T2PackerFieldType.String);
                        packer.AddField("query_request_num", T2PackerFieldType.Int);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // request.StockAccount goes in thirteenth, matching the position of
                        // stock_account among the declared fields.
                        packer.AddValue(request.StockAccount);
                        // Captured local: from the second pass on, this is the cursor left by the
                        // previous page's last row.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },

                    UnPackerHandler = (unpacker) =>
                    {
                        // Reads every contract row in this reply and appends each one to
                        // reply.Result, so contracts from all pages end up in a single list.
                        while (!unpacker.IsEOF)
                        {
                            var values = reply.Result;
                            var value = new IntentionContractQryResponse
                            {
                                StockAccount = unpacker.GetStr("stock_account"),
                                BusinessDate = unpacker.GetInt("business_date"),
                                BusinessId = unpacker.GetStr("business_id"),
                                ContractNoS = unpacker.GetStr("contract_no_s"),
                                ContractNoSOld = unpacker.GetStr("contract_no_s_old"),
                                StockCode = unpacker.GetStr("stock_code"),
                                ContractType = unpacker.GetChar("contract_type"),
                                OrderSide = unpacker.GetInt("order_side"),
                                ContractAmount = unpacker.GetInt("contract_amount"),
                                ContractTerm = unpacker.GetInt("contract_term"),
                                ContractRate = unpacker.GetDouble("contract_rate"),
                                ContractStatus = unpacker.GetChar("contract_status"),
                                EndDate = unpacker.GetInt("end_date"),
                                ExtendStatus = unpacker.GetChar("extend_status"),
                                ConferNo = unpacker.GetStr("confer_no"),
                                ContractNo = unpacker.GetStr("contract_no"),
                                ContractNoT = unpacker.GetStr("contract_no_t"),
                                PositionStr = unpacker.GetStr("position_str"),
                                CreateDate = unpacker.GetInt("create_date"),
                                CashgroupProp = unpacker.GetChar("cashgroup_prop"),
                                RefcompactType = unpacker.GetChar("refcompact_type"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                CompactBalance = unpacker.GetDouble("compact_balance"),
                                PreInterest = unpacker.GetDouble("pre_interest"),
                                RefoccupedRate = unpacker.GetDouble("refoccuped_rate"),
                                RefpreendRate = unpacker.GetDouble("refpreend_rate"),
                                PostponeTimes = unpacker.GetInt("postpone_times"),
                                ValidDate = unpacker.GetInt("valid_date"),
                                BeginDate = unpacker.GetInt("begin_date"),
                                Remark = unpacker.GetStr("remark"),
                                StockName = unpacker.GetStr("stock_name"),
                                CompactInterest = unpacker.GetDouble("compact_interest"),
                                ReturnAmount = unpacker.GetDouble("return_amount"),
                                UsedAmount = unpacker.GetDouble("used_amount"),
                                PreFine = unpacker.GetDouble("pre_fine"),
                                RefcUsedRate = unpacker.GetDouble("refc_used_rate"),
                                TradeType = unpacker.GetChar("TradeType"),
                                AvailableExtensionAmount = unpacker.GetInt("available_extension_amount"),
                            };
                            // Overwritten per row, so the next request resumes after the last
                            // contract of this page.
                            positionStr = value.PositionStr;
                            values.Add(value);
                            unpacker.Next();
                            // The row count for this page, compared with the page size by the
                            // outer loop.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Records the failure on the reply instead of throwing; the outer loop
                        // checks reply.HasError before another pass, and the caller receives the
                        // same reply.
                        reply.SetError(ex.Message);
                    }
                };

                // Awaited inside the loop, so the next page is requested only after this call has
                // finished.
                await function.Call();
            }
            // Returns the reply holding the rows gathered so far, plus an error message if one was
            // recorded.
            return reply;
        }
    }
}
