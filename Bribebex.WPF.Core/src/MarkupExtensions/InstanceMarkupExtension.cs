/*
 * Gives each closed type T a single instance, created once per T, which every XAML use of the
 * extension receives.
 */
using System;
using System.Windows.Markup;

namespace Bribebex.WPF.Core.MarkupExtensions
{
    public abstract class InstanceMarkupExtension<T> : MarkupExtension
        where T : class, new()
    {
        static readonly T _instance = new T();
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
