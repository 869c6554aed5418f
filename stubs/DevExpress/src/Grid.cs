// Stand-in for DevExpress WPF (DevExpress.Xpf.Grid): GridControl built on WPF's DataGrid; the view holds the display options.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    public enum MultiSelectMode { None, Row, MultipleRow, Cell }
    public enum AutoGenerateColumnsMode { None, AddNew, KeepOld, RemoveOld }
    public enum EditorButtonShowMode { ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);
    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
    public delegate void FilterPopupEventHandler(object sender, FilterPopupEventArgs e);

    public class ItemsSourceChangedEventArgs : RoutedEventArgs
    {
        public ItemsSourceChangedEventArgs(object newItemsSource) { NewItemsSource = newItemsSource; }
        public object NewItemsSource { get; }
    }

    public class RowEventArgs : RoutedEventArgs
    {
        public RowEventArgs(object row) { Row = row; }
        public object Row { get; }
    }

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    /// <summary>Asks how two rows compare in a column whose SortMode is Custom; unhandled, their values are compared.</summary>
    public class CustomColumnSortEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public object Value1 { get; internal set; }
        public object Value2 { get; internal set; }
        public int? Result { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>Raised before a column's filter list opens; the handler may change the list.</summary>
    public class FilterPopupEventArgs : RoutedEventArgs
    {
        public FilterPopupEventArgs(ComboBoxEdit comboBoxEdit) { ComboBoxEdit = comboBoxEdit; }
        public ComboBoxEdit ComboBoxEdit { get; }
    }

    /// <summary>An entry of a column's filter list: the text that it shows and the value that it keeps.</summary>
    public class CustomComboBoxItem
    {
        internal static readonly object All = new object(), Blanks = new object(), NonBlanks = new object();
        internal CustomComboBoxItem(object displayValue, object editValue) { DisplayValue = displayValue; EditValue = editValue; }
        public object DisplayValue { get; }
        internal object EditValue { get; }
        internal static bool IsBlank(object value) => value == null || value is DBNull || Convert.ToString(value) == "";
    }

    public enum GridControlStringId { PopupFilterAll, PopupFilterBlanks, PopupFilterNonBlanks }

    /// <summary>Replaces the grid's built-in texts with those that PopulateStringTable adds, once set as Active.</summary>
    public abstract class GridControlLocalizer
    {
        static readonly Dictionary<GridControlStringId, string> Defaults = new Dictionary<GridControlStringId, string>
        {
            [GridControlStringId.PopupFilterAll] = "(All)", [GridControlStringId.PopupFilterBlanks] = "(Blanks)", [GridControlStringId.PopupFilterNonBlanks] = "(Non blanks)",
        };
        readonly Dictionary<GridControlStringId, string> table = new Dictionary<GridControlStringId, string>();

        protected GridControlLocalizer() { PopulateStringTable(); }

        public static GridControlLocalizer Active { get; set; }

        protected virtual void PopulateStringTable() { }
        protected void AddString(GridControlStringId id, string value) => table[id] = value;
        internal static string GetString(GridControlStringId id) => Active != null && Active.table.TryGetValue(id, out var text) ? text : Defaults[id];
    }

    /// <summary>Colours the cells of FieldName whose value equals Value1.</summary>
    public class FormatCondition
    {
        public string FieldName { get; set; }
        public object Value1 { get; set; }
        public string PredefinedFormatName { get; set; }

        internal bool Matches(object value) => value != null && Value1 != null && Convert.ToString(value) == Convert.ToString(Value1);
        bool Red => PredefinedFormatName == "LightRedFillWithDarkRedText";
        internal Brush Background => Red ? new SolidColorBrush(Color.FromRgb(0xFF, 0xC7, 0xCE)) : null;
        internal Brush Foreground => Red ? new SolidColorBrush(Color.FromRgb(0x9C, 0x00, 0x06)) : null;
    }

    /// <summary>The grid that a master row shows when expanded; the stand-in keeps it but draws no detail rows.</summary>
    [ContentProperty("DataControl")]
    public class DataControlDetailDescriptor
    {
        public DataControlBase DataControl { get; set; }
    }

    /// <summary>A row of the grid.</summary>
    public class RowControl : DataGridRow { }

    /// <summary>The header of a column; its DataContext and Column are the column. Where the view allows filtering it ends with the column's filter list.</summary>
    public class GridColumnHeader : ContentControl
    {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register(nameof(Column), typeof(GridColumn), typeof(GridColumnHeader));
        public GridColumn Column { get => (GridColumn)GetValue(ColumnProperty); set => SetValue(ColumnProperty, value); }

        internal GridColumnHeader(GridColumn column)
        {
            Column = column;
            DataContext = column;
            Style = column.HeaderStyle;
            HorizontalContentAlignment = column.HorizontalHeaderContentAlignment;
            var panel = new DockPanel();
            if (column.View?.AllowColumnFiltering != false && column.FieldName != null)
            {
                var filter = new ComboBoxEdit { Width = 16, Focusable = false, DisplayMemberPath = nameof(CustomComboBoxItem.DisplayValue) };
                filter.DropDownOpened += (s, e) =>
                {
                    var items = new List<object> { new CustomComboBoxItem(GridControlLocalizer.GetString(GridControlStringId.PopupFilterAll), CustomComboBoxItem.All),
                        new CustomComboBoxItem(GridControlLocalizer.GetString(GridControlStringId.PopupFilterBlanks), CustomComboBoxItem.Blanks),
                        new CustomComboBoxItem(GridControlLocalizer.GetString(GridControlStringId.PopupFilterNonBlanks), CustomComboBoxItem.NonBlanks) };
                    var values = column.Owner?.Rows?.Cast<object>().Select(r => GridControl.GetFieldValue(r, column.FieldName)).Where(v => !CustomComboBoxItem.IsBlank(v)).Distinct();
                    items.AddRange((values ?? Enumerable.Empty<object>()).OrderBy(v => v, GridControl.ValueComparer).Select(v => new CustomComboBoxItem(v, v)));
                    filter.ItemsSource = items;
                    column.View?.RaiseShowFilterPopup(new FilterPopupEventArgs(filter));
                };
                filter.SelectionChanged += (s, e) => { if (filter.SelectedItem is CustomComboBoxItem item) column.Owner?.FilterBy(column, item.EditValue); };
                DockPanel.SetDock(filter, Dock.Right);
                panel.Children.Add(filter);
            }
            panel.Children.Add(new ContentPresenter { Content = column.Header ?? column.FieldName });
            Content = panel;
        }
    }

    /// <summary>What a cell's template is bound to: Value is the cell's value.</summary>
    public class GridCellData : INotifyPropertyChanged
    {
        object value;
        public object Value { get => value; set { this.value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); } }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>Shows one cell of its Row with the column's template: the Value comes from the column's Binding, its FieldName, or is the row itself.</summary>
    public class LightweightCellEditor : ContentPresenter
    {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register(nameof(Column), typeof(GridColumn), typeof(LightweightCellEditor), new PropertyMetadata(null, (d, e) => ((LightweightCellEditor)d).Rebind()));
        public static readonly DependencyProperty RowProperty = DependencyProperty.Register(nameof(Row), typeof(object), typeof(LightweightCellEditor));
        internal static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(LightweightCellEditor), new PropertyMetadata(null, (d, e) => ((LightweightCellEditor)d).OnValueChanged()));
        /// <summary>The GridColumn that a DataGrid column shows.</summary>
        internal static readonly DependencyProperty SourceColumnProperty = DependencyProperty.RegisterAttached("SourceColumn", typeof(GridColumn), typeof(LightweightCellEditor));
        /// <summary>The cell's value, bound on the border around the editor, whose DataContext is the row.</summary>
        internal static readonly DependencyProperty CellValueProperty = DependencyProperty.RegisterAttached("CellValue", typeof(object), typeof(LightweightCellEditor));

        public GridColumn Column { get => (GridColumn)GetValue(ColumnProperty); set => SetValue(ColumnProperty, value); }
        public object Row { get => GetValue(RowProperty); set => SetValue(RowProperty, value); }

        /// <summary>A cell of the column: a border that reads the value from the row, around an editor that shows it.</summary>
        internal static DataTemplate CellTemplateFor(GridColumn column)
        {
            var cell = new FrameworkElementFactory(typeof(Border));
            cell.SetBinding(CellValueProperty, column.Binding ?? (column.FieldName != null ? new Binding(column.FieldName) : new Binding()));
            var editor = new FrameworkElementFactory(typeof(LightweightCellEditor));
            var border = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Border), 1);
            editor.SetBinding(ColumnProperty, new Binding { Path = new PropertyPath("Column.(0)", SourceColumnProperty), RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1) });
            editor.SetBinding(RowProperty, new Binding(nameof(DataContext)) { RelativeSource = border });
            editor.SetBinding(ValueProperty, new Binding { Path = new PropertyPath("(0)", CellValueProperty), RelativeSource = border });
            cell.AppendChild(editor);
            return new DataTemplate { VisualTree = cell };
        }

        void Rebind()
        {
            if (Column == null) return;
            Content = new GridCellData();
            ContentTemplate = Column.DisplayTemplate ?? Column.DefaultTemplate;
            OnValueChanged();
        }

        void OnValueChanged()
        {
            var value = GetValue(ValueProperty);
            if (Content is GridCellData data) data.Value = value;
            var condition = Column?.View?.FormatConditions.FirstOrDefault(c => c.FieldName == Column.FieldName && c.Matches(value));
            if (VisualTreeHelper.GetParent(this) is Border border) border.Background = condition?.Background;
            if (condition?.Foreground != null) TextElement.SetForeground(this, condition.Foreground); else ClearValue(TextElement.ForegroundProperty);
        }
    }

    /// <summary>Edits a SpinEditSettings column: at least MinValue, whole numbers unless IsFloatValue, Up and Down step by Increment.</summary>
    class SpinConverter : IValueConverter
    {
        readonly SpinEditSettings settings;
        public SpinConverter(SpinEditSettings settings) { this.settings = settings; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => System.Convert.ToString(value, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!decimal.TryParse(System.Convert.ToString(value, culture), NumberStyles.Number, culture, out var number)) return DependencyProperty.UnsetValue;
            number = Math.Max(settings.MinValue, settings.IsFloatValue ? number : Math.Round(number));
            return System.Convert.ChangeType(number, Nullable.GetUnderlyingType(targetType) ?? targetType, culture);
        }

        public void Step(object sender, KeyEventArgs e)
        {
            if ((e.Key != Key.Up && e.Key != Key.Down) || !(sender is TextBox box) || !decimal.TryParse(box.Text, out var number)) return;
            box.Text = Math.Max(settings.MinValue, number + (e.Key == Key.Up ? settings.Increment : -settings.Increment)).ToString(CultureInfo.CurrentCulture);
            e.Handled = true;
        }
    }

    public partial class GridColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register(nameof(HeaderStyle), typeof(Style), typeof(GridColumn), new PropertyMetadata(null, (d, e) => ((GridColumn)d).SyncHost()));
        public static readonly DependencyProperty SortOrderProperty = DependencyProperty.Register(nameof(SortOrder), typeof(ColumnSortOrder), typeof(GridColumn), new PropertyMetadata(ColumnSortOrder.None, (d, e) => ((GridColumn)d).Owner?.ApplySorting()));

        string fieldName;
        object header;
        int visibleIndex = -1;
        DataGridLength width = DataGridLength.Auto;
        HorizontalAlignment headerAlignment = HorizontalAlignment.Left;
        DataTemplate defaultTemplate;
        DataGridTemplateColumn host;

        public string FieldName { get => fieldName; set { fieldName = value; defaultTemplate = null; SyncHost(); } }
        public object Header { get => header; set { header = value; SyncHost(); } }
        public Style HeaderStyle { get => (Style)GetValue(HeaderStyleProperty); set => SetValue(HeaderStyleProperty, value); }
        public HorizontalAlignment HorizontalHeaderContentAlignment { get => headerAlignment; set { headerAlignment = value; SyncHost(); } }
        public DataGridLength Width { get => width; set { width = value; SyncHost(); } }
        public int VisibleIndex { get => visibleIndex; set { visibleIndex = value; Owner?.SyncColumns(); } }
        public ColumnSortOrder SortOrder { get => (ColumnSortOrder)GetValue(SortOrderProperty); set => SetValue(SortOrderProperty, value); }
        public ColumnSortMode SortMode { get; set; }
        /// <summary>Where the cell value comes from, relative to the row; FieldName is used when this is null.</summary>
        public BindingBase Binding { get; set; }
        public DataTemplate DisplayTemplate { get; set; }
        public BaseEditSettings EditSettings { get; set; }

        internal GridControl Owner { get; set; }
        internal TableView View => Owner?.View as TableView;
        internal string Key => FieldName ?? Name;

        internal DataTemplate DefaultTemplate
        {
            get
            {
                if (defaultTemplate != null) return defaultTemplate;
                var text = new FrameworkElementFactory(typeof(TextBlock));
                // A column with neither FieldName nor Binding shows its row only through a DisplayTemplate.
                if (FieldName != null || Binding != null) text.SetBinding(TextBlock.TextProperty, new Binding(nameof(GridCellData.Value)));
                text.SetValue(FrameworkElement.MarginProperty, new Thickness(3, 0, 3, 0));
                text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                text.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                return defaultTemplate = new DataTemplate { VisualTree = text };
            }
        }

        internal DataGridColumn Host
        {
            get
            {
                if (host != null) return host;
                host = new DataGridTemplateColumn();
                host.SetValue(LightweightCellEditor.SourceColumnProperty, this);
                SyncHost();
                return host;
            }
        }

        DataTemplate EditingTemplate()
        {
            if (FieldName == null) return null;
            var box = new FrameworkElementFactory(typeof(TextBox));
            var binding = new Binding(FieldName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
            if (EditSettings is SpinEditSettings spin)
            {
                var converter = new SpinConverter(spin);
                binding.Converter = converter;
                box.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(converter.Step));
            }
            box.SetBinding(TextBox.TextProperty, binding);
            return new DataTemplate { VisualTree = box };
        }

        internal void SyncHost()
        {
            if (host == null) return;
            host.Header = new GridColumnHeader(this);
            host.Width = Width;
            host.SortMemberPath = FieldName;
            host.IsReadOnly = FieldName == null;
            host.CellTemplate = LightweightCellEditor.CellTemplateFor(this);
            host.CellEditingTemplate = EditingTemplate();
        }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn> { }

    /// <summary>Holds the rows and the selection; shows them through its View.</summary>
    public abstract partial class DataControlBase : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnItemsSourceChanged(e.NewValue)));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).Inner.SelectedItem = e.NewValue));
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).Inner.SelectedItem = e.NewValue));
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(DataViewBase), typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnViewChanged((DataViewBase)e.OldValue, (DataViewBase)e.NewValue)));

        internal readonly InnerGrid Inner;
        readonly Dictionary<GridColumn, object> filters = new Dictionary<GridColumn, object>();

        protected DataControlBase()
        {
            Inner = new InnerGrid();
            Inner.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != Inner) return;
                SetCurrentValue(SelectedItemProperty, Inner.SelectedItem);
                SetCurrentValue(CurrentItemProperty, Inner.SelectedItem);
                if (View?.AllowScrollToFocusedRow == true && Inner.SelectedItem != null) Inner.ScrollIntoView(Inner.SelectedItem);
            };
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public DataViewBase View { get => (DataViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public MultiSelectMode SelectionMode { get => Inner.SelectionMode == DataGridSelectionMode.Extended ? MultiSelectMode.MultipleRow : MultiSelectMode.Row; set => Inner.SelectionMode = value == MultiSelectMode.MultipleRow ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single; }
        public bool AllowLiveDataShaping { get; set; }
        public bool EnableSmartColumnsGeneration { get; set; }
        public bool IsHeaderVisible { get; set; } = true;
        public bool AllowIndicatorExpandCollapse { get; set; } = true;

        public event ItemsSourceChangedEventHandler ItemsSourceChanged;

        /// <summary>The rows: ItemsSource itself, or the list of a DataTable or other list source.</summary>
        internal IEnumerable Rows => ItemsSource is IListSource source ? source.GetList() : ItemsSource as IEnumerable;

        protected virtual void OnItemsSourceChanged(object newValue)
        {
            Inner.ItemsSource = Rows;
            ItemsSourceChanged?.Invoke(this, new ItemsSourceChangedEventArgs(newValue));
        }

        void OnViewChanged(DataViewBase oldView, DataViewBase newView)
        {
            if (oldView != null) { oldView.Content = null; oldView.DataControl = null; }
            if (newView != null) { newView.DataControl = this; newView.Content = Inner; newView.Sync(); }
            Content = newView;
        }

        public void RefreshData() => Inner.Items.Refresh();

        /// <summary>Keeps the rows whose value in the column is blank, not blank, or equal to the value; All drops the column's filter.</summary>
        internal void FilterBy(GridColumn column, object value)
        {
            if (value == CustomComboBoxItem.All) filters.Remove(column); else filters[column] = value;
            var view = Inner.ItemsSource == null ? null : CollectionViewSource.GetDefaultView(Inner.ItemsSource);
            if (view == null || !view.CanFilter) return;
            view.Filter = filters.Count == 0 ? null : (row => filters.All(f =>
            {
                var v = GridControl.GetFieldValue(row, f.Key.FieldName);
                return f.Value == CustomComboBoxItem.Blanks ? CustomComboBoxItem.IsBlank(v) : f.Value == CustomComboBoxItem.NonBlanks ? !CustomComboBoxItem.IsBlank(v) : Equals(v, f.Value);
            }));
        }
    }

    [ContentProperty("Columns")]
    public class GridControl : DataControlBase
    {
        /// <summary>Orders values of one type by their own order, others by their text.</summary>
        internal static readonly IComparer<object> ValueComparer = Comparer<object>.Create((a, b) =>
            a is IComparable c && b != null && a.GetType() == b.GetType() ? c.CompareTo(b) : string.CompareOrdinal(Convert.ToString(a), Convert.ToString(b)));

        readonly HashSet<object> expanded = new HashSet<object>();

        public GridControl()
        {
            Columns.CollectionChanged += (s, e) => SyncColumns();
            View = new TableView();
            Inner.Sorting += (s, e) =>
            {
                e.Handled = true;
                var column = Columns.FirstOrDefault(c => c.Owner == this && c.Host == e.Column);
                if (column != null) SortBy(column, column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending);
            };
            Inner.LoadingRow += (s, e) => e.Row.DetailsVisibility = expanded.Contains(e.Row.Item) ? Visibility.Visible : Visibility.Collapsed;
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }
        public DataControlDetailDescriptor DetailDescriptor { get; set; }
        public int VisibleRowCount => Inner.Items.Count;

        public event CustomColumnSortEventHandler CustomColumnSort;

        internal void SyncColumns()
        {
            Inner.Columns.Clear();
            foreach (var column in Columns.OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex))
            {
                column.Owner = this;
                Inner.Columns.Add(column.Host);
            }
            View?.Sync();
            ApplySorting();
        }

        protected override void OnItemsSourceChanged(object newValue)
        {
            base.OnItemsSourceChanged(newValue);
            ApplySorting();
        }

        object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < Inner.Items.Count ? Inner.Items[rowHandle] : null;

        /// <summary>The handle (the position among the shown rows) of the first row whose field equals the value, or -1.</summary>
        public int FindRowByValue(string fieldName, object value)
        {
            for (int i = 0; i < Inner.Items.Count; i++)
                if (Equals(GetFieldValue(Inner.Items[i], fieldName), value)) return i;
            return -1;
        }

        /// <summary>Reads a field, or a dotted path of fields, of a row.</summary>
        internal static object GetFieldValue(object row, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName)) return row;
            foreach (var part in fieldName.Split('.'))
                row = row == null ? null : TypeDescriptor.GetProperties(row).Find(part, false)?.GetValue(row);
            return row;
        }

        public void SortBy(GridColumn column, ColumnSortOrder sortOrder)
        {
            foreach (var other in Columns.Where(c => c != column)) other.SortOrder = ColumnSortOrder.None;
            column.SortOrder = sortOrder;
        }

        public void ClearSorting()
        {
            foreach (var column in Columns) column.SortOrder = ColumnSortOrder.None;
        }

        /// <summary>Sorts the rows by the first column that has a SortOrder, through the source's default view.</summary>
        internal void ApplySorting()
        {
            var column = Columns.FirstOrDefault(c => c.SortOrder != ColumnSortOrder.None && c.FieldName != null);
            foreach (var c in Columns.Where(c => c.Owner == this))
                c.Host.SortDirection = c != column ? null : c.SortOrder == ColumnSortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            var view = Inner.ItemsSource == null ? null : CollectionViewSource.GetDefaultView(Inner.ItemsSource);
            if (view == null || !view.CanSort) return;
            using (view.DeferRefresh())
            {
                if (view is ListCollectionView list) list.CustomSort = null;
                view.SortDescriptions.Clear();
                if (column == null) return;
                if (column.SortMode == ColumnSortMode.Custom && view is ListCollectionView custom)
                    custom.CustomSort = new ColumnComparer(this, column);
                else
                    view.SortDescriptions.Add(new SortDescription(column.FieldName, column.SortOrder == ColumnSortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            }
        }

        class ColumnComparer : IComparer
        {
            readonly GridControl grid;
            readonly GridColumn column;
            public ColumnComparer(GridControl grid, GridColumn column) { this.grid = grid; this.column = column; }

            public int Compare(object x, object y)
            {
                var e = new CustomColumnSortEventArgs { Column = column, Value1 = GetFieldValue(x, column.FieldName), Value2 = GetFieldValue(y, column.FieldName) };
                grid.CustomColumnSort?.Invoke(grid, e);
                var result = e.Handled && e.Result.HasValue ? e.Result.Value : ValueComparer.Compare(e.Value1, e.Value2);
                return column.SortOrder == ColumnSortOrder.Descending ? -result : result;
            }
        }

        public void ExpandMasterRow(int rowHandle) => SetMasterRowExpanded(rowHandle, true);

        public void CollapseMasterRow(int rowHandle) => SetMasterRowExpanded(rowHandle, false);

        void SetMasterRowExpanded(int rowHandle, bool expand)
        {
            var row = GetRow(rowHandle);
            if (row == null) return;
            if (expand) expanded.Add(row); else expanded.Remove(row);
            if (Inner.ItemContainerGenerator.ContainerFromItem(row) is DataGridRow container)
                container.DetailsVisibility = expand ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Writes each column's width, position and sort order.</summary>
        public void SaveLayoutToXml(string path)
        {
            new XElement("Layout", Columns.Where(c => c.Owner == this).Select(c => new XElement("Column", new XAttribute("Key", c.Key ?? ""),
                new XAttribute("Width", c.Host.ActualWidth), new XAttribute("Index", c.Host.DisplayIndex), new XAttribute("Sort", c.SortOrder)))).Save(path);
        }

        public void RestoreLayoutFromXml(string path)
        {
            foreach (var element in XElement.Load(path).Elements("Column"))
            {
                var column = Columns.FirstOrDefault(c => c.Key == (string)element.Attribute("Key"));
                if (column == null) continue;
                column.Width = new DataGridLength((double)element.Attribute("Width"));
                column.VisibleIndex = (int)element.Attribute("Index");
                column.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), (string)element.Attribute("Sort"));
            }
        }
    }

    /// <summary>The DataGrid that a grid shows its rows with.</summary>
    internal class InnerGrid : DataGrid
    {
        public InnerGrid()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            SelectionUnit = DataGridSelectionUnit.FullRow;
            SelectionMode = DataGridSelectionMode.Single;
        }

        protected override DependencyObject GetContainerForItemOverride() => new RowControl();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Behaviours find the grid's scroller by this name.
            if (GetTemplateChild("DG_ScrollViewer") is ScrollViewer scroller) scroller.Name = "scr";
        }
    }

    public abstract class DataViewBase : ContentControl
    {
        public static readonly RoutedEvent RowDoubleClickEvent = EventManager.RegisterRoutedEvent("RowDoubleClick", RoutingStrategy.Direct, typeof(RowDoubleClickEventHandler), typeof(DataViewBase));

        bool allowEditing = true, showColumnHeaders = true, showHorizontalLines = true, showVerticalLines = true, allowColumnMoving = true;

        internal DataControlBase DataControl { get; set; }
        public bool AllowEditing { get => allowEditing; set { allowEditing = value; Sync(); } }
        public bool AllowColumnMoving { get => allowColumnMoving; set { allowColumnMoving = value; Sync(); } }
        public bool ShowColumnHeaders { get => showColumnHeaders; set { showColumnHeaders = value; Sync(); } }
        public bool ShowHorizontalLines { get => showHorizontalLines; set { showHorizontalLines = value; Sync(); } }
        public bool ShowVerticalLines { get => showVerticalLines; set { showVerticalLines = value; Sync(); } }
        public bool AllowColumnFiltering { get; set; } = true;
        public bool AllowScrollToFocusedRow { get; set; } = true;
        public bool AllowPerPixelScrolling { get; set; }
        public bool AllowCascadeUpdate { get; set; }
        public bool AllowConditionalFormatMenu { get; set; }
        public bool AllowGridMenu { get; set; } = true;
        public EditorButtonShowMode EditorButtonShowMode { get; set; }

        public event RowDoubleClickEventHandler RowDoubleClick { add => AddHandler(RowDoubleClickEvent, value); remove => RemoveHandler(RowDoubleClickEvent, value); }

        internal virtual void Sync()
        {
            var inner = DataControl?.Inner;
            if (inner == null) return;
            inner.IsReadOnly = !allowEditing;
            inner.CanUserReorderColumns = allowColumnMoving;
            inner.HeadersVisibility = showColumnHeaders ? DataGridHeadersVisibility.Column : DataGridHeadersVisibility.None;
            inner.GridLinesVisibility = showHorizontalLines ? (showVerticalLines ? DataGridGridLinesVisibility.All : DataGridGridLinesVisibility.Horizontal) : (showVerticalLines ? DataGridGridLinesVisibility.Vertical : DataGridGridLinesVisibility.None);
            VirtualizingPanel.SetScrollUnit(inner, AllowPerPixelScrolling ? ScrollUnit.Pixel : ScrollUnit.Item);
        }

        /// <summary>Scrolls the row with this handle (its position among the shown rows) into view.</summary>
        public void ScrollIntoView(int rowHandle)
        {
            var inner = DataControl?.Inner;
            if (inner != null && rowHandle >= 0 && rowHandle < inner.Items.Count) inner.ScrollIntoView(inner.Items[rowHandle]);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (DataControl != null && ItemsControl.ContainerFromElement(DataControl.Inner, e.OriginalSource as DependencyObject) is DataGridRow)
                RaiseEvent(new RowDoubleClickEventArgs(RowDoubleClickEvent, this));
        }
    }

    public abstract class GridViewBase : DataViewBase
    {
        public GridControl Grid => DataControl as GridControl;
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowTotalSummary { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool AutoWidth { get; set; }
    }

    public class TableView : GridViewBase
    {
        ScrollBarVisibility horizontalScrollbar = ScrollBarVisibility.Auto, verticalScrollbar = ScrollBarVisibility.Auto;

        public TableView()
        {
            FormatConditions.CollectionChanged += (s, e) => DataControl?.Inner.Items.Refresh();
        }

        public ObservableCollection<FormatCondition> FormatConditions { get; } = new ObservableCollection<FormatCondition>();
        public BarManagerActionCollection RowCellMenuCustomizations { get; } = new BarManagerActionCollection();
        public BarManagerActionCollection GridMenuCustomizations { get; } = new BarManagerActionCollection();
        public BarManagerActionCollection ColumnMenuCustomizations { get; } = new BarManagerActionCollection();
        public ScrollBarVisibility HorizontalScrollbarVisibility { get => horizontalScrollbar; set { horizontalScrollbar = value; Sync(); } }
        public ScrollBarVisibility VerticalScrollbarVisibility { get => verticalScrollbar; set { verticalScrollbar = value; Sync(); } }

        public event FilterPopupEventHandler ShowFilterPopup;

        internal void RaiseShowFilterPopup(FilterPopupEventArgs e) => ShowFilterPopup?.Invoke(this, e);

        internal override void Sync()
        {
            base.Sync();
            var inner = DataControl?.Inner;
            if (inner == null) return;
            inner.HorizontalScrollBarVisibility = horizontalScrollbar;
            inner.VerticalScrollBarVisibility = verticalScrollbar;
            foreach (var column in Grid?.Columns.Where(c => c.Owner == Grid) ?? Enumerable.Empty<GridColumn>())
            {
                column.SyncHost();
                if (AutoWidth && column.Width.IsAuto) column.Host.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
        }

        /// <summary>Sizes every column to its widest cell or header.</summary>
        public void BestFitColumns()
        {
            foreach (var column in Grid?.Columns.Where(c => c.Owner == Grid) ?? Enumerable.Empty<GridColumn>())
            {
                column.Host.Width = 0;
                column.Host.Width = DataGridLength.Auto;
            }
        }

        public void ExportToCsv(string filePath, DevExpress.XtraPrinting.CsvExportOptions options) => GridExport.Csv(this, filePath, options);
        public void ExportToXls(string filePath, DevExpress.XtraPrinting.XlsExportOptions options) => GridExport.Excel(this, filePath, options, false);
        public void ExportToXlsx(string filePath, DevExpress.XtraPrinting.XlsxExportOptions options) => GridExport.Excel(this, filePath, options, true);

        /// <summary>Where the view has no menu of its own: a header's menu holds the grid and column customizations, a row's the grid and row-cell ones.</summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            if (ContextMenu != null || !AllowGridMenu) return;
            var onHeader = (e.OriginalSource as DependencyObject)?.FindParent<DataGridColumnHeader>() != null;
            var items = GridMenuCustomizations.Concat(onHeader ? ColumnMenuCustomizations : RowCellMenuCustomizations).ToList();
            if (!items.OfType<BarItem>().Any()) return;
            var menu = new ContextMenu { PlacementTarget = this };
            foreach (var item in items.OfType<BarItem>()) menu.Items.Add(item.CreateMenuItem());
            menu.IsOpen = true;
            e.Handled = true;
        }
    }

    internal static class TreeHelper
    {
        public static T FindParent<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return element as T;
        }
    }
}
