/*
 * Margin trading and credit operations are exposed as async methods: queries, plus actions such as
 * freezing collateral, applying for contracts and adjusting quotes. Each forwards the caller's
 * request unchanged to the shared generic DoRequest and awaits its Reply. The generic arguments on
 * each call are all that ties a method to its request and response types. No method here validates
 * input, keeps state or calls another. Several methods reuse types: the two credit asset queries
 * share one pair, and the contract capital query shares its pair with QueryHKCapital.
 */
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券
    /// </summary>
    public partial class PTradeApi
    {
        /// <summary>
        /// 信用资产查询
        /// </summary>
        public async Task<Reply<CreditAssetQryResponse>> QueryCALVORIACreditAsset(CreditAssetQryRequest request)
        {
            // The request is forwarded without a null check, so handling of a missing request is
            // left to DoRequest.
            return await DoRequest<CreditAssetQryRequest,CreditAssetQryResponse>(request);
        }

        /// <summary>
        /// 信用资产查询
        /// </summary>
        public async Task<Reply<CreditAssetQryResponse>> QueryCYLENOCreditAsset(CreditAssetQryRequest request)
        {
            // This call is identical to the one in QueryCALVORIACreditAsset: same request type,
            // same response type, and no extra argument. Any difference in what the two methods
            // return must come from fields the caller sets on the request.
            return await DoRequest<CreditAssetQryRequest,CreditAssetQryResponse>(request);
        }

        /// <summary>
        /// 融资融券合约资金查询
        /// </summary>
        public async Task<Reply<CapitalQryResponse>> QueryMarginEnFinCapital(CapitalQryRequest request)
        {
            // This shares CapitalQryRequest and CapitalQryResponse with QueryHKCapital, so
            // changing either type changes the contract of both methods.
            return await DoRequest<CapitalQryRequest, CapitalQryResponse>(request);
        }

        /// <summary>
        /// 融资买入额度查询
        /// </summary>
        public async Task<Reply<PurchaseQuotaQryResponse>> QueryMarginPurchaseQuota(PurchaseQuotaQryRequest request)
        {
            // The body awaits DoRequest before returning, so the returned task completes only
            // after DoRequest's task does.
            return await DoRequest<PurchaseQuotaQryRequest, PurchaseQuotaQryResponse>(request);
        }

        /// <summary>
        /// 融资融券标的证券查询
        /// </summary>
        public async Task<Reply<MarglorneVexInfoQryResponse>> QueryMarglorneVexInfo(MarglorneVexInfoQryRequest request)
        {
            return await DoRequest<MarglorneVexInfoQryRequest, MarglorneVexInfoQryResponse>(request);
        }

        /// <summary>
        /// 融资融券可融券证券查询
        /// </summary>
        public async Task<Reply<MarginTargetStockInfoQryResponse>> QueryMarginTargetStockInfo(
            MarginTargetStockInfoQryRequest request)
        {
            // The request and response types here are separate from those used by
            // QueryMarglorneVexInfo. The two queries can change independently without affecting
            // each other's callers.
            return await DoRequest<MarginTargetStockInfoQryRequest, MarginTargetStockInfoQryResponse>(request);
        }

        /// <summary>
        /// 融资融券合约头寸查询
        /// </summary>
        public async Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(
            MarginEntransAmountQryRequest request)
        {
            return await DoRequest<MarginEntransAmountQryRequest, MarginEntransAmountQryResponse>(request);
        }

        /// <summary>
        /// 融资融券合约查询
        /// </summary>
        public async Task<Reply<MarginCompactQryResponse>> QueryMarginCompact(MarginCompactQryRequest request)
        {
            // The contract, contract position and contract flow queries each use their own type
            // pair, so adding a field to one does not touch the others.
            return await DoRequest<MarginCompactQryRequest, MarginCompactQryResponse>(request);
        }

        /// <summary>
        /// 融资融券合约流水查询
        /// </summary>
        public async Task<Reply<MarginCompactFlowQryResponse>> QueryMarginCompactFlow(
            MarginCompactFlowQryRequest request)
        {
            return await DoRequest<MarginCompactFlowQryRequest, MarginCompactFlowQryResponse>(request);
        }

        /// <summary>
        /// 融资融券担保品冻结
        /// </summary>
        public async Task<Reply<MarginCollateralFrozeResponse>> MarginCollateralFroze(
            MarginCollateralFrozeRequest request)
        {
            return await DoRequest<MarginCollateralFrozeRequest, MarginCollateralFrozeResponse>(request);
        }

        /// <summary>
        /// 融资融券担保品解冻
        /// </summary>
        public async Task<Reply<MarginCollateralUnfrozeResponse>> MarginCollateralUnfroze(
            MarginCollateralUnfrozeRequest request)
        {
            // Freeze and unfreeze are separate calls with separate request types, and nothing in
            // this class pairs them. A caller undoing a freeze must build a
            // MarginCollateralUnfrozeRequest itself.
            return await DoRequest<MarginCollateralUnfrozeRequest,MarginCollateralUnfrozeResponse>(request);
        }

        /// <summary>
        /// 融资融券合约申请
        /// </summary>
        public async Task<Reply<MarginCompactApplyResponse>> MarginCompactApply(MarginCompactApplyRequest request)
        {
            return await DoRequest<MarginCompactApplyRequest,MarginCompactApplyResponse>(request);
        }

        /// <summary>
        /// 融资融券担保可用查询
        /// </summary>
        public async Task<Reply<CrdtAssureEnableResponse>> QueryCrdtAssureEnable(
            CrdtAssureEnableRequest request)
        {
            return await DoRequest<CrdtAssureEnableRequest,CrdtAssureEnableResponse>(request);
        }

        /// <summary>
        /// 融资融券客户合约利率查询
        /// </summary>
        public async Task<Reply<MarginClientRateResponse>> QueryMarginClientRate(
            MarginClientRateRequest request)
        {
            return await DoRequest<MarginClientRateRequest,MarginClientRateResponse>(request);
        }

        /// <summary>
        /// 融资融券客户融出证券头寸查询
        /// </summary>
        public async Task<Reply<MarginEnSloSecuResponse>> QueryMarginEnSloSecu(
            MarginEnSloSecuRequest request)
        {
            // The response arrives wrapped in Reply, so callers read the payload through that
            // wrapper rather than receiving MarginEnSloSecuResponse directly.
            return await DoRequest<MarginEnSloSecuRequest,MarginEnSloSecuResponse>(request);
        }

        /// <summary>
        /// 融资融券合约申请流水查询
        /// </summary>
        public async Task<Reply<MarginCompactApplyQryResponse>> QueryMarginCompactApply(
            MarginCompactApplyQryRequest request)
        {
            // MarginCompactApply and this query use different request types and share no state in
            // this class. Anything needed to find an application's record must be copied into this
            // request by the caller.
            return await DoRequest<MarginCompactApplyQryRequest,MarginCompactApplyQryResponse>(request);
        }

        /// <summary>
        /// 融资融券合约规则查询
        /// </summary>
        public async Task<Reply<MarginCompactRuleQryResponse>> QueryMarginCompactRule(
            MarginCompactRuleQryRequest request)
        {
            return await DoRequest<MarginCompactRuleQryRequest,MarginCompactRuleQryResponse>(request);
        }

        /// <summary>
        /// 融资融券负债变动查询
        /// </summary>
        public async Task<Reply<MarginDebtsChangeQryResponse>> QueryMarginDebtsChange(
            MarginDebtsChangeQryRequest request)
        {
            return await DoRequest<MarginDebtsChangeQryRequest,MarginDebtsChangeQryResponse>(request);
        }

        /// <summary>
        /// 融资融券历史负债变动查询
        /// </summary>
        public async Task<Reply<MarginDebtsChangeHisQryResponse>> QueryMarginHisDebtsChange(MarginDebtsChangeHisQryRequest request)
        {
            // The current and historical debt-change queries use distinct request types. Moving a
            // query from one to the other means building a different request, not only calling the
            // other method.
            return await DoRequest<MarginDebtsChangeHisQryRequest,MarginDebtsChangeHisQryResponse>(request);
        }

        /// <summary>
        /// 上限证券账户报价查询
        /// </summary>
        public async Task<Reply<LimitShareHolderQuoteQryResponse>> QueryLimitShareHolderQuote(
            LimitShareHolderQuoteQryRequest request)
        {
            return await DoRequest<LimitShareHolderQuoteQryRequest,LimitShareHolderQuoteQryResponse>(request);
        }

        /// <summary>
        /// 上限信息查询
        /// </summary>
        public async Task<Reply<LimitInfoQryResponse>> QueryLimitInfo(LimitInfoQryRequest request)
        {
            // QueryLimitShareHolderQuote and QueryLimitInfo use separate type pairs, and neither
            // relies on the other's reply in this class.
            return await DoRequest<LimitInfoQryRequest,LimitInfoQryResponse>(request);
        }

        /// <summary>
        /// 融资融券报价调整查询
        /// </summary>
        public async Task<Reply<MarginQuoteAdjustQryResponse>> QueryMarginQuoteAdjust(
            MarginQuoteAdjustQryRequest request)
        {
            // The query, adjust, withdraw and trial-calculation methods for quote adjustment each
            // have their own request and response pair, and none of them calls another here.
            return await DoRequest<MarginQuoteAdjustQryRequest,MarginQuoteAdjustQryResponse>(request);
        }

        /// <summary>
        /// 融资融券报价调整
        /// </summary>
        public async Task<Reply<MarginQuoteAdjustResponse>> MarginQuoteAdjust(MarginQuoteAdjustRequest request)
        {
            return await DoRequest<MarginQuoteAdjustRequest,MarginQuoteAdjustResponse>(request);
        }

        /// <summary>
        /// 融资融券报价调整撤回
        /// </summary>
        public async Task<Reply<MarginQuoteAdjustWithdrawResponse>> MarginQuoteAdjustWithdraw(MarginQuoteAdjustWithdrawRequest request)
        {
            return await DoRequest<MarginQuoteAdjustWithdrawRequest,MarginQuoteAdjustWithdrawResponse>(request);
        }

        /// <summary>
        /// 融资融券报价试算
        /// </summary>
        public async Task<Reply<MarginQuoteCalResponse>> MarginQuoteCal(MarginQuoteCalRequest request)
        {
            // The trial calculation is a separate call from MarginQuoteAdjust, and this class
            // never feeds its result into an adjustment.
            return await DoRequest<MarginQuoteCalRequest,MarginQuoteCalResponse>(request);
        }

        /// <summary>
        /// 融资融券资金流水查询
        /// </summary>
        public async Task<Reply<CashFlowQryResponse>> QueryCashFlow(CashFlowQryRequest request)
        {
            // A new margin operation follows the same shape as the rest of this file: add its
            // request and response types, then one awaited DoRequest call with both as type
            // arguments.
            return await DoRequest<CashFlowQryRequest,CashFlowQryResponse>(request);
        }
    }
}
