/*
 * A WPF user control that puts a stock-search combo box (MainComboBox) in front of a
 * PositionStockInfos collection, which it copies into SearchDataSource. Setting PositionStockInfos
 * detaches the handler from the previous collection and calls InitData, which empties or creates
 * SearchDataSource, copies every current item and subscribes to later changes. Add and Reset
 * notifications are then applied on the dispatcher thread, and SyncLockObj keeps the copying from
 * two callers apart. Typing raises InputTextDeleted when characters are removed and
 * InputTextCompleted when the text reaches MainComboBox.TextMaxLenth, and Enter copies the checked
 * item's StockCode into InnerText.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TORREBEX.WPF.Controls;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.DayTrade.Controls
{
    /// <summary>
    /// DayTradeStockSearcher.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeStockSearcher : UserControl
    {
        #region Event Members

        /// <summary>
        /// Raised by MainComboBox_TextChanged only when the text length equals
        /// MainComboBox.TextMaxLenth exactly, after the drop-down has been closed.
        /// </summary>
        public event TextChangedEventHandler InputTextCompleted;
        /// <summary>
        /// Raised when the first entry in the change list removed at least one character. It is
        /// checked before the length test, so one replacing edit can raise both this and
        /// InputTextCompleted.
        /// </summary>
        public event TextChangedEventHandler InputTextDeleted;

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty InnerTextProperty
            = DependencyProperty.Register("InnerText", typeof(string), typeof(DayTradeStockSearcher), new PropertyMetadata());

        public static readonly DependencyProperty InputAreaBackgroundProperty
            = DependencyProperty.Register("InputAreaBackground", typeof(SolidColorBrush), typeof(DayTradeStockSearcher), new PropertyMetadata());

        public static readonly DependencyProperty SelectedStockCodeProperty
            = DependencyProperty.Register("SelectedStockCode", typeof(string), typeof(DayTradeStockSearcher), new PropertyMetadata());

        public static readonly DependencyProperty SelectedStockNameProperty
            = DependencyProperty.Register("SelectedStockName", typeof(string), typeof(DayTradeStockSearcher), new PropertyMetadata());

        public static readonly DependencyProperty StockCodeKeyProperty
            = DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(DayTradeStockSearcher), new PropertyMetadata(StockCodeKeyChanged));

        /// <summary>
        /// Only a null StockCodeKey acts here: it clears the combo box selection. A non-null key
        /// leaves the selection as it is.
        /// </summary>
        private static void StockCodeKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DayTradeStockSearcher thisUC = d as DayTradeStockSearcher;
            if (e.NewValue == null)
            {
                thisUC.MainComboBox.SelectedItem = null;
            }
        }

        public static readonly DependencyProperty PositionStockInfosProperty
            = DependencyProperty.Register("PositionStockInfos", typeof(ObservableCollection<DayTradeStockInfo>), typeof(DayTradeStockSearcher), new PropertyMetadata(PositionStockInfoChanged));

        /// <summary>
        /// The handler is detached from the old collection before InitData subscribes to the new
        /// one, so a replaced collection no longer feeds SearchDataSource. A null new value still
        /// runs InitData, which empties SearchDataSource and subscribes to nothing.
        /// </summary>
        private static void PositionStockInfoChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            DayTradeStockSearcher daryTrade = dependencyObject as DayTradeStockSearcher;
            ObservableCollection<DayTradeStockInfo> oldInfos = e.OldValue as ObservableCollection<DayTradeStockInfo>;
            if (oldInfos != null)
            {
                oldInfos.CollectionChanged -= daryTrade.PositionStockInfosChanged;
            }
            daryTrade.InitData();
        }

        public static readonly DependencyProperty SotckNameVisibilityProperty
            = DependencyProperty.Register("SotckNameVisibility", typeof(Visibility), typeof(DayTradeStockSearcher), new PropertyMetadata(Visibility.Visible));

        public Visibility SotckNameVisibility
        {
            get { return (Visibility)GetValue(SotckNameVisibilityProperty); }
            set { SetValue(SotckNameVisibilityProperty, value); }
        }

        /// <summary>
        /// The setter is private. InitData creates this collection once, and later calls clear and
        /// refill that same instance instead of replacing it.
        /// </summary>
        public static readonly DependencyProperty SearchDataSourceProperty
            = DependencyProperty.Register("SearchDataSource", typeof(ObservableCollection<DayTradeStockInfo>), typeof(DayTradeStockSearcher), new PropertyMetadata());

        public ObservableCollection<DayTradeStockInfo> PositionStockInfos
        {
            get { return (ObservableCollection<DayTradeStockInfo>)GetValue(PositionStockInfosProperty); }
            set { SetValue(PositionStockInfosProperty, value); }
        }

        public string InnerText
        {
            get { return (string)GetValue(InnerTextProperty); }
            set { SetValue(InnerTextProperty, value); }
        }

        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)GetValue(StockCodeKeyProperty); }
            set { SetValue(StockCodeKeyProperty, value); }
        }

        /// <summary>
        /// 获取或设置所选择股票的代码
        /// </summary>
        public string SelectedStockCode
        {
            get { return (string)GetValue(SelectedStockCodeProperty); }
            set { SetValue(SelectedStockCodeProperty, value); }
        }

        /// <summary>
        /// 获取或设置所选择股票的名称
        /// </summary>
        public string SelectedStockName
        {
            get { return (string)GetValue(SelectedStockNameProperty); }
            set { SetValue(SelectedStockNameProperty, value); }
        }

        public ObservableCollection<DayTradeStockInfo> SearchDataSource
        {
            get { return (ObservableCollection<DayTradeStockInfo>)(GetValue(SearchDataSourceProperty)); }
            private set { SetValue(SearchDataSourceProperty, value); }
        }

        public SolidColorBrush InputAreaBackground
        {
            get { return (SolidColorBrush)GetValue(InputAreaBackgroundProperty); }
            set { SetValue(InputAreaBackgroundProperty, value); }
        }

        #endregion

        /// <summary>
        /// Held by both InitData and PositionStockInfosChanged, so a full rebuild and an
        /// incremental update do not interleave their changes to SearchDataSource.
        /// </summary>
        private readonly object SyncLockObj = new object();

        public DayTradeStockSearcher()
        {
            InitializeComponent();
            this.SetBinding(SelectedStockNameProperty, new Binding("") { ElementName = "" });
            this.SetBinding(SelectedStockCodeProperty, new Binding("") { ElementName = "" });
        }

        /// <summary>
        /// Example with TextMaxLenth 6: typing the sixth character gives length 6, closes the
        /// drop-down and raises InputTextCompleted. Lengths 1 to 5 return early, and a longer text
        /// passes the first test but raises nothing.
        /// </summary>
        private void MainComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.ToList()[0].RemovedLength > 0 && this.InputTextDeleted != null)
            {
                InputTextDeleted(sender, e);
            }

            if (MainComboBox.InnerText == string.Empty || MainComboBox.InnerText.Length < MainComboBox.TextMaxLenth)
            {
                return;
            }

            if (MainComboBox.InnerText.Length == MainComboBox.TextMaxLenth)
            {
                MainComboBox.IsDropDownOpen = false;
                if (this.InputTextCompleted != null)
                {
                    this.InputTextCompleted(sender, e);
                }
            }
        }

        /// <summary>
        /// Only Enter is handled. The test uses SelectedItem, but the value is read from
        /// CheckedItem, and nothing changes unless that is a DayTradeStockInfo.
        /// </summary>
        private void MainComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //1：  回车
            if (e.Key == Key.Return)
            {
                HsComboBox combo = sender as HsComboBox;
                if (combo != null && combo.SelectedItem != null)
                {
                    DayTradeStockInfo stockinfo = combo.CheckedItem as DayTradeStockInfo;
                    if (stockinfo != null)
                    {
                        this.InnerText = stockinfo.StockCode;
                    }
                }
            }
        }

        /// <summary>
        /// Clicking the surrounding border moves focus into the combo box. Marking the event
        /// handled stops the mouse-down from routing further.
        /// </summary>
        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.MainComboBox.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// Applies a change notification from PositionStockInfos to SearchDataSource. Add copies
        /// each new item. Reset empties the list. Other actions such as Remove, Replace or Move are
        /// ignored, so removed items stay in SearchDataSource.
        /// </summary>
        private void PositionStockInfosChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A notification raised on another thread is re-run synchronously on the UI thread and
            // this call returns, so the switch below always runs on the dispatcher thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => this.PositionStockInfosChanged(sender, e)));
                return;
            }
            lock (this.SyncLockObj)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (object obj in e.NewItems)
                        {
                            this.AddStockInfo(obj as DayTradeStockInfo);
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // This code already runs on the UI thread, so the Invoke executes Reset at
                        // once.
                        this.Dispatcher.Invoke(new Action(() => this.Reset()));
                        break;
                }
            }
        }

        /// <summary>
        /// Public and may be called again. Each call empties the existing SearchDataSource and
        /// refills it from the current PositionStockInfos.
        /// </summary>
        public void InitData()
        {
            lock (this.SyncLockObj)
            {
                if (this.SearchDataSource == null)
                {
                    this.SearchDataSource = new ObservableCollection<DayTradeStockInfo>();
                }
                else
                {
                    // When called from a background thread, this blocks until the UI thread has
                    // emptied the list and then continues with the copy.
                    this.Dispatcher.Invoke(new Action(() => this.Reset()));
                }

                if (this.PositionStockInfos == null)
                {
                    // With no source collection the list stays empty and no handler is attached.
                    return;
                }

                foreach (DayTradeStockInfo info in this.PositionStockInfos)
                {
                    this.AddStockInfo(info);
                }

                // Removing the handler first stops repeated calls from subscribing twice and
                // adding every item twice. Handlers on a previous collection are removed when the
                // property changes.
                this.PositionStockInfos.CollectionChanged -= PositionStockInfosChanged;
                this.PositionStockInfos.CollectionChanged += PositionStockInfosChanged;
            }
        }

        /// <summary>
        /// Adds one item through the dispatcher so that any binding to SearchDataSource sees the
        /// change on the UI thread. A null info is skipped, which includes items that failed the
        /// `as DayTradeStockInfo` cast in PositionStockInfosChanged.
        /// </summary>
        private void AddStockInfo(DayTradeStockInfo info)
        {
            //将绑定向UI线程转到，避免跨线程调用。
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.SearchDataSource != null && info != null)
                {
                    this.SearchDataSource.Add(info);
                }
            }));
        }

        /// <summary>
        /// Removes items one at a time from the front, which raises one Remove notification per
        /// item rather than a single Reset. Callers run it only after SearchDataSource has been
        /// created.
        /// </summary>
        private void Reset()
        {
            while (this.SearchDataSource.Count > 0)
            {
                this.SearchDataSource.Remove(this.SearchDataSource[0]);
            }
        }
    }
}
