/*
 * Wraps three remote functions of a risk agreement flow: 362703 fetches the agreement file
 * details, 362704 generates a sign number, and 362705 confirms a signing by that number. Each
 * method follows the same shape. It creates a Reply, then configures a UfxFunction with three
 * handlers: a packer that declares a field schema and then supplies values in the same order, an
 * unpacker that copies named fields into reply.Response, and an exception handler that records the
 * message on the reply. It awaits Call and returns the reply. The 362705 request carries a
 * RiskSignNo field, the same name the 362704 unpacker reads back.
 */
using Bribebex.Core;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;
using System;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// 获取风险书信息
        /// </summary>
        public async Task<Reply<RiskAgreementFileGetResponse>> RiskAgreementFileGet(RiskAgreementFileGetRequest request)
        {
            GetStockAccount(request.ExchangeType);
            // The three handlers below close over this reply, so whatever the unpacker or
            // exception handler writes into it is what the caller receives. The method returns
            // only after the awaited Call finishes.
            Reply<RiskAgreementFileGetResponse> reply = new Reply<RiskAgreementFileGetResponse>();
            // FunctionNo picks the remote function. This method sends function 362703, and its
            // sibling methods use 362704 and 362705.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362703,
                PackerHandler = (packer) =>
                {
                    // The packer is positional: AddField declares each column with a name, type,
                    // width 16000000 and a final argument of 4, and the later AddValue calls carry
                    // no name. Each value therefore lands in whichever column is at the same
                    // position. Here 16 fields are declared and 16 values follow.
                    HeaderPacker(packer);
                    // OpEntrustWay is declared as CHAR, and Lseq and BranchNo as INT. Every other
                    // field in this request is a STR.
                    packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("SignType", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Lseq", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("EntrustType", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("EntrustBs", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("EntrustProp", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Version", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ExchangeType", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("StockAccount", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("DeviceID", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ContactWay", T2PackerFieldType.STR, 16000000, 4);
                    // RequestPacker is called after all declarations and before any value. Keep
                    // this call order when adding or removing fields.
                    PTradeApi.RequestPacker(packer, request);
                    // Values must follow the declaration order exactly. For example, Lseq is the
                    // third field declared and the third value added, and ContactWay is the
                    // sixteenth of each. Inserting a value out of step would shift every later
                    // value into the wrong column.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.SignType);
                    packer.AddValue(request.Lseq);
                    packer.AddValue(request.EntrustType);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.Version);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.DeviceID);
                    packer.AddValue(request.ContactWay);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Each named field is read with an empty string as the fallback argument.
                    // AttSize is also read as text, not as a number.
                    RiskAgreementFileGetResponse response = reply.Response;
                    response.ProId = unpacker.GetStr("ProId", "");
                    response.TypeId = unpacker.GetStr("TypeId", "");
                    response.TypeName = unpacker.GetStr("TypeName", "");
                    response.AttId = unpacker.GetStr("AttId", "");
                    response.RiskSignUrl = unpacker.GetStr("RiskSignUrl", "");
                    response.AttSize = unpacker.GetStr("AttSize", "");
                    response.AttTit = unpacker.GetStr("AttTit", "");
                    response.Version = unpacker.GetStr("Version", "");
                    response.ExpTit = unpacker.GetStr("ExpTit", "");
                    response.ExpContent = unpacker.GetStr("ExpContent", "");
                    // SignType is read back here alongside Version. Both are also sent as request
                    // fields of the same names.
                    response.SignType = unpacker.GetStr("SignType", "");
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception message is stored on the reply through SetError rather than
                    // rethrown here. Callers should check the reply's error state instead of
                    // relying on a catch.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // The reply is returned whether it was filled by the unpacker or marked by the
            // exception handler.
            return reply;
        }

        /// <summary>
        /// 生成电子签名风险书编号
        /// </summary>
        public async Task<Reply<RecordRiskAgreementSignFlowResponse>> RecordRiskAgreementSignFlow(RecordRiskAgreementSignFlowRequest request)
        {
            GetStockAccount(request.ExchangeType);
            // This reply is captured the same way as in RiskAgreementFileGet. Its Response
            // receives only the generated sign number.
            Reply<RecordRiskAgreementSignFlowResponse> reply = new Reply<RecordRiskAgreementSignFlowResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362704,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // This schema has 23 fields. Compared with 362703, it adds OpStation,
                    // Password, UserToken, AssetProp, StockCode, ConfirmFlag, ClientGuid,
                    // ClientInfo, AccountCode and AssetNo, and it drops Lseq, DeviceID and
                    // ContactWay. EntrustType and EntrustBs are declared as CHAR here.
                    packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("UserToken", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AssetProp", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("SignType", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Version", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ExchangeType", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("StockAccount", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("StockCode", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("EntrustType", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustBs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustProp", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ConfirmFlag", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AccountCode", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AssetNo", T2PackerFieldType.STR, 16000000, 4);
                    // As in the other methods, RequestPacker sits between the declarations and the
                    // values.
                    PTradeApi.RequestPacker(packer, request);
                    // These 23 values mirror the declarations one for one. Password is the sixth
                    // value and the sixth field, and AssetNo is the last of both.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.SignType);
                    packer.AddValue(request.Version);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustType);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    // ConfirmFlag follows EntrustProp here, matching its declared position as the
                    // fifteenth field.
                    packer.AddValue(request.ConfirmFlag);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only RiskSignNo is read from the answer, with an empty string as the
                    // fallback. It is the only value this call produces for the caller.
                    reply.Response.RiskSignNo = unpacker.GetStr("RiskSignNo", "");
                },
                ExceptionHandler = (ex) =>
                {
                    // Errors are recorded on the reply the same way as for 362703.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// 风险书确认(ufx进行数据库存入风险书编号)
        /// </summary>
        public async Task<Reply<RecordRiskAgreementSignBySignNoResponse>> RecordRiskAgreementSignBySignNo(RecordRiskAgreementSignBySignNoRequest request)
        {
            GetStockAccount(request.ExchangeType);
            // On success, the reply's Response is never written, because the unpacker below reads
            // nothing.
            Reply<RecordRiskAgreementSignBySignNoResponse> reply = new Reply<RecordRiskAgreementSignBySignNoResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362705,
                PackerHandler = (packer) =>
                {
                    // This schema has 22 fields. It matches 362704 except that SignType and
                    // ConfirmFlag are absent, and RiskSignNo appears after EntrustProp.
                    HeaderPacker(packer);
                    packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("UserToken", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AssetProp", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("Version", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ExchangeType", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("StockAccount", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("StockCode", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("EntrustType", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustBs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustProp", T2PackerFieldType.STR, 16000000, 4);
                    // RiskSignNo is the sixteenth declared field, placed just after EntrustProp.
                    // Its value below must occupy the same position.
                    packer.AddField("RiskSignNo", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AccountCode", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AssetNo", T2PackerFieldType.STR, 16000000, 4);
                    PTradeApi.RequestPacker(packer, request);
                    // These 22 values mirror the declarations in order. OpEntrustWay comes first
                    // and AssetNo comes last.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Version);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustType);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    // RiskSignNo is sent between EntrustProp and ClientGuid, matching its declared
                    // position.
                    packer.AddValue(request.RiskSignNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                },
                ExceptionHandler = (ex) =>
                {
                    // With an empty unpacker, whether SetError was called is the only outcome this
                    // method records on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // The reply is returned after Call completes. Its Response is untouched by this
            // method.
            return reply;
        }
    }
}
