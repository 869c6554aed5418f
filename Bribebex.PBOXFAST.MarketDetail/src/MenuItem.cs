/*
 * Bindable menu entry holding a name, a parameter string, a type kept as a plain string and an
 * integer function id, each stored through the base class's GetValue and SetValue, keyed by a
 * lambda that names the property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.MarketDetail
{
    /// <summary>
    /// Shares its name with System.Windows.Controls.MenuItem, so any file importing both namespaces
    /// must qualify the one it means.
    /// </summary>
    public class MenuItem : BindableBase
    {
        public string MenuName
        {
            get { return GetValue(() => MenuName); }
            set { SetValue(() => MenuName, value); }
        }

        public string MenuParameter
        {
            get { return GetValue(() => MenuParameter); }
            set { SetValue(() => MenuParameter, value); }
        }

        public string MenuType
        {
            get { return GetValue(() => MenuType); }
            set { SetValue(() => MenuType, value); }
        }

        public int FunctionId
        {
            get { return GetValue(() => FunctionId); }
            set { SetValue(() => FunctionId, value); }
        }
    }
}
