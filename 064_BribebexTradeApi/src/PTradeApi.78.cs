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

        #region ISecuApi Members


        /// <summary>撤销策略明细(按页面上选择的策略标的代码进行整体撤销，包括底仓)</summary>
        public async Task<Reply<SchemeDetailCancelResponse>> SchemeDetailCancelAll(SchemeDetailCancelRequest request)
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
        #endregion

    }
}
