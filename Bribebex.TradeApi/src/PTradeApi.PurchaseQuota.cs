/*
 * Sends three account queries through UfxFunction calls on SysNodeId and collects the returned
 * rows into a Reply object that each method returns. Every method builds a UfxFunction with a
 * function number and three handlers. The packer handler declares the request fields and fills
 * them from the request. The unpacker handler turns each response row into a response object and
 * appends it to reply.Result. The exception handler records the error message on the reply. The
 * history query repeats the call page by page using locals that its unpacker writes, while the
 * other two make a single call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 普通业务与交易API
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 查询历史配股记录（362910）

        /// <summary>
        /// 查询历史配股记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisPurchaseMatchQryResponse>> HisPurchaseMatchQryAsync (
            HisPurchaseMatchQryRequest request)
        {
            // Rows from every page are appended to this one reply's Result, and the same object is
            // returned on every path, including the early error exit.
            Reply<HisPurchaseMatchQryResponse> reply = new Reply<HisPurchaseMatchQryResponse>();
            // When a relogin is pending, no request is sent; ReplyWithError fills the reply's
            // error and the empty reply goes back to the caller.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
 
            // Holds the position_str of the last row read; if it is still empty after a call, the
            // loop stops, for example when the first page fails or returns no rows.
            string positionStr = "";//起始标志
            // Starts at '1' so the first pass runs; afterwards it carries the query_flag of the
            // last row of the latest page.
            char pageFlag = '1';//结束标志
            // The seed only decides whether the first pass runs: a QueryRequestNum of 0 or less
            // skips the loop entirely and returns an empty reply with no error. After that, count
            // holds the row count of the latest page, because it is reset before each call.
            int count = request.QueryRequestNum;//每次返回结果数
            // Another page is requested only while three things hold: no error has been recorded,
            // the last row's query_flag is '1', and the last page returned at least one row.
            // Example: QueryRequestNum 50; page one returns 50 rows ending with flag '1' and a
            // non-empty position_str, so the loop runs again; page two returns 0 rows, count stays
            // 0, and the loop ends.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                //分页查询
                count = 0;
                // The handlers below write to the captured locals pageFlag, count and positionStr
                // and to reply. The loop condition and the empty-position check read those values
                // after this awaited call returns.
                await new UfxFunction(SysNodeId)
                {
                    #region 封包

                    FunctionNo = 362910,
                    PackerHandler = packer =>
                    {
                        // All three methods call HeaderPacker before declaring their own fields
                        // and RequestPacker before adding values, and keep that order.
                        HeaderPacker(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        // Values are added in the same order as the fields declared above. Keeping
                        // the two lists aligned is what pairs each value with its field, so a
                        // field added to one list needs a value at the matching position in the
                        // other.
                        RequestPacker(packer, request);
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
                    },

                    #endregion  

                    #region 解包

                    UnPackerHandler = unpacker =>
                    {
                        // The rows are appended to reply.Result rather than put into a new list,
                        // which is how results from successive pages build up in one reply.
                        List<HisPurchaseMatchQryResponse> result = reply.Result;
                        while (unpacker.IsEOF == false)
                        {
                            // A row without query_flag defaults to '1', which keeps paging alive.
                            // Because this is overwritten on every row, only the last row's flag
                            // counts.
                            pageFlag = unpacker.GetChar("query_flag", '1');
                            HisPurchaseMatchQryResponse item = new HisPurchaseMatchQryResponse
                            {
                                SerialNo = unpacker.GetInt("serial_no", 0),
                                OccurAmount = unpacker.GetInt("occur_amount", 0),
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                Remark = unpacker.GetStr("remark", ""),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                InitDate = unpacker.GetInt("init_date", 0),
                                EntrustBS = unpacker.GetInt("entrust_bs", 0),
                                EntrustNo = unpacker.GetStr("entrust_no", ""),
                                EntrustDate = unpacker.GetInt("entrust_date", 0),
                                StockName = unpacker.GetStr("stock_name", ""),
                                BusinessAmount = unpacker.GetInt("business_amount", 0),
                                BusinessId = unpacker.GetInt("business_id", 0),
                                BizDate = unpacker.GetInt("biz_date", 0),
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StandardFare0 = unpacker.GetDouble("standard_fare0", 0d),
                                Fare0 = unpacker.GetDouble("fare0", 0d),
                                Fare1 = unpacker.GetDouble("fare1", 0d),
                                Fare2 = unpacker.GetDouble("fare2", 0d),
                                Fare3 = unpacker.GetDouble("fare3", 0d),
                                ExchangeFare6 = unpacker.GetDouble("exchange_fare6", 0d),
                                OtherFare = unpacker.GetDouble("other_fare", 0d),
                                ExchangeFare0 = unpacker.GetDouble("exchange_fare0", 0d),
                                ExchangeFare2 = unpacker.GetDouble("exchange_fare2", 0d),
                                ExchangeFare3 = unpacker.GetDouble("exchange_fare3", 0d),
                                FareX = unpacker.GetDouble("fare_x", 0d),
                                ClearFare0 = unpacker.GetDouble("clear_fare0", 0d),
                                InterestBalance = unpacker.GetDouble("interest_balance", 0d),
                                BusinessType = unpacker.GetChar("business_type", '0'),
                                CollectDate = unpacker.GetInt("collect_date", 0),
                                AppAmount = unpacker.GetInt("app_amount", 0),
                                BeginIssueNo = unpacker.GetStr("begin_issue_no", ""),
                                OrderId = unpacker.GetStr("order_id", ""),
                                BusinessDate = unpacker.GetInt("business_date", 0),
                                BusinessPrice = unpacker.GetDouble("business_price", 0d),
                                BusinessBalance = unpacker.GetDouble("business_balance", 0d),
                                MoneyType = unpacker.GetStr("money_type", ""),
                                AssignDate = unpacker.GetInt("assign_date", 0),
                                AssignNo = unpacker.GetStr("assign_no", ""),
                            };
                            // Overwritten on every row, so after the page it holds the last row's
                            // position_str.
                            positionStr = item.PositionStr;
                            result.Add(item);
                            unpacker.Next();
                            // Counts rows on this page only; a page with no rows leaves count at 0
                            // and ends the loop.
                            count++;
                        }
                    },

                    #endregion

                    #region 异常处理

                    ExceptionHandler = ex =>
                    {
                        // The message is stored on the reply and also handed to
                        // DetectReloginRequired, which the third method's handler does not do.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }

                    #endregion
                }.Call();
                // This checks the position left by the latest page that had rows. A page that
                // fails or returns nothing before any row has been read leaves it empty and stops
                // the loop here. A later empty page keeps the previous value, but its zero count
                // then ends the loop.
                if (String.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }

        #endregion

        #region 查询配股额度（362810）

        /// <summary>
        /// 查询配股额度
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota(
            PurchaseQuotaQryRequest request)
        {
            // Single-call query: there is no paging loop, so every row comes from one response.
            Reply<PurchaseQuotaQryResponse> reply = new Reply<PurchaseQuotaQryResponse>();
            // Same guard as the history query: with a relogin pending, the reply returns with an
            // error and no request is sent.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // Only one call is made, and no position or page flag is read from the response.
            await new UfxFunction(SysNodeId)
            {
                #region 封包

                FunctionNo = 362810,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    RequestPacker(packer, request);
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
                },

                #endregion  

                #region 解包

                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the reply's existing Result list.
                    List<PurchaseQuotaQryResponse> result = reply.Result;
                    while (unpacker.IsEOF == false)
                    {
                        // FundAccount is copied from the request rather than read from the
                        // response, so every row carries the caller's account.
                        PurchaseQuotaQryResponse item = new PurchaseQuotaQryResponse
                        {
                            ExchangeType = unpacker.GetStr("exchange_type", ""),
                            StockAccount = unpacker.GetStr("stock_account", ""),
                            EnableAmount = unpacker.GetInt("enable_amount", 0),
                            StibEnableQuota = unpacker.GetInt("stib_enable_quota", 0),
                            FundAccount = request.FundAccount,
                        };
                        result.Add(item);
                        unpacker.Next();
                    }
                },

                #endregion

                #region 异常处理

                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                    DetectReloginRequired(ex.Message);
                }

                #endregion
            }.Call();
            return reply;
        }

        #endregion

        #region 台式机有效余额查询（362851）

        /// <summary>
        /// 台式机有效余额查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtEnableBalanceResponse>> QuerySecuprtEnableBalance(
            SecuprtEnableBalanceRequest request)
        {
            // Unlike the two methods above, this one does not check ReloginRequired, so the
            // request is sent even when a relogin is pending.
            Reply<SecuprtEnableBalanceResponse> reply = new Reply<SecuprtEnableBalanceResponse>();
            await new UfxFunction(SysNodeId)
            {
                #region 封包

                FunctionNo = 362851,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    // branch_no is declared as Int here but as String in the two queries above.
                    // pt_entrust_src is an extra field declared last, and its value is added last
                    // to match.
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },

                #endregion  

                #region 解包

                UnPackerHandler = unpacker =>
                {
                    while (unpacker.IsEOF == false)
                    {
                        // The list reference is fetched again on every row, but it is the same
                        // reply.Result each time, so rows still accumulate in one list.
                        List<SecuprtEnableBalanceResponse> result = reply.Result;
                        SecuprtEnableBalanceResponse item = new SecuprtEnableBalanceResponse
                        {
                            MoneyType = unpacker.GetStr("money_type"),
                            EnableBalance = unpacker.GetDouble("enable_balance"),
                        };
                        result.Add(item);
                        unpacker.Next();
                    }
                },

                #endregion

                #region 异常处理

                ExceptionHandler = ex =>
                {
                    // Only the message is recorded; DetectReloginRequired is not called here, so a
                    // failure of this query is not passed to it.
                    reply.SetError(ex.Message);
                }

                #endregion
            }.Call();
            return reply;
        }

        #endregion

        #region 台式机有效数量查询（36283）


        #endregion
    }
}
