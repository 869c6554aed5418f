/*
 * Holds one ETF auto arbitrage log entry: a text timestamp, a flag for scheduled entries, a stock
 * code and the message text. Each value is stored through the BindableBase GetValue and SetValue
 * calls, keyed by the property expression, rather than in fields of this class.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    public class ETFAutoArbitrageLogInfo : BindableBase
    {
        /// <summary>
        /// 日期时间
        /// </summary>
        public string DateTime
        {
            // This property is a string named DateTime. Inside this class the bare name DateTime
            // means this property, so System.DateTime must be written out in full.
            get { return GetValue(() => DateTime); }
            set { SetValue(() => DateTime, value); }
        }

        /// <summary>
        /// 是定时日志
        /// </summary>
        public bool IsScheduleLog
        {
            get { return GetValue(() => IsScheduleLog); }
            set { SetValue(() => IsScheduleLog, value); }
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
        /// 日志内容
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }
    }
}
