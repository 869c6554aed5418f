using System;
using Newtonsoft.Json;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.Debug;
using System.Linq;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// One row of an intention quote order query. CanCancel and CanReentrust are derived from the
    /// status fields, so the raw status values must be filled in before either is read.
    /// </summary>
    public class IntentionEntrustQryResponse : Response
    {
        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// 委托方向
        /// </summary>
        public int OrderSide { get; set; }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char OrderStatus { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 委托期限
        /// </summary>
        public int EntrustTerm { get; set; }
        /// <summary>
        /// 委托利率
        /// </summary>
        public double EntrustRate { get; set; } //委托利率

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; } //委托数量

        /// <summary>
        /// 已撤数量
        /// </summary>
        public int WithdrawAmount { get; set; } //已撤数量
        /// <summary>
        /// 已成数量
        /// </summary>
        public int BusinessAmount { get; set; } //已成数量

        /// <summary>
        /// 撤单信息
        /// </summary>
        public string CancelInfo { get; set; } //撤单信息

        /// <summary>
        /// 资金链信息
        /// </summary>
        public string PositionStr { get; set; } //资金链信息

        /// <summary>
        /// 是否可撤
        /// </summary>
        public bool CanCancel //是否可撤
        {
            // Computed on every read from OrderStatus and ArpMatchStatus, so it follows changes to
            // either property. It is not stored, and nothing here serializes it as a field.
            get
            {
                // An order counts as cancellable when either its status character appears in the
                // table text 4102, or its match status, formatted through the table pattern 4142,
                // appears in the table text 4114. Both checks are substring matches, so a longer
                // status value that contains an allowed one also passes.
                return FieldNameTable.FieldNames.Get(4102).Contains(OrderStatus.ToString())
                    || FieldNameTable.FieldNames.Get(4114).Contains(string.Format(FieldNameTable.FieldNames.Get(4142), ArpMatchStatus));
            }
        }
        /// <summary>
        /// 是否可重报
        /// </summary>
        public bool CanReentrust
        {
            get
            {
                // Re-entry rests only on the status character; the match status plays no part
                // here, unlike in CanCancel.
                return FieldNameTable.FieldNames.Get(4156).Contains(OrderStatus.ToString());
            }
        }
        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate { get; set; } //委托日期

        /// <summary>
        /// 约定申报类型
        /// </summary>
        public int ArpEntrType { get; set; }

        /// <summary>
        /// 成交类型
        /// </summary>
        public string TradeType { get; set; }
        /// <summary>
        /// 委托余额
        /// </summary>
        public double EntrustBalance { get; set; } //委托余额

        /// <summary>
        /// 起息日
        /// </summary>
        public int StartDate { get; set; } //起息日

        /// <summary>
        /// 撮合状态
        /// </summary>
        public int ArpMatchStatus { get; set; }

        /// <summary>
        /// 待确认成交数量
        /// </summary>
        public double MinConfirmAmount { get; set; } //待确认成交数量
        /// <summary>
        /// 待确认成交金额
        /// </summary>
        public double MinConfirmBalance { get; set; } //待确认成交金额

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 证券简称
        /// </summary>
        public string StockName { get; set; }

        /// <summary>
        /// 预计成交金额
        /// </summary>
        public double FcstMatchAmount { get; set; } //预计成交金额

        /// <summary>
        /// 竞价报价方式
        /// </summary>
        public int IntentionalQuoteType { get; set; }

        /// <summary>
        /// 收益权申报备注
        /// </summary>
        public string ExtSystemMemo { get; set; } //收益权申报备注

        /// <summary>
        /// 外部系统委托号
        /// </summary>
        public string ExtRequestNo { get; set; } //外部系统委托号

        /// <summary>
        /// The parameterless constructor lets the JSON deserializer create the object before it
        /// sets each property.
        /// </summary>
        public IntentionEntrustQryResponse()
        {
        }
    }
    /// <summary>
    /// Holds the order number returned after placing a non-agreed repo order.
    /// </summary>
    public class IntentionEntrustResponse : Response
    {
        /// <summary>
        /// 非约定回购申报委托编号
        /// </summary>
        public string OrderId { get; set; }
        public IntentionEntrustResponse()
        {
        }
    }
    /// <summary>
    /// Carries its own error number and message for the offer confirmation result, next to whatever
    /// the base Response holds.
    /// </summary>
    public class IntentionOfferConfirmResponse : Response
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorNo { get; set; } //错误代码

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get; set; } //错误信息

        public IntentionOfferConfirmResponse()
        {
        }
    }
    /// <summary>
    /// Instrument details for intention quotes. ReportUnit, LowAmount and HighAmount give the
    /// quantity rules for orders on this instrument.
    /// </summary>
    public class IntentionCodeInfoGetResponse : Response
    {
        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get; set; } //初始化日期

        /// <summary>
        /// 证券交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 证券简称
        /// </summary>
        public string StockName { get; set; }

        /// <summary>
        /// 证券类型
        /// </summary>
        public char StockKind { get; set; }
        /// <summary>
        /// 标的拆分标识
        /// </summary>
        public char MarkerRefflag { get; set; } //标的拆分标识

        /// <summary>
        /// 证券状态
        /// </summary>
        public char StockStatus { get; set; }

        /// <summary>
        /// 申报数量单位
        /// </summary>
        public int ReportUnit { get; set; }

        /// <summary>
        /// 最高申报数量
        /// </summary>
        public int HighAmount { get; set; }

        /// <summary>
        /// 最低申报数量
        /// </summary>
        public int LowAmount { get; set; }

        /// <summary>
        /// 融券利率
        /// </summary>
        public double BorrowRate { get; set; }

        /// <summary>
        /// 融资利率
        /// </summary>
        public double LendRate { get; set; }

        /// <summary>
        /// 资金链信息
        /// </summary>
        public string PositionStr { get; set; } //资金链信息
        public IntentionCodeInfoGetResponse()
        {
        }
    }
    /// <summary>
    /// Holds the order number returned after a withdrawal request.
    /// </summary>
    public class IntentionWithdrawResponse : Response
    {
        /// <summary>
        /// 非约定意向申购撤单委托编号
        /// </summary>
        public string OrderId { get; set; }
        public IntentionWithdrawResponse()
        {
        }
    }
}
