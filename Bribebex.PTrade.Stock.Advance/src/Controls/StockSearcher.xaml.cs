/*
 * Wraps the combo box named MainComboBox as a stock search box. Its suggestion list,
 * SearchDataSource, is built from whichever source collection was set last:
 * MajorShareholderStockInfos or ETFCodeInfos. Setting either property unsubscribes the old
 * collection, rebuilds SearchDataSource and copies in every current item. After that,
 * OnSourceInfosChanged appends later additions through AddSearchDataSourse on the dispatcher
 * thread. Deleting text, reaching the length limit and pressing Return raise InputTextDeleted and
 * InputTextCompleted for the host.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Controls
{
    /// <summary>
    /// StockSearcher.xaml 的交互逻辑
    /// </summary>
    public partial class StockSearcher : UserControl
    {
        #region 依赖属性

        public static readonly DependencyProperty InnerTextProperty =
            DependencyProperty.Register("InnerText", typeof(string), typeof(StockSearcher), new PropertyMetadata());

        public static readonly DependencyProperty InputAreaBackgroundProperty =
              DependencyProperty.Register("InputAreaBackground", typeof(SolidColorBrush), typeof(StockSearcher), new PropertyMetadata());

        public static readonly DependencyProperty SelectedStockCodeProperty =
            DependencyProperty.Register("SelectedStockCode", typeof(string), typeof(StockSearcher), new PropertyMetadata());

        public static readonly DependencyProperty SelectedStockNameProperty =
            DependencyProperty.Register("SelectedStockName", typeof(string), typeof(StockSearcher), new PropertyMetadata());

        /// <summary>
        /// Only a change to null does anything here: it clears MainComboBox's selection. A non-null
        /// key leaves the current selection untouched.
        /// </summary>
        public static readonly DependencyProperty StockCodeKeyProperty =
           DependencyProperty.Register("StockCodeKey", typeof(QuoteCode),
                typeof(StockSearcher),
               new PropertyMetadata((obj, args) =>
               {
                   if (args.NewValue == null)
                   {
                       (obj as StockSearcher).MainComboBox.SelectedItem = null;
                   }
               }));
        /// <summary>
        /// The old collection's handler is removed before the new one is wired up, so a replaced
        /// collection no longer feeds suggestions. Setting null still runs the rebuild, which
        /// leaves SearchDataSource empty.
        /// </summary>
        public static readonly DependencyProperty MajorShareholderStockInfosProperty =
           DependencyProperty.Register("MajorShareholderStockInfos", typeof(ObservableCollection<HoldingChangePlanInfo>),
               typeof(StockSearcher),
               new PropertyMetadata((obj,args)=> 
               {
                   if (obj == null)
                       return;

                   if (args.OldValue is INotifyCollectionChanged)
                       ((INotifyCollectionChanged)args.OldValue).CollectionChanged -= (obj as StockSearcher).OnSourceInfosChanged;
                   (obj as StockSearcher).InitMajorShareholderStockInfos();
               }));

        /// <summary>
        /// This shares SearchDataSource with MajorShareholderStockInfos, so setting either source
        /// discards the suggestions built from the other. A shareholder collection set earlier
        /// stays subscribed, though, and its later additions are still appended.
        /// </summary>
        public static readonly DependencyProperty ETFCodeInfosProperty =
          DependencyProperty.Register("ETFCodeInfos", typeof(ObservableCollection<ETFCodeQryResponse>),
              typeof(StockSearcher),
              new PropertyMetadata((obj, args) =>
              {
                  if (obj == null)
                      return;

                  if (args.OldValue is INotifyCollectionChanged)
                      ((INotifyCollectionChanged)args.OldValue).CollectionChanged -= (obj as StockSearcher).OnSourceInfosChanged;
                  (obj as StockSearcher).InitETFCodeInfos();
              }));

        /// <summary>
        /// Defaults to Visible when nothing sets it.
        /// </summary>
        public static readonly DependencyProperty SotckNameVisibilityProperty =
             DependencyProperty.Register("SotckNameVisibility", typeof(Visibility), typeof(StockSearcher),
                 new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Has no default value, so it stays null until one of the Init methods runs;
        /// AddSearchDataSourse skips items while it is null.
        /// </summary>
        public static readonly DependencyProperty SearchDataSourceProperty =
               DependencyProperty.Register("SearchDataSource", typeof(ObservableCollection<StockSearchInfo>), typeof(StockSearcher),
                new PropertyMetadata());


        #endregion



        #region 公共属性

        public event TextChangedEventHandler InputTextCompleted;
        /// <summary>
        /// Raised whenever the first text change removed characters, even if text was also
        /// inserted.
        /// </summary>
        public event TextChangedEventHandler InputTextDeleted;
        public Visibility SotckNameVisibility
        {
            get { return (Visibility)GetValue(SotckNameVisibilityProperty); }
            set { SetValue(SotckNameVisibilityProperty, value); }
        }

        public ObservableCollection<HoldingChangePlanInfo> MajorShareholderStockInfos
        {
            get { return (ObservableCollection<HoldingChangePlanInfo>)GetValue(MajorShareholderStockInfosProperty); }
            set { SetValue(MajorShareholderStockInfosProperty, value); }
        }

        public ObservableCollection<ETFCodeQryResponse> ETFCodeInfos
        {
            get { return (ObservableCollection<ETFCodeQryResponse>)GetValue(ETFCodeInfosProperty); }
            set { SetValue(ETFCodeInfosProperty, value); }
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

        public string SelectedStockCode
        {
            get { return (string)GetValue(SelectedStockCodeProperty); }
            set { SetValue(SelectedStockCodeProperty, value); }
        }


        public string SelectedStockName
        {
            get { return (string)GetValue(SelectedStockNameProperty); }
            set { SetValue(SelectedStockNameProperty, value); }
        }



        public ObservableCollection<StockSearchInfo> SearchDataSource
        {
            // The getter marshals to the control's thread so it can be read from worker threads.
            // The private setter does not marshal, so the Init methods must run on the control's
            // own thread.
            get { return this.Dispatcher.Invoke(new Func<ObservableCollection<StockSearchInfo>>(() => { return (ObservableCollection<StockSearchInfo>)GetValue(SearchDataSourceProperty); })); }

            private set { SetValue(SearchDataSourceProperty, value); }
        }



        public SolidColorBrush InputAreaBackground
        {
            get { return (SolidColorBrush)GetValue(InputAreaBackgroundProperty); }
            set { SetValue(InputAreaBackgroundProperty, value); }

        }


        #endregion

        /// <summary>
        /// Always replaces SearchDataSource with a fresh empty list first, so stale suggestions
        /// never survive a source change.
        /// </summary>
        public void InitMajorShareholderStockInfos()
        {
            SearchDataSource = new ObservableCollection<StockSearchInfo>();
            // Only Add actions are mirrored. Removed, replaced or reset items stay in the
            // suggestions. The property callback unsubscribes the replaced collection.
            if (this.MajorShareholderStockInfos == null)
                return;
            // The subscription is paired with the unsubscribe in the property callback. Calling
            // this method again without changing the property subscribes a second time, and every
            // later addition then appears twice.
            this.MajorShareholderStockInfos.CollectionChanged += OnSourceInfosChanged;

            foreach (var item in this.MajorShareholderStockInfos)
            {
                AddSearchDataSourse(item);
            }


        }

        public void InitETFCodeInfos()
        {
            SearchDataSource = new ObservableCollection<StockSearchInfo>();
            // Only Add actions are mirrored; the property callback unsubscribes the replaced
            // collection.
            if (this.ETFCodeInfos == null)
                return;
            this.ETFCodeInfos.CollectionChanged += OnSourceInfosChanged;

            foreach (var item in this.ETFCodeInfos)
            {
                AddSearchDataSourse(item);
            }
        }

        /// <summary>
        /// The handler is shared by both source properties, and each collection adds its own items
        /// through the same path.
        /// </summary>
        private void OnSourceInfosChanged(object m, NotifyCollectionChangedEventArgs n)
        {
            switch (n.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // A single notification can carry several new items, and each is mapped on its
                    // own.
                    foreach (var item in n.NewItems)
                    {
                        AddSearchDataSourse(item);
                    }

                    break;
            }
        }

        private void AddSearchDataSourse(Object info)
        {

            // The call is synchronous, so a collection changed on a worker thread waits until its
            // suggestion is added on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Null items are skipped, as are items of any type other than the two source
                // types.
                if (SearchDataSource != null && info!=null)
                {
                    if (info is HoldingChangePlanInfo)
                    {
                        SearchDataSource.Add(new StockSearchInfo() {
                            StockCode = (info as HoldingChangePlanInfo).StockCode,
                            StockName = (info as HoldingChangePlanInfo).StockName,
                            Acronymy = (info as HoldingChangePlanInfo).Acronymy  
                        });
                    }
                    else if (info is ETFCodeQryResponse)
                    {
                        // ETF entries carry only the fund code; StockName and Acronymy stay unset,
                        // so these suggestions show no name.
                        SearchDataSource.Add(new StockSearchInfo()
                        {
                            StockCode = (info as ETFCodeQryResponse).FundCode,
                            
                        });   
                    }              
                }
            }));
            
        }


        #region 按钮接口
        /// <summary>
        /// After InitializeComponent creates MainComboBox, SelectedStockName and SelectedStockCode
        /// are bound to its StockName and StockCode members. The bindings are one-way by default,
        /// and assigning either property directly replaces its binding.
        /// </summary>
        public StockSearcher()
        {
            InitializeComponent();


            //绑定股票名称
            SetBinding(SelectedStockNameProperty,
             new Binding("StockName")
             {
                 ElementName = "MainComboBox"
             });

            SetBinding(SelectedStockCodeProperty,
             new Binding("StockCode")
             {
                 ElementName = "MainComboBox"
             });

            
        }


        #endregion

        #region 内部事件
        /// <summary>
        /// If TextMaxLenth is 6, typing the sixth character closes the drop-down and raises
        /// InputTextCompleted. Deleting back to five characters raises only InputTextDeleted. Text
        /// longer than the limit raises neither event.
        /// </summary>
        void MainComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the first entry in Changes is inspected.
            if (e.Changes.ToList()[0].RemovedLength > 0)
            {
                InputTextDeleted?.Invoke(sender, e);
            }

            if (MainComboBox.InnerText == string.Empty || MainComboBox.InnerText.Length < MainComboBox.TextMaxLenth)
            {
                return;
            }
            else if (MainComboBox.InnerText.Length == MainComboBox.TextMaxLenth)
            {
                MainComboBox.IsDropDownOpen = false;
                InputTextCompleted?.Invoke(sender, e);
            }
        }


        /// <summary>
        /// Return raises InputTextCompleted whatever the text length, with null event args, so
        /// handlers must accept a null argument.
        /// </summary>
        void MainComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                InputTextCompleted?.Invoke(sender, null);
            }
        }

        /// <summary>
        /// Clicking the name area moves focus to the combo box. Marking the event handled stops the
        /// click from going any further.
        /// </summary>
        void NameBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MainComboBox.Focus();
            e.Handled = true;
        }
        #endregion
    }
}
