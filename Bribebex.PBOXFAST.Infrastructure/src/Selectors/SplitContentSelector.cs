/*
 * Chooses which DataTemplate shows a split-order mode by matching the item's ToString() text
 * against four fixed labels. Each label maps to one of the four template properties, which have to
 * be assigned before the selector is used. A null item gets the no-split template.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Selectors
{
    using System.Windows;
    using System.Windows.Controls;

    public class SplitContentSelector : DataTemplateSelector
    {
        public DataTemplate NoSplitContentTemplate { get; set; }

        public DataTemplate AmountDecContentTemplate { get; set; }

        public DataTemplate RandomContentTemplate { get; set; }

        public DataTemplate FixedAmountContentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null) return NoSplitContentTemplate;

            var configValue = item.ToString();

            switch (configValue)
            {
                case "不拆单":
                    return NoSplitContentTemplate;
                case "数量递减":
                    return AmountDecContentTemplate;
                case "随机拆单":
                    return RandomContentTemplate;
                case "固定数量":
                    return FixedAmountContentTemplate;
                default:
                    // WPF's base DataTemplateSelector returns null here, so any text outside the
                    // four labels gets no template.
                    return base.SelectTemplate(item, container);
            }
        }
    }
}
