/*
 * Declares the options trading contract on top of ITradeApi. Most members return a Task of Reply
 * around a response type. The exceptions are GetSubscriber, OnEntrustReturn and OnDealReturn,
 * which take raw bytes, and WithdrawAsync, which returns an int. Besides login, code, order, deal,
 * asset, position and covered queries, it carries bank and password calls, capital-flow queries,
 * and combination orders and exercise. It also has subscription, O32 and HTS exercise calls that
 * reuse OptionEntrustRequest and OptionWithdrawRequest.
 */
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial interface IOptionApi: ITradeApi
    {
        /// <summary>
        /// This signature is identical to IFutuApi.GetSubscriber, so a class implementing both
        /// interfaces satisfies both with one method.
        /// </summary>
        MC2Subscriber GetSubscriber(string name);

        /// <summary>
        /// Login and Logout use the plain LoginRequest and LogoutRequest types rather than
        /// Option-named ones.
        /// </summary>
        Task<Reply<LoginResponse>> Login(LoginRequest request);
        Task<Reply<LogoutResponse>> Logout(LogoutRequest request);
        Task<Reply<OptionQryOptionCodeResponse>> QueryOptionCode(OptionQryOptionCodeRequest request);
        Task<Reply<OptionWithdrawResponse>> Withdraw(OptionWithdrawRequest request);
        Task<Reply<OptionQryEntrustResponse>> QueryEntrust(OptionQryEntrustRequest request);
        Task<Reply<OptionQryDealResponse>> QueryDeal(OptionQryDealRequest request);
        Task<Reply<OptionQryAssetResponse>> QueryAsset(OptionQryAssetRequest request);
        Task<Reply<OptionQryPositionResponse>> QueryPosition(OptionQryPositionRequest request);
        Task<Reply<OptionQryCoveredResponse>> QueryCovered(OptionQryCoveredRequest request);
        Task<Reply<OptionCoveredTransResponse>> OptionCoveredTrans(OptionCoveredTransRequest request);
        Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request);
        Task<Reply<AccountQryResponse>> QueryAccount(AccountQryRequest request);
        /// <summary>
        /// These four bank calls and ModifyPwd below have the same signatures as in IFutuApi. One
        /// implementation can serve both interfaces.
        /// </summary>
        Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request);
        Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request);
        Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request);
        Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request);

        /// <summary>
        /// These return the same types as QueryEntrust and QueryDeal, so pushed and queried records
        /// can share one handler.
        /// </summary>
        OptionQryEntrustResponse OnEntrustReturn(byte[] data);
        OptionQryDealResponse OnDealReturn(byte[] data);

        Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request);

        //F10028 行权查询
        Task<Reply<OptionQryAssignResponse>> QueryOpitonAssign(OptionQryAssignRequest request);

        /// <summary>
        /// This is the only int-returning request method here, and the caller chooses requestId.
        /// OptionWithdrawRequest also feeds Withdraw and the Ust, O32 and HTS exercise withdrawals.
        /// </summary>
        int WithdrawAsync(OptionWithdrawRequest request, int requestId);
        
        //F10507 32期权资金流水查询(FR29)
        Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlow(CapitalFlowQryRequest request);

        //F10507 20期权资金流水查询(UF20)
        Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlowUF20(CapitalFlowQryRequest request);

        //期权组合委托代码录入
        Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request);
        //期权组合委托
        Task<Reply<OptionCombEntrustResponse>> OptionCombEntrust(OptionCombEntrustRequest request);

        //期权组合委托查询
        Task<Reply<OptionQryCombEntrustFlowResponse>> QueryOpitonCombEntrustFlow(OptionQryCombEntrustFlowRequest request);

        //期权组合持仓查询
        Task<Reply<OptionQryCombHoldResponse>> QueryOpitonCombHold(OptionQryCombHoldRequest request);

        //期权组合行权
        Task<Reply<OptionCombExerciseResponse>> OptionCombExercise(OptionCombExerciseRequest request);

        //期权组合行权代码录入
        Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request);

        //期权组合行权查询
        Task<Reply<OptionQryCombExerciseFlowResponse>> QueryOpitonCombExerciseFlow(OptionQryCombExerciseFlowRequest request);

        /* 以下是订阅接口 */
        // 订阅-委托查询
        Task<Reply<OptionQryEntrustResponse>> QueryUstEntrust(OptionQryEntrustRequest request);
        // 订阅-成交查询
        Task<Reply<OptionQryDealResponse>> QueryUstDeal(OptionQryDealRequest request);
        // 订阅-资产查询
        Task<Reply<OptionQryAssetResponse>> QueryUstAsset(OptionQryAssetRequest request);
        // 订阅-持仓查询
        Task<Reply<OptionQryPositionResponse>> QueryUstPosition(OptionQryPositionRequest request);
        // 订阅-行权
        Task<Reply<OptionEntrustResponse>> UstExercise(OptionEntrustRequest request);
        // 订阅-行权撤单
        Task<Reply<OptionWithdrawResponse>> UstExerciseWithdraw(OptionWithdrawRequest request);
        // 订阅-行权委托查询
        Task<Reply<OptionQryEntrustResponse>> QueryUstExerciseEntrust(OptionQryEntrustRequest request);
        // 订阅-备兑查询
        Task<Reply<OptionQryEntrustResponse>> QueryUstCoveredEntrust(OptionQryEntrustRequest request);

        /* 以下是O32行权接口 */
        // O32-行权
        Task<Reply<OptionEntrustResponse>> O32Exercise(OptionEntrustRequest request);
        // O32-行权撤单
        Task<Reply<OptionWithdrawResponse>> O32ExerciseWithdraw(OptionWithdrawRequest request);

        /* 以下是HTS行权接口 */
        // HTS-行权
        Task<Reply<OptionEntrustResponse>> HTSExercise(OptionEntrustRequest request);
        // HTS-行权撤单
        Task<Reply<OptionWithdrawResponse>> HTSExerciseWithdraw(OptionWithdrawRequest request);
    }
}
