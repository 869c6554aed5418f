using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        #region 合约信息查询
        /// <summary>
        /// 合约信息查询
        /// </summary>
        public async Task<Reply<OptionQryOptionCodeResponse>> QryOptionCodeResponseAsync(OptionQryOptionCodeRequest request)
        {
            // Rows from every page are appended to this one reply, so the caller gets the whole
            // result set, not just a single page.
            var reply = new Reply<OptionQryOptionCodeResponse>();

            //每页条数
            var count = request.QueryRequestNum;

            //定位串
            var positionStr = "";

            // Counting starts at the page size so the first request always goes out. Another page
            // is fetched only while the last page came back full. With a page size of 50 and pages
            // of 50, 50 and 12 rows, three calls are made. With exactly 100 rows, a third call
            // returns 0 rows and ends the loop. An error from any call also ends paging, but rows
            // already added stay in the list.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // This is reset before each call because the unpacker adds to it. Otherwise it
                // would hold a running total, and the loop would never see a short page.
                count = 0;

                // The packer reads positionStr when this call is built. It therefore carries the
                // position string that the previous page's unpacker stored, or the empty string on
                // the first page.
                var dicTask = new UfxFunction(dataHandler, SysNodeId)
                {
                    FunctionNo = 338000,
                    PackerHandler = packer =>
                    {
                        // Values are added in the same order as the fields declared below and are
                        // matched by position. A field added, removed or reordered here needs the
                        // same change in the AddValue block.
                        packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("query_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("option_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("option_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("underlying_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The password type is always sent as '2' and does not come from the
                        // request.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.QueryType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.UnderlyingType);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {

                        // This stores the gateway's position string for the next loop pass. It
                        // must be read before the rows are walked, because Next() moves the
                        // unpacker off the current record.
                        positionStr = unpacker.GetStr("position_str");
                        // qty is the number of rows in this page, and it drives both the loop exit
                        // and the row walk below.
                        var got = unpacker.GetInt("qty");
                        count += got;
                        // The loop is driven by qty rather than by an end-of-data test. Each pass
                        // reads the current record and then advances with Next().
                        for (var i = 1; i <= got; i++)
                        {
                            // msg_code is read as an int only when its string form is not null. A
                            // missing code becomes 0.
                            reply.Response.List.Add(new OptionQryOptionCodeResponse()
                            {
                                OptionCode = unpacker.GetStr("option_code"),
                                ContractId = unpacker.GetStr("contract_id"),
                                ContractName = unpacker.GetStr("contract_name"),
                                ContractUnit = unpacker.GetInt("contract_unit"),
                                StockCode = unpacker.GetStr("stock_code"),
                                StockName = unpacker.GetStr("stock_name"),
                                OpenPrice = unpacker.GetDouble("open_prie"),
                                MaturityDate = unpacker.GetInt("maturity_date"),
                                CallOrPut = unpacker.GetChar("call_put"),
                                EuroOrUs = unpacker.GetChar("euro_us"),
                                CoverStatus = unpacker.GetChar("cover_status"),
                                OpenDate = unpacker.GetInt("open_date"),
                                InitDate = unpacker.GetInt("init_date"),
                                OptionClassId = unpacker.GetStr("option_class_id"),
                                OptionClassName = unpacker.GetStr("option_class_name"),
                                MsgCode = unpacker.GetStr("msg_code") == null ? 0 : unpacker.GetInt("msg_code"),
                                MsgText = unpacker.GetStr("msg_text")
                            });

                            unpacker.Next();
                        }
                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); }
                }.Call();

                // Pages are fetched one after another. The next request needs the position string
                // from this one, so the calls cannot overlap.
                await dicTask;
            }

            return reply;
        }
        #endregion

        #region 期权委托
        /// <summary>
        /// 委托提交
        /// </summary>
        public async Task<Reply<OptionEntrustResponse>> EntrustAsync(OptionEntrustRequest request)
        {
            // The stock account is looked up from the exchange type on each call. The request does
            // not carry it.
            var reply = new Reply<OptionEntrustResponse>();

            string stockAccount = FindStockAccount(request.ExchangeType);

            var dicTask = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = 338011,
                PackerHandler = packer =>
                {
                    // Field and value order must match one-to-one, just as in the contract query.
                    packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("option_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_price", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_oc", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("covered_flag", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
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
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.EntrustOC);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.EntrustProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // This handler runs only when the gateway answers. A failed order goes to
                    // ExceptionHandler, and no local record is written for it.
                    reply.Response.InitDate = unpacker.GetInt("init_date");
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");
                    reply.Response.ReportNo = unpacker.GetInt("report_no");
                    reply.Response.BatchNo = unpacker.GetInt("batch_no");
                    reply.Response.EntrustTime = unpacker.GetInt("entrust_time");
                    // The raw entrust number is replaced by its keyed form, which combines it with
                    // the exchange type. The reply and the local record then use the same key that
                    // the order query produces. WithdrawAsync strips this back off before it sends
                    // a cancel.
                    reply.Response.EntrustNo = FormatKey(reply.Response.EntrustNo, request.ExchangeType);
                    //委托成功时推本地
                    UfxCallback.OptionOrders2Local_success(new OptionQryEntrustResponse()
                    {
                        InitDate = reply.Response.InitDate,
                        BatchNo = reply.Response.BatchNo,
                        ExchangeType = request.ExchangeType,
                        EntrustNo = reply.Response.EntrustNo,
                        FundAccount = request.FundAccount,
                        OptionCode = request.OptionCode,
                        EntrustBS = request.EntrustBS,
                        EntrustOC = request.EntrustOC,
                        CoveredFlag = request.CoveredFlag,
                        EntrustAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustStatus = '0',
                        EntrustType = '0',
                        EntrustTime = reply.Response.EntrustTime,
                        EntrustProp = request.EntrustProp
                    }, true);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // The reply is returned only after the call has finished, so the caller sees either
            // the filled response or the error text.
            await dicTask;

            return reply;
        }
        #endregion

        #region 期权撤单
        /// <summary>
        /// 期权撤单
        /// </summary>
        public async Task<Reply<OptionWithdrawResponse>> WithdrawAsync(OptionWithdrawRequest request)
        {
            // A withdraw returns a single record, so there is no paging here.
            var reply = new Reply<OptionWithdrawResponse>();

            // Callers pass the keyed entrust number that EntrustAsync and the order query return.
            // The gateway expects the bare number, so the suffix is removed first. This also
            // updates the caller's request object.
            request.EntrustNo = StripEntrustSuffix(request.EntrustNo);

            // The stock account comes from the exchange type, the same lookup that EntrustAsync
            // uses.
            string stockAccount = FindStockAccount(request.ExchangeType);

            var dicTask = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = 338012,
                PackerHandler = packer =>
                {
                    // In this function stock_account comes right after client_id. Its value is
                    // added in that same slot below, so the two lists still line up.
                    packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                },
                UnPackerHandler = unpacker =>
                {
                    // The returned entrust_no is stored as the gateway sends it, without
                    // FormatKey, unlike the numbers from EntrustAsync and the order query.
                    reply.Response.InitDate = unpacker.GetInt("init_date");
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");
                    reply.Response.EntrustNoOld = unpacker.GetStr("entrust_no_old");
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            await dicTask;

            return reply;
        }
        #endregion

        #region 期权委托查询
        /// <summary>
        /// 期权委托查询
        /// </summary>
        public async Task<Reply<OptionQryEntrustResponse>> QryEntrustResponseAsync(OptionQryEntrustRequest request)
        {
            // Paging works the same way as in the contract query. All pages go into one list, and
            // the loop stops on a short page or an error.
            var reply = new Reply<OptionQryEntrustResponse>();

            //每页条数
            var count = request.QueryRequestNum;

            //定位串
            var positionStr = "";

            // With a page size of 20 and 45 matching orders, pages of 20, 20 and 5 are fetched.
            // The page of 5 ends the loop.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // This is reset per call so that only this page's qty decides whether the loop
                // goes on.
                count = 0;

                var dicTask = new UfxFunction(dataHandler, SysNodeId)
                {
                    FunctionNo = 338014,
                    PackerHandler = packer =>
                    {
                        // Values follow field order by position. The entrust_no field is declared
                        // as Int, so the value passed for it must fit that type.
                        packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("option_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("sort_direction", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("query_mode", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("entrust_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("query_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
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
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {

                        // The position string must be taken before Next() moves past the current
                        // record. It is then sent as the cursor on the next call.
                        positionStr = unpacker.GetStr("position_str");
                        var got = unpacker.GetInt("qty");
                        count += got;
                        for (var i = 1; i <= got; i++)
                        {
                            // Each entrust number is keyed with the exchange type from the
                            // request, not with the exchange_type field of the row. This keeps the
                            // keys equal to the ones EntrustAsync records locally.
                            reply.Response.List.Add(new OptionQryEntrustResponse()
                            {
                                InitDate = unpacker.GetInt("init_date"),//委托日期
                                BatchNo = unpacker.GetInt("batch_no"),//批号
                                ExchangeType = unpacker.GetChar("exchange_type"),//交易市场
                                EntrustNo = FormatKey(unpacker.GetStr("entrust_no"), request.ExchangeType),//委托号
                                FundAccount = unpacker.GetStr("fund_account"),//资金账号
                                OptionCode = unpacker.GetStr("option_code"),//合约代码
                                EntrustBS = unpacker.GetChar("entrust_bs"),//委托方向
                                EntrustOC = unpacker.GetChar("entrust_oc"),//开平标志
                                CoveredFlag = unpacker.GetChar("covered_flag"),//备兑标志
                                EntrustAmount = unpacker.GetInt("entrust_amount"),//委托数量
                                EntrustPrice = unpacker.GetDouble("entrust_price"),//委托价格
                                EntrustStatus = unpacker.GetChar("entrust_status"),//委托状态
                                EntrustType = unpacker.GetChar("entrust_type"),//委托类型
                                EntrustTime = unpacker.GetInt("entrust_time"),//委托时间
                                EntrustProp = unpacker.GetChar("entrust_prop")//委托属性
                            });

                            unpacker.Next();
                        }
                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); }
                }.Call();

                // Each page is awaited before the loop test, because that test reads count as the
                // unpacker set it.
                await dicTask;
            }

            return reply;
        }
        #endregion

    }
}
