/*
 * Declares the OTC swap contract on top of ITradeApi as sixteen calls, each returning a Task of
 * Reply around its own response type. They span login and password change, bank card lookup,
 * cash-in and cash-out applications with their query, asset and underlying-code queries, and the
 * quote calls for apply, query and withdraw. They also include two signing calls, a stop
 * application, and electronic-contract and contract queries.
 */
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// No member here has an overload or default parameter, so each request type maps to exactly
    /// one member of this interface.
    /// </summary>
    public interface IOTCSwapApi:ITradeApi
    {        

        //登录
        Task<Reply<OTCSwapLoginResponse>> OTCSwapLogin(OTCSwapLoginRequest request);

        //修改密码
        Task<Reply<OTCSwapModPasswordResponse>> OTCSwapModPassword(OTCSwapModPasswordRequest request);

        //银行卡信息查询
        Task<Reply<OTCSwapBankCardQryResponse>> QueryOTCSwapBankCard(OTCSwapBankCardQryRequest request);

        //入金申请
        Task<Reply<OTCSwapInBalanceApplyResponse>> OTCSwapInBalanceApply(OTCSwapInBalanceApplyRequest request);

        //出金申请
        Task<Reply<OTCSwapOutBalanceApplyResponse>> OTCSwapOutBalanceApply(OTCSwapOutBalanceApplyRequest request);

        //出入金申请查询
        Task<Reply<OTCSwapBalanceApplyQryResponse>> OTCSwapBalanceApplyQry(OTCSwapBalanceApplyQryRequest request);

        //资产查询
        Task<Reply<OTCSwapAssetQryResponse>> OTCSwapAssetQry(OTCSwapAssetQryRequest request);

        //标的代码查询
        Task<Reply<OTCSwapUnderlyCodeQryResponse>> OTCSwapUnderlyCodeQry(OTCSwapUnderlyCodeQryRequest request);

        //报价申请
        Task<Reply<OTCSwapAskPriceApplyResponse>> OTCSwapAskPriceApply(OTCSwapAskPriceApplyRequest request);

        //报价查询
        Task<Reply<OTCSwapAskPriceQryResponse>> OTCSwapAskPriceQry(OTCSwapAskPriceQryRequest request);

        //报价撤销
        Task<Reply<OTCSwapAskPriceWithdrawResponse>> OTCSwapAskPriceWithdraw(OTCSwapAskPriceWithdrawRequest request);

        //转合同签署
        Task<Reply<OTCSwapTurnToDealSignResponse>> OTCSwapTurnToDealSign(OTCSwapTurnToDealSignRequest request);

        //合同签署
        Task<Reply<OTCSwapContractSignResponse>> OTCSwapContractSign(OTCSwapContractSignRequest request);

        //合同终止申请
        Task<Reply<OTCSwapContractStopApplyResponse>> OTCSwapContractStopApply(OTCSwapContractStopApplyRequest request);

        //电子合同查詢
        Task<Reply<OTCSwapEtrustQryResponse>> OTCSwapEtrustQry(OTCSwapEtrustQryRequest request);

        //合同查询
        Task<Reply<OTCSwapContractQryResponse>> OTCSwapContractQry(OTCSwapContractQryRequest request);
    }
}
