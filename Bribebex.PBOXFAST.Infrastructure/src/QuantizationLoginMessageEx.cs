namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 量化登录信息类
    /// </summary>
    public class QuantizationLoginMessage : MessageBase
    {
        /// <summary>
        /// 量化登录信息类构造函数
        /// </summary>
        /// <param name="isLogin">是否登录</param>
        /// <param name="isBackTest">是否回测</param>
        /// <param name="message">信息内容</param>
        public QuantizationLoginMessage(bool isLogin, bool isBackTest, string message)
        {
            // Nothing is checked here, so message may be null or empty and is stored as given. The
            // properties stay settable, so a receiver can change them after the message is sent.
            IsLogin = isLogin;
            IsBackTest = isBackTest;
            Message = message;
        }

        /// <summary>
        /// 登录状态
        /// </summary>
        public bool IsLogin { get; set; }

        /// <summary>
        /// 是否回测
        /// </summary>
        public bool IsBackTest { get; set; }

        /// <summary>
        /// 信息内容
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 量化重新登录信息类
    /// </summary>
    public class QuantizationReLoginMessage : MessageBase
    {
        /// <summary>
        /// 量化重新登录信息类构造函数
        /// </summary>
        /// <param name="isSucceed">是否重新登录成功</param>
        /// <param name="isBackTest">是否回测</param>
        /// <param name="message">信息内容</param>
        public QuantizationReLoginMessage(bool isSucceed, bool isBackTest, string message)
        {
            // IsSucceed holds the re-login outcome and IsBackTest tells receivers which mode it
            // applies to. Both are copied unchanged, so any pairing of the two flags can arrive.
            IsSucceed = isSucceed;
            IsBackTest = isBackTest;
            Message = message;
        }

        /// <summary>
        /// 是否重新登录成功
        /// </summary>
        public bool IsSucceed { get; set; }

        /// <summary>
        /// 是否回测
        /// </summary>
        public bool IsBackTest { get; set; }

        /// <summary>
        /// 信息内容
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 量化客户端ID改变信息类
    /// </summary>
    public class QuantizationServerIdChangeMessage : MessageBase
    {
        /// <summary>
        /// 量化客户端ID改变信息类构造函数
        /// </summary>
        public QuantizationServerIdChangeMessage()
        {

        }

        /// <summary>
        /// 量化客户端ID
        /// </summary>
        public string QuantServerId { get; set; }
    }

    /// <summary>
    /// 量化Python版本号信息类
    /// </summary>
    public class QuantizationPythonVersionMessage : MessageBase
    {
        /// <summary>
        /// 量化Python版本号信息类构造函数
        /// </summary>
        /// <param name="message">版本号</param>
        public QuantizationPythonVersionMessage(string message)
        {
            // The version is kept as plain text and never parsed. Any format, null included,
            // reaches subscribers unchanged.
            Message = message;
        }

        /// <summary>
        /// 版本号
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 量化交易信息类
    /// </summary>
    public class QuantizationTradeMessage : MessageBase
    {
        /// <summary>
        /// 量化交易信息类构造函数
        /// </summary>
        /// <param name="isOpenDetail">下单详情窗体是否打开</param>
        public QuantizationTradeMessage(bool isOpenDetail)
        {
            // Only the open state of the order detail window is carried. A receiver has to read
            // the flag, because a message can report true or false.
            IsOpenDetail = isOpenDetail;
        }

        /// <summary>
        /// 下单详情窗体是否打开
        /// </summary>
        public bool IsOpenDetail { get; set; }
    }

    /// <summary>
    /// 向量化交易传送数据信息类
    /// </summary>
    public class QuantizationTradeSendDataMessage : MessageBase
    {
        /// <summary>
        /// 量化交易传送数据信息类构造函数
        /// </summary>
        public QuantizationTradeSendDataMessage(string benchMark, string overallReturn)
        {
            // Both figures are strings, so their format and units are set by the sender. Nothing
            // here checks that they hold numbers.
            BenchMark = benchMark;
            OverallReturn = overallReturn;
        }

        public string BenchMark { get; set; }
        public string OverallReturn { get; set; }
    }

    /// <summary>
    /// 量化交易传送数据信息类
    /// </summary>
    public class QuantizationTradeSendObjectMessage : MessageBase
    {
        /// <summary>
        /// 量化交易传送数据信息类构造函数
        /// </summary>
        public QuantizationTradeSendObjectMessage(object obj)
        {
            // Obj is typed as object, so a receiver must cast or type-test it. A null or
            // unexpected type is not rejected when the message is built.
            Obj = obj;
        }

        public object Obj { get; set; }
    }

    /// <summary>
    /// 量化交易已选信息类
    /// </summary>
    public class QuantizationTradeSelectedMessage : MessageBase
    {
        /// <summary>
        /// 量化交易已选信息类构造函数
        /// </summary>
        /// <param name="tradeId">交易ID</param>
        /// <param name="tradeName">交易名称</param>
        /// <param name="strategyName">策略名称</param>
        /// <param name="businessType">策略类型</param>
        /// <param name="tradeStartTime">交易开始时间</param>
        /// <param name="strategyProviderId">数据源ID</param>
        public QuantizationTradeSelectedMessage(string tradeId, string tradeName, string strategyName, string businessType, string tradeStartTime, int strategyProviderId = 0)
        {
            // The arguments are stored unchecked and in signature order. TradeStartTime stays a
            // string, so its date format is whatever the sender used. StrategyProviderId is a
            // plain int with no range enforced.
            TradeId = tradeId;
            TradeName = tradeName;
            StrategyName = strategyName;
            BusinessType = businessType;
            TradeStartTime = tradeStartTime;
            StrategyProviderId = strategyProviderId;
        }

        /// <summary>
        /// 交易ID
        /// </summary>
        public string TradeId { get; set; }

        /// <summary>
        /// 交易名称
        /// </summary>
        public string TradeName { get; set; }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName { get; set; }

        /// <summary>
        /// 策略类型
        /// </summary>
        public string BusinessType { get; set; }

        /// <summary>
        /// 交易开始时间
        /// </summary>
        public string TradeStartTime { get; set; }

        /// <summary>
        /// 数据源ID
        /// </summary>
        public int StrategyProviderId { get; set; }
    }

    /// <summary>
    /// 量化交易发送的日志信息类
    /// </summary>
    public class QuantizationTradeSendLogMessage : MessageBase
    {
        /// <summary>
        /// 量化交易发送的日志信息类构造函数
        /// </summary>
        /// <param name="add">是否添加</param>
        /// <param name="strLog">日志</param>
        public QuantizationTradeSendLogMessage(bool add, string strLog)
        {
            // StrLog is stored as given, null included. Add is a separate flag, so a receiver must
            // check it before acting on the text.
            Add = add;
            StrLog = strLog;
        }

        /// <summary>
        /// 是否添加
        /// </summary>
        public bool Add { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public string StrLog { get; set; }
    }

    /// <summary>
    /// 量化交易资金账户详情类
    /// </summary>
    public class QuantizationTradeFundMessage : MessageBase
    {
        /// <summary>
        /// 量化交易资金账户详情类构造函数
        /// </summary>
        /// <param name="dCash">可用资金</param>
        /// <param name="dTotalValue">总资产</param>
        public QuantizationTradeFundMessage(double? dCash, double? dTotalValue)
        {
            // Cash and TotalValue are nullable, so a sender can report one figure without the
            // other. Null means not supplied rather than zero, so receivers must test HasValue
            // before doing arithmetic. For example, (null, 100000.0) carries only the total.
            Cash = dCash;
            TotalValue = dTotalValue;
        }

        /// <summary>
        /// 可用资金
        /// </summary>
        public double? Cash { get; set; }

        /// <summary>
        /// 总资产
        /// </summary>
        public double? TotalValue { get; set; }
    }

    /// <summary>
    /// 量化交易仓位资金详情类
    /// </summary>
    public class QuantizationTradePositionFundMessage : MessageBase
    {
        /// <summary>
        /// 量化交易仓位资金详情类构造函数
        /// </summary>
        /// <param name="dCash">可用资金</param>
        /// <param name="dTotalValue">总资产</param>
        public QuantizationTradePositionFundMessage(double? dCash, double? dTotalValue)
        {
            // This has the same shape as the fund message but is a separate type. Subscribers
            // registered for one type do not receive messages of the other.
            Cash = dCash;
            TotalValue = dTotalValue;
        }

        /// <summary>
        /// 可用资金
        /// </summary>
        public double? Cash { get; set; }

        /// <summary>
        /// 总资产
        /// </summary>
        public double? TotalValue { get; set; }
    }

    /// <summary>
    /// 策略编辑器股票代码类
    /// </summary>
    public class QuantizationStrategyCodeMessage : MessageBase
    {
        /// <summary>
        /// 策略编辑器股票代码类构造函数
        /// </summary>
        /// <param name="strCode">股票代码</param>
        /// <param name="strCodeExtend">股票代码交易所扩展名</param>
        public QuantizationStrategyCodeMessage(string strCode, string strCodeExtend)
        {
            // The stock code and its exchange suffix are carried separately and neither is
            // checked. A receiver that needs a full symbol must join them itself.
            StrCode = strCode;
            StrCodeExtend = strCodeExtend;
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StrCode { get; set; }

        /// <summary>
        /// 股票代码交易所扩展名
        /// </summary>
        public string StrCodeExtend { get; set; }
    }
}
