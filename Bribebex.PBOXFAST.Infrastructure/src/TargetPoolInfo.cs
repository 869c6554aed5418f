/*
 * Holds one target-pool row for a bindable view: enable and check flags, stock identity, buy or
 * sell direction, planned, ordered and filled amounts, a date range and a position string. Every
 * property reads and writes through BindableBase's GetValue and SetValue, and no backing fields
 * are declared here, so storing the values and handling changes is left to the base class.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class TargetPoolInfo : BindableBase
    {
        /// <summary>
        /// 是否可以使用(ETF在停牌时，不可以进行交易)
        /// </summary>
        public bool IsEnabled
        {
            // The lambda passed to GetValue and SetValue must name the property it sits in,
            // because that expression picks the stored value; an accessor pasted with another
            // property's lambda would read or overwrite that other property.
            get { return GetValue(() => IsEnabled); }
            set { SetValue(() => IsEnabled, value); }
        }

        /// <summary>
        /// 是否开启
        /// </summary>
        public bool IsChecked
        {
            // Kept separate from IsEnabled, so a row can be checked while it is not usable for
            // trading.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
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
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string Acronymy
        {
            get { return GetValue(() => Acronymy); }
            set { SetValue(() => Acronymy, value); }
        }

        /// <summary>
        /// 交易类型(买入或卖出)
        /// </summary>
        public char EntrustBS
        {
            // Held as a single char, the same type as EntrustBs in FlashTradeData.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 计划数量
        /// </summary>
        public int PlanAmount
        {
            get { return GetValue(() => PlanAmount); }
            set { SetValue(() => PlanAmount, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int OrderAmount
        {
            get { return GetValue(() => OrderAmount); }
            set { SetValue(() => OrderAmount, value); }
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
        /// BeginDate and EndDate are plain ints, the same type as ETFProcesDate in ETFTrendInfo,
        /// and each is set on its own.
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }        
    }
}
