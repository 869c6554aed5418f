using System.ComponentModel.DataAnnotations;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// One row pairing a buy/sell flag and order type code with display text.
    /// </summary>
    public class EntrustTypeInfo : BindableBase
    {
        /// <summary>
        /// Bindable properties, so changes notify the UI through SetValue.
        /// </summary>
        public char EntrustBS
        {
            get => GetValue(() => EntrustBS);
            set => SetValue(() => EntrustBS, value);
        }

        public char EntrustType
        {
            get => GetValue(() => EntrustType);
            set => SetValue(() => EntrustType, value);
        }

        public string Description
        {
            get => GetValue(() => Description);
            set => SetValue(() => Description, value);
        }
    }
}
