/*
 * Sends three requests through UfxFunction: a batch upload of menu-usage records, a template query
 * by account and product fields, and an asset agreement signing. Each method creates its Reply
 * first, then builds a UfxFunction with a function number and three callbacks. PackerHandler
 * declares the fields and then adds the values in the same order, UnPackerHandler copies result
 * fields into reply.Response, and ExceptionHandler stores the error message on the reply. The
 * callbacks capture that reply, so whatever they write is there once Call is awaited and the reply
 * is returned.
 */
using System;
using System.Threading.Tasks;
using Bribebex.Debug;
using Communication = TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    // 实现了 ISecuApi、ITradeApi 接口
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        //上送菜单使用情况
        public async Task<Reply<UploadMenuOperationResponse>> UploadMenuOperation(UploadMenuOperationRequest request)
        {
            // The menu records are packed into a separate packer first, because its finished
            // buffer travels as the single CLOB value menu_items in the outer request.
            var clobPacker = new Communication.T2Packer();
            // BeginPack has to come before any AddField on this packer, and the four field
            // declarations have to come before the first AddValue.
            clobPacker.BeginPack();
            // Each record in the loop below adds its four values in this same order: menu_id,
            // user_action, curr_time, curr_date. Reordering either list would put values under the
            // wrong field names.
            clobPacker.AddField("menu_id", Communication.T2PackerFieldType.STRING, 16000000, 4);
            clobPacker.AddField("user_action", Communication.T2PackerFieldType.STRING, 16000000, 4);
            clobPacker.AddField("curr_time", Communication.T2PackerFieldType.INT, 16000000, 4);
            clobPacker.AddField("curr_date", Communication.T2PackerFieldType.INT, 16000000, 4);

            // Each MenuOperationInfo adds exactly four values, one per declared field, so N items
            // give N rows. For example, 3 items mean 12 AddValue calls. With an empty list only
            // the field declarations are packed.
            foreach (var item in request.MenuOperationInfos)
            {
                clobPacker.AddValue(item.MenuId);
                clobPacker.AddValue(item.UserAction);
                clobPacker.AddValue(item.CurrTime);
                clobPacker.AddValue(item.CurrDate);
            }
            clobPacker.EndPack();
            // The reply is created outside the UfxFunction so that both the unpacker and exception
            // callbacks can write to the same object that this method returns.
            var reply = new Reply<UploadMenuOperationResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362655,
                PackerHandler = packer =>
                {
                    // HeaderPacker runs before these field declarations and RequestPacker runs
                    // before the values, so whatever each one contributes comes first in its list.
                    // Keep both calls in these positions so that fields and values stay paired.
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", Communication.T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", Communication.T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    
                    packer.AddField("asset_prop", Communication.T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("client_guid", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    // menu_items is declared last, which means its value, the CLOB buffer, has to
                    // be the last AddValue as well.
                    packer.AddField("menu_items", Communication.T2PackerFieldType.CLOB, 16000000, 4);

                    // From here the values follow the field declarations one for one. The twelve
                    // request properties match op_entrust_way through client_mac, including
                    // asset_prop in its place after user_token.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // The bytes of the inner record set are sent as one CLOB value, so the menu
                    // records reach the server nested inside this single request row.
                    packer.AddValue(clobPacker.PackerBuffer);
                },
                UnPackerHandler = unpacker =>
                {
                    // The response object is only fetched here and no result field is read from
                    // the unpacker, so the reply carries no data beyond its error state.
                    var response = reply.Response;
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept. The caller detects failure through the
                    // reply's error state rather than through a thrown exception from this
                    // handler.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // The same reply is returned on success and on error, so callers should check it
            // before using Response.
            return reply;
        }

        //协议模板查询
        public async Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest request)
        {
            // This method follows the same Reply/UfxFunction pattern as the upload, but without a
            // separate CLOB packer.
            var reply = new Reply<ExteilgTemplateQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362956,
                PackerHandler = packer =>
                {
                    // Unlike UploadMenuOperation, this field list starts directly with
                    // op_entrust_way, without the HeaderPacker/RequestPacker steps. That leaves
                    // sixteen fields, each matched below by one value in the same order.
                    packer.AddField("op_entrust_way", Communication.T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", Communication.T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_guid", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("account_code", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_no", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("prodta_no", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("prod_code", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("agree_type", Communication.T2PackerFieldType.CHAR, 16000000, 4);
                    

                    // These sixteen values pair with the sixteen fields above by position. For
                    // example, the twelfth value, AccountCode, lands in account_code, and
                    // AgreeType closes the list as it does in the field list.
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
                    packer.AddValue(request.AgreeType);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only two result fields are read, each by name with an empty-string fallback
                    // argument. Other columns the server may return are ignored.
                    var response = reply.Response;
                    response.AgreeModelNo = unpacker.GetStr("agree_model_no", "");
                    response.AcctExchType = unpacker.GetStr("acct_exch_type", "");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        //资管协议签署
        public async Task<Reply<ExtAssetAgreementSignResponse>> AssetAgreementSign(ExtAssetAgreementSignRequest request)
        {
            // The signing request follows the same single-row pattern, with a longer field list
            // and a different function number.
            var reply = new Reply<ExtAssetAgreementSignResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362937,
                PackerHandler = packer =>
                {
                    // Twenty-five fields are declared here and twenty-five values added below.
                    // Since pairing is purely by position, a field inserted in one list has to be
                    // inserted at the same position in the other.
                    packer.AddField("op_entrust_way", Communication.T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", Communication.T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_guid", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("account_code", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_no", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("acct_exch_type", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("prod_code", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("agree_type", Communication.T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("trans_account", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("agency_no", Communication.T2PackerFieldType.STRING, 16000000, 4);
                   
                    // remark follows agency_no directly, and the value list keeps that order, with
                    // Remark after AgencyNo.
                    packer.AddField("remark", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("sub_risk_flag", Communication.T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("risk_level", Communication.T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("csfc_begin_date", Communication.T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("csfc_end_date", Communication.T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("agree_model_no", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("prodta_no", Communication.T2PackerFieldType.STRING, 16000000, 4);
                    

                    // The values mirror the field declarations above one for one, from
                    // OpEntrustWay down to ProdtaNo.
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
                    packer.AddValue(request.TransAccount);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.SubRiskFlag);
                    // RiskLevel and the two Csfc dates fill the three INT fields risk_level,
                    // csfc_begin_date and csfc_end_date, which sit between sub_risk_flag and
                    // agree_model_no.
                    packer.AddValue(request.RiskLevel);
                    packer.AddValue(request.CsfcBeginDate);
                    packer.AddValue(request.CsfcEndDate);
                    packer.AddValue(request.AgreeModelNo);
                    packer.AddValue(request.ProdtaNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // serial_no is read as an integer and op_remark as a string. Unlike the
                    // template query, neither call passes a fallback argument.
                    var response = reply.Response;
                    response.SerialNo = unpacker.GetInt("serial_no");
                    response.OpRemark = unpacker.GetStr("op_remark");
                },
                ExceptionHandler = ex =>
                {
                    // As in the other two methods, a failure only sets the error message on the
                    // reply, which is still returned below.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
    }
}
