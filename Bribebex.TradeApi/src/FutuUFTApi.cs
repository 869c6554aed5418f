using TORREBEX.Communication;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    #region 期货API处理类

    /// <summary>
    /// 期货API处理类
    /// </summary>
    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        #region 类实例变量定义

        /*******************************通讯数据定义************************************/

        private IT2DataHandler t2Handler;

        /// <summary>
        /// Starts at construction time, so HeartbeatTime holds a value even before any heartbeat
        /// has been recorded.
        /// </summary>
        private DateTime heartbeatTime = DateTime.Now;

        /// <summary>
        /// Stays null until a caller assigns it. Readers must handle null as well as an empty list.
        /// </summary>
        private System.Collections.Generic.List<StockAccountQryResponse> stockAccountInfos = null;

        /// <summary>
        /// Null until set by a caller; nothing in this class assigns it.
        /// </summary>
        private string clientName = null;

        /// <summary>
        /// Starts at -1 until a caller sets it. Code reading SysNodeId must treat -1 as "not set".
        /// </summary>
        private int sysNodeId = -1;

        private FutuDealReturnEventHandler dealReturnHandler;

        private CTPEntrustErrorReturnEventHandler entrustErrorReturnHandler;

        // Field names of the login-side calls (login log, session, client authentication, system info).
        private const string fldFundAccount = UfxField.FundAccount;
        private const string fldAccountCode = UfxField.AccountCode;
        private const string fldAssetProp = UfxField.AssetProp;
        private const string fldAccountPassword = "account_password";
        private const string fldAppId = "app_id";
        private const string fldStdTermId = "std_term_id";
        private const string fldEncryptedSessionId = "encrypted_session_id";
        private const string fldAppSysInfo = "app_sys_info";
        private const string fldAppSysInfoIntegrity = "app_sys_info_integrity";
        private const string fldAppAbnormalType = "app_abnormal_type";

        /// <summary>
        /// 通讯处理器
        /// </summary>
        public IT2DataHandler DataHandler { get { return t2Handler; } private set { t2Handler = value; } }

        /// <summary>
        /// The same handler under the name the pieces and callers use.
        /// </summary>
        public IT2DataHandler T2 => t2Handler;

        /// <summary>
        /// 上次心跳时间
        /// </summary>
        public DateTime HeartbeatTime { get { return heartbeatTime; } private set { heartbeatTime = value; } }
        /// <summary>
        /// Fixed for this class; callers can use it to tell this implementation apart from other
        /// ITradeApi types.
        /// </summary>
        public ApiType ApiType => ApiType.FUTUUFT;

        /// <summary>
        /// 账户对应的股东账户
        /// </summary>
        public System.Collections.Generic.List<StockAccountQryResponse> StockAccountInfos { get { return stockAccountInfos; } set { stockAccountInfos = value; } }

        /// <summary>
        /// Plain storage with no validation: null and empty strings are both accepted.
        /// </summary>
        public string ClientName { get { return clientName; } set { clientName = value; } }

        /// <summary>
        /// No range check is applied, so any int, including -1 or negative values, can be stored.
        /// </summary>
        public int SysNodeId { get { return sysNodeId; } set { sysNodeId = value; } }

        #endregion 类实例变量定义

        #region 事件定义

        /*******************************通讯数据下载推送************************************/

        /// <summary>
        /// 报单回报事件
        /// </summary>
        public event FutuEntrustReturnEventHandler EntrustReturn;

        /// <summary>
        /// 成交回报事件
        /// </summary>
        public event FutuDealReturnEventHandler DealReturn
        {
            // Explicit accessors keep the delegate in a private field. An event with custom
            // accessors cannot be raised by its own name, so code raising deal returns must invoke
            // dealReturnHandler, which is null while no handler is attached.
            add { dealReturnHandler += value; }
            remove { dealReturnHandler -= value; }
        }

        /// <summary>
        /// 报单错误回报事件
        /// </summary>
        public event CTPEntrustErrorReturnEventHandler EntrustErrorReturn
        {
            // Same pattern as DealReturn: raise through entrustErrorReturnHandler and check it for
            // null first.
            add { entrustErrorReturnHandler += value; }
            remove { entrustErrorReturnHandler -= value; }
        }

        #endregion 事件定义

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="t2">T2消息处理通道</param>
        public FutuUFTApi(IT2DataHandler t2)
        {
            //创建通讯处理器
            DataHandler = t2;
            // The handler is attached once, for the life of this object, and is never detached
            // here. Passing a null channel fails on this line with a NullReferenceException, after
            // DataHandler has already been set.
            DataHandler.OnReceived += new OnReceivedEventHandler(OnReceivedBizMessage);
        }

        #endregion 构造函数

        #region 操作方法

        /// <summary>
        /// 获取订阅通道
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MC2Subscriber GetSubscriber(string name)
        {
            // Every subscriber is created with the same fixed arguments, and only the name varies.
            // Changing these numbers affects every subscription made through this class.
            return DataHandler.GetSubscriber(name, 30000, 256, 512);
        }

        /// <summary>
        /// 结算单确认请求
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuSettlementConfirmResponse>> ConfirmSettlement(FutuSettlementConfirmRequest request)
        {
            var context = new SettlementConfirmContext { request = request, reply = new Reply<FutuSettlementConfirmResponse>() };
            await new UfxFunction(DataHandler, SysNodeId)
            {
                FunctionNo = FutuFunctionKey.FUNC_SETTLEMENT_INFO_CONFIRM,
                PackerHandler = context.PackSettlementConfirm,
                ExceptionHandler = context.OnSettlementConfirmError
            }.Call();
            return context.reply;
        }

        /// <summary>
        /// 委托请求
        /// </summary>
        /// <param name="request">请求</param>
        public Task<Reply<FutuEntrustResponse>> Entrust(FutuEntrustRequest request) => Entrust(request, 0);

        /// <summary>
        /// The order of a request id (EntrustAsync) carries it on the order raised to the
        /// order-status subscribers, by which the screen that sent it finds its number.
        /// </summary>
        private async Task<Reply<FutuEntrustResponse>> Entrust(FutuEntrustRequest request, int requestId)
        {
            // A reply with an error does not prove the order was rejected: the status may be
            // unknown until the order pushes arrive.
            var context = new EntrustContext { request = request, reply = new Reply<FutuEntrustResponse>(), Owner = this, RequestId = requestId };
            await new UfxFunction(DataHandler, SysNodeId)
            {
                FunctionNo = FutuFunctionKey.FUNC_ORDERINSERT,
                PackerHandler = context.PackEntrust,
                UnPackerHandler = context.UnpackEntrust,
                ExceptionHandler = context.OnEntrustError
            }.Call();
            return context.reply;
        }

        /// <summary>
        /// 登录请求
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuLoginResponse>> Login(FutuLoginRequest request)
        {
            // Nothing here stores session state from the reply, so the caller must keep whatever
            // the response returns.
            var context = new LoginContext { request = request, reply = new Reply<FutuLoginResponse>() };
            await new UfxFunction(DataHandler, SysNodeId)
            {
                FunctionNo = FutuFunctionKey.FUNC_CLIENT_LOGIN,
                PackerHandler = context.PackLogin,
                UnPackerHandler = context.UnpackLogin,
                ExceptionHandler = context.OnLoginError
            }.Call();
            return context.reply;
        }

        /// <summary>
        /// 查询资金余额
        /// </summary>
        public Task<Reply<FutuQryBalanceResponse>> QueryBalance(FutuQryBalanceRequest request) => QryBalance(request);

        /// <summary>
        /// 查询合约
        /// </summary>
        public Task<Reply<FutuQryContractCodeResponse>> QueryContractCode(FutuQryContractCodeRequest request) => QryContractCode(request);

        /// <summary>
        /// 查询账户成交
        /// </summary>
        public Task<Reply<FutuQryDealResponse>> QueryDeal(FutuQryDealRequest request) => QryDeal(request);

        /// <summary>
        /// 查询账户报单
        /// </summary>
        public Task<Reply<FutuQryEntrustResponse>> QueryEntrust(FutuQryEntrustRequest request) => QryEntrust(request);

        /// <summary>
        /// 查询账户历史报单
        /// </summary>
        public Task<Reply<FutuQryHisEntrustResponse>> QueryHisEntrust(FutuQryHisEntrustRequest request) => QryHisEntrust(request);

        /// <summary>
        /// 查询账户历史成交
        /// </summary>
        public Task<Reply<FutuQryHisDealResponse>> QueryHisDeal(FutuQryHisDealRequest request) => QryHisDeal(request);

        /// <summary>
        /// 查询账户持仓
        /// </summary>
        public Task<Reply<FutuQryHoldResponse>> QueryHold(FutuQryHoldRequest request) => QryHold(request);

        /// <summary>
        /// 查询证券实际保证金比例
        /// </summary>
        public Task<Reply<FutuQryMarginRateResponse>> QueryMarginRate(FutuQryMarginRateRequest request) => QryMarginRate(request);

        /// <summary>
        /// 查询保证金比例（O32 口径与此接口相同）
        /// </summary>
        public Task<Reply<FutuQryMarginRateResponse>> QueryO32MarginRate(FutuQryMarginRateRequest request) => QryMarginRate(request);

        /// <summary>
        /// 查询结算单请求
        /// </summary>
        public Task<Reply<FutuQrySettlementResponse>> QuerySettlement(FutuQrySettlementRequest request) => FutuQrySettlement(request);

        /// <summary>
        /// 撤单请求
        /// </summary>
        public Task<Reply<FutuWithdrawResponse>> Withdraw(FutuWithdrawRequest request) => FutuWithdraw(request);

        /// <summary>
        /// 订阅请求
        /// </summary>
        public Task<Reply> Subscribe(FutuSubscribeRequest request) => FutuSubscribe2(request);

        /// <summary>
        /// 银期转换-查询银行账户
        /// </summary>
        public Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request) => FutuBankInfoQry(request);

        /// <summary>
        /// 银期转换-查询流水号
        /// </summary>
        public Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request) => SerialNoQry(request);

        /// <summary>
        /// 银期转换-查询客户端流水
        /// </summary>
        public Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request) => BankTransferQry(request);

        // The settlement-confirm query, contract-type, commission-rate and max-order queries, the
        // challenge and the byte-array decoders are not offered by this API (pushes arrive through
        // OnReceivedBizMessage); like the other APIs' unsupported calls, they throw.
        public Task<Reply<FutuQrySettlementConfirmResponse>> QuerySettlementConfirm(FutuQrySettlementConfirmRequest request) => throw new NotSupportedException();

        public Task<Reply<FutuQryContractTypeResponse>> QueryContractType(FutuQryContractTypeRequest request) => throw new NotSupportedException();

        public Task<Reply<FutuQryCommissionRateResponse>> QueryCommissionRate(FutuQryCommissionRateRequest request) => throw new NotSupportedException();

        public Task<Reply<FutuQryMaxOrderAmountResponse>> QueryMaxOrderAmount(FutuQryMaxOrderAmountRequest request) => throw new NotSupportedException();

        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request) => throw new NotSupportedException();

        public FutuQryEntrustResponse OnEntrustReturn(byte[] data) => throw new NotSupportedException();

        public FutuQryDealResponse OnDealReturn(byte[] data) => throw new NotSupportedException();

        // The request-numbered order and cancel are the order and the cancel above sent without
        // waiting, answered under the request id as FutuPTradeApi's same calls are (362450,
        // 362451): the order's number on the order raised to the order-status subscribers, a
        // refusal through UfxCallback.
        public int EntrustAsync(FutuEntrustRequest request, int requestId) => Answer(Entrust(request, requestId), 362450, requestId);

        public int WithdrawAsync(FutuWithdrawRequest request, int requestId) => Answer(FutuWithdraw(request), 362451, requestId);

        private static int Answer<TResponse>(Task<Reply<TResponse>> sent, int answerNo, int requestId) where TResponse : IResponse, new()
        {
            sent.ContinueWith(task =>
            {
                if (task.Result.HasError)
                {
                    UfxCallback.HandleErrorResponse(task.Result.ErrorNo, task.Result.ErrorInfo, answerNo, requestId);
                }
            });
            return requestId;
        }

        #endregion 操作方法
    }

    #endregion 期货API处理类
}
