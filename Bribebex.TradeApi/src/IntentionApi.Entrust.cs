/*
 * Wraps five remote calls, each an async method that builds a UfxFunction on the shared
 * dataHandler, gives it its own function number from 363100 to 363104, and awaits Call. Each
 * PackerHandler first declares the outgoing field names and types, then appends the request's
 * values in that same order. Each UnPackerHandler copies named fields from the answer into
 * reply.Response, and each ExceptionHandler records the exception message on the same reply with
 * SetError. Every method returns its Reply object, so callers read success or error from it rather
 * than catching exceptions here.
 */
using System;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        /// <summary>
        /// Sends the request under function 363100 and fills the reply with the order_id from the
        /// answer. The request's properties are read only inside the packer lambda, so their values
        /// are taken when that lambda runs during Call, not when this method is entered.
        /// </summary>
        public async Task<Reply<IntentionEntrustResponse>> IntentionEntrustAsync(IntentionEntrustRequest request)
        {
            // Created before the call so that the unpacker and exception lambdas, which both
            // capture it, write into the same object that this method returns.
            Reply<IntentionEntrustResponse> reply = new Reply<IntentionEntrustResponse>();
            // The object initializer sets FunctionNo and all three handlers before Call is invoked
            // on the finished instance. Because Call is awaited, the return below runs only after
            // the task that Call returns has completed.
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363100,
                PackerHandler = packer =>
                {
                    // Fifteen fields are declared here and fifteen values are appended below.
                    // AddValue takes no field name, so each value is paired with a field only by
                    // position. Adding, removing or reordering a field means making the same
                    // change in both lists, or every later value lands under the wrong name. The
                    // trailing 16000000 and 4 arguments are identical on every field in this file.
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_guid", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("order_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Long, 16000000, 4);

                    // Values follow the AddField order above one for one, from op_entrust_way in
                    // first place to pt_entrust_src in fifteenth.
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
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.OrderId);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only order_id is copied from the answer into the response, with an empty
                    // default passed to GetStr. No other returned field is read.
                    reply.Response.OrderId = unpacker.GetStr("order_id", "");
                },
                ExceptionHandler = ex =>
                {
                    // Converts a failure into data on the reply: the exception's message goes to
                    // SetError, and nothing is rethrown from this lambda.
                    reply.SetError(ex.Message);
                    return;
                }
            }.Call();

            // Returned whichever handler wrote to it. Callers should check the error recorded by
            // SetError before relying on Response.OrderId.
            return reply;
        }

        /// <summary>
        /// Sends function 363101 with the same fifteen field names as the entrust call, including
        /// request.OrderId, and reads back an order_id in the same way.
        /// </summary>
        public async Task<Reply<IntentionWithdrawResponse>> IntentionWithdrawAsync(IntentionWithdrawRequest request)
        {
            Reply<IntentionWithdrawResponse> reply = new Reply<IntentionWithdrawResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363101,
                PackerHandler = packer =>
                {
                    // The names match IntentionEntrustAsync, but this list carries its own types.
                    // Here op_entrust_way and asset_prop are Char, branch_no and pt_entrust_src
                    // are Int, and stock_account is String, whereas the entrust call declares them
                    // differently. A field list copied between methods therefore needs each type
                    // checked.
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("order_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);

                    // Appended in the declaration order above. OrderId is the fourteenth value,
                    // just before PtEntrustSrc, to match order_id's position in the field list.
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
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.OrderId);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads order_id from the answer into the response, exactly as the entrust
                    // call does.
                    reply.Response.OrderId = unpacker.GetStr("order_id", "");
                },
                ExceptionHandler = ex =>
                {
                    // Same error path as the other methods: the message is stored on this method's
                    // reply.
                    reply.SetError(ex.Message);
                    return;
                }
            }.Call();

            // The reply carries either the order_id or the recorded error message.
            return reply;
        }

        /// <summary>
        /// Function 363102 adds seat_no, business_id and agree_flag to the common fields. It is the
        /// only method here that reads error_no and error_info; the other four read order_id.
        /// </summary>
        public async Task<Reply<IntentionOfferConfirmResponse>> IntentionOfferConfirmAsync(IntentionOfferConfirmRequest request)
        {
            Reply<IntentionOfferConfirmResponse> reply = new Reply<IntentionOfferConfirmResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363102,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    // seat_no sits between stock_account and order_id, and business_id and
                    // agree_flag follow order_id. The value list places SeatNo, OrderId,
                    // BusinessId and AgreeFlag at those same positions, eighteen entries in all.
                    packer.AddField("seat_no", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("order_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("business_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    // agree_flag is declared as Char. pt_entrust_src stays the last field here, as
                    // it does in every list in this file.
                    packer.AddField("agree_flag", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);

                    // Eighteen values in the same sequence as the eighteen AddField calls. A value
                    // inserted at the wrong position shifts every value after it onto the wrong
                    // field.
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
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.SeatNo);
                    packer.AddValue(request.OrderId);
                    packer.AddValue(request.BusinessId);
                    packer.AddValue(request.AgreeFlag);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // error_no and error_info are stored on the response object itself, separate
                    // from the message the ExceptionHandler records with SetError. A caller
                    // therefore checks two places: the reply's error for exceptions, and ErrorNo
                    // and ErrorInfo for what the answer reported.
                    IntentionOfferConfirmResponse resp = reply.Response;
                    // Read as an integer with 0 passed as the default. error_info below is read as
                    // a string with an empty default.
                    resp.ErrorNo = unpacker.GetInt("error_no", 0);
                    resp.ErrorInfo = unpacker.GetStr("error_info", "");

                },
                ExceptionHandler = ex =>
                {
                    // Exceptions still go through SetError, not into resp.ErrorNo or
                    // resp.ErrorInfo.
                    reply.SetError(ex.Message);
                    return;
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Function 363103 sends the common fields plus contract_no_s, seat_no, business_type,
        /// recover_date, entrust_amount, entrust_term and entrust_rate, twenty-one fields in all,
        /// and reads back order_id.
        /// </summary>
        public async Task<Reply<IntentionExtendEntrustResponse>> IntentionExtendEntrustAsync(IntentionExtendEntrustRequest request)
        {
            Reply<IntentionExtendEntrustResponse> reply = new Reply<IntentionExtendEntrustResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363103,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    // The fields from contract_no_s through entrust_rate occur only in this call.
                    // Their order here fixes the order of ContractNoS through EntrustRate in the
                    // value list below.
                    packer.AddField("contract_no_s", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("seat_no", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("business_type", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("recover_date", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_term", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    // entrust_rate is the only Double declared in this file. recover_date,
                    // entrust_amount and entrust_term are declared as Int.
                    packer.AddField("entrust_rate", TORREBEX.Communication.T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);

                    // Twenty-one values mirror the twenty-one declarations. RecoverDate,
                    // EntrustAmount, EntrustTerm and EntrustRate must stay in that relative order
                    // to land on their matching fields.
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
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.ContractNoS);
                    packer.AddValue(request.SeatNo);
                    packer.AddValue(request.BusinessType);
                    packer.AddValue(request.RecoverDate);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustTerm);
                    packer.AddValue(request.EntrustRate);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only order_id is read back, with the same empty default as in the entrust
                    // and withdraw calls.
                    reply.Response.OrderId = unpacker.GetStr("order_id", "");
                },
                ExceptionHandler = ex =>
                {
                    // Records the exception message on this method's reply.
                    reply.SetError(ex.Message);
                    return;
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Function 363104 packs seventeen fields, with seat_no and batch_no placed after order_id,
        /// and reads order_id from the answer.
        /// </summary>
        public async Task<Reply<IntentionExtendWithdrawResponse>> IntentionExtendWithdrawAsync(IntentionExtendWithdrawRequest request)
        {
            Reply<IntentionExtendWithdrawResponse> reply = new Reply<IntentionExtendWithdrawResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363104,
                PackerHandler = packer =>
                {
                    // Types here follow IntentionEntrustAsync, not the three methods in between.
                    // op_entrust_way is String; branch_no and pt_entrust_src are Long; asset_prop
                    // is Int; stock_account is Char.
                    packer.AddField("op_entrust_way", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", TORREBEX.Communication.T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_guid", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    // order_id is declared Long in this outgoing list, while the unpacker below
                    // reads the answer's order_id with GetStr. The request side and response side
                    // are typed independently. seat_no is declared Char here but String in the two
                    // other methods that send it.
                    packer.AddField("order_id", TORREBEX.Communication.T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("seat_no", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("batch_no", TORREBEX.Communication.T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("pt_entrust_src", TORREBEX.Communication.T2PackerFieldType.Long, 16000000, 4);

                    // Seventeen values in declaration order. OrderId, SeatNo and BatchNo come in
                    // that sequence, so swapping seat_no and batch_no in only one of the two lists
                    // would send each value under the other's name and type.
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
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.OrderId);
                    packer.AddValue(request.SeatNo);
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Copies the answer's order_id into the response, the same way as the other
                    // order_id readers.
                    reply.Response.OrderId = unpacker.GetStr("order_id", "");
                },
                ExceptionHandler = ex =>
                {
                    // Same failure handling as the other four methods: the message goes onto this
                    // reply.
                    reply.SetError(ex.Message);
                    return;
                }
            }.Call();
            // Returned on both the success path and the exception path; the caller tells them
            // apart by the error set through SetError.
            return reply;

        }
    }
}
