using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// The collateral securities transfer: sent as PTradeApi.SecuTransfer sends it (function 362890, its fields), the
        /// common block under the field ids of this API's other transfers; the stock account is the
        /// request's own, as this API's orders send it.
        /// </summary>
        public async Task<Reply<SecuTransferResponse>> SecuTransfer(SecuTransferRequest request)
        {
            var reply = new Reply<SecuTransferResponse>();
            await new UfxFunction()
            {
                FunctionNo = 362890,
                PackerHandler = packer =>
                {
                    // Seventeen fields, seventeen values, in the same order.
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(22460), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(20544), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(8686), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(8712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(8418), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(8440), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(1002), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(31038), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetName(4210), T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.OccurAmount);
                    packer.AddValue(request.TransDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.CrdttransType);
                    packer.AddValue(request.StockAccount);
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }
    }

    public partial class UFTApi : ISecuApi, ITradeApi
    {
        // The algo members 018's algo order panel and scheme list call: no UFT function of these
        // pieces does them, so each is sent as PTradeApi's member of the same name sends it.
        public Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfos(QueryStrategyInfoRequest request) => PTrade.QueryStrategyInfos(request);
        public Task<Reply<QueryStrategyParameterResponse>> QueryStrategyParameters(QueryStrategyParameterRequest request) => PTrade.QueryStrategyParameters(request);
        public Task<Reply<QuerySchemeInfoResponse>> QueryH5SchemeInfos(QuerySchemeInfoRequest request) => PTrade.QueryH5SchemeInfos(request);
        public Task<Reply<QuerySchemeInsInfoResponse>> QueryH5SchemeInsInfos(QuerySchemeInsInfoRequest request) => PTrade.QueryH5SchemeInsInfos(request);
        public Task<Reply<SchemeTerminateResponse>> SchemeTerminate(SchemeTerminateRequest request) => PTrade.SchemeTerminate(request);
    }

    public partial class UFTApi
    {
        /// <summary>
        /// 融资融券指标查询：PTradeApi 的同名函数号，经 UFT 的登录与身份字段送出
        /// </summary>
        public async Task<Reply<MarginIndicatorResponse>> QueryMarginIndicator(MarginIndicatorRequest request)
        {
            var reply = new Reply<MarginIndicatorResponse>();
            await new UfxFunction()
            {
                FunctionNo = MarginIndicatorRequest.FunctionNo,
                PackerHandler = packer =>
                {
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                },
                UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new MarginIndicatorResponse());
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }
    }

    public partial class UFTApi
    {
        // No UFT function of these pieces sends the simple basket's stock-account option order or its
        // cancel: they are sent as PTradeApi's members of the same name send them.
        public Task<int> OptAcctStockEntrustAsync(OptAcctStockEntrustRequest request, int requestId) => PTrade.OptAcctStockEntrustAsync(request, requestId);
        public Task<int> OptAcctStockEntrustWithdrawAsync(OptAcctStockEntrustWithdrawRequest request, int requestId) => PTrade.OptAcctStockEntrustWithdrawAsync(request, requestId);
    }

    public partial class UFTApi
    {
        /// <summary>
        /// No UFT function of UFTApi's pieces withdraws these orders: sent as PTradeApi's member of
        /// the same name sends them.
        /// </summary>
        public Task<Reply<ExtfinWithdrawResponse>> ExtfinWithdraw(ExtfinWithdrawRequest request) => PTrade.ExtfinWithdraw(request);

        public Task<Reply<SecuBprWithdrawResponse>> SecuBprWithdraw(SecuBprWithdrawRequest request) => PTrade.SecuBprWithdraw(request);
    }
}
