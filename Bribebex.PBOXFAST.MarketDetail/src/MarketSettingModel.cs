/*
 * Bindable pair of a property name and a column header; each property reads and writes through the
 * base class's GetValue and SetValue, keyed by a lambda that names the property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.MarketDetail
{
    public class MarketSettingModel : BindableBase
    {
        public string PropertyName
        {
            get { return GetValue(() => PropertyName); }
            set { SetValue(() => PropertyName, value); }
        }

        public string Header
        {
            get { return GetValue(() => Header); }
            set { SetValue(() => Header, value); }
        }
    }
}
