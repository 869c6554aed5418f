/*
 * Sends two bond-trading orders, a quote-response entrust and a bid-book entrust, through UFX
 * function calls and turns each answer into a typed reply. Each method first resolves the stock
 * account for the request's exchange type. It then builds a UfxFunction whose packer handler
 * writes a header, a fixed list of field definitions and one value per field. The unpacker handler
 * reads the entrust number, and the exception handler records failures on the same reply object.
 * The lambdas capture the reply, so everything they record appears in the reply returned after
 * Call completes.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.TradeApi;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// PTrade接口
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 债券报价请求委托

        /// <summary>
        /// 债券报价请求委托
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns></returns>
        public async Task<Reply<BondInquiryQuoteQrespEntrustResponse>> BondInquiryQuoteQrespEntrust(BondInquiryQuoteQrespEntrustRequest request)
        {
            // The reply is created before the call so the packer, unpacker and exception lambdas
            // can all write to it; it is returned whether or not an error was recorded.
            var reply = new Reply<BondInquiryQuoteQrespEntrustResponse>();

            // The account is looked up once, outside the packer lambda, using the exchange type on
            // the request; its value is packed later in the position after the exchange type.
            var stockAccount = GetStockAccount(request.ExchangeType);

            // FunctionNo selects the remote service, and the three handlers are the only path by
            // which request data goes out and results come back.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362235,
                PackerHandler = packer =>
                {
                    // The header is packed before any request field definition, so these
                    // definitions follow whatever HeaderPacker writes.
                    HeaderPacker(packer);
                    // Twenty-eight field definitions are declared here; the AddValue calls below
                    // must supply exactly one value for each, in the same order, so adding or
                    // moving a field means moving its value too.
                    packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("488", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1328", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("394", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("32830", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("11972", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("32794", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("33204", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("53036", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("53062", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("612", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("4240", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8936", T2PackerFieldType.Int, 16000000, 4);

                    // RequestPacker receives the whole request and runs between the field
                    // definitions and the values.
                    RequestPacker(packer, request);
                    // The first eight values are operator and client identity data, including
                    // password and user token, and they match the first eight field definitions
                    // above.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);

                    // The exchange type and the resolved stock account sit at positions nine and
                    // ten; swapping them would shift every later value against its field type.
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.TraderId);
                 
                    // The last twelve values cover agency, investor, quote identifiers, client
                    // device details and asset data, which brings the total to 28 values for 28
                    // fields.
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.QuotereqId);
                    packer.AddValue(request.QuoteIdStr);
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
                    // When an error is already set on the reply, no entrust number is extracted
                    // and the response stays as it is.
                    if (reply.HasError) return;

                    // The extracted entrust number is passed through FormatMessage with the fixed
                    // argument "8196"; the bid-book method passes the exchange type in this
                    // position instead.
                    reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "8196");
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept, which turns a failed call into an error
                    // reply rather than an empty response.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Callers should check the reply for an error before reading EntrustNo, since the
            // number is not filled in on the error path.
            return reply;
        } 

        #endregion
        #region 债券报价竞价委托
        /// <summary>
        /// 债券报价竞价委托
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns></returns>
        public async Task<Reply<BondBidBookEntrustResponse>> BondBidBookEntrust(BondBidBookEntrustRequest request)
        {
            // The same reply pattern is used: a single object is shared by all three handlers and
            // returned at the end.
            var reply = new Reply<BondBidBookEntrustResponse>();
            // The exchange type is used only to find the account here; unlike the quote-response
            // method, it is not packed as a value of its own.
            var stockAccount = GetStockAccount(request.ExchangeType);
          
            // A different function number sends a bid-book entrust that uses a larger field set.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362236,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Thirty-one field definitions are declared; their order, not their names,
                    // decides which AddValue each one receives, and several definitions are shared
                    // with the quote-response method.
                    packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("32830", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("32794", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("32710", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("52878", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("24506", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("24486", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("52970", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("53004", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("52906", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("3612", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("612", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("4240", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8936", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("11972", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("33204", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("31678", T2PackerFieldType.String, 16000000, 4);

                    // As before, RequestPacker runs after every field definition and before the
                    // first value.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);

                    // After the eight identity values comes the stock account, followed by the bid
                    // terms such as the price range, minimum deal amount, trade date and anonymity
                    // flag.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.TraderId);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.BidDealWay);
                    packer.AddValue(request.DownPrice);
                    packer.AddValue(request.UpPrice);
                    packer.AddValue(request.MinDealAmount);
                    packer.AddValue(request.BidTradeDate);
                    packer.AddValue(request.AnonymousFlag);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    // Agency number, investor type and settle type come last here because their
                    // field definitions are the last three declared, bringing the total to 31
                    // values for 31 fields.
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.SettleType);
                },
                UnPackerHandler = unpacker =>
                {
                    // This guard skips extraction once an error is recorded, keeping an error
                    // reply free of an entrust number.
                    if (reply.HasError) return;

                    // FormatMessage receives the request's exchange type here, so the same
                    // extracted number can be formatted differently from the quote-response path.
                    reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), request.ExchangeType);
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        } 
        #endregion
    }
}
