/*
 * Sends two requests to a trading back end, a password change and a futures order, as UFX function
 * calls built on the class's shared Transport and SysNodeId. Each method creates an empty Reply
 * and configures a UfxFunction with a function number and a packer delegate. It then awaits Call
 * and returns that Reply. The packer delegate first declares every field, using the code returned
 * by GetT2FieldCode and a T2 wire type. It then adds the request's values in the same order, so
 * the declaration list and the value list must stay aligned. Only ModifyPwd sets an exception
 * handler, which records the error on the Reply.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {

        /// <summary>
        /// Packs ten fields under function number 331101 and returns the Reply created before the
        /// call.
        /// </summary>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            // Created before the call so that the exception handler can write to it from inside
            // the delegate.
            var reply = new Reply<ModifyPwdResponse>();
            // The object initializer sets the function number and handlers before Call is awaited,
            // so they are in place when the request is built.
            await new UfxFunction(Transport, SysNodeId)
            {
                FunctionNo = 331101,
                PackerHandler = delegate (IT2Packer packer)
                {
                    // Field codes here are looked up by property name with GetT2FieldCode on
                    // ModifyPwdResponse. Each name string must be one that lookup recognises for
                    // that type.
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("BranchNo"), T2PackerFieldType.Int);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("OpEntrustWay"), T2PackerFieldType.Char);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("OpStation"), T2PackerFieldType.Str);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("ClientId"), T2PackerFieldType.Str);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("FundAccount"), T2PackerFieldType.Str);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("Password"), T2PackerFieldType.Str);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("PasswordType"), T2PackerFieldType.Char);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("UserToken"), T2PackerFieldType.Str);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("AssetProp"), T2PackerFieldType.Char);
                    packer.AddField(typeof(ModifyPwdResponse).GetT2FieldCode("NewPassword"), T2PackerFieldType.Str);

                    // Values are added one per declared field, in the same order as the AddField
                    // calls above. Adding, removing or moving a field means changing both lists at
                    // the same position.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.NewPassword);
                },
                ExceptionHandler = delegate (Exception ex)
                {
                    // Only the exception's message is kept, so the caller sees the failure through
                    // the returned Reply and not through the exception object.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned after the awaited Call finishes, carrying whatever error the handler set.
            return reply;
        }

        /// <summary>
        /// Sends an order under function number 301107 with 24 declared fields and 24 matching
        /// values, then returns the Reply created here.
        /// </summary>
        public async Task<Reply<FutuEntrustResponse>> Entrust(FutuEntrustRequest request)
        {
            var reply = new Reply<FutuEntrustResponse>();
            // Uses the same Transport and SysNodeId as ModifyPwd, so both calls go through the
            // same connection settings of this instance.
            await new UfxFunction(Transport, SysNodeId)
            {
                FunctionNo = 301107,
                PackerHandler = delegate (IT2Packer packer)
                {
                    // Here the codes come from FutuEntrustRequest, and the order starts with
                    // OpEntrustWay and OpStation before BranchNo, unlike ModifyPwd. The value list
                    // below follows this order, not ModifyPwd's.
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("OpEntrustWay"), T2PackerFieldType.Char);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("OpStation"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("BranchNo"), T2PackerFieldType.Int);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("ClientId"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("FundAccount"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("Password"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("UserToken"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("AssetProp"), T2PackerFieldType.Char);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("ExchangeType"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("FuturesAccount"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("ContractCode"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("EntrustBS"), T2PackerFieldType.Char);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("FuturesDirection"), T2PackerFieldType.Char);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("HedgeType"), T2PackerFieldType.Char);
                    // EntrustAmount is declared as Int and EntrustPrice as Double. The other order
                    // fields are Char or Str, including FexMinVolume, which is sent as a string.
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("EntrustAmount"), T2PackerFieldType.Int);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("EntrustPrice"), T2PackerFieldType.Double);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("EntrustProp"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("TimeCondition"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("VolumeCondition"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("FexMinVolume"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("OrderRef"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("AccountCode"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("AssetNo"), T2PackerFieldType.Str);
                    packer.AddField(typeof(FutuEntrustRequest).GetT2FieldCode("CombiNo"), T2PackerFieldType.Str);

                    // Matches the 24 declarations one to one. For example, the twelfth value,
                    // EntrustBS, fills the twelfth field, which is also EntrustBS, declared as
                    // Char.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FuturesAccount);
                    packer.AddValue(request.ContractCode);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.FuturesDirection);
                    packer.AddValue(request.HedgeType);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.TimeCondition);
                    packer.AddValue(request.VolumeCondition);
                    packer.AddValue(request.FexMinVolume);
                    packer.AddValue(request.OrderRef);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.CombiNo);
                },
                
            }.Call();
            // Returned once the awaited Call completes. No exception handler is configured for
            // this call.
            return reply;

        }

    }
}
