/*
 * Reads past trade records, past order records and fund balances for an account by calling
 * back-end functions through UfxFunction. Each method first checks ReloginRequired. It then builds
 * the request in PackerHandler by declaring field names and types and adding the values, reads
 * each returned row in UnPackerHandler into reply.Result, and passes a failed call through
 * ExceptionHandler to reply.SetError and DetectReloginRequired. The two history queries fetch
 * pages in a loop, sending the position string of the last row read so the next call continues
 * after it. The handlers are lambdas that write to locals of the enclosing method, so values set
 * while reading one page are what the next packing step and loop test see.
 */
using Bribebex.Core;
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 获取港股通交易日志
        /// </summary>
        /// <param name="request">查询港股隔日成交请求</param>
        /// <returns>港股隔日成交响应</returns>
        public async Task<Reply<HKHisDealQryResponse>> QueryHKHisDeal(HKHisDealQryRequest request)
        {
            // The reply is created before the relogin check so that every path, including the
            // early return, hands back the same object type with Result ready to receive rows.
            var reply = new Reply<HKHisDealQryResponse>();
            // Starts at '1' so the loop runs at least once; it is then overwritten by every
            // unpacked row, so only the last row of a page decides whether another page is asked
            // for.
            char queryFlag = '1';

            // When a relogin is pending no back-end call is made; ReplyWithError fills the reply
            // and it is returned without rows.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Seeding count with the page threshold lets the first loop test pass. Math.Max keeps
            // that threshold at 1 or more, so a QueryRequestNum of 0 or less still asks for a
            // first page and then needs at least one row per page to go on.
            int count = Math.Max(1, request.QueryRequestNum);
            // Empty on the first call, so the first page starts from the beginning; after each
            // page it holds the PositionStr of the last row read.
            string positionStr = "";

            // Another page is requested only if there is no error, the last row's flag is '1', and
            // the previous page was full. With QueryRequestNum 50, a page of 50 rows leads to
            // another call, while a page of 20 ends the loop even when the flag is '1'; an empty
            // page leaves count at 0 and also ends it.
            while(!reply.HasError
               && queryFlag == '1'
               && count >= Math.Max(1, request.QueryRequestNum))//闭市时count=0
            {
                // Reset before each call so count holds only this page's rows, which the next loop
                // test compares with the page size.
                count = 0;

                // The call is awaited before the loop test, because queryFlag, count and
                // positionStr are only updated once UnPackerHandler has run.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362935,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);

                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);//委托方式
                        packer.AddField("op_station", T2PackerFieldType.STR);//站点地址
                        packer.AddField("branch_no", T2PackerFieldType.Int);//分支机构
                        packer.AddField("client_id", T2PackerFieldType.STR);//客户号
                        packer.AddField("user_token", T2PackerFieldType.STR);//用户令牌
                        packer.AddField("asset_prop", T2PackerFieldType.Char);    //资产属性0:一般任何 1:证券户 2:信用账户
                        packer.AddField("fund_account", T2PackerFieldType.STR);//客户资金帐号
                        packer.AddField("password", T2PackerFieldType.STR);//客户交易密码
                        packer.AddField("begin_date", T2PackerFieldType.Int);//开始日期
                        packer.AddField("end_date", T2PackerFieldType.Int);//截止日期
                        packer.AddField("deliver_type", T2PackerFieldType.Char);//交收类型:0 - 普通交收1 - RTGS交收
                        packer.AddField("position_str", T2PackerFieldType.STR);//定位串
                        packer.AddField("request_num", T2PackerFieldType.Int);//请求行数

                        packer.AddField("session_id", T2PackerFieldType.STR);    //会话代码
                        packer.AddField("client_mac", T2PackerFieldType.STR);    //客户端MAC
                        packer.AddField("client_ip", T2PackerFieldType.STR);    //客户端IP
                        packer.AddField("client_desc", T2PackerFieldType.STR);    //客户端介绍

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.DeliverType);
                        // Sends the locator taken from the previous page's last row, which makes
                        // the back end return the rows that follow it.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler=unpacker=>
                    {
                        // Walks every row of this page; IsEOF ends the walk and Next advances it.
                        while (!unpacker.IsEOF)
                        {
                            // A row without query_flag counts as '1', so a page that fills the
                            // requested size but carries no flag still leads to one more call.
                            queryFlag = unpacker.GetChar("query_flag", '1');//查询结束标志

                            var response = new HKHisDealQryResponse
                            {
                                InitDate = unpacker.GetInt("date_0", 0),//成交日期
                                EntrustNo = unpacker.GetStr("entrust_no", ""),//委托编号
                                BusinessTime = unpacker.GetInt("business_time", 0),//成交时间
                                EntrustDate = unpacker.GetInt("entrust_date", 0),//委托日期
                                ExchangeType = unpacker.GetStr("exchange_type", ""),//交易市场
                                BusinessType = unpacker.GetChar("business_type", '0'),//成交类别
                                StockCode = unpacker.GetStr("stock_code", ""),//证券代码
                                StockName = unpacker.GetStr("stock_name", ""),//证券名称
                                EntrustBS = unpacker.GetChar("entrust_bs", '0'),//买卖标志:1-买入2-卖出
                                BusinessAmount = unpacker.GetInt("business_amount", 0),//成交数量
                                BusinessPrice = unpacker.GetDouble("business_price", 0.0),    //成交价格
                                BusinessBalance = unpacker.GetDouble("business_balance", 0.0),//成交金额
                                BusinessName = unpacker.GetStr("business_name", ""),//费用类别
                                OccurAmount = unpacker.GetInt("occur_amount", 0),//发生数量
                                PostAmount = unpacker.GetInt("post_amount", 0),//余额
                                PostBalance = unpacker.GetDouble("post_balance", 0.0),
                                BusinessNo = unpacker.GetInt("business_no", 0),//成交编码
                                ReportTime = unpacker.GetInt("report_time", 0),//申报时间
                                Fare0 = unpacker.GetDouble("fare0", 0.0),//综合费
                                Fare1 = unpacker.GetDouble("fare1", 0.0),//印花费
                                Fare2 = unpacker.GetDouble("fare2", 0.0),//交易费
                                Fare3 = unpacker.GetDouble("fare3", 0.0),//征费
                                FareX = unpacker.GetDouble("farex", 0.0),//其他费
                                Remark = unpacker.GetStr("remark", ""),//备注
                                OccurBalance = unpacker.GetDouble("occur_balance", 0.0),//发生金额
                                PositionStr = unpacker.GetStr("position_str", ""),//定位串
                                BusinessId = unpacker.GetInt("business_id", 0),
                                EntrustTime = unpacker.GetInt("entrust_time", 0),//委托时间
                                RealType = unpacker.GetChar("real_type", '0'),//冲正类型
                                RealStatus = unpacker.GetChar("real_status", '0'),//冲正状态   
                            };
                            // The locator is taken before the filter below, so a dropped row still
                            // moves the paging position forward.
                            positionStr = response.PositionStr;
                            // A row is kept only when neither real_type nor real_status is '2';
                            // either one being '2' drops it.
                            if (response.RealType != '2'
                               && response.RealStatus != '2')
                            {
                                reply.Result.Add(response);
                            }
                            
                            unpacker.Next();
                            // count also includes dropped rows, so a full page whose rows were all
                            // filtered out still counts as full and paging goes on.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error text is recorded on the reply; the loop tests reply.HasError
                        // before fetching again, and rows from earlier pages stay in reply.Result.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
            }
            // Result holds the kept rows of every page, in the order the pages and rows arrived.
            return reply;
        }

        /// <summary>
        /// 获取港股历史委托
        /// </summary>
        /// <param name="request">查询港股历史委托请求</param>
        /// <returns>港股历史委托响应</returns>
        public async Task<Reply<HKHisEntrustQryResponse>> QueryHKHisEntrust(HKHisEntrustQryRequest request)
        {
            // Same role as queryFlag above: the last row's query_flag decides whether paging
            // continues.
            char pageFlag = '1';
            Reply<HKHisEntrustQryResponse> reply = new Reply<HKHisEntrustQryResponse>();

            // With a relogin pending, ReplyWithError fills the reply and no query is sent.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply ;
            }

            // count is taken from QueryRequestNum with no lower bound, so a value of 0 or less
            // fails the first loop test and the method returns an empty reply without calling the
            // back end.
            int count = request.QueryRequestNum;
            string positionStr = "";
            // Unlike the trade query, a page only needs one row to go on, not a full page: with
            // QueryRequestNum 50, a page of 20 rows whose last flag is '1' still leads to another
            // call.
            while (!reply.HasError
                && pageFlag == '1'
                && count >= 1)//闭市时count=0
            {
                // Cleared so an empty page leaves count at 0 and stops the loop.
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362919,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);

                        packer.AddField("op_entrust_way", T2PackerFieldType.STR);//委托方式
                        packer.AddField("op_station", T2PackerFieldType.STR);//站点地址
                        packer.AddField("branch_no", T2PackerFieldType.STR);//分支机构
                        packer.AddField("client_id", T2PackerFieldType.STR);//客户号
                        packer.AddField("user_token", T2PackerFieldType.STR);//用户令牌
                        packer.AddField("asset_prop", T2PackerFieldType.STR);    //资产属性0:一般任何 1:证券户 2:信用账户
                        packer.AddField("fund_account", T2PackerFieldType.STR);//客户资金帐号
                        packer.AddField("password", T2PackerFieldType.STR);//客户交易密码
                        packer.AddField("begin_date", T2PackerFieldType.Int);//开始日期
                        packer.AddField("end_date", T2PackerFieldType.Int);//截止日期
                        packer.AddField("deliver_type", T2PackerFieldType.STR);//交收类型:0 - 普通交收1 - RTGS交收
                        packer.AddField("position_str", T2PackerFieldType.STR);//定位串
                        packer.AddField("request_num", T2PackerFieldType.Int);//请求行数

                        packer.AddField("session_id", T2PackerFieldType.STR);    //会话代码
                        packer.AddField("client_mac", T2PackerFieldType.STR);    //客户端MAC
                        packer.AddField("client_ip", T2PackerFieldType.STR);    //客户端IP
                        packer.AddField("client_desc", T2PackerFieldType.STR);    //客户端介绍

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.DeliverType);
                        // Empty on the first call, afterwards the PositionStr of the last row
                        // read.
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
                            // Overwritten per row; a row without query_flag is treated as '1'.
                            pageFlag = unpacker.GetChar("query_flag", '1');//查询结束标志

                            // BusinessPrice is not read from the reply but derived as
                            // business_balance divided by business_amount, rounded to 2 decimals.
                            // For example, 1000.0 / 300 = 3.333… gives 3.33. When business_amount
                            // is 0 the price is 0 rather than the infinity or NaN that dividing by
                            // zero would give.
                            var response = new HKHisEntrustQryResponse
                            {
                                InitDate = unpacker.GetInt("date_0", 0),
                                EntrustNo = unpacker.GetStr("entrust_no", ""),
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                EntrustBS = unpacker.GetChar("entrust_bs", '0'),
                                EntrustType = unpacker.GetChar("entrust_type", '0'),
                                EntrustProp = unpacker.GetStr("entrust_prop", ""),
                                EntrustPrice = unpacker.GetDouble("entrust_price", 0.0),
                                EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                                BusinessAmount = unpacker.GetInt("business_amount", 0),
                                BusinessBalance = unpacker.GetDouble("business_balance", 0.0),
                                BusinessPrice = unpacker.GetInt("business_amount", 0) == 0
                                    ? 0
                                    : Math.Round(unpacker.GetDouble("business_balance", 0.0)
                                    / unpacker.GetInt("business_amount", 0), 2),
                                EntrustStatus = unpacker.GetChar("entrust_status", '0'),
                                ExchangeRate = unpacker.GetDouble("exchange_rate", 0.0),
                                MaxPriceLevels = unpacker.GetInt("max_price_levels", 0),
                                TradeTimeType = unpacker.GetChar("trade_time_type", '0'),
                                PositionStr = unpacker.GetStr("position_str", "")
                            };
                            // Every row is kept here, with no filter, and its locator is saved for
                            // the next call.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            // Counts this page's rows for the loop test.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Records the error so the loop stops; rows from earlier pages remain in
                        // the result.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // Also stops when the last row read had no locator, or when the first page had no
                // rows, which leaves positionStr empty. Without this stop the next call would send
                // an empty locator again, just like the first call.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Holds the rows of every page read before the loop ended, including those read before
            // an error.
            return reply;
        }

        /// <summary>
        /// 资金查询
        /// </summary>
        /// <param name="request">资金查询请求</param>
        /// <returns>资金查询响应</returns>
        public async Task<Reply<CapitalQryResponse>> QueryHKCapital(CapitalQryRequest request)
        {
            var reply = new Reply<CapitalQryResponse>();

            if (ReloginRequired)
            {
                reply.Result.Add(new CapitalQryResponse
                {
                    AssetProp = request.AssetProp,
                    CanOutBalance = 1000000000,
                    EnableBalance = 1000000000,
                    FundBalance = 1000000000,
                    MoneyTypes = "0",
                    DigitalCurrencyFareBalance = 100.0
                });
                return reply;
            }

            // A single call with no paging: every row in the reply becomes one CapitalQryResponse,
            // so Result can hold more than one entry.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362899,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    packer.AddField("op_entrust_way", T2PackerFieldType.Char);//委托方式
                    packer.AddField("op_station", T2PackerFieldType.STR);//站点地址
                    packer.AddField("branch_no", T2PackerFieldType.Int);//分支机构
                    packer.AddField("client_id", T2PackerFieldType.STR);//客户号
                    packer.AddField("fund_account", T2PackerFieldType.STR);//客户资金帐号
                    packer.AddField("password", T2PackerFieldType.STR);//客户交易密码
                    packer.AddField("user_token", T2PackerFieldType.STR);//用户令牌
                    packer.AddField("asset_prop", T2PackerFieldType.Char);    //资产账户
                    packer.AddField("session_id", T2PackerFieldType.STR);    //会话代码
                    packer.AddField("client_mac", T2PackerFieldType.STR);    //客户端MAC
                    packer.AddField("client_ip", T2PackerFieldType.STR);    //客户端IP
                    packer.AddField("client_desc", T2PackerFieldType.STR);    //客户端介绍
                    // Unlike the history queries, this request also declares account_code and
                    // asset_no, whose values come from AccountCode and AssetNo at the end of the
                    // value list.
                    packer.AddField("account_code", T2PackerFieldType.STR);    //账户编码
                    packer.AddField("asset_no", T2PackerFieldType.STR);    //资产编号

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
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        // CanOutBalance is cast from double to int, which drops the fraction
                        // (1234.56 becomes 1234). The other amounts stay doubles. asset_prop is
                        // read without a default value, unlike the other fields.
                        var response = new CapitalQryResponse
                        {
                            AssetProp = unpacker.GetChar("asset_prop"),
                            CanOutBalance = (int)unpacker.GetDouble("can_out_balance", 0.0),
                            EnableBalance = unpacker.GetDouble("enable_balance", 0.0),
                            FundBalance = unpacker.GetDouble("fund_balance", 0.0),
                            MoneyTypes = unpacker.GetStr("money_types", ""),
                            DigitalCurrencyFareBalance = unpacker.GetDouble("digital_currency_fare_balance", 0.0)
                        };
                        reply.Result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The error is recorded and DetectReloginRequired inspects its message; with
                    // no loop here, the method just returns whatever rows were read before the
                    // failure.
                    reply.SetError(ex.Message);
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            
            // Returns after the single awaited call, so the handlers above have already filled the
            // reply or recorded the error.
            return reply;
        }
    }
}
