// Stand-in for DevExpress WPF (DevExpress.Xpf.Bars): the items that a grid view adds to its context menus.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
    public interface IBarManagerControllerAction { }

    public class BarManagerActionCollection : ObservableCollection<IBarManagerControllerAction> { }

    public abstract class BarItem : FrameworkContentElement, IBarManagerControllerAction
    {
        internal abstract Control CreateMenuItem();
    }

    public class BarButtonItem : BarItem
    {
        public object Content { get; set; }
        public ImageSource Glyph { get; set; }

        internal override Control CreateMenuItem() => new MenuItem { Header = Content, Icon = Glyph == null ? null : new Image { Source = Glyph, Width = 16, Height = 16 } };
    }

    public class BarItemSeparator : BarItem
    {
        internal override Control CreateMenuItem() => new Separator();
    }
}
