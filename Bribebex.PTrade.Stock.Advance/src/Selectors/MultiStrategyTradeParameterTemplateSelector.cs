/*
 * Chooses a DataTemplate for a MultiStrategyTrade.Property from its PropertyType, searching the
 * resources visible from the container. Non-string collection types are looked up as List<object>.
 * Otherwise the lookup walks up the type's base chain until a template is found, and a
 * "TextBox"-keyed template is the last fallback. Each lookup tries the key itself first, then a
 * ComponentResourceKey typed on Property with the same key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Bribebex.PTrade.Stock.Advance.Models;
using MultiStrategyTrade = Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;

namespace Bribebex.PTrade.Stock.Advance.Selectors
{
    public class MultiStrategyTradeParameterTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any other item, including null, makes the selector throw instead of returning a
            // template.
            if (!(item is MultiStrategyTrade.Property para))
            {
                throw new ArgumentException("item参数类型不为QueryStrategyParameterResponse");
            }

            var view = container as FrameworkElement;
            // Without a FrameworkElement there is no resource scope to search, so the base
            // selector is asked with the property's Value rather than the item.
            if (view == null)
            {
                return base.SelectTemplate(para.Value, container);
            }

            return SelectTemplate(para, view);
        }

        private DataTemplate SelectTemplate(MultiStrategyTrade.Property para, FrameworkElement view)
        {
            var type = para.PropertyType;
            // Collection types other than string share the List template.
            if(type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type))
            {
                type = typeof(List<object>);
            }
            var template = FindTempalte(view, type);

            // Example: for int with no int template, the loop tries System.ValueType and then
            // System.Object; Object's BaseType is null, so the loop stops there.
            while(template == null && type.BaseType != null)
            {
                type = type.BaseType;
                template = FindTempalte(view, type);
            }

            if(template == null)
            {
                // This can still return null when no TextBox template resolves either.
                template = FindTempalte(view, "TextBox");
            }

            return template;
        }

        private static DataTemplate FindTempalte(FrameworkElement view, object key)
        {
            var res = view.TryFindResource(key);
            if(res == null)
            {
                // The second attempt finds templates registered under a ComponentResourceKey for
                // the same type or name.
                key = new ComponentResourceKey(typeof(MultiStrategyTrade.Property), key);
                res = view.TryFindResource(key);
            }

            return res as DataTemplate;
        }
    }
}
