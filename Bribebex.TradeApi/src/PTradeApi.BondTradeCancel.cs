/*
 * Three async wrappers on the partial PTradeApi each build one UfxFunction call on SysNodeId,
 * selected by a fixed function number, and await it. In each, the packer handler first runs
 * HeaderPacker, then declares the body fields in order, passes the packer to RequestPacker, and
 * last appends one value per declared field in the same order. Adding or removing a field must
 * therefore change both lists at the same position. The unpacker and exception handlers write into
 * a Reply created before the call, and that reply is returned once Call completes. Only the
 * withdraw-enter and relconfirm calls read anything back, the entrust number; the cancel call
 * reads nothing.
 */
namespace Bribebex.TradeApi
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Bribebex.Core;
    using Bribebex.Debug;
    using Bribebex.WPF.Core;
    using TORREBEX.Communication;
    using TORREBEX.WPF.Core;
    using TORREBEX.Log;

    public partial class PTradeApi
    {
        /// <summary>
        /// Sends the withdraw entry for a bond trade. Unlike the cancel call, it also sends a stock
        /// account and a PtEntrustSrc value, giving 18 declared fields matched by 18 appended
        /// values.
        /// </summary>
        public async Task<Reply<BondTradeWithdrawEnterResponse>> BondTradeWithdrawEnter(BondTradeWithdrawEnterRequest request)
        {
            var reply = new Reply<BondTradeWithdrawEnterResponse>();
            // The stock account is looked up from the exchange type before packing and captured by
            // the packer lambda; it is not taken from the request.
            string stockAccount = GetStockAccount(request.ExchangeType);
            // The request's EntrustNo is replaced in place with GetFirstSegment's result before
            // packing, so the caller's request object is changed by this call.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);

            // The object initializer sets the function number and all three handlers before Call
            // runs. Call is awaited, and reply is returned only after it completes.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362219,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // The Char, String or Int type declared for each field must suit the value
                    // appended at the same position further down; for example, BranchNo is
                    // declared Int.
                    packer.AddField((int)CommonKeyId.OpEntrustWay,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.OpStation,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.BranchNo,
                     T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientId,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.FundAccount,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.Password,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.UserToken,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AssetProp,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ExchangeType,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.StockAccount,//证券账户
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.EntrustNo,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientGuid,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientInfo,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientIP,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientMAC,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AccountCode,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AssetNo,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.PtEntrustSrc,
                         T2PackerFieldType.Int, 16000000, 4);

                    // RequestPacker gets the packer after every field is declared and before any
                    // value is added.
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
                    // This slot takes the local stockAccount computed at the top of the method
                    // rather than a request property.
                    packer.AddValue(stockAccount);
                    // By this point EntrustNo holds GetFirstSegment's result, not the value the
                    // caller passed in.
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // The entrust number is read only while the reply carries no error; otherwise
                    // Response.EntrustNo is left as it was.
                    if (!reply.HasError)
                    {
                        // The raw value from ExtractEntrustNo passes through FormatMessage, with
                        // an empty second argument, before it is stored on the response.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "");
                    }
                },

                ExceptionHandler = ex =>
                {
                    // Any exception handed to this handler becomes the reply's error text through
                    // SetError, and only ex.Message is kept.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Response.EntrustNo is set only on the no-error path, so callers should check
            // HasError before using it.
            return reply;

        }
        /// <summary>
        /// Cancels a bond trade entrust with 16 declared fields, leaving out StockAccount and
        /// PtEntrustSrc. The request's EntrustNo is sent as given, without GetFirstSegment. When it
        /// is null, BusinessId goes into the EntrustNo slot instead; an empty string is not
        /// replaced.
        /// </summary>
        public async Task<Reply<BondTradeCancelResponse>> BondTradeCancelEntrust(BondTradeCancelRequest request)
        {
            var reply = new Reply<BondTradeCancelResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362249,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField((int)CommonKeyId.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.OpStation, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.FundAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.Password, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.UserToken, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ExchangeType, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.EntrustNo, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientIP, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AccountCode, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AssetNo, T2PackerFieldType.String, 16000000, 4);

                    // Each value below is paired with the field at the same position.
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
                    // The real-time list's cancel names its row by the business id alone.
                    packer.AddValue(request.EntrustNo ?? request.BusinessId);

                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // No field is read from the answer. A successful cancel leaves the response as
                    // it was constructed, and the only outcome the caller can see is whether
                    // HasError was set.
                    if (!reply.HasError)
                    {

                    }
                },

                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
        /// <summary>
        /// Sends a relconfirm for a bond trade report, identified by ExecId and TradereportType
        /// rather than by exchange type and entrust number. AssetProp, AccountCode and AssetNo are
        /// not sent, which leaves 14 declared fields.
        /// </summary>
        public async Task<Reply<BondTradeRelconfirmResponse>> BondTradeRelconfirm(BondTradeRelconfirmRequest request)
        {
            var reply = new Reply<BondTradeRelconfirmResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362248,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField((int)CommonKeyId.OpEntrustWay,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.OpStation,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.BranchNo,
                     T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientId,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.FundAccount,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.Password,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.UserToken,
                     T2PackerFieldType.String, 16000000, 4);
                    
                    // ExecId and TradereportType take the place that the other two calls give to
                    // AssetProp, ExchangeType and EntrustNo, so the value list below skips those
                    // as well.
                    packer.AddField((int)CommonKeyId.ExecId,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.TradereportType,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientGuid,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientInfo,
                    T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientIP,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientMAC,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.PtEntrustSrc,
                     T2PackerFieldType.Int, 16000000, 4);
                    // As in the other calls, RequestPacker runs between the field declarations and
                    // the values.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    
                    // The values must stay in the order ExecId then TradereportType to match the
                    // declarations above.
                    packer.AddValue(request.ExecId);
                    packer.AddValue(request.TradereportType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        // The entrust number is read back the same way as in the withdraw entry,
                        // and only when no error has been set.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "");
                    }
                },

                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
    }
}
