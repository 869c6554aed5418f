/*
 * Represents one timestamped log line for automatic convertible-bond arbitrage, holding the time,
 * security code, name and a remark as bindable properties. The constructor fills all four and
 * immediately writes the entry's formatted text to the debug log, so each created instance is
 * logged once.
 */
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 可转债自动套利日志信息类
    /// </summary>
    public class ConvertibleAutoArbitrageLogInfo : BindableBase
    {
        /// <summary>
        /// 日期时间
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                return this.GetValue(() => DateTime);
            }
            set
            {
                this.SetValue(() => DateTime, value);
            }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public String StockCode
        {
            get
            {
                return GetValue(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public String StockName
        {
            get
            {
                return this.GetValue(() => StockName);
            }
            set
            {
                this.SetValue(() => StockName, value);
            }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        public String Remark
        {
            get
            {
                return this.GetValue(() => Remark);
            }
            set
            {
                this.SetValue(() => Remark, value);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dateTime">日期时间</param>
        /// <param name="stockCode">证券代码</param>
        /// <param name="stockName">证券名称</param>
        /// <param name="remark">备注信息</param>
        public ConvertibleAutoArbitrageLogInfo(DateTime dateTime, String stockCode, String stockName, String remark)
        {
            DateTime = dateTime;
            StockCode = stockCode;
            StockName = stockName;
            Remark = remark;
            // Runs after the four assignments so that ToString sees the complete entry rather than
            // default values.
            TORREBEX.WPF.Core.UcfContext.LogDebug(this.ToString(), "创建转债自动套利日志");
        }

        public override String ToString()
        {
            // Renders as 【time】 followed by the labelled code, name and remark, with no separators
            // between the fields. The time uses DateTime's default culture formatting, and a null
            // string shows as empty.
            return String.Format("【{0}】证券代码:{1}证券名称:{2}备注:{3}",
                DateTime, StockCode, StockName, Remark);
        }
    }
}
