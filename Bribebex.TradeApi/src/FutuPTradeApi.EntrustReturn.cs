/*
 * Turns pushed order and trade packets into response objects, and sends settlement-confirmation
 * and order-placement requests through UfxFunction. The two decoders take an unpacker from
 * UcfContext.T2 for the byte array and fill a response only when the unpacker is not empty. They
 * hand the unpacker back to UcfContext.T2 before returning, so a caller receives null for an empty
 * packet. The three events add to and remove from handler fields of the partial class. SendEntrust
 * builds an order record from its request plus the reply and passes it to the entrust-return
 * handler.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using TORREBEX.Communication;
using Bribebex.WPF.Core;
using Bribebex.Core;
using System.Runtime.CompilerServices;
using Bribebex.Debug;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{    
    /// <summary>
    /// 期货P易交易接口
    /// </summary>
    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {   
        
        /// <summary>
        /// 报单应答回调函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FutuQryEntrustResponse OnEntrustReturn(Byte[] data)
        {            
            // Stays null when the packet unpacks empty, so callers of OnEntrustReturn must check
            // for null before using the result.
            FutuQryEntrustResponse rspData = null;
            //创建解包器
            var unpacker = UcfContext.T2.GetT2UnPacker(data);
            // Only a non-empty unpacker is read; an empty one skips straight to the release below.
            if (!unpacker.IsEmpty)
            {
                // The second argument of each getter is the fallback passed to the unpacker;
                // EntrustNo, EntrustPrice and EntrustStatus are read without one. OrderRef is read
                // from the same entrust_no key as EntrustNo, so both hold the same text.
                // TimeCondition and VolumeCondition come from entrust_type and ifd_source with 3
                // as fallback, and FexMinVolume comes from deposit_ratio.
                rspData = new FutuQryEntrustResponse()
                {
                    HSFlag=true,
                    ExchangeType= unpacker.GetStr("exchange_type", ""),//, // 交易所类型代码
                    ContractCode= unpacker.GetStr("contract_code", ""),//, // 合约代码
                    EntrustNo = unpacker.GetStr("entrust_no"),//, // 委托编号
                    HedgeType = unpacker.GetChar("hedge_type", '0'),//, // 投保标志
                    EntrustBS = unpacker.GetChar("entrust_bs", '0'),//, // 买卖方向
                    FuturesDirection = unpacker.GetChar("futures_direction", '0'),//, // 开平类型
                    EntrustAmount = unpacker.GetInt("entrust_amount", 0),//, // 委托数量
                    EntrustPrice = unpacker.GetDouble("entrust_price"),//, // 委托价格
                    EntrustStatus = unpacker.GetChar("entrust_status"),//, // 委托状态
                    BusinessAmount = unpacker.GetInt("business_amount", 0),//, // 成交数量
                    EntrustTime = unpacker.GetStr("entrust_time", ""),//, // 委托时间
                    OrderRef = unpacker.GetStr("entrust_no", ""),//, // 委托编号
                    AccountCode = unpacker.GetStr("account_code", ""),//, // 交易编码
                    TimeCondition = unpacker.GetInt("entrust_type",3),//, // 委托类型
                    VolumeCondition = unpacker.GetInt("ifd_source",3),//, // 委托来源
                    FexMinVolume = unpacker.GetInt("deposit_ratio",0),//, // 最小量
            };
            }
            // Runs on both the empty and the filled path, so the unpacker taken from UcfContext.T2
            // is handed back before the result is returned.
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            return rspData;
        }

        /// <summary>
        /// 成交回报函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FutuQryDealResponse OnDealReturn(byte[] data)
        {            
            // Null is the result for an empty packet, the same contract as OnEntrustReturn.
            FutuQryDealResponse rspData = null;
            //创建解包器
            var unpacker = UcfContext.T2.GetT2UnPacker(data);
            // Same emptiness gate as the order decoder; nothing is read from an empty unpacker.
            if (!unpacker.IsEmpty)
            {
                // BusinessId is taken from serial_no, and BusinessTime is read as an integer from
                // busi_time with 0 as fallback, unlike EntrustTime, which OnEntrustReturn reads as
                // a string. The last three fields use the same keys and fallbacks as in
                // OnEntrustReturn.
                rspData = new FutuQryDealResponse()
                {
                    HSFlag = true,
                    ExchangeType = unpacker.GetStr("exchange_type", ""),//, //	交易所类型代码
                    ContractCode = unpacker.GetStr("contract_code", ""),//, //	合约代码
                    BusinessId = unpacker.GetStr("serial_no", ""),//, //	序列号
                    HedgeType = unpacker.GetChar("hedge_type", '0'),//, //	投保标志
                    EntrustBS = unpacker.GetChar("entrust_bs", '0'),//, //	买卖方向
                    FuturesDirection = unpacker.GetChar("futures_direction", '0'),//, //	开平类型
                    BusinessPrice = unpacker.GetDouble("business_price", 0d),//, //	成交价格
                    BusinessAmount = unpacker.GetInt("business_amount", 0),//, //	成交数量
                    EntrustNo = unpacker.GetStr("entrust_no"),//, //	委托编号
                    BusinessTime = unpacker.GetInt("busi_time", 0),//, //	成交时间
                    EntrustStatus = unpacker.GetChar("entrust_status", '0'),//, //	委托状态
                    AccountCode = unpacker.GetStr("account_code", ""),//, //	交易编码
                    TimeCondition = unpacker.GetInt("entrust_type",3),//, // 委托类型
                    VolumeCondition = unpacker.GetInt("ifd_source",3),//, // 委托来源
                    FexMinVolume = unpacker.GetInt("deposit_ratio",0),//, // 最小量
                };
            }
            // The unpacker is released whether or not a response was built.
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            return rspData;
        }
        /// <summary>
        /// 报单回报。
        /// </summary>
        public event FutuEntrustReturnEventHandler EntrustReturn
        {
            // Handlers are combined into entrustReturnHandler with delegate +=, so adding the same
            // handler twice makes it run twice per order record, and one remove takes out one
            // copy.
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { entrustReturnHandler += value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { entrustReturnHandler -= value; }
        }
        /// <summary>
        /// 成交回报。
        /// </summary>
        public event FutuDealReturnEventHandler DealReturn
        {
            // Same add and remove pattern, backed by dealReturnHandler.
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { dealReturnHandler += value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { dealReturnHandler -= value; }
        }
        
        /// <summary>
        /// 出错回报。
        /// </summary>
        public event CTPEntrustErrorReturnEventHandler EntrustErrorReturn
        {
            // Backed by entrustErrorReturnHandler; the delegate type here is
            // CTPEntrustErrorReturnEventHandler rather than a Futu type.
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { entrustErrorReturnHandler += value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { entrustErrorReturnHandler -= value; }
        }

        /// <summary>
        /// 结算单确认
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<FutuSettlementConfirmResponse>> ConfirmSettlement(FutuSettlementConfirmRequest request)
        {
            // Created before the call so the ExceptionHandler closure can write an error into it;
            // it is returned once Call has been awaited.
            var reply = new Reply<FutuSettlementConfirmResponse>();
            // No UnPackerHandler is set here, so this method fills no response fields from the
            // reply; only an error can be recorded.
            await new UfxFunction(this.Transport, SysNodeId) { FunctionNo = 362860, PackerHandler = delegate(IT2Packer packer)
            {
                // All eight fields are declared before any value. AddValue takes no field name, so
                // each value pairs with a field by position and both lists must stay in the same
                // order.
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4); // //	委托方式  
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4); // //	站点地址  
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4); // //	营业部代码  
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4); // //	客户账号  
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4); // //	资金帐号  
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4); // //	交易密码  
                packer.AddField("I_token", T2PackerFieldType.String, 16000000, 4); // //	用户标识  
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4); // //	投资者属性  
                // Values follow the field order above, one to one.
                packer.AddValue(request.OpEntrustWay); // 委托方式  
                packer.AddValue(request.OpStation); // 站点地址  
                packer.AddValue(request.BranchNo); // 营业部代码  
                packer.AddValue(request.ClientId); // 客户账号  
                packer.AddValue(request.FundAccount); // 资金帐号  
                packer.AddValue(request.Password); // 交易密码  
                packer.AddValue(request.UserToken); // 用户标识  
                packer.AddValue(request.AssetProp); // 投资者属性  
            }, ExceptionHandler = delegate(Exception ex)
            {
                // Only the exception message is kept on the reply.
                reply.SetError(ex.Message);
            } }.Call();
            return reply;
        }

        /// <summary>
        /// 委托下单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<FutuEntrustResponse>> SendEntrust(FutuEntrustRequest request)
        {
            // Shared by the UnPackerHandler and the ExceptionHandler closures below.
            var reply = new Reply<FutuEntrustResponse>();
            await new UfxFunction(this.Transport, SysNodeId) { FunctionNo = 362450, PackerHandler = delegate(IT2Packer packer)
            {
                // Twenty fields are declared here, and the twenty AddValue calls below must follow
                // the same order.
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4); // //	委托方式  
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4); // //	站点地址  
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4); // //	营业部代码  
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4); // //	客户账号  
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4); // //	资金帐号  
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4); // //	交易密码  
                packer.AddField("I_token", T2PackerFieldType.String, 16000000, 4); // //	用户标识  
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4); // //	投资者属性  
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4); // //	交易所类型代码
                packer.AddField("futures_account", T2PackerFieldType.String, 16000000, 4); // //	交易编码  
                packer.AddField("contract_code", T2PackerFieldType.String, 16000000, 4); // //	合约代码
                packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4); // //	买卖方向
                packer.AddField("futures_direction", T2PackerFieldType.Char, 16000000, 4); // //	开平类型
                packer.AddField("hedge_type", T2PackerFieldType.Char, 16000000, 4); // //	投保标志
                packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4); // //	委托数量
                // The names of this field and of the next two and the asset-unit field are looked
                // up in FieldNameTable rather than written as literals.
                packer.AddField(FieldNameTable.FieldNames.GetString(4306), T2PackerFieldType.Double, 16000000, 4); // //	委托价格
                packer.AddField(FieldNameTable.FieldNames.GetString(1328), T2PackerFieldType.String, 16000000, 4); // //	委托属性
                packer.AddField(FieldNameTable.FieldNames.GetString(2790), T2PackerFieldType.String, 16000000, 4); // //	委托引用
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4); // //	交易编码
                packer.AddField(FieldNameTable.FieldNames.GetString(4240), T2PackerFieldType.String, 16000000, 4); // //	资产单元
                // The first eight values match ConfirmSettlement's; the rest follow the order of
                // the extra fields declared above.
                packer.AddValue(request.OpEntrustWay); // 委托方式  
                packer.AddValue(request.OpStation); // 站点地址  
                packer.AddValue(request.BranchNo); // 营业部代码  
                packer.AddValue(request.ClientId); // 客户账号  
                packer.AddValue(request.FundAccount); // 资金帐号  
                packer.AddValue(request.Password); // 交易密码  
                packer.AddValue(request.UserToken); // 用户标识  
                packer.AddValue(request.AssetProp); // 投资者属性  
                packer.AddValue(request.ExchangeType); // 交易所类型代码
                packer.AddValue(request.FuturesAccount); // 交易编码  
                packer.AddValue(request.ContractCode); // 合约代码
                packer.AddValue(request.EntrustBS); // 买卖方向
                packer.AddValue(request.FuturesDirection); // 开平类型
                packer.AddValue(request.HedgeType); // 投保标志
                packer.AddValue(request.EntrustAmount); // 委托数量
                packer.AddValue(request.EntrustPrice); // 委托价格
                packer.AddValue(request.EntrustProp); // 委托属性
                packer.AddValue(request.OrderRef); // 委托引用
                packer.AddValue(request.AccountCode); // 交易编码
                packer.AddValue(request.AssetNo); // 资产单元
            }, UnPackerHandler = delegate(IT2UnPacker unpacker)
            {
                // Writes into the reply's existing Response object rather than creating one.
                FutuEntrustResponse response = reply.Response;
                response.EntrustNo = unpacker.GetStr("entrust_no");
                response.EntrustTime = unpacker.GetStr("entrust_time", "");
                // The order record copies its values from the request. Only EntrustNo, EntrustTime
                // and EntrustStatus come from the reply, and fields such as BusinessAmount and
                // TimeCondition are left unset.
                FutuQryEntrustResponse entrust = new FutuQryEntrustResponse();
                entrust.HSFlag = true;
                entrust.ExchangeType = request.ExchangeType;
                entrust.ContractCode = request.ContractCode;
                entrust.EntrustNo = response.EntrustNo;
                entrust.HedgeType = request.HedgeType;
                entrust.EntrustBS = request.EntrustBS;
                entrust.FuturesDirection = request.FuturesDirection;
                entrust.EntrustAmount = request.EntrustAmount;
                entrust.EntrustPrice = request.EntrustPrice;
                // '0' is the fallback for a missing status, the same fallback the decoders use for
                // their char fields.
                entrust.EntrustStatus = unpacker.GetChar("entrust_status", '0');
                entrust.EntrustTime = response.EntrustTime;
                entrust.OrderRef = request.OrderRef;
                entrust.AccountCode = request.AccountCode;
                // The null-conditional call skips the handler when nothing is subscribed. When a
                // handler is subscribed, it runs inside the unpack callback, before SendEntrust
                // returns its reply.
                entrustReturnHandler?.Invoke(entrust);
            }, ExceptionHandler = delegate(Exception ex)
            {
                // Failures appear only as a message on the reply, and the entrust-return handler
                // is not raised by this method.
                reply.SetError(ex.Message);
            } }.Call();
            // The reply carries either the entrust number and time or an error message.
            return reply;
        }
    }
}
