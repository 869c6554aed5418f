using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.Common.Control
{
    /// <summary>
    /// Search box over TSearchData: typed text lists the entries whose name contains it or whose
    /// pinyin initials start with it; picking one sets SelectedItem and raises SelectionChanged.
    /// </summary>
    public class AutoSearchUC : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<TSearchData>), typeof(AutoSearchUC), new PropertyMetadata(null));

        private readonly ComboBox _box = new ComboBox { IsEditable = true, IsTextSearchEnabled = false, DisplayMemberPath = "Name" };

        public AutoSearchUC()
        {
            Content = _box;
            _box.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => Filter()));
            _box.SelectionChanged += (s, e) =>
            {
                var item = _box.SelectedItem as TSearchData;
                if (item == null) return;
                SelectedItem = item;
                SelectionChanged?.Invoke(this, e);
            };
        }

        public IEnumerable<TSearchData> ItemsSource
        {
            get { return (IEnumerable<TSearchData>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public TSearchData SelectedItem { get; private set; }

        public event SelectionChangedEventHandler SelectionChanged;

        private void Filter()
        {
            string text = _box.Text;
            if (_box.SelectedItem is TSearchData chosen && chosen.Name == text)
                return;
            if (string.IsNullOrEmpty(text) || ItemsSource == null)
            {
                _box.ItemsSource = null;
                return;
            }
            string upper = text.ToUpperInvariant();
            _box.ItemsSource = ItemsSource.Where(d => (d.Name != null && d.Name.Contains(text))
                || (d.PinYinSpelling != null && d.PinYinSpelling.Any(p => p != null && p.StartsWith(upper)))).ToList();
            _box.IsDropDownOpen = true;
        }
    }
}
