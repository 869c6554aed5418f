/*
 * Chooses the list box item template from the menu entry's child nodes. An entry with no nodes in
 * MenuItemNode gets TextBlockTemplate, and any other entry gets CBlockTemplate.
 */
using QUABERIX.Component.Quote;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.MarketDetail.Selectors
{
    public class ListBoxItemSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((item as MarketMenuItemKey).MenuItemNode.Count() == 0)
                return TextBlockTemplate;
            else return CBlockTemplate;
        }

        public DataTemplate TextBlockTemplate { get; set; }
        public DataTemplate CBlockTemplate { get; set; }
    }
}
