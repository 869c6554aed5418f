/*
 * Sends ETF orders and ETF queries to the UFX back end for this partial trade API: one ETF
 * redemption (function 362203) and three paged queries for the ETF code table (362808), ETF
 * component stocks (362809) and ETF subscription/redemption records (362806). Each method builds a
 * UfxFunction on SysNodeId with three handlers. The packer handler runs HeaderPacker, declares the
 * fields, runs RequestPacker and then adds the values. The unpacker handler copies result rows
 * into a Reply. The exception handler writes the message onto that same Reply. The query methods
 * loop, sending the position_str of the last row they received as the cursor for the next page.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    using TORREBEX.Log;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 普通账户交易和行情接口
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// ETF赎回申请
        /// </summary>
        public async Task<Reply<EntrustResponse>> ETFRedeemAsync(ETFRedeemRequest request)
        {
            // All outcomes go onto this reply, which the handler closures below capture. A failed
            // call is recorded through SetError, so callers must check HasError.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            var stockAccount = GetStockAccount(request.ExchangeType);

            // The packer, unpacker and exception handlers all run inside Call, so reply is fully
            // populated once this await completes.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362203,
                PackerHandler = packer =>
                {
                    // The common header goes in first, before any of this function's own fields
                    // are declared.
                    HeaderPacker.Invoke(packer);
                    // Field declarations for 362203. The AddValue calls below supply exactly one
                    // value per declared field, in the same order: 18 fields and 18 values.
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("creation_method", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("miss_method", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("share", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    // RequestPacker runs after the field list and before the values, so anything
                    // it does comes between the two phases.
                    RequestPacker.Invoke(packer, request);

                    // Each value lines up by position with the field declared above. Adding,
                    // removing or reordering a field means changing both lists the same way.
                    packer.AddValue(request.BranchNo);//netinfo_structure 网点信息结构体
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);        //客户号
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);//asset_structure 资产信息结构体
                    packer.AddValue(request.FundAccount);
                    //hybit.stru 混合比特信息结构体
                    packer.AddValue(request.CreationMethod);
                    packer.AddValue(request.MissMethod);
                    packer.AddValue(request.StockCode);//etf_bs_info 电子交易申请信息结构体
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.Share);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.ClientGuid);
                    //extsystem 扩展系统结构体
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // The response is read only when no error has been recorded on the reply by
                    // this point.
                    if (!reply.HasError)
                    {
                        var result = reply.Response;
                        // The raw entrust number from ExtractEntrustNo is kept only briefly. The
                        // lines below overwrite it with the FormatMessage result, which combines
                        // it with the request's exchange type.
                        result.EntrustNo = ExtractEntrustNo(unpacker);//委托编号 13
                        result.InitDate = unpacker.GetInt("init_date");//发起日期 8
                        // After formatting, the reply is complete, and a synthesized entrust
                        // record goes to UfxCallback.HandleEntrustReply. Most of its fields are
                        // copied from the request, including some (price, prop, quote number) that
                        // were never sent in the packet. EntrustingAmount starts equal to
                        // EntrustAmount, and the status and type are both '0'. EntrustTime is the
                        // local clock as an HHmmss integer, so 09:30:15 becomes 93015.
                        result.EntrustNo = FormatMessage(result.EntrustNo, request.ExchangeType);

                        //缓存请求信息用于补全回报信息
                        UfxCallback.HandleEntrustReply(new EntrustQryResponse
                        {
                            FunctionNo = 362203,
                            EntrustNo = result.EntrustNo,
                            InitDate = result.InitDate,
                            ExchangeType = request.ExchangeType,
                            StockCode = request.StockCode,
                            FundAccount = request.FundAccount,
                            EntrustBS = request.EntrustBs,
                            EntrustAmount = request.EntrustAmount,
                            EntrustingAmount = request.EntrustAmount,
                            EntrustPrice = request.EntrustPrice,
                            EntrustStatus = '0',
                            EntrustType = '0',
                            EntrustTime = int.Parse(DateTime.Now.ToString("HHmmss")),
                            EntrustProp = request.EntrustProp,
                            QuoteNo = request.QuoteNo
                        }, false);
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept; the exception object itself is not
                    // stored on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Success and error are both returned the same way; only HasError tells them apart.
            return reply;
        }

        /// <summary>
        /// ETF代码表
        /// </summary>
        public async Task<Reply<ETFCodeQryResponse>> QueryETFCode(ETFCodeQryRequest request)
        {
            // Rows from every page are collected into this one reply.
            Reply<ETFCodeQryResponse> reply = new Reply<ETFCodeQryResponse>();
            // Starts at '1' so the first iteration runs. After that it holds the p_flag of the
            // last row received.
            char pageFlag = '1';
            // The requested page size seeds count. If QueryRequestNum is 0 or negative, the loop
            // never runs and an empty reply is returned.
            int count = request.QueryRequestNum;
            // An empty cursor is sent for the first page. Later pages send the position_str of the
            // previous page's last row.
            string positionStr = "";

            // Paging goes on while there is no error, the last row's p_flag is '1', and the
            // previous page held at least one row. A short page does not end the loop; an empty
            // page does. Example with 50 per page: pages of 50 and 20 rows (both flagged '1') lead
            // to a third call, which returns 0 rows and stops the loop.
            while (!reply.HasError
                && pageFlag == '1'
                && count >= 1)
            {
                // Reset so that count holds only the rows of the page about to be fetched.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362808,
                    PackerHandler = packer =>
                    {
                        HeaderPacker.Invoke(packer);
                        packer.AddField("branch_no", T2PackerFieldType.F_INT);
                        packer.AddField("op_entrust_way", T2PackerFieldType.F_CHAR);
                        packer.AddField("op_station", T2PackerFieldType.F_STRING);
                        packer.AddField("client_id", T2PackerFieldType.F_STRING);
                        packer.AddField("user_token", T2PackerFieldType.F_STRING);
                        packer.AddField("asset_prop", T2PackerFieldType.F_CHAR);
                        packer.AddField("fund_account", T2PackerFieldType.F_STRING);
                        packer.AddField("subscribe_code", T2PackerFieldType.F_STRING);
                        packer.AddField("position_str", T2PackerFieldType.F_STRING);
                        packer.AddField("request_num", T2PackerFieldType.F_INT);
                        packer.AddField("client_guid", T2PackerFieldType.F_STRING);
                        packer.AddField("client_info", T2PackerFieldType.F_STRING);
                        packer.AddField("client_ip", T2PackerFieldType.F_STRING);
                        packer.AddField("client_mac", T2PackerFieldType.F_STRING);

                        // As in the redemption call, RequestPacker sits between the field list and
                        // the values.
                        RequestPacker.Invoke(packer, request);

                        packer.AddValue(request.BranchNo);//netinfo_structure 网点信息结构体
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);        //客户号 
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);//asset_structure 资产信息结构体
                        packer.AddValue(request.FundAccount);
                        // StockCode3 is what gets sent in the subscribe_code field.
                        packer.AddValue(request.StockCode3);
                        // Paging cursor: empty on the first call, then the last row's position_str
                        // from the previous page.
                        packer.AddValue(positionStr);
                        // The page size sent is always the caller's QueryRequestNum, unchanged on
                        // every iteration.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        //extsystem 扩展系统结构体
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every row of the returned page is read in turn, so one call can add many
                        // entries to reply.Result.
                        while (!unpacker.IsEOF)
                        {
                            // The flag is overwritten on every row, so only the last row's p_flag
                            // decides whether the loop continues. A missing field counts as '1'.
                            pageFlag = unpacker.GetChar("p_flag", '1');
                            var result = new ETFCodeQryResponse
                            {
                                ExchangeType = unpacker.GetStr("market_no", ""),
                                ETFCodeType = unpacker.GetChar("etf_code_type", '0'),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                FundCode = unpacker.GetStr("fund_code", ""),
                                CapitalCode = unpacker.GetStr("capital_code", ""),
                                SubscribeCode = unpacker.GetStr("subscribe_code", ""),
                                SubscriptionCode = unpacker.GetStr("subscription_code", ""),
                                ReportUnit = unpacker.GetInt("report_unit"),
                                CashBalance = unpacker.GetDouble("max_cash_amt"),
                                MaxCashRatio = unpacker.GetDouble("max_cash"),
                                Status = unpacker.GetChar("status", '0'),
                                RecordNum = unpacker.GetDouble("OShortRate"),
                                Publish = unpacker.GetInt("put_money"),
                                TradingDay = unpacker.GetInt("trading_day"),
                                PreTradingDay = unpacker.GetInt("pre_trading_day"),
                                CashComponent = unpacker.GetDouble("cash_component"),
                                NavPercu = unpacker.GetDouble("nav_percu"),
                                Nav = unpacker.GetDouble("nav"),
                                CashUnit = unpacker.GetInt("cash_unit"),
                                CashMin = unpacker.GetDouble("cash_min"),
                                CashMax = unpacker.GetDouble("cash_max"),
                                StockUnit = unpacker.GetInt("stock_unit"),
                                StockMin = unpacker.GetDouble("stock_min"),
                                StockMax = unpacker.GetDouble("stock_max"),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                PdSecuFlag = unpacker.GetChar("pd_secu_flag", '0'),
                                ChannelType = unpacker.GetChar("channel_type", '\0'),
                            };
                            // Normalizes PdSecuFlag to exactly '1' or '0'. Any other value,
                            // including the '0' default for a missing field, becomes '0'.
                            if(result.PdSecuFlag != '1')
                            {
                                result.PdSecuFlag = '0';
                            }
                            // The cursor advances on every row, leaving it at the last row of the
                            // page for the next request.
                            positionStr = result.PositionStr;
                            reply.Result.Add(result);
                            unpacker.Next();
                            // Counts the rows on this page for the loop's count >= 1 test.
                            count++;
                        }

                    },
                    ExceptionHandler = ex =>
                    {
                        // Recording an error makes HasError true, which ends the paging loop
                        // before the next call.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                //无数据返回
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returns every row collected across all pages, along with any error raised on the
            // last call attempted.
            return reply;
        }

        /// <summary>
        /// ETF成份股
        /// </summary>
        public async Task<Reply<ETFComponentQryResponse>> QueryETFComponent(ETFComponentQryRequest request)
        {
            // Paging works the same way as in QueryETFCode: the same flag, count and cursor logic,
            // and the same stop conditions.
            Reply<ETFComponentQryResponse> reply = new Reply<ETFComponentQryResponse>();
            char pageFlag = '1';
            // Here too, a QueryRequestNum of 0 or less skips the loop and returns an empty result.
            int count = request.QueryRequestNum;
            string positionStr = "";

            // The loop continues only on no error, a last-row p_flag of '1', and a non-empty
            // previous page.
            while (!reply.HasError
                && pageFlag == '1'
                && count >= 1)
            {
                // Cleared before each call, so a page with no rows leaves count at 0 and ends the
                // loop.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362809,
                    PackerHandler = packer =>
                    {
                        HeaderPacker.Invoke(packer);
                        packer.AddField("branch_no", T2PackerFieldType.F_INT);
                        packer.AddField("op_entrust_way", T2PackerFieldType.F_CHAR);
                        packer.AddField("op_station", T2PackerFieldType.F_STRING);
                        packer.AddField("client_id", T2PackerFieldType.F_STRING);
                        packer.AddField("user_token", T2PackerFieldType.F_STRING);
                        packer.AddField("asset_prop", T2PackerFieldType.F_CHAR);
                        packer.AddField("fund_account", T2PackerFieldType.F_STRING);
                        packer.AddField("stock_code", T2PackerFieldType.F_STRING);
                        // The market is sent under market_no, filled from the request's
                        // ExchangeType in the value list.
                        packer.AddField("market_no", T2PackerFieldType.F_STRING);
                        packer.AddField("position_str", T2PackerFieldType.F_STRING);
                        packer.AddField("request_num", T2PackerFieldType.F_INT);
                        packer.AddField("client_guid", T2PackerFieldType.F_STRING);
                        packer.AddField("client_info", T2PackerFieldType.F_STRING);
                        packer.AddField("client_ip", T2PackerFieldType.F_STRING);
                        packer.AddField("client_mac", T2PackerFieldType.F_STRING);
                        RequestPacker.Invoke(packer, request);

                        packer.AddValue(request.BranchNo);//netinfo_structure 网点信息结构体
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);        //客户号 
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);//asset_structure 资产信息结构体
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.ExchangeType);
                        // The cursor from the previous page; empty on the first request.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        //extsystem 扩展系统结构体
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The last row's flag wins; a missing p_flag is treated as '1'.
                            pageFlag = unpacker.GetChar("p_flag", '1');
                            var result = new ETFComponentQryResponse
                            {
                                ComponentCode = unpacker.GetStr("component_code", ""),
                                ComponentName = unpacker.GetStr("component_name", ""),
                                ReplaceFlag = unpacker.GetChar("replace_flag", '0'),
                                ReplaceRatio = unpacker.GetDouble("replace_ratio"),
                                ReplaceBalance = unpacker.GetDouble("replace_balance"),
                                ComponentAmount = unpacker.GetInt("component_amount"),
                                ComponentMarket = unpacker.GetStr("component_market", ""),
                                PositionStr = unpacker.GetStr("position_str", ""),
                            };
                            // After each row, the cursor holds that row's position_str, ready for
                            // the next page request.
                            positionStr = result.PositionStr;
                            reply.Result.Add(result);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error ends paging through the HasError test in the loop condition.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                //无数据返回
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Component rows from all fetched pages are returned in arrival order.
            return reply;
        }

        /// <summary>
        /// ETF申购赎回查询
        /// </summary>
        public async Task<Reply<ETFSubcribeQryResponse>> QueryETFSubcribe(ETFSubcribeQryRequest request)
        {
            Reply<ETFSubcribeQryResponse> reply = new Reply<ETFSubcribeQryResponse>();
            string positionStr = "";
            // The threshold is the page size with a floor of 1. A QueryRequestNum of 0 therefore
            // still runs once, and later pages continue while each returns at least one row.
            int count = Math.Max(1, request.QueryRequestNum);
            // Unlike the other queries, this loop checks neither HasError nor p_flag. It continues
            // only when the last page was full. With 50 per page, a 50-row page triggers another
            // call, and a 37-row page ends the loop.
            while (count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset so the full-page test looks only at the rows of the page just fetched.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362806,
                    PackerHandler = packer =>
                    {
                        HeaderPacker.Invoke(packer);

                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        // money_type is the last of the common account fields; the query-specific
                        // input fields start after it.
                        packer.AddField("money_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("start_date", T2PackerFieldType.F_INT);
                        packer.AddField("end_date", T2PackerFieldType.F_INT);
                        packer.AddField("reserve_no", T2PackerFieldType.F_STRING, 16);
                        packer.AddField("stock_code", T2PackerFieldType.F_STRING, 16);
                        packer.AddField("market_no", T2PackerFieldType.F_STRING, 16);
                        packer.AddField("pd_flag", T2PackerFieldType.F_INT);
                        packer.AddField("shareholder_id", T2PackerFieldType.F_STRING, 16);
                        packer.AddField("status", T2PackerFieldType.F_STRING, 16);
                        packer.AddField("sort_direction", T2PackerFieldType.F_STRING, 16);
                        packer.AddField("position_str", T2PackerFieldType.F_STRING, 16);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        RequestPacker.Invoke(packer, request);

                        packer.AddValue(request.BranchNo);//netinfo_structure 网点信息结构体
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);        //客户号 
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);//asset_structure 资产信息结构体
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.MoneyType);
                        //etfsubscription_in 申购赎回查询输入结构体
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.ReserveNo);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.ExchangeType);
                        // DirectionFlag is sent under pd_flag, and results map pd_flag back to
                        // DirectionFlag.
                        packer.AddValue(request.DirectionFlag);
                        packer.AddValue(request.StockHolder);
                        packer.AddValue(request.Status);
                        packer.AddValue(request.SortDirection);
                        // The cursor from the previous page; empty on the first request.
                        packer.AddValue(positionStr);
                        // The raw QueryRequestNum is sent, not the floored value used by the loop
                        // test, so 0 is passed through as 0.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        //extsystem 扩展系统结构体
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // The page's row count is read once and stamped into Rows on every result
                        // from this page.
                        var rows = unpacker.RowCount; //服务器返回记录条数

                        while (!unpacker.IsEOF)
                        {
                            // As in redemption, the entrust number is passed through FormatMessage
                            // together with the row's market_no, so it matches the redemption
                            // reply's format.
                            var result = new ETFSubcribeQryResponse
                            {
                                Rows = rows,
                                InitDate = unpacker.GetInt("init_date"),
                                EntrustNo = FormatMessage(unpacker.GetStr("entrust_no"), unpacker.GetStr("market_no")),
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                ExchangeType = unpacker.GetStr("market_no"),
                                StockHolder = unpacker.GetStr("shareholder_id", ""),
                                MoneyType = unpacker.GetStr("money_type", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                EntrustAmount = unpacker.GetInt("entrust_amount"),
                                DirectionFlag = unpacker.GetInt("pd_flag"),
                                Actionflag = unpacker.GetInt("status"),
                                ErrorInfo = unpacker.GetStr("error_info"),
                                CreationMethod = unpacker.GetInt("creation_method"),
                                MissMethod = unpacker.GetStr("miss_method", ""),
                                CashValue = unpacker.GetDouble("cash_value"),
                                MmValue = unpacker.GetDouble("mm_value"),
                                PositionStr = unpacker.GetStr("position_str"),
                                ReportInfo = unpacker.GetStr("report_info"),
                                PreCashValue = unpacker.GetDouble("pre_cash_value")
                            };
                            // The cursor moves to each row's position_str in turn. An empty value
                            // on the last row stops paging after this page.
                            positionStr = result.PositionStr;
                            reply.Result.Add(result);
                            unpacker.Next();
                            // Counted for the full-page test that decides whether another page is
                            // requested.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The message is recorded on the reply. Paging usually stops because the
                        // page yields fewer rows than the threshold.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                //无数据返回
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returns the records from all pages together with any error recorded on them.
            return reply;
        }
    }
}
