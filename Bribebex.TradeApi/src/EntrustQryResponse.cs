/*
 * Holds one order row returned by an order (entrust) query, for binding in a WPF view. Properties
 * are stored in three ways. Most read and write through the base class's GetValue/SetValue, with a
 * lambda naming the property. Others read and write private fields directly, or are
 * auto-properties, and this class raises no change notification when they are set. EntrustStatus
 * is the one place where state is linked: its setter also signals CanCancel. CanCancel's getter
 * works the status out and can clear IsChecked, so reading it may change the row's selection.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class EntrustQryResponse : BindableBase, IEntrustQryResponse, IResponse
    {
        /// <summary>
        /// The constructor assigns only IsUpdate. Every other property keeps its default until the
        /// code that fills the response sets it.
        /// </summary>
        public EntrustQryResponse()
        {
            // Sets the flag explicitly to false, so a newly built row is not treated as an update
            // of an existing one.
            IsUpdate = false;
        }

        /// <summary>
        /// 请求id
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 系统内部报价编号
        /// </summary>
        public string QuoteNo { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // IsChecked is a view-side selection flag, not data from the response. CanCancel's
            // getter can set it back to false, so code that reads it should not assume it keeps
            // the value a user or caller gave it.
            get
            {
                // As in every GetValue-backed getter here, the type argument must match the
                // property type, and the lambda must name this same property, so the getter and
                // setter reach the same value.
                return GetValue<bool>(() => IsChecked);
            }
            set
            {
                SetValue<bool>(() => IsChecked, value);
            }
        }
        /// <summary>
        /// 委托日期
        /// </summary>
        public int InitDate
        {
            // InitDate is stored apart from EntrustDate, though both carry the same description.
            // Nothing here copies one into the other, so each must be filled on its own.
            get
            {
                return GetValue<int>(() => InitDate);
            }
            set
            {
                SetValue<int>(() => InitDate, value);
            }
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            // FundAccount and ClientName are separate values, and neither is looked up from the
            // other here. A row can have one without the other.
            get
            {
                return GetValue<string>(() => FundAccount);
            }
            set
            {
                SetValue<string>(() => FundAccount, value);
            }
        }

        /// <summary>
        /// 资金账号名称
        /// </summary>
        public string ClientName
        {
            get
            {
                return GetValue<string>(() => ClientName);
            }
            set
            {
                SetValue<string>(() => ClientName, value);
            }
        }
        /// <summary>
        /// 批次号
        /// </summary>
        public int BatchNo
        {
            // BatchNo is an int, while BatchNoSwap further down is a string in a plain field. The
            // two are not kept in step by this class.
            get
            {
                return GetValue<int>(() => BatchNo);
            }
            set
            {
                SetValue<int>(() => BatchNo, value);
            }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            // EntrustNo is a string, while ReportNo is an int. They are independent numbers, and
            // nothing here converts between them.
            get
            {
                return GetValue<string>(() => EntrustNo);
            }
            set
            {
                SetValue<string>(() => EntrustNo, value);
            }
        }

        /// <summary>
        /// These fields back the plain properties below. Their setters only assign, so bound
        /// controls get no change notice from this class when they change. Strings start as null,
        /// ints as 0 and chars as '\0' until set.
        /// </summary>
        private string schemeCode;
        private bool isUpdate;
        private bool isGetResponse;
        private bool withdrawErrorFlag;
        private string withdrawErrorInfo;
        private string entrustReference;
        private string entrustDirection;
        private string entrustStatusTrans;
        private string entrustPropTrans;
        private string entrustTypeTrans;
        private string exchangeTypeTrans;
        private string entrustBSTrans;
        private string entrustOC;
        private string entrustOCTrans;
        private string coveredFlag;
        private string coveredFlagTrans;
        private string hedgeType;
        private int fexMinVolume;
        private string offerType;
        private char assetProp;
        private string cashGroupProp;
        private int orderSide;
        private string contractId;
        private string cbpconferID;
        private string refTerm;
        private int orderType;
        private string hashValue;
        private string exportTime;
        private int createTime;
        private string batchNoSwap;
        private string settleWay;
        private int functionNo;
        private string oppoTraderId;
        private string oppoBondInvestorId;
        private string tradeReportType;
        private string meetingSeq;
        private string compoFlag;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {

            // StockCode, StockAccount, ExchangeType and StockType are stored as strings through
            // the base class. Nothing here checks their format or that they agree with one
            // another.
            get
            {
                return GetValue<string>(() => StockCode);
            }
            set
            {
                SetValue<string>(() => StockCode, value);
            }
        }

        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {

            get
            {
                return GetValue<string>(() => StockAccount);
            }
            set
            {
                SetValue<string>(() => StockAccount, value);
            }
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType
        {

            get
            {
                return GetValue<string>(() => ExchangeType);
            }
            set
            {
                SetValue<string>(() => ExchangeType, value);
            }
        }

        /// <summary>
        /// 证券类别
        /// </summary>
        public string StockType
        {

            get
            {
                return GetValue<string>(() => StockType);
            }
            set
            {
                SetValue<string>(() => StockType, value);
            }
        }

        /// <summary>
        /// 委托方向   【1：买     2： 卖】
        /// </summary>
        public char EntrustBS
        {
            // Because the type is char, the documented codes are the characters '1' and '2', not
            // the integers 1 and 2. A comparison against the number 1 would not match '1'.
            get
            {
                return GetValue<char>(() => EntrustBS);
            }
            set
            {
                SetValue<char>(() => EntrustBS, value);
            }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {

            // EntrustPrice and BusinessPrice are doubles that are set independently. The average
            // fill price is not worked out here from BusinessBalance and BusinessAmount.
            get
            {
                return GetValue<double>(() => EntrustPrice);
            }
            set
            {
                SetValue<double>(() => EntrustPrice, value);
            }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {

            // EntrustAmount, BusinessAmount, WithdrawAmount and EntrustingAmount are separate
            // ints. None is derived from the others in this class, so filling code has to supply
            // them consistently.
            get
            {
                return GetValue<int>(() => EntrustAmount);
            }
            set
            {
                SetValue<int>(() => EntrustAmount, value);
            }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {

            get
            {
                return GetValue<int>(() => BusinessAmount);
            }
            set
            {
                SetValue<int>(() => BusinessAmount, value);
            }
        }

        /// <summary>
        /// 成交均价
        /// </summary>
        public double BusinessPrice
        {

            get
            {
                return GetValue<double>(() => BusinessPrice);
            }
            set
            {
                SetValue<double>(() => BusinessPrice, value);
            }
        }

        /// <summary>
        /// 交易所合同号
        /// </summary>
        public int ReportNo
        {

            // ReportNo is held as an int, so any value longer than an int can hold, or one that is
            // not numeric, cannot be stored here as it stands.
            get
            {
                return GetValue<int>(() => ReportNo);
            }
            set
            {
                SetValue<int>(() => ReportNo, value);
            }
        }

        /// <summary>
        /// 申报时间
        /// </summary>
        public int ReportTime
        {

            get
            {
                return GetValue<int>(() => ReportTime);
            }
            set
            {
                SetValue<int>(() => ReportTime, value);
            }
        }


        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType
        {

            // EntrustType is a single char, unlike EntrustTypeTrans further down, which is a plain
            // string field that is not derived from this value.
            get
            {
                return GetValue<char>(() => EntrustType);
            }
            set
            {
                SetValue<char>(() => EntrustType, value);
            }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {

            get
            {
                // EntrustStatus is the value CanCancel tests. It is held as a char and turned into
                // a one-character string before the lookup.
                return GetValue<char>(() => EntrustStatus);
            }
            set
            {
                // The new status is stored first, so that anything reacting to the CanCancel
                // notice on the next line reads the updated status rather than the old one.
                SetValue<char>(() => EntrustStatus, value);
                // CanCancel has no stored value, so its change has to be signalled by hand
                // whenever its input changes. The name is a string literal and will not follow a
                // rename of CanCancel.
                OnPropertyChanged("CanCancel");
            }
        }


        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {

            // EntrustTime, EntrustDate and ReportTime are plain ints. This class neither parses
            // nor checks them, and it does not compare one with another.
            get
            {
                return GetValue<int>(() => EntrustTime);
            }
            set
            {
                SetValue<int>(() => EntrustTime, value);
            }
        }


        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate
        {

            get
            {
                return GetValue<int>(() => EntrustDate);
            }
            set
            {
                SetValue<int>(() => EntrustDate, value);
            }
        }


        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {

            get
            {
                return GetValue<string>(() => EntrustProp);
            }
            set
            {
                SetValue<string>(() => EntrustProp, value);
            }
        }


        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {

            get
            {
                return GetValue<string>(() => StockName);
            }
            set
            {
                SetValue<string>(() => StockName, value);
            }
        }


        /// <summary>
        /// 撤单信息
        /// </summary>
        public string CancelInfo
        {

            // CancelInfo is stored through the base class, while WithdrawErrorInfo below is a
            // plain field. A change to CancelInfo can reach bound views, but a change to
            // WithdrawErrorInfo gets no notice from this class.
            get
            {
                return GetValue<string>(() => CancelInfo);
            }
            set
            {
                SetValue<string>(() => CancelInfo, value);
            }
        }


        /// <summary>
        /// 已撤数量
        /// </summary>
        public int WithdrawAmount
        {

            // WithdrawAmount counts quantity and WithdrawNumber counts times. Both are set from
            // outside, and neither is incremented here.
            get
            {
                return GetValue<int>(() => WithdrawAmount);
            }
            set
            {
                SetValue<int>(() => WithdrawAmount, value);
            }
        }


        /// <summary>
        /// 持仓方向
        /// </summary>
        public string PositionStr
        {

            get
            {
                return GetValue<string>(() => PositionStr);
            }
            set
            {
                SetValue<string>(() => PositionStr, value);
            }
        }


        /// <summary>
        /// 柜台定单ID
        /// </summary>
        public string OrderId
        {

            // OrderId and OrigOrderId are stored independently. Nothing here links a row to
            // another row through OrigOrderId.
            get
            {
                return GetValue<string>(() => OrderId);
            }
            set
            {
                SetValue<string>(() => OrderId, value);
            }
        }


        /// <summary>
        /// 原始委托ID
        /// </summary>
        public string OrigOrderId
        {

            get
            {
                return GetValue<string>(() => OrigOrderId);
            }
            set
            {
                SetValue<string>(() => OrigOrderId, value);
            }
        }


        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {

            // BusinessBalance is stored as given, not computed here as BusinessAmount times
            // BusinessPrice. For example, 100 at 10.5 need not read 1050 unless the filling code
            // sets it so.
            get
            {
                return GetValue<double>(() => BusinessBalance);
            }
            set
            {
                SetValue<double>(() => BusinessBalance, value);
            }
        }


        /// <summary>
        /// 席位编码
        /// </summary>
        public string SeatNo
        {

            get
            {
                return GetValue<string>(() => SeatNo);
            }
            set
            {
                SetValue<string>(() => SeatNo, value);
            }
        }


        /// <summary>
        /// 冻结金额
        /// </summary>
        public double FrozenBalance
        {

            // FrozenBalance and CostPrice are passed through unchanged, with no rounding or checks
            // in this class.
            get
            {
                return GetValue<double>(() => FrozenBalance);
            }
            set
            {
                SetValue<double>(() => FrozenBalance, value);
            }
        }


        /// <summary>
        /// 当前日期
        /// </summary>
        public int CurrDate
        {

            get
            {
                return GetValue<int>(() => CurrDate);
            }
            set
            {
                SetValue<int>(() => CurrDate, value);
            }
        }


        /// <summary>
        /// 成本价
        /// </summary>
        public double CostPrice
        {

            get
            {
                return GetValue<double>(() => CostPrice);
            }
            set
            {
                SetValue<double>(() => CostPrice, value);
            }
        }


        /// <summary>
        /// 已撤次数
        /// </summary>
        public int WithdrawNumber
        {

            get
            {
                return GetValue<int>(() => WithdrawNumber);
            }
            set
            {
                SetValue<int>(() => WithdrawNumber, value);
            }
        }


        /// <summary>
        /// 交易用户名
        /// </summary>
        public string TradeName
        {

            get
            {
                return GetValue<string>(() => TradeName);
            }
            set
            {
                SetValue<string>(() => TradeName, value);
            }
        }


        /// <summary>
        /// CanCancel is a read-only value worked out from EntrustStatus every time it is read. It
        /// has no backing storage, which is why the EntrustStatus setter signals it.
        /// </summary>
        public bool CanCancel
        {
            // The getter has a side effect. If the status is in
            // EntrustStatusConfig.CannotCancelStatus and the row is selected, it deselects the row
            // before returning false.
            get
            {
                // Only the statuses that end an order (EntrustStatusConfig: part-cancelled, cancelled,
                // filled, rejected) make it not cancellable.
                var r = !EntrustStatusConfig.CannotCancelStatus.Contains(EntrustStatus.ToString());

                // IsChecked is only ever cleared here, never set, so a cancellable row keeps
                // whatever selection it had. Clearing it only when it is true avoids a needless
                // write.
                if (!r && IsChecked)
                {
                    // Example: a checked row's status is set to a value held in
                    // CannotCancelStatus. The setter raises the CanCancel notice, the binding
                    // reads this getter, r is false, and IsChecked becomes false. If nothing reads
                    // CanCancel, the row stays checked.
                    IsChecked = false;
                }

                // r is true when the status string is not found in CannotCancelStatus. Any status
                // not listed there, including the default char, therefore counts as cancellable.
                return r;
            }
        }

        #region 服务器提供
        /// <summary>
        /// 方案代码
        /// </summary>
        public string SchemeCode
        {
            // SchemeCode and the other properties in this region are plain field wrappers with no
            // validation and no change notification. A value set after binding will not refresh
            // the view through this class.
            get
            {
                return schemeCode;
            }
            set
            {
                schemeCode = value;
            }
        }
        /// <summary>
        /// 是否为更新
        /// </summary>
        public bool IsUpdate
        {
            get
            {
                return isUpdate;
            }
            // IsUpdate starts as false from the constructor. It is only a flag here, and this
            // class does not change its own behaviour based on it.
            set
            {
                isUpdate = value;
            }
        }
        /// <summary>
        /// 是否为有效   用于判断是否收到柜台单子状态回报
        /// </summary>
        public bool IsGetResponse
        {
            get
            {
                return isGetResponse;
            }
            // IsGetResponse is only stored here, and no logic in this class reads it. Whether a
            // counter status reply has arrived must be set by the code that handles replies.
            set
            {
                isGetResponse = value;
            }
        }
        /// <summary>
        /// 是否有异常撤单信息
        /// </summary>
        public bool WithdrawErrorFlag
        {
            get
            {
                return withdrawErrorFlag;
            }
            // WithdrawErrorFlag and WithdrawErrorInfo are set independently. Setting one does not
            // set or clear the other.
            set
            {
                withdrawErrorFlag = value;
            }
        }
        /// <summary>
        /// 异常撤单原因描述
        /// </summary>
        public string WithdrawErrorInfo
        {
            get
            {
                return withdrawErrorInfo;
            }
            set
            {
                withdrawErrorInfo = value;
            }
        }
        /// <summary>
        /// 业务参考号
        /// </summary>
        public string EntrustReference
        {
            get
            {
                return entrustReference;
            }
            set
            {
                entrustReference = value;
            }
        }

        #endregion

        /// <summary>
        /// 参考汇率     
        /// </summary>
        public double ExchangeRate
        {
            // ExchangeRate is kept as given. It is not applied to EntrustPrice, BusinessPrice or
            // BusinessBalance anywhere in this class.
            get
            {
                return GetValue<double>(() => ExchangeRate);
            }
            set
            {
                SetValue<double>(() => ExchangeRate, value);
            }
        }


        /// <summary>
        /// 最大显示价位档位
        /// </summary>
        public int MaxPriceLevels
        {
            get
            {
                return GetValue<int>(() => MaxPriceLevels);
            }
            set
            {
                SetValue<int>(() => MaxPriceLevels, value);
            }
        }


        /// <summary>
        /// 交易时段类型
        /// </summary>
        public char TradeTimeType
        {
            get
            {
                return GetValue<char>(() => TradeTimeType);
            }
            set
            {
                SetValue<char>(() => TradeTimeType, value);
            }
        }


        /// <summary>
        /// 未成交数量
        /// </summary>
        public int EntrustingAmount
        {
            // EntrustingAmount is the stored unfilled quantity. It is not recomputed as
            // EntrustAmount minus BusinessAmount minus WithdrawAmount, so it can fall out of step
            // with them if only some are updated.
            get
            {
                return GetValue<int>(() => EntrustingAmount);
            }
            set
            {
                SetValue<int>(() => EntrustingAmount, value);
            }
        }


        /// <summary>
        /// 报盘时的期权委托方向
        /// </summary>
        public string EntrustDirection
        {
            // EntrustDirection is a plain string field, separate from EntrustBS (a char) and
            // OrderSide (an int). The three are not converted into one another here.
            get
            {
                return entrustDirection;
            }
            set
            {
                entrustDirection = value;
            }
        }


        /// <summary>
        /// 撤单标志
        /// </summary>
        public int CancelFlag
        {
            // CancelFlag is an int stored through the base class. It plays no part in CanCancel,
            // which looks only at EntrustStatus.
            get
            {
                return GetValue<int>(() => CancelFlag);
            }
            set
            {
                SetValue<int>(() => CancelFlag, value);
            }
        }


        /// <summary>
        /// 交易账户代码
        /// </summary>
        public string AccountCode
        {
            get
            {
                return GetValue<string>(() => AccountCode);
            }
            set
            {
                SetValue<string>(() => AccountCode, value);
            }
        }


        /// <summary>
        /// 管理单元编码
        /// </summary>
        public string AssetNo
        {
            get
            {
                return GetValue<string>(() => AssetNo);
            }
            set
            {
                SetValue<string>(() => AssetNo, value);
            }
        }


        /// <summary>
        /// 委托合同前缀
        /// </summary>
        public string EntrustNoPrefix
        {
            get
            {
                return GetValue<string>(() => EntrustNoPrefix);
            }
            set
            {
                SetValue<string>(() => EntrustNoPrefix, value);
            }
        }


        /// <summary>
        /// 委托状态转中文
        /// </summary>
        public string EntrustStatusTrans
        {
            // EntrustStatusTrans and the other display-text properties below are not produced from
            // their code properties here. They stay null until set, and they do not change when
            // the matching code changes.
            get
            {
                return entrustStatusTrans;
            }
            set
            {
                entrustStatusTrans = value;
            }
        }


        /// <summary>
        /// 委托属性转中文
        /// </summary>
        public string EntrustPropTrans
        {
            get
            {
                return entrustPropTrans;
            }
            set
            {
                entrustPropTrans = value;
            }
        }


        /// <summary>
        /// 委托类型转中文
        /// </summary>
        public string EntrustTypeTrans
        {
            get
            {
                return entrustTypeTrans;
            }
            set
            {
                entrustTypeTrans = value;
            }
        }


        /// <summary>
        /// 交易市场转中文
        /// </summary>
        public string ExchangeTypeTrans
        {
            get
            {
                return exchangeTypeTrans;
            }
            set
            {
                exchangeTypeTrans = value;
            }
        }


        /// <summary>
        /// 买卖方向转中文【1：买     2： 卖】
        /// </summary>
        public string EntrustBSTrans
        {
            get
            {
                return entrustBSTrans;
            }
            set
            {
                entrustBSTrans = value;
            }
        }


        /// <summary>
        /// 交易类型    N：新申报    C：撤单
        /// </summary>
        public string EntrustOC
        {
            // EntrustOC holds the documented codes "N" and "C" as strings, while EntrustOCTrans
            // holds separate display text that is not derived from it.
            get
            {
                return entrustOC;
            }
            set
            {
                entrustOC = value;
            }
        }


        /// <summary>
        /// 交易类型转中文
        /// </summary>
        public string EntrustOCTrans
        {
            get
            {
                return entrustOCTrans;
            }
            set
            {
                entrustOCTrans = value;
            }
        }


        /// <summary>
        /// 备兑标志
        /// </summary>
        public string CoveredFlag
        {
            get
            {
                return coveredFlag;
            }
            set
            {
                coveredFlag = value;
            }
        }


        /// <summary>
        /// 备兑标志转中文
        /// </summary>
        public string CoveredFlagTrans
        {
            get
            {
                return coveredFlagTrans;
            }
            set
            {
                coveredFlagTrans = value;
            }
        }


        /// <summary>
        /// 投保标志
        /// </summary>
        public string HedgeType
        {
            get
            {
                return hedgeType;
            }
            set
            {
                hedgeType = value;
            }
        }


        /// <summary>
        /// 最小成交量
        /// </summary>
        public int FexMinVolume
        {
            get
            {
                return fexMinVolume;
            }
            set
            {
                fexMinVolume = value;
            }
        }


        /// <summary>
        /// 定单类型
        /// </summary>
        public string OfferType
        {
            get
            {
                return offerType;
            }
            set
            {
                offerType = value;
            }
        }


        /// <summary>
        /// 委托性质
        /// </summary>
        public char AssetProp
        {
            // AssetProp is a char in a plain field and starts as '\0' until assigned.
            get
            {
                return assetProp;
            }
            set
            {
                assetProp = value;
            }
        }


        /// <summary>
        /// 交易级别
        /// </summary>
        public string CashGroupProp
        {
            get
            {
                return cashGroupProp;
            }
            set
            {
                cashGroupProp = value;
            }
        }


        /// <summary>
        /// 交易方向
        /// </summary>
        public int OrderSide
        {
            // OrderSide is an int with no tie to EntrustBS. A row may carry values in both that
            // this class never checks against each other.
            get
            {
                return orderSide;
            }
            set
            {
                orderSide = value;
            }
        }

        /// <summary>
        /// 合约编码
        /// </summary>
        public string ContractId
        {
            get
            {
                return contractId;
            }
            set
            {
                contractId = value;
            }
        }


        /// <summary>
        /// 成交对手库编码
        /// </summary>
        public string CbpconferID
        {
            get
            {
                return cbpconferID;
            }
            set
            {
                cbpconferID = value;
            }
        }


        /// <summary>
        /// 待偿期
        /// </summary>
        public string RefTerm
        {
            get
            {
                return refTerm;
            }
            set
            {
                refTerm = value;
            }
        }


        /// <summary>
        /// 订单请求类型
        /// </summary>
        public int OrderType
        {
            get
            {
                return orderType;
            }
            set
            {
                orderType = value;
            }
        }


        /// <summary>
        /// 数据校验数
        /// </summary>
        public string HashValue
        {
            get
            {
                return hashValue;
            }
            set
            {
                hashValue = value;
            }
        }


        /// <summary>
        /// 导出文件时间
        /// </summary>
        public string ExportTime
        {
            get
            {
                return exportTime;
            }
            set
            {
                exportTime = value;
            }
        }


        /// <summary>
        /// 下达时间
        /// </summary>
        public int CreateTime
        {
            // CreateTime is an int in a plain field, whereas ExportTime just above is a string.
            // Neither is parsed here.
            get
            {
                return createTime;
            }
            set
            {
                createTime = value;
            }
        }


        /// <summary>
        /// 中断批次号交换
        /// </summary>
        public string BatchNoSwap
        {
            get
            {
                return batchNoSwap;
            }
            set
            {
                batchNoSwap = value;
            }
        }


        /// <summary>
        /// 清算方式
        /// </summary>
        public string SettleWay
        {
            get
            {
                return settleWay;
            }
            set
            {
                settleWay = value;
            }
        }


        /// <summary>
        /// 功能号
        /// </summary>
        public int FunctionNo
        {
            // FunctionNo is only stored. Nothing in this class branches on it.
            get
            {
                return functionNo;
            }
            set
            {
                functionNo = value;
            }
        }


        /// <summary>
        /// 应价人标识
        /// </summary>
        public string OppoTraderId
        {
            get
            {
                return oppoTraderId;
            }
            set
            {
                oppoTraderId = value;
            }
        }


        /// <summary>
        /// 应价做市商标识
        /// </summary>
        public string OppoBondInvestorId
        {
            get
            {
                return oppoBondInvestorId;
            }
            set
            {
                oppoBondInvestorId = value;
            }
        }


        /// <summary>
        /// 交易报告类型
        /// </summary>
        public string TradeReportType
        {
            get
            {
                return tradeReportType;
            }
            set
            {
                tradeReportType = value;
            }
        }


        /// <summary>
        /// 会议序号
        /// </summary>
        public string MeetingSeq
        {
            get
            {
                return meetingSeq;
            }
            set
            {
                meetingSeq = value;
            }
        }


        /// <summary>
        /// 组合标志
        /// </summary>
        public string CompoFlag
        {
            get
            {
                return compoFlag;
            }
            set
            {
                compoFlag = value;
            }
        }
        /// <summary>
        /// These auto-properties, like RequestId and QuoteNo, store values without any notification
        /// or checks. Several sit beside similar bound values, such as DealAveragePrice next to
        /// BusinessPrice and RealStatus next to EntrustStatus, and each pair is kept separately
        /// with no syncing.
        /// </summary>
        public string BusinessId { get; set; }
        public int BusinessNo { get; set; }
        public int BusinessTime { get; set; }
        public int BusinessTimes { get; set; }
        /// <summary>
        /// CjAmount and CjBalance are doubles, while BusinessAmount is an int. Code that copies
        /// between them must convert explicitly, and any fraction is lost when going to the int.
        /// </summary>
        public double CjAmount { get; set; }
        public double CjBalance { get; set; }
        public double CoveredAmount { get; set; }
        public int Date { get; set; }
        public double DealAveragePrice { get; set; }
        public string FrontOrderId { get; set; }
        public int PtEntrustSrc { get; set; }
        /// <summary>
        /// RealStatus is not read by CanCancel. Changing it does not affect whether the row counts
        /// as cancellable, nor does it clear IsChecked.
        /// </summary>
        public char RealStatus { get; set; }
        public char RealType { get; set; }
        public int RepurchaseDate { get; set; }
        public string SecuAccount { get; set; }
        /// <summary>
        /// SerialNo is an int, while SerialNoGp is a string. The two are stored independently.
        /// </summary>
        public int SerialNo { get; set; }
        public string SerialNoGp { get; set; }
    }
}
