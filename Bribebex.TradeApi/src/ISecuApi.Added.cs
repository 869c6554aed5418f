using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The calls that 001's SecuApiService and SecuUser make on the user's API (cancels, ETF
    /// creation and redemption, third-board orders): every API that a user holds answers them.
    /// </summary>
    public partial interface ISecuApi
    {
        // 撤单
        Task<Reply<WithdrawResponse>> Withdraw(WithdrawRequest request);

        // 港股撤单
        Task<Reply<WithdrawResponse>> HKWithdraw(WithdrawRequest request);

        // ETF申购
        Task<Reply<EntrustResponse>> ETFApply(ETFApplyRequest request);

        // ETF赎回
        Task<Reply<EntrustResponse>> ETFRedeem(ETFRedeemRequest request);

        /// <summary>
        /// Int-returning, caller-numbered form of Withdraw; the answer comes under requestId.
        /// </summary>
        int WithdrawAsync(WithdrawRequest request, int requestId);

        /// <summary>
        /// Int-returning, caller-numbered form of HKWithdraw.
        /// </summary>
        int HKWithdrawAsync(WithdrawRequest request, int requestId);

        /// <summary>
        /// Int-returning, caller-numbered form of ETFRedeem.
        /// </summary>
        int ETFRedeemAsync(ETFRedeemRequest request, int requestId);

        /// <summary>
        /// Int-returning, caller-numbered third-board order.
        /// </summary>
        int ThirdBoardEntrustAsync(EntrustRequest request, int requestId);
    }

    public partial interface ISecuApi
    {
        /// <summary>
        /// The collateral securities transfer (072 SecuTransferViewModel); PTradeApi sends it in PTradeApi.SecuTransfer.
        /// </summary>
        Task<Reply<SecuTransferResponse>> SecuTransfer(SecuTransferRequest request);
    }

    public partial interface ISecuApi
    {
        /// <summary>
        /// 融资融券外部回购撤单（019 自动导入篮子）
        /// </summary>
        Task<Reply<ExtfinWithdrawResponse>> ExtfinWithdraw(ExtfinWithdrawRequest request);

        /// <summary>
        /// 交易所债券撤单（019 自动导入篮子）
        /// </summary>
        Task<Reply<SecuBprWithdrawResponse>> SecuBprWithdraw(SecuBprWithdrawRequest request);
    }
}
