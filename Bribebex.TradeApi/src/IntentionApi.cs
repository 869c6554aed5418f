/*
 * Wraps the intention-trade operations, login and queries as asynchronous calls over one
 * IT2DataHandler, and exposes the account cache, client name and node id that ITradeApi asks for.
 * Each business method follows one pattern. It builds a Reply around a fresh response object, then
 * awaits dataHandler.ReRequest with the SEND_SYNC flag, a PTrade service code and three callbacks.
 * The first callback declares packet fields and then appends values in the same order. The second
 * reads the result into the captured reply, and the third records an exception's message on it.
 * Either constructor sets the handler, so it is in place before any method runs.
 */
namespace Bribebex.TradeApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Bribebex.Core;
    using TORREBEX.Communication;
    using TORREBEX.WPF.Core;
    using TORREBEX.Log;

    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        #region 接口变量

        /// <summary>
        /// 柜台接口
        /// </summary>
        IT2DataHandler dataHandler;

        /// <summary>
        /// 股东账户信息
        /// </summary>
        List<StockAccountQryResponse> accountInfoCache;

        /// <summary>
        /// 客户端名称
        /// </summary>
        String clientLabel;

        /// <summary>
        /// 系统节点ID
        /// </summary>
        int sysNode;
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数 使用集中化的单例
        /// </summary>
        public IntentionApi()
        {
            // 获取上下文数据
            dataHandler = UcfContext.T2;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="t2">T2</param>
        public IntentionApi(IT2DataHandler t2)
        {
            // 获取上下文数据
            dataHandler = t2;
        }
        #endregion

        #region ITradeApi 成员
        /// <summary>
        /// 券商API类型
        /// </summary>
        public ApiType ApiType
        {
            // ApiType is fixed. Each instance reports PTrade no matter which constructor built it
            // or which handler it holds, which matches the ServiceCodesPTrade codes that every
            // method sends.
            get { return ApiType.PTrade; }
        }

        /// <summary>
        /// 股东账户信息
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos
        {
            // Returns the cached list itself rather than a copy, so a caller that adds or removes
            // entries changes what later readers see. It stays null until something assigns it,
            // because neither constructor sets the field.
            get { return accountInfoCache; }
            // Replaces the whole reference. Assigning null is accepted, and the getter then
            // returns null.
            set { accountInfoCache = value; }
        }

        /// <summary>
        /// 客户端名称
        /// </summary>
        public string ClientName
        {
            // Plain storage with no checks. Null or empty names are kept exactly as given.
            get { return clientLabel; }
            set { clientLabel = value; }
        }

        /// <summary>
        /// 系统节点ID
        /// </summary>
        public int SysNodeId
        {
            // Reads 0 until assigned, because neither constructor initialises the int field behind
            // it.
            get { return sysNode; }
            set { sysNode = value; }
        }
        #endregion

        #region 业务操作

        /// <summary>
        /// Submits an intention order under ServiceCodesPTrade.OrderEntrust and copies the returned
        /// ORDER_ID into the response. The reply is created before the call so that both lambdas
        /// can capture it: the unpack callback writes into reply.Response, and the error callback
        /// calls reply.SetError on that same object. Whatever ReRequest's awaited task yields is
        /// returned to the caller unchanged.
        /// </summary>
        public async Task<Reply<IntentionEntrustResponse>> IntentionEntrust(IntentionEntrustRequest request)
        {
            // A new IntentionEntrustResponse is built for every call, so no state carries over
            // from an earlier order into this reply.
            var reply = new Reply<IntentionEntrustResponse>(new IntentionEntrustResponse());

            // The flag and the service code are enums cast to int for ReRequest. The service code
            // decides which counter function receives the packet, so it must stay in step with the
            // field list declared below.
            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OrderEntrust,
            (IT2Packer packer) =>
            {
                // Declares 26 fields, and the 26 AddValue calls below must keep exactly this
                // order: a new field needs its value inserted at the matching position. Every
                // declaration in this method passes the same two trailing arguments. This method
                // declares OP_ENTRUST_WAY and ASSET_PROP as Char, where the later operations use
                // Iteger and String, so field types can't be copied between methods unchanged.
                packer.AddField(OPSProperty.OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(OPSProperty.OP_STATION, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.PASSWORD, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(OPSProperty.CLIENT_GUID, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CLIENT_INFO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CLIENT_IP, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CLIENT_MAC, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                // CODE is the fifteenth field. The value at the same position below is
                // request.StockCode.
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                // PH_NO is the seventeenth field, and request.Phonecode is the seventeenth value.
                packer.AddField(OPSProperty.PH_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.TRADE_TYPE, T2PackerFieldType.Char, 16000000, 4);
                // VALIDITY_TERM, VALID_DATE and START_DATE are declared Iteger here, at positions
                // 19 to 21. IntentionWithdraw declares VALIDITY_TERM as String, so the same
                // request property goes out with a different type depending on the operation.
                packer.AddField(OPSProperty.VALIDITY_TERM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.VALID_DATE, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.START_DATE, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.ORDER_SIDE, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.ENTRUST_AMOUNT, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.ENTRUST_TERM, T2PackerFieldType.Iteger, 16000000, 4);
                // ENTRUST_RATE is the only Double field in this class. Its value,
                // request.EntrustRate, is 25th of 26, just before PT_ENTRUST_SRC.
                packer.AddField(OPSProperty.ENTRUST_RATE, T2PackerFieldType.Double, 16000000, 4);
                packer.AddField(OPSProperty.PT_ENTRUST_SRC, T2PackerFieldType.Iteger, 16000000, 4);

                // OpEntrustWay goes in without a cast, matching this method's Char declaration.
                // The other credential-carrying methods cast it to int to match their Iteger
                // declaration.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                // This is the seventh value, so it fills the USER_TOKEN field declared seventh
                // above. Every operation that sends credentials uses the same pairing.
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                // request.StockCode is 15th and fills CODE; request.ExchangeType follows as 16th.
                // Swapping these two lines would send a code where an exchange type is declared
                // and an exchange type where a code is declared.
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.Phonecode);
                packer.AddValue(request.TradeType);
                packer.AddValue(request.ValidityTerm);
                packer.AddValue(request.ValidDate);
                packer.AddValue(request.StartDate);
                packer.AddValue(request.OrderSide);
                // EntrustAmount and EntrustTerm are 23rd and 24th and go to the Iteger fields
                // ENTRUST_AMOUNT and ENTRUST_TERM. Keep them ahead of EntrustRate and
                // PtEntrustSrc, which close the list.
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.EntrustTerm);
                packer.AddValue(request.EntrustRate);
                packer.AddValue(request.PtEntrustSrc);
            },
            (IT2UnPacker unpacker) =>
            {
                // ORDER_ID is the only value read from the result. It lands on reply.Response, the
                // object created at the start of the method, so the caller sees it through the
                // awaited Reply.
                reply.Response.OrderId = unpacker.GetStr(OPSProperty.ORDER_ID, "");
            },
            (Exception ex) =>
            {
                // Only the exception's message text is stored on the reply. The exception object,
                // its type and its stack trace are not kept.
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Withdraws an intention order by sending request.OriginalOrderId under
        /// OrderWithdrawEntrust, then reads an ORDER_ID back just as IntentionEntrust does. The
        /// first 12 fields repeat the credential and client-identity block in the same order as
        /// IntentionEntrust, declared here without trailing arguments. The last six carry the two
        /// extra arguments.
        /// </summary>
        public async Task<Reply<IntentionWithdrawResponse>> IntentionWithdraw(IntentionWithdrawRequest request)
        {
            var reply = new Reply<IntentionWithdrawResponse>(new IntentionWithdrawResponse());

            // Only the service code differs from IntentionEntrust's call. The flag and the
            // three-callback shape are the same.
            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OrderWithdrawEntrust,
            (IT2Packer packer) =>
            {
                // OP_ENTRUST_WAY is Iteger here, so the first value is cast to int below to match.
                // ASSET_PROP is String rather than the Char used in IntentionEntrust.
                packer.AddField(OPSProperty.OP_ENTRUST_WAY, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.OP_STATION, T2PackerFieldType.String);
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.PASSWORD, T2PackerFieldType.String);
                packer.AddField(OPSProperty.USER_TOKEN, T2PackerFieldType.String);
                packer.AddField(OPSProperty.ASSET_PROP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_GUID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_INFO, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_IP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_MAC, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                // ORIGINAL_ORDER_ID is 15th of 18 and receives request.OriginalOrderId, between
                // SEAT_NO and EXCHANGE_TYPE.
                packer.AddField(OPSProperty.ORIGINAL_ORDER_ID, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                // VALIDITY_TERM is declared String here, although IntentionEntrust declares it
                // Iteger. The value sent is whatever request.ValidityTerm holds.
                packer.AddField(OPSProperty.VALIDITY_TERM, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.PT_ENTRUST_SRC, T2PackerFieldType.Iteger, 16000000, 4);

                // The cast makes the first value an int, which matches the Iteger declaration. The
                // remaining 17 values follow the field order one for one.
                packer.AddValue((int)request.OpEntrustWay);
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
                packer.AddValue(request.OriginalOrderId);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.ValidityTerm);
                packer.AddValue(request.PtEntrustSrc);
            },
            (IT2UnPacker unpacker) =>
            {
                // Same read as IntentionEntrust: the ORDER_ID from the result is copied to
                // reply.Response.OrderId.
                reply.Response.OrderId = unpacker.GetStr(OPSProperty.ORDER_ID, "");
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sends an offer confirmation under IntentionOfferConfirm with 20 fields. They are the
        /// 12-field identity block, then STOCK_ACCOUNT and SEAT_NO, then REQUEST_NUM,
        /// EXCHANGE_TYPE, CODE, TRADE_TYPE and ORDER_SIDE, and finally PT_ENTRUST_SRC.
        /// </summary>
        public async Task<Reply<IntentionOfferConfirmResponse>> IntentionOfferConfirm(IntentionOfferConfirmRequest request)
        {
            var reply = new Reply<IntentionOfferConfirmResponse>(new IntentionOfferConfirmResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionOfferConfirm,
            (IT2Packer packer) =>
            {
                // These 12 identity fields match IntentionWithdraw's in name, type and order. Keep
                // them aligned with the 12 values that open the value list.
                packer.AddField(OPSProperty.OP_ENTRUST_WAY, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.OP_STATION, T2PackerFieldType.String);
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.PASSWORD, T2PackerFieldType.String);
                packer.AddField(OPSProperty.USER_TOKEN, T2PackerFieldType.String);
                packer.AddField(OPSProperty.ASSET_PROP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_GUID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_INFO, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_IP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_MAC, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                // REQUEST_NUM is declared String here, while each Query method below declares it
                // Iteger. Its value is request.RequestNum at position 15.
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.String, 16000000, 4);
                // EXCHANGE_TYPE comes before CODE here, the same relative order as
                // IntentionEntrust. The values keep that order too: ExchangeType is 16th and
                // StockCode 17th.
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String);
                // TRADE_TYPE and ORDER_SIDE are String in this method, whereas IntentionEntrust
                // declares them Char and Iteger.
                packer.AddField(OPSProperty.TRADE_TYPE, T2PackerFieldType.String);
                packer.AddField(OPSProperty.ORDER_SIDE, T2PackerFieldType.String);
                // PT_ENTRUST_SRC stays last, so request.PtEntrustSrc must be the 20th AddValue.
                packer.AddField(OPSProperty.PT_ENTRUST_SRC, T2PackerFieldType.Iteger, 16000000, 4);

                packer.AddValue((int)request.OpEntrustWay);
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
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.TradeType);
                packer.AddValue(request.OrderSide);
                packer.AddValue(request.PtEntrustSrc);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sends an extension request under OTCIntentionExtendEntrust with 22 fields. The request's
        /// extension values travel under the general entrust field names: ExtendAmount fills
        /// ENTRUST_AMOUNT, ExtendTerm fills ENTRUST_TERM and ExtendRate fills ENTRUST_RATE.
        /// </summary>
        public async Task<Reply<IntentionExtendEntrustResponse>> IntentionExtendEntrust(IntentionExtendEntrustRequest request)
        {
            var reply = new Reply<IntentionExtendEntrustResponse>(new IntentionExtendEntrustResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionExtendEntrust,
            (IT2Packer packer) =>
            {
                // The identity block here is the same 12 fields, in the same order and with the
                // same types, as in IntentionWithdraw and IntentionOfferConfirm.
                packer.AddField(OPSProperty.OP_ENTRUST_WAY, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.OP_STATION, T2PackerFieldType.String);
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.PASSWORD, T2PackerFieldType.String);
                packer.AddField(OPSProperty.USER_TOKEN, T2PackerFieldType.String);
                packer.AddField(OPSProperty.ASSET_PROP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_GUID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_INFO, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_IP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_MAC, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);
                // LOG_NO is 17th and pairs with request.LogNo. It comes right after EXCHANGE_TYPE,
                // which is declared without trailing arguments, unlike the fields around it.
                packer.AddField(OPSProperty.LOG_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.TRADE_TYPE, T2PackerFieldType.String, 16000000, 4);
                // Positions 19 to 21 are ENTRUST_AMOUNT, ENTRUST_TERM and ENTRUST_RATE, all String
                // here. IntentionEntrust sends amount and term as Iteger and rate as Double.
                packer.AddField(OPSProperty.ENTRUST_AMOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.ENTRUST_TERM, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.ENTRUST_RATE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.PT_ENTRUST_SRC, T2PackerFieldType.Iteger, 16000000, 4);

                // Values 1 to 18 follow the field list one for one. The extension trio sits at 19
                // to 21, after LogNo and TradeType, and PtEntrustSrc closes the list at 22.
                packer.AddValue((int)request.OpEntrustWay);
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
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.LogNo);
                packer.AddValue(request.TradeType);
                // ExtendAmount, ExtendTerm and ExtendRate go out under the ENTRUST_* names
                // declared at the same positions. Renaming or reordering one side without the
                // other changes which value lands in which field.
                packer.AddValue(request.ExtendAmount);
                packer.AddValue(request.ExtendTerm);
                packer.AddValue(request.ExtendRate);
                packer.AddValue(request.PtEntrustSrc);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sends OTCIntentionExtendWithdraw with 18 fields, the same count as IntentionWithdraw.
        /// Position 15 is CODE instead of ORIGINAL_ORDER_ID, and position 17 is
        /// ORIGINAL_BUSINESS_CODE instead of VALIDITY_TERM.
        /// </summary>
        public async Task<Reply<IntentionExtendWithdrawResponse>> IntentionExtendWithdraw(IntentionExtendWithdrawRequest request)
        {
            var reply = new Reply<IntentionExtendWithdrawResponse>(new IntentionExtendWithdrawResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionExtendWithdraw,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.OP_ENTRUST_WAY, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.OP_STATION, T2PackerFieldType.String);
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.PASSWORD, T2PackerFieldType.String);
                packer.AddField(OPSProperty.USER_TOKEN, T2PackerFieldType.String);
                packer.AddField(OPSProperty.ASSET_PROP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_GUID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_INFO, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_IP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_MAC, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                // EXCHANGE_TYPE is 16th and Iteger, with no trailing arguments. Its neighbours
                // CODE and ORIGINAL_BUSINESS_CODE both carry them.
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.ORIGINAL_BUSINESS_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.PT_ENTRUST_SRC, T2PackerFieldType.Iteger, 16000000, 4);

                packer.AddValue((int)request.OpEntrustWay);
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
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
                // request.OriginalBusinessCode is 17th and fills ORIGINAL_BUSINESS_CODE. Only
                // request.PtEntrustSrc follows it.
                packer.AddValue(request.OriginalBusinessCode);
                packer.AddValue(request.PtEntrustSrc);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sends OTCIntentionContractConfirm with 18 fields. It is the only credential-carrying
        /// operation in this class that sends no STOCK_ACCOUNT or SEAT_NO. After the identity block
        /// come BUSINESS_CODE, EXCHANGE_TYPE and three INTENTION_* fields, then PT_ENTRUST_SRC.
        /// </summary>
        public async Task<Reply<IntentionContractConfirmResponse>> IntentionContractConfirmEntrust(IntentionContractConfirmRequest request)
        {
            var reply = new Reply<IntentionContractConfirmResponse>(new IntentionContractConfirmResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionContractConfirm,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.OP_ENTRUST_WAY, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.OP_STATION, T2PackerFieldType.String);
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.PASSWORD, T2PackerFieldType.String);
                packer.AddField(OPSProperty.USER_TOKEN, T2PackerFieldType.String);
                packer.AddField(OPSProperty.ASSET_PROP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_GUID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_INFO, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_IP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_MAC, T2PackerFieldType.String);
                // BUSINESS_CODE is 13th, where the other credential-carrying operations place
                // STOCK_ACCOUNT, so request.BusinessCode is the 13th value.
                packer.AddField(OPSProperty.BUSINESS_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);
                // INTENTION_STOCK_ACCOUNT, INTENTION_CODE and INTENTION_BALANCE fill positions 15
                // to 17. They receive IntentionStockAccount, IntentionCode and IntentionBalance,
                // and INTENTION_BALANCE is declared String.
                packer.AddField(OPSProperty.INTENTION_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_BALANCE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.PT_ENTRUST_SRC, T2PackerFieldType.Iteger, 16000000, 4);

                // The first twelve values are the same identity properties, in the same order, as
                // in the other credential-carrying methods. The first is cast to int to match its
                // Iteger declaration.
                packer.AddValue((int)request.OpEntrustWay);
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
                packer.AddValue(request.BusinessCode);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.IntentionStockAccount);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.IntentionBalance);
                packer.AddValue(request.PtEntrustSrc);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sends OTCInitialQry with only CLIENT_ID and INTENTION_CODE: two fields and two values,
        /// with no password, token, branch or fund account.
        /// </summary>
        public async Task<Reply<IntentionCodeInfoGetResponse>> GetIntentionCodeInfo(IntentionCodeInfoGetRequest request)
        {
            var reply = new Reply<IntentionCodeInfoGetResponse>(new IntentionCodeInfoGetResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCInitialQry,
            (IT2Packer packer) =>
            {
                // CLIENT_ID is the only identifying field in this packet. No branch, fund account
                // or device details are sent with it.
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String);

                packer.AddValue(request.ClientId);
                packer.AddValue(request.IntentionCode);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Builds the same two-field packet as GetIntentionCodeInfo but sends it to
        /// OTCIntentionCodeRateQry. The service code is the only thing that tells the two calls
        /// apart.
        /// </summary>
        public async Task<Reply<IntentionCodeRateGetResponse>> GetIntentionCodeRate(IntentionCodeRateGetRequest request)
        {
            var reply = new Reply<IntentionCodeRateGetResponse>(new IntentionCodeRateGetResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionCodeRateQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String);

                packer.AddValue(request.ClientId);
                packer.AddValue(request.IntentionCode);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sends OTCIntentionSysRateQry with CLIENT_ID alone, the smallest packet in this class:
        /// one field and one value.
        /// </summary>
        public async Task<Reply<IntentionExchangeRateGetResponse>> GetIntentionExchangeRate(IntentionExchangeRateGetRequest request)
        {
            var reply = new Reply<IntentionExchangeRateGetResponse>(new IntentionExchangeRateGetResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionSysRateQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);

                packer.AddValue(request.ClientId);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries IntentionCodeSummaryQry with 10 fields. It starts at BRANCH_NO instead of the
        /// identity block, so no password, token or client device details are sent. REQUEST_NUM is
        /// Iteger, and EXCHANGE_TYPE comes last.
        /// </summary>
        public async Task<Reply<IntentionCodeSummaryQryResponse>> QueryIntentionCodeSummary(IntentionCodeSummaryQryRequest request)
        {
            var reply = new Reply<IntentionCodeSummaryQryResponse>(new IntentionCodeSummaryQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionCodeSummaryQry,
            (IT2Packer packer) =>
            {
                // BRANCH_NO, CLIENT_ID and FUND_ACCOUNT are declared without trailing arguments.
                // STOCK_ACCOUNT through EXCHANGE_TYPE carry them.
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.TRADE_TYPE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger, 16000000, 4);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.TradeType);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sends 11 fields. Compared with QueryIntentionCodeSummary it adds CODE and moves
        /// EXCHANGE_TYPE from last place to eighth, ahead of INTENTION_CODE.
        /// </summary>
        public async Task<Reply<IntentionTargetSummaryQryResponse>> QueryIntentionTargetSummary(IntentionTargetSummaryQryRequest request)
        {
            var reply = new Reply<IntentionTargetSummaryQryResponse>(new IntentionTargetSummaryQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionCodeSummaryQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                // EXCHANGE_TYPE is the eighth field and request.ExchangeType the eighth value.
                // Move them together if either is reordered.
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.TRADE_TYPE, T2PackerFieldType.String, 16000000, 4);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.TradeType);
            },
            (IT2UnPacker unpacker) =>
            {
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries IntentionEntrustQry with 15 filter fields. It is the only query here whose
        /// unpack callback turns result rows into entries of reply.Result.
        /// </summary>
        public async Task<Reply<IntentionEntrustQryResponse>> QueryIntentionEntrust(IntentionEntrustQryRequest request)
        {
            var reply = new Reply<IntentionEntrustQryResponse>(new IntentionEntrustQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionEntrustQry,
            (IT2Packer packer) =>
            {
                // BRANCH_NO is first and ORDER_ID eighth. Both are matched position for position
                // by the values below, which run from request.BranchNo to request.ExchangeType.
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.ORDER_ID, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                // INCREMENT_FLAG, QUERY_MODE, MOFIDY_DATE and HISTORY_FLAG are positions 11 to 14,
                // all String. MOFIDY_DATE takes request.ModifyDate, and the two actual-term
                // queries declare that same field Iteger, so the type can differ between
                // operations.
                packer.AddField(OPSProperty.INCREMENT_FLAG, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.QUERY_MODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.MOFIDY_DATE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.HISTORY_FLAG, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.OrderId);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.IncrementFlag);
                packer.AddValue(request.QueryMode);
                packer.AddValue(request.ModifyDate);
                packer.AddValue(request.HistoryFlag);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {
                // The loop tests IsEOF before each read, so a result that starts at its end adds
                // nothing. Otherwise ReadIntentionEntrust converts each row while the unpacker
                // sits on it, and the row is appended before Next advances: three rows give three
                // Add calls in row order. reply.Result is used without a null check, so it must
                // already be a live collection.
                for (; !unpacker.IsEOF; unpacker.Next()) reply.Result.Add(ReadIntentionEntrust(unpacker));
            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries OTCIntentionExtendEntrustQry with 12 fields. It sends LOG_NO where
        /// QueryIntentionEntrust sends ORDER_ID, drops the increment, mode and modify-date filters,
        /// and keeps HISTORY_FLAG ahead of a final EXCHANGE_TYPE.
        /// </summary>
        public async Task<Reply<IntentionExtendEntrustQryResponse>> QueryIntentionExtendEntrust(IntentionExtendEntrustQryRequest request)
        {
            var reply = new Reply<IntentionExtendEntrustQryResponse>(new IntentionExtendEntrustQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionExtendEntrustQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                // LOG_NO is eighth and takes request.LogNo. INTENTION_CODE, CODE and HISTORY_FLAG
                // follow at 9 to 11.
                packer.AddField(OPSProperty.LOG_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.HISTORY_FLAG, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.LogNo);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.HistoryFlag);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries IntentionDealQry with 7 fields. Unlike every other Query method here it sends
        /// neither BRANCH_NO nor SEAT_NO, and starts at CLIENT_ID.
        /// </summary>
        public async Task<Reply<IntentionDealQryResponse>> QueryIntentionDeal(IntentionDealQryRequest request)
        {
            var reply = new Reply<IntentionDealQryResponse>(new IntentionDealQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionDealQry,
            (IT2Packer packer) =>
            {
                // Because the list starts at CLIENT_ID, request.StockAccount is the third value
                // here, not the fourth as in the queries that lead with BRANCH_NO.
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries IntentionContractQry with 21 fields, the largest filter set among the queries.
        /// Beyond the usual account fields it adds CUST_CODE, BUSINESS_CODE,
        /// INTENTION_ENTRUST_CODE, BUSINESS_STATUS, CURRENCY_NO and four date or time bounds.
        /// </summary>
        public async Task<Reply<IntentionContractQryResponse>> QueryIntentionContract(IntentionContractQryRequest request)
        {
            var reply = new Reply<IntentionContractQryResponse>(new IntentionContractQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionContractQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                // CUST_CODE is sixth, between SEAT_NO and REQUEST_NUM. Every field from
                // REQUEST_NUM on therefore sits one place later than in the 10-field queries.
                packer.AddField(OPSProperty.CUST_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.BUSINESS_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_ENTRUST_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.HISTORY_FLAG, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.BUSINESS_STATUS, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CURRENCY_NO, T2PackerFieldType.String, 16000000, 4);
                // The four date and time filters are all String. QUERY_START_DATE and
                // QUERY_END_DATE sit at 16 and 17, INCREMENT_FLAG at 18, then QUERY_BEGIN_DATE and
                // QUERY_BEGIN_TIME at 19 and 20, with QUERY_MODE last.
                packer.AddField(OPSProperty.QUERY_START_DATE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.QUERY_END_DATE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INCREMENT_FLAG, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.QUERY_BEGIN_DATE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.QUERY_BEGIN_TIME, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.QUERY_MODE, T2PackerFieldType.String, 16000000, 4);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                // request.CustCode is sixth, between SeatNo and RequestNum, which matches
                // CUST_CODE's place in the declarations.
                packer.AddValue(request.CustCode);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.BusinessCode);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.IntentionEntrustCode);
                packer.AddValue(request.HistoryFlag);
                packer.AddValue(request.BusinessStatus);
                packer.AddValue(request.CurrencyNo);
                packer.AddValue(request.QueryStartDate);
                // QueryStartDate and QueryEndDate are the 16th and 17th values. IncrementFlag,
                // QueryBeginDate, QueryBeginTime and QueryMode follow in the declared order.
                packer.AddValue(request.QueryEndDate);
                packer.AddValue(request.IncrementFlag);
                packer.AddValue(request.QueryBeginDate);
                packer.AddValue(request.QueryBeginTime);
                packer.AddValue(request.QueryMode);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }
        /// <summary>
        /// Sends OTCIntentionLogin with 16 fields: the 12-field identity block, then
        /// PT_ENTRUST_SRC, STOCK_ACCOUNT, SEAT_NO and EXCHANGE_TYPE. This is the one operation
        /// where PT_ENTRUST_SRC is not last, so code that treats it as the final value would
        /// misalign the last four fields here.
        /// </summary>
        public async Task<Reply<IntentionLoginResponse>> IntentionLogin(IntentionLoginRequest request)
        {
            var reply = new Reply<IntentionLoginResponse>(new IntentionLoginResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionLogin,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.OP_ENTRUST_WAY, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.OP_STATION, T2PackerFieldType.String);
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.PASSWORD, T2PackerFieldType.String);
                packer.AddField(OPSProperty.USER_TOKEN, T2PackerFieldType.String);
                packer.AddField(OPSProperty.ASSET_PROP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_GUID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_INFO, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_IP, T2PackerFieldType.String);
                packer.AddField(OPSProperty.CLIENT_MAC, T2PackerFieldType.String);
                // PT_ENTRUST_SRC is 13th here, so request.PtEntrustSrc must be the 13th AddValue,
                // ahead of StockAccount.
                packer.AddField(OPSProperty.PT_ENTRUST_SRC, T2PackerFieldType.Iteger, 16000000, 4);
                // STOCK_ACCOUNT and SEAT_NO are declared without trailing arguments in this
                // method. Every other operation that sends them passes the two extra arguments.
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                // The identity values open the list exactly as in IntentionWithdraw. The order
                // then changes at the 13th value.
                packer.AddValue((int)request.OpEntrustWay);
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
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries OTCIntentionLendCodeQry with 10 fields in this order: BRANCH_NO, CLIENT_ID,
        /// FUND_ACCOUNT, STOCK_ACCOUNT, SEAT_NO, REQUEST_NUM, POSITION_STR, INTENTION_CODE, CODE,
        /// EXCHANGE_TYPE. QueryIntentionBorrowCode, QueryIntentionConfer,
        /// QueryIntentionOfferConfirm and QueryIntentionUnconfirmedCode build the same packet and
        /// differ only in service code.
        /// </summary>
        public async Task<Reply<IntentionLendCodeQryResponse>> QueryIntentionLendCode(IntentionLendCodeQryRequest request)
        {
            var reply = new Reply<IntentionLendCodeQryResponse>(new IntentionLendCodeQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionLendCodeQry,
            (IT2Packer packer) =>
            {
                // In this shared layout BRANCH_NO, REQUEST_NUM and EXCHANGE_TYPE are Iteger, and
                // the other seven fields are String.
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Builds the same 10-field packet as QueryIntentionLendCode and sends it to
        /// OTCIntentionBorrowCodeQry. Each of these queries spells out its own field list, so a
        /// change to one of them does not reach the others.
        /// </summary>
        public async Task<Reply<IntentionBorrowCodeQryResponse>> QueryIntentionBorrowCode(IntentionBorrowCodeQryRequest request)
        {
            var reply = new Reply<IntentionBorrowCodeQryResponse>(new IntentionBorrowCodeQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionBorrowCodeQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Sent to IntentionConferQry with the shared 10-field query layout. StockCode fills CODE
        /// at position nine, and ExchangeType closes the list.
        /// </summary>
        public async Task<Reply<IntentionConferQryResponse>> QueryIntentionConfer(IntentionConferQryRequest request)
        {
            var reply = new Reply<IntentionConferQryResponse>(new IntentionConferQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionConferQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries IntentionOfferConfirmQry with the shared 10-field layout. It is a separate call
        /// from IntentionOfferConfirm, which sends credentials in a 20-field packet under a
        /// different service code.
        /// </summary>
        public async Task<Reply<IntentionOfferConfirmQryResponse>> QueryIntentionOfferConfirm(IntentionOfferConfirmQryRequest request)
        {
            var reply = new Reply<IntentionOfferConfirmQryResponse>(new IntentionOfferConfirmQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionOfferConfirmQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries IntentionUnconfirmedCodeQry with the shared 10-field layout. REQUEST_NUM is
        /// Iteger here, unlike the String REQUEST_NUM sent by IntentionOfferConfirm.
        /// </summary>
        public async Task<Reply<IntentionUnconfirmedCodeQryResponse>> QueryIntentionUnconfirmedCode(IntentionUnconfirmedCodeQryRequest request)
        {
            var reply = new Reply<IntentionUnconfirmedCodeQryResponse>(new IntentionUnconfirmedCodeQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionUnconfirmedCodeQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        /// <summary>
        /// Queries IntentionActualTermQry with 11 fields: the shared query layout plus MOFIDY_DATE
        /// at position eight. MOFIDY_DATE is declared Iteger here, although QueryIntentionEntrust
        /// declares the same field String.
        /// </summary>
        public async Task<Reply<IntentionActualTermQryResponse>> QueryIntentionActualTerm(IntentionActualTermQryRequest request)
        {
            var reply = new Reply<IntentionActualTermQryResponse>(new IntentionActualTermQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.IntentionActualTermQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.MOFIDY_DATE, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                // request.ModifyDate is eighth, right after PositionStr. IntentionCode, StockCode
                // and ExchangeType each therefore sit one place later than in the 10-field
                // queries.
                packer.AddValue(request.ModifyDate);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }


        /// <summary>
        /// Builds exactly the same 11-field packet as QueryIntentionActualTerm and differs only in
        /// sending it to OTCIntentionExtendActualTermQry.
        /// </summary>
        public async Task<Reply<IntentionExtendActualTermQryResponse>> QueryIntentionExtendActualTerm(IntentionExtendActualTermQryRequest request)
        {
            var reply = new Reply<IntentionExtendActualTermQryResponse>(new IntentionExtendActualTermQryResponse());

            return await dataHandler.ReRequest(reply, (int)TransactionDataHandleFlag.SEND_SYNC, (int)ServiceCodesPTrade.OTCIntentionExtendActualTermQry,
            (IT2Packer packer) =>
            {
                packer.AddField(OPSProperty.BRANCH_NO, T2PackerFieldType.Iteger);
                packer.AddField(OPSProperty.CLIENT_ID, T2PackerFieldType.String);
                packer.AddField(OPSProperty.FUND_ACCOUNT, T2PackerFieldType.String);
                packer.AddField(OPSProperty.STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.SEAT_NO, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.REQUEST_NUM, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.MOFIDY_DATE, T2PackerFieldType.Iteger, 16000000, 4);
                packer.AddField(OPSProperty.INTENTION_CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.CODE, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(OPSProperty.EXCHANGE_TYPE, T2PackerFieldType.Iteger);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.ModifyDate);
                packer.AddValue(request.IntentionCode);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ExchangeType);
            },
            (IT2UnPacker unpacker) =>
            {

            },
            (Exception ex) =>
            {
                reply.SetError(ex.Message);
            });
        }

        #endregion

        #region 验证码

        /// <summary>
        /// 验证码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            // Throws as soon as it is called instead of returning a faulted task, because the
            // method is not async. The exception surfaces at the call itself, and no request goes
            // through dataHandler.
            throw new NotSupportedException();
        }
        #endregion
    }
}
