using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote.Common.Model;
using QUABERIX.Core;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 报价表：模板里的 DataGrid（PART_DataGrid）按列布局列出调用者给的快照，
    /// 订阅这些代码，推送来的快照替换表中的行。
    /// </summary>
    public class QuaberixQuoteBoard : ComponentBase
    {
        public static readonly RoutedEvent RestoreDefaultClickedEvent = EventManager.RegisterRoutedEvent("RestoreDefaultClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuaberixQuoteBoard));
        public static readonly RoutedEvent StockClickedEvent = EventManager.RegisterRoutedEvent("StockClicked", RoutingStrategy.Bubble, typeof(QuaberixQuoteEventHandler), typeof(QuaberixQuoteBoard));
        public static readonly RoutedEvent StockDoubleClickedEvent = EventManager.RegisterRoutedEvent("StockDoubleClicked", RoutingStrategy.Bubble, typeof(QuaberixQuoteEventHandler), typeof(QuaberixQuoteBoard));

        public static readonly DependencyProperty MarketMenuItemKeyProperty = DependencyProperty.Register("MarketMenuItemKey", typeof(MarketMenuItemKey), typeof(QuaberixQuoteBoard),
            new PropertyMetadata(null, (d, e) => ((QuaberixQuoteBoard)d).OnMarketMenuItemKeyChanged()));

        private readonly ObservableCollection<QuoteSnapshot> _products = new ObservableCollection<QuoteSnapshot>();
        private QuaberixQuoteBoardLayout _layout;
        protected DataGrid DataGrid { get; private set; }

        static QuaberixQuoteBoard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteBoard), new FrameworkPropertyMetadata(typeof(QuaberixQuoteBoard)));
        }

        public event RoutedEventHandler RestoreDefaultClicked
        {
            add { AddHandler(RestoreDefaultClickedEvent, value); }
            remove { RemoveHandler(RestoreDefaultClickedEvent, value); }
        }

        public event QuaberixQuoteEventHandler StockClicked
        {
            add { AddHandler(StockClickedEvent, value); }
            remove { RemoveHandler(StockClickedEvent, value); }
        }

        public event QuaberixQuoteEventHandler StockDoubleClicked
        {
            add { AddHandler(StockDoubleClickedEvent, value); }
            remove { RemoveHandler(StockDoubleClickedEvent, value); }
        }

        /// <summary>所显示的板块；设置后从行情适配器取该板块的代码表。</summary>
        public MarketMenuItemKey MarketMenuItemKey
        {
            get { return (MarketMenuItemKey)GetValue(MarketMenuItemKeyProperty); }
            set { SetValue(MarketMenuItemKeyProperty, value); }
        }

        public ObservableCollection<QuoteSnapshot> Products { get { return _products; } }

        public DataGridColumn SortedColumn { get; set; }

        public override void OnApplyTemplate()
        {
            if (DataGrid != null)
            {
                DataGrid.MouseDoubleClick -= OnGridDoubleClick;
                DataGrid.SelectionChanged -= OnGridSelectionChanged;
                DataGrid.Sorting -= OnGridSorting;
            }
            DataGrid = GetTemplateChild("PART_DataGrid") as DataGrid;
            if (DataGrid != null)
            {
                DataGrid.AutoGenerateColumns = false;
                DataGrid.IsReadOnly = true;
                DataGrid.ItemsSource = _products;
                DataGrid.MouseDoubleClick += OnGridDoubleClick;
                DataGrid.SelectionChanged += OnGridSelectionChanged;
                DataGrid.Sorting += OnGridSorting;
                var restore = new MenuItem { Header = "恢复默认" };
                restore.Click += (s, e) => RaiseEvent(new RoutedEventArgs(RestoreDefaultClickedEvent, this));
                DataGrid.ContextMenu = new ContextMenu { Items = { restore } };
                CreateDataGridColumns(_layout ?? ComponentFieldsConfigOper.Instance.GetDefaultQuoteBoardLayout(null));
            }
            base.OnApplyTemplate();
        }

        /// <summary>按布局重建列，每列绑定快照的一个属性。</summary>
        public void CreateDataGridColumns(QuaberixQuoteBoardLayout layout)
        {
            _layout = layout;
            if (DataGrid == null || layout == null) return;
            DataGrid.Columns.Clear();
            foreach (var field in layout.Fields.Where(f => f != null && !string.IsNullOrEmpty(f.ID)))
            {
                var column = new DataGridTextColumn { Header = field.Name ?? field.ID, Binding = new Binding(field.ID), SortMemberPath = field.ID };
                if (field.Width > 0) column.Width = field.Width;
                DataGrid.Columns.Add(column);
            }
        }

        /// <summary>换上一组代码：列出并订阅它们，退订原有代码。</summary>
        public Task LoadProducts(IEnumerable<QuoteSnapshot> products)
        {
            var list = (products ?? Enumerable.Empty<QuoteSnapshot>()).Where(p => p != null).ToList();
            var adapter = QuaberixContext.QuoteAdapter;
            if (adapter != null)
            {
                adapter.CancelSubscribe(this);
            }
            _products.Clear();
            foreach (var product in list)
            {
                _products.Add(adapter == null ? product : adapter.GetSnapshotByCache(product.ProdCode, product.MarketCode) ?? product);
            }
            if (adapter != null && list.Count > 0)
            {
                adapter.Subscribe(list, this, true, OnSnapshot);
            }
            return Task.FromResult(0);
        }

        /// <summary>按一个字段排序，沿用当前排序列的方向（没有时升序）。</summary>
        public void Sort(string fieldName)
        {
            var direction = SortedColumn != null && SortedColumn.SortDirection.HasValue ? SortedColumn.SortDirection.Value : ListSortDirection.Ascending;
            SetSortDirectionAndSort(fieldName, direction);
        }

        public void SetSortDirectionAndSort(string fieldName, ListSortDirection direction)
        {
            if (string.IsNullOrEmpty(fieldName)) return;
            var property = typeof(QuoteSnapshot).GetProperty(fieldName);
            if (property == null) return;
            var sorted = (direction == ListSortDirection.Ascending
                ? _products.OrderBy(p => property.GetValue(p))
                : _products.OrderByDescending(p => property.GetValue(p))).ToList();
            _products.Clear();
            sorted.ForEach(_products.Add);
            if (DataGrid != null)
            {
                SortedColumn = DataGrid.Columns.FirstOrDefault(c => c.SortMemberPath == fieldName);
                if (SortedColumn != null) SortedColumn.SortDirection = direction;
            }
        }

        public void ScrollIntoView(string prodCode, string marketCode)
        {
            var item = _products.FirstOrDefault(p => p.ProdCode == prodCode && (string.IsNullOrEmpty(marketCode) || p.MarketCode == marketCode));
            if (item == null || DataGrid == null) return;
            DataGrid.SelectedItem = item;
            DataGrid.ScrollIntoView(item);
        }

        protected virtual void OnMarketMenuItemKeyChanged()
        {
            var key = MarketMenuItemKey;
            var adapter = QuaberixContext.QuoteAdapter;
            if (key == null || adapter == null || string.IsNullOrEmpty(key.MenuItemMarketCode)) return;
            var products = adapter.GetProductList(new QuoteCode(key.MenuItemBlockCode, key.MenuItemMarketCode));
            LoadProducts(products);
        }

        private Task OnSnapshot(QuoteSnapshot snapshot)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                for (int i = 0; i < _products.Count; i++)
                {
                    if (_products[i].ProdCode == snapshot.ProdCode && _products[i].MarketCode == snapshot.MarketCode)
                    {
                        _products[i] = snapshot;
                    }
                }
            }));
            return Task.FromResult(0);
        }

        private void OnGridSorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            var direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            SetSortDirectionAndSort(e.Column.SortMemberPath, direction);
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = DataGrid.SelectedItem as QuoteSnapshot;
            if (item != null) RaiseEvent(new QuaberixQuoteEventArgs(item, StockClickedEvent) { Type = "Click" });
        }

        private void OnGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = DataGrid.SelectedItem as QuoteSnapshot;
            if (item != null) RaiseEvent(new QuaberixQuoteEventArgs(item, StockDoubleClickedEvent) { Type = "DoubleClick" });
        }
    }

    /// <summary>
    /// T型报价：列出标的的期权合约，选中一行时发出认购与认沽合约。
    /// </summary>
    public class QuaberixQuoteTBoard : QuaberixQuoteBoard
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuaberixQuoteTBoard));

        public static readonly DependencyProperty UnderlyingStockCodeKeyProperty = DependencyProperty.Register("UnderlyingStockCodeKey", typeof(QuoteCode), typeof(QuaberixQuoteTBoard),
            new PropertyMetadata(null, (d, e) => ((QuaberixQuoteTBoard)d).LoadUnderlying()));

        static QuaberixQuoteTBoard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteTBoard), new FrameworkPropertyMetadata(typeof(QuaberixQuoteTBoard)));
        }

        public QuaberixQuoteTBoard()
        {
            StockClicked += (s, e) =>
            {
                var option = e.Product as QuoteSnapshot;
                if (option == null) return;
                var args = new QuaberixQuoteTBoardEventArgs(SelectionChangedEvent);
                var pair = Products.FirstOrDefault(p => p != option && p.ExercisePrice == option.ExercisePrice && p.ExpireDate == option.ExpireDate && p.CallPut != option.CallPut);
                bool call = string.Equals(option.CallPut, "C", StringComparison.OrdinalIgnoreCase) || option.CallPut == "1";
                args.COptionCode = call ? option : pair;
                args.POptionCode = call ? pair : option;
                RaiseEvent(args);
            };
        }

        public event RoutedEventHandler ComponentInitialized
        {
            add { ComponentContentInitialized += value; }
            remove { ComponentContentInitialized -= value; }
        }

        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public QuoteCode UnderlyingStockCodeKey
        {
            get { return (QuoteCode)GetValue(UnderlyingStockCodeKeyProperty); }
            set { SetValue(UnderlyingStockCodeKeyProperty, value); }
        }

        /// <summary>列出标的的衍生合约，按到期日与行权价排好。</summary>
        private void LoadUnderlying()
        {
            var code = UnderlyingStockCodeKey;
            var adapter = QuaberixContext.QuoteAdapter;
            if (code == null || adapter == null) return;
            var group = adapter.GetUnderlyingCode(new[] { code }).FirstOrDefault();
            var options = group == null || group.Codes == null ? new List<QuoteSnapshot>()
                : adapter.GetSnapshot(group.Codes).OrderBy(o => o.ExpireDate).ThenBy(o => o.ExercisePrice).ToList();
            LoadProducts(options);
        }
    }

    /// <summary>排行榜：按一个字段取一个市场的前若干名。</summary>
    public class QuaberixQuoteRanking : QuaberixQuoteBoard
    {
        static QuaberixQuoteRanking()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteRanking), new FrameworkPropertyMetadata(typeof(QuaberixQuoteRanking)));
        }

        public string MarketCode { get; set; }

        public string SortFieldName { get; set; } = "ChangePct";

        public int Count { get; set; } = 20;

        public SortType SortType { get; set; } = SortType.Desc;

        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
            var adapter = QuaberixContext.QuoteAdapter;
            if (adapter == null || string.IsNullOrEmpty(MarketCode)) return;
            LoadProducts(adapter.GetSortGroup(null, new List<string> { MarketCode }, SortFieldName, null, 0, Count, SortType));
        }
    }
}
