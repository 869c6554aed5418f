using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TORREBEX.WPF.Controls
{
    public class HsWindow : Window
    {
    }

    public class HsButton : Button
    {
    }

    public class HsCheckBox : CheckBox
    {
    }

    public class HsRadioButton : RadioButton
    {
    }

    public class HsDataGrid : DataGrid
    {
    }

    /// <summary>
    /// A date picker that keeps SelectedDate within MinValue and MaxValue.
    /// </summary>
    public class HsDatePicker : DatePicker
    {
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(DateTime?), typeof(HsDatePicker), new FrameworkPropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(DateTime?), typeof(HsDatePicker), new FrameworkPropertyMetadata(null, OnRangeChanged));

        static HsDatePicker()
        {
            SelectedDateProperty.OverrideMetadata(typeof(HsDatePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceSelectedDate));
        }

        /// <summary>The chosen date (the picker's SelectedDate).</summary>
        public DateTime? Value
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }

        public DateTime? MinValue
        {
            get { return (DateTime?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public DateTime? MaxValue
        {
            get { return (DateTime?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static object CoerceSelectedDate(DependencyObject d, object baseValue)
        {
            var picker = (HsDatePicker)d;
            var date = (DateTime?)baseValue;
            if (!date.HasValue)
                return null;
            if (picker.MinValue.HasValue && date.Value < picker.MinValue.Value)
                return picker.MinValue.Value;
            if (picker.MaxValue.HasValue && date.Value > picker.MaxValue.Value)
                return picker.MaxValue.Value;
            return date;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(SelectedDateProperty);
        }
    }

    public class HsListBox : ListBox
    {
    }

    public class HsTabControl : TabControl
    {
    }

    /// <summary>
    /// A button whose content opens a drop-down of its items.
    /// </summary>
    public class HsSplitButton : Button
    {
    }

    /// <summary>
    /// A list of expandable groups, each drawn by ItemTemplate.
    /// </summary>
    public class HsAccordion : ItemsControl
    {
    }

    /// <summary>
    /// A text box with an optional rounded frame and frame shadow.
    /// </summary>
    public class HsTextBox : TextBox
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(HsTextBox), new FrameworkPropertyMetadata(new CornerRadius(0)));

        public static readonly DependencyProperty BorderShadowVisibilityProperty =
            DependencyProperty.Register("BorderShadowVisibility", typeof(bool), typeof(HsTextBox), new FrameworkPropertyMetadata(true));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool BorderShadowVisibility
        {
            get { return (bool)GetValue(BorderShadowVisibilityProperty); }
            set { SetValue(BorderShadowVisibilityProperty, value); }
        }
    }

    /// <summary>
    /// A combo box that raises TextChanged when the text of its editable box changes.
    /// </summary>
    public class HsComboBox : ComboBox
    {
        public static readonly RoutedEvent TextChangedEvent = TextBoxBase.TextChangedEvent.AddOwner(typeof(HsComboBox));

        public static readonly DependencyProperty CheckedItemProperty =
            DependencyProperty.Register("CheckedItem", typeof(object), typeof(HsComboBox), new FrameworkPropertyMetadata(null));

        public HsComboBox()
        {
            AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler((s, e) =>
            {
                if (e.OriginalSource is ComboBoxItem container)
                    CheckedItem = ItemContainerGenerator.ItemFromContainer(container);
            }), true);
        }

        /// <summary>
        /// The item last highlighted in the drop-down, or else the one last selected.
        /// </summary>
        public object CheckedItem
        {
            get { return GetValue(CheckedItemProperty); }
            set { SetValue(CheckedItemProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            CheckedItem = SelectedItem;
        }

        /// <summary>
        /// The text typed in the editable box.
        /// </summary>
        public string InnerText => Text ?? string.Empty;

        /// <summary>
        /// The length of a full code, at which a searcher stops.
        /// </summary>
        public int TextMaxLenth { get; set; } = 6;

        public event TextChangedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }
    }

    /// <summary>
    /// The page of a main menu; MenuActived is raised when the menu shows the page.
    /// </summary>
    public class HsMenuBase : UserControl
    {
        public string MenuID { get; set; }

        public static readonly RoutedEvent MenuActivedEvent =
            EventManager.RegisterRoutedEvent("MenuActived", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HsMenuBase));

        public event RoutedEventHandler MenuActived
        {
            add { AddHandler(MenuActivedEvent, value); }
            remove { RemoveHandler(MenuActivedEvent, value); }
        }

        /// <summary>
        /// Called by the menu host when it shows (true) or leaves (false) the page.
        /// </summary>
        public void SetActived(bool actived)
        {
            if (actived)
                OnMenuActived(new RoutedEventArgs(MenuActivedEvent, this));
            else
                OnMenuDeactived(new RoutedEventArgs());
        }

        protected virtual void OnMenuActived(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        protected virtual void OnMenuDeactived(RoutedEventArgs e)
        {
        }
    }
}
