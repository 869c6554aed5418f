/*
 * Sends three numbered requests, 362706, 362707 and 362708, through UfxFunction and wraps each
 * outcome in a Reply. Every method follows the same path. Its packer handler calls HeaderPacker,
 * declares a column list, calls RequestPacker, then adds request values in the same positional
 * order as the columns. Its unpacker handler copies result rows onto the reply, and its exception
 * handler records a failure as an error message on that reply instead of letting it propagate. The
 * reply is created before the call and captured by the handlers, so whatever they write is what
 * the method returns.
 */
#pragma warning disable 1591

using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using FieldNameTable;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 风险协议文件查询(362706)
        /// <summary>
        /// 风险协议文件查询(362706)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<RiskAgreementFileGetResponse>> FundAgreementFileGet(RiskAgreementFileGetRequest request)
        {
            GetStockAccount(request.ExchangeType);
            // Declared outside the lambda and assigned inside the unpacker; nothing reads it after
            // Call returns.
            RiskAgreementFileGetResponse response;
            // Created before the UfxFunction so both the unpacker and the exception handler can
            // write into the same object the method returns.
            Reply<RiskAgreementFileGetResponse> reply = new Reply<RiskAgreementFileGetResponse>();

            // The object initializer attaches all three handlers before Call is awaited, and
            // FunctionNo selects which numbered function the packed request is sent to.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362706,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // Columns are declared first and values later, and AddValue takes no name, so
                    // values pair with columns purely by position: the third column here, from
                    // FieldNames.Get(1690) with type I, receives the third value added, BranchNo.
                    // Every column passes the same two trailing arguments, 16000000 and 4.
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.S, 16000000, 4);
                    // Columns given by literal name instead of a FieldNames lookup still count in
                    // the positional pairing like the others.
                    packer.AddField("fund_account", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(4210), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(1712), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8686), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8712), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8418), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8440), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(612), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(4240), T2PackerFieldType.S, 16000000, 4);

                    // RequestPacker runs after all columns are declared and before the first
                    // AddValue, and the 17 values below line up one for one with the 17 columns
                    // above.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Fields are written onto the Response object the reply already holds, so the
                    // outer variable is only an alias for it. There is no IsEOF/Next loop here, so
                    // only the row the unpacker currently points at is read, and every value,
                    // att_size included, is taken as a string.
                    response = reply.Response;
                    response.ProId = unpacker.GetStr("pro_id");
                    response.TypeId = unpacker.GetStr("type_id");
                    response.TypeName = unpacker.GetStr("type_name");
                    response.AttId = unpacker.GetStr("att_id");
                    response.RiskSignUrl = unpacker.GetStr("risk_sign_url");
                    response.AttSize = unpacker.GetStr("att_size");
                    response.AttTit = unpacker.GetStr("att_tit");
                    response.Version = unpacker.GetStr("version");
                    response.SignType = unpacker.GetStr("sign_type");
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the message is kept and the exception is not rethrown here, so callers
                    // must inspect the reply for an error rather than catch one.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // Returned after the awaited call, whether the unpacker filled it or the exception
            // handler marked it as failed.
            return reply;
        }
        #endregion


        #region 跨市场转账前查询可转金额(362707)
        /// <summary>
        /// 跨市场转账前查询可转金额(362707)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<TransferCapitalQryResponse>> QueryTransferCapital(TransferCapitalQryRequest request)
        {
            Reply<TransferCapitalQryResponse> reply = new Reply<TransferCapitalQryResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362707,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Same positional rule as 362706 but with twelve columns and no exchange,
                    // stock, account-code or asset-number columns; because the 1690 field is
                    // declared first here, BranchNo is the first value added to match it.
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField(FieldNames.Get(8686), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8712), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8418), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8440), T2PackerFieldType.S, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);

                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the list the reply already exposes as Result rather
                    // than to a new list. When the result has no rows, IsEOF is already true,
                    // nothing is added and the reply still returns without an error.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // Each row becomes its own response object, reading fund_account and
                        // exchange_type as strings, node_id as an int and rate as a double; two
                        // rows give two entries in the order received.
                        var response = new TransferCapitalQryResponse()
                        {
                            FundAccount = unpacker.GetStr("fund_account"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            NodeID = unpacker.GetInt("node_id"),
                            Rate = unpacker.GetDouble("rate")
                        };
                        list.Add(response);
                        // Advancing the cursor is what lets the loop reach IsEOF; without it the
                        // same row would be added forever.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }
        #endregion

        #region 跨市场操作保存(362708)
        /// <summary>
        /// 跨市场操作保存(362708)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<TransferCapitalUpdateResponse>> UpdateTransferCapital(TransferCapitalUpdateRequest request)
        {
            Reply<TransferCapitalUpdateResponse> reply = new Reply<TransferCapitalUpdateResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362708,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // The first twelve columns repeat those of 362707 in the same order, so the
                    // first twelve values below match the earlier method line for line.
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.C, 16000000, 4);
                    packer.AddField(FieldNames.Get(8686), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8712), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8418), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(FieldNames.Get(8440), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("node_id1", T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("node_id2", T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("rate1", T2PackerFieldType.D, 16000000, 4);
                    packer.AddField("rate2", T2PackerFieldType.D, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // The four trailing values match the four trailing columns: NodeID1 to
                    // node_id1, NodeID2 to node_id2, Rate1 to rate1 and Rate2 to rate2; swapping
                    // any two of these AddValue lines would send, for example, NodeID2 under
                    // node_id1.
                    packer.AddValue(request.NodeID1);
                    packer.AddValue(request.NodeID2);
                    packer.AddValue(request.Rate1);
                    packer.AddValue(request.Rate2);
                },
                UnPackerHandler = unpacker => { },
                ExceptionHandler = ex =>
                {
                    // The unpacker for 362708 reads nothing, so this handler is the only code in
                    // the method that changes the reply after it is created.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // Carries no result data, so a reply with no error set is the only sign that the
            // update call completed.
            return reply;
        }
        #endregion
    }
}
