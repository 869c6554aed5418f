using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Quote.Controls
{
    /// <summary>行情页签；新建的页签是 QuaberixQuoteTabItem。</summary>
    public class QuaberixQuoteTabControl : TabControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new QuaberixQuoteTabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TabItem;
        }
    }

    /// <summary>行情页签的一项，Index 为其在页签中的位置。</summary>
    public class QuaberixQuoteTabItem : TabItem
    {
        public int Index
        {
            get
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(this) ?? Parent as ItemsControl;
                return owner == null ? -1 : owner.Items.IndexOf(this);
            }
        }
    }
}
