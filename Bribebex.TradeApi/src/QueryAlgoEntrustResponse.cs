/*
 * Holds one algorithmic-order entrust record as a bindable object. Some fields go through
 * BindableBase's GetValue/SetValue so bindings see changes, while others are plain auto
 * properties. Setting EntrustStatus also recomputes the numeric rank EntrustStatusValue through
 * CacleEntrustStatusValue, and it signals EntrustStatusTrans. When a new report for the same order
 * arrives, IsNeedUpdate compares ranks and filled amounts to decide whether to accept it, and
 * Update then copies the status and quantity fields across. CanCancel reads the status to decide
 * whether the row may be cancelled, and it unchecks the row when it may not.
 */
using Bribebex.WPF.Core;
using System;
using System.Linq;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Serves both as the displayed row and as the incoming report passed to IsNeedUpdate and
    /// Update. Properties declared with plain get/set raise no change notification of their own.
    /// </summary>
    public class QueryAlgoEntrustResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 账户代码
        /// </summary>
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }

        /// <summary>
        /// 业务编号
        /// </summary>
        public string EntrustNo { get { return GetValue(() => EntrustNo); } set { SetValue(() => EntrustNo, value); } }

        /// <summary>
        /// 现货业务编号
        /// </summary>
        public string EntrustNoS { get { return GetValue(() => EntrustNoS); } set { SetValue(() => EntrustNoS, value); } }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketNo { get { return GetValue(() => MarketNo); } set { SetValue(() => MarketNo, value); } }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }

        /// <summary>
        /// 申报状态
        /// </summary>
        public char EntrustStatus { get { return GetValue(() => EntrustStatus); } set { SetValue(() => EntrustStatus, value, () => { EntrustStatusValue = CacleEntrustStatusValue(value); OnPropertyChanged(nameof(EntrustStatusTrans)); }); } }

        /// <summary>
        /// 申报状态值
        /// </summary>
        public int EntrustStatusValue { get { return GetValue(() => EntrustStatusValue); } set { SetValue(() => EntrustStatusValue, value); } }

        /// <summary>
        /// A plain auto property with no notification of its own. The EntrustStatus setter calls
        /// OnPropertyChanged with this name, so bindings reread it after a status change.
        /// </summary>
        public string EntrustStatusTrans { get; set; }

        /// <summary>
        /// 申报价格
        /// </summary>
        public double EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }

        /// <summary>
        /// 申报方向
        /// </summary>
        public string EntrustDirection { get { return GetValue(() => EntrustDirection); } set { SetValue(() => EntrustDirection, value); } }

        /// <summary>
        /// 申报日期
        /// </summary>
        public int EntrustDate { get { return GetValue(() => EntrustDate); } set { SetValue(() => EntrustDate, value); } }

        /// <summary>
        /// 申报时间
        /// </summary>
        public int EntrustTime { get { return GetValue(() => EntrustTime); } set { SetValue(() => EntrustTime, value); } }

        /// <summary>
        /// 申报数量
        /// </summary>
        public double EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value); } }

        /// <summary>
        /// 成交数量
        /// </summary>
        public double DealAmount { get { return GetValue(() => DealAmount); } set { SetValue(() => DealAmount, value); } }

        /// <summary>
        /// 已撤数量
        /// </summary>
        public double DealBalance { get { return GetValue(() => DealBalance); } set { SetValue(() => DealBalance, value); } }

        /// <summary>
        /// 撤单信息
        /// </summary>
        public string CancelInfo { get { return GetValue(() => CancelInfo); } set { SetValue(() => CancelInfo, value); } }

        /// <summary>
        /// 待撤数量
        /// </summary>
        public double WithdrawAmount { get { return GetValue(() => WithdrawAmount); } set { SetValue(() => WithdrawAmount, value); } }

        /// <summary>
        /// 方案代码
        /// </summary>
        public long SchemeCode { get { return GetValue(() => SchemeCode); } set { SetValue(() => SchemeCode, value); } }

        /// <summary>
        /// 申报类别
        /// </summary>
        public string EntrustPropTrans { get; set; }

        /// <summary>
        /// 申报属性
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 申报类型
        /// </summary>
        public string EntrustTypeTrans { get; set; }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice { get; set; }

        /// <summary>
        /// 交易市场类型
        /// </summary>
        public string ExchangeTypeTrans { get; set; }

        /// <summary>
        /// 申报买卖方向
        /// </summary>
        public string EntrustBSTrans { get; set; }

        /// <summary>
        /// 开平仓标志
        /// </summary>
        public string EntrustOC { get; set; }

        /// <summary>
        /// 开平标识
        /// </summary>
        public string EntrustOCTrans { get; set; }

        /// <summary>
        /// 备兑标志
        /// </summary>
        public string CoveredFlag { get; set; }

        /// <summary>
        /// 备兑标识
        /// </summary>
        public string CoveredFlagTrans { get; set; }

        /// <summary>
        /// 套保类型
        /// </summary>
        public string HedgeType { get; set; }

        /// <summary>
        /// 最小申报手数
        /// </summary>
        public int FexMinVolume { get; set; }

        /// <summary>
        /// 报价方向
        /// </summary>
        public string OfferType { get; set; }

        /// <summary>
        /// 资金组别
        /// </summary>
        public string CashGroupProp { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public int OrderSide { get; set; }

        /// <summary>
        /// 对手方代码
        /// </summary>
        public string ContractId { get; set; }

        /// <summary>
        /// CBP账户直连ID
        /// </summary>
        public string CbpconferID { get; set; }

        /// <summary>
        /// 参考期限
        /// </summary>
        public string RefTerm { get; set; }

        /// <summary>
        /// 行情行情编号
        /// </summary>
        public string QuoteNo { get; set; }

        /// <summary>
        /// 账户编号
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 业务方向
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 导出数据时间
        /// </summary>
        public string ExportTime { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public int CreateTime { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 成交结算方式
        /// </summary>
        public string SettleWay { get; set; }

        /// <summary>
        /// 收券方账户代码
        /// </summary>
        public string OppoTraderId { get; set; }

        /// <summary>
        /// 收券方交易成员代码
        /// </summary>
        public string OppoBondInvestorId { get; set; }

        /// <summary>
        /// 成交申报报文类型
        /// </summary>
        public string TradeReportType { get; set; }

        /// <summary>
        /// 拆分标记
        /// </summary>
        public string CompoFlag {get;set; }

        /// <summary>
        /// 算法订单编号
        /// </summary>
        public string AlgoOrdid { get { return GetValue(()=> AlgoOrdid); } set { SetValue(() => AlgoOrdid, value); } }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 是否可以撤单
        /// </summary>
        public bool CanCancel
        {
            // Recomputed on every read, so the cancel state follows EntrustStatus without any
            // stored flag.
            get
            {
                // The row is cancellable only when the status character, turned into a
                // one-character string, is absent from the collection returned by
                // FieldNameTable.FieldNames.yqHGJ2SXdjj(4002).
                bool canCancel = !FieldNameTable.FieldNames.yqHGJ2SXdjj(4002).Contains(EntrustStatus.ToString());
                // Reading this getter has a side effect: a row that cannot be cancelled is
                // unchecked at that moment. This stops a selection made earlier from staying on a
                // row whose status now blocks cancelling.
                if (!canCancel && IsChecked) IsChecked = false;
                return canCancel;
            }
        }



        /// <summary>
        /// 撤单原因
        /// </summary>
        public string RevokeCause { get { return GetValue(() => RevokeCause); } set { SetValue(() => RevokeCause, value); } }

        /// <summary>
        /// 回报记录编号
        /// </summary>
        public string ReportSerialNoBranch { get { return GetValue(() => ReportSerialNoBranch); } set { SetValue(() => ReportSerialNoBranch, value); } }

        /// <summary>
        /// 资产属性
        /// </summary>
        public char AssetProp { get { return GetValue(() => AssetProp); } set { SetValue(() => AssetProp, value); } }

        /// <summary>
        /// 策略Id
        /// </summary>
        public int StrategyId { get { return GetValue(() => StrategyId); } set { SetValue(() => StrategyId, value); } }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName { get { return GetValue(() => StrategyName); } set { SetValue(() => StrategyName, value); } }

        /// <summary>
        /// 算法Id
        /// </summary>
        public string SchemeId { get { return GetValue(() => SchemeId); } set { SetValue(() => SchemeId, value); } }

        /// <summary>
        /// 算法执行货架实例序列号
        /// </summary>
        public string SchemeInsSerialNo { get { return GetValue(() => SchemeInsSerialNo); } set { SetValue(() => SchemeInsSerialNo, value); } }

        /// <summary>
        /// 母单算法订单编号
        /// </summary>
        public string OriginAlgoOrdid { get { return GetValue(() => OriginAlgoOrdid); } set { SetValue(() => OriginAlgoOrdid, value); } }

        /// <summary>
        /// Merges a newer report into this existing row. Only the status, the three quantity fields
        /// and the revoke cause are copied, so identity, price and time fields keep their original
        /// values. No acceptance check is made here; those rules live in IsNeedUpdate.
        /// </summary>
        public void Update(QueryAlgoEntrustResponse info)
        {
            // Assigning through the EntrustStatus setter also refreshes EntrustStatusValue and
            // raises the EntrustStatusTrans notification. After this line, this row's rank matches
            // the new report.
            EntrustStatus = info.EntrustStatus;
            DealAmount = info.DealAmount;
            DealBalance = info.DealBalance;
            WithdrawAmount = info.WithdrawAmount;
            RevokeCause = info.RevokeCause;
        }

        /// <summary>
        /// Decides whether an incoming report should overwrite this row. It compares the ranks from
        /// CacleEntrustStatusValue on both sides, so later lifecycle stages win and stale reports
        /// are dropped. A local rank of 100 rejects everything, including another terminal report.
        /// </summary>
        public bool IsNeedUpdate(QueryAlgoEntrustResponse info)
        {
            //  0:未报  1：正在申报  2：正在撤单 3：部成部撤  4：已报待撤 5:已撤 6:部成 7：已成 8：废单  9：委托终止  a:错误委托

            if (EntrustStatusValue == 100) return false;//当本地委托处于终态时拒绝回报来更新状态
            // Rank 6 (status 'a') is handled before the ordering check. If either side has it and
            // the ranks differ, the report is accepted even when its rank is lower; for example,
            // local 'a' (6) with incoming '2' (2) returns true. If both are 6, control falls
            // through and the equal-rank test below returns false.
            if (EntrustStatusValue == 6 || info.EntrustStatusValue == 6)
            {
                if (EntrustStatusValue != info.EntrustStatusValue) //可能出现本地是6，回报合并之后是正在撤单，所以如果一个是6，一个不是6就可以处理
                    return true;
            }

            // Outside the rank-6 case, a lower incoming rank is stale. For example, local '4' (4)
            // receiving '2' (2) returns false, while receiving '7' (100) goes on to be accepted.
            if (info.EntrustStatusValue < EntrustStatusValue) return false;

            // Equal ranks normally mean nothing new, except for the part-fill rank checked next.
            if (info.EntrustStatusValue == EntrustStatusValue)
            {
                // Rank 5 comes from status '6', part filled. Successive part-fill reports share
                // this rank, so only a larger filled quantity shows progress. With local
                // DealAmount 300, an incoming 500 returns true and an incoming 300 returns false.
                if (EntrustStatusValue == 5)
                {
                    if (info.DealAmount > DealAmount)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // A strictly higher incoming rank always wins here, e.g. local '2' (2) receiving
                // '6' (5).
                return true;
            }

            // Reached for equal ranks other than part fill, or for a part fill without more filled
            // quantity; the row is left unchanged.
            return false;
        }

        /// <summary>
        /// Maps a status character to an ordering rank. '0' and '1' share rank 1, and '2' to '4'
        /// map to their own digit. '6' gives 5 and 'a' gives 6. The terminal statuses '5', '7', '8'
        /// and '9' all give 100, which IsNeedUpdate treats as final.
        /// </summary>
        public int CacleEntrustStatusValue(char status)
        {
            // Any character not listed keeps 0, the lowest rank. A local row with an unlisted
            // status is therefore overwritten by any report with a listed status. An incoming
            // unlisted status is rejected against any listed local status except 'a', whose rank-6
            // rule accepts it.
            int value = 0;
            switch (status)
            {
                case '0':
                    value = 1;
                    break;
                case '1':
                    value = 1;
                    break;
                case '2':
                    value = 2;
                    break;
                case '3':
                    value = 3;
                    break;
                case '4':
                    value = 4;
                    break;
                case '6':// part fill 部分成交
                    value = 5;
                    break;
                case 'a':// 错误委托
                    value = 6;
                    break;
                case '5':// cancelled 已撤
                    value = 100;
                    break;
                case '7':// filled 成交
                    value = 100;
                    break;
                case '8': // 废单
                    value = 100;
                    break;
                case '9':// 委托终止
                    value = 100;
                    break;
            }
            return value;

        }
    }
}
