/*
 * Defines the futures trading contract. It holds three callback delegates, the IFutuApi interface
 * that extends ITradeApi, and IGlobal. IFutuApi covers login, settlement query and confirmation,
 * order entry and cancel, current and historical queries, rate queries, bank transfers, password
 * change and a login-log insert. Request-style members return a Task of Reply wrapping their
 * response type. EntrustAsync and WithdrawAsync instead return an int and take a caller-chosen
 * requestId. OnDealReturn and OnEntrustReturn take raw bytes and return the same response types
 * that the DealReturn and EntrustReturn events carry.
 */
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public delegate void FutuConnectedEventHandler();
    public delegate void FutuEntrustReturnEventHandler(FutuQryEntrustResponse entrust);
    public delegate void FutuDealReturnEventHandler(FutuQryDealResponse deal);

    public partial interface IFutuApi: ITradeApi
    {
        /// <summary>
        /// Takes a name and returns an MC2Subscriber from TORREBEX.Communication. IOptionApi
        /// declares the identical signature, so one method can implement both interfaces.
        /// </summary>
        MC2Subscriber GetSubscriber(string name);
        event FutuEntrustReturnEventHandler EntrustReturn;
        event FutuDealReturnEventHandler DealReturn;
        /// <summary>
        /// Unlike EntrustReturn and DealReturn, this event is typed
        /// CTPEntrustErrorReturnEventHandler, so its handlers take that delegate's parameters
        /// rather than a Futu response.
        /// </summary>
        event CTPEntrustErrorReturnEventHandler EntrustErrorReturn;

        Task<Reply<FutuLoginResponse>> Login(FutuLoginRequest request);
        Task<Reply<FutuQrySettlementConfirmResponse>> QuerySettlementConfirm(FutuQrySettlementConfirmRequest request);
        Task<Reply<FutuQrySettlementResponse>> QuerySettlement(FutuQrySettlementRequest request);
        Task<Reply<FutuSettlementConfirmResponse>> ConfirmSettlement(FutuSettlementConfirmRequest request);
        Task<Reply<FutuEntrustResponse>> Entrust(FutuEntrustRequest request);
        Task<Reply<FutuWithdrawResponse>> Withdraw(FutuWithdrawRequest request);
        Task<Reply<FutuQryEntrustResponse>> QueryEntrust(FutuQryEntrustRequest request);
        Task<Reply<FutuQryHisEntrustResponse>> QueryHisEntrust(FutuQryHisEntrustRequest request);
        Task<Reply<FutuQryDealResponse>> QueryDeal(FutuQryDealRequest request);
        Task<Reply<FutuQryHisDealResponse>> QueryHisDeal(FutuQryHisDealRequest request);
        Task<Reply<FutuQryHoldResponse>> QueryHold(FutuQryHoldRequest request);
        Task<Reply<FutuQryBalanceResponse>> QueryBalance(FutuQryBalanceRequest request);
        Task<Reply<FutuQryContractTypeResponse>> QueryContractType(FutuQryContractTypeRequest request);
        Task<Reply<FutuQryContractCodeResponse>> QueryContractCode(FutuQryContractCodeRequest request);
        Task<Reply<FutuQryMaxOrderAmountResponse>> QueryMaxOrderAmount(FutuQryMaxOrderAmountRequest request);
        Task<Reply<FutuQryMarginRateResponse>> QueryMarginRate(FutuQryMarginRateRequest request);
        /// <summary>
        /// QueryO32MarginRate takes and returns exactly the types of QueryMarginRate. A caller can
        /// switch between the two without converting request or result.
        /// </summary>
        Task<Reply<FutuQryMarginRateResponse>> QueryO32MarginRate(FutuQryMarginRateRequest request);
        Task<Reply<FutuQryCommissionRateResponse>> QueryCommissionRate(FutuQryCommissionRateRequest request);
        Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request);
        Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request);
        Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request);
        Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request);
        Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request);

        FutuQryDealResponse OnDealReturn(byte[] data);
        FutuQryEntrustResponse OnEntrustReturn(byte[] data);

        //委托异步接口
        int EntrustAsync(FutuEntrustRequest request, int requestId);
        /// <summary>
        /// Like EntrustAsync, this returns an int rather than a Task. The caller supplies requestId
        /// itself, unlike the Task-returning Entrust and Withdraw above.
        /// </summary>
        int WithdrawAsync(FutuWithdrawRequest request, int requestId);

        //记录登录日志
        Task<Reply<FutuLoginLogInsertResponse>> FutuLoginLogInsert(FutuLoginLogInsertRequest request);
    }

    /// <summary>
    /// Exposes two IUser instances and four Bribebex.Core.Config objects, all get-only, so callers
    /// cannot replace them through this interface.
    /// </summary>
    public interface IGlobal
    {
        IUser SecuUser { get; }
        IUser FutuUser { get; }

        Bribebex.Core.Config SystemConfig { get; }
        Bribebex.Core.Config UserConfig { get; }
        Bribebex.Core.Config AccountConfig { get; }

        Bribebex.Core.Config StockInfoConfig { get; }

        /// <summary>
        /// LoadAccountConfig is a separate call from Load. None of the three methods takes
        /// arguments or returns a value.
        /// </summary>
        void Load();
        void LoadAccountConfig();
        void Save();
    }
}
