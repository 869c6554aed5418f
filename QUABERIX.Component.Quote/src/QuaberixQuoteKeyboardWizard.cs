using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 键盘精灵：输入框（PART_TextBox）里敲代码或名称，下拉列表（PART_ListBox）列出匹配的代码，
    /// 选中后发出 QuaberixQuoteKeyboardWizardSelected。
    /// </summary>
    public class QuaberixQuoteKeyboardWizard : ComponentBase
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(QuaberixQuoteKeyboardWizard),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((QuaberixQuoteKeyboardWizard)d).OnTextChanged()));

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(QuaberixQuoteKeyboardWizard), new PropertyMetadata(false));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(QuoteCode), typeof(QuaberixQuoteKeyboardWizard),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(TextChangedEventHandler), typeof(QuaberixQuoteKeyboardWizard));

        public static readonly RoutedEvent QuaberixQuoteKeyboardWizardSelectedEvent = EventManager.RegisterRoutedEvent("QuaberixQuoteKeyboardWizardSelected", RoutingStrategy.Bubble,
            typeof(QuaberixQuoteEventHandler), typeof(QuaberixQuoteKeyboardWizard));

        private readonly ObservableCollection<QuoteSnapshot> _candidates = new ObservableCollection<QuoteSnapshot>();
        private TextBox _textBox;
        private ListBox _listBox;
        private bool _selecting;

        static QuaberixQuoteKeyboardWizard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteKeyboardWizard), new FrameworkPropertyMetadata(typeof(QuaberixQuoteKeyboardWizard)));
        }

        public event TextChangedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public event QuaberixQuoteEventHandler QuaberixQuoteKeyboardWizardSelected
        {
            add { AddHandler(QuaberixQuoteKeyboardWizardSelectedEvent, value); }
            remove { RemoveHandler(QuaberixQuoteKeyboardWizardSelectedEvent, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public QuoteCode SelectedItem
        {
            get { return (QuoteCode)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>只在这些市场里查，空表示不限</summary>
        public IList<string> FilterMarketTypeCodes { get; set; }

        /// <summary>不列出这些市场的代码</summary>
        public IList<string> OutsideMarketTypeCodes { get; set; }

        public int MaxCount { get; set; } = 20;

        public ObservableCollection<QuoteSnapshot> Candidates { get { return _candidates; } }

        public override void OnApplyTemplate()
        {
            if (_textBox != null) _textBox.PreviewKeyDown -= OnTextBoxKeyDown;
            if (_listBox != null) _listBox.MouseLeftButtonUp -= OnListClicked;
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            _listBox = GetTemplateChild("PART_ListBox") as ListBox;
            if (_textBox != null) _textBox.PreviewKeyDown += OnTextBoxKeyDown;
            if (_listBox != null)
            {
                _listBox.ItemsSource = _candidates;
                _listBox.MouseLeftButtonUp += OnListClicked;
            }
            base.OnApplyTemplate();
        }

        public void FocusInput()
        {
            if (_textBox == null) return;
            _textBox.Focus();
            _textBox.CaretIndex = (_textBox.Text ?? string.Empty).Length;
        }

        protected virtual void OnQuaberixQuoteKeyboardWizardSelected(QuaberixQuoteEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>选中一个代码：收起列表、写回文字并发出选中事件。</summary>
        public void Select(QuoteCode item)
        {
            if (item == null) return;
            _selecting = true;
            try
            {
                SelectedItem = item;
                Text = item.ProdCode;
                IsExpanded = false;
            }
            finally
            {
                _selecting = false;
            }
            OnQuaberixQuoteKeyboardWizardSelected(new QuaberixQuoteEventArgs(item, QuaberixQuoteKeyboardWizardSelectedEvent) { Type = "Select" });
        }

        private void OnTextChanged()
        {
            RaiseEvent(new TextChangedEventArgs(TextChangedEvent, UndoAction.None));
            if (_selecting) return;
            _candidates.Clear();
            var found = KeyboardWizardHandler.Search(Text, MaxCount, FilterMarketTypeCodes != null && FilterMarketTypeCodes.Count > 0 ? FilterMarketTypeCodes : null)
                .Where(s => OutsideMarketTypeCodes == null || !OutsideMarketTypeCodes.Contains(s.MarketCode));
            foreach (var item in found) _candidates.Add(item);
            IsExpanded = _candidates.Count > 0;
            if (_listBox != null && _candidates.Count > 0) _listBox.SelectedIndex = 0;
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (_listBox == null) return;
            switch (e.Key)
            {
                case Key.Down:
                    if (_listBox.SelectedIndex < _candidates.Count - 1) _listBox.SelectedIndex++;
                    e.Handled = true;
                    break;
                case Key.Up:
                    if (_listBox.SelectedIndex > 0) _listBox.SelectedIndex--;
                    e.Handled = true;
                    break;
                case Key.Enter:
                    Select(_listBox.SelectedItem as QuoteCode);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    IsExpanded = false;
                    break;
            }
        }

        private void OnListClicked(object sender, MouseButtonEventArgs e)
        {
            Select(_listBox.SelectedItem as QuoteCode);
        }
    }

    /// <summary>
    /// 板块列表：列出板块菜单项，选中一项时发出 MenuItemSelected。
    /// </summary>
    public class QuaberixQuoteBlockList : ComponentBase
    {
        public static readonly RoutedEvent MenuItemSelectedEvent = EventManager.RegisterRoutedEvent("MenuItemSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuaberixQuoteBlockList));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<MarketMenuItemKey>), typeof(QuaberixQuoteBlockList),
            new PropertyMetadata(null, (d, e) => ((QuaberixQuoteBlockList)d).ApplyItems()));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(QuaberixQuoteBlockList),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private Selector _list;

        static QuaberixQuoteBlockList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteBlockList), new FrameworkPropertyMetadata(typeof(QuaberixQuoteBlockList)));
        }

        public event RoutedEventHandler MenuItemSelected
        {
            add { AddHandler(MenuItemSelectedEvent, value); }
            remove { RemoveHandler(MenuItemSelectedEvent, value); }
        }

        public IEnumerable<MarketMenuItemKey> ItemsSource
        {
            get { return (IEnumerable<MarketMenuItemKey>)GetValue(ItemsSourceProperty) ?? Enumerable.Empty<MarketMenuItemKey>(); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_list != null) _list.SelectionChanged -= OnSelectionChanged;
            _list = GetTemplateChild("PART_List") as Selector;
            if (_list != null) _list.SelectionChanged += OnSelectionChanged;
            ApplyItems();
            base.OnApplyTemplate();
        }

        /// <summary>列出一组板块：含给定名称的系统菜单项（没有时全部）。</summary>
        public void InitAllItemsSource(string menuName)
        {
            var all = ItemsSource.ToList();
            var match = all.Where(k => k.MenuItemName == menuName || k.MenuItemNode.Any(n => n.MenuItemName == menuName)).ToList();
            ItemsSource = match.Count > 0 ? match : all;
        }

        /// <summary>选中名称为 blockName、其下有 marketName 的一项。</summary>
        public void SelectMarketByName(string blockName, string marketName)
        {
            var items = ItemsSource.ToList();
            var block = items.FirstOrDefault(k => k.MenuItemName == blockName && (string.IsNullOrEmpty(marketName) || k.MenuItemNode.Any(n => n.MenuItemName == marketName)))
                ?? items.FirstOrDefault(k => k.MenuItemName == blockName);
            SelectedIndex = block == null ? -1 : items.IndexOf(block);
            if (block == null) return;
            var menu = block.MenuItemNode.FirstOrDefault(n => n.MenuItemName == marketName) ?? block;
            RaiseEvent(new MenuItemSelectedEventArgs(MenuItemSelectedEvent, menu));
        }

        private void ApplyItems()
        {
            if (_list == null) return;
            _list.ItemsSource = ItemsSource;
            _list.SetBinding(Selector.SelectedIndexProperty, new System.Windows.Data.Binding("SelectedIndex") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = _list.SelectedItem as MarketMenuItemKey;
            if (item != null) RaiseEvent(new MenuItemSelectedEventArgs(MenuItemSelectedEvent, item));
        }
    }

    /// <summary>
    /// 图表类型选择：列出 ChartTypeCollection，选中一项时发出 ChartTypeChanged。
    /// </summary>
    public class QuaberixQuoteChartTypeSelector : ComponentBase
    {
        public static readonly RoutedEvent ChartTypeChangedEvent = EventManager.RegisterRoutedEvent("ChartTypeChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuaberixQuoteChartTypeSelector));

        public static readonly DependencyProperty ChartTypeCollectionProperty = DependencyProperty.Register("ChartTypeCollection", typeof(ObservableCollection<StockChartType>), typeof(QuaberixQuoteChartTypeSelector),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register("ChartType", typeof(StockChartType), typeof(QuaberixQuoteChartTypeSelector),
            new FrameworkPropertyMetadata(StockChartType.Day, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((QuaberixQuoteChartTypeSelector)d).RaiseEvent(new RoutedEventArgs(ChartTypeChangedEvent, d))));

        static QuaberixQuoteChartTypeSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteChartTypeSelector), new FrameworkPropertyMetadata(typeof(QuaberixQuoteChartTypeSelector)));
        }

        public QuaberixQuoteChartTypeSelector()
        {
            ChartTypeCollection = new ObservableCollection<StockChartType>();
        }

        public event RoutedEventHandler ChartTypeChanged
        {
            add { AddHandler(ChartTypeChangedEvent, value); }
            remove { RemoveHandler(ChartTypeChangedEvent, value); }
        }

        public ObservableCollection<StockChartType> ChartTypeCollection
        {
            get { return (ObservableCollection<StockChartType>)GetValue(ChartTypeCollectionProperty); }
            set { SetValue(ChartTypeCollectionProperty, value); }
        }

        public StockChartType ChartType
        {
            get { return (StockChartType)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }
    }
}
