/*
 * Each nested class builds the outgoing message for one request kind: a capital query, an ETF
 * apply, an ETF redeem, an order query or a deal query. Each pack method follows the same order:
 * HeaderPacker, then the field declarations, then RequestPacker with the request, then one
 * AddValue per declared field in the same order. The ETF apply and redeem classes also complete a
 * shared Reply<EntrustResponse>. UnpackEntrustNo stores the returned order number only while the
 * reply holds no error, and HandleError records an exception's message on that reply. A given
 * field id is always paired with the same kind of value in every method here, for example 1690
 * with BranchNo.
 */
using TORREBEX.Communication;
using System;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region Function
        /// <summary>
        /// 资金资产查询
        /// </summary>
        private sealed partial class CapitalQueryCall
        {
            /// <summary>
            /// Declares 15 fields and then writes 15 values that line up one for one by position.
            /// The request and requestId it reads are members of this partial class that are not
            /// declared in this part.
            /// </summary>
            internal void PackCapitalQuery(IT2Packer packer)
            {
                // The header packer runs before any AddField, and every pack method in this file
                // keeps that order.
                PTradeApi.HeaderPacker.Invoke(packer);
                // Every declaration passes the same two trailing arguments, so only the field id
                // and the wire type differ from line to line. The declared type must match the
                // value written at the same position; for example, 51254 is Int and receives
                // requestId.
                packer.AddField(FieldNameTable.FieldNames.Get(51254), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
                // RequestPacker runs after the last field declaration and before the first value,
                // so the field list is complete before any value is added.
                PTradeApi.RequestPacker.Invoke(packer, request);
                // The values follow the declaration order exactly: requestId fills 51254,
                // OpEntrustWay fills 5508, and so on down to AssetNo, which fills 4240. When you
                // add or move a field, make the same change in this value list.
                packer.AddValue(requestId);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.UserToken);

                // AccountCode and AssetNo fill the last two declared fields, 612 and 4240. The
                // order query packs the same pair in the same way.
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
            }
        }

        /// <summary>
        /// E T F申购赎回下单 申购
        /// </summary>
        private sealed class EtfApplyCall
        {
            /// <summary>
            /// These five fields are the state for one apply call. The pack method reads request,
            /// requestId and stockAccount, and the unpack and error handlers write to reply through
            /// Api.
            /// </summary>
            public ETFApplyRequest request;
            public int requestId;
            public string stockAccount;
            public Reply<EntrustResponse> reply;
            public PTradeApi Api;

            /// <summary>
            /// Declares 25 fields and writes 25 values. The order differs from the capital query:
            /// BranchNo (1690) comes second here, right after requestId, so positions cannot be
            /// copied between these methods.
            /// </summary>
            internal void PackEtfApply(IT2Packer packer)
            {
                PTradeApi.HeaderPacker.Invoke(packer);
                packer.AddField(FieldNameTable.FieldNames.Get(51254), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                // Field 4210 is a String that takes the stockAccount field of this class rather
                // than a property of the request.
                packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                // The Char field 25404 is paired with RegisteSureFlag. This pair is the only field
                // and value present in apply but absent from the redeem message.
                packer.AddField(FieldNameTable.FieldNames.Get(25404), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(30040), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(30068), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(25468), T2PackerFieldType.String, 16000000, 4);

                // The values begin here and follow the same order as the 25 declarations above.
                PTradeApi.RequestPacker.Invoke(packer, request);
                packer.AddValue(requestId);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                // The seventh value is stockAccount, so it lands in the seventh declared field,
                // 4210.
                packer.AddValue(stockAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                // EntrustAmount and EntrustPrice fill the Int field 456 and the Double field 488,
                // and EntrustBs fills the Char field 394.
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.EntrustBs);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                // RegisteSureFlag sits between ClientMAC and PtEntrustSrc to match 25404, which is
                // declared between 8440 and 8936.
                packer.AddValue(request.RegisteSureFlag);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.ETFCodeType);
                packer.AddValue(request.ChannelType);
                packer.AddValue(request.RiskSignNo);
            }

            /// <summary>
            /// Fills reply.Response.EntrustNo from the unpacker through Api.ExtractEntrustNo, but
            /// only while the reply carries no error. If HandleError has already run for this call,
            /// the response is left as it was.
            /// </summary>
            internal void UnpackEntrustNo(IT2UnPacker unpacker)
            {
                if (!reply.HasError)
                {
                    reply.Response.EntrustNo = Api.ExtractEntrustNo(unpacker);
                }
            }

            /// <summary>
            /// Stores only the exception's Message on the reply; the exception object itself is not
            /// kept. Any later UnpackEntrustNo on the same call then leaves the response unchanged.
            /// </summary>
            internal void HandleError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// E T F申购赎回下单 赎回
        /// </summary>
        private sealed class EtfRedeemCall
        {
            /// <summary>
            /// These fields match EtfApplyCall except that the request is an ETFRedeemRequest.
            /// </summary>
            public ETFRedeemRequest request;
            public int requestId;
            public string stockAccount;
            public Reply<EntrustResponse> reply;
            public PTradeApi Api;

            /// <summary>
            /// Declares 24 fields and writes 24 values. Apart from the request type, the only
            /// difference from the apply message is that field 25404 and RegisteSureFlag are left
            /// out.
            /// </summary>
            internal void PackEtfRedeem(IT2Packer packer)
            {
                PTradeApi.HeaderPacker.Invoke(packer);
                packer.AddField(FieldNameTable.FieldNames.Get(51254), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                // After 8440 the list goes straight to 8936, the field that follows 25404 in the
                // apply message.
                packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(30040), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(30068), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(25468), T2PackerFieldType.String, 16000000, 4);

                PTradeApi.RequestPacker.Invoke(packer, request);
                packer.AddValue(requestId);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                // stockAccount again fills the seventh declared field, 4210, just as in the apply
                // call.
                packer.AddValue(stockAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.EntrustBs);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                // PtEntrustSrc follows ClientMAC directly because there is no RegisteSureFlag
                // value in this message.
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.ETFCodeType);
                packer.AddValue(request.ChannelType);
                packer.AddValue(request.RiskSignNo);
            }

            /// <summary>
            /// Behaves the same as the apply version: the order number is written only when
            /// reply.HasError is false.
            /// </summary>
            internal void UnpackEntrustNo(IT2UnPacker unpacker)
            {
                if (!reply.HasError)
                {
                    reply.Response.EntrustNo = Api.ExtractEntrustNo(unpacker);
                }
            }

            /// <summary>
            /// Copies only the exception message into the reply, as the apply handler does.
            /// </summary>
            internal void HandleError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// 查委托单
        /// </summary>
        private sealed class EntrustQueryCall
        {
            /// <summary>
            /// The order query keeps only the request and the owning API instance. It has no
            /// requestId, stockAccount or reply field.
            /// </summary>
            public EntrustQryRequest request;
            public PTradeApi Api;

            /// <summary>
            /// Declares 18 fields and writes 18 values. Unlike the capital and ETF messages, there
            /// is no 51254 field and no requestId value, so the first value written is
            /// OpEntrustWay.
            /// </summary>
            internal void PackEntrustQuery(IT2Packer packer)
            {
                PTradeApi.HeaderPacker.Invoke(packer);
                packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                // The two String fields 7768 and 15760 take ActionIn and the processed
                // LocateEntrustNo, in that order.
                packer.AddField(FieldNameTable.FieldNames.Get(7768), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(15760), T2PackerFieldType.String, 16000000, 4);
                // The Int field 6116 takes QueryRequestNum, and the deal query makes the same
                // pairing.
                packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
                // The values start right after RequestPacker and follow the 18 declarations in
                // order.
                PTradeApi.RequestPacker.Invoke(packer, request);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.StockCode);
                // ActionIn fills field 7768. It is placed between StockCode and the locate number
                // to match the declaration order.
                packer.AddValue(request.ActionIn);
                // The locate order number is passed through GetFirstSegment before it is packed,
                // so the string sent is whatever that method returns, not the raw request value.
                packer.AddValue(Api.GetFirstSegment(request.LocateEntrustNo));
                // QueryRequestNum is the twelfth value, matching 6116, the twelfth declared field.
                packer.AddValue(request.QueryRequestNum);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);

                // AccountCode and AssetNo close the message and fill 612 and 4240, as in the
                // capital query.
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
            }
        }

        /// <summary>
        /// 查成交单
        /// </summary>
        private sealed partial class DealQryState
        {
            /// <summary>
            /// Holds the state of one deal query. The pack method reads request and positionStr
            /// from it, and the reply, count and delegate fields are stored alongside them.
            /// </summary>
            public DealQryRequest request;
            /// <summary>
            /// positionStr is packed in place of any request property, so it can be changed on this
            /// object between pack calls without changing the request.
            /// </summary>
            public string positionStr;
            public char pageFlag;
            public PTradeApi Api;
            public Reply<DealQryResponse> reply;
            public int count;
            /// <summary>
            /// These delegate types match the shapes of a pack method, an unpack method and an
            /// error handler. For example, PackDealQuery fits Action&lt;IT2Packer&gt;.
            /// </summary>
            public Action<IT2Packer> PackAction;
            public Action<IT2UnPacker> UnpackAction;
            public Action<Exception> ErrorAction;

            /// <summary>
            /// Declares 14 fields and writes 14 values. This is the only method here that declares
            /// 142 (UserToken) and 2732 (AssetProp) first, so its values start with UserToken and
            /// AssetProp.
            /// </summary>
            internal void PackDealQuery(IT2Packer packer)
            {
                PTradeApi.HeaderPacker.Invoke(packer);
                packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                // Field 3536 is a String that takes positionStr, the ninth value, which is written
                // after Password.
                packer.AddField(FieldNameTable.FieldNames.Get(3536), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                PTradeApi.RequestPacker.Invoke(packer, request);
                // The first two values follow the leading 142 and 2732 declarations. The rest
                // continue in the declared order from OpEntrustWay on.
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                // positionStr comes from this state object, not from the request, and is written
                // into field 3536.
                packer.AddValue(positionStr);
                // QueryRequestNum fills the Int field 6116. The four client fields that follow
                // close the message.
                packer.AddValue(request.QueryRequestNum);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            }
        }
        #endregion
    }
}
