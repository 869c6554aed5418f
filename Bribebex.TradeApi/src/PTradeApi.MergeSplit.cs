/*
 * Sends three fund entrusts and one quantity query to a back end as numbered UFX functions on the
 * node held in SysNodeId, and turns each answer into a Reply. Every method follows one pattern:
 * create a Reply, then give a UfxFunction a PackerHandler, an UnPackerHandler and an
 * ExceptionHandler. The PackerHandler declares fields and then appends values in the same order,
 * the UnPackerHandler copies answer values into reply.Response, and the ExceptionHandler records
 * the exception message on the reply. The reply exists before the call so all three handlers write
 * into the same object, which is returned once Call completes.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Submits function 362205 with a fund code and amount, and returns the entrust number read
        /// from the answer. Exceptions that reach the ExceptionHandler are stored on the reply as
        /// its error rather than thrown from this method.
        /// </summary>
        public async Task<Reply<EntrustResponse>> AHFundMerge(AHFundMergeRequest request)
        {
            // The stock account comes from the exchange type rather than from the request. It is
            // resolved once, outside the handler, and the packing closure below captures it.
            string stockAccount = GetStockAccount(request.ExchangeType);

            // The handlers below fill in this object, and it is returned whether or not an error
            // was recorded on it.
            var reply = new Reply<EntrustResponse>();
            // The FunctionNo selects the back-end operation. The handlers run during Call, which
            // is awaited before the reply is returned.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362205,
                PackerHandler = packer =>
                {
                    // Values are matched to fields by position, so the AddValue sequence below
                    // must follow this AddField sequence one for one. Adding, removing or
                    // reordering a field without doing the same to its value moves every later
                    // value into the wrong field.
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station");
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_id");
                    packer.AddField("user_token");
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account");
                    packer.AddField("stock_account");
                    packer.AddField("password");
                    packer.AddField("exchange_type");
                    packer.AddField("stock_code");
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_guid");
                    packer.AddField("client_info");
                    packer.AddField("client_ip");
                    packer.AddField("client_mac");
                    // Of the three entrust calls, only this merge call sends registe_sure_flag;
                    // the split and transfer versions leave it out.
                    packer.AddField("registe_sure_flag", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);

                    // Runs before the request-specific values, just as HeaderPacker runs ahead of
                    // the field declarations.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    // The account resolved from the exchange type, not a request property, fills
                    // the stock_account slot.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only the entrust number is taken from the answer, through the shared
                    // extraction helper; no other answer values are read here.
                    reply.Response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Follows the same steps as AHFundMerge but uses function 362206 and omits the
        /// registe_sure_flag field. The remaining field and value order is identical.
        /// </summary>
        public async Task<Reply<EntrustResponse>> AHFundSplit(AHFundSplitRequest request)
        {
            string stockAccount = GetStockAccount(request.ExchangeType);

            var reply = new Reply<EntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362206,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station");
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_id");
                    packer.AddField("user_token");
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account");
                    packer.AddField("stock_account");
                    packer.AddField("password");
                    packer.AddField("exchange_type");
                    packer.AddField("stock_code");
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_guid");
                    packer.AddField("client_info");
                    packer.AddField("client_ip");
                    packer.AddField("client_mac");
                    // pt_entrust_src comes directly after client_mac here because this call has no
                    // registe_sure_flag field.
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    reply.Response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Function 362207 differs from the split call only by the extra trans_code field, which
        /// sits between stock_code and entrust_amount.
        /// </summary>
        public async Task<Reply<EntrustResponse>> AHFundTrans(AHFundTransRequest request)
        {
            string stockAccount = GetStockAccount(request.ExchangeType);

            var reply = new Reply<EntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362207,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station");
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_id");
                    packer.AddField("user_token");
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account");
                    packer.AddField("stock_account");
                    packer.AddField("password");
                    packer.AddField("exchange_type");
                    packer.AddField("stock_code");
                    // trans_code is declared here, between stock_code and entrust_amount, so its
                    // value has to take the matching position in the list below.
                    packer.AddField("trans_code");
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_guid");
                    packer.AddField("client_info");
                    packer.AddField("client_ip");
                    packer.AddField("client_mac");
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // This value must stay between StockCode and EntrustAmount to line up with
                    // trans_code in the declarations.
                    packer.AddValue(request.TransCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    reply.Response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Queries a maximum quantity for a fund code through function 362230. Unlike the three
        /// entrust methods, it takes the stock account straight from the request and reads two
        /// integer columns from the answer by index.
        /// </summary>
        public async Task<Reply<LOFMergeSplitAmountQryResponse>> QueryLOFMergeSplitAmount(LOFMergeSplitAmountQryRequest request)
        {
            // The account is used as given, with no lookup by exchange type, so whatever the
            // request holds is sent unchanged.
            string stockAccount = request.StockAccount;

            var reply = new Reply<LOFMergeSplitAmountQryResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362230,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    // The field order here differs from the entrust calls: client_id comes before
                    // op_station, and password and stock_account come ahead of fund_account. The
                    // value list below follows this order, not theirs.
                    packer.AddField("client_id");
                    packer.AddField("op_station");
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("user_token");
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("password");
                    packer.AddField("stock_account");
                    packer.AddField("fund_account");
                    packer.AddField("exchange_type");
                    packer.AddField("stock_code");
                    // This field is filled from request.EntrustBS; the wire name and the property
                    // name differ.
                    packer.AddField("lof_entrust_bs", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid");
                    packer.AddField("client_info");
                    packer.AddField("client_ip");
                    packer.AddField("client_mac");

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);

                    // The account value goes here, after Password, because stock_account is
                    // declared right after password in this call.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // This value fills the lof_entrust_bs slot, which sits between stock_code and
                    // client_guid in the declarations.
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // The shared common-reply parsing runs before the indexed reads. None of the
                    // three entrust methods calls it.
                    ParseCommonReply(reply, unpacker);
                    // Columns are read by position: index 0 becomes the entrust number and index 1
                    // the maximum quantity. If the answer's columns were reordered, each property
                    // would receive a different value.
                    reply.Response.EntrustNo = unpacker.GetIntByIndex(0);
                    reply.Response.MaxQty = unpacker.GetIntByIndex(1);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // Returned after Call completes, holding whatever the unpacking or exception handler
            // wrote into it.
            return reply;
        }

    }
}
