/*
 * Picks a DataTemplate for a QueryStrategyParameterResponse from the string form of its
 * ControlDefine. When nothing matches, it falls back to the template keyed by the
 * AlgoControlDefine.Input name. Each lookup tries the plain string key first, then a
 * ComponentResourceKey typed on AlgoControlDefine.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Selectors
{
    public class ParameterTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any other item, including null, is rejected with an exception.
            if (!(item is QueryStrategyParameterResponse para))
            {
                throw new ArgumentException("item参数类型不为QueryStrategyParameterResponse");
            }

            var view = container as FrameworkElement;
            if (view == null)
            {
                // Unlike the multi-strategy selector, this passes the whole item to the base
                // selector.
                return base.SelectTemplate(item, container);
            }

            return SelectTemplate(para, view);
        }

        private DataTemplate SelectTemplate(QueryStrategyParameterResponse para, FrameworkElement view)
        {
            // The key is ControlDefine's ToString text, matched against string resource keys of
            // the same form as the nameof key used below.
            var template = FindTempalte(view, para.ControlDefine.ToString());
            if(template == null)
            {
                template = FindTempalte(view, nameof(AlgoControlDefine.Input));
            }

            // Null when neither the specific key nor the Input key resolves.
            return template;
        }

        private static DataTemplate FindTempalte(FrameworkElement view, object key)
        {
            var res = view.TryFindResource(key);
            if(res == null)
            {
                key = new ComponentResourceKey(typeof(AlgoControlDefine), key);
                res = view.TryFindResource(key);
            }

            return res as DataTemplate;
        }
    }
}
