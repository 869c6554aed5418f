/*
 * Runs the UI3012 settlement reverse-repo amount query as remote function 362884 and pages through
 * the results. CbsQueryState carries the request, the reply being filled and the paging state from
 * one call to the next. Paging stops when the reply has an error, when a call leaves count below
 * one, or when a call leaves positionStr empty.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// [UI3012]交收.逆回购金额类业务查询请求响应
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinCbsBprBptQyrResponse>> QueryExtfinCbsBprBpt(ExtfinCbsBprBptQyrRequest request)
        {
            var instance = new CbsQueryState
            {
                request = request,
                reply = new Reply<ExtfinCbsBprBptQyrResponse>()
            };

            var continuationDatas = '1';

            instance.count = instance.request.QueryRequestNum;
            instance.positionStr = "";

            // If QueryRequestNum is below one, the loop body never runs and an empty reply is
            // returned without any remote call.
            while (!instance.reply.HasError && continuationDatas == '1' && instance.count >= 1)
            {
                instance.count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362884,
                    PackerHandler = instance.PackRequest,
                    UnPackerHandler = instance.ReadCbsRows,
                    ExceptionHandler = instance.OnError,
                }.Call();

                if (string.IsNullOrEmpty(instance.positionStr))
                    break;
            }

            return instance.reply;
        }
    }
}
