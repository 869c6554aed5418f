/*
 * Fetches rows from two UFX functions page by page and gathers them into one Reply. Each method
 * builds a UfxFunction whose packer sends the caller's account and client fields plus a position
 * string. Its unpacker turns each returned row into a response object, appends it to reply.Result
 * and keeps that row's position_str. The captured positionStr local links the calls: the value
 * left by one page is sent with the next request. Paging continues until a page comes back empty,
 * ends on an empty position string, or an error is recorded.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Pages through function 362881, sending the caller's QueryRequestNum as the page size on
        /// every call, and returns all rows gathered in a single reply. If QueryRequestNum is zero
        /// or less, the loop body never runs and the reply is returned without any call being made.
        /// </summary>
        public async Task<Reply<ExtfinContractQyrResponse>> QueryExtfinContract(ExtfinContractQyrRequest request)
        {
            Reply<ExtfinContractQyrResponse> reply = new Reply<ExtfinContractQyrResponse>();
            // When a relogin is pending, no request is sent: the reply is marked through
            // ReplyWithError and returned at once.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // LastFlag is never reassigned, so the loop test depends only on the error state and
            // on count.
            char LastFlag = '1';
            // count is seeded with the page size only so that the first pass enters the loop.
            // After that it holds the number of rows the last page returned. Example: with
            // QueryRequestNum 100, pages of 100 and 30 rows keep the loop going. The third call
            // then returns 0 rows, leaves count at 0 and ends it.
            int count = request.QueryRequestNum;
            // An empty position string asks for the first page. Afterwards this holds the
            // position_str of the last row received.
            string positionStr = "";
            while (!reply.HasError && (LastFlag == '1' && count >= 1))
            {
                // Reset before each call so that count reflects only this page's rows.
                count = 0;
                // A new UfxFunction is built for each page. Its handlers close over reply,
                // positionStr and count, so they update this method's locals directly.
                var reqfun = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362881,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);	// 委托方式
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);	// 站点地址
                        packer.AddField("branch_no", T2PackerFieldType.INT4, 16000000, 4);	// 分支机构
                        packer.AddField("assetprop", T2PackerFieldType.CHAR, 16000000, 4);	// 账户属性
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);	// 客户号
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);	// 资金帐号
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);	// 委托密码
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);	// 用户令牌
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);	// 定位串
                        packer.AddField("request_num", T2PackerFieldType.INT4, 16000000, 4);	// 请求记录数
                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                        // Values follow the exact order of the AddField calls above, so the two
                        // lists must stay aligned whenever a field is added or removed.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // The packer reads the captured local when it runs, so each call sends the
                        // position left by the previous page.
                        packer.AddValue(positionStr);
                        // The page size sent is the caller's value and does not change between
                        // pages.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of the answer, so one call can add many items to
                        // reply.Result.
                        while (!unpacker.IsEOF)
                        {
                            var f = new ExtfinContractQyrResponse()
                            {
                                InitDate = unpacker.GetInt("init_date"),
                                FundAccount = unpacker.GetStr("fund_account"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                StockAccount = unpacker.GetStr("stock_account"),
                                StockCode = unpacker.GetStr("stock_code"),
                                StockName = unpacker.GetStr("stock_name"),
                                StockType = unpacker.GetStr("stock_type"),
                                StockProperty = unpacker.GetStr("stock_property"),
                                EntrustBS = unpacker.GetChar("entrust_bs"),
                                EntrustAmount = unpacker.GetInt("entrust_amount"),
                                OppoAgency = unpacker.GetStr("oppo_agency"),
                                OppoTraderId = unpacker.GetStr("oppo_trader_id"),
                                OppoBondInvestorType = unpacker.GetStr("oppo_bond_investor_type"),
                                OppoBondInvestorId = unpacker.GetStr("oppo_bond_investor_id"),
                                Remark = unpacker.GetStr("remark"),
                                AgencyNo = unpacker.GetStr("agency_no"),
                                BackBalance = unpacker.GetDouble("back_balance"),
                                BondInvestorId = unpacker.GetStr("bond_investor_id"),
                                BondInvestorName = unpacker.GetStr("bond_investor_name"),
                                BondInvestorType = unpacker.GetStr("bond_investor_type"),
                                ClientID = unpacker.GetStr("client_id"),
                                DateBack = unpacker.GetInt("date_back"),
                                EntrustBalance = unpacker.GetDouble("entrust_balance"),
                                ExpireYearRate = unpacker.GetDouble("expire_year_rate"),
                                OppoBondInvestorName = unpacker.GetStr("oppo_bond_investor_name"),
                                PropSeatNo = unpacker.GetStr("prop_seat_no"),
                                BranchNo = unpacker.GetInt("branch_no"),
                                TraderId = unpacker.GetStr("trader_id"),
                                PositionStr = unpacker.GetStr("position_str"),
                                BrpContractStatus = unpacker.GetChar("brp_contract_status"),
                                ClientName = unpacker.GetStr("client_name"),
                                DateClear = unpacker.GetInt("date_clear"),
                                EntrustDate = unpacker.GetInt("entrust_date"),
                                ExchoutFruits = unpacker.GetDouble("exchout_fruits"),
                                Fruits = unpacker.GetDouble("fruits"),
                                OrigReportID = unpacker.GetStr("orig_report_id"),
                                RealBackBalance = unpacker.GetDouble("real_back_balance"),
                                RealBackTerm = unpacker.GetInt("real_back_term"),
                                RealDateBack = unpacker.GetInt("real_date_back"),
                                RealYearRate = unpacker.GetDouble("real_year_rate"),
                                SerialNo = unpacker.GetInt("serial_no"),
                                TprSourceType = unpacker.GetChar("tpr_source_type", '1')
                            };
                            // Overwritten on every row, so once the page is read positionStr is
                            // the last row's position, which becomes the start point of the next
                            // request.
                            positionStr = f.PositionStr;
                            reply.Result.Add(f);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Recording the error makes HasError true, which stops the paging loop.
                        // The message is also handed to DetectReloginRequired. Rows added by
                        // earlier pages are not removed by this method.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                };
                await reqfun.Call();

                // If the last row of a page carries an empty position string, or the first call
                // fails before any row arrives, positionStr is empty and paging stops here. The
                // check comes after the call, so the first page is always requested.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            return reply;
        }

        /// <summary>
        /// Uses the same paging scheme as QueryExtfinContract, but against function 78102, with a
        /// fixed page size and a do-while loop. It returns all rows gathered into one reply.
        /// </summary>
        public async Task<Reply<ExtfinCbsBprBptQyrResponse>> BondPledgedRepo(ExtfinCbsBprBptQyrRequest request)
        {
            Reply<ExtfinCbsBprBptQyrResponse> reply = new Reply<ExtfinCbsBprBptQyrResponse>();
            char LastFlag = '1';
            // The page size is fixed at 500 whatever the caller set. It is written into request
            // before packing so that the packer sends it.
            request.QueryRequestNum = 500;
            string positionStr = "";
            // count starts at 0 because the do-while makes its first call unconditionally.
            int count = 0;
            do
            {
                count = 0;
                var reqfun = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 78102,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker runs before any field is declared, and RequestPacker runs
                        // between the declarations and the values. Keep both calls at these points
                        // relative to the AddField and AddValue calls.
                        HeaderPacker.Invoke(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);	// 委托方式
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);	// 站点地址
                        packer.AddField("branch_no", T2PackerFieldType.INT4, 16000000, 4);	// 分支机构
                        packer.AddField("assetprop", T2PackerFieldType.CHAR, 16000000, 4);	// 账户属性
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);	// 客户号
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);	// 资金帐号
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);	// 委托密码
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);	// 用户令牌
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);	// 定位串
                        packer.AddField("request_num", T2PackerFieldType.INT4, 16000000, 4);	// 请求记录数
                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                        RequestPacker.Invoke(packer, request);

                        // As in QueryExtfinContract, the values must match the AddField order
                        // above one for one.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // Carries the position left by the previous page, or empty on the first
                        // call.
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
                            // This row type maps more columns than the other method's, such as
                            // brp_contract_type, entrust_no and the trader names. The
                            // bond_investor_name column lands in BrpInvestorName.
                            var f = new ExtfinCbsBprBptQyrResponse()
                            {
                                InitDate = unpacker.GetInt("init_date"),
                                FundAccount = unpacker.GetStr("fund_account"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                StockAccount = unpacker.GetStr("stock_account"),
                                StockCode = unpacker.GetStr("stock_code"),
                                StockName = unpacker.GetStr("stock_name"),
                                StockType = unpacker.GetStr("stock_type"),
                                EntrustBS = unpacker.GetChar("entrust_bs"),
                                EntrustAmount = unpacker.GetInt("entrust_amount"),
                                OppoAgency = unpacker.GetStr("oppo_agency"),
                                OppoTraderId = unpacker.GetStr("oppo_trader_id"),
                                OppoBondInvestorType = unpacker.GetStr("oppo_bond_investor_type"),
                                OppoBondInvestorId = unpacker.GetStr("oppo_bond_investor_id"),
                                Remark = unpacker.GetStr("remark"),
                                AgencyNo = unpacker.GetStr("agency_no"),
                                BackBalance = unpacker.GetDouble("back_balance"),
                                BondInvestorId = unpacker.GetStr("bond_investor_id"),
                                BondInvestorType = unpacker.GetStr("bond_investor_type"),
                                ClientID = unpacker.GetStr("client_id"),
                                DateBack = unpacker.GetInt("date_back"),
                                EntrustBalance = unpacker.GetDouble("entrust_balance"),
                                ExpireYearRate = unpacker.GetDouble("expire_year_rate"),
                                PropSeatNo = unpacker.GetStr("prop_seat_no"),
                                BranchNo = unpacker.GetInt("branch_no"),
                                TraderId = unpacker.GetStr("trader_id"),
                                PositionStr = unpacker.GetStr("position_str"),
                                BrpContractStatus = unpacker.GetChar("brp_contract_status"),
                                ClientName = unpacker.GetStr("client_name"),
                                DateClear = unpacker.GetInt("date_clear"),
                                EntrustDate = unpacker.GetInt("entrust_date"),
                                ExchoutFruits = unpacker.GetDouble("exchout_fruits"),
                                Fruits = unpacker.GetDouble("fruits"),
                                OrigReportID = unpacker.GetStr("orig_report_id"),
                                RealBackBalance = unpacker.GetDouble("real_back_balance"),
                                RealBackTerm = unpacker.GetInt("real_back_term"),
                                RealDateBack = unpacker.GetInt("real_date_back"),
                                RealYearRate = unpacker.GetDouble("real_year_rate"),
                                SerialNo = unpacker.GetInt("serial_no"),
                                TprSourceType = unpacker.GetChar("tpr_source_type", '0'),
                                BrpContractType = unpacker.GetChar("brp_contract_type", '0'),
                                BrpInvestorName = unpacker.GetStr("bond_investor_name"),
                                EntrustNo = unpacker.GetStr("entrust_no"),
                                OppoBrpInvestorName = unpacker.GetStr("oppo_bond_investor_name"),
                                OppoTraderName = unpacker.GetStr("oppo_trader_name"),
                                TraderName = unpacker.GetStr("trader_name")
                            };
                            // Keeps the last row's position as the start point for the next page.
                            positionStr = f.PositionStr;
                            reply.Result.Add(f);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Only the error is recorded here. HasError then ends the do-while after
                        // this call.
                        reply.SetError(ex.Message);
                    }
                };
                // After each call the loop goes on only if the last row had a non-empty position
                // string, no error was recorded and at least one row arrived. Because positionStr
                // starts empty, an empty first page ends paging at once. Example: pages of 500 and
                // 120 rows keep it going, and the following empty page stops it with 620 rows
                // collected.
                await reqfun.Call();

            } while (!string.IsNullOrEmpty(positionStr) && !reply.HasError && (LastFlag == '1' && count >= 1));

            // The reply holds the rows from every page fetched, plus any error recorded along the
            // way.
            return reply;
        }
    }
}
