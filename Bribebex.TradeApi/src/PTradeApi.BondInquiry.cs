/*
 * Three bond order calls share one shape. Each looks up a stock account from the request's
 * exchange type, builds a UfxFunction on this instance's SysNodeId with its own function number,
 * and awaits Call. The packer handler calls HeaderPacker, declares the fields, calls
 * RequestPacker, then adds the values in the same positional order as the fields. The unpacker
 * handler fills the response's EntrustNo only while the reply has no error, and the exception
 * handler records an exception's message on that same reply. The method then returns that reply.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Sends function 362234 with 29 declared fields and 29 values. Unlike BondInquiryEntrust,
        /// it also sends ExchangeType, EntrustPrice, ExecId and QuoteReqId, and it sends no
        /// SettleType.
        /// </summary>
        async public Task<Reply<BondInquiryQuoteEntrustResponse>> BondInquiryQuoteEntrust(BondInquiryQuoteEntrustRequest request)
        {
            // The lookup runs before the UfxFunction exists. An exception here faults the returned
            // task directly instead of reaching ExceptionHandler, and no call is sent. The lambda
            // below uses this already computed value.
            var stockAccount = GetStockAccount(request.ExchangeType);
            // All three handler lambdas capture this one reply object, write into it, and the
            // method returns it.
            var reply = new Reply<BondInquiryQuoteEntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362234,
                PackerHandler = (packer) =>
                {
                    // HeaderPacker runs before any field declaration, so whatever it adds comes
                    // ahead of the fields declared below.
                    HeaderPacker(packer);
                    // Fields and the AddValue calls below pair up by position: the ninth field,
                    // 4210, receives stockAccount, and the tenth, 1002, receives ExchangeType.
                    // Inserting or removing a field needs a matching value at the same index, or
                    // every later value shifts onto a different field.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                    // Declared Int; its value is EntrustAmount, the twelfth value, which comes
                    // just before EntrustPrice for field 488.
                    packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32830), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32978), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32794), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(33204), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(53090), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11972), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                    // RequestPacker is given the whole request between the field declarations and
                    // the first value. This position is the same in all three methods.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // stockAccount is the looked-up value, not a request property, and fills field
                    // 4210.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);//市场代码
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBS);//买卖方向
                    packer.AddValue(request.TraderId);//交易员
                    packer.AddValue(request.ExecId);//执行人
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    // QuoteReqId fills field 53090, the twentieth position; it is sent only by
                    // this function.
                    packer.AddValue(request.QuoteReqId);//询价编号
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    // The twenty-ninth and last value, paired with the Int field 8936.
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // If an error has already been set on the reply, EntrustNo is left as the
                    // response already holds it.
                    if (!reply.HasError)
                    {
                        // The result of ExtractEntrustNo on the unpacker is passed with the
                        // literal "82315" to FormatMessage, and that output becomes EntrustNo. All
                        // three methods use this same pair of calls and literal.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "82315");
                    }
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); }
            }.Call();
            // The reply is returned whether or not an error was recorded; callers tell the cases
            // apart through HasError. Only the exception's message is kept.
            return reply;
        }

        /// <summary>
        /// Sends function 362233 with 30 fields and 30 values. ExchangeType serves only the account
        /// lookup and is not sent as a value. SettleType is appended last under field 31678.
        /// </summary>
        async public Task<Reply<BondInquiryEntrustResponse>> BondInquiryEntrust(BondInquiryEntrustRequest request)
        {
            var stockAccount = GetStockAccount(request.ExchangeType);
            var reply = new Reply<BondInquiryEntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362233,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // Pairing is positional as in the quote call, but the order differs: here 1328
                    // (EntrustProp) precedes 456 (EntrustAmount), and the values follow that
                    // order. Each field number therefore keeps the same property across both
                    // methods.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                    // 52906 is declared Char here and carries AnonymousFlag. BondConsult declares
                    // the same name as Int for AccountType, so declarations are specific to each
                    // function number and can't be copied between methods unchanged.
                    packer.AddField(FieldNameTable.FieldNames.Get(52906), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11972), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32830), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32794), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(33204), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32710), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(53118), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(53152), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31678), T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustAmount);
                    // The property here is EntrustBs, while the quote call reads EntrustBS. Both
                    // fill field 394.
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.AnonymousFlag);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.TraderId);//交易员
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    // Values nineteen to twenty-one (BrpInvestorName, OppoAgencyStr,
                    // OppoBondInvestorTypeStr) appear only in this call and fill fields 32710,
                    // 53118 and 53152.
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.OppoAgencyStr);
                    packer.AddValue(request.OppoBondInvestorTypeStr);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    // This is the thirtieth and last value. Removing it without removing field
                    // 31678 would leave that field with no value.
                    packer.AddValue(request.SettleType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Same guard as the quote call: a reply already holding an error gets no
                    // EntrustNo.
                    if (!reply.HasError)
                    {
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "82315");
                    }
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Sends a negotiated order; its fields are declared by numeric name, in the order of the
        /// values.
        /// </summary>
        async public Task<Reply<BondConsultEntrustResponse>> BondConsult(BondConsultEntrustRequest request)
        {
            // As in the other two methods, the lookup happens outside the handlers and is keyed by
            // ExchangeType, which this call doesn't send.
            var stockAccount = GetStockAccount(request.ExchangeType);
            var reply = new Reply<BondConsultEntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 363033,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // Fields here are named by literal numeric strings through the two-argument
                    // AddField. The other methods use FieldNameTable.FieldNames.Get with two extra
                    // numeric arguments instead. There are 31 fields paired with 31 values.
                    packer.AddField("5508", T2PackerFieldType.Char);
                    packer.AddField("5540", T2PackerFieldType.String);
                    packer.AddField("1690", T2PackerFieldType.Int);
                    packer.AddField("3628", T2PackerFieldType.String);
                    packer.AddField("1032", T2PackerFieldType.String);
                    packer.AddField("94", T2PackerFieldType.String);
                    packer.AddField("142", T2PackerFieldType.String);
                    packer.AddField("2732", T2PackerFieldType.Char);
                    packer.AddField("4210", T2PackerFieldType.String);
                    packer.AddField("1712", T2PackerFieldType.String);
                    packer.AddField("1328", T2PackerFieldType.String);
                    packer.AddField("456", T2PackerFieldType.Int);
                    packer.AddField("394", T2PackerFieldType.Char);
                    // Fields 42759, 42768 and 42769 take the fourteenth to sixteenth values:
                    // NegotiationFlag, RenewalFlag and ExtensionFlag.
                    packer.AddField("42759", T2PackerFieldType.Char);   //议价标识
                    packer.AddField("42768", T2PackerFieldType.Char);   //是否续期
                    packer.AddField("42769", T2PackerFieldType.Char);   //到期后是否展期
                    // Declared Int to line up with the AddInt call for AccountType at the
                    // seventeenth position.
                    packer.AddField("52906", T2PackerFieldType.Int);    //投资者账户类型
                    packer.AddField("11972", T2PackerFieldType.String);
                    packer.AddField("32830", T2PackerFieldType.String);
                    packer.AddField("32794", T2PackerFieldType.String);
                    packer.AddField("33204", T2PackerFieldType.String);
                    packer.AddField("3612", T2PackerFieldType.String);
                    // 99200 sits twenty-third, directly after Remark's field 3612, so it receives
                    // Remark2.
                    packer.AddField("99200", T2PackerFieldType.Char);   //备注2
                    packer.AddField("8686", T2PackerFieldType.String);
                    packer.AddField("8712", T2PackerFieldType.String);
                    packer.AddField("8418", T2PackerFieldType.String);
                    packer.AddField("8440", T2PackerFieldType.String);
                    packer.AddField("612", T2PackerFieldType.String);
                    packer.AddField("4240", T2PackerFieldType.String);
                    packer.AddField("8936", T2PackerFieldType.Int);
                    packer.AddField("31678", T2PackerFieldType.String);
                    // Same position for RequestPacker as in the other two methods: after all field
                    // declarations and before the first value.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.NegotiationFlag);   //议价标识
                    packer.AddValue(request.RenewalFlag);       //是否续期
                    packer.AddValue(request.ExtensionFlag);     //到期后是否展期
                    // AccountType is the only value here added with AddInt; every other value goes
                    // through AddValue.
                    packer.AddInt(request.AccountType);         //账户类型           
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.TraderId);          //交易员
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.Remark);
                    // Remark2 follows Remark, matching the order of fields 3612 then 99200 above.
                    packer.AddValue(request.Remark2);           //备注2
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    // SettleType is the thirty-first and last value, matching field 31678 as in
                    // BondInquiryEntrust.
                    packer.AddValue(request.SettleType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Same guard as the other two methods: no EntrustNo once the reply holds an
                    // error.
                    if (!reply.HasError)
                    {
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "82315");
                    }
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); }
            }.Call();
            // The reply is returned even when an error was recorded; the exception handler keeps
            // only the message in the reply's error.
            return reply;
        }
    }
}
