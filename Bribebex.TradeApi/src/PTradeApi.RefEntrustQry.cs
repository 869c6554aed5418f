/*
 * Runs three paged queries on PTradeApi: RefEntrustQry, RefApplyEntrustQry and RefApplyCompactQry.
 * Each one calls a single UFX function (362976, 362977 or 362978) again and again and gathers
 * every returned row into one Reply. Each method returns at once if a relogin is pending.
 * Otherwise it loops: it packs the account and client fields plus the current position_str cursor,
 * awaits the call, and turns each result row into a response item. The last row's position_str
 * becomes the cursor for the next page, and that row's flag decides whether another page is
 * wanted. Looping stops on an error, an empty cursor, a flag other than '1', or a page with fewer
 * rows than the method's threshold.
 */
using TORREBEX.WPF.Core;
using System;
using Bribebex.Core;
using Bribebex.Debug;
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 取委托订单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>查询结果</returns>
        public async Task<Reply<RefEntrustQryResponse>> RefEntrustQry(RefEntrustQryRequest request)
        {
            // The reply collects rows from every page. If a later call fails, rows added by
            // earlier pages stay in Result next to the error.
            var reply = new Reply<RefEntrustQryResponse>();
            // When a relogin is pending, no call is made: ReplyWithError fills the reply and it is
            // returned without querying.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // count is the loop guard. It starts as QueryRequestNum and must be at least 1 to
            // enter the loop, so a QueryRequestNum of 0 or less returns an empty reply without
            // calling the server. After each call it holds that page's row count, so any page with
            // one or more rows allows another round. For example, with QueryRequestNum 50, a page
            // of 30 rows still asks for the next page.
            var count = request.QueryRequestNum;
            // An empty cursor asks for the first page. After each page it holds the position_str
            // of the last row received.
            var positionStr = "";
            // Starts at '1' so the first round runs. If a page returns no rows, it keeps the value
            // it had before.
            char pageFlag = '1';
            //循环查询，每次查n条直至查完为止
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset before each call so the guard sees only this page's rows; a page with no
                // rows ends the loop.
                count = 0;
                // The handlers below run during this awaited call and write to reply, pageFlag,
                // positionStr and count. The loop condition and the cursor check read those values
                // after the call returns.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362976,
                    PackerHandler = packer =>
                    {
                        // The field declarations come first, and the AddValue calls below follow
                        // the same order. A new field needs both a declaration here and a value at
                        // the matching position, or values will line up with the wrong names.
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // This is the paging cursor from the previous page, not a value from
                        // request, so each round continues where the last one ended.
                        packer.AddValue(positionStr);
                        // The page size sent is always QueryRequestNum, even though the loop guard
                        // needs only one row to continue.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Read on every row, so the last row's flag decides whether another
                            // page is asked for. A missing flag counts as '1', which leaves the
                            // row count and cursor to end the loop.
                            pageFlag = unpacker.GetChar("flag", '1');
                            // Fields missing from the row fall back to defaults: FundAccount to
                            // the account that was queried, MoneyType to RMB, and the char flags
                            // to a space.
                            var item = new RefEntrustQryResponse
                            {
                                IsChecked = false,
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                FundAccount = unpacker.GetStr("fund_account", request.FundAccount),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                BusinessAmount = unpacker.GetInt("business_amount", 0),
                                EntrustNo = unpacker.GetStr("entrust_no", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                                InitDate = unpacker.GetInt("init_date", 0),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                WithdrawAmount = unpacker.GetInt("withdraw_amount", 0),
                                BusinessBalance = unpacker.GetDouble("business_balance", 0),
                                StockType = unpacker.GetStr("stock_type", ""),
                                AgreementId = unpacker.GetStr("agreement_id", ""),
                                CbpconferID = unpacker.GetStr("cbpconfer_id", ""),
                                CurrDate = unpacker.GetInt("curr_date", 0),
                                CurrTime = unpacker.GetInt("curr_time", 0),
                                EnRefTerm = unpacker.GetStr("en_ref_term", ""),
                                EntrustBalance = unpacker.GetDouble("entrust_balance", 0),
                                MoneyType = unpacker.GetStr("money_type", "RMB"),
                                OrigEntrustNo = unpacker.GetStr("orig_entrust_no", ""),
                                RefbusiCode = unpacker.GetStr("refbusi_code", ""),
                                RefEntrustStatus = unpacker.GetStr("ref_entrust_status", ""),
                                RefTerm = unpacker.GetInt("ref_term", 0),
                                ReserveFlag = unpacker.GetChar("reserve_flag", ' '),
                                ShdcCirculateType = unpacker.GetChar("shdc_circulate_type", ' '),
                                StockProperty = unpacker.GetStr("stock_property", ""),
                                OppoSeatNo = unpacker.GetStr("oppo_seat_no", "")
                            };
                            //将position_str更新到请求对象中进行下一页的查询
                            positionStr = item.PositionStr;
                            // Rows from each page are appended to the same Result in the order
                            // they arrive.
                            reply.Result.Add(item);
                            // Moves the unpacker to the next row so the IsEOF check ends this
                            // inner loop.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Marks the reply as failed, which stops the paging loop at its next
                        // check.
                        reply.SetError(ex.Message);
                        // The message is also handed to DetectReloginRequired. RefApplyCompactQry
                        // logs it instead.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // Stops when no cursor is known. This happens when the first page had no rows, or
                // when the last row had an empty or missing position_str.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            return reply;
        }
        /// <summary>
        /// 取申购配售申请
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>查询结果</returns>
        public async Task<Reply<RefApplyEntrustQryResponse>> RefApplyEntrustQry(RefApplyEntrustQryRequest request)
        {
            // As in RefEntrustQry, one reply gathers every page; an error on a later page leaves
            // the earlier rows in place.
            var reply = new Reply<RefApplyEntrustQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Math.Max keeps the threshold at least 1, so the loop runs once even for a
            // QueryRequestNum of 0 or less. Unlike RefEntrustQry, the guard needs a full page to
            // continue. With QueryRequestNum 50, a page of 50 rows asks for more but a page of 30
            // ends the loop. With QueryRequestNum 0, the threshold is 1 and any non-empty page
            // continues.
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";
            char pageFlag = '1';
            //循环查询，每次查n条直至查完为止
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Cleared each round so the guard compares only this page's row count with the
                // threshold.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362977,
                    PackerHandler = packer =>
                    {
                        // The field list matches RefEntrustQry exactly, and the values below keep
                        // the same order.
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // The cursor comes from the previous page. request_num below stays the raw
                        // QueryRequestNum, even when the threshold was raised to 1.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The last row's flag wins, and a missing flag counts as '1'.
                            pageFlag = unpacker.GetChar("flag", '1');
                            // The char fields default to '\0' here, not to a space as in
                            // RefEntrustQry.
                            var item = new RefApplyEntrustQryResponse
                            {
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                FundAccount = unpacker.GetStr("fund_account", request.FundAccount),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                BusinessAmount = unpacker.GetInt("business_amount", 0),
                                StockName = unpacker.GetStr("stock_name", ""),
                                EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                                InitDate = unpacker.GetInt("init_date", 0),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                BusinessBalance = unpacker.GetDouble("business_balance", 0),
                                StockType = unpacker.GetStr("stock_type", ""),
                                CurrDate = unpacker.GetInt("curr_date", 0),
                                CurrTime = unpacker.GetInt("curr_time", 0),
                                EntrustBalance = unpacker.GetDouble("entrust_balance", 0),
                                RefTerm= unpacker.GetInt("ref_term", 0),
                                RefpreapplyId= unpacker.GetStr("refpreapply_id", ""),
                                RefpreapplyMode= unpacker.GetChar("refpreapply_mode", '\0'),
                                RefpreapplyStatus= unpacker.GetStr("refpreapply_status", ""),
                                RefpreapplyType= unpacker.GetChar("refpreapply_type", '\0'),
                                RefType= unpacker.GetChar("ref_type", '\0'),
                                RefusedRate= unpacker.GetDouble("refused_rate", 0),
                                StartDate= unpacker.GetInt("start_date", 0),
                                Remark= unpacker.GetStr("remark", "")
                            };
                            //将position_str更新到请求对象中进行下一页的查询
                            positionStr = item.PositionStr;
                            // Appended to the shared Result, so the final reply lists all pages in
                            // arrival order.
                            reply.Result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error ends the loop even if the page had rows and a cursor.
                        reply.SetError(ex.Message);
                        // As in RefEntrustQry, the error text goes to DetectReloginRequired.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // With no rows at all, positionStr stays empty and the loop stops after the first
                // call.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returns every row gathered, with the error set if any call failed.
            return reply;
        }
        /// <summary>
        /// 取约定申购协议书合同
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>查询结果</returns>
        public async Task<Reply<RefApplyCompactQryResponse>> RefApplyCompactQry(RefApplyCompactQryRequest request)
        {
            var reply = new Reply<RefApplyCompactQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Same guard as RefEntrustQry: a QueryRequestNum below 1 skips the call entirely, and
            // after that any non-empty page allows another round.
            var count = request.QueryRequestNum;
            var positionStr = "";
            char pageFlag = '1';
            //循环查询，每次查n条直至查完为止
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Cleared each round so count reflects only the rows of the page being read.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362978,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // Only this value changes between rounds; every other field is taken from
                        // request unchanged.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The last row's flag decides whether another page is fetched, and a
                            // missing flag counts as '1'.
                            pageFlag = unpacker.GetChar("flag", '1');
                            // Unlike the other two item types, FundAccount defaults to an empty
                            // string here, not to the queried account.
                            var item = new RefApplyCompactQryResponse
                            {
                                Amount= unpacker.GetInt("amount", 0),
                                ApplyInterestType= unpacker.GetChar("apply_interest_type", '\0'),
                                ApplyType= unpacker.GetChar("apply_type", '\0'),
                                ApplyTypeName= unpacker.GetStr("apply_type_name", ""),
                                Balance= unpacker.GetDouble("balance", 0),
                                BranceNo= unpacker.GetInt("brance_no", 0),
                                BranceName= unpacker.GetStr("brance_name", ""),
                                CapitalAccount= unpacker.GetStr("capital_account", ""),
                                ClientId= unpacker.GetStr("client_id", ""),
                                ClientName= unpacker.GetStr("client_name", ""),
                                ConfirmTime= unpacker.GetInt("confirm_time", 0),
                                CreditAmount= unpacker.GetInt("credit_amount", 0),
                                CurDate= unpacker.GetInt("cur_date", 0),
                                CurTime= unpacker.GetInt("cur_time", 0),
                                CurUid= unpacker.GetStr("cur_uid", ""),
                                EntrustNo= unpacker.GetStr("entrust_no", ""),
                                Errormsg= unpacker.GetStr("error_msg", ""),
                                ExchangeType= unpacker.GetStr("exchange_type", ""),
                                ExecuteType= unpacker.GetInt("execute_type", 0),
                                ExecuteTypeName= unpacker.GetStr("execute_type_name", ""),
                                ExecuteTypeName2= unpacker.GetStr("execute_type_name_2", ""),
                                FetchType= unpacker.GetInt("fetch_type", 0),
                                FetchTypeName= unpacker.GetStr("fetch_type_name", ""),
                                FreezeAmt= unpacker.GetInt("freeze_amt", 0),
                                FrzNo= unpacker.GetInt("frz_no", 0),
                                FundAccount= unpacker.GetStr("fund_account", "")
                            };
                            //将position_str更新到请求对象中进行下一页的查询
                            positionStr = unpacker.GetStr("position_str", "");
                            // The cursor above is read straight from the unpacker, because the
                            // item built here does not set PositionStr.
                            reply.Result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error ends the loop at its next check.
                        reply.SetError(ex.Message);
                        // This handler logs the message through UcfContext and does not call
                        // DetectReloginRequired, so a failure here leaves relogin detection
                        // untouched.
                        UcfContext.LogError(ex.Message);
                    }
                }.Call();
                // An empty cursor, either from a page with no rows or from a row without
                // position_str, ends the paging.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returns all pages gathered, with the error set if a call failed.
            return reply;
        }
    }
}
