/*
 * Shows one side of the order book, either bid or offer levels, for a single security as a fixed
 * set of 5 or 10 rows, and overlays the user's own cancellable orders at each price. Setting
 * StockCodeKey blanks the rows and moves the snapshot subscription from the old code to the new
 * one through QuoteHelper. Loaded rebuilds blank rows and attaches OnSnapshotPublished_HandleQuote
 * to the adapter's shared OnPublished event. Each matching snapshot is turned into level rows on
 * the UI thread, sorted by the Ins order and copied into the existing row objects in place.
 * CacheEntrustInfos then recomputes the remaining buy and sell amounts per price from
 * EntrustInfosCache, but only in Hind mode, the mode that ShowMode also uses to pick the list's
 * item template.
 */
using TORREBEX.Plus;
using TORREBEX.WPF.Controls;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.DayTrade.Controls
{

    /// <summary>
    /// 报价列表
    /// </summary>
    public partial class QuoteListBox : UserControl
    {
        #region 字段

        /// <summary>
        /// 是否Level2
        /// </summary>
        private readonly bool IsLevel2;

        /// <summary>
        /// 挂单信息缓存
        /// </summary>
        public ObservableCollection<IEntrustQryResponse> EntrustInfosCache;

        #endregion
        #region 依赖属性

        #region 挂单信息

        /// <summary>
        /// 挂单信息
        /// </summary>
        public ObservableCollection<IEntrustQryResponse> EntrustInfos
        {
            get { return (ObservableCollection<IEntrustQryResponse>)GetValue(EntrustInfosProperty); }
            // Only assigning a different collection runs the callback below and rebuilds the
            // cache; adding or removing items in the same collection does not, because a
            // dependency property callback fires on value changes only.
            set { SetValue(EntrustInfosProperty, value); }
        }

        /// <summary>
        /// 挂单信息
        /// </summary>
        public static readonly DependencyProperty EntrustInfosProperty =
            DependencyProperty.Register("EntrustInfos", typeof(ObservableCollection<IEntrustQryResponse>), typeof(QuoteListBox), new PropertyMetadata((d, e) =>
            {
                // Keeps only the orders whose CanCancel is true, in a new EntrustInfosCache
                // instance. A null value gives an empty cache and skips CacheEntrustInfos, so
                // amounts already on the rows stay until the next snapshot's ClearData resets
                // them.
                var target = d as QuoteListBox;

                // The lock is taken on the cache instance that exists before the assignment below
                // replaces the field; the constructor creates one before InitializeComponent, so
                // an instance is present here.
                lock (target.EntrustInfosCache)
                {
                    //将可以撤单的委托缓存起来
                    target.EntrustInfosCache = e.NewValue == null
                       ? new ObservableCollection<IEntrustQryResponse>()
                       : new ObservableCollection<IEntrustQryResponse>((e.NewValue as IEnumerable<IEntrustQryResponse>).Where(i => i.CanCancel));

                    if (e.NewValue != null)
                    {
                        // Recomputes the own-order amounts against the prices the rows already
                        // hold, without waiting for the next snapshot; outside Hind mode this call
                        // returns at once.
                        target.CacheEntrustInfos();
                    }
                }
            }));

        #endregion

        #region 标记为最新价

        /// <summary>
        /// 标记为最新价
        /// </summary>
        public bool MarkIsLastPrice
        {
            get { return (bool)GetValue(MarkIsLastPriceProperty); }
            set { SetValue(MarkIsLastPriceProperty, value); }
        }

        /// <summary>
        /// 标记为最新价
        /// </summary>
        public static readonly DependencyProperty MarkIsLastPriceProperty =
            DependencyProperty.Register("MarkIsLastPrice", typeof(bool), typeof(QuoteListBox), new PropertyMetadata(false));

        #endregion

        #region 是否是买入方向

        /// <summary>
        /// 是否是买入方向
        /// </summary>
        public bool IsBuy
        {
            // No default is registered, so this is false until set: snapshots are read from
            // OfferInfos and ClearItemsSource marks rows with EntrustBS '2'.
            get { return (bool)GetValue(IsBuyProperty); }
            set { SetValue(IsBuyProperty, value); }
        }

        /// <summary>
        /// 是否是买入方向
        /// </summary>
        public static readonly DependencyProperty IsBuyProperty =
            DependencyProperty.Register("IsBuy", typeof(bool), typeof(QuoteListBox));

        #endregion

        #region 是否以正序显示

        /// <summary>
        /// 是否以正序显示
        /// </summary>
        public bool Ins
        {
            // Defaults to false, which makes rows count down. ClearItemsSource numbers them
            // count..1 and snapshot levels are sorted by descending Index. No change callback is
            // registered, so a new value takes effect at the next ClearItemsSource or snapshot.
            get { return (bool)GetValue(InsProperty); }
            set { SetValue(InsProperty, value); }
        }

        /// <summary>
        /// 是否以正序显示
        /// </summary>
        public static readonly DependencyProperty InsProperty =
            DependencyProperty.Register("Ins", typeof(bool), typeof(QuoteListBox));

        #endregion

        #region 是否显示2档行情

        /// <summary>
        /// 是否显示2档行情
        /// </summary>
        public bool EnableLevel2
        {
            // Defaults to true. Ten rows are built only when this is true and the adapter reports
            // quote level 2 for "SZ"; otherwise five rows are built.
            get { return (bool)GetValue(EnableLevel2Property); }
            set { SetValue(EnableLevel2Property, value); }
        }

        /// <summary>
        /// 是否显示2档行情
        /// </summary>
        public static readonly DependencyProperty EnableLevel2Property =
            DependencyProperty.Register("EnableLevel2", typeof(bool), typeof(QuoteListBox), new PropertyMetadata(true));

        #endregion

        #region 显示模式

        /// <summary>
        /// 显示模式
        /// </summary>
        public ShowMode ShowMode
        {
            get { return (ShowMode)GetValue(ShowModeProperty); }
            set { SetValue(ShowModeProperty, value); }
        }

        /// <summary>
        /// 显示模式
        /// </summary>
        public static readonly DependencyProperty ShowModeProperty =
            DependencyProperty.Register("ShowMode", typeof(ShowMode), typeof(QuoteListBox), new PropertyMetadata(ShowMode.Mini, (d, e) =>
            {
                // Maps each mode to an item template looked up by key in this control's resources;
                // a mode outside the three cases sets the template to null. WPF raises this
                // callback only when the value changes, so the default Mini is never applied
                // through this switch.
                var target = d as QuoteListBox;

                ShowMode newValue = (ShowMode)e.NewValue, oldValue = (ShowMode)e.OldValue;

                if (newValue == oldValue)
                {
                    return;
                }

                DataTemplate tempLate = null;
                switch (newValue)
                {
                    case ShowMode.Mini:
                    {
                        tempLate = target.FindResource("MiniListBoxItemTemplate") as DataTemplate;
                        break;
                    }
                    case ShowMode.Normal:
                    {
                        tempLate = target.FindResource("NormalListBoxItemTemplate") as DataTemplate;
                        break;
                    }
                    case ShowMode.Hind:
                    {
                        tempLate = target.FindResource("HindListBoxItemTemplate") as DataTemplate;
                        break;
                    }
                }

                target.MainListBox.ItemTemplate = tempLate;
            }));

        #endregion
        #region 证券编码

        /// <summary>
        /// 证券编码
        /// </summary>
        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)GetValue(StockCodeProperty); }
            set { SetValue(StockCodeProperty, value); }
        }

        /// <summary>
        /// 证券编码
        /// </summary>
        public static readonly DependencyProperty StockCodeProperty =
            DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(QuoteListBox), new PropertyMetadata((d, e) =>
            {
                // Order matters: rows are blanked first so the previous security's prices do not
                // stay visible, then the old code's subscription is cancelled, then Subcribe reads
                // StockCodeKey, which already holds the new value at this point.
                var target = d as QuoteListBox;
                target.ClearData();
                if(e.OldValue != null)
                {
                    target.UnSubcribe(e.OldValue as QuoteCode);
                }
                if(e.NewValue != null)
                {
                    target.Subcribe();
                }
            }));

        #endregion

        #region 明细项

        /// <summary>
        /// 明细项
        /// </summary>
        public ObservableCollection<QuoteLevelInfo> ItemsSource
        {
            get { return (ObservableCollection<QuoteLevelInfo>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// 明细项
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ObservableCollection<QuoteLevelInfo>), typeof(QuoteListBox), new PropertyMetadata((d, e) =>
            {
                // Setting ItemsSource to null rebuilds a fresh set of blank rows, so the property
                // does not stay null. The assignment inside ClearItemsSource re-enters this
                // callback with a non-null value, which does nothing.
                var target = d as QuoteListBox;

                if(e.NewValue == null)
                {
                    target.ClearItemsSource();
                }
            }));

        #endregion

        #region 鼠标热点色

        /// <summary>
        /// 鼠标热点色
        /// </summary>
        public SolidColorBrush MouseOverBackground
        {
            get { return (SolidColorBrush)GetValue(MouseOverBackgroundProperty); }
            set { SetValue(MouseOverBackgroundProperty, value); }
        }

        /// <summary>
        /// 鼠标热点色
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty =
            DependencyProperty.Register("MouseOverBackground", typeof(SolidColorBrush), typeof(QuoteListBox));

        #endregion

        #region 奇数行色

        /// <summary>
        /// 奇数行色
        /// </summary>
        public SolidColorBrush OddBackground
        {
            get { return (SolidColorBrush)GetValue(OddBackgroundProperty); }
            set { SetValue(OddBackgroundProperty, value); }
        }

        /// <summary>
        /// 奇数行色
        /// </summary>
        public static readonly DependencyProperty OddBackgroundProperty =
            DependencyProperty.Register("OddBackground", typeof(SolidColorBrush), typeof(QuoteListBox));

        #endregion

        #region 偶数行色

        /// <summary>
        /// 偶数行色
        /// </summary>
        public SolidColorBrush EvenBackground
        {
            get { return (SolidColorBrush)GetValue(EvenBackgroundProperty); }
            set { SetValue(EvenBackgroundProperty, value); }
        }

        /// <summary>
        /// 偶数行色
        /// </summary>
        public static readonly DependencyProperty EvenBackgroundProperty =
            DependencyProperty.Register("EvenBackground", typeof(SolidColorBrush), typeof(QuoteListBox));

        #endregion
        #region 索引色

        /// <summary>
        /// 索引色
        /// </summary>
        public SolidColorBrush IndexBackground
        {
            get { return (SolidColorBrush)GetValue(IndexBackgroundProperty); }
            set { SetValue(IndexBackgroundProperty, value); }
        }

        /// <summary>
        /// 索引色
        /// </summary>
        public static readonly DependencyProperty IndexBackgroundProperty =
            DependencyProperty.Register("IndexBackground", typeof(SolidColorBrush), typeof(QuoteListBox));

        #endregion

        #region 数量背景

        /// <summary>
        /// 数量背景
        /// </summary>
        public SolidColorBrush AmountBackground
        {
            get { return (SolidColorBrush)GetValue(AmountBackgroundProperty); }
            set { SetValue(AmountBackgroundProperty, value); }
        }

        /// <summary>
        /// 数量背景
        /// </summary>
        public static readonly DependencyProperty AmountBackgroundProperty =
            DependencyProperty.Register("AmountBackground", typeof(SolidColorBrush), typeof(QuoteListBox));

        #endregion

        #region 选中的控件

        /// <summary>
        /// 选中的控件
        /// </summary>
        public Control SelectedControl
        {
            get { return (Control)GetValue(SelectedControlProperty); }
            set { SetValue(SelectedControlProperty, value); }
        }

        /// <summary>
        /// 选中的控件
        /// </summary>
        public static readonly DependencyProperty SelectedControlProperty =
            DependencyProperty.Register("SelectedControl", typeof(Control), typeof(QuoteListBox));

        #endregion

        #region 卖入按钮左击命令

        /// <summary>
        /// 卖入按钮左击命令
        /// </summary>
        public ICommand SellButtonLeftClickCommand
        {
            get { return (ICommand)GetValue(SellButtonLeftClickCommandProperty); }
            set { SetValue(SellButtonLeftClickCommandProperty, value); }
        }

        /// <summary>
        /// 卖入按钮左击命令
        /// </summary>
        public static readonly DependencyProperty SellButtonLeftClickCommandProperty =
            DependencyProperty.Register("SellButtonLeftClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 卖入按钮右击命令

        /// <summary>
        /// 卖入按钮右击命令
        /// </summary>
        public ICommand SellButtonRightClickCommand
        {
            get { return (ICommand)GetValue(SellButtonRightClickCommandProperty); }
            set { SetValue(SellButtonRightClickCommandProperty, value); }
        }

        /// <summary>
        /// 卖入按钮右击命令
        /// </summary>
        public static readonly DependencyProperty SellButtonRightClickCommandProperty =
            DependencyProperty.Register("SellButtonRightClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 买入按钮左击命令

        /// <summary>
        /// 买入按钮左击命令
        /// </summary>
        public ICommand BuyButtonLeftClickCommand
        {
            get { return (ICommand)GetValue(BuyButtonLeftClickCommandProperty); }
            set { SetValue(BuyButtonLeftClickCommandProperty, value); }
        }

        /// <summary>
        /// 买入按钮左击命令
        /// </summary>
        public static readonly DependencyProperty BuyButtonLeftClickCommandProperty =
            DependencyProperty.Register("BuyButtonLeftClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 买入按钮右击命令

        /// <summary>
        /// 买入按钮右击命令
        /// </summary>
        public ICommand BuyButtonRightClickCommand
        {
            get { return (ICommand)GetValue(BuyButtonRightClickCommandProperty); }
            set { SetValue(BuyButtonRightClickCommandProperty, value); }
        }

        /// <summary>
        /// 买入按钮右击命令
        /// </summary>
        public static readonly DependencyProperty BuyButtonRightClickCommandProperty =
            DependencyProperty.Register("BuyButtonRightClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 买挂单数量点击命令

        /// <summary>
        /// 买挂单数量点击命令
        /// </summary>
        public ICommand EntrustBuyAmountClickCommand
        {
            get { return (ICommand)GetValue(EntrustBuyAmountClickCommandProperty); }
            set { SetValue(EntrustBuyAmountClickCommandProperty, value); }
        }

        /// <summary>
        /// 买挂单数量点击命令
        /// </summary>
        public static readonly DependencyProperty EntrustBuyAmountClickCommandProperty =
            DependencyProperty.Register("EntrustBuyAmountClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 卖挂单数量点击命令

        /// <summary>
        /// 卖挂单数量点击命令
        /// </summary>
        public ICommand EntrustSellAmountClickCommand
        {
            get { return (ICommand)GetValue(EntrustSellAmountClickCommandProperty); }
            set { SetValue(EntrustSellAmountClickCommandProperty, value); }
        }

        /// <summary>
        /// 卖挂单数量点击命令
        /// </summary>
        public static readonly DependencyProperty EntrustSellAmountClickCommandProperty =
            DependencyProperty.Register("EntrustSellAmountClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 方向按钮点击命令

        /// <summary>
        /// 方向按钮点击命令
        /// </summary>
        public ICommand DirectionButtonClickCommand
        {
            get { return (ICommand)GetValue(DirectionButtonClickCommandProperty); }
            set { SetValue(DirectionButtonClickCommandProperty, value); }
        }

        /// <summary>
        /// 方向按钮点击命令
        /// </summary>
        public static readonly DependencyProperty DirectionButtonClickCommandProperty =
            DependencyProperty.Register("DirectionButtonClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion
        #region 报价按钮鼠标左击命令

        /// <summary>
        /// 报价按钮鼠标左击命令
        /// </summary>
        public ICommand PriceButtonMouseLeftButtonClickCommand
        {
            get { return (ICommand)GetValue(PriceButtonMouseLeftButtonClickCommandProperty); }
            set { SetValue(PriceButtonMouseLeftButtonClickCommandProperty, value); }
        }

        /// <summary>
        /// 报价按钮鼠标左击命令
        /// </summary>
        public static readonly DependencyProperty PriceButtonMouseLeftButtonClickCommandProperty =
            DependencyProperty.Register("PriceButtonMouseLeftButtonClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 报价按钮鼠标右击命令

        /// <summary>
        /// 报价按钮鼠标右击命令
        /// </summary>
        public ICommand PriceButtonMouseRightButtonClickCommand
        {
            get { return (ICommand)GetValue(PriceButtonMouseRightButtonClickCommandProperty); }
            set { SetValue(PriceButtonMouseRightButtonClickCommandProperty, value); }
        }

        /// <summary>
        /// 报价按钮鼠标右击命令
        /// </summary>
        public static readonly DependencyProperty PriceButtonMouseRightButtonClickCommandProperty =
            DependencyProperty.Register("PriceButtonMouseRightButtonClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 报价按钮鼠标双击命令

        /// <summary>
        /// 报价按钮鼠标双击命令
        /// </summary>
        public ICommand PriceButtonMouseDoubleClickCommand
        {
            get { return (ICommand)GetValue(PriceButtonMouseDoubleClickCommandProperty); }
            set { SetValue(PriceButtonMouseDoubleClickCommandProperty, value); }
        }

        /// <summary>
        /// 报价按钮鼠标双击命令
        /// </summary>
        public static readonly DependencyProperty PriceButtonMouseDoubleClickCommandProperty =
            DependencyProperty.Register("PriceButtonMouseDoubleClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 数量按钮鼠标左击命令


        /// <summary>
        /// 数量按钮鼠标左击命令
        /// </summary>
        public ICommand AmountButtonMouseLeftButtonClickCommand
        {
            get { return (ICommand)GetValue(AmountButtonMouseLeftButtonClickCommandProperty); }
            set { SetValue(AmountButtonMouseLeftButtonClickCommandProperty, value); }
        }

        /// <summary>
        /// 数量按钮鼠标左击命令
        /// </summary>
        public static readonly DependencyProperty AmountButtonMouseLeftButtonClickCommandProperty =
            DependencyProperty.Register("AmountButtonMouseLeftButtonClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 数量按钮鼠标右击命令

        /// <summary>
        /// 数量按钮鼠标右击命令
        /// </summary>
        public ICommand AmountButtonMouseRightButtonClickCommand
        {
            get { return (ICommand)GetValue(AmountButtonMouseRightButtonClickCommandProperty); }
            set { SetValue(AmountButtonMouseRightButtonClickCommandProperty, value); }
        }

        /// <summary>
        /// 数量按钮鼠标右击命令
        /// </summary>
        public static readonly DependencyProperty AmountButtonMouseRightButtonClickCommandProperty =
            DependencyProperty.Register("AmountButtonMouseRightButtonClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 数量按钮鼠标双击命令

        /// <summary>
        /// 数量按钮鼠标双击命令
        /// </summary>
        public ICommand AmountButtonMouseDoubleClickCommand
        {
            get { return (ICommand)GetValue(AmountButtonMouseDoubleClickCommandProperty); }
            set { SetValue(AmountButtonMouseDoubleClickCommandProperty, value); }
        }

        /// <summary>
        /// 数量按钮鼠标双击命令
        /// </summary>
        public static readonly DependencyProperty AmountButtonMouseDoubleClickCommandProperty =
            DependencyProperty.Register("AmountButtonMouseDoubleClickCommand", typeof(ICommand), typeof(QuoteListBox));

        #endregion

        #region 价格精度

        /// <summary>
        /// 价格精度
        /// </summary>
        public int PricePrecision
        {
            get { return (int)GetValue(PricePrecisionProperty); }
            set { SetValue(PricePrecisionProperty, value); }
        }

        /// <summary>
        /// 价格精度
        /// </summary>
        public static readonly DependencyProperty PricePrecisionProperty =
            DependencyProperty.Register("PricePrecision", typeof(int), typeof(QuoteListBox), new PropertyMetadata(2));


        #endregion
         
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuoteListBox()
        {
            // Created before InitializeComponent so that the EntrustInfos callback, which locks
            // this field, has an instance even if that property is set while the markup loads.
            EntrustInfosCache = new ObservableCollection<IEntrustQryResponse>();
            InitializeComponent();
            // Queried once for the market code "SZ" and kept for the control's lifetime; when the
            // level is 2, ClearItemsSource may build ten rows.
            IsLevel2 = QuaberixContext.QuoteAdapter.GetQuoteLevel("SZ") == 2;

            this.Loaded += (d, e) =>
            {
                // Rows are rebuilt on every load, so their count, Index order and EntrustBS follow
                // the IsLevel2, EnableLevel2, Ins and IsBuy values in force at that moment.
                ClearItemsSource();

                //订阅快照
                QuaberixContext.QuoteAdapter.OnPublished -= OnSnapshotPublished_HandleQuote;
                // Removing before adding keeps exactly one handler attached even if Loaded is
                // raised more than once.
                QuaberixContext.QuoteAdapter.OnPublished += OnSnapshotPublished_HandleQuote;
            };

            this.Unloaded += (d, e) =>
            {
                // Detaching here stops snapshots from reaching a control that has left the visual
                // tree; the next Loaded attaches the handler again.
                QuaberixContext.QuoteAdapter.OnPublished -= OnSnapshotPublished_HandleQuote;
            };
            
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// 处理快照推送
        /// </summary>
        /// <param name="e"></param>
        private void OnSnapshotPublished_HandleQuote(object d, QuoteSnapshot e)
        {
            var snapshot = e;

            // PreClose is the reference price for PriceCompare on every level of this snapshot.
            var prePrice = snapshot.PreClose;

            // Invoke runs the body synchronously on the control's UI thread, so the publishing
            // thread waits until the rows are updated; the dependency properties read below must
            // be accessed on that thread.
            this.Dispatcher.Invoke(() =>
            {
                // The adapter publishes every subscribed security's snapshot through the shared
                // event, so only the snapshot of this control's own code and market is shown.
                if (StockCodeKey == null || StockCodeKey.ProdCode != snapshot.ProdCode || StockCodeKey.MarketCode != snapshot.MarketCode)
                {
                    return;
                }
                // The buy side reads bid levels and the sell side reads offer levels; the level
                // list is then built from whichever side was chosen.
                List<BidOfferInfo> rows = IsBuy ? snapshot.BidInfos : snapshot.OfferInfos;
                var items = new List<QuoteLevelInfo>();
                foreach (var i in rows)
                {
                    // Trace for a level with No 0, Price 10.05 and PreClose 10.00: Index becomes 1
                    // and PriceCompare 1. At 9.98 PriceCompare would be -1, and at 10.00 it would
                    // be 0. A price of 0 marks an empty level, giving a null Price and
                    // PriceCompare 0. IsLastPrice needs a positive LastPrice, so an empty level is
                    // never marked. Convert.ToInt32 throws OverflowException for an amount outside
                    // the Int32 range.
                    items.Add(new QuoteLevelInfo
                    {
                        Price = i.Price == 0 ? null : i.Price,
                        Amount = Convert.ToInt32(i.Amount),
                        Index = i.No + 1,
                        PriceCompare = i.Price == 0 ? 0 : i.Price > prePrice ? 1 : prePrice == i.Price ? 0 : -1,
                        StockCode = snapshot.ProdCode,
                        StockName = snapshot.Name,
                        IsLastPrice = snapshot.LastPrice > 0 && snapshot.LastPrice == i.Price
                    });
                }
                //排序
                if (Ins)
                {
                    // Ascending Index puts level 1 first; the else branch puts the deepest level
                    // first.
                    items = items.OrderBy(i => i.Index).ToList();
                }
                else
                {
                    items = items.OrderByDescending(i => i.Index).ToList();
                }
                // The row collection stays locked for the whole rewrite. CacheEntrustInfos, called
                // after this block, takes the same lock and refills the order amounts that
                // ClearData wipes here.
                lock (ItemsSource)
                {
                    // Every row is blanked first, so rows beyond the levels present in this
                    // snapshot stay empty instead of keeping old values; ClearData does not reset
                    // Index.
                    ClearData();
                    var len = items.Count;
                    var lenThis = ItemsSource.Count;
                    // At most min(len, lenThis) rows are written. Levels beyond the row count are
                    // dropped, e.g. levels 6 to 10 when only five rows exist.
                    for (int i = 0; i < len; i++)
                    {
                        if (i >= lenThis)
                        {
                            break;
                        }
                        // Without Ins, both the row position and the item position count from the
                        // end, so level 1 always lands in the last row. Example with lenThis 5 and
                        // len 3, items sorted 3,2,1: i=0 writes items[2] (level 1) to row 4, i=2
                        // writes items[0] (level 3) to row 2, and rows 0 and 1 stay blank. With
                        // Ins, row i simply receives items[i].
                        int idex = Ins ? i : lenThis - i - 1;
                        int itemsIndex = Ins ? i : len - i - 1;
                        // Existing row objects are updated field by field; neither the collection
                        // instance nor its count changes here.
                        ItemsSource[idex].Index = items[itemsIndex].Index;
                        ItemsSource[idex].Amount = items[itemsIndex].Amount;
                        ItemsSource[idex].Price = items[itemsIndex].Price;
                        ItemsSource[idex].PriceCompare = items[itemsIndex].PriceCompare;
                        ItemsSource[idex].IsLastPrice = items[itemsIndex].IsLastPrice;
                    }
                }

                //设置同挂价买卖数量
                CacheEntrustInfos();
            });


        }

        private void SelectedButton_Click(object d, RoutedEventArgs e)
        {
            // The as cast gives null for a sender that is not an HsButton, which clears
            // SelectedControl.
            SelectedControl = d as HsButton;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 处理同挂单买卖数量
        /// </summary>
        private void CacheEntrustInfos()
        {
            // Order amounts are only filled in Hind mode. In the other modes, rows keep whatever
            // EntrustBuyAmount and EntrustSellAmount they hold, and ClearData sets both to null on
            // every snapshot.
            if (ShowMode != ShowMode.Hind)
            {
                return;
            }

            if (EntrustInfosCache == null || ItemsSource == null)
            {
                return;
            }

            IEnumerable<IEntrustQryResponse> bsItem;
            IEnumerable<IEntrustQryResponse> ssItem;

            // Both sides are copied into lists while the cache lock is held, so the per-row sums
            // below run on stable copies without keeping that lock. EntrustBS '1' feeds the buy
            // amount and '2' the sell amount; CanCancel is checked again although the cache is
            // already filtered on it when assigned.
            lock (EntrustInfosCache)
            {
                bsItem = EntrustInfosCache.Where(i => i.CanCancel && i.EntrustBS == '1').ToList();
                ssItem = EntrustInfosCache.Where(i => i.CanCancel && i.EntrustBS == '2').ToList();
            }
            lock (ItemsSource)
            {
                foreach (var i in ItemsSource)
                {

                    // Empty levels with a null Price are skipped and keep their current amounts.
                    if (i.Price != null)
                    {

                        // The row price is a decimal while EntrustPrice is compared as a double,
                        // and the match below is exact equality on that double.
                        double price = Convert.ToDouble((decimal)i.Price);

                        // Sums the unfilled part of each order at this price. Example: two buy
                        // orders at 10.05, one of 500 with 200 filled and one of 300 with none
                        // filled, give 300 + 300 = 600.
                        int bs = bsItem.Where(e => e.EntrustPrice == price).Sum(s => s.EntrustAmount - s.BusinessAmount);

                        // A total of zero or less becomes null rather than 0; the sell total below
                        // follows the same rule.
                        i.EntrustBuyAmount = bs <= 0 ? null : bs;

                        var ss = ssItem.Where(e => e.EntrustPrice == price).Sum(s => s.EntrustAmount - s.BusinessAmount);

                        i.EntrustSellAmount = ss <= 0 ? null : ss;
                    }

                }
            }
        }

        /// <summary>
        /// 清除ItemSource的数据
        /// </summary>
        private void ClearItemsSource()
        {
            // A new collection replaces the old one rather than clearing it, so anything still
            // holding the previous instance keeps the old rows.
            this.ItemsSource = new ObservableCollection<QuoteLevelInfo>();
            // Ten rows are built when both IsLevel2 and EnableLevel2 are true; otherwise five.
            int count = IsLevel2 && EnableLevel2 ? 10 : 5;
            for (int j = 0; j < count; j++)
            {
                // Index runs 1..count with Ins, or count..1 without it (5,4,3,2,1 for five rows).
                // Price is left unset, so every new row starts as an empty level.
                this.ItemsSource.Add(new QuoteLevelInfo
                {
                    Index = Ins ? j + 1 : count - j,
                    EntrustBS = IsBuy ? '1' : '2'
                });
            }
        }

        /// <summary>
        /// Blanks prices, amounts and flags in place but leaves Index and EntrustBS, so the row
        /// layout survives; does nothing when no rows exist.
        /// </summary>
        private void ClearData()
        {
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                item.Amount = 0;
                item.Price = null;
                item.IsLastPrice = false;
                item.PriceCompare = 0;
                item.EntrustBuyAmount = null;
                item.EntrustSellAmount = null;
            }
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="old"></param>
        public void UnSubcribe(QuoteCode old)
        {
            // Passes this control together with the old code to QuoteHelper; a null code is
            // ignored.
            if (old == null)
                return;
            QuoteHelper.CancelSubscribeSnapshot(old, this);
        }

        /// <summary>
        /// 订阅
        /// </summary>
        public void Subcribe()
        {
            // Subscribes the current StockCodeKey together with this control, and a null code
            // subscribes nothing. Snapshots still reach the handler only while it is attached to
            // OnPublished, between Loaded and Unloaded.
            if (StockCodeKey != null)
                QuoteHelper.SubscribeSnapshot(this.StockCodeKey, this);
        }

        #endregion
    }
}
