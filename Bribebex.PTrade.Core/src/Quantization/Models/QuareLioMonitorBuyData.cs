/*
 * Holds one monitored buy entry for display: a selection flag, an id, the stock code and name,
 * trigger and order figures, an order type, a trigger result and a trigger time. Numeric fields
 * are nullable, so "not set" is distinct from zero. Every property is read and written through the
 * inherited expression-keyed GetValue/SetValue accessors.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class QuareLioMonitorBuyData : BindableBase
    {
        /// <summary>
        /// Selection flag, stored alongside the data rather than computed from it.
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        public string Id
        {
            get { return GetValue(() => Id); }
            set { SetValue(() => Id, value); }
        }
        /// <summary>
        /// 代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double? TriPriceGap
        {
            // Null means no value, which is different from a 0.0 change.
            get { return GetValue(() => TriPriceGap); }
            set { SetValue(() => TriPriceGap, value); }
        }
        /// <summary>
        /// 委托价格
        /// </summary>
        public int? OverflowPrice
        {
            // A nullable int, unlike the nullable doubles beside it.
            get { return GetValue(() => OverflowPrice); }
            set { SetValue(() => OverflowPrice, value); }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public double? OrderBalance
        {
            // A nullable double, so null and 0 are different states.
            get { return GetValue(() => OrderBalance); }
            set { SetValue(() => OrderBalance, value); }
        }
        /// <summary>
        /// 委托类型
        /// </summary>
        public string LevelType
        {
            get { return GetValue(() => LevelType); }
            set { SetValue(() => LevelType, value); }
        }
        /// <summary>
        /// 触发结果
        /// </summary>
        public string OrderStatus
        {
            // Plain text; no set of allowed values is enforced here.
            get { return GetValue(() => OrderStatus); }
            set { SetValue(() => OrderStatus, value); }
        }
        /// <summary>
        ///触发时间
        /// </summary>
        public string CreateTime
        {
            // A string rather than a DateTime, so its format is whatever the writer supplies.
            get { return GetValue(() => CreateTime); }
            set { SetValue(() => CreateTime, value); }
        }
    }
}
