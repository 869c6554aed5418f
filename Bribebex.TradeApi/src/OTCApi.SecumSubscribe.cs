/*
 * Sends over-the-counter product requests to a back end through UfxFunction calls and turns the
 * replies into Reply objects. Each method builds a UfxFunction with four parts: a function number,
 * a PackerHandler that declares fields and then adds values in the same order, an UnPackerHandler
 * that copies returned fields into response objects, and an ExceptionHandler that stores the
 * exception message as an error on the reply. The product query pages through results in batches
 * of 500, feeding the last row's position string into the next request. Subscription and apply
 * each send one request and read back one record.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        /// <summary>
        /// 查询产品信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumProCodeQryResponse>> QuerySecumProCode(SecumProCodeQryRequest request, OTCProdCodeQueryParam queryParam)
        {
            // The reply is shared by all pages: the unpacker adds rows to it, and the exception
            // handler marks it failed, which both ends the loop and is returned to the caller.
            Reply<SecumProCodeQryResponse> reply = new Reply<SecumProCodeQryResponse>();
            // Forces the page size to 500 on the caller's request object, overwriting any value it
            // held, and seeds count so the loop body runs at least once.
            var count = request.QueryRequestNum = 500;
            // Paging cursor sent as position_str on each call and replaced by the position_str of
            // the last row read.
            string positionStr = "";
            // Keeps fetching while the previous page came back full. Example: 1200 matching
            // products give pages of 500, 500 and 200, so three calls; exactly 1000 give 500, 500
            // and 0, so the third call returns nothing and the loop ends.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Reset before each call, so a call that fails or returns no rows leaves count at
                // 0 and stops the loop.
                count = 0;
                // A new function object is built per page; the packer lambda reads positionStr
                // when it runs, so it picks up the cursor left by the previous page.
                var function = new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362938,
                    PackerHandler = packer =>
                    {
                        // Field declarations come first and the values below are added in exactly
                        // this order, one per field, so adding or moving a field means changing
                        // both lists together.
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("trade_password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("prodta_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("prod_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("en_prodcode_kind", T2PackerFieldType.String, 16000000, 4);

                        // Each value matches the field declared at the same position above;
                        // BranchNo fills the Int field branch_no.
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
                        // The cursor from the previous page rather than a value from the request,
                        // followed by the forced page size of 500.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ProdtaNo);
                        packer.AddValue(request.ProdCode);
                        packer.AddValue(request.EnProdcodeKind);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // Rows are appended to reply.Result, so after several pages it holds every
                        // row fetched so far, not only the current page.
                        var response = reply.Result;
                        // Reads every row the call returned, one entity per row, advancing with
                        // Next until IsEOF.
                        while (!unpacker.IsEOF)
                        {
                            // Maps each returned column to a property; prod_type is read with an
                            // explicit '\0' default while the other GetChar calls pass none.
                            SecumProCodeQryResponse entity = new SecumProCodeQryResponse()
                            {
                                ProdtaNo = unpacker.GetStr("prodta_no"),
                                ProdCode = unpacker.GetStr("prod_code"),
                                ProdName = unpacker.GetStr("prod_name"),
                                ProdType = unpacker.GetChar("prod_type", '\0'),
                                ProdcompanyName = unpacker.GetStr("prodcompany_name"),
                                ProdStatus = unpacker.GetChar("prod_status"),
                                IpoBeginDate = unpacker.GetInt("ipo_begin_date"),
                                IpoEndDate = unpacker.GetInt("ipo_end_date"),
                                ProdriskLevel = unpacker.GetInt("prodrisk_level"),
                                IssuePrice = unpacker.GetDouble("issue_price"),
                                Nav = unpacker.GetDouble("nav"),
                                MinShare = unpacker.GetDouble("min_share"),
                                OrgLowlimitBalance = unpacker.GetDouble("org_lowlimit_balance"),
                                MinShare2 = unpacker.GetDouble("min_share2"),
                                OrgLowlimitBalance2 = unpacker.GetDouble("org_lowlimit_balance2"),
                                RedeemLimitshare = unpacker.GetDouble("redeem_limitshare"),
                                ChargeType = unpacker.GetChar("charge_type"),
                                PerMyriadIncome = unpacker.GetDouble("per_myriad_income"),
                                ProdcodeCtrlstr = unpacker.GetStr("prodcode_ctrlstr"),
                                TotalQuota = unpacker.GetDouble("total_quota"),
                                SevenIncomeRatio = unpacker.GetDouble("seven_income_ratio"),
                                ProdRatioStr = unpacker.GetStr("prod_ratio_str"),
                                PositionStr = unpacker.GetStr("position_str"),
                                MinPerfappBalance = unpacker.GetDouble("min_perfapp_balance"),
                                MinOrgfappBalance = unpacker.GetDouble("min_orgfapp_balance"),
                                NavDate = unpacker.GetInt("nav_date"),
                            };

                            // Overwritten per row, so after the loop it holds the last row's
                            // position string, which becomes the cursor for the next request.
                            positionStr = entity.PositionStr;
                            response.Add(entity);
                            // count tallies rows in this page only; the while condition compares
                            // it with 500 to decide whether another page is needed.
                            unpacker.Next(); count++;
                        }
                        // Runs once per page with the accumulated list, so with several pages
                        // queryParam sees earlier rows again each time; a null queryParam skips
                        // this.
                        queryParam?.UpdateProCodeInfos(response);
                    },

                    ExceptionHandler = ex => reply.SetError(ex.Message)
                };
                // The loop condition is evaluated after this await, reading count and HasError as
                // this call left them.
                await function.Call();
            }
            // Returned after the last short page or the first error.
            return reply;
        }

        /// <summary>
        /// 产品认购申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumSubcribe(SecumSubcribeRequest request)
        {
            // Single request with no paging: one UfxFunction call per subscription.
            Reply<SecumEntrustResponse> reply = new Reply<SecumEntrustResponse>();
            var function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362939,
                PackerHandler = packer =>
                {
                    // Same field layout as the apply request below, with only the function number
                    // differing; entrust_balance is the one Double field.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("trade_password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("prodta_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("prod_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_balance", T2PackerFieldType.Double, 16000000, 4);

                    // Values are added in the declared field order; EntrustBalance goes last to
                    // match entrust_balance.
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
                    packer.AddValue(request.EntrustBalance);
                },
                UnPackerHandler = unpacker =>
                {
                    // Fills reply.Response in place from the current record only; there is no loop
                    // over further rows.
                    var response = reply.Response;
                    response.InitDate = unpacker.GetInt("init_date");
                    response.SerialNo = unpacker.GetInt("serial_no");
                    response.AllotNo = unpacker.GetStr("allot_no");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            };
            // An exception passed to the exception handler becomes the reply's error message.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 产品申赎申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumApplyProcess(SecumApplyRequest request)
        {
            // Built the same way as SecumSubcribe, with the same request fields in the same order
            // and the same three result fields, but sent under a different function number.
            Reply<SecumEntrustResponse> reply = new Reply<SecumEntrustResponse>();
            var function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362941,
                PackerHandler = packer =>
                {
                    // Field list identical to the subscription request; keep the value list below
                    // in the same order.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("trade_password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("prodta_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("prod_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_balance", T2PackerFieldType.Double, 16000000, 4);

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
                    packer.AddValue(request.EntrustBalance);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads init_date, serial_no and allot_no from the current record into
                    // reply.Response, as in SecumSubcribe.
                    var response = reply.Response;
                    response.InitDate = unpacker.GetInt("init_date");
                    response.SerialNo = unpacker.GetInt("serial_no");
                    response.AllotNo = unpacker.GetStr("allot_no");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            };
            await function.Call();
            // Returns the reply, carrying either the filled response or the error message set by
            // the exception handler.
            return reply;
        }
    }
}
