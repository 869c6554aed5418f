/*
 * Exposes a trading client that reports PTrade as its API type and keeps caller-set session state:
 * a stock account list, a login name and a system node ID. The query and sign methods each pass
 * their request, with a fixed method code, to InvokeCore and return its reply unchanged. Challenge
 * is not supported.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        public ApiType ApiType => ApiType.PTrade;

        /// <summary>
        /// The setter stores the caller's list reference rather than a copy, so later edits to that
        /// list show through StockAccountInfos; it is null until set.
        /// </summary>
        private List<StockAccountQryResponse> stockAccountInfos;
        /// <summary>
        /// 用户股东账户信息列表
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos
        {
            get => stockAccountInfos;
            set => stockAccountInfos = value;
        }

        private string clientName;
        /// <summary>
        /// 登录名(游限会员类型用此登录账号）
        /// </summary>
        public string ClientName
        {
            get => clientName;
            set => clientName = value;
        }

        /// <summary>
        /// Stays 0 until a caller assigns it.
        /// </summary>
        private int sysNodeId;
        /// <summary>
        /// 系统节点ID
        /// </summary>
        public int SysNodeId
        {
            get => sysNodeId;
            set => sysNodeId = value;
        }

        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            // Challenge is not offered by this API and always throws, as in the other non-stock APIs.
            throw new NotSupportedException();
        }

        #region 客户综合信息查询(14001)

        /// <summary>
        /// 客户综合信息查询(14001)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ClientAllQryResponse>> QueryClientAll(ClientAllQryRequest request)
        {
            // ConfigureAwait(false) lets the continuation run off the caller's synchronization
            // context, which avoids a deadlock if a caller blocks on the task.
            return await InvokeCore<ClientAllQryResponse>(
                                method: Method.COSP04001809S_RQU_KHZHXXCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion 

        #region 游资标的普通认购申请(14102)

        /// <summary>
        /// 游资标的普通认购申请(14102)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest request)
        {
            // Same forwarding as QueryClientAll; the generic argument sets the response type and
            // the method code picks the remote function.
            return await InvokeCore<ExtAssetAgreementSignResponse>(
                                method: Method.COZH18019501S_RQU_GMWPKSP,
                                request: request).ConfigureAwait(false);
        }

        #endregion

    }
}
