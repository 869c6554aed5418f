/*
 * Places two kinds of order entry requests through UfxFunction and turns each answer into an
 * EntrustResponse: function 362200 for SecuEntrustPriceStr and 362209 for SecuprtEntrustPriceStr.
 * Each method resolves a stock account, then declares the request's field layout and appends
 * values in that same order. It then awaits the call and returns the Reply it created. All three
 * handlers write into that one captured Reply: the unpacker fills Response once a risk check
 * passes, while a failed check or an exception only records an error text. On success, each method
 * also builds an EntrustQryResponse from the request and the reply and passes it to
 * UfxCallback.HandleEntrustReply.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// UFX080 委托报盘，功能号 362200。
        /// </summary>
        public async Task<Reply<EntrustResponse>> SecuEntrustPriceStr(EntrustRequest request)
        {
            // The Reply is created before the handlers because they close over it. It is the only
            // channel for results, and it is returned even after a handler has called SetError, so
            // callers learn of failure only from the error recorded on it.
            var reply = new Reply<EntrustResponse>();
            var stockAccount = String.Empty;

            // A non-empty stock account on the request wins; a null or empty one falls back to
            // GetStockAccount for the exchange type. It is resolved before the function is built,
            // so the packer lambda captures the final value.
            if (String.IsNullOrEmpty(request.StockAccount)) {
                stockAccount = this.GetStockAccount(request.ExchangeType);
            } else {
                stockAccount = request.StockAccount;
            }
            
            // The handlers are only assigned here; none of them runs until Call is awaited at the
            // end of the method.
            var function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362200,

                PackerHandler = packer =>
                {
                    // HeaderPacker comes before any field is declared, and RequestPacker comes
                    // after the last declaration but before the first AddValue. Keep both
                    // positions when editing the layout.
                    HeaderPacker(packer);

                    // The 28 declarations from here pair by position with the 28 AddValue calls
                    // below. Adding, removing or swapping a field needs the matching change among
                    // the values, or every later value lands under the wrong field and type.
                    packer.AddField(ufx.V5508, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V5540, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V1690, T2PackerFieldType.sfInt, 16000000, 4);
                    packer.AddField(ufx.V3628, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V1032, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V94, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V142, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V2732, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V1002, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V4210, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V1712, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V456, T2PackerFieldType.sfInt, 16000000, 4);
                    packer.AddField(ufx.V488, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V394, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V1328, T2PackerFieldType.sfString, 16000000, 4);
                    // This one field is declared by a literal name instead of a ufx constant; it
                    // is the sixteenth field and pairs with request.BatchNo.
                    packer.AddField("batch_no", T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8686, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8712, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8418, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8440, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V612, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V4240, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V25404, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V8936, T2PackerFieldType.sfInt, 16000000, 4);
                    packer.AddField(ufx.V14300, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V25442, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V25468, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V25496, T2PackerFieldType.sfChar, 16000000, 4);

                    RequestPacker(packer, request);

                    // Values follow declaration order, so this group of nine matches the first
                    // nine fields.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);

                    // The resolved stockAccount is packed here, never request.StockAccount
                    // directly.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPriceStr);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.BatchNo);

                    //合规授权接口字段
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.AgreementId);
                    //新增会议三个字段
                    packer.AddValue(request.MeetingSeq);
                    packer.AddValue(request.RiskSignNo);
                    packer.AddValue(request.VoteType);
                },

                UnPackerHandler = unpacker =>
                {
                    string errorInfo;
                    // The check is given this method's function number. When it fails, only the
                    // error text is stored; Response stays untouched and HandleEntrustReply is not
                    // reached.
                    if (!UfxCallback.CheckRiskReply(unpacker, 362200, out errorInfo))
                    {
                        reply.SetError(errorInfo);
                        return;
                    }

                    //委托返回字段信息；业务逻辑写在下边。
                    var response = reply.Response;
                    // The extracted number is overwritten two lines below by FormatMessage with
                    // the request's exchange type, so only the formatted form is kept.
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                    // Absent fields fall back to defaults: InitDate becomes 0 and EntrustNoPrefix
                    // an empty string.
                    response.InitDate = unpacker.GetInt(ufx.V1356, 0);
                    // Without a time in the reply, the local clock formatted as HHmmss is parsed
                    // to an int. For example, 14:05:09 gives 140509, and 09:05:03 gives 90503
                    // because the leading zero is lost.
                    response.EntrustTime = unpacker.GetInt(ufx.V584, int.Parse(DateTime.Now.ToString("HHmmss")));
                    response.EntrustNoPrefix = unpacker.GetStr(ufx.V4414, "");
                    response.EntrustNo = FormatMessage(response.EntrustNo, request.ExchangeType);

                    // Apart from the date, number, time and prefix taken from the reply, the
                    // record is built from the request. EntrustingAmount starts equal to the full
                    // EntrustAmount, status and type are both '0', and EntrustPrice comes from
                    // request.EntrustPrice rather than the EntrustPriceStr that was packed.
                    var dataItem = new EntrustQryResponse
                    {
                        InitDate = response.InitDate,

                        EntrustNo = response.EntrustNo,
                        ExchangeType = request.ExchangeType,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,
                        BatchNo = request.BatchNo,
                        EntrustBS = request.EntrustBs,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustStatus = '0',//'8'表示拒单,0表示正常
                        EntrustType = '0',
                        EntrustTime = response.EntrustTime,
                        EntrustProp = request.EntrustProp,
                        QuoteNo = request.QuoteNo,
                        IsUpdate = false,
                        AccountCode = request.AccountCode,
                        EntrustNoPrefix = response.EntrustNoPrefix
                    };

                    // Only a null AccountCode actually changes here, becoming an empty string; an
                    // empty one is given the same value again.
                    if (string.IsNullOrEmpty(dataItem.AccountCode))
                    {
                        dataItem.AccountCode = string.Empty;
                    }
                    // The record goes to UfxCallback with false as the second argument, the same
                    // value the 362209 path passes.
                    UfxCallback.HandleEntrustReply(dataItem, false);
                },

                ExceptionHandler = (ex) =>
                {
                    // An exception only records its message; Response keeps whatever it held, and
                    // HandleEntrustReply is not called.
                    reply.SetError(ex.Message);
                }
            };

            // The reply is returned after Call completes, carrying whatever the handler that ran
            // put into it.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// UFX080 委托报盘，功能号 362209。
        /// </summary>
        public async Task<Reply<EntrustResponse>> SecuprtEntrustPriceStr(SecuprtEntrustRequest request)
        {
            var reply = new Reply<EntrustResponse>();
            // Unlike the 362200 path, the stock account always comes from GetStockAccount for the
            // exchange type; nothing on the request overrides it.
            var stockAccount = this.GetStockAccount(request.ExchangeType);

            var function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362209,

                PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    // These 33 declarations pair by position with 33 AddValue calls. Several
                    // neighbours sit in a different order than in the 362200 layout, such as V142
                    // before V1032 and V94, and V488 before V456. The values are reordered the
                    // same way, so check both lists instead of copying from the other method.
                    packer.AddField(ufx.V5508, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V5540, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V1690, T2PackerFieldType.sfInt, 16000000, 4);
                    packer.AddField(ufx.V3628, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V142, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V1032, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V94, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V2732, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V1002, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V4210, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V1712, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V488, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V456, T2PackerFieldType.sfInt, 16000000, 4);
                    packer.AddField(ufx.V1328, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V394, T2PackerFieldType.sfChar, 16000000, 4);
                    // V9556, V1176, V31564 and V31592, declared as double, char, string and
                    // string, take EntrustBalance, EntrustType, PropSeatNo and OppLofCode in that
                    // order.
                    packer.AddField(ufx.V9556, T2PackerFieldType.sfDouble, 16000000, 4);
                    packer.AddField(ufx.V1176, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V31564, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V31592, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8686, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8712, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8418, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V8440, T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField(ufx.V25404, T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField(ufx.V8936, T2PackerFieldType.sfInt, 16000000, 4);
                    // The last eight fields use literal names. They pair with the final eight
                    // values, RelationName through VoteType.
                    packer.AddField("relation_name", T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField("cbpconfer_id", T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField("relation_tel", T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField("reduction_type", T2PackerFieldType.sfChar, 16000000, 4);
                    packer.AddField("agreement_id", T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField("risk_sign_no", T2PackerFieldType.sfString, 16000000, 4);
                    packer.AddField("vote_type", T2PackerFieldType.sfChar, 16000000, 4);

                    RequestPacker(packer, request);

                    // UserToken comes before FundAccount and Password here, matching the V142,
                    // V1032, V94 order declared above.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);

                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    // EntrustPriceStr precedes EntrustAmount, and EntrustProp precedes EntrustBS,
                    // the reverse of the 362200 packing, following the swapped V488/V456 and
                    // V1328/V394 declarations.
                    packer.AddValue(request.EntrustPriceStr);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.EntrustBalance);
                    packer.AddValue(request.EntrustType);
                    packer.AddValue(request.PropSeatNo);
                    packer.AddValue(request.OppLofCode);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.RelationName);
                    packer.AddValue(request.CbpconferId);
                    packer.AddValue(request.Relation_Tel);
                    packer.AddValue(request.ReductionType);
                    packer.AddValue(request.AgreementId);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.RiskSignNo);
                    packer.AddValue(request.VoteType);
                },

                UnPackerHandler = unpacker =>
                {
                    string errorInfo;
                    // Same gate as the other method, keyed to 362209; on failure only the error
                    // text is kept.
                    if (!UfxCallback.CheckRiskReply(unpacker, 362209, out errorInfo))
                    {
                        reply.SetError(errorInfo);
                        return;
                    }

                    //委托返回字段信息；业务逻辑写在下边。
                    var response = reply.Response;
                    // Only EntrustNo and InitDate are read from the reply here. EntrustTime and
                    // EntrustNoPrefix are not, so the record below carries whatever reply.Response
                    // already holds for them.
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                    response.InitDate = unpacker.GetInt(ufx.V1356, 0);
                    response.EntrustNo = FormatMessage(response.EntrustNo, request.ExchangeType);

                    // Unlike the 362200 record, this one sets neither BatchNo nor IsUpdate.
                    // EntrustPrice again comes from request.EntrustPrice, not the packed
                    // EntrustPriceStr.
                    var dataItem = new EntrustQryResponse
                    {
                        InitDate = response.InitDate,
                        ExchangeType = request.ExchangeType,
                        EntrustNo = response.EntrustNo,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,

                        EntrustBS = request.EntrustBS,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustStatus = '0',//'8'表示拒单,0表示正常
                        EntrustType = '0',

                        EntrustTime = response.EntrustTime,
                        EntrustProp = request.EntrustProp,
                        QuoteNo = request.QuoteNo,
                        AccountCode = request.AccountCode,
                        EntrustNoPrefix = response.EntrustNoPrefix
                    };

                    // A null AccountCode becomes an empty string before the record is handed on.
                    if (string.IsNullOrEmpty(dataItem.AccountCode))
                    {
                        dataItem.AccountCode = string.Empty;
                    }

                    UfxCallback.HandleEntrustReply(dataItem, false);
                },

                ExceptionHandler = ex =>
                {
                    // An exception only stores its message; no record reaches HandleEntrustReply.
                    reply.SetError(ex.Message);
                }
            };

            // The caller gets the same Reply instance whichever handler ran, or none if Call
            // finished without invoking any.
            await function.Call();

            return reply;
        }
    }
}
