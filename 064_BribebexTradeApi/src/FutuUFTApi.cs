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

        /// <summary>
        /// 通讯处理器
        /// </summary>
        public IT2DataHandler DataHandler { get { return t2Handler; } private set { t2Handler = value; } }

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
            DataHandler.OnReceived += new OnReceivedEventHandler(OnReceive);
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
            // Every request method builds its packet the same way; only the fourth argument
            // changes, and it is the one value that tells these calls apart. Each method has its
            // own value, so copying a method without changing it sends the wrong request. The
            // values do not follow the order of the methods in this file. For example,
            // QueryEntrust uses 08 and QueryHisEntrust uses 07, so check the number itself rather
            // than its position.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 00, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            // The `as` cast yields null, not an exception, when UnPack returns something that is
            // not this exact Reply type. Callers must check for null before reading the result.
            // Any exception from CallAsync reaches the caller unchanged, because nothing here
            // catches it.
            return new FutuSettlementConfirmResponse().UnPack(futureply.GetData()) as Reply<FutuSettlementConfirmResponse>;
        }

        /// <summary>
        /// 委托请求
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuEntrustResponse>> Entrust(FutuEntrustRequest request)
        {
            // Order placement uses the same request/reply pattern as the queries. A null reply
            // cast means the order status is unknown, not that the order was rejected.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 01, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuEntrustResponse().UnPack(futureply.GetData()) as Reply<FutuEntrustResponse>;
        }

        /// <summary>
        /// 登录请求
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuLoginResponse>> Login(FutuLoginRequest request)
        {
            // Login is just another call on the shared channel. Nothing here stores session state
            // from the reply, so the caller must keep whatever the response returns.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 02, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuLoginResponse().UnPack(futureply.GetData()) as Reply<FutuLoginResponse>;
        }

        /// <summary>
        /// 查询资金余额
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryBalanceResponse>> QueryBalance(FutuQryBalanceRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 03, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryBalanceResponse().UnPack(futureply.GetData()) as Reply<FutuQryBalanceResponse>;
        }



        /// <summary>
        /// 查询合约
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryContractCodeResponse>> QueryContractCode(FutuQryContractCodeRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 05, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryContractCodeResponse().UnPack(futureply.GetData()) as Reply<FutuQryContractCodeResponse>;
        }

        /// <summary>
        /// 查询账户成交
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryDealResponse>> QueryDeal(FutuQryDealRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 06, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryDealResponse().UnPack(futureply.GetData()) as Reply<FutuQryDealResponse>;
        }

        /// <summary>
        /// 查询账户报单
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryEntrustResponse>> QueryEntrust(FutuQryEntrustRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 08, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryEntrustResponse().UnPack(futureply.GetData()) as Reply<FutuQryEntrustResponse>;
        }

        /// <summary>
        /// 查询账户历史报单
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryHisEntrustResponse>> QueryHisEntrust(FutuQryHisEntrustRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 07, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryHisEntrustResponse().UnPack(futureply.GetData()) as Reply<FutuQryHisEntrustResponse>;
        }

        /// <summary>
        /// 查询账户历史成交
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryHisDealResponse>> QueryHisDeal(FutuQryHisDealRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 10, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryHisDealResponse().UnPack(futureply.GetData()) as Reply<FutuQryHisDealResponse>;
        }

        /// <summary>
        /// 查询账户持仓
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryHoldResponse>> QueryHold(FutuQryHoldRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 09, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryHoldResponse().UnPack(futureply.GetData()) as Reply<FutuQryHoldResponse>;
        }

        /// <summary>
        /// 查询证券实际保证金比例
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQryMarginRateResponse>> QueryMarginRate(FutuQryMarginRateRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 11, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQryMarginRateResponse().UnPack(futureply.GetData()) as Reply<FutuQryMarginRateResponse>;
        }

        /// <summary>
        /// 查询结算单请求
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuQrySettlementResponse>> QuerySettlement(FutuQrySettlementRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 12, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuQrySettlementResponse().UnPack(futureply.GetData()) as Reply<FutuQrySettlementResponse>;
        }

        /// <summary>
        /// 撤单请求
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuWithdrawResponse>> Withdraw(FutuWithdrawRequest request)
        {
            // Cancelling an order goes through the same cast as placing one. A null result does
            // not mean the cancel failed at the broker.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 13, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuWithdrawResponse().UnPack(futureply.GetData()) as Reply<FutuWithdrawResponse>;
        }

        /// <summary>
        /// 订阅请求
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply> Subscribe(FutuSubscribeRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 14, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            // Unlike the other calls, this reply is not unpacked into a typed response. The raw
            // bytes are decoded as UTF-8 text and passed to the untyped Reply. If the packet data
            // is not valid UTF-8, the text will contain replacement characters instead of failing.
            return new Reply(Encoding.UTF8.GetString(futureply.GetData()));
        }

        /// <summary>
        /// 银期转换-查询银行账户
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 15, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new BankInfoQryResponse().UnPack(futureply.GetData()) as Reply<BankInfoQryResponse>;
        }

        /// <summary>
        /// 银期转换-查询流水号
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 16, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new SerialNoQryResponse().UnPack(futureply.GetData()) as Reply<SerialNoQryResponse>;
        }

        /// <summary>
        /// 银期转换-查询客户端流水
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 17, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new BankTransferQryResponse().UnPack(futureply.GetData()) as Reply<BankTransferQryResponse>;
        }

        /// <summary>
        /// 银期转换
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            // The transfer reply uses the same `as` cast. A null result leaves the transfer
            // outcome unknown, so check it before retrying, to avoid sending a second transfer.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 18, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new BankSecuTransferResponse().UnPack(futureply.GetData()) as Reply<BankSecuTransferResponse>;
        }

        /// <summary>
        /// 资金密码与登录密码修改
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            // The request object carries the password fields as given, and this method does no
            // validation or checking before sending.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 19, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new ModifyPwdResponse().UnPack(futureply.GetData()) as Reply<ModifyPwdResponse>;
        }

        /// <summary>
        /// 登录日志写入
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuLoginLogInsertResponse>> FutuLoginLogInsert(FutuLoginLogInsertRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 22, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuLoginLogInsertResponse().UnPack(futureply.GetData()) as Reply<FutuLoginLogInsertResponse>;
        }


        /// <summary>
        /// 获取登录SessionId
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuGetSessionResponse>> GetSession(FutuGetSessionRequest request)
        {
            // The session id comes back inside the typed reply and is not kept by this class.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 23, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuGetSessionResponse().UnPack(futureply.GetData()) as Reply<FutuGetSessionResponse>;
        }

        /// <summary>
        /// 获取客户端认证
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuClientAuthResponse>> ClientAuth(FutuClientAuthRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 24, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuClientAuthResponse().UnPack(futureply.GetData()) as Reply<FutuClientAuthResponse>;
        }

        /// <summary>
        /// 提交系统信息
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuSubmitSystemInfoResponse>> SubmitSystemInfo(FutuSubmitSystemInfoRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 25, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuSubmitSystemInfoResponse().UnPack(futureply.GetData()) as Reply<FutuSubmitSystemInfoResponse>;
        }

        #endregion 操作方法
    }

    #endregion 期货API处理类
}
