/*
 * Queries a margin-credit account's assets through UFX function 362825 and maps the returned
 * columns onto a CreditAssetQryResponse held in a Reply. PTradeApi offers two entry points.
 * CreditAssetQry routes packing, unpacking and error handling through a CreditAssetQryContext that
 * holds the request, the reply and the API instance. QueryCYLENOCreditAsset does the same with
 * inline delegates that capture the request and reply. Both send the same thirteen-field request
 * but read different sets of response columns. Each first checks ReloginRequired and, if it is
 * set, returns an error reply without calling the server; otherwise it awaits UfxFunction.Call and
 * returns whatever reply the handlers filled.
 */
using System;
using System.Threading.Tasks;
namespace Bribebex.TradeApi
{
    using TORREBEX.Communication;
    using Bribebex.Core;
    using Bribebex.Debug;
    using Bribebex.WPF.Core;
    using Newtonsoft.Json;
    using System.Collections.Concurrent;
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        private sealed partial class CreditAssetQryContext
        {
            /// <summary>
            /// Request whose values PackRequest sends; its ClientId and FundAccount also serve as
            /// fallbacks in ParseResponse.
            /// </summary>
            public CreditAssetQryRequest request;
            /// <summary>
            /// Reply that CreditAssetQry returns; ParseResponse fills its existing Response object
            /// and HandleError records the error on it.
            /// </summary>
            public Reply<CreditAssetQryResponse> reply;
            /// <summary>
            /// Owning API instance, used by HandleError to pass the error message back to
            /// PTradeApi.
            /// </summary>
            public PTradeApi Api;

            /// <summary>
            /// Packs function 362825 with the thirteen fields that QueryCYLENOCreditAsset sends,
            /// values in the same order as the fields.
            /// </summary>
            internal void PackRequest(IT2Packer packer)
            {
                // HeaderPacker runs first, so whatever it packs comes before this function's own
                // field declarations.
                HeaderPacker.Invoke(packer);
                // Each code is turned into a field name through the FieldNameTable lookup, and the
                // array order sets the column order that the AddValue calls below must follow.
                foreach (var field in new[] { 5508, 5540, 1690, 3628, 1032, 94, 142, 2732, 3650, 8686, 8712, 8418, 8440 })
                {
                    // Codes 5508 and 2732 become Char, 1690 becomes Int, and every other code is
                    // String; for example, 94 gives String. This is the same typing that
                    // QueryCYLENOCreditAsset writes out one field at a time.
                    var type = field == 5508 || field == 2732 ? T2PackerFieldType.Char : field == 1690 ? T2PackerFieldType.Int : T2PackerFieldType.String;
                    // Every field gets the same two trailing arguments, so only the name and the
                    // type differ between fields.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(field), type, 16000000, 4);
                }
                // RequestPacker receives the request after all fields are declared and before any
                // value is added.
                RequestPacker.Invoke(packer, request);
                // Values match the array one for one: OpEntrustWay goes to the first code (5508,
                // Char) and BranchNo to the third (1690, Int), so inserting a value here without
                // also inserting a code shifts every later value onto the wrong field.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.MoneyType);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            }

            /// <summary>
            /// Copies named columns into the reply's Response. Each read passes a fallback value,
            /// so a column the server leaves out still gives a defined result.
            /// </summary>
            internal void ParseResponse(IT2UnPacker unpacker)
            {
                CreditAssetQryResponse response = reply.Response;
                // ClientId and FundAccount fall back to the values that were sent, so the response
                // still names the account when the server omits them.
                response.ClientId = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), request.ClientId);
                response.FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), request.FundAccount);
                response.MoneyType = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3650), "");
                response.FiRate = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37300), 0.0);
                response.MarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13360), 0.0);
                // Reads the same column as MarketValue but with a fallback of -1.0. If the column
                // is missing, MarketValue is 0.0 and MarketValueFlag is -1.0; if it holds 1500,
                // both are 1500.
                response.MarketValueFlag = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13360), -1.0);
                response.SlRate = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37318), 0.0);
                response.FreeIntRate = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37336), 0.0);
                // CreditStatus is read as a single character and falls back to '0'.
                response.CreditStatus = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(37366), '0');
                response.PerAssurescaleValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35510), 0.0);
                response.RealRate = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37396), 0.0);
                response.TotalAsset = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37024), 0.0);
                response.TotalDebit = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35484), 0.0);
                response.EnableBailBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(15822), 0.0);
                response.EnableBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(5818), 0.0);
                response.CurrentBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(5784), 0.0);
                response.SloSellBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35318), 0.0);
                response.EnableOutAsset = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36444), 0.0);
                response.UnderlyMarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36320), 0.0);
                response.FiAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37418), 0.0);
                response.FinCompactBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35234), 0.0);
                response.FinCompactFare = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35854), 0.0);
                response.FiTotalDebit = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37434), 0.0);
                response.SloMarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36260), 0.0);
                response.SloCompactFare = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36180), 0.0);
                response.SlTotalDebts = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37466), 0.0);
                response.FinMaxQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35726), 0.0);
                response.FinEnableQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35756), 0.0);
                response.FinUsedQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35792), 0.0);
                response.SloCompactBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35276), 0.0);
                response.SloMaxQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36052), 0.0);
                response.SloEnableQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36082), 0.0);
                response.SloUsedQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36118), 0.0);
                response.Rights = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37498), 0.0);
                response.RightsUncomer = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37514), 0.0);
                response.RightsQty = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37546), 0.0);
                response.RightsQtyUncomer = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37570), 0.0);
                response.TotalCredit = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37610), 0.0);
                response.TotalCreditAvl = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37638), 0.0);
                response.FinEnrepaidBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35682), 0.0);
                response.CanReplyAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37674), 0.0);
                response.CashAsset = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(28202), 0.0);
                response.AssureEnbuyBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35556), 0.0);
                // GetDouble gives 0.0 both for a missing column and for a real zero, so the column
                // index lookup records whether AssureEnbuyBalance was actually returned.
                response.HasAssureEnbuyBalance = unpacker.FindColIndex(FieldNameTable.FieldNames.yqHGJ2SXdjj(35556)) != -1;
            }

            internal void HandleError(Exception ex)
            {
                // The exception message becomes the reply's error, so callers get a Reply rather
                // than an exception.
                reply.SetError(ex.Message);
                // The same message goes to DetectReloginRequired; both query methods check
                // ReloginRequired before sending.
                Api.DetectReloginRequired(ex.Message);
            }
        }

        private sealed partial class CapitalQryClosure
        {
            /// <summary>
            /// Holds a capital query request, its reply and the owning API in the same shape as
            /// CreditAssetQryContext.
            /// </summary>
            public CapitalQryRequest request;
            public Reply<CapitalQryResponse> reply;
            public PTradeApi Api;
        }

        /// <summary>
        /// Builds a context that owns the request and a new reply, then lets UfxFunction drive the
        /// context's pack, unpack and error methods.
        /// </summary>
        public async Task<Reply<CreditAssetQryResponse>> CreditAssetQry(CreditAssetQryRequest request)
        {
            CreditAssetQryContext context = new CreditAssetQryContext();
            context.request = request;
            context.Api = this;
            context.reply = new Reply<CreditAssetQryResponse>();
            // When a relogin is pending, the reply gets its error from ReplyWithError and no
            // server call is made.
            if (this.ReloginRequired)
            {
                this.ReplyWithError(context.reply);
                return context.reply;
            }
            // The handlers are bound to this context, so whichever of them the call invokes writes
            // into context.reply.
            await new UfxFunction(SysNodeId) {
                FunctionNo = 362825,
                PackerHandler = context.PackRequest,
                UnPackerHandler = context.ParseResponse,
                ExceptionHandler = context.HandleError
            }.Call();
            // The same reply object is returned whether it was filled by ParseResponse or given an
            // error by HandleError.
            return context.reply;
        }

        /// <summary>
        /// Sends the same function and request as CreditAssetQry, but its inline handlers capture
        /// request and reply directly and read a different set of response columns.
        /// </summary>
        public async Task<Reply<CreditAssetQryResponse>> QueryCYLENOCreditAsset(CreditAssetQryRequest request)
        {
            Reply<CreditAssetQryResponse> reply = new Reply<CreditAssetQryResponse>();
            if (this.ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }
            await new UfxFunction(SysNodeId) {
                FunctionNo = 362825,
                PackerHandler = delegate (IT2Packer packer) {
                    // Declares the same thirteen fields, with the same types and order, as the
                    // array in CreditAssetQryContext.PackRequest. The value sequence below has to
                    // keep matching this order.
                    HeaderPacker.Invoke(packer);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3650), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
                    // As in PackRequest, RequestPacker sits between the field declarations and the
                    // values.
                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = delegate (IT2UnPacker unpacker) {
                    // Unlike ParseResponse, this handler reads fetch, frozen, debt, interest and
                    // short-sell columns and leaves out the quota, rate and rights columns.
                    CreditAssetQryResponse creditAssetQryResponse = reply.Response;
                    // FundAccount always comes from the request here and is never read from the
                    // response.
                    creditAssetQryResponse.FundAccount = request.FundAccount;
                    creditAssetQryResponse.EnableBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(5818), 0.0);
                    creditAssetQryResponse.FetchBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(15996), 0.0);
                    creditAssetQryResponse.FrozenBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(18488), 0.0);
                    // MarketValue is read from a different column than in ParseResponse.
                    creditAssetQryResponse.MarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37704), 0.0);
                    // MarketValueFlag still reads the column that ParseResponse uses for
                    // MarketValue, so here the flag and MarketValue can come from different
                    // columns.
                    creditAssetQryResponse.MarketValueFlag = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13360), -1.0);
                    creditAssetQryResponse.UnderlyMarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36320), 0.0);
                    creditAssetQryResponse.FundBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(28132), 0.0);
                    creditAssetQryResponse.AssetBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13934), 0.0);
                    creditAssetQryResponse.EnableBailBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(15822), 0.0);
                    creditAssetQryResponse.CreditQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(28358), 0.0);
                    creditAssetQryResponse.FinEnableQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35756), 0.0);
                    creditAssetQryResponse.SloEnableQuota = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(36082), 0.0);
                    creditAssetQryResponse.PerAssurescaleValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35510), 0.0);
                    creditAssetQryResponse.TotalDebit = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35484), 0.0);
                    creditAssetQryResponse.FundDebt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37728), 0.0);
                    creditAssetQryResponse.StockDebt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37750), 0.0);
                    creditAssetQryResponse.FundInterestFee = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37774), 0.0);
                    creditAssetQryResponse.StockInterestFee = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37812), 0.0);
                    creditAssetQryResponse.ShortsellTotalBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37852), 0.0);
                    creditAssetQryResponse.ShortsellAvailBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37902), 0.0);
                    creditAssetQryResponse.ShortsellFrozenBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(37952), 0.0);
                    creditAssetQryResponse.SloEnrepaidBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35638), 0.0);
                    creditAssetQryResponse.FinEnrepaidBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35682), 0.0);
                    creditAssetQryResponse.FinCompactBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35234), 0.0);
                    creditAssetQryResponse.SloCompactBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35276), 0.0);
                    creditAssetQryResponse.CashAsset = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(28202), 0.0);
                    creditAssetQryResponse.AssureEnbuyBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(35556), 0.0);
                    // Records whether the AssureEnbuyBalance column exists, so a missing column
                    // can be told apart from a returned 0.0.
                    creditAssetQryResponse.HasAssureEnbuyBalance = unpacker.FindColIndex(FieldNameTable.FieldNames.yqHGJ2SXdjj(35556)) != -1;
                },
                ExceptionHandler = delegate (Exception ex) {
                    // Error handling matches HandleError: it sets the error on the captured reply
                    // and then passes the message to DetectReloginRequired.
                    reply.SetError(ex.Message);
                    this.DetectReloginRequired(ex.Message);
                }
            }.Call();
            // Returns the captured reply after Call completes, filled by the unpacker or carrying
            // the error.
            return reply;
        }
    }
}
