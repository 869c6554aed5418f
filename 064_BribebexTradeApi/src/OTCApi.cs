using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        /// <summary>
        /// This partial class reports itself as ApiType.PTrade. Code that branches on ApiType sees
        /// this OTC client under that value.
        /// </summary>
        public ApiType ApiType => ApiType.PTrade;

        /// <summary>
        /// This cache is set from outside and is never filled by the operations shown here. It
        /// starts as null, so readers must allow for null until a caller assigns it.
        /// </summary>
        private List<StockAccountQryResponse> stockAccountInfos;
        /// <summary>
        /// 用户股东账户信息列表
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos
        {
            // The getter returns the stored list itself, not a copy. Changes made through the
            // returned reference show up in later reads.
            get => stockAccountInfos;
            set => stockAccountInfos = value;
        }

        /// <summary>
        /// This field is only stored and returned here. No shown operation reads it, so any request
        /// that needs the login name must have it copied in by the caller.
        /// </summary>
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
        /// This defaults to 0 until assigned. No shown operation reads it, so callers must put the
        /// node id into each request themselves if the service needs it.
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

        #region 客户综合信息查询(14001)

        /// <summary>
        /// 客户综合信息查询(14001)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ClientAllQryResponse>> QueryClientAll(ClientAllQryRequest request)
        {
            // Every operation in this class delegates to InvokeCore, and only the Method code
            // picks the back-office function. The Method member given here must match the response
            // type argument, or the reply is parsed into the wrong shape.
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
            // This method is named for agreement signing, but its region title is a subscription
            // request. The Method member is what decides the server-side behaviour.
            return await InvokeCore<ExtAssetAgreementSignResponse>(
                                method: Method.COZH18019501S_RQU_GMWPKSP,
                                request: request).ConfigureAwait(false);
        }

        #endregion

        #region 标的普通产品代码查询(14103)

        /// <summary>
        /// 标的普通产品代码查询(14103)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <param name="queryParam">查询条件</param>
        /// <returns></returns>
        public async Task<Reply<SecumProCodeQryResponse>> QuerySecumProCode(SecumProCodeQryRequest request, OTCProdCodeQueryParam queryParam = null)
        {
            // The optional query parameters go to InvokeCore as a separate argument from the
            // request. Passing null, the default, is allowed here and goes on as null; what
            // InvokeCore then does with it is decided there, not in this method.
            return await InvokeCore<SecumProCodeQryResponse>(
                                method: Method.COZH18009502S_RQU_BDWPTPZXXCX,
                                request: request,
                                parameters: queryParam).ConfigureAwait(false);
        }

        #endregion

        #region 普通产品认购申请(14104)

        /// <summary>
        /// 普通产品认购申请(14104)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumSubcribe(SecumSubcribeRequest request)
        {
            // ConfigureAwait(false) means the code after the await is not sent back to the
            // caller's synchronization context. This avoids deadlocks when a UI caller blocks on
            // the task. The same applies to every method in this class.
            return await InvokeCore<SecumEntrustResponse>(
                                method: Method.COZH18029502s_RQU_PTWPRGSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion


        #region 普通产品申购申请(14106)

        /// <summary>
        /// 普通产品申购申请(14106)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumApply(SecumApplyRequest request)
        {
            // Purchase returns the same SecumEntrustResponse as subscribe and redeem, so callers
            // can handle every order-placing reply the same way.
            return await InvokeCore<SecumEntrustResponse>(
                                method: Method.COZH18189505S_RQU_WPSGSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 普通产品赎回申请(14109)

        /// <summary>
        /// 普通产品赎回申请(14109)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumRedeem(SecumRedeemRequest request)
        {
            // Redeem is an order-placing call. Retrying after a failed or timed-out reply can
            // place a second order unless the caller first checks the order with
            // QuerySecumEntrust.
            return await InvokeCore<SecumEntrustResponse>(
                                method: Method.COZH18099509S_RQU_PTWPSHSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 普通产品撤单(14111)

        /// <summary>
        /// 普通产品撤单(14111)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumWithdrawResponse>> SecumWithdraw(SecumWithdrawRequest request)
        {
            // Cancellation returns its own SecumWithdrawResponse rather than the entrust reply.
            // The order to cancel is named inside the request.
            return await InvokeCore<SecumWithdrawResponse>(
                                method: Method.COZH18119511S_RQU_PTWPCD,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公募产品分级转换申请(14112)

        /// <summary>
        /// 公募产品分级转换申请(14112)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumExchange(SecumExchangeRequest request)
        {
            // Tier conversion returns an entrust reply like other order-placing calls.
            return await InvokeCore<SecumEntrustResponse>(
                                method: Method.COZH18129512S_RQU_GMCPFJZHSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 分红查询(14119)

        /// <summary>
        /// 分红查询(14119)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumDividendQryResponse>> QuerySecumDividend(SecumDividendQryRequest request)
        {
            // This is a read-only query, so it can be retried without side effects on the client.
            return await InvokeCore<SecumDividendQryResponse>(
                                method: Method.COZH18199519S_RQU_FHCX,
                                request: request).ConfigureAwait(false);
        }

        #endregion

        #region I3155收益分配方式申请(14120)
        /// <summary>
        /// 收益分配方式申请(14120)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumBonustpeAddResponse>> AddSecumBonustpe(SecumBonustpeAddRequest request)
        {
            // This changes the dividend method and is a write, not a query. A repeated call sends
            // the request again.
            return await InvokeCore<SecumBonustpeAddResponse>(
                                method: Method.COZH18139515S_RQU_SYFPFSSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 开立产品账户(14202)

        /// <summary>
        /// 开立产品账户(14202)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumAcctOpenResponse>> OpenSecumAcct(SecumAcctOpenRequest request)
        {
            // Account opening is a write. Check the reply before calling account queries that
            // depend on the new account.
            return await InvokeCore<SecumAcctOpenResponse>(
                                method: Method.COZH18209514S_RQU_KLCPZHYJSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 普通产品账户查询(14206)

        /// <summary>
        /// 普通产品账户查询(14206)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumAcctQryResponse>> QuerySecumAcct(SecumAcctQryRequest request)
        {
            // This shares its Method code number prefix with QueryOTCOperatorStation, but the two
            // are different functions. Keep the members distinct when editing.
            return await InvokeCore<SecumAcctQryResponse>(
                                method: Method.COZH18069506S_RQU_PTWPZHCX,
                                request: request).ConfigureAwait(false);
        }

        #endregion

        #region 公募基金持仓查询(14211)

        /// <summary>
        /// 公募基金持仓查询(14211)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumShareQryResponse>> QuerySecumShare(SecumShareQryRequest request)
        {
            return await InvokeCore<SecumShareQryResponse>(
                                method: Method.COZH18179520S_RQU_GMJJCCCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类当前委托信息查询(14302)

        /// <summary>
        /// 公共非查询类当前委托信息查询(14302)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustQryResponse>> QuerySecumEntrust(SecumEntrustQryRequest request)
        {
            // This covers the current day's orders only. Earlier orders come from
            // QuerySecumHisEntrust.
            return await InvokeCore<SecumEntrustQryResponse>(
                                method: Method.COZH18039503S_RQU_GTFCXDQWTXXCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类历史委托信息查询(14303)

        /// <summary>
        /// 公共非查询类历史委托信息查询(14303)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumHisEntrustQryResponse>> QuerySecumHisEntrust(SecumHisEntrustQryRequest request)
        {
            // This returns history orders, with a response type separate from current orders.
            return await InvokeCore<SecumHisEntrustQryResponse>(
                                method: Method.COZH18049504S_RQU_GTFCXLSWTXXCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 历史成交查询（14304）

        /// <summary>
        /// 历史成交查询（14304）
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumHisDealInfoQryResponse>> QuerySecumHisDealInfo(SecumHisDealInfoQryRequest request)
        {
            // This returns deals, not orders. Its response type is separate from the entrust
            // queries.
            return await InvokeCore<SecumHisDealInfoQryResponse>(
                                method: Method.COZH18059505S_RQU_GTFCXLSCJXXCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 外部产品准入信息查询(14401)

        /// <summary>
        /// 外部产品准入信息查询(14401)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ExtProdEligInfoGetResponse>> GetExtProdEligInfo(ExtProdEligInfoGetRequest request)
        {
            return await InvokeCore<ExtProdEligInfoGetResponse>(
                                method: Method.COZH18099507S_RQU_WBCPZRXXCX,
                                request: request).ConfigureAwait(false);
        }

        #endregion

        #region 外部产品超级资金账户交易关联信息查询(14403)

        /// <summary>
        /// 外部产品超级资金账户交易关联信息查询(14403)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ExtProdSuperTransRelaQryResponse>> QueryExtProdSuperTransRela(ExtProdSuperTransRelaQryRequest request)
        {
            // The Method member here has the same numeric prefix as SecumExchange but is a
            // separate function.
            return await InvokeCore<ExtProdSuperTransRelaQryResponse>(
                                method: Method.COZH18129512S_RQU_CPCJZC,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 基金超级转账申请（14404）
        /// <summary>
        /// 基金超级转账申请（14404）
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumSuperTransfer(SecumSuperTransferRequest request)
        {
            // The normal and fast super transfers differ only in the Method member. Both return an
            // entrust reply.
            return await InvokeCore<SecumEntrustResponse>(
                                method: Method.COZH18089510S_RQU_JJCJZCSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 快速基金超级转账申请（14405）
        /// <summary>
        /// 快速基金超级转账申请（14405）
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustResponse>> SecumFastSuperTransfer(SecumFastSuperTransferRequest request)
        {
            // See SecumSuperTransfer; only the function code differs.
            return await InvokeCore<SecumEntrustResponse>(
                                method: Method.COZH18089510S_RQU_KSJJCJZCSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 外部产品协议模板查询（14501）

        /// <summary>
        /// 外部产品协议模板查询（14501）
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest request)
        {
            return await InvokeCore<ExteilgTemplateQryResponse>(
                                method: Method.COZH18169516S_RQU_WBCPXYMBCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 外部产品协议签署信息查询（14502）

        /// <summary>
        /// 外部产品协议签署信息查询（14502）
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest request)
        {
            return await InvokeCore<ExteilgAgreementQryResponse>(
                                method: Method.COZH18179517S_RQU_WBCPXYQSXXCX,
                                request: request).ConfigureAwait(false);
        }

        #endregion

        #region 外部产品转账关联信息查询（14503）
        /// <summary>
        /// 外部产品转账关联信息查询（14503）
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<ExtProdTransRelaQryResponse>> QueryExtProdTransRela(ExtProdTransRelaQryRequest request)
        {
            return await InvokeCore<ExtProdTransRelaQryResponse>(
                                method: Method.COZH18189518S_RQU_WBCPZZGLXXCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 产品认（申）购-面签（14701）
        /// <summary>
        /// 产品认（申）购资料签署
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OfEcontractSignResponse>> SignOfEcontract(OfEcontractSignRequest request)
        {
            // Signing is a write. The signing query is done with QryOfEcontract.
            return await InvokeCore<OfEcontractSignResponse>(
                                method: Method.COZH18209520S_RQU_CPRGSP,
                                request: request).ConfigureAwait(false);
        }

        #endregion

        #region 产品认（申）购电子合同查询（14702）

        /// <summary>
        ///  产品认（申）购资料查询
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OfEcontractQryResponse>> QryOfEcontract(OfEcontractQryRequest request)
        {
            // This reads the contract materials signed through SignOfEcontract.
            return await InvokeCore<OfEcontractQryResponse>(
                                method: Method.COZH18249522S_RQU_CPRGZLCX,
                                request: request).ConfigureAwait(false);
        }

        #endregion

        #region 外部基金产品可交易信息查询（14503）
        /// <summary>
        /// This wraps a separate back-office function from QueryExtProdTransRela, even though both
        /// sit under a region with the same number. The Method member, not the region title,
        /// decides which function is called.
        /// </summary>
        public async Task<Reply<ExtProdProdArgQryResponse>> QueryExtProdProdArg(ExtProdProdArgQryRequest request)
        {
            // The response type ExtProdProdArgQryResponse must stay paired with this Method member
            // when either one is renamed.
            return await InvokeCore<ExtProdProdArgQryResponse>(
                                method: Method.COZH18099507S_RQU_WBJJCPKJYXXCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类客户信息查询(14901)

        /// <summary>
        /// 公共非查询类客户信息查询(14901)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorQryResponse>> QueryOTCOperator(OTCOperatorQryRequest request)
        {
            // This returns operator records. The add, modify and delete calls that follow change
            // them.
            return await InvokeCore<OTCOperatorQryResponse>(
                                method: Method.COZH18009502S_RQU_KHXXCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类客户增加(14902)

        /// <summary>
        /// 公共非查询类客户增加(14902)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorAddResponse>> AddOTCOperator(OTCOperatorAddRequest request)
        {
            // This adds an operator, which is a write on the back office.
            return await InvokeCore<OTCOperatorAddResponse>(
                                method: Method.COZH18039503S_RQU_KHZJ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类客户修改(14903)

        /// <summary>
        /// 公共非查询类客户修改(14903)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorModResponse>> ModOTCOperator(OTCOperatorModRequest request)
        {
            // This modifies an operator, which is a write on the back office.
            return await InvokeCore<OTCOperatorModResponse>(
                                method: Method.COZH18049504S_RQU_KHXGXXSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类客户删除(14904)

        /// <summary>
        /// 公共非查询类客户删除(14904)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorDelResponse>> DelOTCOperator(OTCOperatorDelRequest request)
        {
            // This deletes an operator, which is a write and cannot be reversed from the client.
            return await InvokeCore<OTCOperatorDelResponse>(
                                method: Method.COZH18059505S_RQU_KHSCXXSQ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类查询客户网点(14905)

        /// <summary>
        /// 公共非查询类查询客户网点(14905)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorStationQryResponse>> QueryOTCOperatorStation(OTCOperatorStationQryRequest request)
        {
            // This reads the operator's branch, which SetOTCOperatorStation changes.
            return await InvokeCore<OTCOperatorStationQryResponse>(
                                method: Method.COZH18069506S_RQU_KHWDCX,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类设置客户网点(14906)

        /// <summary>
        /// 公共非查询类设置客户网点(14906)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorStationSetResponse>> SetOTCOperatorStation(OTCOperatorStationSetRequest request)
        {
            // This sets the operator's branch. Later station queries reflect it once the reply
            // succeeds.
            return await InvokeCore<OTCOperatorStationSetResponse>(
                                method: Method.COZH18079507S_RQU_KHWDSZ,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 公共非查询类登录客户(14907)

        /// <summary>
        /// 公共非查询类登录客户(14907)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorLoginResponse>> OTCOperatorLogin(OTCOperatorLoginRequest request)
        {
            // Login goes through the same InvokeCore path as every other call. Nothing in this
            // method stores the returned session or operator data on the instance, so the caller
            // must keep whatever later requests need.
            return await InvokeCore<OTCOperatorLoginResponse>(
                                method: Method.COZH18209520S_RQU_YYDL,
                                request: request).ConfigureAwait(false);
        }
        #endregion

        #region 修改密码(14908)

        /// <summary>
        /// 修改密码(14908)
        /// </summary>
        /// <param name="request">方法请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OTCOperatorModPwdResponse>> OTCOperatorModPwd(OTCOperatorModPwdRequest request)
        {
            // A password change is sent as an ordinary request object, and this method does no
            // checking of its own. Any rules on the new password come from the service reply.
            return await InvokeCore<OTCOperatorModPwdResponse>(
                                method: Method.COZH18219521S_RQU_YYXGMM,
                                request: request).ConfigureAwait(false);
        }

        #endregion
    }
}
