/*
 * Shows the tick-by-tick trades of one chosen stock in a grid. Setting StockCodeKey clears the
 * list, cancels the snapshot subscription of the old code and subscribes to the new one. Each
 * published quote snapshot for that stock triggers a tick-list fetch, and the ticks not yet shown
 * are added at the top. The quote event fires off the UI thread, so every read of StockCodeKey and
 * every change to TickInfos goes through the Dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.DayTrade.Models;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.DayTrade.Controls
{
    /// <summary>
    /// TickDataGrid.xaml 的交互逻辑
    /// </summary>
    public partial class TickDataGrid : UserControl
    {
        public TickDataGrid()
        {
            InitializeComponent();
            TickInfos = new ObservableCollection<TickDataModel>();
            // The handler is attached here as well as on Loaded, so the grid can receive quotes
            // even if Loaded never fires.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            this.Loaded += (s, a) =>
            {
                // Removing before adding keeps exactly one registration after Loaded, even though
                // the constructor already attached the handler.
                QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
                QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            };
            this.Unloaded += (s, a) => QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
        }

        void QuoteAdapter_OnPublished(object d, QuoteSnapshot e)
        {
            string prodCode = null, marketCode = null;
            // StockCodeKey is a dependency property, so it is read on the UI thread and copied
            // into locals for the fetch below.
            this.Dispatcher.Invoke(() =>
            {
                // Snapshots of the other subscribed stocks come through the same event; the
                // chosen stock's ticks are compared with its own previous close only.
                if (this.StockCodeKey == null || this.StockCodeKey.ProdCode != e.ProdCode || this.StockCodeKey.MarketCode != e.MarketCode)
                    return;
                prodCode = this.StockCodeKey.ProdCode;
                marketCode = this.StockCodeKey.MarketCode;
            });
            // A null prodCode means no stock is chosen or the snapshot is another stock's, so no
            // tick list is fetched.
            if (prodCode == null)  return;
            // The callback may run after the user has picked another stock, so it checks the
            // captured codes against StockCodeKey again before touching the list.
            QuoteHelper.GetTickList(prodCode, marketCode, 0, 0, SearchDirection.Right, 0, (data) =>
            {
               try
               {
                   this.Dispatcher.Invoke(() =>
                   {
                       if (this.StockCodeKey == null || this.StockCodeKey.ProdCode != prodCode || this.StockCodeKey.MarketCode != marketCode)
                           return;
                       var price = e.PreClose;
                       // Only the first data.Count - TickInfos.Count entries count as new, and
                       // each is inserted at index 0, so data[0] ends on top. Example: 5 ticks
                       // with 2 shown gives i = 2, 1, 0. If the list is already as long as data,
                       // nothing is added.
                       for (int i = data.Count - this.TickInfos.Count - 1; i >= 0; i--)
                       {
                           var Time = data[i].Time;
                           // Padding to nine digits keeps a leading zero. For example, 93005123
                           // becomes 093005123, and the substrings below turn it into 09:30:05.
                           var time = Time.ToString().PadLeft(9, '0');
                           this.TickInfos.Insert(0, new TickDataModel()
                           {
                               Amount = Convert.ToInt32(data[i].Amount),
                               Price = data[i].Price,
                               Time = time.Substring(0, 2) + ":" + time.Substring(2, 2) + ":" + time.Substring(4, 2),
                               PriceCompare = data[i].Direction == DealDirection.Buy ? 0 : 1,
                               CloseCompare = price > data[i].Price ? -1 : (price == data[i].Price ? 0 : 1),
                           });
                       }
                       // Keeps the newest row in view after the inserts.
                       this.MainTableView.ScrollIntoView(0);
                   });
               }
               catch (QUABERIX.Adapter.Quote.QuoteAdapterException ex)
               {
                   // Only quote-adapter errors are caught and logged here; any other exception
                   // from the callback escapes.
                   LogHelper.LogException(ex, null);
               }
            });
           
        }

        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)GetValue(StockCodeProperty); }
            set { SetValue(StockCodeProperty, value); }
        }

        public ObservableCollection<TickDataModel> TickInfos
        {
            get { return (ObservableCollection<TickDataModel>)GetValue(TickInfosProperty); }
            set { SetValue(TickInfosProperty, value); }
        }

        public static readonly DependencyProperty StockCodeProperty =
            DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(TickDataGrid), new PropertyMetadata(new
                PropertyChangedCallback(GetStockCode)));

        public static readonly DependencyProperty TickInfosProperty =
            DependencyProperty.Register("TickInfos", typeof(ObservableCollection<TickDataModel>), typeof(TickDataGrid), new PropertyMetadata());


        #region 回调函数

        private static void GetStockCode(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as TickDataGrid;
            // A fresh empty collection makes the next fetch start from a count of zero, so the new
            // stock's full tick list is loaded.
            obj.TickInfos = new ObservableCollection<TickDataModel>();
            if (e.OldValue != null)
            {
                obj.UnSubcribe(e.OldValue as QuoteCode);
            }
            if (e.NewValue != null)
            {
                obj.Subcribe();
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="old"></param>
        public void UnSubcribe(QuoteCode old)
        {
            if (old == null)
            {
                return;
            }
            // The control itself is passed as the subscriber, matching the argument given to
            // SubscribeSnapshot.
            QuoteHelper.CancelSubscribeSnapshot(old, this);
        }

        /// <summary>
        /// 订阅报价
        /// </summary>
        public void Subcribe()
        {
            if (StockCodeKey == null)
            {
                return;
            }
            //订阅快照
            QuoteHelper.SubscribeSnapshot(StockCodeKey, this, SubscribeType.All);

        }

        #endregion
    }
}
