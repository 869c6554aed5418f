/*
 * Models one monitored buy entry for display: a selection flag, the stock, level and buy settings,
 * order status, creation time and a collection of QuareLioMonitorBuyDataDetailModel rows. Every
 * property stores its value through the base class's GetValue and SetValue. Details is an
 * ObservableCollection, so adding or removing rows raises collection-change notifications. These
 * are separate from the property-change path, which runs only when the whole collection is
 * replaced.
 */
using System;
using System.Linq.Expressions;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Quantization.Models
{
    public class QuareLioMonitorBuyDataModel : BindableBase
    {
        /// <summary>
        /// Starts with an empty detail collection, so callers can add rows without a null check,
        /// and sets OrderBalance to 0 rather than leaving it null.
        /// </summary>
        public QuareLioMonitorBuyDataModel()
        {
            Details = new ObservableCollection<QuareLioMonitorBuyDataDetailModel>();
            OrderBalance = 0;
        }

        /// <summary>
        /// The setter accepts any collection, including null, which would undo the empty default
        /// set in the constructor.
        /// </summary>
        public ObservableCollection<QuareLioMonitorBuyDataDetailModel> Details
        {
            get { return GetValue(() => Details); }
            set { SetValue(() => Details, value); }
        }

        public Boolean IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        public String Id { get { return GetValue(() => Id); } set { SetValue(() => Id, value); } }
        public String StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        public String StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        /// <summary>
        /// LevelTypeInt is typed String and sits next to LevelType. The class keeps no link between
        /// the two.
        /// </summary>
        public String LevelTypeInt { get { return GetValue(() => LevelTypeInt); } set { SetValue(() => LevelTypeInt, value); } }
        public String LevelType { get { return GetValue(() => LevelType); } set { SetValue(() => LevelType, value); } }
        public String BuyBasic { get { return GetValue(() => BuyBasic); } set { SetValue(() => BuyBasic, value); } }
        public Double? OrderBalance { get { return GetValue(() => OrderBalance); } set { SetValue(() => OrderBalance, value); } }
        public Double? TriPriceGap { get { return GetValue(() => TriPriceGap); } set { SetValue(() => TriPriceGap, value); } }
        public Int32? OverflowPrice { get { return GetValue(() => OverflowPrice); } set { SetValue(() => OverflowPrice, value); } }
        public String OrderStatus { get { return GetValue(() => OrderStatus); } set { SetValue(() => OrderStatus, value); } }
        public String ObStatus { get { return GetValue(() => ObStatus); } set { SetValue(() => ObStatus, value); } }
        public String CreateTime { get { return GetValue(() => CreateTime); } set { SetValue(() => CreateTime, value); } }
    }
}
