/*
 * Holds the details of one OTC swap contract query record for display. The constructor copies the
 * fields of an OTCSwapContractQryResponse into matching public auto-properties of the same names
 * and types, which a view can then read. OKCommand is the only other member with behavior, and
 * invoking it calls the inherited TryClose. All data arrives through the constructor, with no
 * later loading or refresh step, so a non-null response must be passed when the view model is
 * created.
 */
using DevExpress.Mvvm;
using Bribebex.TradeApi;
using Bribebex.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// 场外期权合约详细信息查询
    /// </summary>
    public class QueryDetailContractViewModel : Core.Plugin
    {
        #region 属性
        /// <summary>
        /// 账户代码
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// 管理人账户
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 银行账户
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// 银行账户名称
        /// </summary>
        public string BankAccountName { get; set; }
        /// <summary>
        /// 场外互换合约编号
        /// </summary>
        public string SwapcompactNo { get; set; }
        /// <summary>
        /// 确认单存档号
        /// </summary>
        public string ConfirmArchiveNo { get; set; }
        /// <summary>
        /// 场外互换合约状态
        /// </summary>
        public char SwapcompactStatus { get; set; }
        /// <summary>
        /// 场外期权业务类型
        /// </summary>
        public char OptExchangeType { get; set; }
        /// <summary>
        /// 期权标的证券代码
        /// </summary>
        public string OptUnderlyCode { get; set; }
        /// <summary>
        /// 期权标的证券名称
        /// </summary>
        public string OptUnderlyName { get; set; }
        /// <summary>
        /// 业务开始日期
        /// </summary>
        public int BeginDate { get; set; }
        /// <summary>
        /// 业务结束日期
        /// </summary>
        public int EndDate { get; set; }
        /// <summary>
        /// 结算日
        /// </summary>
        public int SettleDate { get; set; }
        /// <summary>
        /// 期权期限
        /// </summary>
        public int OptTerm { get; set; }
        /// <summary>
        /// 固定利息方向模式
        /// </summary>
        public char FixedInterestMode { get; set; }
        /// <summary>
        /// 股权收益方向模式
        /// </summary>
        public char EquityIncomeMode { get; set; }
        /// <summary>
        /// 股权持仓模式
        /// </summary>
        public char EquityPosition { get; set; }
        /// <summary>
        /// 期权初始价格
        /// </summary>
        public double BeginPrice { get; set; }
        /// <summary>
        /// 当前标的份额余额
        /// </summary>
        public double CompavailBalance { get; set; }
        /// <summary>
        /// 当前标的可用份额
        /// </summary>
        public double CompavailAmount { get; set; }
        /// <summary>
        /// 当前用券份额余额
        /// </summary>
        public double CompactBalance { get; set; }
        /// <summary>
        /// 当前用券份额
        /// </summary>
        public double CompactAmount { get; set; }
        /// <summary>
        /// 结束用券份额
        /// </summary>
        public double EndCompactAmount { get; set; }
        /// <summary>
        /// 结束用券份额余额
        /// </summary>
        public double EndCompactBalance { get; set; }
        /// <summary>
        /// 计息间隔天数
        /// </summary>
        public int InterestPeriod { get; set; }
        /// <summary>
        /// 计息年度天数
        /// </summary>
        public int YearDays { get; set; }
        /// <summary>
        /// 互换参考价格比例
        /// </summary>
        public double ReferenceRatio { get; set; }
        /// <summary>
        /// 期初利率
        /// </summary>
        public double BeginfareRate { get; set; }
        /// <summary>
        /// 期末利率
        /// </summary>
        public double EndfareRate { get; set; }
        /// <summary>
        /// 固定利息收取方向
        /// </summary>
        public string FixedInterestDirection { get; set; }
        /// <summary>
        /// 固定利息支付模式
        /// </summary>
        public char FixedInterestPaymode { get; set; }
        /// <summary>
        /// 固定利率调整比率
        /// </summary>
        public double FixedRatio { get; set; }
        /// <summary>
        /// 是否期初保证金检查
        /// </summary>
        public char BailCheckFlag { get; set; }
        /// <summary>
        /// 期初保证金比例
        /// </summary>
        public double InitMarginRatio { get; set; }
        /// <summary>
        /// 追保线保证金比例
        /// </summary>
        public double ChasingMarginRatio { get; set; }
        /// <summary>
        /// 平仓线保证金比例
        /// </summary>
        public double EvenMarginRatio { get; set; }
        /// <summary>
        /// 强平线保证金比例
        /// </summary>
        public double ReffetchMarginRatio { get; set; }
        /// <summary>
        /// 告警线保证金比例
        /// </summary>
        public double WarningMarginRatio { get; set; }
        /// <summary>
        /// 保证金返还比例
        /// </summary>
        public double ApplyRate { get; set; }
        /// <summary>
        /// 客户方向
        /// </summary>
        public string OptclientDirection { get; set; }
        /// <summary>
        /// 结算机构
        /// </summary>
        public string SettleOrgan { get; set; }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeMarket { get; set; }
        /// <summary>
        /// 期权合约结算类型
        /// </summary>
        public char OptSettleType { get; set; }
        /// <summary>
        /// 结算金额
        /// </summary>
        public double SettlementBalance { get; set; }
        /// <summary>
        /// 持有期收益
        /// </summary>
        public double HoldIncomeFloat { get; set; }
        /// <summary>
        /// 仓位
        /// </summary>
        public string PositionStr { get; set; }
        /// <summary>
        /// 报价编号
        /// </summary>
        public string OptquoteNo { get; set; }
        #endregion
        #region 命令
        /// <summary>
        /// 确定按钮命令
        /// </summary>
        public DelegateCommand OKCommand
        {
            // Each read of this getter builds a new DelegateCommand and stores none in a field, so
            // two reads return two distinct command objects that do the same thing.
            get
            {
                // The lambda captures this view model and calls TryClose from the Plugin base. The
                // command is built from an Action alone with no canExecute delegate, so it is
                // always executable.
                return new DelegateCommand(() => { this.TryClose(); });
            }
        }
        #endregion
        #region 构造
        /// <summary>
        /// Copies the response property by property, and nothing here checks or converts any value.
        /// A null contractInfo throws NullReferenceException on the first member read, before any
        /// property is set. These auto-properties raise no change notification themselves, so
        /// setting one later through its public setter does not, by itself, update a bound view.
        /// </summary>
        public QueryDetailContractViewModel(OTCSwapContractQryResponse contractInfo)
        {
            // The identity and account strings are plain reference assignments, so a null or empty
            // value in the response stays null or empty here, with no trimming or default text.
            ClientId = contractInfo.ClientId;
            FundAccount = contractInfo.FundAccount;
            ClientName = contractInfo.ClientName;
            ProductName = contractInfo.ProductName;
            BankAccount = contractInfo.BankAccount;
            BankAccountName = contractInfo.BankAccountName;
            // The contract number and confirmation archive number are copied as given, and no
            // check is made that they are present.
            SwapcompactNo = contractInfo.SwapcompactNo;
            ConfirmArchiveNo = contractInfo.ConfirmArchiveNo;
            // The status and business-type values are raw char codes, and this class does no
            // mapping to display text. Any translation has to happen in the view or a converter.
            SwapcompactStatus = contractInfo.SwapcompactStatus;
            OptExchangeType = contractInfo.OptExchangeType;
            OptUnderlyCode = contractInfo.OptUnderlyCode;
            OptUnderlyName = contractInfo.OptUnderlyName;
            // The begin, end and settlement dates and the option term are kept as the int values
            // the response holds, with no parsing, range check or ordering check, such as begin
            // before end.
            BeginDate = contractInfo.BeginDate;
            EndDate = contractInfo.EndDate;
            SettleDate = contractInfo.SettleDate;
            OptTerm = contractInfo.OptTerm;
            FixedInterestMode = contractInfo.FixedInterestMode;
            EquityIncomeMode = contractInfo.EquityIncomeMode;
            EquityPosition = contractInfo.EquityPosition;
            // Prices, balances, amounts and ratios are double values passed through unchanged,
            // with no rounding or scaling applied here.
            BeginPrice = contractInfo.BeginPrice;
            CompactBalance = contractInfo.CompactBalance;
            CompactAmount = contractInfo.CompactAmount;
            EndCompactAmount = contractInfo.EndCompactAmount;
            EndCompactBalance = contractInfo.EndCompactBalance;
            CompavailBalance = contractInfo.CompavailBalance;
            CompavailAmount = contractInfo.CompavailAmount;
            // The interval days and year days are copied as whole-day counts. No interest is
            // computed from them in this class, so a zero YearDays causes no error here.
            InterestPeriod = contractInfo.InterestPeriod;
            YearDays = contractInfo.YearDays;
            ReferenceRatio = contractInfo.ReferenceRatio;
            // The begin and end rates and FixedRatio are stored separately. Nothing derives one
            // from another, so they can disagree without any error being raised.
            BeginfareRate = contractInfo.BeginfareRate;
            EndfareRate = contractInfo.EndfareRate;
            FixedInterestDirection = contractInfo.FixedInterestDirection;
            FixedInterestPaymode = contractInfo.FixedInterestPaymode;
            FixedRatio = contractInfo.FixedRatio;
            // BailCheckFlag is a char code copied as is. The margin ratios that follow are copied
            // whatever the flag holds, so they are filled in even when the flag would mean no
            // check.
            BailCheckFlag = contractInfo.BailCheckFlag;
            // The initial, chasing, closing, forced and warning margin ratios are assigned
            // independently. The constructor does not require them to be in any order relative to
            // each other.
            InitMarginRatio = contractInfo.InitMarginRatio;
            ChasingMarginRatio = contractInfo.ChasingMarginRatio;
            EvenMarginRatio = contractInfo.EvenMarginRatio;
            ReffetchMarginRatio = contractInfo.ReffetchMarginRatio;
            WarningMarginRatio = contractInfo.WarningMarginRatio;
            ApplyRate = contractInfo.ApplyRate;
            // Client direction, settlement organisation and exchange market are strings copied
            // without null handling, so missing values show as null.
            OptclientDirection = contractInfo.OptclientDirection;
            SettleOrgan = contractInfo.SettleOrgan;
            ExchangeMarket = contractInfo.ExchangeMarket;
            // The settlement type is another char code copied as is, and it does not affect how
            // the settlement amount below is copied.
            OptSettleType = contractInfo.OptSettleType;
            SettlementBalance = contractInfo.SettlementBalance;
            // This is the last copy. A response whose members hold default values gives null, 0 or
            // '\0' properties rather than an exception, because no validation runs anywhere in the
            // constructor.
            HoldIncomeFloat = contractInfo.HoldIncomeFloat;
        }
        #endregion
    }
}
