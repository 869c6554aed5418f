/*
 * Holds one margin-trading order row for a WPF view, with fields for identity, price and amount,
 * fills, cancellation and position. Most properties keep their value through the base class's
 * GetValue and SetValue, keyed by a lambda that names the property itself. The only derived value
 * is CanCancel, which checks EntrustStatus against a fixed set of status characters and may clear
 * IsChecked as a side effect. Setting EntrustStatus raises a change for CanCancel, so a bound view
 * re-reads it, and a checked row that can no longer be cancelled is unchecked.
 */
using System;
using System.Linq;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.Models
{
    public class MarginEntrustInfo: BindableBase
    {
        /// <summary>
        /// Status characters that block cancelling. CanCancel looks up each single status character
        /// in this string by substring search.
        /// </summary>
        private const string NonCancelableStatuses = "";

        /// <summary>
        /// 请求编号
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 可撤委托是否选中
        /// </summary>
        public bool IsChecked
        {
            // The check state is also written by the CanCancel getter, which forces it to false
            // for an order whose status blocks cancelling.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 交易日期
        /// </summary>
        public int InitDate
        {
            // Dates and times in this class are held as plain ints and are never parsed or
            // compared here.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount 
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 委托批号
        /// </summary>
        public int BatchNo
        {
            get { return GetValue(() => BatchNo); }
            set { SetValue(() => BatchNo, value); }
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
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 股东代码
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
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
        /// 委托方向
        /// </summary>
        public char EntrustBS
        {
            // Direction, type and status are single chars. EntrustStatus is the only one whose
            // setter does more than store the value.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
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
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 申报号
        /// </summary>
        public int ReportNo
        {
            get { return GetValue(() => ReportNo); }
            set { SetValue(() => ReportNo, value); }
        }

        /// <summary>
        /// 申报时间
        /// </summary>
        public int ReportTime
        {
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); }
        }

        /// <summary>
        /// 委托类别
        /// </summary>
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set
            {
                // The status is stored before the notification so that the re-read of CanCancel
                // sees the new value.
                SetValue(() => EntrustStatus, value);
                // Raised by name as a string, so renaming CanCancel means changing this string
                // too.
                OnPropertyChanged("CanCancel");
            }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate
        {
            get { return GetValue(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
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
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        ///  撤单判断
        /// </summary>
        public bool CanCancel
        {
            get
            {
                // Turns the status char into a one-character string and searches for it in
                // NonCancelableStatuses. b is true when it is absent, and a status listed there
                // gives false.
                var b = !NonCancelableStatuses.Contains(EntrustStatus.ToString());
                // Reading CanCancel can change state: a checked row whose status is listed gets
                // unchecked through the IsChecked setter. Only that case writes, so repeated reads
                // of an unchecked row change nothing.
                if (!b && IsChecked)
                {
                    IsChecked = false;
                }
                return b;
            }
        }

        /// <summary>
        /// IsUpdate and WithdrawErrorFlag are plain auto-properties. They bypass GetValue and
        /// SetValue, and setting them raises no change notification from this class.
        /// </summary>
        public bool IsUpdate { get; set; } = false;

        /// <summary>
        /// 错误撤单标志
        /// </summary>
        public bool WithdrawErrorFlag { get; set; } = false;

        /// <summary>
        /// 撤单信息
        /// </summary>
        public string CancelInfo
        {
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }

        /// <summary>
        /// 可撤数量
        /// </summary>
        public int WithdrawAmount
        {
            // WithdrawAmount and WithdrawNumber are set independently. This class does not derive
            // either one from EntrustAmount or BusinessAmount.
            get { return GetValue(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }

        /// <summary>
        /// 持仓量
        /// </summary>
        public string PositionStr
        {
            // The position is kept as text, unlike the numeric amount fields.
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary>
        /// 仓单号
        /// </summary>
        public string OrderId
        {
            get { return GetValue(() => OrderId); }
            set { SetValue(() => OrderId, value); }
        }

        /// <summary>
        /// 原始仓单号
        /// </summary>
        public string OrigOrderId
        {
            get { return GetValue(() => OrigOrderId); }
            set { SetValue(() => OrigOrderId, value); }
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            // BusinessBalance is stored as given and is not computed here from BusinessPrice times
            // BusinessAmount.
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        /// <summary>
        /// 席位号
        /// </summary>
        public string SeatNo
        {
            get { return GetValue(() => SeatNo); }
            set { SetValue(() => SeatNo, value); }
        }

        /// <summary>
        /// 冻结资金
        /// </summary>
        public double FrozenBalance
        {
            get { return GetValue(() => FrozenBalance); }
            set { SetValue(() => FrozenBalance, value); }
        }

        /// <summary>
        /// 当前日期
        /// </summary>
        public int CurrDate
        {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); }
        }

        /// <summary>
        /// 成本价
        /// </summary>
        public double CostPrice
        {
            get { return GetValue(() => CostPrice); }
            set { SetValue(() => CostPrice, value); }
        }

        /// <summary>
        /// 已撤数量
        /// </summary>
        public int WithdrawNumber
        {
            get { return GetValue(() => WithdrawNumber); }
            set { SetValue(() => WithdrawNumber, value); }
        }

        /// <summary>
        /// 股票拼音简称
        /// </summary>
        public string TradeName
        {
            // TradeName is a separate string from StockName and is not filled from it in this
            // class.
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }
    }
}
