using System;
using Newtonsoft.Json;
using TORREBEX.Communication;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Bribebex.Debug;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 终止方案。
        /// </summary>
        async Task<Reply<SchemeTerminateResponse>> ISecuApi.SchemeTerminate(SchemeTerminateRequest request)
        {
            var reply = new Reply<SchemeTerminateResponse>();
            var fn = new UfxFunction(SysNodeId);
            fn.FunctionNo = 5180914;
            // The values added after RequestPacker are appended in the order the fields were
            // declared above, so a new field needs its value added at the same position.
            var packerHandler = new Action<IT2Packer>(packer =>
            {
                HeaderPacker(packer);
                packer.AddField(SystemSettings.PTrade.SchemeInsCodes, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.EntrustCodes, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.EntrustQuantities, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.EntrustBSs, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.EntrustPrices, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.Password, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.BUSINNAME, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);

                //自动赋值
                RequestPacker(packer, request);

                packer.AddValue(request.OpStation);//操作席位号
                packer.AddValue(request.ExchangeType);//交易市场
                packer.AddValue(request.FundAccount);//资产账户
                packer.AddValue(request.AssetProp);//资产单元
                // Instrument codes and the scheme code are packed together into one value by
                // PackStringsWithLong.
                packer.AddValue(this.PackStringsWithLong(request.SchemeInsCodes, request.SchemeCode));
                packer.AddValue(request.Password);//口令
                // Business type is always '2' for this call.
                packer.AddValue('2');//业务类型
            });
            var unPackerHandler = new Action<IT2UnPacker>(unpacker => {
                // The reply carries only the server's top-level error code and message; 0 and an
                // empty string are used when those fields are absent.
                reply.SetError(unpacker.GetInt(SystemSettings.PTrade.ErrCode, 0), unpacker.GetStr(SystemSettings.PTrade.ErrInfo, ""));
            });
            // A UfxException keeps its own code in the reply; any other exception gives only its
            // message.
            var exHandler = new Action<Exception>(ex =>
            {
                var ufx_ex = ex as UfxException;
                if (ufx_ex != null)
                {
                    reply.SetError(ufx_ex.ExceptionCode, ufx_ex.Message);
                    return;
                }
                reply.SetError(ex.Message);
            });

            fn.PackerHandler = packerHandler;
            fn.UnPackerHandler = unPackerHandler;
            fn.ExceptionHandler = exHandler;

            // The handlers must be assigned before Call, because the reply is filled through their
            // closures while the call runs.
            await fn.Call();

            return reply;
        }

        #region ISecuApi Members
        /// <summary>撤销策略明细</summary>
        async Task<Reply<SchemeDetailCancelResponse>> ISecuApi.SchemeDetailCancel(SchemeDetailCancelRequest request)
        {
            var reply = new Reply<SchemeDetailCancelResponse>();
            var fn = new UfxFunction(SysNodeId);
            fn.FunctionNo = 5180015;
            // Field declarations and value order must line up one to one: OpStation, ExchangeType,
            // FundAccount, AssetProp, codes, Password, business name.
            Action<IT2Packer> packerHandler = packer =>
            {
                HeaderPacker(packer);
                packer.AddField(SystemSettings.PTrade.OpStation, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.ExchangeType, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.FundAccount, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.AssetProp, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);
                // The codes column is declared RAW, so it carries the packed buffer built from the
                // instrument codes and scheme code.
                packer.AddField(SystemSettings.PTrade.SchemeInsCodes, T2PackerFieldType.RAW, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.Password, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.BUSINNAME, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);

                //自动赋值
                RequestPacker(packer, request);

                // The packed codes are built before any value is added, so all values go in back
                // to back in declaration order.
                var entrustNos = this.PackStringsWithLong(request.SchemeInsCodes, request.SchemeCode);
                packer.AddValue(request.OpStation);//操作席位号
                packer.AddValue(request.ExchangeType);//交易市场
                packer.AddValue(request.FundAccount);//资产账户
                packer.AddValue(request.AssetProp);//资产单元
                packer.AddValue(entrustNos);
                packer.AddValue(request.Password);//口令
                // Business type is always '2' for this call.
                packer.AddValue('2');//业务类型
            };
            Action<IT2UnPacker> unPackerHandler = unpacker =>
            {
                // The Result field holds a nested packet with one row per cancelled detail.
                var result = unpacker.GetRaw(SystemSettings.PTrade.Result);
                var unpacker_subscheme = UcfContext.T2.GetT2UnPacker(result);
                // Each row has its own error code, so one detail can fail while the others
                // succeed.
                while (!unpacker_subscheme.IsEOF)
                {
                    var resp = new SchemeDetailCancelResponse
                    {
                        ErrorNo = unpacker_subscheme.GetInt(SystemSettings.PTrade.ErrCode, 0),//错误代码
                        ErrorInfo = unpacker_subscheme.GetStr(SystemSettings.PTrade.ErrInfo, ""),//错误信息
                        SchemeCode = unpacker_subscheme.GetStr(SystemSettings.PTrade.SchemeCode, ""),//策略方案代码
                        SchemeInsCode = unpacker_subscheme.GetStr(SystemSettings.PTrade.SchemeInsCode, ""),//策略标的代码
                    };
                    reply.Result.Add(resp);
                    // Next must run on every pass, or IsEOF never turns true and the loop does not
                    // end.
                    unpacker_subscheme.Next();
                };
                // The top-level error is set after the per-row results, so the reply holds both
                // the overall status and each row's outcome.
                reply.SetError(unpacker.GetInt(SystemSettings.PTrade.ErrCode, 0), unpacker.GetStr(SystemSettings.PTrade.ErrInfo, ""));
            };
            Action<Exception> exHandler = ex =>
            {
                var ufx_ex = ex as UfxException;
                if (ufx_ex != null) {
                    reply.SetError(ufx_ex.ExceptionCode, ufx_ex.Message);
                    return;
                }

                reply.SetError(ex.Message);
            };

            fn.PackerHandler = packerHandler;
            fn.UnPackerHandler = unPackerHandler;
            fn.ExceptionHandler = exHandler;

            await fn.Call();

            return reply;
        }


        /// <summary>撤销策略明细(按页面上选择的策略标的代码进行整体撤销，包括底仓)</summary>
        async Task<Reply<SchemeDetailCancelResponse>> ISecuApi.SchemeDetailCancelAll(SchemeDetailCancelRequest request)
        {
            var reply = new Reply<SchemeDetailCancelResponse>();
            var fn = new UfxFunction(SysNodeId);
            fn.FunctionNo = 5180951;
            // Unlike the single cancel, this call declares no business-name field, so only six
            // values follow.
            Action<IT2Packer> packerHandler = packer =>
            {
                HeaderPacker(packer);
                packer.AddField(SystemSettings.PTrade.OpStation, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.ExchangeType, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.FundAccount, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.AssetProp, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.SchemeDetailCancelObjs, T2PackerFieldType.RAW, 16000000,
                    (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.Password, T2PackerFieldType.STR, 16000000,
                    (int)T2PackerColFlag.RowIndependent);

                //自动赋值
                RequestPacker(packer, request);

                // The cancel objects are packed into one RAW buffer. That buffer fills the
                // SchemeDetailCancelObjs column.
                var schemeDetailCancelObjs = PackSchemeDetailCancelObjs(request.SchemeDetailCancelObjs);
                packer.AddValue(request.OpStation);//操作席位号
                packer.AddValue(request.ExchangeType);//交易市场
                packer.AddValue(request.FundAccount);//资产账户
                packer.AddValue(request.AssetProp);//资产单元
                packer.AddValue(schemeDetailCancelObjs);
                packer.AddValue(request.Password);//口令
            };
            Action<IT2UnPacker> unPackerHandler = unpacker =>
            {
                // The Result field is read with a null default. When the server sends no nested
                // packet, no rows are added and only the top-level error is set.
                var result = unpacker.GetRaw(SystemSettings.PTrade.Result, null);
                if (result != null)
                {
                    var unpacker_subscheme = UcfContext.T2.GetT2UnPacker(result);
                    while (!unpacker_subscheme.IsEOF)
                    {
                        // Rows here carry only the error code and message, not the scheme or
                        // instrument codes.
                        var resp = new SchemeDetailCancelResponse
                        {
                            ErrorNo = unpacker_subscheme.GetInt(SystemSettings.PTrade.ErrCode, 0),//错误代码
                            ErrorInfo = unpacker_subscheme.GetStr(SystemSettings.PTrade.ErrInfo, ""),//错误信息
                        };
                        reply.Result.Add(resp);
                        unpacker_subscheme.Next();
                    }
                }
                // The overall error is set whether or not any rows were returned.
                reply.SetError(unpacker.GetInt(SystemSettings.PTrade.ErrCode, 0),
                    unpacker.GetStr(SystemSettings.PTrade.ErrInfo, ""));
            };
            Action<Exception> exHandler = ex =>
            {
                var ufx_ex = ex as UfxException;
                if (ufx_ex != null)
                {
                    reply.SetError(ufx_ex.ExceptionCode, ufx_ex.Message);
                    return;
                }

                reply.SetError(ex.Message);
            };

            fn.PackerHandler = packerHandler;
            fn.UnPackerHandler = unPackerHandler;
            fn.ExceptionHandler = exHandler;

            await fn.Call();

            return reply;
        }

        /// <summary>递交策略指令</summary>
        async Task<Reply<int>> ISecuApi.SchemeOrder(SchemeOrderRequest request)
        {
            var reply = new Reply<int>();
            var fn = new UfxFunction(SysNodeId);
            fn.FunctionNo = 5180007;
            // requestId is not changed before packing, so the request sequence field is always
            // sent as 0.
            int requestId = 0;
            Action<IT2Packer> packerHandler = packer =>
            {
                HeaderPacker(packer);
                // Thirteen columns are declared here, and the thirteen AddValue calls below must
                // follow the same order.
                packer.AddField(SystemSettings.PTrade.RequestId, T2PackerFieldType.INT, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.OpStation, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.ExchangeType, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.FundAccount, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.AssetProp, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.StrategyId, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.StrategyParams, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.ClientIp, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.ClientMac, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.DiskSerial, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.HdTraderId, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.SchemeStocks, T2PackerFieldType.RAW, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.Password, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);

                //自动赋值
                RequestPacker(packer, request);

                // Strategy parameters are flattened into a single string, and the stocks are
                // packed into the RAW SchemeStocks column.
                var strategyParams = this.BuildParamString(request.StrategyParams);
                var stocks = this.PackSchemeStocks(request.SchemeStocks);

                packer.AddValue(requestId);//请求序号
                packer.AddValue(request.OpStation);//操作席位号
                packer.AddValue(request.ExchangeType);//交易市场
                packer.AddValue(request.FundAccount);//资产账户
                packer.AddValue(request.AssetProp);//资产单元
                packer.AddValue(request.StrategyId);//策略适配器编号
                packer.AddValue(strategyParams);//策略参数
                packer.AddValue(request.ClientIP);//客户端IP
                packer.AddValue(request.ClientMAC);//客户端MAC
                packer.AddValue(request.DiskSerial);//硬盘序列号
                // The declaring terminal column, HdTraderId, is filled with OpStation, so the seat
                // number is sent twice.
                packer.AddValue(request.OpStation);//申报终端号
                packer.AddValue(stocks);//策略标的
                packer.AddValue(request.Password);//口令
            };
            Action<IT2UnPacker> unPackerHandler = unpacker =>
            {
                // The server's request id becomes the result, or -1 when the field is absent.
                // Callers can tell a missing id from a real one this way.
                reply.Result = unpacker.GetInt(SystemSettings.PTrade.RequestId, -1);
                reply.SetError(unpacker.GetInt(SystemSettings.PTrade.ErrCode, 0), unpacker.GetStr(SystemSettings.PTrade.ErrInfo, ""));
            };
            Action<Exception> exHandler = ex =>
            {
                var ufx_ex = ex as UfxException;
                if (ufx_ex != null) {
                    reply.SetError(ufx_ex.ExceptionCode, ufx_ex.Message);
                    return;
                }

                reply.SetError(ex.Message);
            };

            fn.PackerHandler = packerHandler;
            fn.UnPackerHandler = unPackerHandler;
            fn.ExceptionHandler = exHandler;

            await fn.Call();

            return reply;
        }

        /// <summary>修改方案</summary>
        async Task<Reply<SchemeOrderResponse>> ISecuApi.SchemeUpdate(SchemeUpdateRequest request)
        {
            var reply = new Reply<SchemeOrderResponse>();
            var fn = new UfxFunction(SysNodeId);
            fn.FunctionNo = 5180011;
            // This call sends no account or market fields; the scheme is identified only by
            // SchemeCode.
            var packerHandler = new Action<IT2Packer>(packer =>
            {
                HeaderPacker(packer);
                packer.AddField(SystemSettings.PTrade.SchemeCode, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.BasketRates, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.StrategyParams, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.SplitMod, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.BasketPrice, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.BasketAmount, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.SchemeDesc, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.Password, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.BUSINNAME, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);

                //自动赋值
                RequestPacker(packer, request);

                var strategyParams = this.BuildParamString(request.StrategyParams);
                packer.AddValue(request.SchemeCode);//要修改的方案编号
                // Basket rates are sent as one comma-joined string built by
                // ConvertBasketRatesToCommaedStr.
                packer.AddValue(this.ConvertBasketRatesToCommaedStr(request.BasketRates));//菜篮子比例
                packer.AddValue(strategyParams);//策略参数
                packer.AddValue(request.SplitMod);//拆分方式
                packer.AddValue(request.BasketPrice);//菜篮子价格
                packer.AddValue(request.BasketAmount);//菜篮子金额
                packer.AddValue(request.SchemeDesc);//方案说明
                packer.AddValue(request.Password);//口令
            });
            var unPackerHandler = new Action<IT2UnPacker>(unpacker => {
                reply.SetError(unpacker.GetInt(SystemSettings.PTrade.ErrCode, 0), unpacker.GetStr(SystemSettings.PTrade.ErrInfo, ""));
            });
            var exHandler = new Action<Exception>(ex =>
            {
                var ufx_ex = ex as UfxException;
                if (ufx_ex != null) {
                    reply.SetError(ufx_ex.ExceptionCode, ufx_ex.Message);
                    return;
                }
                reply.SetError(ex.Message);
            });

            fn.PackerHandler = packerHandler;
            fn.UnPackerHandler = unPackerHandler;
            fn.ExceptionHandler = exHandler;

            await fn.Call();

            return reply;
        }

        /// <summary>策略方案恢复或者暂停</summary>
        async Task<Reply<SchemeRecoverOrPauseResponse>> ISecuApi.SchemeRecoverOrPause(SchemeRecoverOrPauseRequest request)
        {

            var reply = new Reply<SchemeRecoverOrPauseResponse>();
            var fn = new UfxFunction(SysNodeId);
            fn.FunctionNo = 5180016;
            // HeaderPacker and RequestPacker are not called here, so only the seven columns below
            // are sent.
            var packerHandler = new Action<IT2Packer>(packer =>
            {
                packer.AddField(SystemSettings.PTrade.OpStation, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.ExchangeType, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.FundAccount, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.AssetProp, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.SchemeOperateType, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.SchemeCodes, T2PackerFieldType.RAW, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.Password, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);

                // Scheme codes are packed into one RAW buffer for the SchemeCodes column.
                var schemeCodes = PackLongs(request.SchemeCodes);
                packer.AddValue(request.OpStation);//操作席位号
                packer.AddValue(request.ExchangeType);//交易市场
                packer.AddValue(request.FundAccount);//资产账户
                packer.AddValue(request.AssetProp);//资产单元
                // SchemeOperateType is passed through as given, so the request decides between
                // recover and pause.
                packer.AddValue(request.SchemeOperateType);
                packer.AddValue(schemeCodes);//方案编号
                // The password column is always sent as an empty string; request.Password is not
                // read.
                packer.AddValue(string.Empty);//口令
            });    
            // Only the per-scheme rows are read. The reply's own error is set only through the
            // exception handler.
            var unPackerHandler = new Action<IT2UnPacker>(unpacker => {
                var result = unpacker.GetRaw(SystemSettings.PTrade.Result);
                var unpacker_subscheme = UcfContext.T2.GetT2UnPacker(result);
                // Each row reports the scheme code it refers to, so callers can match successes
                // and failures by scheme.
                while (!unpacker_subscheme.IsEOF)
                {
                    SchemeRecoverOrPauseResponse resp=new SchemeRecoverOrPauseResponse();
                    // These reads pass no default value, unlike the other calls.
                    resp.ErrorNo = unpacker_subscheme.GetInt(SystemSettings.PTrade.ErrCode);//错误代码
                    resp.ErrorInfo = unpacker_subscheme.GetStr(SystemSettings.PTrade.ErrInfo);//错误信息
                    resp.SchemeCode = unpacker_subscheme.GetStr(SystemSettings.PTrade.SchemeCode);//返回成功或失败的方案编号
                    reply.Result.Add(resp);
                    // Advancing the row is required for the loop to reach EOF.
                    unpacker_subscheme.Next();
                };
            });
            var exHandler = new Action<Exception>(ex =>
            {
                var ufx_ex = ex as UfxException;
                if (ufx_ex != null)
                {
                    reply.SetError(ufx_ex.ExceptionCode, ufx_ex.Message);
                    return;
                }
                reply.SetError(ex.Message);
            });

            fn.PackerHandler = packerHandler;
            fn.UnPackerHandler = unPackerHandler;
            fn.ExceptionHandler = exHandler;

            // The reply is returned once Call finishes, with whatever the unpack or exception
            // handler wrote into it.
            await fn.Call();

            return reply;
        }
        #endregion

    }
}
