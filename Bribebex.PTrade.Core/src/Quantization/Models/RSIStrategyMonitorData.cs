/*
 * Holds one bindable row of RSI strategy monitoring settings for a single security: its code,
 * market, suffixed code and name, the K-line and RSI settings, the order side, quantity and price,
 * and the execution counters. Every property reads and writes through the base class's GetValue
 * and SetValue, using a lambda that names the property as its key, so no backing fields appear
 * here. Most values, including counts, rates and times, are kept as strings; RSIParams is decimal,
 * and EntrustAmount, ExecuteTime and OverTime are int. The class validates nothing and links no
 * fields, so whoever fills it must keep StockCode, StockMic and StockCodeEx consistent.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class RSIStrategyMonitorData : BindableBase
    {
        /// <summary>
        /// Sets nothing, so each property keeps whatever the base class gives for a key never
        /// written until a caller assigns it.
        /// </summary>
        public RSIStrategyMonitorData()
        {
            
        }

        /// <summary>
        /// 选中标识
        /// </summary>
        public bool IsChecked
        {
            // The lambda is the only key passed to GetValue and SetValue, so each accessor must
            // name its own property. A copied block that kept another property's lambda would read
            // and write that other property's slot.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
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
        /// 市场类型
        /// </summary>
        public string StockMic
        {
            get { return GetValue(() => StockMic); }
            set { SetValue(() => StockMic, value); }
        }

        /// <summary>
        /// 证券代码（带市场后缀）
        /// </summary>
        public string StockCodeEx
        {
            get { return GetValue(() => StockCodeEx); }
            set { SetValue(() => StockCodeEx, value); }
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
        /// K线类型
        /// </summary>
        public string RSIPeriod
        {
            get { return GetValue(() => RSIPeriod); }
            set { SetValue(() => RSIPeriod, value); }
        }

        /// <summary>
        /// K线根数
        /// </summary>
        public string KLineAmount
        {
            // Held as text even though it is a count, so callers must parse it before doing any
            // arithmetic with it.
            get { return GetValue(() => KLineAmount); }
            set { SetValue(() => KLineAmount, value); }
        }

        /// <summary>
        /// RSI境界值
        /// </summary>
        public decimal RSIParams
        {
            // This is the only decimal setting here, so a threshold such as 70.5 is kept exactly
            // rather than as a binary double.
            get { return GetValue(() => RSIParams); }
            set { SetValue(() => RSIParams, value); }
        }
        /// <summary>
        /// 撤单偏离率
        /// </summary>
        public string CancelDeviateRate
        {
            // A rate stored as text; no format or range is checked when it is assigned.
            get { return GetValue(() => CancelDeviateRate); }
            set { SetValue(() => CancelDeviateRate, value); }
        }
        /// <summary>
        /// RSI变化
        /// </summary>
        public string RSIChange
        {
            get { return GetValue(() => RSIChange); }
            set { SetValue(() => RSIChange, value); }
        }

        /// <summary>
        /// 价格波动
        /// </summary>
        public string PriceChange
        {
            get { return GetValue(() => PriceChange); }
            set { SetValue(() => PriceChange, value); }
        }

        /// <summary>
        /// 允许发单时间
        /// </summary>
        public string PermissionTime
        {
            get { return GetValue(() => PermissionTime); }
            set { SetValue(() => PermissionTime, value); }
        }
        /// <summary>
        /// 委托标志
        /// </summary>
        public string EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            // An int, so quantities are whole numbers; nothing here rejects zero or negative
            // values.
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 委托价格区间
        /// </summary>
        public string ObStatus
        {
            get { return GetValue(() => ObStatus); }
            set { SetValue(() => ObStatus, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public string EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 执行次数
        /// </summary>
        public int ExecuteTime
        {
            get { return GetValue(() => ExecuteTime); }
            set { SetValue(() => ExecuteTime, value); }
        }
        /// <summary>
        /// 超时时间
        /// </summary>
        public int OverTime
        {
            get { return GetValue(() => OverTime); }
            set { SetValue(() => OverTime, value); }
        }

        /// <summary>
        /// 重置时间
        /// </summary>
        public string ResetTime
        {
            get { return GetValue(() => ResetTime); }
            set { SetValue(() => ResetTime, value); }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime
        {
            get { return GetValue(() => CreateTime); }
            set { SetValue(() => CreateTime, value); }
        }
    }
}
