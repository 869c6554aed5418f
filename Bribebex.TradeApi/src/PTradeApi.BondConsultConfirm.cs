/*
 * Sends three bond order requests to the back end through UfxFunction calls, and turns each
 * successful answer into an order record passed to UfxCallback.HandleEntrustReply. Each method
 * follows the same path. It looks up the stock account for the request's exchange type, declares
 * the request columns, calls RequestPacker, appends one value per column in the same order, and
 * then awaits Call. The reply object is shared by the handlers: ExceptionHandler writes an error
 * message into it, and the unpack handler does nothing once it holds an error. The methods differ
 * in function number, column set, how the order number is formatted and which extra fields reach
 * the callback record.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Sends the consult order request with function 362215 and returns the reply. On success,
        /// the reply carries the formatted order number, and an order record for the same order has
        /// already been handed to UfxCallback.
        /// </summary>
        public async Task<Reply<BondConsultEntrustResponse>> BondConsultEntrust(BondConsultEntrustRequest request)
        {
            // Created before the call so that both handlers can close over it. The unpack handler
            // fills in its Response, and ExceptionHandler records its error state.
            var reply = new Reply<BondConsultEntrustResponse>();

            // Looked up once, outside the pack handler, by the request's exchange type. The result
            // is not a request field, yet it is sent as the value that follows the exchange type.
            var stockAccount = this.GetStockAccount(request.ExchangeType);
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362215,
                PackerHandler = (packer) =>
                {
                    // HeaderPacker runs before any of this request's own columns are declared, and
                    // each of the three methods keeps that same order.
                    HeaderPacker(packer);

                    // Declares 34 columns. The 34 AddValue calls below must stay in exactly this
                    // order with matching types, because AddValue takes no column name and values
                    // pair with columns by position. For example, the third column is Int and
                    // receives BranchNo, and the thirteenth is Double and receives EntrustPrice.
                    // Adding or removing a column means changing both lists at the same position.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32830), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11972), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32794), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(33204), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32710), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31796), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31822), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31904), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31854), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11486), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(25404), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31678), T2PackerFieldType.String, 16000000, 4);

                    // Sits between the last column declaration and the first value, at the same
                    // point as in the other two methods.
                    RequestPacker(packer, request);

                    // From here on, each value fills the next declared column. OpEntrustWay goes
                    // into the first column, which is declared Char.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    // The account resolved before the call fills the tenth column, directly after
                    // ExchangeType, in this method and in the two below.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    // EntrustAmount pairs with the twelfth column, declared Int, and the Double
                    // and Char columns after it take EntrustPrice and EntrustBs.
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.TraderId);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.OppoAgency);
                    packer.AddValue(request.OppoTraderId);
                    packer.AddValue(request.OppoBondInvestorId);
                    packer.AddValue(request.OppoBondInvestorType);
                    packer.AddValue(request.CbpConferId);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    // RegisteSureFlag pairs with the Char column declared 32nd. PtEntrustSrc and
                    // SettleType then fill the last Int and String columns, which brings the count
                    // to 34.
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.SettleType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Does nothing when an error is already recorded in the reply. In that case no
                    // order number is read and no callback fires, so the caller sees only the
                    // error.
                    if (!reply.HasError)
                    {
                        // InitDate and EntrustTime are later copied from this response object as
                        // it stands, because nothing in this handler sets them.
                        var rsp = reply.Response;

                        // ExtractEntrustNo reads the order number from the answer, and
                        // FormatMessage receives it together with the request's exchange type. The
                        // formatted value is what both the returned response and the callback
                        // record carry.
                        var entrust_no = this.FormatMessage(this.ExtractEntrustNo(unpacker), request.ExchangeType);
                        rsp.EntrustNo = entrust_no;

                        // API下单回调
                        var cb_rsp = new EntrustQryResponse
                        {
                            InitDate = rsp.InitDate,
                            ExchangeType = request.ExchangeType,    // 交易市场
                            EntrustNo = rsp.EntrustNo, // 委托号
                            StockCode = request.StockCode, // 证券代码
                            FundAccount = request.FundAccount,    // 资金账号
                            EntrustBS = request.EntrustBs, // 委托方向
                            EntrustAmount = request.EntrustAmount,  // 委托数量
                            EntrustingAmount = request.EntrustAmount, // 未成交委托数量
                            EntrustPrice = request.EntrustPrice, // 委托价格
                            EntrustStatus = '0',   // 委托状态：0 未成交
                            EntrustType = '0',     // 委托类型：0 成功委托
                            EntrustTime = rsp.EntrustTime, // 委托时间
                            EntrustProp = FieldNameTable.FieldNames.Get(53210),  // 委托属性
                            QuoteNo = request.QuoteNo,
                            OppoTraderId = request.OppoTraderId,
                            OppoBondInvestorId = request.OppoBondInvestorId,
                            CbpconferID = request.CbpConferId,
                        };
                        // The record reports the order as just accepted with nothing filled, so
                        // the whole EntrustAmount is also the outstanding amount. EntrustProp here
                        // is always the same field-table entry, whereas the confirmation method
                        // below chooses between two.
                        UfxCallback.HandleEntrustReply(cb_rsp, false);
                    }
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); },
            }.Call();

            // Returned whether or not the call failed, so callers check HasError before they rely
            // on Response.
            return reply;
        }

        /// <summary>
        /// Sends the confirmation request with function 362216. As in BondConsultEntrust, the
        /// formatted order number goes into the reply and an order record reaches UfxCallback, but
        /// the market used for both comes from a fixed field-table entry, not from the request.
        /// </summary>
        public async Task<Reply<BondConsultComfirmEntrustResponse>> BondConsultComfirmEntrust(BondConsultComfirmEntrustRequest request)
        {
            var reply = new Reply<BondConsultComfirmEntrustResponse>();

            // Still looked up by request.ExchangeType, even though the unpack handler formats the
            // order number against a fixed market.
            var stockAccount = this.GetStockAccount(request.ExchangeType);
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362216,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);

                    // The positional pairing rule is the same, 34 columns against 34 values, but
                    // the order differs from BondConsultEntrust. The first ten match, then
                    // BrpInvestorName, TraderId, ExecId and TradeReportType come before the client
                    // identity fields, and the order details follow after those.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32710), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32830), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32978), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(53220), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
                    // This Int column is the 21st and pairs with PtEntrustSrc. The Int, Double and
                    // Char columns after the next one then take EntrustAmount, EntrustPrice and
                    // EntrustBs.
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11972), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32794), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(33204), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31822), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31796), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31904), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31854), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(33562), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11486), T2PackerFieldType.String, 16000000, 4);

                    // Keeps the same place between columns and values as in the other two methods.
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
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.TraderId);
                    packer.AddValue(request.ExecId);
                    // TradeReportType is both sent here and read again after the answer, where it
                    // decides the callback record's EntrustProp.
                    packer.AddValue(request.TradeReportType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.OppoTraderId);
                    packer.AddValue(request.OppoAgency);
                    packer.AddValue(request.OppoBondInvestorId);
                    packer.AddValue(request.OppoBondInvestorType);
                    // TradeId and CbpconferId fill the last two columns, which completes the 34
                    // values.
                    packer.AddValue(request.TradeId);
                    packer.AddValue(request.CbpconferId);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Skips the order number and the callback entirely when the reply already
                    // holds an error.
                    if (!reply.HasError)
                    {
                        var rsp = reply.Response;

                        // Unlike BondConsultEntrust, the order number is formatted with a fixed
                        // field-table entry rather than request.ExchangeType. The same entry is
                        // written as the record's ExchangeType, so the reported market never
                        // depends on what the request carried.
                        var entrust_no = this.FormatMessage(this.ExtractEntrustNo(unpacker), FieldNameTable.FieldNames.Get(8196));
                        rsp.EntrustNo = entrust_no;

                        // API下单回调
                        var cb_rsp = new EntrustQryResponse
                        {
                            InitDate = rsp.InitDate,
                            ExchangeType = FieldNameTable.FieldNames.Get(8196), // 交易市场
                            EntrustNo = rsp.EntrustNo, // 委托号
                            StockCode = request.StockCode,        // 证券代码
                            FundAccount = request.FundAccount,     // 资金账号
                            EntrustBS = request.EntrustBs,         // 委托方向
                            EntrustAmount = request.EntrustAmount, // 委托数量
                            EntrustingAmount = request.EntrustAmount, // 未成交委托数量
                            EntrustPrice = request.EntrustPrice,   // 委托价格
                            EntrustStatus = '0',    // 委托状态：0 未成交
                            EntrustType = '0',      // 委托类型：0 成功委托
                            EntrustTime = rsp.EntrustTime,         // 委托时间
                            QuoteNo = request.QuoteNo,
                            OppoTraderId = request.OppoTraderId,
                            OppoBondInvestorId = request.OppoBondInvestorId,
                            CbpconferID = request.CbpConferId,
                        };
                        // Chooses EntrustProp from TradeReportType. A value of '3' gives one
                        // field-table entry, and any other value, including the default char,
                        // gives the entry that BondConsultEntrust always uses.
                        if (request.TradeReportType == '3')
                        {
                            cb_rsp.EntrustProp = FieldNameTable.FieldNames.Get(53256);
                        }
                        else
                        {
                            cb_rsp.EntrustProp = FieldNameTable.FieldNames.Get(53210);
                        }
                        // Fires only after EntrustProp has been set on either branch, so the
                        // record is complete when it is handed over.
                        UfxCallback.HandleEntrustReply(cb_rsp, false);
                    }
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); },
            }.Call();

            // As above, failures that reach ExceptionHandler come back as an error in this reply,
            // not as an exception.
            return reply;
        }

        /// <summary>
        /// The click-to-trade order shares function number 362215 with BondConsultEntrust; its
        /// fields are those of the negotiated confirmation (362216) less the password.
        /// </summary>
        public async Task<Reply<BondClickEntrustResponse>> BondClickEntrust(BondClickEntrustRequest request)
        {
            // Created before the call so that both handlers share it.
            var reply = new Reply<BondClickEntrustResponse>();

            // Resolved from request.ExchangeType before packing, like the other methods, although
            // the callback record below sends a null market.
            var stockAccount = this.GetStockAccount(request.ExchangeType);
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362215,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);

                    // Declares 30 columns against the 30 values below. Compared with the
                    // confirmation method, there is no ExecId, TradeReportType, TradeId or
                    // CbpconferId value, and ExecInfo takes the single place that ExecId and
                    // TradeReportType held there.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32710), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32830), T2PackerFieldType.String, 16000000, 4);
                    // The only column named by a string literal rather than a FieldNameTable
                    // lookup. It is the twelfth column and pairs with request.ExecInfo, the
                    // twelfth value.
                    packer.AddField("exec_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
                    // This Int column is the 19th and pairs with PtEntrustSrc, which sits two
                    // places earlier than in the confirmation method because of the columns left
                    // out above.
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(11972), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(32794), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(33204), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31822), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31796), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31904), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(31854), T2PackerFieldType.String, 16000000, 4);

                    // Same position relative to the column declarations and the values as in the
                    // other two methods.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    // UserToken follows FundAccount directly here, so it is the sixth value and
                    // pairs with the sixth column. Any column added above must be matched by a
                    // value at the same position.
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.TraderId);
                    // ExecInfo fills the literal-named column. Moving either one alone would shift
                    // every later value onto the wrong column.
                    packer.AddValue(request.ExecInfo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.OppoTraderId);
                    packer.AddValue(request.OppoAgency);
                    packer.AddValue(request.OppoBondInvestorId);
                    // OppoBondInvestorType is the last value, matching the thirtieth and final
                    // column, the String one declared last.
                    packer.AddValue(request.OppoBondInvestorType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Skips reading the answer when the reply already holds an error, as in the
                    // other two methods.
                    if (!reply.HasError)
                    {
                        var rsp = reply.Response;

                        // The order number is formatted with null as the market, and the record
                        // below also carries a null ExchangeType, so neither depends on
                        // request.ExchangeType.
                        var entrust_no = this.FormatMessage(this.ExtractEntrustNo(unpacker), null);
                        rsp.EntrustNo = entrust_no;

                        // API下单回调
                        var cb_rsp = new EntrustQryResponse
                        {
                            InitDate = rsp.InitDate,
                            ExchangeType = null,     // 交易市场
                            EntrustNo = rsp.EntrustNo, // 委托号
                            StockCode = request.StockCode,        // 证券代码
                            FundAccount = request.FundAccount,     // 资金账号
                            EntrustBS = request.EntrustBs,         // 委托方向
                            EntrustAmount = request.EntrustAmount, // 委托数量
                            EntrustingAmount = request.EntrustAmount, // 未成交委托数量
                            EntrustPrice = request.EntrustPrice,   // 委托价格
                            EntrustStatus = '0',    // 委托状态：0 未成交
                            EntrustType = '0',      // 委托类型：0 成功委托
                            EntrustTime = rsp.EntrustTime,          // 委托时间
                        };
                        // The record leaves out EntrustProp, QuoteNo, OppoTraderId,
                        // OppoBondInvestorId and CbpconferID, which the other two methods fill.
                        // They keep whatever defaults EntrustQryResponse gives them.
                        UfxCallback.HandleEntrustReply(cb_rsp, false);
                    }
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); },
            }.Call();

            // Callers check HasError on this reply before trusting EntrustNo.
            return reply;
        }
    }
}
