/*
 * Describes one detail row under a monitored buy entry, as a bindable object whose properties are
 * all read and written through the base class's GetValue and SetValue with a lambda naming each
 * property. Its fields follow those of QuareLioMonitorBuyDataModel with a Detail prefix, but
 * nothing here copies values between the two.
 */
using System;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class QuareLioMonitorBuyDataDetailModel : BindableBase
    {
        public String DetailId { get { return GetValue(() => DetailId); } set { SetValue(() => DetailId, value); } }
        public String DetailStockCode { get { return GetValue(() => DetailStockCode); } set { SetValue(() => DetailStockCode, value); } }
        public String DetailStockName { get { return GetValue(() => DetailStockName); } set { SetValue(() => DetailStockName, value); } }
        public String DetailLevelType { get { return GetValue(() => DetailLevelType); } set { SetValue(() => DetailLevelType, value); } }
        public String DetailBuyBasic { get { return GetValue(() => DetailBuyBasic); } set { SetValue(() => DetailBuyBasic, value); } }
        /// <summary>
        /// The numeric fields are nullable, so a row can leave the balance, gap or overflow price
        /// empty rather than zero. DetailOverflowPrice holds whole numbers, while the other two are
        /// Double.
        /// </summary>
        public Double? DetailOrderBalance { get { return GetValue(() => DetailOrderBalance); } set { SetValue(() => DetailOrderBalance, value); } }
        public Double? DetailTriPriceGap { get { return GetValue(() => DetailTriPriceGap); } set { SetValue(() => DetailTriPriceGap, value); } }
        public Int32? DetailOverflowPrice { get { return GetValue(() => DetailOverflowPrice); } set { SetValue(() => DetailOverflowPrice, value); } }
        public String DetailOrderStatus { get { return GetValue(() => DetailOrderStatus); } set { SetValue(() => DetailOrderStatus, value); } }
        public String DetailObStatus { get { return GetValue(() => DetailObStatus); } set { SetValue(() => DetailObStatus, value); } }
        /// <summary>
        /// The time is kept as text, so any ordering on it compares strings, not dates.
        /// </summary>
        public String DetailCreateTime { get { return GetValue(() => DetailCreateTime); } set { SetValue(() => DetailCreateTime, value); } }

    }
}
