/*
 * Queries bond orders and real-time bond trades through paged remote function calls, gathering the
 * rows of every page into one reply. Both methods first check ReloginRequired and, if it is set,
 * return an error reply without calling out. Otherwise they loop: each pass packs the request
 * fields together with the location string taken from the last row of the previous page, calls the
 * function, and unpacks each row into a response object. Paging stops when a page has no rows, the
 * last row's page flag is not '1', the location comes back empty, or an error is recorded. The
 * order query also drops rows of entrust class '2' and checks error messages for a re-login need.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券 - 类
    /// </summary>
    public partial class PTradeApi
    {
        #region 债券委托查询

        /// <summary>
        /// Fetches bond orders page by page and returns them in one reply, together with any error
        /// recorded on the way. Rows from pages that were read before a failing call stay in
        /// Result, so a reply can carry both data and an error.
        /// </summary>
        public async Task<Reply<BondTradeEntrustQryResponse>> BondTradeEntrustQry(BondTradeEntrustQryRequest request)
        {
            // Starts at '1' so the first pass of the while loop runs. After each page it holds the
            // i_page value of that page's last row.
            char pageFlag = '1';
            var reply = new Reply<BondTradeEntrustQryResponse>();
            // When a re-login is pending, no call is made and the reply carries only the error set
            // by ReplyWithError.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Resolved once, before the loop, so every page is requested with the same exchange
            // account.
            string stockAccount = GetStockAccount(request.ExchangeType);
            // Only gates the first pass: a QueryRequestNum of 0 or less makes the while condition
            // false at once, and the method returns an empty reply without any call. From then on,
            // count holds the number of rows on the last page.
            int count = request.QueryRequestNum;
            // An empty location requests the first page. After each page it holds the location of
            // that page's last row.
            string positionStr = "";
            while (reply.HasError == false && pageFlag == '1' && count >= 1)
            {
                // Reset before each call so that a page with no rows leaves count at 0, which ends
                // the loop.
                count = 0;
                // The handlers below run as part of this awaited call. The checks that follow
                // therefore see the pageFlag, count and positionStr values written while the page
                // was unpacked.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362964,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("i_op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("i_op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("i_client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_fund_acc", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("i_exch_acc", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_location", T2PackerFieldType.String, 16000000, 4);//定位串
                        packer.AddField("i_request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("i_client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_client_mac", T2PackerFieldType.String, 16000000, 4);

                        // The values appended below follow the same order as the field
                        // declarations above. Adding, removing or reordering a field means
                        // changing both lists in step.
                        RequestPacker(packer, request);
                        #region ufx请求参数输入

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // The account resolved before the loop is sent, not a value taken from the
                        // request.
                        packer.AddValue(stockAccount);
                        // The lambda captures positionStr, so it reads the current value when the
                        // packer runs. The first page sends an empty string, and each later page
                        // sends the location of the previous page's last row.
                        packer.AddValue(positionStr);
                        // Every page asks for QueryRequestNum rows. The row count of the previous
                        // page is not sent.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        #endregion
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of the returned page. Fields that are missing take the
                        // default given in each getter call.
                        while (unpacker.IsEOF == false)
                        {
                            // Overwritten on every row, so only the last row's flag decides
                            // whether another page is requested. A missing i_page yields '1',
                            // which keeps paging going, and the loop then relies on the row count
                            // and the location to stop.
                            pageFlag = unpacker.GetChar("i_page", '1');
                            var item = new BondTradeEntrustQryResponse
                            {
                                TradeId = unpacker.GetStr("i_trd_id", ""),
                                InitDate = unpacker.GetInt("i_init_date", 0),
                                FundAccount = unpacker.GetStr("i_fund_acc", ""),
                                DateBack = unpacker.GetInt("i_date_back", 0),
                                StockAccount = unpacker.GetStr("i_exch_acc", ""),
                                EntrustBalance = unpacker.GetDouble("i_bal", 0.0),
                                EntrustPrice = unpacker.GetDouble("i_price", 0.0),
                                EntrustAmount = unpacker.GetInt("i_qty", 0),
                                EntrustStatus = unpacker.GetChar("i_status", '0'),
                                StockCode = unpacker.GetStr("i_stock_code", ""),
                                StockName = unpacker.GetStr("i_stock_name", ""),
                                ExchangeType = unpacker.GetStr("i_market_no", ""),
                                EntrustType = unpacker.GetChar("i_entrust_class", '0'),
                                EntrustProp = unpacker.GetStr("i_entrust_prop", ""),
                                EntrustBS = unpacker.GetChar("i_entrust_bs", '0'),
                                EntrustNo = unpacker.GetStr("i_order_id", ""),
                                PrevBalance = unpacker.GetDouble("i_date_back_bal", 0.0),
                                Remark = unpacker.GetStr("i_deal_memo", ""),
                                CurrTime = unpacker.GetInt("i_curr_time", 0),
                                CurrDate = unpacker.GetInt("i_curr_date", 0),
                                AgencyNo = unpacker.GetStr("i_agency_no", ""),
                                BondInvestorType = unpacker.GetStr("i_bond_ivsr_type", ""),
                                BondInvestorId = unpacker.GetStr("i_bond_ivsr_no", ""),
                                BrpInvestorName = unpacker.GetStr("i_ivsr_brp_name", ""),
                                TraderId = unpacker.GetStr("i_trader_id", ""),
                                OppoAgency = unpacker.GetStr("i_op_agency_no", ""),
                                OppoBondInvestorType = unpacker.GetStr("i_op_bond_ivsr_type", ""),
                                OppoBondInvestorId = unpacker.GetStr("i_op_bond_ivsr_no", ""),
                                OppoBrpInvestorName = unpacker.GetStr("i_op_ivsr_brp_name", ""),
                                OppoTraderId = unpacker.GetStr("i_op_trader_id", ""),
                                TraderName = unpacker.GetStr("i_tr_name", ""),
                                OppoTraderName = unpacker.GetStr("i_op_tr_name", ""),
                                BondInvestorName = unpacker.GetStr("i_bond_ivsr_name", ""),
                                OppoBondInvestorName = unpacker.GetStr("i_op_bond_ivsr_name", ""),
                                TradeReportType = unpacker.GetChar("i_trd_rpt_type", '0'),
                                SettleType = unpacker.GetStr("i_settle_type", ""),
                                SettlePeriod = unpacker.GetStr("i_settle_period", ""),
                                BusinessAmount = unpacker.GetInt("i_trd_qty", 0),
                                CbpConferId = unpacker.GetStr("i_cbp_confer_id", ""),
                                BidId = unpacker.GetStr("i_clr_ord_id", ""),
                                AnonymousFlag = unpacker.GetChar("i_anonymous_flag", '0'),
                                WithdrawAmount = unpacker.GetInt("i_cancel_qty", 0),
                                BusinessBalance = unpacker.GetDouble("i_trd_bal", 0.0),
                                BusinessPrice = unpacker.GetDouble("i_trd_price", 0.0),
                                StockType = unpacker.GetStr("i_stock_class", ""),
                                CancelInfo = unpacker.GetStr("i_cancel_info", ""),
                                EntrustNoPrefix = unpacker.GetStr("i_ref", ""),
                                EntrustNoS = unpacker.GetStr("i_order_id_1", ""),
                                PositionStr = unpacker.GetStr("i_location", ""),
                                BidDealWay = unpacker.GetStr("i_clr_ord_trd_type", ""),
                                MinDealAmount = unpacker.GetInt("i_need_qty", 0),
                                UpPrice = unpacker.GetDecimal("i_upper_price", 0m),
                                DownPrice = unpacker.GetDecimal("i_lower_price", 0m),
                                CbpContractId = unpacker.GetStr("i_cbp_contract_id", ""),
                                ErrorMsg = unpacker.GetStr("i_err_id", "")
                            };

                            // Replaces the i_order_id value set in the initializer with the number
                            // that ExtractEntrustNo returns, passed through FormatMessage together
                            // with the row's market number.
                            item.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), item.ExchangeType);
                            // The location is recorded before the class filter below, so a
                            // filtered-out last row still moves the paging position forward.
                            positionStr = item.PositionStr;
                            // Rows whose entrust class is '2' are left out of the result but still
                            // count as read.
                            if (item.EntrustType != '2')
                            {
                                reply.Result.Add(item);
                            }

                            unpacker.Next();
                            // Counts every row, filtered ones included. A full page made only of
                            // class '2' rows therefore still leads to the next page. For example,
                            // with QueryRequestNum 50, a page of 50 rows with i_page '1' and
                            // location "A" gives another call sending "A". A following page of 10
                            // rows whose last i_page is '0' ends the loop.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error makes HasError true, which ends the while loop at its
                        // next check.
                        reply.SetError(ex.Message);
                        // Lets the message set the re-login state that later calls check on entry.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty location cannot be used to request a following page, so paging ends
                // here. This also happens when a page has no rows, because positionStr then keeps
                // its previous value only if that value was already set.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }


        #endregion

        #region 债券实时成交查询

        /// <summary>
        /// Fetches real-time bond trades page by page, with the same location-string paging as the
        /// order query. It keeps every row, with no class filter.
        /// </summary>
        public async Task<Reply<BondTradeBtjrealtimeQryResponse>> BondTradeBtjrealtimeQry(BondTradeBtjrealtimeQryRequest request)
        {
            var reply = new Reply<BondTradeBtjrealtimeQryResponse>();
            char pageFlag = '1';
            // The do-while loop resets count before its first test, so this value never gates
            // anything. At least one call is always made, whatever QueryRequestNum holds.
            int count = request.QueryRequestNum;
            string positionStr = "";
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // The resolved account is written onto the request object before packing, instead of
            // being kept in a local.
            request.StockAccount = GetStockAccount(request.ExchangeType);
            do
            {
                count = 0;
                // FunctionNo comes from configuration here, unlike the fixed number used by the
                // order query.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = Config.BondTradeBtjrealtimeQueryiId,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("i_op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("i_op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("i_client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_fund_acc", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("i_location", T2PackerFieldType.String, 16000000, 4);//定位串
                        packer.AddField("i_request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("i_client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("i_client_mac", T2PackerFieldType.String, 16000000, 4);

                        // As in the order query, the values below follow the field declarations in
                        // order. This field list has no exchange account entry.
                        RequestPacker(packer, request);
                        #region ufx请求参数输入

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // Captured by the lambda. It is empty on the first call and holds the
                        // previous page's last-row location afterwards.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);

                        #endregion
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (unpacker.IsEOF == false)
                        {
                            // Only the last row's flag counts. A missing flag defaults to '1', so
                            // paging continues unless another condition stops it.
                            pageFlag = unpacker.GetChar("i_page", '1');
                            BondTradeBtjrealtimeQryResponse item = new BondTradeBtjrealtimeQryResponse
                            {
                                InitDate = unpacker.GetInt("i_init_date", 0),
                                FundAccount = unpacker.GetStr("i_fund_acc", ""),
                                DateBack = unpacker.GetInt("i_date_back", 0),
                                EntrustBalance = unpacker.GetDouble("i_bal", 0.0),
                                EntrustPrice = unpacker.GetDouble("i_price", 0.0),
                                EntrustAmount = unpacker.GetInt("i_qty", 0),
                                StockCode = unpacker.GetStr("i_stock_code", ""),
                                StockName = unpacker.GetStr("i_stock_name", ""),
                                ExchangeType = unpacker.GetStr("i_market_no", ""),
                                EntrustProp = unpacker.GetStr("i_entrust_prop", ""),
                                EntrustBS = unpacker.GetChar("i_entrust_bs", '0'),
                                CurrTime = unpacker.GetInt("i_curr_time", 0),
                                CurrDate = unpacker.GetInt("i_curr_date", 0),
                                AgencyNo = unpacker.GetStr("i_agency_no", ""),
                                OppoAgency = unpacker.GetStr("i_op_agency_no", ""),
                                OppoBondInvestorType = unpacker.GetStr("i_op_bond_ivsr_type", ""),
                                OppoBondInvestorId = unpacker.GetStr("i_op_bond_ivsr_no", ""),
                                OppoTraderId = unpacker.GetStr("i_op_trader_id", ""),
                                OppoBrpInvestorName = unpacker.GetStr("i_op_ivsr_brp_name", ""),
                                SettleType = unpacker.GetStr("i_settle_type", ""),
                                SettlePeriod = unpacker.GetStr("i_settle_period", ""),
                                BusinessAmount = unpacker.GetInt("i_trd_qty", 0),
                                BusinessBalance = unpacker.GetDouble("i_trd_bal", 0.0),
                                BusinessPrice = unpacker.GetDouble("i_trd_price", 0.0),
                                PositionStr = unpacker.GetStr("i_location", ""),
                                CbpContractId = unpacker.GetStr("i_cbp_contract_id", ""),
                                BusinessCancelStatus = unpacker.GetChar("i_cancel_status", ' '),
                                BusinessId = unpacker.GetStr("i_business_id", "")
                            };

                            // Overrides the order number with the value from ExtractEntrustNo,
                            // formatted with the row's market number. The response initializer
                            // sets no order number of its own.
                            item.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), item.ExchangeType);
                            // Taken from every row, so the next request resumes after the last row
                            // of this page.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);

                            unpacker.Next();
                            // Counts every row. A page with no rows leaves count at 0 and fails
                            // the loop condition.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Only records the error. Unlike the order query, no re-login check is
                        // made; a recorded error makes HasError true, which ends the paging loop.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            while (count >= 1 && pageFlag == '1' && reply.HasError == false && !string.IsNullOrEmpty(positionStr));

            // Returns every row gathered so far. If a later page failed, the reply carries that
            // error alongside those rows.
            return reply;
        }
        #endregion
    }
}
