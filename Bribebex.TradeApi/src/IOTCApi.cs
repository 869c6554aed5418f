/*
 * Declares the over-the-counter product contract on top of ITradeApi. Every member returns a Task
 * of Reply around its response type. Calls cover client lookup and agreement signing, product code
 * queries, product orders with their withdrawal, and dividend, account, share and history queries.
 * They also cover leased-product and electronic-contract calls, and a block for operators:
 * records, stations, login and password, directed orders with audit and execution, and freeze
 * controls. Several order calls share one response type, and two directed-order queries appear
 * twice under different names with the same types.
 */
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public interface IOTCApi : ITradeApi
    {
        Task<Reply<ClientAllQryResponse>> QueryClientAll(ClientAllQryRequest request);
        Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest request);
       
        /// <summary>
        /// queryParam defaults to null, so callers passing only the request still compile. This is
        /// the only member here with a second parameter.
        /// </summary>
        Task<Reply<SecumProCodeQryResponse>> QuerySecumProCode(SecumProCodeQryRequest request, OTCProdCodeQueryParam queryParam = null);

        /// <summary>
        /// SecumApply, SecumSubcribe, SecumRedeem and SecumExchange, like both super-transfer calls
        /// below, return SecumEntrustResponse. Code reading their result can therefore treat them
        /// alike, while SecumWithdraw has its own response type.
        /// </summary>
        Task<Reply<SecumEntrustResponse>> SecumApply(SecumApplyRequest request);
        Task<Reply<SecumEntrustResponse>> SecumSubcribe(SecumSubcribeRequest request);
        Task<Reply<SecumEntrustResponse>> SecumRedeem(SecumRedeemRequest request);
        Task<Reply<SecumWithdrawResponse>> SecumWithdraw(SecumWithdrawRequest request);
        Task<Reply<SecumEntrustResponse>> SecumExchange(SecumExchangeRequest request);
        Task<Reply<SecumDividendQryResponse>> QuerySecumDividend(SecumDividendQryRequest request);
        Task<Reply<SecumBonustpeAddResponse>> AddSecumBonustpe(SecumBonustpeAddRequest request);
        Task<Reply<SecumAcctOpenResponse>> OpenSecumAcct(SecumAcctOpenRequest request);
        Task<Reply<SecumAcctQryResponse>> QuerySecumAcct(SecumAcctQryRequest request);
        Task<Reply<SecumShareQryResponse>> QuerySecumShare(SecumShareQryRequest request);
        Task<Reply<SecumEntrustQryResponse>> QuerySecumEntrust(SecumEntrustQryRequest request);
        Task<Reply<SecumHisEntrustQryResponse>> QuerySecumHisEntrust(SecumHisEntrustQryRequest request);
        Task<Reply<SecumHisDealInfoQryResponse>> QuerySecumHisDealInfo(SecumHisDealInfoQryRequest request);

        Task<Reply<ExtProdEligInfoGetResponse>> GetExtProdEligInfo(ExtProdEligInfoGetRequest request);
        Task<Reply<ExtProdSuperTransRelaQryResponse>> QueryExtProdSuperTransRela(ExtProdSuperTransRelaQryRequest request);
        Task<Reply<SecumEntrustResponse>> SecumSuperTransfer(SecumSuperTransferRequest request);
        /// <summary>
        /// SecumFastSuperTransfer has its own request type but shares SecumSuperTransfer's response
        /// type.
        /// </summary>
        Task<Reply<SecumEntrustResponse>> SecumFastSuperTransfer(SecumFastSuperTransferRequest request);

        //带租赁功能的产品接口
        Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest request);
        Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest request);
        Task<Reply<ExtProdTransRelaQryResponse>> QueryExtProdTransRela(ExtProdTransRelaQryRequest request);

        //ETF电子合同
        Task<Reply<OfEcontractSignResponse>> SignOfEcontract(OfEcontractSignRequest request);
        Task<Reply<OfEcontractQryResponse>> QryOfEcontract(OfEcontractQryRequest request);


        //场内基金超赎信息查询
        Task<Reply<ExtProdProdArgQryResponse>> QueryExtProdProdArg(ExtProdProdArgQryRequest request);

        //OTC操盘手角色
        Task<Reply<OTCOperatorQryResponse>> QueryOTCOperator(OTCOperatorQryRequest request);
        /// <summary>
        /// Operator records have query, add, modify and delete calls, each with separate types.
        /// Stations below have only query and set.
        /// </summary>
        Task<Reply<OTCOperatorAddResponse>> AddOTCOperator(OTCOperatorAddRequest request);
        Task<Reply<OTCOperatorModResponse>> ModOTCOperator(OTCOperatorModRequest request);
        Task<Reply<OTCOperatorDelResponse>> DelOTCOperator(OTCOperatorDelRequest request);

        Task<Reply<OTCOperatorStationQryResponse>> QueryOTCOperatorStation(OTCOperatorStationQryRequest request);
        Task<Reply<OTCOperatorStationSetResponse>> SetOTCOperatorStation(OTCOperatorStationSetRequest request);

        //操盘手登录
        Task<Reply<OTCOperatorLoginResponse>> OTCOperatorLogin(OTCOperatorLoginRequest request);
        /// <summary>
        /// ResetOTCOperatorPwd further down also concerns the operator password, through its own
        /// request and response types.
        /// </summary>
        Task<Reply<OTCOperatorModPwdResponse>> OTCOperatorModPwd(OTCOperatorModPwdRequest request);

        //操盘委托
        Task<Reply<OTCDirectQryResponse>> QueryOTCDirect(OTCDirectQryRequest request);
        /// <summary>
        /// Entrust, withdraw and audit of directed orders each return a distinct response type.
        /// OTCDirectExcute is a fourth, separate call.
        /// </summary>
        Task<Reply<OTCDirectEntrustResponse>> OTCDirectEntrust(OTCDirectEntrustRequest request);
        Task<Reply<OTCDirectWithdrawResponse>> OTCDirectWithdraw(OTCDirectWithdrawRequest request);
        Task<Reply<OTCDirectAuditResponse>> OTCDirectAudit(OTCDirectAuditRequest request);
        Task<Reply<OTCHisDirectQryResponse>> QueryOTCHisDirect(OTCHisDirectQryRequest request);

        Task<Reply<OTCDirectExcuteResponse>> OTCDirectExcute(OTCDirectExcuteRequest request);

        /// <summary>
        /// The operator's directed orders of the day, and of past days, as rows.
        /// </summary>
        Task<Reply<OTCDirectQryResponse>> OTCDirectQry(OTCDirectQryRequest request);
        /// <summary>
        /// OTCDirectQry and OTCHisDirectQry take and return exactly the types of QueryOTCDirect and
        /// QueryOTCHisDirect.
        /// </summary>
        Task<Reply<OTCHisDirectQryResponse>> OTCHisDirectQry(OTCHisDirectQryRequest request);

        //操盘手密码重置、冻结与解冻
        Task<Reply<OTCOperatorPwdResetResponse>> ResetOTCOperatorPwd(OTCOperatorPwdResetRequest request);
        /// <summary>
        /// Freeze and unfreeze are two separate calls rather than one call with a flag.
        /// </summary>
        Task<Reply<OTCOperatorFreezeResponse>> FreezeOTCOperator(OTCOperatorFreezeRequest request);
        Task<Reply<OTCOperatorUnfreezeResponse>> UnfreezeOTCOperator(OTCOperatorUnfreezeRequest request);

    }
}
