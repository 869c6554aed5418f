/*
 * Queries a trading back end for stock positions, fund balances and fund flow records, each method
 * building a UfxFunction from a function number and three callbacks. The packer callback writes
 * one request row, the unpacker callback turns each reply row into a response object, and the
 * exception callback records the error message. Each method creates its reply, configures the
 * function, awaits Call and then returns that reply, which the callbacks write into. The balance
 * and flow queries capture their reply in lambdas, while the position query keeps request and
 * reply in a PositionQueryContext whose methods serve as the callbacks. Every packer declares all
 * of its fields first and then adds one value per field in the same order.
 */
namespace Bribebex.TradeApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using TORREBEX.Communication;
    using Bribebex.Core;


    /// <summary>
    /// 恒生服务接口实现.
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 持仓查询.
        /// </summary>
        /// <param name="request">持仓查询请求.</param>
        /// <returns>请求响应.</returns>
        public async Task<Reply<PositionQryResponse>> FundPositionQry(PositionQryRequest request)
        {
            // 设置返回结果.
            PositionQueryContext context = new PositionQueryContext();
            // The context's handler methods read request and reply when the function invokes them,
            // so both fields must be assigned before Call is awaited.
            context.request = request;
            // The caller receives this same reply object, whether it ends up holding response rows
            // or an error message set by OnPositionError.
            context.reply = new Reply<PositionQryResponse>();

            // 设置业务接口.
            UfxFunction function = new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_STOCK_QRY,
                PackerHandler = context.PackPositionQuery,
                UnPackerHandler = context.FillPositions,
                ExceptionHandler = context.OnPositionError,
            };

            // 执行调用.
            await function.Call();

            // 返回结果.
            return context.reply;
        }

        /// <summary>
        /// 资金查询.
        /// </summary>
        /// <param name="request">资金查询请求.</param>
        /// <returns>请求响应.</returns>
        public async Task<Reply<CapitalQryResponse>> FundAvailablQry(CapitalQryRequest request)
        {
            // 设置返回结果.
            Reply<CapitalQryResponse> reply = new Reply<CapitalQryResponse>();

            // 设置业务接口.
            UfxFunction function = new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_CLIENT_EXACT_FUND_ALL_QRY,

                // 请求打包.
                PackerHandler = packer =>
                {
                    // Fields are declared by numeric id here, while the position query declares
                    // them by name. All seven declarations come before any value, and the seven
                    // AddValue calls below must follow the same order, because values are matched
                    // to fields by position.
                    packer.AddField(5508, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(94, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(2732, T2PackerFieldType.Char, 16000000, 4);
                    // This order mirrors the field declarations one to one; for example, the third
                    // value, BranchNo, fills the third field, declared as Int. Adding, removing or
                    // reordering a value without the matching field change would shift every later
                    // value into the wrong field.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                },

                ExceptionHandler = ex => reply.SetError(ex.Message),

                UnPackerHandler = unPacker =>
                {
                    // 结果解析.
                    while (!unPacker.IsEOF)
                    {
                        // 构造响应对象.
                        List<CapitalQryResponse> result = reply.Result;
                        // Each field is read from the row under the cursor, so all seven reads
                        // must finish before Next advances it. An empty result never enters the
                        // loop and leaves reply.Result as the Reply constructor left it.
                        CapitalQryResponse response = new CapitalQryResponse
                        {
                            CurrentBalance = unPacker.GetDouble(5784),
                            EnableBalance = unPacker.GetDouble(5818),
                            FetchBalance = unPacker.GetDouble(15996),
                            MoneyType = unPacker.GetStr(3650),
                            MarketValue = unPacker.GetDouble(13360),
                            AssetBalance = unPacker.GetDouble(13934),
                            FundBalance = unPacker.GetDouble(28132),
                        };

                        // 添加响应.
                        result.Add(response);

                        // 移动游标.
                        unPacker.Next();
                    }
                },
            };

            // 执行调用.
            await function.Call();

            // 返回结果.
            return reply;
        }

        /// <summary>
        /// 资金/股份变动流水.
        /// </summary>
        /// <param name="request">资金/股份变动流水请求.</param>
        /// <returns>请求响应.</returns>
        public async Task<Reply<CapitalFlowQryResponse>> DelLogIqry(CapitalFlowQryRequest request)
        {
            // 设置返回结果.
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();

            // 设置业务接口.
            UfxFunction function = new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_FUNDJOUR_QRY,

                // 请求打包.
                PackerHandler = packer =>
                {
                    // Only six fields are declared here, with no AssetProp, so exactly six values
                    // follow below in the same order.
                    packer.AddField(5508, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(94, T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                },

                ExceptionHandler = ex => reply.SetError(ex.Message),

                UnPackerHandler = unPacker =>
                {
                    // 结果解析.
                    while (!unPacker.IsEOF)
                    {
                        // 构造响应对象.
                        List<CapitalFlowQryResponse> result = reply.Result;
                        // SerialNo is the only field in this row read with a second argument,
                        // string.Empty; every other field is read by id alone.
                        CapitalFlowQryResponse response = new CapitalFlowQryResponse
                        {
                            SerialNo = unPacker.GetStr(6678, string.Empty),
                            BusinessName = unPacker.GetStr(13524),
                            MoneyType = unPacker.GetStr(3650),
                            OccurBalance = unPacker.GetDouble(7814),
                            PostBalance = unPacker.GetDouble(16548),
                            Remark = unPacker.GetStr(3612),
                            PositionStr = unPacker.GetStr(3536),
                        };

                        // 添加响应.
                        result.Add(response);

                        // 移动游标.
                        unPacker.Next();
                    }
                },
            };

            // 执行调用.
            await function.Call();

            // 返回结果.
            return reply;
        }

        /// <summary>
        /// 当日成交流水查询.
        /// </summary>
        /// <param name="request">资金/股份变动流水请求.</param>
        /// <returns>请求响应.</returns>
        public async Task<Reply<CapitalFlowQryResponse>> DaysDelEntrust(CapitalFlowQryRequest request)
        {
            // 设置返回结果.
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();

            // 设置业务接口.
            UfxFunction function = new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_FUNDJOUR_QRY,

                // 请求打包.
                PackerHandler = packer =>
                {
                    // The packing below uses the same function number and the same six fields, in
                    // the same order, as DelLogIqry.
                    packer.AddField(5508, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(94, T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                },

                ExceptionHandler = ex => reply.SetError(ex.Message),

                UnPackerHandler = unPacker =>
                {
                    // 结果解析.
                    while (!unPacker.IsEOF)
                    {
                        // 构造响应对象.
                        List<CapitalFlowQryResponse> result = reply.Result;
                        // Rows are read into CapitalFlowQryResponse objects through the same ids
                        // as the flow query, one object per row until IsEOF.
                        CapitalFlowQryResponse response = new CapitalFlowQryResponse
                        {
                            SerialNo = unPacker.GetStr(6678, string.Empty),
                            BusinessName = unPacker.GetStr(13524),
                            MoneyType = unPacker.GetStr(3650),
                            OccurBalance = unPacker.GetDouble(7814),
                            PostBalance = unPacker.GetDouble(16548),
                            Remark = unPacker.GetStr(3612),
                            PositionStr = unPacker.GetStr(3536)

                        };

                        // 添加响应.
                        result.Add(response);

                        // 移动游标.
                        unPacker.Next();
                    }
                },
            };

            // 执行调用.
            await function.Call();

            // 返回结果.
            return reply;
        }

        /// <summary>
        /// 持仓查询上下文.
        /// </summary>
        private sealed partial class PositionQueryContext
        {
            /// <summary>
            /// The request whose filters PackPositionQuery sends; FundPositionQry sets it before
            /// the function runs.
            /// </summary>
            public PositionQryRequest request;
            /// <summary>
            /// The reply that FillPositions appends rows to and OnPositionError marks as failed.
            /// FundPositionQry returns this object.
            /// </summary>
            public Reply<PositionQryResponse> reply;

            /// <summary>
            /// 持仓查询打包：登录字段之后接请求的过滤条件，每个字段一个值.
            /// </summary>
            /// <param name="packer">打包器.</param>
            internal void PackPositionQuery(IT2Packer packer)
            {
                // Thirteen fields are declared by name, and the thirteen AddValue calls that
                // follow must keep this exact order. The login fields come first, followed by the
                // filters, from user_token through request_num.
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("query_direction", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                // Each value lands in the field at the same position: OpEntrustWay goes into
                // op_entrust_way, and so on down to RequestNum into request_num.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.QueryDirection);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.RequestNum);
            }

            /// <summary>
            /// 持仓结果解析.
            /// </summary>
            /// <param name="unPacker">解包器.</param>
            internal void FillPositions(IT2UnPacker unPacker)
            {
                // 结果解析.
                while (!unPacker.IsEOF)
                {
                    // 构造响应对象.
                    List<PositionQryResponse> result = reply.Result;
                    // Quantities are read with GetInt, prices and balances with GetDouble, and the
                    // two flags with GetChar, so a field's declared type decides which getter
                    // applies. Changing one needs the matching property type on
                    // PositionQryResponse. Each row's PositionStr is copied into the response as
                    // it is.
                    PositionQryResponse response = new PositionQryResponse
                    {
                        FundAccount = unPacker.GetStr(1032),
                        ExchangeType = unPacker.GetStr(1002),
                        StockAccount = unPacker.GetStr(4210),
                        StockCode = unPacker.GetStr(1712),
                        StockName = unPacker.GetStr(1736),
                        StockType = unPacker.GetStr(1760),
                        HoldAmount = unPacker.GetInt(16054),
                        CurrentAmount = unPacker.GetInt(7028),
                        EnableAmount = unPacker.GetInt(6768),
                        RealBuyAmount = unPacker.GetInt(7224),
                        RealSellAmount = unPacker.GetInt(7258),
                        UncomeBuyAmount = unPacker.GetInt(7112),
                        UncomeSellAmount = unPacker.GetInt(7150),
                        EntrustSellAmount = unPacker.GetInt(26226),
                        LastPrice = unPacker.GetDouble(13388),
                        CostPrice = unPacker.GetDouble(13336),
                        KeepCostPrice = unPacker.GetDouble(26268),
                        IncomeBalance = unPacker.GetDouble(13464),
                        HandFlag = unPacker.GetChar(26302),
                        MarketValue = unPacker.GetDouble(13360),
                        AvBuyPrice = unPacker.GetDouble(26324),
                        AvIncomeBalance = unPacker.GetDouble(26352),
                        CostBalance = unPacker.GetDouble(16112),
                        PositionStr = unPacker.GetStr(3536),
                        DelistFlag = unPacker.GetChar(24828),
                        DelistDate = unPacker.GetInt(24854),
                        ParValue = unPacker.GetDouble(26408),
                        IncomeBalanceNofare = unPacker.GetDouble(26430),
                        FrozenAmount = unPacker.GetInt(18882),
                        ProfitRatio = unPacker.GetDouble(26512),
                    };

                    // 添加响应.
                    result.Add(response);

                    // 移动游标.
                    unPacker.Next();
                }
            }

            /// <summary>
            /// 持仓查询异常处理.
            /// </summary>
            /// <param name="ex">异常.</param>
            internal void OnPositionError(Exception ex)
            {
                // Only the exception's message is kept, through SetError on the shared reply, so
                // the caller sees the failure on the returned reply rather than getting the
                // exception object.
                reply.SetError(ex.Message);
            }
        }
    }
}
