/*
 * Declares the delegate types for connection, order and trade push notifications, plus the futures
 * trading interface that CTPApi implements. Request methods return Task<Reply<T>>, so callers
 * await them and then check the reply for an error. The events carry pushed updates that arrive
 * outside any request.
 */
using TORREBEX.Communication;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// One parameterless signature serves both the Connected and Disconnected events.
    /// </summary>
    public delegate void FutuConnectedEventHandler();

    /// <summary>
    /// Pushed order updates reuse the query response type, so they have the same shape as the
    /// results of QueryEntrust.
    /// </summary>
    public delegate void FutuEntrustReturnEventHandler(FutuQryEntrustResponse entrust);

    /// <summary>
    /// Pushed trades likewise share the result type of QueryDeal.
    /// </summary>
    public delegate void FutuDealReturnEventHandler(FutuQryDealResponse deal);
    /// <summary>
    /// 委托错误回报
    /// </summary>
    /// <param name="entrust"></param>
    public delegate void CTPEntrustErrorReturnEventHandler(CTPEntrustErrorReturn entrust);
    /// <summary>
    /// 期货接口
    /// </summary>
    public interface IFutuApi
    {
        event FutuConnectedEventHandler Connected;

        event FutuConnectedEventHandler Disconnected;

        event FutuEntrustReturnEventHandler EntrustReturn;

        event FutuDealReturnEventHandler DealReturn;

        event CTPEntrustErrorReturnEventHandler EntrustErrorReturn;

        /// <summary>
        /// In CTPApi this must run first, because it creates the native handle every other request
        /// uses.
        /// </summary>
        Task<Reply<FutuLoginResponse>> Login(FutuLoginRequest request);
        
        /// <summary>
        /// CTPApi throws NotSupportedException here.
        /// </summary>
        MC2Subscriber GetSubscriber(string name);
        
        Task<Reply<FutuQrySettlementConfirmResponse>> QuerySettlementConfirm(FutuQrySettlementConfirmRequest request);

        Task<Reply<FutuQrySettlementResponse>> QuerySettlement(FutuQrySettlementRequest request);

        Task<Reply<FutuSettlementConfirmResponse>> ConfirmSettlement(FutuSettlementConfirmRequest request);

        Task<Reply<FutuEntrustResponse>> Entrust(FutuEntrustRequest request);

        Task<Reply<FutuWithdrawResponse>> Withdraw(FutuWithdrawRequest request);

        Task<Reply<FutuQryEntrustResponse>> QueryEntrust(FutuQryEntrustRequest request);

        Task<Reply<FutuQryDealResponse>> QueryDeal(FutuQryDealRequest request);

        Task<Reply<FutuQryHoldResponse>> QueryHold(FutuQryHoldRequest request);

        Task<Reply<FutuQryBalanceResponse>> QueryBalance(FutuQryBalanceRequest request);

        Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request);

        Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request);

        Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request);

        Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request);

        Task<Reply<FutuQryContractTypeResponse>> QueryContractType(FutuQryContractTypeRequest request);

        Task<Reply<FutuQryContractCodeResponse>> QueryContractCode(FutuQryContractCodeRequest request);

        Task<Reply<FutuQryMaxOrderAmountResponse>> QueryMaxOrderAmount(FutuQryMaxOrderAmountRequest request);

        Task<Reply<FutuQryHisEntrustResponse>> QueryHisEntrust(FutuQryHisEntrustRequest request);

        Task<Reply<FutuQryHisDealResponse>> QueryHisDeal(FutuQryHisDealRequest request);

        Task<Reply<FutuQryCommissionRateResponse>> QueryCommissionRate(FutuQryCommissionRateRequest request);

        Task<Reply<FutuQryMarginRateResponse>> QueryMarginRate(FutuQryMarginRateRequest request);

        /// <summary>
        /// Shares its request and response types with QueryMarginRate.
        /// </summary>
        Task<Reply<FutuQryMarginRateResponse>> QueryO32MarginRate(FutuQryMarginRateRequest request);

        Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request);
    }
}
