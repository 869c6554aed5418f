/*
 * Fetches current and historical investment risk warning relations, agency agreements and
 * agreement templates from the trading back end. Each query builds a UfxFunction with a function
 * number. Its packer handler declares the request fields and then appends their values in the same
 * order. Its unpacker handler turns each returned row into a response object and adds it to a
 * shared Reply. The three list queries page through results: the last row's position string is
 * kept in a local that both lambdas capture, and the next call sends it back as the start
 * position. An exception passed to the handler is stored on the reply with SetError, which ends
 * paging, while the template query makes a single call and does not page.
 */
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi {
    public partial class PTradeApi : ISecuApi, ITradeApi {
        /// <summary>
        /// 查询投资风险预警关系
        /// </summary>
        public async Task<Reply<RiskTriggerInfoQryResponse>> QueryRiskTriggerInfo(RiskTriggerInfoQryRequest request) {
            // pageFlag starts at '1' so the first loop test passes. After each page it holds the
            // FID_USERINFO value of the last row read, and any value other than '1' ends paging
            // once that page is done.
            char pageFlag = '1';
            var reply = new Reply<RiskTriggerInfoQryResponse>();
            // Seeded with the requested page size only to gate the first pass. If QueryRequestNum
            // is zero or negative, the loop never runs and an empty reply is returned without any
            // call. After that, count holds the row count of the latest page.
            int count = request.QueryRequestNum;
            // Captured by both lambdas: the packer sends it as FID_START_POS and the unpacker
            // overwrites it with each row's position. The first call therefore starts from an
            // empty position, and each later call resumes after the last row of the previous page.
            string positionStr = "";
            // Paging continues only while no error is recorded, the last row flagged '1' and the
            // previous page returned at least one row. For example, with QueryRequestNum 100, a
            // page of 100 rows whose last flag is '1' leads to another call, while a page of 0
            // rows stops the loop.
            while(!reply.HasError && pageFlag == '1' && count >= 1) {
                // Reset before each call so the loop test sees only this page's row count, not a
                // running total.
                count = 0;
                // A new UfxFunction is built for each page, so the packer lambda reads the current
                // positionStr. Awaiting Call lets the unpacker finish updating positionStr,
                // pageFlag and count before the checks that follow.
                await new UfxFunction(SysNodeId) {
                    FunctionNo = 362644,
                    PackerHandler = (packer) => {
                        // The header is packed first, ahead of the field declarations.
                        HeaderPacker.Invoke(packer);

                        // The values appended below must match these declarations in count and
                        // order: 15 fields, 15 values. Adding or moving a field means putting its
                        // AddValue at the same position.
                        packer.AddField(T2.FID_OP_ENTRUST_WAY, TORREBEX.Communication.T2PackerFieldType.CHAR_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_OP_STATION, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_BRANCH_NO, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CLIENT_ID, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_FUNDACCT, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_PASSWORD, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_ASSET_PROP, TORREBEX.Communication.T2PackerFieldType.CHAR_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_START_DATE, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_END_DATE, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_START_POS, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_INST_NUM, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CUST_CLIENTGUID, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CLINETINFOS, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_IPADDR, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_MACADDR, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);

                        // RequestPacker runs after every field is declared and before the first
                        // value is appended.
                        PTradeApi.RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        // Start position for this page: empty on the first call, then the
                        // PositionStr of the last row from the previous page.
                        packer.AddValue(positionStr);
                        // Every page asks for the caller's QueryRequestNum; the page size does not
                        // change between calls.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) => {
                        while(!unpacker.IsEOF) {
                            // Overwritten on every row, so only the last row's flag reaches the
                            // loop test. A missing field defaults to '1', which keeps paging
                            // going.
                            pageFlag  = unpacker.GetChar(T2.FID_USERINFO, '1');
                            RiskTriggerInfoQryResponse ret = new RiskTriggerInfoQryResponse();
							// Missing fields fall back to the defaults given: 0 for numbers, an
							// empty string for text and '0' for char codes.
							ret.InitDate       = unpacker.GetInt(T2.FID_INIT_DATE , 0);
							ret.OccurTime      = unpacker.GetInt(T2.FID_OCCUR_TIME , 0);
							ret.FundAccount    = unpacker.GetStr(T2.FID_FUNDACCT , "" );
							ret.AssetProp      = unpacker.GetChar(T2.FID_ASSET_PROP , '0');
							ret.StockCode      = unpacker.GetStr(T2.FID_STOCK_CODE , "");
							ret.ExchangeType   = unpacker.GetStr(T2.FID_EXCHANGE_TYPE , "");
							ret.RiskIndexType  = unpacker.GetChar(T2.FID_RISK_INDEX_TYPE , '0');
							ret.RiskIndexId    = unpacker.GetStr(T2.FID_RISK_INDEX_ID , "");
							ret.RiskIndexDetailId    = unpacker.GetStr(T2.FID_RISK_INDEX_DETAIL_ID , "");
							ret.RiskIndexDescription = unpacker.GetStr(T2.FID_RISK_INDEX_DESCRIPTION , "");
							ret.RiskParameterA = unpacker.GetDouble(T2.FID_RISK_PARAMETER_A , 0);
							ret.RiskParameterB = unpacker.GetDouble(T2.FID_RISK_PARAMETER_B , 0);
							ret.RiskParameterC = unpacker.GetDouble(T2.FID_RISK_PARAMETER_C , 0);
							ret.RiskParameterD = unpacker.GetDouble(T2.FID_RISK_PARAMETER_D , 0);
							ret.ParameterATrigger = unpacker.GetDouble(T2.FID_PARAMTER_A_TRIGGER , 0);
							ret.ParameterBTrigger = unpacker.GetDouble(T2.FID_PARAMTER_B_TRIGGER , 0);
							ret.ParameterCTrigger = unpacker.GetDouble(T2.FID_PARAMTER_C_TRIGGER , 0);
							ret.ParameterDTrigger = unpacker.GetDouble(T2.FID_PARAMTER_D_TRIGGER , 0);
							ret.PositionStr       = unpacker.GetStr(T2.FID_START_POS , "");
							ret.GroupNo        = unpacker.GetInt(T2.FID_GROUPNO , 0);

							// After the page is read, this holds the last row's position, which
							// becomes the start position of the next call.
							positionStr = ret.PositionStr;
                            // Rows from every page go into the same reply.Result, so the caller
                            // receives all pages together in the order they arrived.
                            reply.Result.Add(ret);
                            unpacker.Next();
                            // Counts only this page's rows, because count was reset to 0 before
                            // the call.
                            ++count;
                        }
                    },
                    ExceptionHandler = (ex) => {
                        // The message is recorded on the reply. The loop checks HasError before
                        // requesting another page, and rows added by earlier pages were already
                        // placed in reply.Result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Stop when the last row carried no position, since sending an empty start
                // position again would ask for the same start as the first call. If the page had
                // no rows, positionStr keeps its previous value, and the count test ends the loop
                // instead.
                if(string.IsNullOrEmpty(positionStr)) {
                    break;
                }
            }
            // Returned whether or not an error occurred; the reply carries any error message
            // alongside the rows collected so far.
            return reply;
        }

        /// <summary>
        /// 查询历史投资风险预警关系
        /// </summary>
        public async Task<Reply<RiskTriggerInfoQryResponse>> QueryHisRiskTriggerInfo(RiskTriggerInfoQryRequest request) {
            // Pages the same way as QueryRiskTriggerInfo, through pageFlag, count and positionStr.
            // Only the function number, 362645, differs, and rows are read into the same response
            // type.
            char pageFlag = '1';
            var reply = new Reply<RiskTriggerInfoQryResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";
            // Same three stop conditions: a recorded error, a last-row flag other than '1', or an
            // empty page. QueryRequestNum of zero or less skips the call entirely.
            while(!reply.HasError && pageFlag == '1' && count >= 1) {
                count = 0;
                await new UfxFunction(SysNodeId) {
                    FunctionNo = 362645,
                    PackerHandler = (packer) => {
                        HeaderPacker.Invoke(packer);

                        packer.AddField(T2.FID_OP_ENTRUST_WAY, TORREBEX.Communication.T2PackerFieldType.CHAR_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_OP_STATION, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_BRANCH_NO, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CLIENT_ID, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_FUNDACCT, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        // As in the current query, 15 fields are declared and 15 values follow in
                        // the same order, after RequestPacker.
                        packer.AddField(T2.FID_PASSWORD, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_ASSET_PROP, TORREBEX.Communication.T2PackerFieldType.CHAR_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_START_DATE, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_END_DATE, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_START_POS, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_INST_NUM, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CUST_CLIENTGUID, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CLINETINFOS, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_IPADDR, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_MACADDR, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);

                        PTradeApi.RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        // Empty on the first call, then the last row's position from the previous
                        // page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) => {
                        while(!unpacker.IsEOF) {
                            // Only the last row's flag decides whether another page is requested;
                            // a missing field defaults to '1'.
                            pageFlag = unpacker.GetChar(T2.FID_USERINFO, '1');
                            RiskTriggerInfoQryResponse ret = new RiskTriggerInfoQryResponse();
							ret.InitDate       = unpacker.GetInt(T2.FID_INIT_DATE , 0);
							ret.OccurTime      = unpacker.GetInt(T2.FID_OCCUR_TIME , 0);
							ret.FundAccount    = unpacker.GetStr(T2.FID_FUNDACCT , "");
							ret.AssetProp      = unpacker.GetChar(T2.FID_ASSET_PROP , '0');
							ret.StockCode      = unpacker.GetStr(T2.FID_STOCK_CODE , "");
							ret.ExchangeType   = unpacker.GetStr(T2.FID_EXCHANGE_TYPE , "");
							ret.RiskIndexType  = unpacker.GetChar(T2.FID_RISK_INDEX_TYPE , '0');
							ret.RiskIndexId    = unpacker.GetStr(T2.FID_RISK_INDEX_ID , "");
							ret.RiskIndexDetailId    = unpacker.GetStr(T2.FID_RISK_INDEX_DETAIL_ID , "");
							ret.RiskIndexDescription = unpacker.GetStr(T2.FID_RISK_INDEX_DESCRIPTION , "");
							ret.RiskParameterA = unpacker.GetDouble(T2.FID_RISK_PARAMETER_A , 0);
							ret.RiskParameterB = unpacker.GetDouble(T2.FID_RISK_PARAMETER_B , 0);
							ret.RiskParameterC = unpacker.GetDouble(T2.FID_RISK_PARAMETER_C , 0);
							ret.RiskParameterD = unpacker.GetDouble(T2.FID_RISK_PARAMETER_D , 0);
							ret.ParameterATrigger = unpacker.GetDouble(T2.FID_PARAMTER_A_TRIGGER , 0);
							ret.ParameterBTrigger = unpacker.GetDouble(T2.FID_PARAMTER_B_TRIGGER , 0);
							ret.ParameterCTrigger = unpacker.GetDouble(T2.FID_PARAMTER_C_TRIGGER , 0);
							ret.ParameterDTrigger = unpacker.GetDouble(T2.FID_PARAMTER_D_TRIGGER , 0);
							ret.PositionStr       = unpacker.GetStr(T2.FID_START_POS , "");
							ret.GroupNo        = unpacker.GetInt(T2.FID_GROUPNO , 0);

							// Becomes the start position sent by the next iteration's packer.
							positionStr = ret.PositionStr;
                            reply.Result.Add(ret);
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = (ex) => {
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // An empty last-row position ends paging; an empty page is caught by the count
                // test instead.
                if(string.IsNullOrEmpty(positionStr)) {
                    break;
                }
            }
            return reply;
        }

        // 代理协议查询（查询对账单）
        public async Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest request) {
            // Rows from all pages accumulate here.
            var reply = new Reply<ExteilgAgreementQryResponse>();
            // This initial value is overwritten before it is read, so it has no effect. The
            // do-while always makes at least one call, even when QueryRequestNum is zero or
            // negative.
            int count = request.QueryRequestNum;
            string positionStr = "";
            // Unlike the risk trigger queries, paging here ends when a page holds fewer rows than
            // requested, rather than on a flag or an empty position.
            do {
                // Reset so the closing test compares only this page's row count with the page
                // size.
                count = 0;
                await new UfxFunction(SysNodeId) {
                    FunctionNo = 362957,
                    PackerHandler = (packer) => {
                        // No header or request packer is invoked here. Twenty fields are declared,
                        // and the 20 values below must follow them in the same order.
                        packer.AddField(T2.FID_OP_ENTRUST_WAY, TORREBEX.Communication.T2PackerFieldType.CHAR_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_OP_STATION, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_BRANCH_NO, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CLIENT_ID, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_FUNDACCT, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_PASSWORD, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_USER_TOKEN, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CUST_CLIENTGUID, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_CLINETINFOS, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_IPADDR, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_MACADDR, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_ASSIGNMENT_CODE, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_ASSET_NO, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_ACCT_EXCH_TYPE, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_PROD_CODE, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_AGREETYPE, TORREBEX.Communication.T2PackerFieldType.CHAR_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_ACC_MODEL_NO, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_PRODTA_NO, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_START_POS, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
                        packer.AddField(T2.FID_INST_NUM, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);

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
                        // Start position: empty on the first call, then the PositionStr of the
                        // last row of the previous page.
                        packer.AddValue(positionStr);
                        // The page size sent is also the threshold in the loop condition below.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = (unpacker) => {
                        // Every page appends to the same list held by the reply.
                        var result = reply.Result;
                         while (!unpacker.IsEOF)
                        {
                            ExteilgAgreementQryResponse item = new ExteilgAgreementQryResponse();
							// These reads pass no default, so a missing field yields whatever the
							// unpacker's default-less overloads return.
							item.AgreementId = unpacker.GetStr(T2.FID_BS_PRODUCT_AGREEMENT_CODE);
							item.AgreeModelNo = unpacker.GetStr(T2.FID_ACC_MODEL_NO);
							item.AcctExchType = unpacker.GetStr(T2.FID_ACCT_EXCH_TYPE);
							item.ProdtaNo = unpacker.GetStr(T2.FID_PRODTA_NO);
							item.ProdCode = unpacker.GetStr(T2.FID_PROD_CODE);
							item.AgreeType = unpacker.GetChar(T2.FID_AGREETYPE);
							item.SignDate = unpacker.GetInt(T2.FID_BS_SIGN_TIME);
							item.TransAccount = unpacker.GetStr(T2.FID_TRANSFAC_ACCNO);
							item.SignStatus = unpacker.GetChar(T2.FID_BS_AGREE_STATUS);
							item.AgencyNo = unpacker.GetStr(T2.FID_BS_IB_INST_ID);
							item.CsfcBeginDate = unpacker.GetInt(T2.FID_ACC_COLLECT_BEGINDATE);
							item.CsfcEndDate = unpacker.GetInt(T2.FID_ACC_COLLECT_ENDDATE);
							item.SubRiskFlag = unpacker.GetChar(T2.FID_BS_IS_FLAG);
							item.RiskLevel = unpacker.GetInt(T2.FID_RISKLEVEL_1);
							item.PositionStr = unpacker.GetStr(T2.FID_START_POS);

							// Keeps the last row's position as the resume point for the next call.
							positionStr = item.PositionStr;
                            result.Add(item);
                            unpacker.Next();
                            // Row count for this page only, compared against QueryRequestNum at
                            // the loop's end.
                            ++count;
                        }
                    },
                    ExceptionHandler = (ex) => {
                        // Recording the error makes the loop condition fail, so no further page is
                        // requested.
                        reply.SetError(ex.Message);
                    }
                }.Call();

            } while(!reply.HasError && count > 0 && count >= request.QueryRequestNum);
            return reply;
        }

        // 代理协议模板查询
        public async Task<Reply<ExteilgTemplateQryResponse>> ExteilgTemplateQry(ExteilgTemplateQryRequest request) {
            // A single call with function number 350004. No start position or page size is sent,
            // so the result is whatever that one reply holds.
            var reply = new Reply<ExteilgTemplateQryResponse>();
            await new UfxFunction(SysNodeId) {
                FunctionNo = 350004,
                PackerHandler = (packer) => {
                    // Nine fields are declared, and the nine values below must follow in the same
                    // order.
                    packer.AddField(T2.FID_OP_ENTRUST_WAY, TORREBEX.Communication.T2PackerFieldType.CHAR_FIELD, 16000000, 4);
					packer.AddField(T2.FID_OP_STATION, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
					packer.AddField(T2.FID_BRANCH_NO, TORREBEX.Communication.T2PackerFieldType.LONG_FIELD, 16000000, 4);
					packer.AddField(T2.FID_CLIENT_ID, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
					packer.AddField(T2.FID_FUNDACCT, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
					packer.AddField(T2.FID_PASSWORD, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
					packer.AddField(T2.FID_EXCH_TYPE, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
					packer.AddField(T2.FID_AGREEMENT_TYPE, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
					packer.AddField(T2.FID_BS_MAIN_TYPE, TORREBEX.Communication.T2PackerFieldType.STRING_FIELD, 16000000, 4);
					
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.ExchType);
					packer.AddValue(request.AgreementType);
					packer.AddValue(request.BsMainType);
                },
                UnPackerHandler = (unpacker) => {
                    // Every row of the single reply is converted and added; an empty reply leaves
                    // reply.Result empty without an error.
                    while(!unpacker.IsEOF) {
                        ExteilgTemplateQryResponse item = new ExteilgTemplateQryResponse();
						// Missing fields fall back to an empty string or 0.
						item.TemplateNo = unpacker.GetStr(T2.FID_BS_TEMPLATE_NO,"");
						item.Name = unpacker.GetStr(T2.FID_BS_TEMPLATE_NAME,"");
						item.TempCreateTime = unpacker.GetInt(T2.FID_BS_TEMP_CRT_DATE,0);
						item.TempOverTime = unpacker.GetInt(T2.FID_BS_TEMP_IVD_DATE,0);
						item.CompanyName = unpacker.GetStr(T2.FID_BS_COMPANY_CNAME,"");
						item.AgreementType = unpacker.GetStr(T2.FID_AGREEMENT_TYPE,"");
						// Unlike the other char fields in this file, TemplateStatus defaults to a
						// space rather than '0'.
						item.TemplateStatus = unpacker.GetChar(T2.FID_BS_TEMP_STATUS,' ');
						item.PublishTime = unpacker.GetInt(T2.FID_BS_PUB_TIME,0);
						item.ProtocalCompanyNo = unpacker.GetStr(T2.FID_BS_COMPANY_ID,"");
						item.ProtocalCompanyAcctExch = unpacker.GetStr(T2.FID_ACCT_EXCH_TYPE,"");
						item.TemplateChName = unpacker.GetStr(T2.FID_BS_TEMP_CNAME,"");
						item.TemplateEnName = unpacker.GetStr(T2.FID_BS_TEMP_ENAME,"");

						reply.Result.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) => {
                    // The error message is recorded on the reply, which is still returned below.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned after the one call completes, carrying either the rows or the recorded
            // error.
            return reply;
        }
    } // endof PTradeApi
} // end of Bribebex.TradeApi
