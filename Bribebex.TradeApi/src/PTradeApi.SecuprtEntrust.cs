/*
 * Sends securities order cancellations and new orders as UFX function calls 362210 and 362209, and
 * returns each result wrapped in a Reply. Each method first resolves the stock account for the
 * request's exchange type. It then gives UfxFunction a packer callback that declares a field list
 * and adds values in that same order, plus an unpacker callback that fills the response's entrust
 * number. Errors passed to the exception handler are stored on the reply as its message. After a
 * placement, a locally built order record with status '0' is pushed to UfxCallback, using the
 * margin record type when AssetProp is '7'.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// PTrade API
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 撤单
        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>应答</returns>
        public async Task<Reply<SecuprtWithdrawResponse>> SecuprtWithdraw(SecuprtWithdrawRequest request)
        {
            // The reply is created before the call so the unpacker and exception callbacks can
            // write into it; the same object is returned whether the call succeeded or not.
            var reply = new Reply<SecuprtWithdrawResponse> { };
            // The stock account is taken from the exchange type rather than from the request, and
            // is packed as a value further down.
            var stockAccount = GetStockAccount(request.ExchangeType);
            // The request object is changed in place, so the caller's EntrustNo holds only its
            // first segment afterwards. The unpacker's fallback default also uses this shortened
            // value.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);
            // Call is awaited before the reply is returned, so the unpacker and exception
            // callbacks have finished writing into the reply by then.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362210,
                PackerHandler = packer => {
                    // HeaderPacker runs before any field is declared, so whatever it adds comes
                    // first in the packet.
                    HeaderPacker(packer);
                    // These 18 AddField calls declare the call's field layout. The 18 AddValue
                    // calls below fill them in the same order with matching types. For example,
                    // field 346 is tenth here, and EntrustNo is the tenth value.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(346), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                    // RequestPacker is called after the last field declaration and before the
                    // first value, so that position is kept if fields or values are added.
                    RequestPacker(packer, request);
                    // Values follow the order of this method's own field list, not the order used
                    // by SecuprtEntrust. For example, UserToken is eighth here but fifth there.
                    // Inserting a field means inserting its value at the same position.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    // The stock account looked up from the exchange type is the fifth value,
                    // paired with field 4210.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.AccountCode);
                },
                UnPackerHandler = unpacker => {
                    // Only the entrust number is read back for a cancellation. Unlike placement,
                    // no order record is pushed to UfxCallback.
                    var response = reply.Response;
                    // The helper's result is used when it is non-empty. Otherwise the value is
                    // read from field 346 below.
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                    if (string.IsNullOrEmpty(response.EntrustNo)) {
                        // Field 346 is the name EntrustNo was packed under. If the reply lacks it,
                        // the trimmed request value is returned. For example, a request "A-1"
                        // trimmed to "A" would come back as "A".
                        response.EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(346), request.EntrustNo);
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message),
            }.Call();
            // Callers must check the reply for an error, because exceptions passed to the handler
            // are turned into an error message instead of being rethrown.
            return reply;
        }
        #endregion

        #region 委托买卖，融资买入
        /// <summary>
        /// 委托买卖
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>应答</returns>
        public async Task<Reply<EntrustResponse>> SecuprtEntrust(SecuprtEntrustRequest request)
        {
            // The same reply pattern as the cancellation is used: callbacks fill this object, and
            // it is returned after Call completes.
            var reply = new Reply<EntrustResponse> { };
            // The exchange type picks the stock account, which is packed as the tenth value,
            // paired with field 4210.
            var stockAccount = GetStockAccount(request.ExchangeType);
            // Function 362209 places the order. Its unpacker also publishes the new order through
            // UfxCallback, so a successful call has a side effect beyond the returned reply.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362209,
                PackerHandler = packer => {
                    // The header goes first, as in the cancellation, before this call's 34 field
                    // declarations.
                    HeaderPacker(packer);
                    // There are 34 fields, each matched by position and type to the 34 AddValue
                    // calls below. For example, field 488 is declared Double and receives
                    // EntrustPrice, and field 456 is Int and receives EntrustAmount.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(9556), T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1176), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31564), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31592), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(25404), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31620), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11486), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31650), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(25294), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(14300), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(25468), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(25496), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(25246), T2PackerFieldType.String, 16000000, 4);
                    // RequestPacker again sits between the declarations and the values, the same
                    // as in the cancellation.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    // The stock account is the tenth value here, after ExchangeType. This order
                    // differs from the cancellation, where it is fifth.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustPrice);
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
                    packer.AddValue(request.ReitsExpandType);
                },
                UnPackerHandler = unpacker => {
                    // Steps run in order: extract the number, read the init date, then reformat
                    // the number with the exchange type. The callback record uses only the
                    // reformatted value.
                    var response = reply.Response;
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                    // If field 1356 is absent, the default of 0 is used as the init date.
                    response.InitDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(1356), 0);
                    // FormatMessage overwrites the extracted number, so response.EntrustNo never
                    // keeps the raw extracted form.
                    response.EntrustNo = FormatMessage(response.EntrustNo, request.ExchangeType);
                    // AssetProp '7' selects the margin record type. Any other value, including the
                    // char default, takes the ordinary branch.
                    if (request.AssetProp == '7') {
                        // The margin record copies EntrustType from the request. It has no
                        // EntrustingAmount or EntrustNoPrefix, unlike the ordinary record below.
                        var callback = new MarginEntrustQryResponse {
                            InitDate = response.InitDate,
                            ExchangeType = request.ExchangeType,
                            EntrustNo = response.EntrustNo,
                            StockCode = request.StockCode,
                            FundAccount = request.FundAccount,
                            EntrustBS = request.EntrustBS,
                            EntrustAmount = request.EntrustAmount,
                            EntrustPrice = request.EntrustPrice,
                            EntrustStatus = '0',
                            EntrustType = request.EntrustType,
                            EntrustTime = response.EntrustTime,
                            EntrustProp = request.EntrustProp,
                            QuoteNo = request.QuoteNo,
                            AccountCode = request.AccountCode
                        };
                        // A null or empty AccountCode becomes string.Empty, so the record passed
                        // to the callback never carries null there.
                        if (string.IsNullOrEmpty(callback.AccountCode)) {
                            callback.AccountCode = string.Empty;
                        }
                        // The record is pushed with false as the second argument, the same as in
                        // the ordinary branch.
                        UfxCallback.HandleEntrustReply(callback, false);
                    } else {
                        // The ordinary record fixes EntrustType to '0' whatever the request held.
                        // It sets EntrustingAmount equal to EntrustAmount and takes
                        // EntrustNoPrefix from the response.
                        var callback = new EntrustQryResponse {
                            InitDate = response.InitDate,
                            ExchangeType = request.ExchangeType,
                            EntrustNo = response.EntrustNo,
                            StockCode = request.StockCode,
                            FundAccount = request.FundAccount,
                            EntrustBS = request.EntrustBS,
                            EntrustAmount = request.EntrustAmount,
                            EntrustingAmount = request.EntrustAmount,
                            EntrustPrice = request.EntrustPrice,
                            EntrustStatus = '0',
                            EntrustType = '0',
                            EntrustTime = response.EntrustTime,
                            EntrustProp = request.EntrustProp,
                            QuoteNo = request.QuoteNo,
                            AccountCode = request.AccountCode,
                            EntrustNoPrefix = response.EntrustNoPrefix
                        };
                        // This is the same null-to-empty step as the margin branch, so both record
                        // types reach the callback with a non-null AccountCode.
                        if (string.IsNullOrEmpty(callback.AccountCode)) {
                            callback.AccountCode = string.Empty;
                        }
                        // The ordinary record is pushed to the same handler and with the same flag
                        // as the margin record.
                        UfxCallback.HandleEntrustReply(callback, false);
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message),
            }.Call();
            // The returned reply holds the formatted entrust number and init date, or an error
            // message set by the exception handler.
            return reply;
        }
        #endregion

        #region 委托查询
        #endregion
    }
}
