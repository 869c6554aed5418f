/*
 * Runs three paged vote queries against a UFX service and gathers the rows of every page into one
 * Reply. Each method loops: it builds a UfxFunction whose packer sends the request fields plus the
 * position string saved from the previous page, whose unpacker turns each returned row into a
 * response object and records that row's position string and page flag, and whose exception
 * handler marks the reply as failed. The handlers are lambdas that write to the method's own
 * locals, which is how one call's results steer the next request. Paging stops on an error, on a
 * page flag other than '1', on a page with no rows, or when the saved position string is empty.
 * QueryHisOnlineVoteResult follows the same steps as QueryOnlineVoteResult but takes a
 * SecuHisVoteResultRequest.
 */
using System;
using System.Threading.Tasks;

using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券接入接口实现类
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 证券投票查询
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>返回结果</returns>
        public async Task<Reply<SecuVoteListResponse>> QuerySecuVoteList(
            SecuVoteListRequest request)
        {
            // Starts as '1' so the first pass of the loop runs; after each page it holds the flag
            // read from that page's last row.
            var pageFlag = '1';
            var reply = new Reply<SecuVoteListResponse>();
            // Seeded with the requested page size only so the loop condition lets the first call
            // through. If QueryRequestNum is 0 or negative the loop never runs and an empty reply
            // is returned. After the first call it holds the row count of the latest page.
            var count = request.QueryRequestNum;
            // Empty on the first call, so the first page is requested from the start; afterwards
            // it holds the position string of the last row received, which is sent back to fetch
            // the next page.
            var positionStr = "";

            // Example with QueryRequestNum 50: the first page returns 50 rows, so count is 50 and
            // a second call is made from the last row's position. If that returns 12 rows, count
            // is 12 and a third call is still made, because a short page alone does not end the
            // loop. When a call returns no rows, count stays 0 and the loop ends.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset before each call so that count reflects only the rows of this page; the
                // unpacker increments it.
                count = 0;

                // Built afresh on every pass. Its handlers capture pageFlag, positionStr, count
                // and reply, so the values they write are seen by the loop condition and by the
                // packer of the next pass.
                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362898,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker is called before the field list and RequestPacker between
                        // the field list and the values, in the same places in all three methods.
                        HeaderPacker(packer);
                        // Seventeen fields are declared here and seventeen values follow below in
                        // the same order; position_str carries the paging position and request_num
                        // the page size.
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("meeting_seq", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);

                        RequestPacker(packer, request);

                        // The values carry no field names, so each one must stay at the same
                        // position as its AddField above; a field added or moved in one list needs
                        // the same change in the other.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);

                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.MeetingSeq);
                        packer.AddValue(request.ExchangeType);
                        // Sends the position of the last row of the previous page, or an empty
                        // string on the first call.
                        packer.AddValue(positionStr);

                        // The same page size is sent on every call; it is not reduced by the rows
                        // already received.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of this reply; rows from all pages are appended to the
                        // same reply.Result in the order received.
                        while (!unpacker.IsEOF)
                        {
                            // Read on every row, so the flag of the last row decides whether
                            // another page is asked for; a row without this field yields '1',
                            // which keeps paging going.
                            pageFlag = unpacker.GetChar("pagefag", '1');

                            // Each getter is given a fallback value: 0, an empty string or '\0'.
                            var response = new SecuVoteListResponse
                            {
                                InitDate = unpacker.GetInt("init_date", 0), 
                                VoteMotion = unpacker.GetDouble("vote_motion", 0), 
                                VoteMotionStr = unpacker.GetStr("vote_motion", ""), 
                                VoteInfo = unpacker.GetStr("vote_info", ""), 
                                VoteType = unpacker.GetChar("vote_type", '\0'), 
                                VoteNumcontrol = unpacker.GetInt("vote_numcontrol", 0), 
                                EnRefcode = unpacker.GetStr("en_refcode", ""),
                                VoteRelation = unpacker.GetStr("vote_relation", ""), 
                                MeetingSeq = unpacker.GetStr("meeting_seq", ""), 
                                ExchangeType = unpacker.GetStr("exchange_type", ""), 
                                EntrustAmount = unpacker.GetInt("vote_numcontrol", 0), 
                                PositionStr = unpacker.GetStr("position_str", ""), 
                            };

                            // Overwritten on each row, so after the loop it holds the last row's
                            // value, the position the next request continues from.
                            positionStr = response.PositionStr;

                            reply.Result.Add(response);

                            // Next must run before the following IsEOF check, or the same row
                            // would be read again without end.
                            unpacker.Next();
                            // Ends as the number of rows in this page; the outer loop needs it to
                            // be at least 1 to continue.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Only the message is kept. HasError then stops the outer loop after this
                        // call; this method does not remove rows added by earlier pages.
                        reply.SetError(ex.Message);
                    },
                };

                // Awaited before positionStr and the loop condition are checked, since the
                // handlers set those values.
                await function.Call();

                // An empty position means there is nothing to continue from: either the first call
                // returned no rows, or the last row had no position_str. Without this break, a
                // page with rows but an empty position would make the next call send an empty
                // position and fetch the first page again, over and over.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Holds the rows of every page received, also when an error was set.
            return reply;
        }

        /// <summary>
        /// 证券投票结果查询
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>返回结果</returns>
        public async Task<Reply<SecuVoteResultResponse>> QueryOnlineVoteResult(
            SecuVoteResultRequest request)
        {
            // Same paging state as in QuerySecuVoteList: the flag and count start so that the
            // first call is made, and positionStr starts empty.
            var pageFlag = '1';
            var reply = new Reply<SecuVoteResultResponse>();
            var count = request.QueryRequestNum;
            var positionStr = "";

            // Stops on an error, on a page flag other than '1', or on a page with no rows; a
            // QueryRequestNum below 1 skips the loop.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                count = 0;

                // Only the function number and the row mapping differ from QuerySecuVoteList; the
                // request fields and their order are the same.
                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362899,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("meeting_seq", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);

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
                        packer.AddValue(request.MeetingSeq);
                        packer.AddValue(request.ExchangeType);
                        // Position of the last row of the previous page, empty on the first call.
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
                            // A missing flag reads as '1', so paging continues until another stop
                            // condition holds.
                            pageFlag = unpacker.GetChar("pagefag", '1');

                            // Maps one result row; FundAccount is copied from the request instead
                            // of being read from the row.
                            var response = new SecuVoteResultResponse
                            {
                                InitDate = unpacker.GetInt("init_date", 0), 
                                CompanyName = unpacker.GetStr("company_name", ""), 
                                MeetingSeq = unpacker.GetStr("meeting_seq", ""), 
                                CompanyCode = unpacker.GetStr("company_code", ""), 
                                BeginDate = unpacker.GetInt("begin_date", 0), 
                                EndDate = unpacker.GetInt("end_date", 0), 
                                MeetingType = unpacker.GetChar("meeting_type", '\0'), 
                                MeetingName = unpacker.GetStr("meeting_name", ""), 
                                RegisterDate = unpacker.GetInt("register_date", 0), 
                                LastTradeDate = unpacker.GetInt("last_trade_date", 0), 

                                StockName = unpacker.GetStr("stock_name", ""), 
                                VoteInfo = unpacker.GetStr("vote_info", ""), 
                                VoteType = unpacker.GetChar("vote_type", '\0'), 
                                StockCode = unpacker.GetStr("stock_code", ""), 

                                ClientId = unpacker.GetStr("client_id", ""), 
                                StockAccount = unpacker.GetStr("stock_account", ""), 
                                ExchangeType = unpacker.GetStr("exchange_type", ""), 
                                BusinessAmount = unpacker.GetInt("business_amount", 0), 

                                BusinessPrice = unpacker.GetDouble("business_price", 0), 
                                BusinessDate = unpacker.GetInt("business_date", 0), 
                                BusinessTime = unpacker.GetInt("business_time", 0), 
                                WithdrawReason = unpacker.GetStr("withdraw_reason", ""), 
                                SpareFlag = unpacker.GetChar("spare_flag", '\0'), 
                                Remark = unpacker.GetStr("remark", ""), 
                                PositionStr = unpacker.GetStr("position_str", ""), 

                                FundAccount = request.FundAccount, 
                            };

                            // The last row's position is kept and sent with the next call.
                            positionStr = response.PositionStr;

                            reply.Result.Add(response);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // HasError ends the loop once this call returns.
                        reply.SetError(ex.Message);
                    },
                };

                await function.Call();

                // Stops when no position is left; otherwise a page with an empty position_str
                // would make the next call start again from the first page.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Holds the rows of all pages received.
            return reply;
        }

        /// <summary>
        /// 证券历史投票查询
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>返回结果</returns>
        public async Task<Reply<SecuVoteResultResponse>> QueryHisOnlineVoteResult(
            SecuHisVoteResultRequest request)
        {
            // Same paging set-up as QueryOnlineVoteResult; only the request type differs.
            var pageFlag = '1';
            var reply = new Reply<SecuVoteResultResponse>();
            var count = request.QueryRequestNum;
            var positionStr = "";

            // A QueryRequestNum below 1 skips the loop and returns an empty reply.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Counts only this page's rows, so an empty page ends the loop.
                count = 0;

                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362899,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("meeting_seq", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);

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
                        packer.AddValue(request.MeetingSeq);
                        packer.AddValue(request.ExchangeType);
                        // Position of the last row of the previous page, empty on the first call.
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
                            // The last row's flag decides whether another page is asked for; '1'
                            // is assumed when the field is absent.
                            pageFlag = unpacker.GetChar("pagefag", '1');

                            // Rows are mapped to SecuVoteResultResponse exactly as in
                            // QueryOnlineVoteResult, with FundAccount copied from the request.
                            var response = new SecuVoteResultResponse
                            {
                                InitDate = unpacker.GetInt("init_date", 0), 
                                CompanyName = unpacker.GetStr("company_name", ""), 
                                MeetingSeq = unpacker.GetStr("meeting_seq", ""), 
                                CompanyCode = unpacker.GetStr("company_code", ""), 
                                BeginDate = unpacker.GetInt("begin_date", 0), 
                                EndDate = unpacker.GetInt("end_date", 0), 
                                MeetingType = unpacker.GetChar("meeting_type", '\0'), 
                                MeetingName = unpacker.GetStr("meeting_name", ""), 
                                RegisterDate = unpacker.GetInt("register_date", 0), 
                                LastTradeDate = unpacker.GetInt("last_trade_date", 0), 

                                StockName = unpacker.GetStr("stock_name", ""), 
                                VoteInfo = unpacker.GetStr("vote_info", ""), 
                                VoteType = unpacker.GetChar("vote_type", '\0'), 
                                StockCode = unpacker.GetStr("stock_code", ""), 

                                ClientId = unpacker.GetStr("client_id", ""), 
                                StockAccount = unpacker.GetStr("stock_account", ""), 
                                ExchangeType = unpacker.GetStr("exchange_type", ""), 
                                BusinessAmount = unpacker.GetInt("business_amount", 0), 

                                BusinessPrice = unpacker.GetDouble("business_price", 0), 
                                BusinessDate = unpacker.GetInt("business_date", 0), 
                                BusinessTime = unpacker.GetInt("business_time", 0), 
                                WithdrawReason = unpacker.GetStr("withdraw_reason", ""), 
                                SpareFlag = unpacker.GetChar("spare_flag", '\0'), 
                                Remark = unpacker.GetStr("remark", ""), 
                                PositionStr = unpacker.GetStr("position_str", ""), 

                                FundAccount = request.FundAccount, 
                            };

                            // Saved for the next request, so it must be set before the next pass
                            // builds its packer.
                            positionStr = response.PositionStr;

                            reply.Result.Add(response);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Only the message is kept; earlier rows stay in Result.
                        reply.SetError(ex.Message);
                    },
                };

                await function.Call();

                // An empty position would restart from the first page, so the loop ends here
                // instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Returned with rows from every page received, also when an error was set.
            return reply;
        }
    }
}
