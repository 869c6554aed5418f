/*
 * Holds one log line for weekly K-line monitoring: a timestamp, a stock code and name, and a
 * remark. The constructor sets all four properties, then passes the formatted text to
 * UcfContext.LogDebug with a fixed label. So each instance is logged once, when it is created.
 */
using System;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class WeekKLineMonitorLogInfo : BindableBase
    {
        public WeekKLineMonitorLogInfo(DateTime dateTime, string stockCode, string stockName, string remark)
        {
            DateTime = dateTime;
            StockCode = stockCode;
            StockName = stockName;
            Remark = remark;

            // ToString runs only after all four assignments, so the logged text shows the values
            // passed in.
            UcfContext.LogDebug(ToString(), "WeekKLineMonitorLogInfo:");

        }
        public DateTime DateTime
        {
            get { return GetValue(() => DateTime); }
            set { SetValue(() => DateTime, value); }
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
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark);}
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// Joins the four fields as labelled name:value pairs separated by commas. DateTime is
        /// formatted with the current culture's default format.
        /// </summary>
        public override string ToString()
        {
            return string.Format("DateTime:{0},StockCode:{1},StockName:{2},Remark:{3}",DateTime,StockCode,StockName,Remark);
        }
    }
}
