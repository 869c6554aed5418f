/*
 * Wraps four OTC account and fund operations as async calls to a back-office service, each run by
 * one or more UfxFunction instances. Every method declares the request fields in a packer handler
 * and then adds the values in the same order. An unpacker handler copies the reply's fields into a
 * Reply object, and an exception handler records the exception message on that reply. The two
 * query methods page through results: the last row's position_str is sent back as the cursor, and
 * a shared row counter decides whether to fetch another page. The registration and account-opening
 * methods make a single call and fill reply.Response.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC交易Api - 通用部分
    /// </summary>
    public partial class OTCApi : IOTCApi, ITradeApi
    {

        /// <summary>
        /// 获取现金分红方式
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumDividendQryResponse>> QuerySecumDividend(SecumDividendQryRequest request)
        {
            // The reply is created once, outside the loop, so rows from every page gather in the
            // same Result list and an error from any page ends the whole query.
            Reply<SecumDividendQryResponse> reply = new Reply<SecumDividendQryResponse>();
            // Math.Max keeps the threshold at 1 or more. With a raw page size of 0, "count >= 0"
            // would always hold and the loop would never end. With Max, a page size of 0 gives a
            // threshold of 1, so the first empty page stops it.
            int count = Math.Max(1, request.QueryRequestNum);//分页查询，直到返回条数小于请求条数
            // An empty cursor asks for the first page. The unpacker replaces it with each row's
            // position_str before the next iteration sends it.
            string positionStr = "";
            // The loop runs at least once because count starts equal to the page size, and it
            // keeps fetching while a full page came back. With a page size of 50, replies of 50,
            // 50 and 12 rows make three calls and collect 112 rows; with a page size of 0 or less,
            // paging goes on while replies return rows, so an empty reply ends it.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so the test after the await sees only this page's rows.
                // If the unpacker never runs, count stays 0, which is below the threshold of at
                // least 1 and ends the loop.
                count = 0;
                // A new function object is built for each page. Its lambdas capture request,
                // reply, positionStr and count, so what the unpacker writes is visible to the loop
                // test and to the next page's packer.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362944,
                    PackerHandler = (packer) =>
                    {
                        // Fields are declared first and values are added afterwards. Each AddValue
                        // below fills the next declared field, so adding, removing or reordering
                        // an entry in one list without the other shifts every value after it.
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("prodta_no", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("prod_code", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("prod_account", T2PackerFieldType.STRING, 16000000, 4);
                        // Declares the paging cursor and page size alongside the business fields.
                        // Their values are the last two added below.
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
                        //添加业务参数
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.ProdtaNo);
                        packer.AddValue(request.ProdCode);
                        packer.AddValue(request.ProdAccount);
                        // Sends the local cursor rather than anything from the request. The first
                        // call sends "", and later calls send the position_str of the previous
                        // page's last row.
                        packer.AddValue(positionStr);
                        // The page size goes out exactly as the caller gave it, even when it is 0
                        // or negative. Only the loop threshold is raised to at least 1.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // New rows are appended to the list in reply.Result, so after three pages
                        // of 50, 50 and 12 the list holds 112 rows in arrival order.
                        List<SecumDividendQryResponse> tmp = reply.Result;
                        // Reads rows until the unpacker reports the end. A reply with no rows adds
                        // nothing and leaves count at 0.
                        while (!unpacker.IsEOF)
                        {
                            SecumDividendQryResponse response = new SecumDividendQryResponse
                            {
                                FundAccount = unpacker.GetStr("fund_account"),
                                ProdCode = unpacker.GetStr("prod_code"),
                                ProdtaNo = unpacker.GetStr("prodta_no"),
                                ProdAccount = unpacker.GetStr("prod_account"),
                                BranchNo = unpacker.GetInt("branch_no"),
                                TransAccount = unpacker.GetStr("trans_account"),
                                DividendWay = unpacker.GetChar("dividend_way"),
                                BusinessFlag = unpacker.GetInt("business_flag"),
                                PositionStr = unpacker.GetStr("position_str"),
                            };
                            // Overwritten on every row, so when the page is done it holds the last
                            // row's position_str, which becomes the cursor for the next request.
                            positionStr = response.PositionStr;
                            tmp.Add(response);
                            unpacker.Next();
                            // Counts this page's rows. After the await, the loop compares this
                            // count with the page size to decide whether another page may exist.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Recording the message makes HasError true, which stops the paging loop.
                        // Rows collected from earlier pages stay in Result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // The caller gets whatever rows were gathered together with any error, so it should
            // check HasError before trusting Result as complete.
            return reply;
        }
        /// <summary>
        /// 登记现金分红方式
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumBonustpeAddResponse>> AddSecumBonustpe(SecumBonustpeAddRequest request)
        {
            // Unlike the queries, this reply is filled from a single call, with no cursor or
            // counter.
            Reply<SecumBonustpeAddResponse> reply = new Reply<SecumBonustpeAddResponse>();
            // One request and one reply, no paging. The outcome lands in reply.Response or, on an
            // exception, in the reply's error.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362945,
                PackerHandler = (packer) =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("prodta_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("prod_code", T2PackerFieldType.STRING, 16000000, 4);
                    // dividend_way is the only field beyond the shared account and client fields.
                    // Its value is added last, matching its place in the field list.
                    packer.AddField("dividend_way", T2PackerFieldType.CHAR, 16000000, 4);
                    //添加业务参数
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.ProdtaNo);
                    packer.AddValue(request.ProdCode);
                    // Last value, matching dividend_way as the last declared field.
                    packer.AddValue(request.DividendWay);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Fills the object already held by reply.Response instead of creating a new
                    // one, and reads only the current row without checking IsEOF.
                    SecumBonustpeAddResponse response = reply.Response;
                    response.InitDate = unpacker.GetInt("init_date");
                    response.SerialNo = unpacker.GetInt("serial_no");
                    response.AllotNo = unpacker.GetStr("allot_no");
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception message becomes the reply's error. Whatever Response holds is
                    // returned as is, alongside that error.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned after the single await completes, with either the filled Response or the
            // recorded error.
            return reply;
        }
        /// <summary>
        /// 办理登记托管业务
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumAcctOpenResponse>> OpenSecumAcct(SecumAcctOpenRequest request)
        {
            // Single-call pattern, like the registration above: one request, with results written
            // into reply.Response.
            Reply<SecumAcctOpenResponse> reply = new Reply<SecumAcctOpenResponse>();
            // Runs one function call. Its outcome is placed into reply.Response by the unpacker or
            // into the reply's error by the exception handler.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362946,
                PackerHandler = (packer) =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("prodta_no", T2PackerFieldType.STRING, 16000000, 4);
                    // secum_open_mode is the last declared field, so request.SecumOpenMode must
                    // stay the last value added.
                    packer.AddField("secum_open_mode", T2PackerFieldType.CHAR, 16000000, 4);
                    //添加业务参数
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.ProdtaNo);
                    packer.AddValue(request.SecumOpenMode);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Copies three fields from the current reply row into the existing Response
                    // object. Any further rows in the reply are not read.
                    SecumAcctOpenResponse response = reply.Response;
                    response.ProdtaNo = unpacker.GetStr("prodta_no");
                    response.SecumAccount = unpacker.GetStr("secum_account");
                    response.TransAccount = unpacker.GetStr("trans_account");
                },
                ExceptionHandler = (ex) =>
                {
                    // Same error path as the other methods: the message is stored on the reply
                    // rather than passed on.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The caller checks the reply's error to tell a filled Response from a failed call.
            return reply;
        }
        /// <summary>
        /// 会员代码查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumAcctQryResponse>> QuerySecumAcct(SecumAcctQryRequest request)
        {
            // A single reply gathers every page's rows, so its Result list grows across
            // iterations.
            Reply<SecumAcctQryResponse> reply = new Reply<SecumAcctQryResponse>();
            // Same paging rule as the dividend query: keep calling while a full page comes back,
            // and with a page size of 0 or less, until an empty page.
            int count = Math.Max(1, request.QueryRequestNum);//分页查询，直到返回条数小于请求条数
            // Starts empty to request the first page. The unpacker sets it to the last row's
            // position_str for the next call.
            string positionStr = "";
            // The test runs after each awaited call, using the count the unpacker just set and the
            // error state the exception handler may have set.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Cleared before the call, so a failed call or an empty page leaves it at 0 and
                // ends the loop.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362947,
                    PackerHandler = packer=>
                    {
                        // Uses the same declare-then-add pattern as the dividend query, but with
                        // 255 as the last AddField argument where the other methods pass 4.
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 255);
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 255);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 255);
                        // business_no_4 takes the place of the product fields used by the dividend
                        // query. Its value, request.BusinessNo4, is added at the matching
                        // position.
                        packer.AddField("business_no_4", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 255);
                        packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 255);
                        //添加业务参数
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.BusinessNo4);
                        // Sends the cursor kept from the previous page, never a value from the
                        // request, so every query starts from the first page.
                        packer.AddValue(positionStr);
                        // The raw page size is sent, while the loop uses at least 1 as its
                        // threshold.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler= unpacker =>
                    {
                        // Rows are appended to reply.Result across pages, so earlier pages stay in
                        // front of later ones.
                        List<SecumAcctQryResponse> tmp = reply.Result;
                        while (!unpacker.IsEOF)
                        {
                            // Each row becomes a new response object. Most amount fields, such as
                            // balances and assets, are read with GetStr, so they arrive as text.
                            SecumAcctQryResponse response = new SecumAcctQryResponse
                            {
                                FundAccount = unpacker.GetStr("fund_account"),
                                BranchNo = unpacker.GetInt("branch_no"),
                                DepartmentId = unpacker.GetInt("department_id"),
                                StationAddr = unpacker.GetStr("station_addr"),
                                DepositAcct = unpacker.GetStr("deposit_acct"),
                                EntrustProp = unpacker.GetChar("entrust_prop"),
                                ReportUnit = unpacker.GetInt("report_unit"),
                                CurrencyType = unpacker.GetChar("currency_type"),
                                IdKind = unpacker.GetChar("id_kind"),
                                IdNo = unpacker.GetStr("id_no"),
                                NationCode = unpacker.GetInt("nation_code"),
                                HoldingProp = unpacker.GetInt("holding_prop"),
                                AgentFlag = unpacker.GetInt("agent_flag"),
                                OpenDate = unpacker.GetInt("open_date"),
                                LogoutDate = unpacker.GetInt("logout_date"),
                                LstTransDate = unpacker.GetInt("lst_trans_date"),
                                LstTransCode = unpacker.GetStr("lst_trans_code"),
                                SysDate = unpacker.GetInt("sys_date"),
                                FundAccountType = unpacker.GetChar("fund_account_type"),
                                FundAccountLevel = unpacker.GetChar("fund_account_level"),
                                FundAccountAttr = unpacker.GetChar("fund_account_attr"),
                                AssetNo = unpacker.GetStr("asset_no"),
                                SystemNo = unpacker.GetInt("system_no"),
                                RightFlag = unpacker.GetChar("right_flag"),
                                AccountMgrFlag = unpacker.GetChar("account_mgr_flag"),
                                CapitalMgrFlag = unpacker.GetChar("capital_mgr_flag"),
                                AuditorCode = unpacker.GetChar("auditor_code"),
                                AuditorAuthFlag = unpacker.GetChar("auditor_auth_flag"),
                                ExposureBaseDegree = unpacker.GetChar("exposure_base_degree"),
                                PayMode = unpacker.GetChar("pay_mode"),
                                InitialFund = unpacker.GetStr("initial_fund"),
                                OpenBrhName = unpacker.GetStr("open_brh_name"),
                                EnableBalance = unpacker.GetStr("enable_balance"),
                                FrozenBalance = unpacker.GetStr("frozen_balance"),
                                Guarantee = unpacker.GetStr("guarantee"),
                                MknValue = unpacker.GetStr("mkn_value"),
                                MPosiBond = unpacker.GetStr("m_posi_bond"),
                                MPosiStock = unpacker.GetStr("m_posi_stock"),
                                MPosiThirdstock = unpacker.GetStr("m_posi_thirdstock"),
                                TotalAsset = unpacker.GetStr("total_asset"),
                                SecuMchLiability = unpacker.GetStr("secu_mch_liability"),
                                SecuMchDebt = unpacker.GetStr("secu_mch_debt"),
                                SecuMchBal = unpacker.GetStr("secu_mch_bal"),
                                SecuPropertyLevelFlag = unpacker.GetChar("secu_property_level_flag"),
                                BackupFlag = unpacker.GetChar("backup_flag"),
                                OpenNode = unpacker.GetStr("open_node"),
                                LstVerifyDate = unpacker.GetInt("lst_verify_date"),
                                PositionStr = unpacker.GetStr("position_str")
                            };
                            // Advances the cursor with every row, so the last row of the page sets
                            // where the next page starts.
                            positionStr = response.PositionStr;
                            tmp.Add(response);
                            unpacker.Next();
                            // This page's row count. A page shorter than the page size, or than 1
                            // when the size is 0 or less, ends the loop.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error makes HasError true and stops paging, while rows from
                        // pages that succeeded stay in Result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Returns the collected rows together with any error.
            return reply;
        }
    }
}
