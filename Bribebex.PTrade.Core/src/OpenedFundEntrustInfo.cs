/*
 * Holds one order for display, storing each property through BindableBase's GetValue and SetValue
 * like the deal info class. Besides the stored codes, prices and amounts, it adds CanCancel, a
 * read-only flag worked out from EntrustStatus on every read rather than stored. Status, direction
 * and type are single char codes and are not translated into text here.
 */
using System;
using System.Linq;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 用于继投显示用的委托信息
    /// </summary>
    public class OpenedFundEntrustInfo : BindableBase
    {
        /// <summary>
        /// InitDate is an int, as is EntrustTime below, so any date or time format depends on the
        /// values the caller stores.
        /// </summary>
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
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
        /// 股东账户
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
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 交易类别
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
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
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }
        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            // CanCancel is derived from this value, so setting a new status changes what CanCancel
            // returns.
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType
        {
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
            // Nothing here limits BusinessAmount to EntrustAmount or keeps the two in step; each
            // is set on its own.
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// Has no setter and no SetValue call; the value is recomputed from EntrustStatus each time
        /// it is read.
        /// </summary>
        public bool CanCancel
        {
            // The status char is turned into a one-character string and searched for in "5689", so
            // the flag is false for '5', '6', '8' or '9' and true for anything else: '2' gives
            // true, '8' gives false, and a '\0' status gives true.
            get { return !"5689".Contains(EntrustStatus.ToString()); }
        }

        public string CancelInfo
        {
            // CancelInfo is text set by the caller; it is not filled or cleared here when
            // EntrustStatus or CanCancel changes.
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }
    }
}
