/*
 * Wraps OTC direct-sale operations as async calls over the UFX/T2 channel: two paged order
 * queries, an order execution, and operator password reset, freeze and unfreeze. Every public
 * method follows the same path. It creates a Reply and configures a UfxFunction for the SysNodeId
 * node with a function number taken from ApiType. A packer handler declares typed fields and then
 * adds the request values in the same order, an unpacker handler copies returned fields into
 * reply.Response, and an exception handler records the message on the reply. The method awaits
 * Call and returns the reply whether or not an error was recorded.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using System;
using System.Text;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC接口实现
    /// </summary>
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        /// <summary>
        /// Sets up no state; each method reads SysNodeId when it builds its UfxFunction, not at
        /// construction time.
        /// </summary>
        public OTCApi()
        {
        }

        /// <summary>
        /// Queries current OTC direct-sale orders through function OTC_DIRECT_QRY, sending paging
        /// inputs (PageRequest, QueryRows, PositionStr) together with status, order-kind, date,
        /// product and order-number filters.
        /// </summary>
        public async Task<Reply<OTCDirectQryResponse>> QueryOTCDirect(OTCDirectQryRequest request)
        {
            // The reply is created before the call so the unpacker and exception lambdas can close
            // over it and fill it in; the same object is returned on success and on failure.
            var reply = new Reply<OTCDirectQryResponse>();
            // The UfxFunction is configured in an object initializer and Call is awaited at once,
            // so the reply is returned only after that call has completed.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = (int)ApiType.OTC_DIRECT_QRY,
                PackerHandler = packer =>
                {
                    // The first eleven fields, from entrust way to client MAC, form a common
                    // header that every method in this file declares with the same names and
                    // types; OpEntrustWay is CHAR, BranchNo is INT and the rest are strings.
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OpStation, T2PackerFieldType.STR);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.INT);
                    packer.AddField(Const.ClientId, T2PackerFieldType.STR);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.STR);
                    packer.AddField(Const.Password, T2PackerFieldType.STR);
                    packer.AddField(Const.UserToken, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientGuid, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientInfo, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientIP, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientMAC, T2PackerFieldType.STR);

                    // Query-specific fields follow the header; QueryRows and PageRequest are
                    // declared as STR, so they travel as text rather than as numeric fields.
                    packer.AddField(Const.AccountCode, T2PackerFieldType.STR);
                    packer.AddField(Const.AssetNo, T2PackerFieldType.STR);
                    packer.AddField(Const.PageRequest, T2PackerFieldType.STR);
                    packer.AddField(Const.QueryRows, T2PackerFieldType.STR);
                    packer.AddField(Const.PositionStr, T2PackerFieldType.STR);
                    // Status and the three order-kind flags are single-character fields, so each
                    // carries exactly one code character.
                    packer.AddField(Const.Status, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OrderType, T2PackerFieldType.CHAR);
                    packer.AddField(Const.PlaceType, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OrderWay, T2PackerFieldType.CHAR);
                    // Both dates are plain strings and nothing in this method checks their format
                    // or order.
                    packer.AddField(Const.CsfcBeginDate, T2PackerFieldType.STR);
                    packer.AddField(Const.CsfcEndDate, T2PackerFieldType.STR);
                    packer.AddField(Const.ProdCode, T2PackerFieldType.STR);
                    packer.AddField(Const.OrderNo, T2PackerFieldType.STR);

                    // Values are added in the same order as the fields above, one per field;
                    // keeping the two lists aligned is what pairs each value with its field name,
                    // so a field added or moved above needs its value added or moved at the same
                    // position here.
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
                    packer.AddValue(request.PageRequest);
                    packer.AddValue(request.QueryRows);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.Status);
                    packer.AddValue(request.OrderType);
                    packer.AddValue(request.PlaceType);
                    packer.AddValue(request.OrderWay);
                    packer.AddValue(request.CsfcBeginDate);
                    packer.AddValue(request.CsfcEndDate);
                    packer.AddValue(request.ProdCode);
                    packer.AddValue(request.OrderNo);


                },
                UnPackerHandler = unpacker =>
                {
                    // The handler writes into the object that reply.Response already holds instead
                    // of assigning a new one, so it depends on Reply having created that object.
                    OTCDirectQryResponse response = reply.Response;
                    // PositionStr is read back under the same field name that the request sends.
                    response.PositionStr = unpacker.GetStr(Const.PositionStr);
                    // Actions is read as a single character, unlike the string fields around it.
                    response.Actions = unpacker.GetChar(Const.Actions);
                    response.PageResponse = unpacker.GetStr(Const.PageResponse);
                    response.PgnsInfo = unpacker.GetStr(Const.PgnsInfo);
                    response.BkAcctSealNo = unpacker.GetStr(Const.BkAcctSealNo);
                    // The result rows arrive as one string under the PERSIST_HUDDLE_OTC_BEAN field
                    // and are stored as that raw string in OTCDirect, without parsing.
                    response.OTCDirect = unpacker.GetStr(Const.PERSIST_HUDDLE_OTC_BEAN);
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception's message is kept, not its type or stack trace; callers
                    // learn of the failure by checking the returned reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Reached after the awaited call whether the unpacker or the exception handler ran.
            return reply;
        }

        /// <summary>
        /// 场外直销委托流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<OTCHisDirectQryResponse>> QueryOTCHisDirect(OTCHisDirectQryRequest request)
        {
            // Same flow as QueryOTCDirect, but it targets the order history through
            // OTC_HIS_DIRECT_QRY and fills an OTCHisDirectQryResponse.
            var reply = new Reply<OTCHisDirectQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = (int)ApiType.OTC_HIS_DIRECT_QRY,
                PackerHandler = packer =>
                {
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OpStation, T2PackerFieldType.STR);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.INT);
                    packer.AddField(Const.ClientId, T2PackerFieldType.STR);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.STR);
                    packer.AddField(Const.Password, T2PackerFieldType.STR);
                    packer.AddField(Const.UserToken, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientGuid, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientInfo, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientIP, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientMAC, T2PackerFieldType.STR);

                    packer.AddField(Const.AccountCode, T2PackerFieldType.STR);
                    packer.AddField(Const.AssetNo, T2PackerFieldType.STR);
                    packer.AddField(Const.PageRequest, T2PackerFieldType.STR);
                    packer.AddField(Const.QueryRows, T2PackerFieldType.STR);
                    packer.AddField(Const.PositionStr, T2PackerFieldType.STR);
                    // Unlike the current-order query, this list adds BeginDate and EndDate ahead
                    // of the order flags and declares Status after OrderWay instead of before
                    // OrderType; the values below follow this same order.
                    packer.AddField(Const.BeginDate, T2PackerFieldType.STR);
                    packer.AddField(Const.EndDate, T2PackerFieldType.STR);
                    packer.AddField(Const.OrderType, T2PackerFieldType.CHAR);
                    packer.AddField(Const.PlaceType, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OrderWay, T2PackerFieldType.CHAR);
                    packer.AddField(Const.Status, T2PackerFieldType.CHAR);
                    // Both the Csfc date pair and the BeginDate/EndDate pair are sent, each as
                    // strings.
                    packer.AddField(Const.CsfcBeginDate, T2PackerFieldType.STR);
                    packer.AddField(Const.CsfcEndDate, T2PackerFieldType.STR);
                    packer.AddField(Const.ProdCode, T2PackerFieldType.STR);
                    packer.AddField(Const.OrderNo, T2PackerFieldType.STR);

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
                    packer.AddValue(request.PageRequest);
                    packer.AddValue(request.QueryRows);
                    packer.AddValue(request.PositionStr);
                    // BeginDate and EndDate come right after PositionStr here, matching their
                    // position in the field list.
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.OrderType);
                    packer.AddValue(request.PlaceType);
                    packer.AddValue(request.OrderWay);
                    // Status is added here, after OrderWay, to match its declared position;
                    // reusing the value order from QueryOTCDirect would pair it with the wrong
                    // field.
                    packer.AddValue(request.Status);
                    packer.AddValue(request.CsfcBeginDate);
                    packer.AddValue(request.CsfcEndDate);
                    packer.AddValue(request.ProdCode);
                    packer.AddValue(request.OrderNo);


                },
                UnPackerHandler = unpacker =>
                {
                    OTCHisDirectQryResponse response = reply.Response;
                    // The history reply reads the same paging fields as the current-order reply:
                    // PositionStr, Actions, PageResponse and PgnsInfo.
                    response.PositionStr = unpacker.GetStr(Const.PositionStr);
                    response.Actions = unpacker.GetChar(Const.Actions);
                    response.PageResponse = unpacker.GetStr(Const.PageResponse);
                    response.PgnsInfo = unpacker.GetStr(Const.PgnsInfo);
                    response.BkAcctSealNo = unpacker.GetStr(Const.BkAcctSealNo);
                    // History rows come back as one string under
                    // PERSIST_HUDDLE_OTC_HIS_ENTRUSTS_BEAN, a different field name from the
                    // current-order query's, and are stored without parsing.
                    response.OTCHisDirect = unpacker.GetStr(Const.PERSIST_HUDDLE_OTC_HIS_ENTRUSTS_BEAN);
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 场外直销委托执行
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<OTCDirectExcuteResponse>> OTCDirectExcute(OTCDirectExcuteRequest request)
        {
            // Submits one direct-sale order through OTC_DIRECT_EXCUTE; the reply is filled by the
            // handlers below.
            var reply = new Reply<OTCDirectExcuteResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = (int)ApiType.OTC_DIRECT_EXCUTE,
                PackerHandler = packer =>
                {
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OpStation, T2PackerFieldType.STR);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.INT);
                    packer.AddField(Const.ClientId, T2PackerFieldType.STR);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.STR);
                    packer.AddField(Const.Password, T2PackerFieldType.STR);
                    packer.AddField(Const.UserToken, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientGuid, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientInfo, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientIP, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientMAC, T2PackerFieldType.STR);

                    // OrderNo is declared as INT for this function, whereas both queries in this
                    // file declare it as STR.
                    packer.AddField(Const.OrderNo, T2PackerFieldType.INT);
                    // The account exchange type and direct flag come right after the order number;
                    // the flag is a single character.
                    packer.AddField(Const.AcctExchType, T2PackerFieldType.STR);
                    packer.AddField(Const.AcctDirectFlag, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OrderType, T2PackerFieldType.CHAR);
                    packer.AddField(Const.PlaceType, T2PackerFieldType.CHAR);
                    packer.AddField(Const.TransCode, T2PackerFieldType.STR);
                    packer.AddField(Const.OrderWay, T2PackerFieldType.CHAR);
                    // Order value, order amount and, further down, TransPrice are declared as
                    // strings, so this method does no numeric conversion or rounding of them.
                    packer.AddField(Const.EntrustTotalValue, T2PackerFieldType.STR);
                    packer.AddField(Const.EntrustTotalAmt, T2PackerFieldType.STR);
                    packer.AddField(Const.ProdCode, T2PackerFieldType.STR);
                    packer.AddField(Const.TransPrice, T2PackerFieldType.STR);
                    // The three OTC account fields and OpRemark close the field list; their values
                    // are the last four added below, in the same order.
                    packer.AddField(Const.OtcTxacc, T2PackerFieldType.STR);
                    packer.AddField(Const.OtcOrgcode, T2PackerFieldType.STR);
                    packer.AddField(Const.TAAcc, T2PackerFieldType.STR);
                    packer.AddField(Const.OpRemark, T2PackerFieldType.STR);

                    // Header values first, then the order fields in exactly the declared order
                    // from OrderNo to OpRemark.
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
                    packer.AddValue(request.OrderNo);
                    packer.AddValue(request.AcctExchType);
                    packer.AddValue(request.AcctDirectFlag);
                    packer.AddValue(request.OrderType);
                    packer.AddValue(request.PlaceType);
                    packer.AddValue(request.TransCode);
                    packer.AddValue(request.OrderWay);
                    packer.AddValue(request.EntrustTotalValue);
                    packer.AddValue(request.EntrustTotalAmt);
                    packer.AddValue(request.ProdCode);
                    packer.AddValue(request.TransPrice);
                    packer.AddValue(request.OtcTxacc);
                    packer.AddValue(request.OtcOrgcode);
                    packer.AddValue(request.TAAcc);
                    packer.AddValue(request.OpRemark);


                },
                UnPackerHandler = unpacker =>
                {
                    OTCDirectExcuteResponse response = reply.Response;
                    // Only three strings are read back: BkAcctSealNo, OtcTxaccSerialNo and a Msg
                    // text.
                    response.BkAcctSealNo = unpacker.GetStr(Const.BkAcctSealNo);
                    response.OtcTxaccSerialNo = unpacker.GetStr(Const.OtcTxaccSerialNo);
                    response.Msg = unpacker.GetStr(Const.Msg);
                },
                ExceptionHandler = ex =>
                {
                    // On failure these response fields are left as Reply created them and only the
                    // error message is set.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// OTC操作员密码重置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorPwdResetResponse>> ResetOTCOperatorPwd(OTCOperatorPwdResetRequest request)
        {
            // Resets an OTC operator's password through OTC_OPT_RESET_PWD; since nothing is read
            // back, an error-free reply is the only sign of success.
            var reply = new Reply<OTCOperatorPwdResetResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = (int)ApiType.OTC_OPT_RESET_PWD,
                PackerHandler = packer =>
                {
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OpStation, T2PackerFieldType.STR);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.INT);
                    packer.AddField(Const.ClientId, T2PackerFieldType.STR);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.STR);
                    packer.AddField(Const.Password, T2PackerFieldType.STR);
                    packer.AddField(Const.UserToken, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientGuid, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientInfo, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientIP, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientMAC, T2PackerFieldType.STR);

                    // These two field names come from OTCApiLabelNames rather than Const, unlike
                    // every other field in this file.
                    packer.AddField(OTCApiLabelNames.OperatorNo, T2PackerFieldType.STR);
                    packer.AddField(OTCApiLabelNames.OpPassword, T2PackerFieldType.STR);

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
                    // The operator number and the new password are the last two values, matching
                    // the two fields declared after the header.
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpPassword);


                },
                UnPackerHandler = unpacker =>
                {
                },
                ExceptionHandler = ex =>
                {
                    // The unpacker above reads no fields, so reply.Response is left as Reply
                    // created it, and this handler is the only place in this method that marks the
                    // reply as failed.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// OTC操作员冻结
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorFreezeResponse>> FreezeOTCOperator(OTCOperatorFreezeRequest request)
        {
            // Freezes an operator through OTC_OPT_FREEZE; the function returns no data to copy
            // into the response.
            var reply = new Reply<OTCOperatorFreezeResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = (int)ApiType.OTC_OPT_FREEZE,
                PackerHandler = packer =>
                {
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OpStation, T2PackerFieldType.STR);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.INT);
                    packer.AddField(Const.ClientId, T2PackerFieldType.STR);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.STR);
                    packer.AddField(Const.Password, T2PackerFieldType.STR);
                    packer.AddField(Const.UserToken, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientGuid, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientInfo, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientIP, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientMAC, T2PackerFieldType.STR);

                    // Freeze and unfreeze declare the same two trailing fields after the common
                    // header: OptCode and OpRemark.
                    packer.AddField(Const.OptCode, T2PackerFieldType.STR);
                    packer.AddField(Const.OpRemark, T2PackerFieldType.STR);

                    // Header values come first, followed by one value for each of the two trailing
                    // fields.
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
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpRemark);


                },
                UnPackerHandler = unpacker =>
                {
                },
                ExceptionHandler = ex =>
                {
                    // Errors surface only through the reply; with an empty unpacker the reply
                    // carries no payload either way.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// OTC操作员解冻
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorUnfreezeResponse>> UnfreezeOTCOperator(OTCOperatorUnfreezeRequest request)
        {
            // Mirrors FreezeOTCOperator with function OTC_OPT_UNFREEZE; the field list and value
            // order are identical, so the function number is the only difference between the two
            // requests.
            var reply = new Reply<OTCOperatorUnfreezeResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = (int)ApiType.OTC_OPT_UNFREEZE,
                PackerHandler = packer =>
                {
                    packer.AddField(Const.OpEntrustWay, T2PackerFieldType.CHAR);
                    packer.AddField(Const.OpStation, T2PackerFieldType.STR);
                    packer.AddField(Const.BranchNo, T2PackerFieldType.INT);
                    packer.AddField(Const.ClientId, T2PackerFieldType.STR);
                    packer.AddField(Const.FundAccount, T2PackerFieldType.STR);
                    packer.AddField(Const.Password, T2PackerFieldType.STR);
                    packer.AddField(Const.UserToken, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientGuid, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientInfo, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientIP, T2PackerFieldType.STR);
                    packer.AddField(Const.ClientMAC, T2PackerFieldType.STR);

                    packer.AddField(Const.OptCode, T2PackerFieldType.STR);
                    packer.AddField(Const.OpRemark, T2PackerFieldType.STR);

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
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpRemark);


                },
                UnPackerHandler = unpacker =>
                {
                },
                ExceptionHandler = ex =>
                {
                    // As with freeze, the absence of an error on the returned reply is the only
                    // sign of success.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Picks a label from FieldNameTable.FieldNames using two keys: which group of three
        /// function numbers functionNo belongs to, and whether flag is '9' or 'a'. Any other
        /// combination returns the empty string. For example, functionNo 44124 with flag 'a'
        /// matches the second group and returns entry 966, while the same function with flag 'b'
        /// returns an empty string.
        /// </summary>
        private string ResolveLabel(int functionNo, char flag)
        {
            // The fallback for every unmatched pair is the empty string, never null.
            string label = string.Empty;
            // In the first group the three numbers end in 22 and differ only in the hundreds digit
            // (0, 1, 3).
            if (functionNo == 44022 || functionNo == 44122 || functionNo == 44322)
            {
                // The flags are compared as exact characters, so an upper-case 'A' does not match
                // and falls through to the empty label.
                if (flag == '9')
                {
                    label = FieldNameTable.FieldNames.GetString(918);
                }
                else if (flag == 'a')
                {
                    label = FieldNameTable.FieldNames.GetString(934);
                }
            }
            else if (functionNo == 44024 || functionNo == 44124 || functionNo == 44324)
            {
                if (flag == '9')
                {
                    label = FieldNameTable.FieldNames.GetString(950);
                }
                else if (flag == 'a')
                {
                    label = FieldNameTable.FieldNames.GetString(966);
                }
            }
            // A matched function number with an unmatched flag also reaches this line with the
            // empty string.
            return label;
        }
    }
}
