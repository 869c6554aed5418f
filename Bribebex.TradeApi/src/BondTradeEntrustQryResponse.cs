/*
 * Carries one row of a bond entrust and trade query result as a bindable object derived from
 * Response. Most fields are stored and read through the base GetValue/SetValue pair, keyed by a
 * lambda naming the property itself. The one computed value, CanCancel, is evaluated on every read
 * from EntrustStatus against EntrustStatusConfig.CannotCancelStatus. Setting EntrustStatus raises
 * a change notification for CanCancel so listeners re-read it, and that read can clear IsChecked.
 * The extension fields at the end are plain auto-properties that never pass through SetValue.
 */
using System;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券成交查询返回定义
    /// </summary>
    public class BondTradeEntrustQryResponse : Response
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // Row selection flag. It is the only property this class writes on its own: the
            // CanCancel getter resets it to false when the current status bars cancellation, so a
            // row that can no longer be cancelled does not stay selected.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 成交编号
        /// </summary>
        public string TradeId
        {
            // Each accessor passes a lambda that names its own property, and that lambda is all
            // GetValue and SetValue receive to tell fields apart. A copied accessor that still
            // names a different property would read and write that other property's value instead
            // of its own.
            get { return GetValue(() => TradeId); }
            set { SetValue(() => TradeId, value); }
        }

        /// <summary>
        /// 委托日期
        /// </summary>
        public int InitDate
        {
            // InitDate, DateBack, CurrDate and CurrTime are held as plain int rather than
            // DateTime, so any date arithmetic, comparison across days or display formatting has
            // to be done by the code that consumes this row.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 清算日期
        /// </summary>
        public int DateBack
        {
            get { return GetValue(() => DateBack); }
            set { SetValue(() => DateBack, value); }
        }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 证券账户
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance
        {
            // EntrustBalance, EntrustPrice, PrevBalance, BusinessBalance and BusinessPrice are
            // double, while UpPrice and DownPrice further down are decimal. Comparing or combining
            // the two groups needs an explicit conversion in C#, and the double values can carry
            // binary rounding that the decimal ones do not.
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            // CanCancel has no storage of its own and is computed from this field, so the extra
            // OnPropertyChanged call after SetValue is what tells listeners its value may have
            // changed. Without it a bound view would keep showing the old cancellability. The
            // string has to match the property name exactly; renaming CanCancel without updating
            // it would silently drop the notification.
            set { SetValue(() => EntrustStatus, value); OnPropertyChanged("CanCancel"); }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType
        {
            // EntrustType, EntrustBS, TradeReportType and AnonymousFlag are single characters. The
            // matching ...Trans strings in the extension region are separate fields; nothing in
            // this class derives them from these characters or keeps them in step when these
            // change.
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
        /// <summary>
        /// 备付金余额
        /// </summary>
        public double PrevBalance
        {
            get { return GetValue(() => PrevBalance); }
            set { SetValue(() => PrevBalance, value); }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 成交日期
        /// </summary>
        public int CurrDate
        {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); }
        }

        /// <summary>
        /// 成交时间
        /// </summary>
        public int CurrTime
        {
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }

        /// <summary>
        /// 机构代码
        /// </summary>
        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }

        /// <summary>
        /// 投资者分类
        /// </summary>
        public string BondInvestorType
        {
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }

        /// <summary>
        /// 投资者ID
        /// </summary>
        public string BondInvestorId
        {
            get { return GetValue(() => BondInvestorId); }
            set { SetValue(() => BondInvestorId, value); }
        }

        /// <summary>
        /// 报价库投资者姓名
        /// </summary>
        public string BrpInvestorName
        {
            get { return GetValue(() => BrpInvestorName); }
            set { SetValue(() => BrpInvestorName, value); }
        }

        /// <summary>
        /// 交易员ID
        /// </summary>
        public string TraderId
        {
            get { return GetValue(() => TraderId); }
            set { SetValue(() => TraderId, value); }
        }

        /// <summary>
        /// 交易对手机构代码
        /// </summary>
        public string OppoAgency
        {
            // The Oppo-prefixed fields hold the counterparty side and pair with the own-side
            // fields of the same base name. The class stores each one independently and does not
            // link or compare the two sides.
            get { return GetValue(() => OppoAgency); }
            set { SetValue(() => OppoAgency, value); }
        }

        /// <summary>
        /// 交易对手投资者分类
        /// </summary>
        public string OppoBondInvestorType
        {
            get { return GetValue(() => OppoBondInvestorType); }
            set { SetValue(() => OppoBondInvestorType, value); }
        }

        /// <summary>
        /// 交易对手投资者ID
        /// </summary>
        public string OppoBondInvestorId
        {
            get { return GetValue(() => OppoBondInvestorId); }
            set { SetValue(() => OppoBondInvestorId, value); }
        }

        /// <summary>
        /// 交易对手报价库投资者姓名
        /// </summary>
        public string OppoBrpInvestorName
        {
            get { return GetValue(() => OppoBrpInvestorName); }
            set { SetValue(() => OppoBrpInvestorName, value); }
        }

        /// <summary>
        /// 交易对手ID
        /// </summary>
        public string OppoTraderId
        {
            get { return GetValue(() => OppoTraderId); }
            set { SetValue(() => OppoTraderId, value); }
        }

        /// <summary>
        /// 交易员姓名
        /// </summary>
        public string TraderName
        {
            get { return GetValue(() => TraderName); }
            set { SetValue(() => TraderName, value); }
        }

        /// <summary>
        /// 交易对手交易员姓名
        /// </summary>
        public string OppoTraderName
        {
            get { return GetValue(() => OppoTraderName); }
            set { SetValue(() => OppoTraderName, value); }
        }

        /// <summary>
        /// 投资者姓名
        /// </summary>
        public string BondInvestorName
        {
            get { return GetValue(() => BondInvestorName); }
            set { SetValue(() => BondInvestorName, value); }
        }

        /// <summary>
        /// 交易对手投资者姓名
        /// </summary>
        public string OppoBondInvestorName
        {
            get { return GetValue(() => OppoBondInvestorName); }
            set { SetValue(() => OppoBondInvestorName, value); }
        }

        /// <summary>
        /// 报价回报类型
        /// </summary>
        public char TradeReportType
        {
            get { return GetValue(() => TradeReportType); }
            set { SetValue(() => TradeReportType, value); }
        }

        /// <summary>
        /// 结算方式
        /// </summary>
        public string SettleType
        {
            get { return GetValue(() => SettleType); }
            set { SetValue(() => SettleType, value); }
        }

        /// <summary>
        /// 结算期限
        /// </summary>
        public string SettlePeriod
        {
            get { return GetValue(() => SettlePeriod); }
            set { SetValue(() => SettlePeriod, value); }
        }

        /// <summary>
        /// 成交量
        /// </summary>
        public int BusinessAmount
        {
            // BusinessAmount, BusinessPrice and BusinessBalance describe the fill and are each
            // stored independently. The class does not compute BusinessBalance from the other two,
            // so a caller that changes one is responsible for keeping the others consistent.
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 意向询价合同编号
        /// </summary>
        public string CbpConferId
        {
            get { return GetValue(() => CbpConferId); }
            set { SetValue(() => CbpConferId, value); }
        }

        /// <summary>
        /// 报价ID
        /// </summary>
        public string BidId
        {
            get { return GetValue(() => BidId); }
            set { SetValue(() => BidId, value); }
        }

        /// <summary>
        /// 匿名标识
        /// </summary>
        public char AnonymousFlag
        {
            get { return GetValue(() => AnonymousFlag); }
            set { SetValue(() => AnonymousFlag, value); }
        }

        /// <summary>
        /// 是否可撤
        /// </summary>
        public bool CanCancel
        {
            get
            {
                // A status found in EntrustStatusConfig.CannotCancelStatus means the order can no longer be
                // cancelled. The char is compared as a one-character string, so the list entries
                // must be single-character strings for a match.
                var canCancel = !EntrustStatusConfig.CannotCancelStatus.Contains(EntrustStatus.ToString());
                // Reading CanCancel has a side effect. When the status bars cancellation, a
                // checked row is unchecked through the IsChecked setter. The reset only happens
                // when something reads CanCancel, which the notification raised by the
                // EntrustStatus setter is meant to prompt; a row whose status changes without any
                // listener re-reading CanCancel keeps its checked state.
                if (!canCancel && IsChecked)
                {
                    // Assigning through the property rather than touching storage directly means
                    // the change goes through SetValue like any other update to IsChecked.
                    IsChecked = false;
                }
                // The result is never cached. Every read calls Contains again, so if the
                // CannotCancelStatus list changes, the next read reflects it; for example, a
                // status character absent from the list gives true, and the same character after
                // being added gives false.
                return canCancel;
            }
        }
        /// <summary>
        /// 持仓纯字符串
        /// </summary>
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg
        {
            get { return GetValue(() => ErrorMsg); }
            set { SetValue(() => ErrorMsg, value); }
        }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount
        {
            get { return GetValue(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }
        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        #region 附加属性

        /// <summary>
        /// 证券类别
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        /// <summary>
        /// 撤单信息
        /// </summary>
        public string CancelInfo
        {
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }

        /// <summary>
        /// 委托编号前缀
        /// </summary>
        public string EntrustNoPrefix
        {
            // EntrustNoPrefix and EntrustNoS are stored separately from EntrustNo. Nothing here
            // splits them out of EntrustNo or joins them back, so setting EntrustNo leaves both
            // unchanged.
            get { return GetValue(() => EntrustNoPrefix); }
            set { SetValue(() => EntrustNoPrefix, value); }
        }

        /// <summary>
        /// 委托编号短号
        /// </summary>
        public string EntrustNoS
        {
            get { return GetValue(() => EntrustNoS); }
            set { SetValue(() => EntrustNoS, value); }
        }


        /// <summary>
        /// 成交合同编号
        /// </summary>
        public string CbpContractId
        {
            get { return GetValue(() => CbpContractId); }
            set { SetValue(() => CbpContractId, value); }
        }

        /// <summary>
        /// 成交方式
        /// </summary>
        public string BidDealWay
        {
            get { return GetValue(() => BidDealWay); }
            set { SetValue(() => BidDealWay, value); }
        }


        /// <summary>
        /// 委托上限
        /// </summary>
        public decimal UpPrice
        {
            // UpPrice and DownPrice use decimal, unlike the double entrust and trade prices above.
            // Any check of EntrustPrice or BusinessPrice against these bounds therefore needs an
            // explicit cast on one side.
            get { return GetValue(() => UpPrice); }
            set { SetValue(() => UpPrice, value); }
        }


        /// <summary>
        /// 委托下限
        /// </summary>
        public decimal DownPrice
        {
            get { return GetValue(() => DownPrice); }
            set { SetValue(() => DownPrice, value); }
        }

        /// <summary>
        /// 最小成交量
        /// </summary>
        public int MinDealAmount
        {
            // MinDealAmount is the last property stored through GetValue and SetValue; every
            // property after it in this region is a plain auto-property.
            get { return GetValue(() => MinDealAmount); }
            set { SetValue(() => MinDealAmount, value); }
        }

        /// <summary>
        /// 报价编号(扩展)
        /// </summary>
        public string QuoteNo { get; set; }

        /// <summary>
        /// 交易帐号(扩展)
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 委托状态(扩展)
        /// </summary>
        public string EntrustStatusTrans { get; set; }
        /// <summary>
        /// 委托属性名称
        /// </summary>
        public string EntrustPropTrans { get; set; }
        /// <summary>
        /// 委托类别
        /// </summary>
        public string EntrustTypeTrans { get; set; }
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeTypeTrans { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public string EntrustBSTrans{ get; set; }
        /// <summary>
        /// 开平标志
        /// </summary>
        public string EntrustOC { get; set; }
        /// <summary>
        /// 开平标志转换
        /// </summary>
        public string EntrustOCTrans { get; set; }
        /// <summary>
        /// 是否备兑合约
        /// </summary>
        public string CoveredFlag { get; set; }
        /// <summary>
        /// 是否备兑合约转换
        /// </summary>
        public string CoveredFlagTrans { get; set; }
        /// <summary>
        /// 套期保值标志
        /// </summary>
        public string HedgeType { get; set; }
        /// <summary>
        /// 报价类型
        /// </summary>
        public string OfferType { get; set; }
        /// <summary>
        /// 自营标识
        /// </summary>
        public char AssetProp { get; set; }
        /// <summary>
        /// 委托减免费用证券组统标识
        /// </summary>
        public string CashGroupProp { get; set; }
        /// <summary>
        /// 清算方向
        /// </summary>
        public int OrderSide { get; set; }
        /// <summary>
        /// 合约编号
        /// </summary>
        public string ContractId { get; set; }
        /// <summary>
        /// 上交所是做市报价类型
        /// </summary>
        public string RefTerm { get; set; }
        /// <summary>
        /// Like the other auto-properties from QuoteNo onward, this keeps its value in its own
        /// compiler-generated backing field instead of the base storage. Assigning it does not call
        /// SetValue, and nothing in this class raises a change notification for it. As an int it
        /// reads 0 until assigned, and it is separate from MinDealAmount.
        /// </summary>
        public int FexMinVolume { get; set; }
        /// <summary>
        /// 委托类别
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 哈希值
        /// </summary>
        public string HashValue { get; set; }
        /// <summary>
        /// 导出时间
        /// </summary>
        public string ExportTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public int CreateTime { get; set; }
        /// <summary>
        /// 批号发起端
        /// </summary>
        public string BatchNoSwap { get; set; }
        /// <summary>
        /// 套餐报价中合并报价方式
        /// </summary>
        public string SettleWay { get; set; }
        /// <summary>
        /// 方案编码
        /// </summary>
        public string SchemeCode { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public int BatchNo { get; set; }
        /// <summary>
        /// 成份券标识
        /// </summary>
        public string CompoFlag { get; set; }


        #endregion

        #region 类似响应的构造器
        /// <summary>
        /// BondTradeEntrustQueryResponse
        /// </summary>
        public BondTradeEntrustQryResponse()
            : base()
        {
        }
        #endregion
    }
}
