/*
 * Wraps three remote functions, 362957, 362959 and 362995, as async methods that each return a
 * Reply holding either the data read back or an error message. Every method follows one shape: a
 * UfxFunction bound to SysNodeId gets a packer callback that declares the request columns and then
 * fills their values in the same order, an unpacker callback that copies returned columns into
 * response objects, and an exception callback that records the message on the reply. The two query
 * methods repeat the call page by page, feeding the POSITION_STR of the last row received into the
 * next request and collecting every page into the same reply. The signing request is a single call
 * that reads back one serial number.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        #region 基金转托管流程
        #region 协议信息查询 362957

        /// <summary>
        /// 协议信息查询
        /// </summary>
        /// <param name="request">协议信息查询请求</param>
        /// <returns>协议信息查询响应</returns>
        public async Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest request)
        {

            // One reply object is shared by every page: the unpacker appends to its Result, the
            // exception handler flags it, and the loop condition reads its HasError state to
            // decide whether to stop.
            var reply = new Reply<ExteilgAgreementQryResponse>();

            int count = request.QueryRequestNum;
            // The first request sends an empty position string; afterwards this holds the last
            // row's POSITION_STR. The packer lambda captures this variable, so each new call sends
            // the value left by the previous page.
            var positionStr = "";
            // Paging loop: count starts at QueryRequestNum so the first call always runs; a page
            // with fewer rows than QueryRequestNum ends it, as does any error set on the reply. A
            // page exactly QueryRequestNum long triggers one more call, which may come back empty.
            // If QueryRequestNum is zero or negative, only a single call is made.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Reset before each call because the unpacker callback increments this same
                // captured variable for every row it reads; without the reset, counts from earlier
                // pages would add up and a short page would not end the loop.
                count = 0;
                // Awaiting Call means the loop condition is tested only after the call has
                // completed, with count, positionStr and the reply updated by the handlers.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362957,
                    PackerHandler = packer =>
                    {
                        // These are column declarations; the AddValue calls below supply one value
                        // per declared column in the same order, so adding, removing or moving a
                        // field here needs the matching change there.
                        packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("CLIENT_ID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ACCOUNT_CODE", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ASSET_NO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ACCT_EXCH_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PROD_CODE", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("AGREE_TYPE", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("AGREE_MODEL_NO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PRODTA_NO", T2PackerFieldType.STRING, 16000000, 4);
                        // These two columns carry the paging state: the position string from the
                        // previous page and the requested page size.
                        packer.AddField("POSITION_STR", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("QUERY_REQUEST_NUM", T2PackerFieldType.INT, 16000000, 4);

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
                        packer.AddValue(request.AcctExchType);
                        packer.AddValue(request.ProdCode);
                        packer.AddValue(request.AgreeType);
                        packer.AddValue(request.AgreeModelNo);
                        packer.AddValue(request.ProdtaNo);
                        packer.AddValue(positionStr);
                        // The page size sent here is the same value the loop compares count
                        // against, so a page with fewer rows than requested ends the paging.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Result is taken from the shared reply, so rows from every page are
                        // appended to one collection rather than replacing the earlier pages.
                        var result = reply.Result;
                        // When QueryRequestNum is positive, an empty page adds nothing, leaves
                        // count at 0 and positionStr unchanged, and that count of 0 ends the loop.
                        while (!unpacker.IsEOF)
                        {
                            var item = new ExteilgAgreementQryResponse
                            {
                                /*协议编号*/
                                AgreementId = unpacker.GetStr("AGREEMENT_ID"),
                                /*协议书编号*/
                                AgreeModelNo = unpacker.GetStr("AGREE_MODEL_NO"),
                                /*交易所类型*/
                                AcctExchType = unpacker.GetStr("ACCT_EXCH_TYPE"),
                                /*产品编号*/
                                ProdtaNo = unpacker.GetStr("PRODTA_NO"),
                                /*产品代码*/
                                ProdCode = unpacker.GetStr("PROD_CODE"),
                                /*协议类型*/
                                AgreeType = unpacker.GetChar("AGREE_TYPE"),
                                /*签署日期*/
                                SignDate = unpacker.GetInt("SIGN_DATE"),
                                /*转托管账户*/
                                TransAccount = unpacker.GetStr("TRANS_ACCOUNT"),
                                /*协议状态*/
                                SignStatus = unpacker.GetChar("SIGN_STATUS"),
                                /*机构编号*/
                                AgencyNo = unpacker.GetStr("AGENCY_NO"),
                                /*开始日期*/
                                CsfcBeginDate = unpacker.GetInt("CSFC_BEGIN_DATE"),
                                /*结束日期*/
                                CsfcEndDate = unpacker.GetInt("CSFC_END_DATE"),
                                /*次级风险标志*/
                                SubRiskFlag = unpacker.GetChar("SUB_RISK_FLAG"),
                                /*风险等级*/
                                RiskLevel = unpacker.GetInt("RISK_LEVEL"),
                                /*定位串*/
                                PositionStr = unpacker.GetStr("POSITION_STR"),
                            };
                            // Overwritten on every row so that, once the page has been read, it
                            // holds the last row's POSITION_STR for the next request.
                            positionStr = item.PositionStr;
                            result.Add(item);
                            // Next moves on to the following row; without it IsEOF would not
                            // change and this inner loop would not end.
                            unpacker.Next();
                            // Example with QueryRequestNum 50: a first page of 50 rows leaves
                            // count at 50, so a second call is made with the 50th row's position
                            // string; if that page returns 20 rows, count is 20, the loop exits
                            // and Result holds 70 rows.
                            count++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // This break is needed because count is never negative: with a page size of 0 or
                // less, count >= QueryRequestNum would stay true after every page, and the loop
                // would repeat until an error was set.
                if (request.QueryRequestNum <= 0) break;
            }
            // The reply is returned whether or not an error was set, so callers test HasError
            // before using Result.
            return reply;
        }
        #endregion
        #region 基金产品关系查询 362959

        /// <summary>
        /// 基金产品关系查询
        /// </summary>
        /// <param name="request">基金产品关系查询请求</param>
        /// <returns>基金产品关系查询响应</returns>
        public async Task<Reply<ExtProdTransRelaQryResponse>> QueryExtProdTransRela(ExtProdTransRelaQryRequest request)
        {

            var reply = new Reply<ExtProdTransRelaQryResponse>();

            int count = request.QueryRequestNum;
            var positionStr = "";
            // This uses the same paging scheme as QueryExteilgAgreement: a shared reply, a page
            // size from QueryRequestNum, and the last row's POSITION_STR fed into the next call.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Cleared before each call because the row counter is shared with the unpacker
                // callback and must reflect only the current page.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362959,
                    PackerHandler = packer =>
                    {
                        // The filter columns differ from those of the agreement query: PRODTA_NO,
                        // PROD_CODE and SWITCH_PROD_CODE take the place of the exchange type and
                        // agreement fields, and the values below still follow this declaration
                        // order.
                        packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("CLIENT_ID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ACCOUNT_CODE", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ASSET_NO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PRODTA_NO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PROD_CODE", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("SWITCH_PROD_CODE", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("POSITION_STR", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("QUERY_REQUEST_NUM", T2PackerFieldType.INT, 16000000, 4);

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
                        packer.AddValue(request.SwitchProdCode);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        var result = reply.Result;
                        while (!unpacker.IsEOF)
                        {
                            var item = new ExtProdTransRelaQryResponse
                            {
                                /*产品编号*/
                                ProdtaNo = unpacker.GetStr("PRODTA_NO",""),
                                /*产品代码*/
                                ProdCode = unpacker.GetStr("PROD_CODE",""),
                                /*转换产品代码*/
                                SwitchProdCode = unpacker.GetStr("SWITCH_PROD_CODE",""),
                                /*定位串*/
                                PositionStr = unpacker.GetStr("POSITION_STR"),
                            };
                            // The last row wins: the value left here after the page has been read
                            // is the position string that the packer sends on the next iteration.
                            positionStr = item.PositionStr;
                            result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // Without this break, a page size of 0 or less would keep count >= QueryRequestNum
                // true and repeat the call indefinitely.
                if (request.QueryRequestNum <= 0) break;
            }
            return reply;
        }
        #endregion
        #region 申请专属配销关系签署流程 362995

        /// <summary>
        /// 申请专属配销关系签署流程
        /// </summary>
        /// <param name="request">申请专属配销关系签署流程请求</param>
        /// <returns>申请专属配销关系签署流程响应</returns>
        public async Task<Reply<OfEcontractSignResponse>> OfEcontractSign(OfEcontractSignRequest request)
        {
            // There is no paging here: there is one call, and it fills the reply's single Response
            // object instead of a Result collection.
            var reply = new Reply<OfEcontractSignResponse>();
            // Awaited so that the serial number, or the error message, is on the reply before the
            // reply is returned.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362995,
                PackerHandler = packer =>
                {
                    // Sixteen columns are declared; the values below follow the same order, ending
                    // with FUND_CODE, FUND_COMPANY and SUB_RISK_FLAG from the request.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ACCOUNT_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ASSET_NO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FUND_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FUND_COMPANY", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("SUB_RISK_FLAG", T2PackerFieldType.CHAR, 16000000, 4);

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
                    packer.AddValue(request.SubRiskFlag);
                },
                UnPackerHandler = unpacker =>
                {
                    /*流水号*/
                    reply.Response.SerialNo = unpacker.GetInt("SERIAL_NO");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            // Only SERIAL_NO from the row the unpacker starts on is read, because this unpacker
            // callback neither loops nor calls Next; callers check HasError before relying on it.
            return reply;
        }
        #endregion
        #endregion
    }
}
