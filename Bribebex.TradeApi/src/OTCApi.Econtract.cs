/*
 * Exposes four back-end functions as async methods of the partial OTCApi class: signing electronic
 * contracts, querying them, querying agency product records and querying agency operator records.
 * Each method builds a UfxFunction for the SysNodeId node with a fixed function number and three
 * callbacks. The packer callback declares the request fields and then supplies their values in the
 * same order. The unpacker callback turns each returned row into a response object appended to
 * reply.Result, and the exception callback stores the message on the reply. Each method awaits
 * Call and returns that reply, so callers get the rows or the error from it. Only the product
 * query repeats the call, passing the last row's position string back while full pages keep
 * arriving.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        #region 电子合同-签署合同

        /// <summary>
        /// Sends the sign request as function 362961 and returns every row the back end sends back,
        /// mapped to OfEcontractSignResponse; the call is made once, with no paging.
        /// </summary>
        public async Task<Reply<OfEcontractSignResponse>> SignOfEcontract(OfEcontractSignRequest request)
        {
            // Created before the function object because the unpacker and exception lambdas
            // capture it; both write into this same instance, and it is what the method returns.
            Reply<OfEcontractSignResponse> reply = new Reply<OfEcontractSignResponse>();

            // All request data and all result handling live in the initializer's callbacks;
            // constructing the object by itself sends nothing, which only happens at the awaited
            // Call below.
            var function = new UfxFunction(SysNodeId)
            {
                //################################################################
                //请在此修改功能号，后台关联菜单之后不能再变化
                FunctionNo = 362961,
                //################################################################

                PackerHandler = packer =>
                {
                    // Declares the sixteen request fields with a type, a width and a scale; for
                    // this call the widths vary per field, for example 1 for OP_ENTRUST_WAY and
                    // 512 for USER_TOKEN.
                    packer.AddField("OP_ENTRUST_WAY", TypeDefine.T_char, 1, 0);
                    packer.AddField("OP_STATION", TypeDefine.T_string, 255, 0);
                    packer.AddField("BRANCH_NO", TypeDefine.T_int, 6, 0);
                    packer.AddField("CLIENT_ID", TypeDefine.T_string, 18, 0);
                    packer.AddField("FUND_ACCOUNT", TypeDefine.T_string, 18, 0);
                    packer.AddField("PASSWORD", TypeDefine.T_string, 20, 0);
                    packer.AddField("USER_TOKEN", TypeDefine.T_string, 512, 0);
                    packer.AddField("CLIENT_GUID", TypeDefine.T_string, 255, 0);
                    packer.AddField("CLIENT_INFO", TypeDefine.T_string, 255, 0);
                    packer.AddField("CLIENT_IP", TypeDefine.T_string, 255, 0);
                    packer.AddField("CLIENT_MAC", TypeDefine.T_string, 255, 0);
                    packer.AddField("ACCOUNT_CODE", TypeDefine.T_string, 30, 0);
                    packer.AddField("ASSET_NO", TypeDefine.T_string, 30, 0);
                    packer.AddField("FUND_CODE", TypeDefine.T_string, 10, 0);
                    packer.AddField("FUND_COMPANY", TypeDefine.T_string, 16, 0);
                    packer.AddField("PROD_TYPE", TypeDefine.T_char, 1, 0);
                    // Values are supplied positionally, so this sequence must match the AddField
                    // order above one for one; adding or moving a field means changing both lists
                    // in the same way, or values land in the wrong columns.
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
                    packer.AddValue(request.FundCode);
                    packer.AddValue(request.FundCompany);
                    packer.AddValue(request.ProdType);
                },

                UnPackerHandler = unpacker =>
                {
                    // Rows are read until IsEOF; an empty result leaves the list as it was and is
                    // not treated as an error.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // Each column is read by name with a typed getter (GetInt, GetStr,
                        // GetChar), so the order of these reads does not matter, but the getter
                        // must match the column's kind.
                        var item = new OfEcontractSignResponse()
                        {
                            InitDate = unpacker.GetInt("INIT_DATE"),
                            EcontractDate = unpacker.GetInt("ECONTRACT_DATE"),
                            EcontractTime = unpacker.GetInt("ECONTRACT_TIME"),
                            BranchNo = unpacker.GetInt("BRANCH_NO"),
                            ClientId = unpacker.GetStr("CLIENT_ID"),
                            FundAccount = unpacker.GetStr("FUND_ACCOUNT"),
                            ProdAccount = unpacker.GetStr("PROD_ACCOUNT"),
                            TransAccount = unpacker.GetStr("TRANS_ACCOUNT"),
                            IdKind = unpacker.GetChar("ID_KIND"),
                            IdNo = unpacker.GetStr("ID_NO"),
                            ClientName = unpacker.GetStr("CLIENT_NAME"),
                            ClientType = unpacker.GetChar("CLIENT_TYPE"),
                            ProdCode = unpacker.GetStr("PROD_CODE"),
                            ProdtaNo = unpacker.GetStr("PRODTA_NO"),
                            SubRiskFlag = unpacker.GetChar("SUB_RISK_FLAG"),
                            OpEntrustWay = unpacker.GetChar("OP_ENTRUST_WAY"),
                            ChargeType = unpacker.GetChar("CHARGE_TYPE"),
                            EcontractId = unpacker.GetStr("ECONTRACT_ID"),
                            EcontractStatus = unpacker.GetChar("ECONTRACT_STATUS"),
                            OfriskFlag = unpacker.GetChar("OFRISK_FLAG"),
                            TrusteeCheckStatus = unpacker.GetChar("TRUSTEE_CHECK_STATUS"),
                            ManagerCheckStatus = unpacker.GetChar("MANAGER_CHECK_STATUS"),
                            EcontractVersion = unpacker.GetStr("ECONTRACT_VERSION"),
                            Remark = unpacker.GetStr("REMARK"),
                            PositionStr = unpacker.GetStr("POSITION_STR"),
                        };
                        // The row is added before Next moves on; dropping Next would keep the loop
                        // on the same row until IsEOF, which would never become true.
                        list.Add(item);
                        unpacker.Next();
                    }
                },

                ExceptionHandler = ex => reply.SetError(ex.Message)
            };

            // The reply is returned only after Call completes; its rows and any error come solely
            // from the callbacks above.
            await function.Call();
            return reply;
        }

        #endregion
        #region 电子合同-查询合同

        /// <summary>
        /// Queries contracts through function 362962 with the same request fields as signing, and
        /// maps each returned row to OfEcontractQryResponse with the same columns; one call, no
        /// paging.
        /// </summary>
        public async Task<Reply<OfEcontractQryResponse>> QryOfEcontract(OfEcontractQryRequest request)
        {
            Reply<OfEcontractQryResponse> reply = new Reply<OfEcontractQryResponse>();

            var function = new UfxFunction(SysNodeId)
            {
                //################################################################
                //请在此修改功能号，后台关联菜单之后不能再变化
                FunctionNo = 362962,
                //################################################################

                PackerHandler = packer =>
                {
                    // Every field here is declared with the same width and scale arguments,
                    // 16000000 and 4, unlike the per-field widths in the sign call; the field
                    // names and types are otherwise the same.
                    packer.AddField("OP_ENTRUST_WAY", TypeDefine.T_char, 16000000, 4);
                    packer.AddField("OP_STATION", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("BRANCH_NO", TypeDefine.T_int, 16000000, 4);
                    packer.AddField("CLIENT_ID", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("PASSWORD", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("USER_TOKEN", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("CLIENT_GUID", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("CLIENT_INFO", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("CLIENT_IP", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("CLIENT_MAC", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("ACCOUNT_CODE", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("ASSET_NO", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("FUND_CODE", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("FUND_COMPANY", TypeDefine.T_string, 16000000, 4);
                    packer.AddField("PROD_TYPE", TypeDefine.T_char, 16000000, 4);
                    // Same positional pairing rule: the sixteenth value, ProdType, matches the
                    // sixteenth field, PROD_TYPE.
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
                    packer.AddValue(request.FundCode);
                    packer.AddValue(request.FundCompany);
                    packer.AddValue(request.ProdType);
                },

                UnPackerHandler = unpacker =>
                {
                    // Reads rows until IsEOF and appends each one to reply.Result, just as in
                    // signing; the position string of each row is kept on the item but is not used
                    // to fetch more rows.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        var item = new OfEcontractQryResponse()
                        {
                            InitDate = unpacker.GetInt("INIT_DATE"),
                            EcontractDate = unpacker.GetInt("ECONTRACT_DATE"),
                            EcontractTime = unpacker.GetInt("ECONTRACT_TIME"),
                            BranchNo = unpacker.GetInt("BRANCH_NO"),
                            ClientId = unpacker.GetStr("CLIENT_ID"),
                            FundAccount = unpacker.GetStr("FUND_ACCOUNT"),
                            ProdAccount = unpacker.GetStr("PROD_ACCOUNT"),
                            TransAccount = unpacker.GetStr("TRANS_ACCOUNT"),
                            IdKind = unpacker.GetChar("ID_KIND"),
                            IdNo = unpacker.GetStr("ID_NO"),
                            ClientName = unpacker.GetStr("CLIENT_NAME"),
                            ClientType = unpacker.GetChar("CLIENT_TYPE"),
                            ProdCode = unpacker.GetStr("PROD_CODE"),
                            ProdtaNo = unpacker.GetStr("PRODTA_NO"),
                            SubRiskFlag = unpacker.GetChar("SUB_RISK_FLAG"),
                            OpEntrustWay = unpacker.GetChar("OP_ENTRUST_WAY"),
                            ChargeType = unpacker.GetChar("CHARGE_TYPE"),
                            EcontractId = unpacker.GetStr("ECONTRACT_ID"),
                            EcontractStatus = unpacker.GetChar("ECONTRACT_STATUS"),
                            OfriskFlag = unpacker.GetChar("OFRISK_FLAG"),
                            TrusteeCheckStatus = unpacker.GetChar("TRUSTEE_CHECK_STATUS"),
                            ManagerCheckStatus = unpacker.GetChar("MANAGER_CHECK_STATUS"),
                            EcontractVersion = unpacker.GetStr("ECONTRACT_VERSION"),
                            Remark = unpacker.GetStr("REMARK"),
                            PositionStr = unpacker.GetStr("POSITION_STR"),
                        };
                        list.Add(item);
                        unpacker.Next();
                    }
                },

                ExceptionHandler = ex => reply.SetError(ex.Message)
            };

            // Waits for the single call; any error was already stored on reply by the exception
            // callback.
            await function.Call();
            return reply;
        }

        #endregion
        #region 询代销产品信息

        /// <summary>
        /// Unlike the other methods, this one keeps calling function 362963 and accumulates every
        /// page into one reply. Each page is requested with the previous page's last POSITION_STR
        /// and a page size of QueryRequestNum.
        /// </summary>
        public async Task<Reply<ExtProdProdArgQryResponse>> QueryExtProdProdArg(ExtProdProdArgQryRequest request)
        {
            // One reply collects the rows of all pages, so reply.Result ends up holding the whole
            // result in server order.
            Reply<ExtProdProdArgQryResponse> reply = new Reply<ExtProdProdArgQryResponse>();

            //自动续传
            int count = request.QueryRequestNum;
            // The first request sends this empty string; after each page it holds the PositionStr
            // of that page's last row, which the next request sends.
            var positionStr = "";
            // count starts at QueryRequestNum, so the first pass always runs. Another page is
            // requested only if no error was recorded and the last page had at least
            // QueryRequestNum rows. Example with QueryRequestNum = 50 and 112 matching rows: pages
            // of 50, 50 and 12 make three calls, and 12 < 50 stops the loop.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Reset on each pass, so the while test sees only the size of the latest page, not
                // the running total.
                count = 0;

                // A new function object per page; its lambdas capture count and positionStr as
                // variables, so changes made while unpacking are seen by the loop and by the next
                // request.
                var function = new UfxFunction(SysNodeId)
                {
                    //################################################################
                    //请在此修改功能号，后台关联菜单之后不能再变化
                    FunctionNo = 362963,
                    //################################################################

                    PackerHandler = packer =>
                    {
                        packer.AddField("OP_ENTRUST_WAY", TypeDefine.T_char, 16000000, 4);
                        packer.AddField("OP_STATION", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("BRANCH_NO", TypeDefine.T_int, 16000000, 4);
                        packer.AddField("CLIENT_ID", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("FUND_ACCOUNT", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("PASSWORD", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("USER_TOKEN", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("CLIENT_GUID", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("CLIENT_INFO", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("CLIENT_IP", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("CLIENT_MAC", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("ACCOUNT_CODE", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("ASSET_NO", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("PRODTA_NO", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("PROD_TYPE", TypeDefine.T_char, 16000000, 4);
                        // Only this method sends POSITION_STR and QUERY_REQUEST_NUM; they are the
                        // two paging fields.
                        packer.AddField("POSITION_STR", TypeDefine.T_string, 16000000, 4);
                        packer.AddField("QUERY_REQUEST_NUM", TypeDefine.T_int, 16000000, 4);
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
                        packer.AddValue(request.ProdType);
                        // Sends the captured variable's value at the time the packer runs, so the
                        // position from the previous page is used and not the request's own field.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // Appends to the same list on every page, so earlier pages are kept and
                        // rows are not de-duplicated.
                        var list = reply.Result;
                        while (!unpacker.IsEOF)
                        {
                            var item = new ExtProdProdArgQryResponse()
                            {
                                ProdtaNo = unpacker.GetStr("PRODTA_NO"),
                                ProdType = unpacker.GetChar("PROD_TYPE"),
                                TaName = unpacker.GetStr("TA_NAME"),
                                TaShortname = unpacker.GetStr("TA_SHORTNAME"),
                                TaStatus = unpacker.GetChar("TA_STATUS"),
                                AgencyNo = unpacker.GetStr("AGENCY_NO"),
                                TaCtrlstr = unpacker.GetStr("TA_CTRLSTR"),
                                InitDate = unpacker.GetInt("INIT_DATE"),
                                PositionStr = unpacker.GetStr("POSITION_STR"),
                            };
                            // Overwritten for each row, so after the loop it holds the last row's
                            // position, which is the one the next page starts from.
                            positionStr = item.PositionStr;
                            list.Add(item);
                            unpacker.Next();
                            // Counts only the rows of this page; it is the value compared against
                            // QueryRequestNum in the while test.
                            count++;
                        }
                    },

                    ExceptionHandler = ex => reply.SetError(ex.Message)
                };

                // After Call, count holds the rows unpacked on this pass; if the exception
                // callback ran, reply.HasError now ends the loop.
                await function.Call();
                // An empty page stops the loop at once. When QueryRequestNum is zero or negative
                // the while test always holds, so only this break or an error can end it.
                if (count == 0)
                    break;
            }

            // Returns the combined rows of all pages, or whatever was collected before an error
            // stopped the loop, together with that error.
            return reply;
        }

        #endregion
        #region 代销机构人员信息查询

        /// <summary>
        /// Queries agency operator records through function 362964 in one call and maps each row to
        /// OTCOperatorQryResponse; the request identifies the operator by AGENCY_NO and
        /// REAL_TRADER_CODE.
        /// </summary>
        public async Task<Reply<OTCOperatorQryResponse>> QueryOTCOperator(OTCOperatorQryRequest request)
        {
            Reply<OTCOperatorQryResponse> reply = new Reply<OTCOperatorQryResponse>();

            var function = new UfxFunction(SysNodeId)
            {
                //################################################################
                //请在此修改功能号，后台关联菜单之后不能再变化
                FunctionNo = 362964,
                //################################################################

                PackerHandler = packer =>
                {
                    // Uses the per-field widths of the sign call; the last two fields differ,
                    // AGENCY_NO (30) and REAL_TRADER_CODE (16) in place of the fund and product
                    // fields.
                    packer.AddField("OP_ENTRUST_WAY", TypeDefine.T_char, 1, 0);
                    packer.AddField("OP_STATION", TypeDefine.T_string, 255, 0);
                    packer.AddField("BRANCH_NO", TypeDefine.T_int, 6, 0);
                    packer.AddField("CLIENT_ID", TypeDefine.T_string, 18, 0);
                    packer.AddField("FUND_ACCOUNT", TypeDefine.T_string, 18, 0);
                    packer.AddField("PASSWORD", TypeDefine.T_string, 20, 0);
                    packer.AddField("USER_TOKEN", TypeDefine.T_string, 512, 0);
                    packer.AddField("CLIENT_GUID", TypeDefine.T_string, 255, 0);
                    packer.AddField("CLIENT_INFO", TypeDefine.T_string, 255, 0);
                    packer.AddField("CLIENT_IP", TypeDefine.T_string, 255, 0);
                    packer.AddField("CLIENT_MAC", TypeDefine.T_string, 255, 0);
                    packer.AddField("ACCOUNT_CODE", TypeDefine.T_string, 30, 0);
                    packer.AddField("ASSET_NO", TypeDefine.T_string, 30, 0);
                    packer.AddField("AGENCY_NO", TypeDefine.T_string, 30, 0);
                    packer.AddField("REAL_TRADER_CODE", TypeDefine.T_string, 16, 0);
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
                    // These two values pair with the last two declared fields, so their order must
                    // stay AgencyNo then RealTraderCode.
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.RealTraderCode);
                },

                UnPackerHandler = unpacker =>
                {
                    // Same row loop as the other methods: read until IsEOF, add, then Next.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // Fills the response's own fields straight from the columns; the aliased
                        // fields are set after the initializer, because they copy values that are
                        // only present once it has run.
                        var item = new OTCOperatorQryResponse()
                        {
                            InitDate = unpacker.GetInt("INIT_DATE"),
                            AccountCode = unpacker.GetStr("ACCOUNT_CODE"),
                            AssetNo = unpacker.GetStr("ASSET_NO"),
                            AgencyNo = unpacker.GetStr("AGENCY_NO"),
                            OtcOpType = unpacker.GetChar("OTC_OP_TYPE"),
                            OperatorPermission = unpacker.GetStr("OPERATOR_PERMISSION"),
                            OperatorCode = unpacker.GetStr("OPERATOR_CODE"),
                            OperatorName = unpacker.GetStr("OPERATOR_NAME"),
                            OperatorStatus = unpacker.GetChar("OPERATOR_STATUS"),
                            HaveReadRly = unpacker.GetChar("HAVE_READ_RLY"),
                            EmployeeCode = unpacker.GetStr("EMPLOYEE_CODE"),
                            RealTraderCode = unpacker.GetStr("REAL_TRADER_CODE"),
                            Remark = unpacker.GetStr("REMARK"),
                        };
                        // The screen's commands name the operator, its kind and status under the
                        // names that 362624 fills.
                        item.OperatorNo = item.OperatorCode;
                        item.OperatorKind = item.OtcOpType;
                        item.OperStatus = item.OperatorStatus;
                        list.Add(item);
                        unpacker.Next();
                    }
                },

                ExceptionHandler = ex => reply.SetError(ex.Message)
            };

            // Waits for the single call and returns the reply with its rows or the recorded error.
            await function.Call();
            return reply;
        }

        #endregion
    }
}
