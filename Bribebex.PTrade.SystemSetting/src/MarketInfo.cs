/*
 * Holds one entry chosen in the code-selection dialog as bindable check state, product code, name
 * and market code; QtDownloadBase merges these entries by the pair of product code and market
 * code.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting
{
    public class MarketInfo : BindableBase
    {
        public bool IsChecked
        {
            get => GetValue(() => IsChecked);
            set => SetValue(() => IsChecked, value);
        }

        public string ProdCode
        {
            get => GetValue(() => ProdCode);
            set => SetValue(() => ProdCode, value);
        }

        public string Name
        {
            get => GetValue(() => Name);
            set => SetValue(() => Name, value);
        }

        public string MarketCode
        {
            get => GetValue(() => MarketCode);
            set => SetValue(() => MarketCode, value);
        }
    }
}
