/*
 * Picks the DataTemplate for a StrategyMallParams item from its ControlDefine value. Resources are
 * searched from the container element. Any other item type throws. If the container is not a
 * FrameworkElement, the choice goes to the base selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.Selectors {
  public class SmallTemplateSelector : DataTemplateSelector {
    public override DataTemplate SelectTemplate(object item, DependencyObject container) {
      if (item is StrategyMallParams p) {
        if (container is FrameworkElement element) {
          return GetTemplate(p, element);
        }
        return base.SelectTemplate(item, container);
      }
      throw new ArgumentException("Object was not the exepected type");
    }

    DataTemplate GetTemplate(StrategyMallParams p, FrameworkElement element) {
      DataTemplate dataTemplate = TryFind(element, p.ControlDefine.ToString());
      // If no template matches the item's ControlDefine text, the one keyed "Default" is used
      // instead.
      return dataTemplate ?? TryFind(element, nameof(StrategyMallControlDefine.Default));
    }

    static DataTemplate TryFind(FrameworkElement element, object key) {
      object res = element.TryFindResource(key);
      if (res == null) {
        // A second lookup uses a ComponentResourceKey typed on StrategyMallControlDefine, so
        // templates may be keyed either by plain string or by component key.
        key = new ComponentResourceKey(typeof(StrategyMallControlDefine), key);
        res = element.TryFindResource(key);
      }
      // A resource found under the key that is not a DataTemplate yields null.
      return res as DataTemplate;
    }
  }
}
