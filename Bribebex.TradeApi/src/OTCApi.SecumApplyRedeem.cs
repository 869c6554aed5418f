/*
 * Sends subscription, redemption, withdrawal and fund-switch requests to a back-end service
 * through UfxFunction and turns each answer into a Reply. Every method follows the same sequence:
 * create a UfxFunction on SysNodeId, set a function number, attach a packer handler that declares
 * the request fields and then adds their values, attach an unpacker handler that copies result
 * fields into reply.Response, attach an exception handler that stores the exception message on the
 * same reply, then await Call and return the reply. The handlers close over the reply created
 * inside the method, so that reply is the one object shared by them and the caller.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;


namespace Bribebex.TradeApi
{
   public partial class OTCApi : IOTCApi
    {
        #region 申购
        /// <summary>
        /// Subscribes to a product: packs the shared account and session fields plus product code,
        /// amount and exceedflag, calls function 362940, and returns a Reply whose Response holds
        /// init_date, serial_no and the allotno string from the answer, or whose error carries an
        /// exception message.
        /// </summary>
        public async Task<Reply<SecumEntrustResponse>> SecumApply(SecumApplyRequest request)
        {
            // Each invocation builds its own UfxFunction, so no packer, handler or reply state
            // carries over between calls.
            var func = new UfxFunction(SysNodeId);
            func.FunctionNo = 362940;

            // Every field is declared with AddField before any value is added, and the values then
            // follow in exactly the same order, since values are matched to fields by position.
            // Adding, removing or moving a field means making the matching change in the value
            // list below.
            func.PackerHandler = packer =>
            {
                // The fields from op_entrust_way through asset_no are declared identically in
                // every method of this file; only what follows them differs.
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);

                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("prodta_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("prod_code", T2PackerFieldType.String, 16000000, 4);
                // amount is declared with the String type here, unlike the Double used by
                // redemption, and its value comes from request.EntrustBalance below.
                packer.AddField("amount", T2PackerFieldType.String, 16000000, 4);

                packer.AddField("exceedflag", T2PackerFieldType.Char, 16000000, 4);


                // Values start here, in declaration order: for example branch_no was the third
                // field declared, so BranchNo must be the third value added.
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

                packer.AddValue(request.Exceedflag);

            };

            // The reply is created before Call so the unpacker and exception handlers, which
            // capture it, write into the same object that is returned.
            var reply = new Reply<SecumEntrustResponse>();
            func.UnPackerHandler = unpacker =>
            {

                // Fields are read by name, so their order here does not matter; only these three
                // values are copied from the answer.
                var response = reply.Response;
                response.InitDate = unpacker.GetInt("init_date");
                response.SerialNo = unpacker.GetInt("serial_no");
                response.AllotNo = unpacker.GetStr("allotno");

            };

            // Only the exception message is kept on the reply; the exception's type and stack
            // trace are not stored.
            func.ExceptionHandler = ex => reply.SetError(ex.Message);
            // Awaiting Call before returning means the caller does not receive the reply until the
            // call has finished.
            await func.Call();
            return reply;
        }
        #endregion


        #region 赎回
        /// <summary>
        /// Redeems a product: same shared fields as subscription, but amount is declared Double and
        /// filled from request.Amount; calls function 362941 and reads init_date, serial_no and
        /// allot_no into the same SecumEntrustResponse type that subscription returns.
        /// </summary>
        public async Task<Reply<SecumEntrustResponse>> SecumRedeem(SecumRedeemRequest request)
        {
            var func = new UfxFunction(SysNodeId);

            func.FunctionNo = 362941;

            func.PackerHandler = packer =>
            {
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);

                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("prodta_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("prod_code", T2PackerFieldType.String, 16000000, 4);
                // Declared Double here with request.Amount as its value; if either the declared
                // type or the request property changes, keep the two consistent.
                packer.AddField("amount", T2PackerFieldType.Double, 16000000, 4);

                packer.AddField("exceedflag", T2PackerFieldType.Char, 16000000, 4);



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
                // Amount is the sixteenth value, matching amount as the sixteenth declared field,
                // with Exceedflag following as the seventeenth.
                packer.AddValue(request.Amount);

                packer.AddValue(request.Exceedflag);

            };

            // As in subscription, this reply is shared by both handlers below and is the object
            // returned after Call.
            var reply = new Reply<SecumEntrustResponse>();
            func.UnPackerHandler = unpacker =>
            {

                var response = reply.Response;
                response.InitDate = unpacker.GetInt("init_date");
                response.SerialNo = unpacker.GetInt("serial_no");
                response.AllotNo = unpacker.GetStr("allot_no");
            };
            // Failures end up as an error message on the reply, the same way as in the other three
            // methods.
            func.ExceptionHandler = ex => reply.SetError(ex.Message);


            await func.Call();


            return reply;
        }
        #endregion


        #region 撤销申请
        /// <summary>
        /// Withdraws an earlier application: sends no product, amount or exceedflag fields, only
        /// the shared account and session fields plus allot_no from request.AllotNo, calls function
        /// 362942, and returns a SecumWithdrawResponse filled from init_date, serial_no and
        /// allotno_out.
        /// </summary>
        public async Task<Reply<SecumWithdrawResponse>> SecumWithdraw(SecumWithdrawRequest request)
        {
            var func = new UfxFunction(SysNodeId);

            func.FunctionNo = 362942;

            func.PackerHandler = packer =>
            {
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);

                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                // allot_no is the only field beyond the shared ones, so it pairs with the
                // fourteenth value, request.AllotNo.
                packer.AddField("allot_no", T2PackerFieldType.String, 16000000, 4);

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
                packer.AddValue(request.AllotNo);

            };

            // The reply type here is SecumWithdrawResponse, not the SecumEntrustResponse used by
            // the other methods, because the answer carries allotno_out instead of an allot number
            // field.
            var reply = new Reply<SecumWithdrawResponse>();
            func.UnPackerHandler = unpacker =>
            {

                var response = reply.Response;
                response.InitDate = unpacker.GetInt("init_date");
                response.SerialNo = unpacker.GetInt("serial_no");
                // allotno_out from the answer is stored in AllotnoOut; the other two values are
                // read the same way as in the other methods.
                response.AllotnoOut = unpacker.GetStr("allotno_out");

            };

            func.ExceptionHandler = ex => reply.SetError(ex.Message);

            await func.Call();


            return reply;
        }
        #endregion


        #region 基金转换
        /// <summary>
        /// Switches from one product to another: adds switch_prod_code and a Double trans_amount
        /// after prod_code, calls function 362943, and returns init_date, serial_no and allot_no in
        /// a SecumEntrustResponse.
        /// </summary>
        public async Task<Reply<SecumEntrustResponse>> SecumExchange(SecumExchangeRequest request)
        {
            var func = new UfxFunction(SysNodeId);
            func.FunctionNo = 362943;

            func.PackerHandler = packer =>
            {
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);

                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("prodta_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("prod_code", T2PackerFieldType.String, 16000000, 4);
                // switch_prod_code sits between prod_code and trans_amount, so the values below
                // must follow the same order: ProdCode, SwitchProdCode, TransAmount.
                packer.AddField("switch_prod_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("trans_amount", T2PackerFieldType.Double, 16000000, 4);

                // exceedflag is declared last, after the amount field, in each of the three
                // methods that send it.
                packer.AddField("exceedflag", T2PackerFieldType.Char, 16000000, 4);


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
                // TransAmount is the seventeenth value and Exceedflag the eighteenth, matching the
                // eighteen fields declared above.
                packer.AddValue(request.TransAmount);

                packer.AddValue(request.Exceedflag);

            };

            // Shared by the unpacker and exception handlers below; both write into this object,
            // which is what the caller receives.
            var reply = new Reply<SecumEntrustResponse>();
            func.UnPackerHandler = unpacker =>
            {

                var response = reply.Response;
                response.InitDate = unpacker.GetInt("init_date");
                response.SerialNo = unpacker.GetInt("serial_no");
                response.AllotNo = unpacker.GetStr("allot_no");

            };

            func.ExceptionHandler = ex => reply.SetError(ex.Message);
            // Call runs with the handlers set above; the reply is returned afterwards whether it
            // was filled from the answer or given an error message.
            await func.Call();
            return reply;
        }
        #endregion
    }
}
