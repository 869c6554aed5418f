/*
 * Carries the detail of one entry under a buy plan row, and QuareLioMonitorBuyDataModel keeps a
 * collection of these in its Details property. Each property mirrors a property of that row under
 * a Detail prefix with the same type. Each one stores its value through the BindableBase GetValue
 * and SetValue helpers.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 单笔状态额外信息（html tips 数据）
    /// </summary>
    public class QuareLioMonitorBuyDataDetailModel : BindableBase
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string DetailId { get { return GetValue(() => DetailId); } set { SetValue(() => DetailId, value); } }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string DetailStockCode { get { return GetValue(() => DetailStockCode); } set { SetValue(() => DetailStockCode, value); } }
        /// <summary>
        /// Name stored next to DetailStockCode; the two are not checked against each other.
        /// </summary>
        public string DetailStockName { get { return GetValue(() => DetailStockName); } set { SetValue(() => DetailStockName, value); } }
        /// <summary>
        /// 级别
        /// </summary>
        public string DetailLevelType { get { return GetValue(() => DetailLevelType); } set { SetValue(() => DetailLevelType, value); } }
        /// <summary>
        /// 买入档位
        /// </summary>
        public string DetailBuyBasic { get { return GetValue(() => DetailBuyBasic); } set { SetValue(() => DetailBuyBasic, value); } }
        /// <summary>
        /// 剩单量
        /// </summary>
        public double? DetailOrderBalance { get { return GetValue(() => DetailOrderBalance); } set { SetValue(() => DetailOrderBalance, value); } }
        /// <summary>
        /// 三过价格差
        /// </summary>
        public double? DetailTriPriceGap { get { return GetValue(() => DetailTriPriceGap); } set { SetValue(() => DetailTriPriceGap, value); } }

        /// <summary>
        /// 超价：
        /// </summary>
        public int? DetailOverflowPrice { get { return GetValue(() => DetailOverflowPrice); } set { SetValue(() => DetailOverflowPrice, value); } }

        /// <summary>
        /// 撤单状态：
        /// </summary>
        public string DetailOrderStatus { get { return GetValue(() => DetailOrderStatus); } set { SetValue(() => DetailOrderStatus, value); } }

        /// <summary>
        /// Text status kept apart from DetailOrderStatus; this class derives neither from the
        /// other.
        /// </summary>
        public string DetailObStatus { get { return GetValue(() => DetailObStatus); } set { SetValue(() => DetailObStatus, value); } }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string DetailCreateTime { get { return GetValue(() => DetailCreateTime); } set { SetValue(() => DetailCreateTime, value); } }
    }
}
