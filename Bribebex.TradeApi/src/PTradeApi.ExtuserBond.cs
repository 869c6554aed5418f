/*
 * Runs three paged queries against a UFX back end, for functions 362966, 362967 and 362968, and
 * gathers the rows of every page into one Reply. Each method loops over awaited UfxFunction calls.
 * The packer handler writes a header, a field list and one value per field, including the current
 * position string. The unpacker handler turns each returned row into a response object and records
 * the last row's page flag and position string. Both handlers and the loop condition share these
 * captured locals, so each request resumes where the previous page ended. Any exception sets an
 * error on the reply, and the loop then stops.
 */
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// Returns broker-account rows from function 362966 page by page. It stops when the back
        /// end reports no further page, a page comes back empty, the last row carries no position
        /// string, or a call fails.
        /// </summary>
        public async Task<Reply<ExtuserAgencyQryResponse>> QueryBrokerAccount(ExtuserAgencyQryRequest request)

        {

            // Starts at '1' so the first pass enters the loop. After that it holds the page_flag
            // of the last row read, and any other value stops paging.
            char pageFlag = '1';
            var reply = new Reply<ExtuserAgencyQryResponse>();
            // Seeded with the requested page size only so the first loop test passes. If
            // QueryRequestNum is 0 or negative, no call is made and the reply comes back with no
            // rows.
            int count = request.QueryRequestNum;

            // Cursor sent as position_str. It is empty for the first request and then replaced by
            // the position_str of each page's last row. Both lambdas capture this local, so the
            // next pass's packer sends what the previous pass's unpacker stored.
            string positionStr = "";

            // Worked case with QueryRequestNum 50: page one returns 50 rows, the last with
            // page_flag '1' and position_str P50, so a second call sends P50. Page two returns 12
            // rows ending with page_flag '0', so the loop ends with 62 rows in Result.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset before each call so the loop test sees only this page's row count; a page
                // with no rows ends paging.
                count = 0;
                // The call is awaited before the check below and the loop test read the locals its
                // handlers set.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362966,
                    PackerHandler =
                    (
                        (packer) =>
                        {
                            HeaderPacker(packer);
                            // The AddValue calls further down follow this same field order, one
                            // value per field, so any change to this list needs the matching
                            // change there.
                            packer.AddField("entrust_way", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("op_station", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("branch_no", T2PackerFieldType.Int_Type, 16000000, 4);
                            packer.AddField("client_id", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("fund_account", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("password", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("user_token", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("asset_prop", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("agency_no", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("trader_id", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("default_trader_flag", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("position_str", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("request_num", T2PackerFieldType.Int_Type, 16000000, 4);
                            packer.AddField("_client_guid", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_info", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_ip", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_mac", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("account_code", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("asset_no", T2PackerFieldType.Str_Type, 16000000, 4);
                            RequestPacker(packer, request);

                            packer.AddValue(request.OpEntrustWay);
                            packer.AddValue(request.OpStation);
                            packer.AddValue(request.BranchNo);
                            packer.AddValue(request.ClientId);
                            packer.AddValue(request.FundAccount);
                            packer.AddValue(request.Password);
                            packer.AddValue(request.UserToken);
                            packer.AddValue(request.AssetProp);
                            packer.AddValue(request.AgencyNo);
                            packer.AddValue(request.TraderId);
                            packer.AddValue(request.DefaultTraderFlag);
                            // The cursor comes from the local rather than from the request, so
                            // each pass asks for the rows after the previous page's last row.
                            packer.AddValue(positionStr);
                            // The same page size is sent on every pass.
                            packer.AddValue(request.QueryRequestNum);
                            packer.AddValue(request.ClientGuid);
                            packer.AddValue(request.ClientInfo);
                            packer.AddValue(request.ClientIP);
                            packer.AddValue(request.ClientMAC);
                            packer.AddValue(request.AccountCode);
                            packer.AddValue(request.AssetNo);
                        }
                    ),
                    UnPackerHandler =
                    (
                        (unpacker) =>
                        {
                            // Reads every row of the returned set. The page flag and cursor are
                            // overwritten for each row, so only the last row's values steer the
                            // next pass.
                            while (!unpacker.IsEOF)
                            {
                                // A row without page_flag is treated as '1'. Paging then goes on
                                // until an empty page or an empty position string stops it.
                                pageFlag = unpacker.GetChar("page_flag", '1');
                                var var_result = new ExtuserAgencyQryResponse
                                {
                                    AgencyNo = unpacker.GetStr("agency_no"),
                                    AgencyName = unpacker.GetStr("agency_name"),
                                    TraderId = unpacker.GetStr("trader_id"),
                                    TraderName = unpacker.GetStr("trader_name"),
                                    ExchangeType = unpacker.GetStr("exchange_type"),
                                    DefaultTraderFlag = unpacker.GetChar("default_trader_flag"),
                                    WorkCompany = unpacker.GetStr("work_company"),
                                    PositionStr = unpacker.GetStr("position_str"),
                                };
                                // An empty position_str on the last row makes the check after the
                                // call end paging, even when page_flag asks for more.
                                positionStr = var_result.PositionStr;
                                // Rows from all passes accumulate in one list in arrival order;
                                // repeated rows are kept as they are.
                                reply.Result.Add(var_result);
                                unpacker.Next();
                                count++;
                            }
                        }
                    ),
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // Ends paging when there is no cursor to send. That happens when the first page
                // returned no rows, or when the last row had no position string. An empty later
                // page keeps the earlier cursor, so in that case the zero count ends the loop
                // instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // This code does not remove rows gathered from earlier pages when a later call sets an
            // error.
            return reply;
        }

        /// <summary>
        /// Lists traders through function 362967, using the same paging scheme as
        /// QueryBrokerAccount. It fills ExtuserBondTraderQryResponse from the same row fields.
        /// </summary>
        public async Task<Reply<ExtuserBondTraderQryResponse>> ExtuserBondTraderQry(ExtuserBondTraderQryRequest request)
        {

            // Same paging state as in QueryBrokerAccount: the page flag, the row count and the
            // cursor below are all shared with the handlers through closure capture.
            char pageFlag = '1';
            var reply = new Reply<ExtuserBondTraderQryResponse>();
            int count = request.QueryRequestNum;

            string positionStr = "";

            // Continues only while no error is set, the last row's flag is '1' and the previous
            // page returned at least one row.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362967, // 查询交易员
                    PackerHandler =
                    (
                        (packer) =>
                        {
                            HeaderPacker(packer);
                            // In this request, entrust_way, asset_prop and default_trader_flag are
                            // declared as char fields.
                            packer.AddField("entrust_way", T2PackerFieldType.Char_Type, 16000000, 4);
                            packer.AddField("op_station", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("branch_no", T2PackerFieldType.Int_Type, 16000000, 4);
                            packer.AddField("client_id", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("fund_account", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("password", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("user_token", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("asset_prop", T2PackerFieldType.Char_Type, 16000000, 4);
                            packer.AddField("agency_no", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("trader_id", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("default_trader_flag", T2PackerFieldType.Char_Type, 16000000, 4);
                            packer.AddField("position_str", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("request_num", T2PackerFieldType.Int_Type, 16000000, 4);
                            packer.AddField("_client_guid", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_info", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_ip", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_mac", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("account_code", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("asset_no", T2PackerFieldType.Str_Type, 16000000, 4);

                            RequestPacker(packer, request);

                            // Values follow the field order declared above, one each.
                            packer.AddValue(request.OpEntrustWay);
                            packer.AddValue(request.OpStation);
                            packer.AddValue(request.BranchNo);
                            packer.AddValue(request.ClientId);
                            packer.AddValue(request.FundAccount);
                            packer.AddValue(request.Password);
                            packer.AddValue(request.UserToken);
                            packer.AddValue(request.AssetProp);
                            packer.AddValue(request.AgencyNo);
                            packer.AddValue(request.TraderId);
                            packer.AddValue(request.DefaultTraderFlag);
                            // Sends the cursor from the previous page; it is empty on the first
                            // pass.
                            packer.AddValue(positionStr);
                            packer.AddValue(request.QueryRequestNum);
                            packer.AddValue(request.ClientGuid);
                            packer.AddValue(request.ClientInfo);
                            packer.AddValue(request.ClientIP);
                            packer.AddValue(request.ClientMAC);
                            packer.AddValue(request.AccountCode);
                            packer.AddValue(request.AssetNo);
                        }
                    ),
                    UnPackerHandler =
                    (
                        (unpacker) =>
                        {
                            while (!unpacker.IsEOF)
                            {
                                // A missing page_flag defaults to '1', so it does not by itself
                                // stop paging.
                                pageFlag = unpacker.GetChar("page_flag", '1');
                                var var_result = new ExtuserBondTraderQryResponse
                                {
                                    AgencyNo = unpacker.GetStr("agency_no"),
                                    AgencyName = unpacker.GetStr("agency_name"),
                                    TraderId = unpacker.GetStr("trader_id"),
                                    TraderName = unpacker.GetStr("trader_name"),
                                    ExchangeType = unpacker.GetStr("exchange_type"),
                                    DefaultTraderFlag = unpacker.GetChar("default_trader_flag"),
                                    WorkCompany = unpacker.GetStr("work_company"),
                                    PositionStr = unpacker.GetStr("position_str"),
                                };
                                // Last row wins: the cursor for the next call is the position_str
                                // of the final row on this page.
                                positionStr = var_result.PositionStr;
                                reply.Result.Add(var_result);
                                unpacker.Next();
                                count++;
                            }
                        }
                    ),
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // Stops when there is no cursor left to resume from. An empty later page is
                // handled by the zero count in the loop test.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;

        }

        /// <summary>
        /// Lists bond investors through function 362968 with the same paging loop. The request
        /// filters by bond_investor_id, and each row also gets a combined display string built from
        /// the investor's id and name.
        /// </summary>
        public async Task<Reply<ExtuserBondInvestorInfoQryResponse>> ExtuserBondInvestorInfoQry(ExtuserBondInvestorInfoQryRequest request)
        {

            char pageFlag = '1';
            var reply = new Reply<ExtuserBondInvestorInfoQryResponse>();
            // As in the other two queries, a page size below 1 skips the loop and no call is made.
            int count = request.QueryRequestNum;

            string positionStr = "";

            // Loop test shared with the other two queries: stops on error, on a flag other than
            // '1', or on an empty previous page.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362968, // 查询债券投资者 
                    PackerHandler =
                    (
                        (packer) =>
                        {
                            HeaderPacker(packer);
                            packer.AddField("entrust_way", T2PackerFieldType.Char_Type, 16000000, 4);
                            packer.AddField("op_station", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("branch_no", T2PackerFieldType.Int_Type, 16000000, 4);
                            packer.AddField("client_id", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("fund_account", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("password", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("user_token", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("asset_prop", T2PackerFieldType.Char_Type, 16000000, 4);
                            packer.AddField("agency_no", T2PackerFieldType.Str_Type, 16000000, 4);
                            // This request sends bond_investor_id in place of the trader_id and
                            // default_trader_flag fields used by the other two queries. The values
                            // below follow the same order.
                            packer.AddField("bond_investor_id", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("position_str", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("request_num", T2PackerFieldType.Int_Type, 16000000, 4);
                            packer.AddField("_client_guid", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_info", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_ip", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("_client_mac", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("account_code", T2PackerFieldType.Str_Type, 16000000, 4);
                            packer.AddField("asset_no", T2PackerFieldType.Str_Type, 16000000, 4);

                            RequestPacker(packer, request);

                            packer.AddValue(request.OpEntrustWay);
                            packer.AddValue(request.OpStation);
                            packer.AddValue(request.BranchNo);
                            packer.AddValue(request.ClientId);
                            packer.AddValue(request.FundAccount);
                            packer.AddValue(request.Password);
                            packer.AddValue(request.UserToken);
                            packer.AddValue(request.AssetProp);
                            packer.AddValue(request.AgencyNo);
                            packer.AddValue(request.BondInvestorId);
                            // Resume point carried over from the previous page's last row.
                            packer.AddValue(positionStr);
                            packer.AddValue(request.QueryRequestNum);
                            packer.AddValue(request.ClientGuid);
                            packer.AddValue(request.ClientInfo);
                            packer.AddValue(request.ClientIP);
                            packer.AddValue(request.ClientMAC);
                            packer.AddValue(request.AccountCode);
                            packer.AddValue(request.AssetNo);
                        }
                    ),
                    UnPackerHandler =
                    (
                        (unpacker) =>
                        {
                            while (!unpacker.IsEOF)
                            {
                                // A missing page_flag counts as '1'.
                                pageFlag = unpacker.GetChar("page_flag", '1');
                                var var_result = new ExtuserBondInvestorInfoQryResponse
                                {
                                    AgencyNo = unpacker.GetStr("agency_no"),
                                    AgencyName = unpacker.GetStr("agency_name"),
                                    BondInvestorId = unpacker.GetStr("bond_investor_id"),
                                    BondInvestorType = unpacker.GetStr("bond_investor_type"),
                                    BondInvestorName = unpacker.GetStr("bond_investor_name"),
                                    ExchangeType = unpacker.GetStr("exchange_type"),
                                    WorkCompany = unpacker.GetStr("work_company"),
                                    BondInvestorNameShort = unpacker.GetStr("bond_investor_name_short"),
                                    PositionStr = unpacker.GetStr("position_str"),
                                };
                                // Built locally rather than read from the reply. Id A01 with name
                                // Fund X gives "A01-Fund X". A null part formats as empty, so id
                                // A01 with no name gives "A01-".
                                var_result.BondInvestorShowInfo = string.Format("{0}-{1}", var_result.BondInvestorId, var_result.BondInvestorName);

                                // The final row's position_str becomes the cursor for the next
                                // request.
                                positionStr = var_result.PositionStr;
                                reply.Result.Add(var_result);
                                unpacker.Next();
                                count++;
                            }
                        }
                    ),
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // No cursor means there is nothing to resume from, so paging ends even if
                // page_flag was '1'.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Rows from every completed page are returned together, along with any error set along
            // the way.
            return reply;
        }

    }
}
