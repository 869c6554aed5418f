/*
 * Carries one record for a limit shareholder quote query: a date, client and account identifiers,
 * the security and seat, and five quantity fields. All values go through the BindableBase
 * GetValue/SetValue pair, and each accessor names its own property in a lambda. Nothing is
 * computed or validated; the class only stores what it is given.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class LimitShareHolderQuoteQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 交易日期
        /// </summary>
        public int InitDate
        {
            // The trading date is a plain int; this class does not parse, format or range-check
            // it, so any int value is accepted.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 客户代码
        /// </summary>
        public string ClientId
        {
            get { return GetValue(() => ClientId); }
            set { SetValue(() => ClientId, value); }
        }

        /// <summary>
        /// 营业部代码
        /// </summary>
        public int BranchNo
        {
            // The branch number is an int, unlike the string identifiers around it.
            get { return GetValue(() => BranchNo); }
            set { SetValue(() => BranchNo, value); }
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
        /// 席位号
        /// </summary>
        public string SeatNo
        {
            // The seat number is a string, stored as set like the other identifiers.
            get { return GetValue(() => SeatNo); }
            set { SetValue(() => SeatNo, value); }
        }

        /// <summary>
        /// 现有数量
        /// </summary>
        public int CurrentAmount
        {
            get { return GetValue(() => CurrentAmount); }
            set { SetValue(() => CurrentAmount, value); }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 可用数量1。
        /// </summary>
        public int EnableAmount1
        {
            // EnableAmount1 to EnableAmount3 are separate ints beside EnableAmount; the class
            // neither sums nor compares them, so each of the four can hold any value
            // independently, including zero or negatives.
            get { return GetValue(() => EnableAmount1); }
            set { SetValue(() => EnableAmount1, value); }
        }

        /// <summary>
        /// 可用数量2
        /// </summary>
        public int EnableAmount2
        {
            get { return GetValue(() => EnableAmount2); }
            set { SetValue(() => EnableAmount2, value); }
        }

        /// <summary>
        /// 可用数量3
        /// </summary>
        public int EnableAmount3
        {
            get { return GetValue(() => EnableAmount3); }
            set { SetValue(() => EnableAmount3, value); }
        }
    }
}
