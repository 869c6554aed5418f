/*
 * XAML markup extension that looks up a localized string by key through
 * StringResourcesManager.Instance when the markup is loaded. When StringFormat is set, the string
 * is placed into it as argument {0}, so the format "{0}:" with the resource text Price gives
 * "Price:". A null or empty key yields null.
 */
using System;
using System.Text;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.MarkupExtensions
{
    public class StringResourcesExtension
        : System.Windows.Markup.MarkupExtension
    {
        public string StringFormat { get; set; }

        private string _ResKey;

        /// <summary>
        /// The key is converted to text once here. A null resName fails at this point rather than
        /// in ProvideValue.
        /// </summary>
        public StringResourcesExtension(object resName)
        {
            this._ResKey = resName.ToString();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_ResKey != null && _ResKey != string.Empty)
            {
                if (StringFormat != null && StringFormat != string.Empty)
                {
                    return string.Format(StringFormat, StringResourcesManager.Instance.GetString(_ResKey));
                }
                else
                {
                    return StringResourcesManager.Instance.GetString(_ResKey);
                }
            }
            else
            {
                return null;
            }
        }
    }
}
