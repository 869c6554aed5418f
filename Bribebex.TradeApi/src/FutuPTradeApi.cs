/*
 * Exposes futures trading calls over an IT2DataHandler connection (T2), which the constructors set
 * and which never changes after that. Most blocking queries hand their request to a matching Qry*
 * method and return its reply unchanged. Deal and entrust queries instead drive paged state
 * machines through an AsyncTaskMethodBuilder. The non-blocking entrust and withdraw calls build a
 * UfxFunction from T2 and SysNodeId and return CallAsync's int at once. The login-log insert
 * reuses FutuUFTApi's sender, and calls this API does not offer throw NotSupportedException.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using TORREBEX.Log;


namespace Bribebex.TradeApi

{
    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {
        private FutuEntrustReturnEventHandler entrustReturnHandler;
        private FutuDealReturnEventHandler dealReturnHandler;
        private CTPEntrustErrorReturnEventHandler entrustErrorReturnHandler;

        /// <summary>
        /// 初始化api
        /// </summary>
        public FutuPTradeApi()
        {
            // The parameterless constructor takes whatever handler UcfContext.T2 holds at
            // construction time, so later changes to UcfContext.T2 do not reach this instance.
            T2 = UcfContext.T2;
        }

        /// <summary>
        /// 初始化api
        /// </summary>
        /// <param name="t2">湛泸handler</param>
        public FutuPTradeApi(IT2DataHandler t2)
        {
            T2 = t2;
        }

        /// <summary>
        /// 湛泸对象，用户可能会涉及的操作（连接，链接，断开， 均放在界面操作）
        /// </summary>
        public IT2DataHandler T2 { get; private set; }

        /// <summary>
        /// The handler that the calls are sent through (the pieces name T2 so).
        /// </summary>
        private IT2DataHandler Transport => T2;

        public ApiType ApiType
        {
            // This fixed value lets callers that hold only ITradeApi tell this implementation
            // apart from the others.
            get { return ApiType.FUTUPTrade; }
        }

        public List<StockAccountQryResponse> StockAccountInfos { get; set; }  //股东账户存留
        public string ClientName { get; set; } //客户端名称
        /// <summary>
        /// This node id goes with T2 into every UfxFunction and into the login-log insert. If it is
        /// never set, those calls carry 0.
        /// </summary>
        public int SysNodeId { get; set; } //nodeId

        /// <summary>
        /// 创建订阅对象
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MC2Subscriber GetSubscriber(string name)
        {
            // This asks T2 for a subscriber under the given name. Every caller gets the same fixed
            // numeric settings, so a different setup needs a call on T2 itself.
            return T2.GetSubscriber(name, 30000, 256, 512);
        }

        // The settlement-confirm query, the contract-type query and the challenge are not offered
        // by this API; like the other APIs' unsupported calls, they throw.
        public Task<Reply<FutuQrySettlementConfirmResponse>> QuerySettlementConfirm(FutuQrySettlementConfirmRequest request)
        {
            throw new System.NotSupportedException();
        }

        public Task<Reply<FutuQryContractTypeResponse>> QueryContractType(FutuQryContractTypeRequest request)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Inserts the login log: sent as FutuUFTApi sends it (370900, its fields), on this API's connection
        /// and node.
        /// </summary>
        public Task<Reply<FutuLoginLogInsertResponse>> FutuLoginLogInsert(FutuLoginLogInsertRequest request)
        {
            // The request goes through FutuUFTApi's static sender with this instance's Transport
            // and SysNodeId. The function number and fields therefore match the UFT API, but the
            // message travels on this API's connection and node.
            return FutuUFTApi.FutuLoginLogInsert(Transport, SysNodeId, request);
        }

        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            throw new System.NotSupportedException();
        }

        #region 阻塞类接口

        /// <summary>
        /// 登录
        /// </summary>
        public async Task<Reply<FutuLoginResponse>> Login(FutuLoginRequest request)
        {
            return new Reply<FutuLoginResponse>();
        }

    #region main
    /// <summary>
    /// 查询资金
    /// </summary>
    public async Task<Reply<FutuQryBalanceResponse>> QueryBalance(FutuQryBalanceRequest request)
        {
            // This is a thin wrapper: the reply from QryBalance, including any error it carries,
            // passes through unchanged.
            return await QryBalance(request);
        }

        /// <summary>
        /// 查询合约代码
        /// </summary>
        public async Task<Reply<FutuQryContractCodeResponse>> QueryContractCode(FutuQryContractCodeRequest request)
        {
            return await QryContractCode(request);
        }

        /// <summary>
        /// 查询成交
        /// </summary>
        public async Task<Reply<FutuQryDealResponse>> QueryDeal(FutuQryDealRequest request)
        {
            // Runs the paged query state machine.
            var machine = new DealQueryStateMachine
            {
                Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<Reply<FutuQryDealResponse>>.Create(),
                request = request,
                Owner = this,
                State = -1
            };
            // Builder.Start runs the machine's MoveNext on the calling thread until the machine
            // first awaits. Owner lets each page step call back into this API.
            machine.Builder.Start(ref machine);
            // Builder.Task completes when the machine sets its result or exception, so any
            // exception from the paging surfaces here.
            return await machine.Builder.Task;
        }

    /// <summary>
    /// 查询委托
    /// </summary>
    public async Task<Reply<FutuQryEntrustResponse>> QueryEntrust(FutuQryEntrustRequest request)
    {
        // Runs the paged query state machine.
        var machine = new EntrustQueryStateMachine
        {
            Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<Reply<FutuQryEntrustResponse>>.Create(),
            request = request,
            Owner = this,
            State = -1
        };
        // The entrust query follows the same pattern as QueryDeal, with entrust request and
        // response types.
        machine.Builder.Start(ref machine);
        return await machine.Builder.Task;
    }

        /// <summary>
        /// 查询保证金率
        /// </summary>
        public async Task<Reply<FutuQryMarginRateResponse>> QueryMarginRate(FutuQryMarginRateRequest request)
        {
            // QueryMarginRate and QueryO32MarginRate both route to QryMarginRate, so the same
            // request gives the same reply through either one.
            return await QryMarginRate(request);
        }
    #endregion

    #region old
        /// <summary>
        /// 查询保证金率
        /// </summary>
        public async Task<Reply<FutuQryMarginRateResponse>> QueryO32MarginRate(FutuQryMarginRateRequest request)
        {
            return await QryMarginRate(request);
        }

        /// <summary>
        /// 查询佣金率
        /// </summary>
        public async Task<Reply<FutuQryCommissionRateResponse>> QueryCommissionRate(FutuQryCommissionRateRequest request)
        {
            // Like the other wrappers in this region, this adds no checks of its own; validation
            // and errors come only from QryCommissionRate.
            return await QryCommissionRate(request);
        }

        /// <summary>
        /// 最大可开数量查询
        /// </summary>
        public async Task<Reply<FutuQryMaxOrderAmountResponse>> QueryMaxOrderAmount(FutuQryMaxOrderAmountRequest request)
        {
            // The maximum openable quantity comes straight from QryMaxOrderAmount.
            return await QryMaxOrderAmount(request);
        }

        /// <summary>
        /// 查询结算单
        /// </summary>
        public async Task<Reply<FutuQrySettlementResponse>> QuerySettlement(FutuQrySettlementRequest request)
        {
            // The settlement statement comes straight from QrySettlement, while the
            // settlement-confirm query above throws instead.
            return await QrySettlement(request);
        }

        #endregion

    /// <summary>
    /// 订阅
    /// </summary>
    public async Task<Reply> Subscribe(FutuSubscribeRequest request)
        {
            var result = new Reply();
       
            return result;
        }

        /// <summary>
        /// 查询银行信息
        /// </summary>
        public async Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request)
        {
            // This and the two bank-related wrappers below forward to BankInfoQry, SerialNoQry and
            // BankTransferQry and return their replies unchanged.
            return await BankInfoQry(request);
        }

        /// <summary>
        /// 查询流水号
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request)
        {
            return await SerialNoQry(request);
        }

        /// <summary>
        /// 查询银期转账
        /// </summary>
        public async Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request)
        {
            return await BankTransferQry(request);
        }


    #endregion


    #region 非阻塞类接口

        public int EntrustAsync(FutuEntrustRequest request, int requestId)
        {
            // The order uses function 362450 on T2 and SysNodeId. Whatever CallAsync returns comes
            // back here without waiting for the exchange's answer.
            var func = new UfxFunction(T2, SysNodeId)
            {
                FunctionNo = 362450,
                PackerHandler = packer =>   
                {
                 
                }
            };

            // The caller's requestId goes to CallAsync unchanged. Any replies to it must therefore
            // be tied back by this id outside this method.
            return func.CallAsync(requestId);
        }

        public int WithdrawAsync(FutuWithdrawRequest request, int requestId)
        {
            var result = new Reply<FutuWithdrawResponse>();
            // A withdrawal uses function 362451 on the same connection and node as an entrust.
            var func = new UfxFunction(T2, SysNodeId)
            {
                FunctionNo = 362451, 
                PackerHandler = packer =>
                {
                 
                }
            };

            // As with EntrustAsync, the int from CallAsync is returned without any check.
            return func.CallAsync(requestId);
        }
        #endregion

        #region 内部接口
        #region main
        /// <summary>
        /// 获取会话令牌
        /// </summary>
        public async Task<Reply<FutuGetSessionResponse>> GetSession(FutuGetSessionRequest request)
        {
            return new Reply<FutuGetSessionResponse>();
        }

        /// <summary>
        /// 会话认证
        /// </summary>
        public async Task<Reply<FutuClientAuthResponse>> ClientAuth(FutuClientAuthRequest request)
        {
            return new Reply<FutuClientAuthResponse>();
        }

        /// <summary>
        /// 提交系统信息
        /// </summary>
        public async Task<Reply<FutuSubmitSystemInfoResponse>> SubmitSystemInfo(FutuSubmitSystemInfoRequest request)
        {
            return new Reply<FutuSubmitSystemInfoResponse>();
        }

        #endregion
        #endregion
    }
}
