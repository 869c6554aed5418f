/*
 * Models one row of the buy plan grid together with the detail entries under it. The constructor
 * creates an empty Details collection and sets OrderBalance to 0 before any caller touches the
 * row, and it assigns no other property. Every value is read and written through the BindableBase
 * GetValue and SetValue helpers, keyed by the property in the lambda.
 */
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 实时监控--"委托买入计划"数据网格
    /// </summary>
    public class QuareLioMonitorBuyDataModel : BindableBase
    {
        public QuareLioMonitorBuyDataModel()
        {
            // Created here so code can add detail entries to a new row at once without a null
            // check. Assigning Details later replaces the whole collection rather than its
            // contents.
            Details = new ObservableCollection<QuareLioMonitorBuyDataDetailModel>();
            // The remaining balance starts at 0, while TriPriceGap and OverflowPrice are left
            // unassigned by the constructor.
            OrderBalance = 0;
        }

        public ObservableCollection<QuareLioMonitorBuyDataDetailModel> Details { get { return GetValue(() => Details); } set { SetValue(() => Details, value); } }

        /// <summary>
        /// 选择:
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
        /// <summary>
        /// Id标识：
        /// </summary>
        public string Id { get { return GetValue(() => Id); } set { SetValue(() => Id, value); } }
        /// <summary>
        /// 股票代码：000001.SZ
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        /// <summary>
        /// 级别：
        /// </summary>
        public string LevelTypeInt { get { return GetValue(() => LevelTypeInt); } set { SetValue(() => LevelTypeInt, value); } }
        /// <summary>
        /// Kept as a second string beside LevelTypeInt. This class does not derive either one from
        /// the other, so the caller must set both.
        /// </summary>
        public string LevelType { get { return GetValue(() => LevelType); } set { SetValue(() => LevelType, value); } }

        /// <summary>
        /// 买入档位
        /// </summary>
        public string BuyBasic { get { return GetValue(() => BuyBasic); } set { SetValue(() => BuyBasic, value); } }
        /// <summary>
        /// 剩单量
        /// </summary>
        public double? OrderBalance { get { return GetValue(() => OrderBalance); } set { SetValue(() => OrderBalance, value); } }
        /// <summary>
        /// 三过价格差
        /// </summary>
        public double? TriPriceGap { get { return GetValue(() => TriPriceGap); } set { SetValue(() => TriPriceGap, value); } }
        /// <summary>
        /// 超价：0 ,
        /// </summary>
        public int? OverflowPrice { get { return GetValue(() => OverflowPrice); } set { SetValue(() => OverflowPrice, value); } }
        /// <summary>
        /// 撤单状态：00
        /// </summary>
        public string OrderStatus { get { return GetValue(() => OrderStatus); } set { SetValue(() => OrderStatus, value); } }
        /// <summary>
        /// 提示文本：
        /// </summary>
        public string ObStatus { get { return GetValue(() => ObStatus); } set { SetValue(() => ObStatus, value); } }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get { return GetValue(() => CreateTime); } set { SetValue(() => CreateTime, value); } }

    }
}
